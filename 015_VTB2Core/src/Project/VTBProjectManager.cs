using System;
using System.IO;
using System.Threading;
using EvvaTo;
using VTB2.Core.Services;

namespace VTB2.Core.Project
{
	public delegate void ProjectLoading(object sender, VTBProjectManagerEventArgs e);
	public delegate void ProjectLoadingFail(object sender, VTBProjectManagerEventArgs e);
	public delegate void ProjectGenerating(object sender, VTBProjectManagerEventArgs e);
	public delegate void ProjectGenerated(object sender, VTBProjectManagerEventArgs e);
	public delegate void ProjectGenerationFailed(object sender, VTBProjectManagerEventArgs e);

	public class VTBProjectManagerEventArgs : EventArgs
	{
	}

	/// <summary>
	/// The project open in VTB, reached by the core services
	/// </summary>
	public static class VTBGlobalProject
	{
		public static VTBProjectManager GlobalProject { get; set; }
	}

	/// <summary>
	/// Loads, saves and builds a project. The project file is the build configuration XML
	/// (PxBuildFileManager) that PxBuild reads.
	/// </summary>
	public class VTBProjectManager
	{
		#region Fields
		private string _file;
		private PxBuildFileManager _project;
		#endregion

		#region Events
		public event ProjectLoading ProjectLoading;
		public event ProjectLoadingFail ProjectLoadingFail;
		public event ProjectLoading ProjectLoaded;
		public event ProjectGenerating ProjectGenerating;
		public event ProjectGenerated ProjectGenerated;
		public event ProjectGenerationFailed ProjectGenerationFailed;
		#endregion

		#region Properties
		/// <summary>
		/// True when a project is loaded
		/// </summary>
		public bool Opened {
			get { return _project != null; }
		}

		/// <summary>
		/// Arguments for NgProg: the quoted path of the image the link step writes
		/// </summary>
		public string DownloadString {
			get { return "\"" + Path.Combine(_project.TargetPath, _project.ProjectName + ".bin") + "\""; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Loads the project; on failure Opened is false and ProjectLoadingFail is raised
		/// </summary>
		public void Load(string file) {
			VTBProjectManagerEventArgs e = new VTBProjectManagerEventArgs();
			if (ProjectLoading != null)
				ProjectLoading(this, e);
			_file = file;
			_project = PxBuildFileManager.Load(file);
			if (_project == null) {
				Print("Error loading project '" + file + "'" + Environment.NewLine, OutputType.Error);
				if (ProjectLoadingFail != null)
					ProjectLoadingFail(this, e);
				return;
			}
			if (ProjectLoaded != null)
				ProjectLoaded(this, e);
		}

		/// <summary>
		/// Saves the project to fileName, or to its own file when fileName is empty
		/// </summary>
		/// <param name="saveAs">The saved file becomes the project's file</param>
		public void Save(string fileName, bool saveAs) {
			if (String.IsNullOrEmpty(fileName))
				fileName = _file;
			_project.Save(fileName);
			if (saveAs)
				_file = fileName;
		}

		/// <summary>
		/// Builds the project on another thread; ends with ProjectGenerated or ProjectGenerationFailed
		/// </summary>
		public void StartCompiling() {
			if (ProjectGenerating != null)
				ProjectGenerating(this, new VTBProjectManagerEventArgs());
			new Thread(Generate).Start();
		}

		private void Generate() {
			bool ok = false;
			try {
				PxBuild build = new PxBuild();
				build.BuildStarting += (s, e) => Print(e.Message, OutputType.Normal);
				build.BuildMessage += (s, e) => Print(e.Message, OutputType.Normal);
				build.BuildTeminated += (s, e) => {
					Print(e.Message, OutputType.Normal);
					PrintList(e.CompilerWarnings, OutputType.Warning);
				};
				bool failed = false;
				build.BuildFailed += (s, e) => { Print(e.Message, OutputType.Error); failed = true; };
				ok = build.Generate(_file) && !failed;
				PrintList(build.CompilerErrors, OutputType.Error);
				PrintList(build.CompilerWarnings, OutputType.Warning);
				PrintList(build.LinkerErrors, OutputType.Error);
				PrintList(build.LinkerWarnings, OutputType.Warning);
				PrintList(build.MemoryErrors, OutputType.Error);
			}
			catch (Exception ex) {
				Print(ex.Message + Environment.NewLine, OutputType.Error);
				ok = false;
			}
			if (ok) {
				if (ProjectGenerated != null)
					ProjectGenerated(this, new VTBProjectManagerEventArgs());
			}
			else if (ProjectGenerationFailed != null)
				ProjectGenerationFailed(this, new VTBProjectManagerEventArgs());
		}

		private void PrintList(PxBuildErrorList list, OutputType typ) {
			if (list == null)
				return;
			foreach (PxBuildError err in list)
				Print((err.Nline > 0 ? "Line " + err.Nline + ": " : "") + err.Error + " " + err.Code + " " + err.AddInfo + Environment.NewLine, typ);
		}

		private void Print(string text, OutputType typ) {
			IVTBOutput output = VTBServiceManager.SettingsService == null ? null : VTBServiceManager.SettingsService.Output;
			if (output != null && !String.IsNullOrEmpty(text))
				output.PrintText(text, typ);
		}
		#endregion
	}
}
