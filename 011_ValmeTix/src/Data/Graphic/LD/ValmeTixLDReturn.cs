/*
 * A return output saved as a Return element with Id and Name, placed by the network in its outputs
 * column.
 */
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
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Return");
			output.Attribute("Id", Id.ToString());
			output.Attribute("Name", Name);
			
			return false;
		}
		/// <summary>
		/// A missing Id or Name attribute throws, like the other outputs.
		/// </summary>
		public override bool Deserialize(XmlNode node)
		{
			Id = Convert.ToInt32(node.Attributes["Id"].Value);
			Name = node.Attributes["Name"].Value;
			return true;
		}
		#endregion
	}
}
