using System;
using System.Text;

namespace VTB2.Core.Services.Utils
{
	/// <summary>
	/// Parser of the command line: a project file, -c to compile it, -u to upload it
	/// </summary>
	public class VTBCommandLineParser
	{
		public string ProjectFile { get; private set; }
		public bool CompilePrj { get; private set; }
		public bool UploadPrj { get; private set; }

		/// <summary>
		/// False when the project file is missing or given twice, or a switch is unknown
		/// </summary>
		public bool ParseCmdLine(string[] args) {
			ProjectFile = null;
			CompilePrj = false;
			UploadPrj = false;
			foreach (string arg in args) {
				if (arg == "-c")
					CompilePrj = true;
				else if (arg == "-u")
					UploadPrj = true;
				else if (arg.StartsWith("-") || ProjectFile != null)
					return false;
				else
					ProjectFile = arg;
			}
			return ProjectFile != null;
		}

		public string GetHelp() {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Usage: VTB2Cl <project file> [-c] [-u]");
			sb.AppendLine("  <project file>  build configuration XML of the project");
			sb.AppendLine("  -c              compile the project");
			sb.AppendLine("  -u              upload the project to the controller (NgProg)");
			return sb.ToString();
		}
	}
}
