/*
 * Adds nothing to the base child collection; it only gives it a distinct type.
 */
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDOutputObjectsCollection : ValmeTixLDObjectsCollection
	{
		public ValmeTixLDOutputObjectsCollection()
		{
		}
	}
}
