using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDFbBlock : ValmeTixLDObject
	{
		public ValmeTixLDFbBlock():base()
		{
			_ldType = LDObjectType.FunctionBlock;
			Inputs = new ValmeTixBlockPinsCollection();
			Outputs = new ValmeTixBlockPinsCollection();
		}
		public ValmeTixBlockPinsCollection Inputs { get; set; }
		public ValmeTixBlockPinsCollection Outputs { get; set; }
		public string TypeName { get; set; }
		public string InstanceName { get; set; }
		
		#region Calcolo delle posizioni
		/// <summary>
		/// Every function block takes a 2 by 2 cell area starting at (r, c).
		/// </summary>
		public override bool CalculatePosition(ref int r, ref int c)
		{
			Location = new ValmeTixPoint(r, c);
			Size = new ValmeTixPoint(2, 2);
			return true;
		}
		#endregion
	}
	
	
	/// <summary>
	/// Has the same members as ValmeTixLDFbBlock but does not take part in LD layout, and its pin
	/// collections start null.
	/// </summary>
	public class ValmeTixFbBlock : ValmeTixObject
	{
		public ValmeTixFbBlock()
		{
		}
		public ValmeTixBlockPinsCollection Inputs { get; set; }
		public ValmeTixBlockPinsCollection Outputs { get; set; }
		public string TypeName { get; set; }
		public string InstanceName { get; set; }
	}
}
