/*
 * Maps a POU type and source type to a concrete class. Only programs with LD or iecCustom source
 * are supported, and every other pair gives null. CreatePOUFromNode parses the Type and SourceType
 * attributes by enum name, then lets the new POU read the node.
 */
using System;

namespace ValmeTix.Data
{
	public class ValmeTixPOUFactory
	{
		public static ValmeTixPOU CreatePOU(ValmeTixPOUType typPOU, ValmeTixPOUSourceType typSrc)
		{
			if (typPOU == ValmeTixPOUType.pouProgram)
			{
				if (typSrc == ValmeTixPOUSourceType.iecLD)
				{
					return new ValmeTix.Data.Graphic.LD.ValmeTixLDProgram();
				}
				else if (typSrc == ValmeTixPOUSourceType.iecCustom)
				{
					return new ValmeTix.Data.Text.VTB.PxVTBProgram();
				}
			}

			return null;
		}

		public static ValmeTixPOU CreatePOUFromNode(System.Xml.XmlNode node)
		{
			System.Xml.XmlAttribute attrType = node.Attributes["Type"];
			System.Xml.XmlAttribute attrSource = node.Attributes["SourceType"];

			// Enum.Parse throws on an unknown name.
			ValmeTixPOUType typ = (ValmeTixPOUType) Enum.Parse(typeof(ValmeTixPOUType), attrType.Value);
			ValmeTixPOUSourceType src = (ValmeTixPOUSourceType) Enum.Parse(typeof(ValmeTixPOUSourceType), attrSource.Value);
			ValmeTixPOU pou = CreatePOU(typ, src);
			if (pou != null)
			{
				pou.Deserialize(node);
			}
			return pou;
		}
	}
}
