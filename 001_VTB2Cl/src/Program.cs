using System;
using System.IO;
using System.Threading;

using VTB2.Core;
using VTB2.Core.Project;
using VTB2.Core.Services;
using VTB2.Core.Services.Settings;
using VTB2.Core.Services.Utils;

namespace VTB2Cl
{
	class Program
	{
		static int Main(string[] args)
		{
			Console.WriteLine("VTB2 Command line tool 1.0.0.83");
			VTBCommandLineParser prs = new VTBCommandLineParser();
			if (!prs.ParseCmdLine(args)) {
				Console.WriteLine(prs.GetHelp());
				// Bad arguments return 2, the same code used for a load or compile failure.
				return 2;
			};
			//Build
			OutputData od = new OutputData();
			return od.Build(prs);
		}
	}

	/// <summary>
	/// Console implementation of IVTBOutput that also drives loading, compiling and upload and
	/// holds the process exit code.
	/// </summary>
	class OutputData : IVTBOutput
	{
		/// <summary>
		/// Parser of command line
		/// </summary>
		private VTBCommandLineParser _parser;
		/// <summary>
		/// Saved settings of VTB IDE
		/// </summary>
		private VTBSettings _settings;
		/// <summary>
		/// Project manager
		/// </summary>
		private VTBProjectManager _projectMng;
		/// <summary>
		/// Exit status
		/// </summary>
		/// <remarks>
		/// 0 - normal.
		/// 1 - no such file.
		/// 2 - load or compilation error.
		/// </remarks>
		private int _exitErr;
		/// <summary>
		/// Flag which specifies that compiler is operating
		/// </summary>
		private bool _waitCompiled;
		/// <summary>
		/// Constructor
		/// </summary>
		public OutputData() {
			//Init services
			VTBServiceManager.Init(AppDomain.CurrentDomain.BaseDirectory);
			InitializeProjectManager();
			//Init settings
			_settings = VTBServiceManager.SettingsService;
			// Routing settings output to this object sends all core-library messages to the
			// console instead of an IDE panel.
			_settings.Output = this;
		}
		/// <summary>
		/// Start build
		/// </summary>
		/// <param name="prs">Parser of command line</param>
		public int Build(VTBCommandLineParser prs) {
			_parser = prs;
			//Check project file
			if (!File.Exists(_parser.ProjectFile)) {
				_exitErr = 1;
				return _exitErr;
			}
			//Load project
			LoadProject(_parser.ProjectFile);
			// Load reports failure only through Opened, so it is checked instead of a return
			// value.
			if (!_projectMng.Opened) {
				_exitErr = 2;
				return _exitErr;
			}
			//Compile
			if (_parser.CompilePrj) {
				// Set before the build starts, so a build that ends first still releases the loop
				// below; it ends only when ProjectGenerated or ProjectGenerationFailed clears this
				// flag, polls every 100 ms and has no time limit.
				_waitCompiled = true;
				CompileProject();
				while (_waitCompiled) {
					Thread.Sleep(100);
				}
			}
			//Check error code
			if (_exitErr > 0) {
				return _exitErr;
			}
			//Download
			if (_parser.UploadPrj) {
				SendProjectData();
			}
			//Success
			_exitErr = 0;
			return 0;
		}

		#region IVTBOutput interface
		/// <summary>
		/// Clear output
		/// </summary>
		public void Clear() {
		}
		/// <summary>
		/// Hide panel
		/// </summary>
		public void HidePanel() {
		}
		/// <summary>
		/// Print text
		/// </summary>
		public void PrintLine(string text) {
			PrintLine(text, OutputType.Normal);
		}
		/// <summary>
		/// Print text
		/// </summary>
		public void PrintLine(string text, OutputType typ) {
			// The output type is ignored; every kind of message goes to standard output.
			Console.WriteLine(text);
		}
		/// <summary>
		/// Print text
		/// </summary>
		/// <param name="append">Append new line</param>
		public void PrintLine(string text, bool append) {
			PrintLine(text, append, OutputType.Normal);
		}
		/// <summary>
		/// Print text
		/// </summary>
		/// <param name="append">Append new line</param>
		public void PrintLine(string text, bool append, OutputType typ) {
			// With append set, a blank line is written before the text.
			if (append)
				Console.WriteLine();
			Console.WriteLine(text);
		}
		/// <summary>
		/// Print text
		/// </summary>
		public void PrintText(string text) {
			PrintText(text, OutputType.Normal);
		}
		/// <summary>
		/// Print text
		/// </summary>
		public void PrintText(string text, OutputType typ) {
			Console.Write(text);
		}
		/// <summary>
		/// Print text
		/// </summary>
		/// <param name="append">Append new line</param>
		public void PrintText(string text, bool append) {
			PrintText(text, append, OutputType.Normal);
		}
		/// <summary>
		/// Print text
		/// </summary>
		/// <param name="append">Append new line</param>
		public void PrintText(string text, bool append, OutputType typ) {
			if (append)
				Console.WriteLine();
			Console.Write(text);
		}
		/// <summary>
		/// Show panel
		/// </summary>
		public void ShowPanel() {
		}
		#endregion

		#region Project operations
		private void InitializeProjectManager() {
			_projectMng = new VTBProjectManager();
			// Registered globally because other core services reach the project through
			// VTBGlobalProject rather than through this class.
			VTBGlobalProject.GlobalProject = _projectMng;
			//Event handling
			_projectMng.ProjectLoading += new ProjectLoading(ProjectManager_ProjectLoading);
			_projectMng.ProjectLoadingFail += new ProjectLoadingFail(ProjectManager_ProjectLoadingFail);
			_projectMng.ProjectLoaded += new ProjectLoading(ProjectManager_ProjectLoaded);
			_projectMng.ProjectGenerating += new ProjectGenerating(ProjectManager_ProjectGenerating);
			_projectMng.ProjectGenerated += new ProjectGenerated(ProjectManager_ProjectGenerated);
			_projectMng.ProjectGenerationFailed += new ProjectGenerationFailed(ProjectManager_ProjectGenerationFailed);
		}
		/// <summary>
		/// Load file to IDE.
		/// </summary>
		/// <param name="filename">File name to load</param>
		private void LoadProject(string filename) {
			//Load project
			_projectMng.Load(filename);
		}
		/// <summary>
		/// Start project compilation using appropriate tools
		/// </summary>
		private void CompileProject() {
			if (!_projectMng.Opened)
				return;
			// The project is saved before compiling, so the compiler works from the file on disk
			// as currently loaded.
			_projectMng.Save(String.Empty, false);
			_projectMng.StartCompiling();
		}

		/// <summary>
		/// Open NgProg tool and send to it file of ng16c-project.
		/// </summary>
		private void SendProjectData() {
			if (_projectMng == null)
				return;
			if (!_projectMng.Opened)
				return;
			//Path
			string s = VTBServiceManager.SettingsService.VtbToolsPath + Path.DirectorySeparatorChar + "NgProg.exe";
			VTBProcessLauncher tool = new VTBProcessLauncher();
			tool.Start(s, _projectMng.DownloadString);
			// Blocks until the programming tool exits; its result does not change the exit code,
			// which stays 0.
			tool.WaitForExit();
		}
		#endregion

		#region ProjectManager events
		void ProjectManager_ProjectLoading(object sender, VTBProjectManagerEventArgs e) {
		}

		void ProjectManager_ProjectLoadingFail(object sender, VTBProjectManagerEventArgs e) {
		}

		void ProjectManager_ProjectLoaded(object sender, VTBProjectManagerEventArgs e) {
		}

		void ProjectManager_ProjectGenerating(object sender, VTBProjectManagerEventArgs e) {
		}

		void ProjectManager_ProjectGenerated(object sender, VTBProjectManagerEventArgs e) {
			// Clearing the flag releases the wait loop in Build; _exitErr stays as it is, so a
			// clean compile leads to upload or success.
			_waitCompiled = false;
		}

		void ProjectManager_ProjectGenerationFailed(object sender, VTBProjectManagerEventArgs e) {
			// Set the error before clearing the wait flag, so Build sees exit code 2 as soon as
			// its polling loop ends.
			_exitErr = 2;
			_waitCompiled = false;
		}
		#endregion
	}
}
