/*
 * An output coil placed in the network's outputs column and saved as a Coil element with Id, Name
 * and Type attributes.
 */
using System;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDCoil : ValmeTixLDObject
	{
		public ValmeTixLDCoil()
		{
			_ldType = LDObjectType.Output;
			CoilType = CoilType.Normal;
		}
		public CoilType CoilType { get; set; }
		/// <summary>
		/// Coils sit in the network's output collection with no Parent, so the network comes
		/// straight from ParentNetwork rather than from the parent chain.
		/// </summary>
		public override object GetParentNetwork()
		{
			return ParentNetwork;
		}
		#region Métodos IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Coil");
			output.Attribute("Id", Id.ToString());
			output.Attribute("Name", Name);
			output.Attribute("Type", CoilType.ToString());
			
			return false;
		}
		public override bool Deserialize(XmlNode node)
		{
			XmlAttribute aId;
			XmlAttribute aName;
			XmlAttribute aType;
			
			aId = node.Attributes["Id"];
			aName = node.Attributes["Name"];
			aType = node.Attributes["Type"];
			
			Id = Convert.ToInt32(aId.Value);
			Name = aName.Value;
			
			// Missing attributes, or a Type that is no CoilType name, throw.
			CoilType = (CoilType)Enum.Parse(typeof(CoilType), aType.Value);
			
			return true;
		}
		#endregion
	}
}
