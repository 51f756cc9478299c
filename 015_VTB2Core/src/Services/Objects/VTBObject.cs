using System.Collections.Generic;
using System.Text;
using Velrazo.Core.Xml;

namespace VTB2.Core.Services.Objects
{
	/// <summary>
	/// A VTB2 object: its type (the name), version, properties and code.
	/// </summary>
	public class VTBObject
	{
		internal List<string> Properties = new List<string>();
		internal StringBuilder Code = new StringBuilder();

		public string ObjectType { get; internal set; }
		public string Version { get; internal set; }

		/// <summary>
		/// Writes the object as XML: ObjectType, Version, Image (JPEG as base64, may be empty),
		/// one Property node per "key=value" line, and the code.
		/// </summary>
		public void Save(string path, string imageBase64)
		{
			PxXmlOutput xml = new PxXmlOutput();
			xml
				.XmlDeclaration()
				.Node("VTBObject").Within()
				.Node("ObjectType").InnerText(ObjectType)
				.Node("Version").InnerText(Version)
				.Node("Image").InnerText(imageBase64)
				.Node("Properties").Within();
			foreach (string p in Properties)
				xml.Node("Property").InnerText(p);
			xml
				.EndWithin()
				.Node("Code").InnerText(Code.ToString(), true)
				.EndWithin();
			xml.GetXmlDocument().Save(path);
		}
	}
}
