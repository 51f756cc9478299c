/*
 * A plain typed list that holds the network's layout results.
 */
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDObjectList : ValmeTixCollection<ValmeTixLDObject>
	{
		#region (Costructors)
		public ValmeTixLDObjectList()
		{
		}
		#endregion
	}
}
