using System;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDReturn : ValmeTixLDObject
	{
		public ValmeTixLDReturn():base()
		{
			_ldType = LDObjectType.Output;
		}
		#region Métodos IPxSerializable
		/// <summary>
		/// Returns false even though the node was written.
		/// </summary>
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Return");
			output.Attribute("Id", Id.ToString());
			output.Attribute("Name", Name);
			
			return false;
		}
		/// <summary>
		/// Always fails, and the factory cannot create Return nodes.
		/// </summary>
		public override bool Deserialize(XmlNode node)
		{
			return false;
		}
		#endregion
	}
}
