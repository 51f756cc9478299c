/*
 * ValmeTixObject collection that carries an untyped TopLevelParent reference.
 */
namespace ValmeTix.Data
{
	public class ValmeTixObjectsCollection : ValmeTixCollection<ValmeTixObject>
	{
		public ValmeTixObjectsCollection()
		{
		}

		public object TopLevelParent
		{ get; set; }
	}
}
