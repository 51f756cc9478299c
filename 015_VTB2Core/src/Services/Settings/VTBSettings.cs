using System;
using System.Xml.Serialization;

namespace VTB2.Core.Services.Settings
{
	/// <summary>
	/// Saved settings of VTB IDE
	/// </summary>
	public class VTBSettings
	{
		/// <summary>
		/// Folder of the VTB tools (NgProg.exe); empty means the program's own folder
		/// </summary>
		public string VtbToolsPath { get; set; }
		/// <summary>
		/// Where the core libraries print their messages
		/// </summary>
		[XmlIgnore]
		public IVTBOutput Output { get; set; }
	}
}
