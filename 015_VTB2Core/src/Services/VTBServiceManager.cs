using System;
using System.IO;
using Velrazo.Core.Serialization;
using VTB2.Core.Services.Settings;

namespace VTB2.Core.Services
{
	/// <summary>
	/// Holds the services of VTB
	/// </summary>
	public static class VTBServiceManager
	{
		/// <summary>
		/// Name of the settings file beside the program
		/// </summary>
		public const string SettingsFileName = "VTB2Settings.xml";

		/// <summary>
		/// Settings of VTB
		/// </summary>
		public static VTBSettings SettingsService { get; private set; }

		/// <summary>
		/// Reads the settings from the settings file in baseDir; defaults when it is missing or unreadable
		/// </summary>
		public static void Init(string baseDir) {
			string file = Path.Combine(baseDir, SettingsFileName);
			VTBSettings settings = null;
			if (File.Exists(file))
				settings = new PxXmlSerializer<VTBSettings>().Deserialize(file);
			if (settings == null)
				settings = new VTBSettings();
			if (String.IsNullOrEmpty(settings.VtbToolsPath))
				settings.VtbToolsPath = baseDir.TrimEnd(Path.DirectorySeparatorChar);
			SettingsService = settings;
		}
	}
}
