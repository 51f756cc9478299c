/*
 * Variable object with a class and a type name whose id string is prefixed, e.g. Id 3 gives "V:3".
 */
namespace ValmeTix.Data
{
	public class ValmeTixVariable : ValmeTixObject
	{
		public ValmeTixVariable()
			: base()
		{
		}

		public ValmeTixVariableClass ClassType
		{
			get;
			set;
		}

		public string VarType
		{ get; set; }

		public override string GetsIdString()
		{
			return "V:" + Id.ToString();
		}
	}
}
