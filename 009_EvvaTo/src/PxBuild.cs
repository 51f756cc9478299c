/*
 * Runs a build described by an XML configuration file through up to three stages, compile, link
 * and export, in that fixed order, each only if its name is in the file's task list. A factory
 * makes each stage's worker from a configuration field, and the worker's events are re-raised as
 * this class's four build events, tagged with the stage that sent them. A failing compile or link
 * stage copies its logs, errors and warnings into the public lists and stops the run. After the
 * stages, memory use is read from the files named in the application's list.cmd, and that check
 * can still fail the build.
 */
using System;
using System.Collections.Generic;

using EvvaTo.Utility;

namespace EvvaTo
{
	public class PxBuild : IPxVerbose
	{
		/// <summary>
		/// Task names are matched against the configuration's task list with List.Contains, which
		/// compares case-sensitively, so "compile" would not run the compiler.
		/// </summary>
		public const string CMD_COMPILE = "COMPILE";
		public const string CMD_LINK = "LINK";
		public const string CMD_EXPORT = "EXPORT";

		/// <summary>
		/// Gates SetMessage and the configuration dump; Generate overwrites it from the file's
		/// Verbose flag once the file has loaded.
		/// </summary>
		public bool _showVerbose = false;

		/// <summary>
		/// Each list is cleared and refilled only by the stage it belongs to, and the getters hand
		/// out these same instances, so a caller holding one sees later refills.
		/// </summary>
		private PxBuildErrorList _logs = new PxBuildErrorList();
		private PxBuildErrorList _compilerErrors = new PxBuildErrorList();
		private PxBuildErrorList _compilerWarnings = new PxBuildErrorList();
		private PxBuildErrorList _linkerErrors = new PxBuildErrorList();
		private PxBuildErrorList _linkerWarnings = new PxBuildErrorList();
		private PxBuildErrorList _memoryErrors = new PxBuildErrorList();

		public PxBuild() {}

		public PxBuildErrorList Logs { get { return _logs; } }
		public PxBuildErrorList CompilerErrors { get { return _compilerErrors; } }
		public PxBuildErrorList CompilerWarnings { get { return _compilerWarnings; } }
		public PxBuildErrorList LinkerErrors { get { return _linkerErrors; } }
		public PxBuildErrorList LinkerWarnings { get { return _linkerWarnings; } }
		public PxBuildErrorList MemoryErrors { get { return _memoryErrors; } }

		//------------------------
		public void SetMessage(string msg)
		{
			// Generate passes this instance to every worker, so worker text reaches subscribers as
			// a BuildMessage only in verbose mode and is dropped otherwise.
			if (_showVerbose) RaiseBuildMessage(new BuildEventArgs(msg));
		}

		/// <summary>
		/// Returns true only when every requested stage succeeds and no listed task exceeds its
		/// memory. A missing or unreadable file, an unknown code or CPU type, an empty framework
		/// type or a failing stage returns false. The single ea object is reused and mutated for
		/// all progress text sent through BuildStarting, so a handler that keeps it sees later
		/// messages.
		/// </summary>
		public bool Generate(string cfgFile)
		{
			BuildEventArgs ea = new BuildEventArgs(0);
			ea.Message = "Build from file '" + cfgFile + "'\n";
			RaiseBuildStarting(ea);

			// Load yields null both for a missing file and for any deserialisation failure, and
			// both are reported as an open error.
			PxBuildFileManager PBConf = PxBuildFileManager.Load(cfgFile);

			if (PBConf == null)
			{
				ea.Message = "Error on open file '" + cfgFile + "'\n";
				RaiseBuildStarting(ea);
				return false;
			}

			// From here on, SetMessage and the configuration dump follow the file's Verbose flag.
			_showVerbose = PBConf.Verbose;

			if (PBConf.Tasks.Contains(CMD_COMPILE))
			{
				ea.Message = "\n";
				RaiseBuildStarting(ea);

				// Only "VTB", in any case, yields a compiler; any other code type ends the build
				// with false and raises no failure event.
				IPxCompiler comp = PxBuildCompilerFactory.CreateCompiler(PBConf.CodeType);
				if (comp == null) return false;

				// Handlers are attached before Compile, so every compiler event is forwarded as a
				// build event tagged COMPILER.
				comp.CompileStarting += new CompileStarting(Compiler_CompileStarting);
				comp.CompileMessage += new CompileMessage(Compiler_CompileMessage);
				comp.CompileTeminated += new CompileTeminated(Compiler_CompileTeminated);
				comp.CompileFailed += new CompileFailed(Compiler_CompileFailed);
				
				bool rcode = comp.Compile(PBConf, this);
				if (!rcode) 
				{
					// On failure the compiler's logs, errors and warnings replace the public
					// lists; the linker lists keep whatever they held before.
					_logs.Clear();
					_logs.AddRange(comp.Logs);

					_compilerErrors.Clear();
					_compilerErrors.AddRange(comp.Errors);

					_compilerWarnings.Clear();
					_compilerWarnings.AddRange(comp.Warnings);

					return false;
				}
				// On success only the warnings are copied. If there are any, they travel on a
				// BuildTeminated event through CompilerWarnings, with sender id 0 and an empty
				// message.
				_compilerWarnings.Clear();
				_compilerWarnings.AddRange(comp.Warnings);
				if (_compilerWarnings.Count > 0)
				{
					BuildEventArgs eaw = new BuildEventArgs();
					eaw.CompilerWarnings = _compilerWarnings;
					RaiseBuildTeminated(eaw);
				}
			}

			if (PBConf.Tasks.Contains(CMD_LINK))
			{
				ea.Message = "\n";
				RaiseBuildStarting(ea);
				
				// A CPU type of "COLDFIRE" or "ARM", in any case, selects the linker; anything
				// else stops the build with false.
				IPxLinker link = PxBuildLinkerFactory.CreateLinker(PBConf.CPUType);
				if (link == null) return false;
		
				link.LinkStarting += new LinkStarting(Linker_LinkStarting);
				link.LinkMessage += new LinkMessage(Linker_LinkMessage);
				link.LinkTeminated += new LinkTeminated(Linker_LinkTeminated);
				link.LinkFailed += new LinkFailed(Linker_LinkFailed);
				
				bool rcode = link.Link(PBConf, this);
				if (!rcode) 
				{
					// _logs is shared by both stages, so after a link failure it holds only the
					// linker's logs.
					_logs.Clear();
					_logs.AddRange(link.Logs);

					_linkerErrors.Clear();
					_linkerErrors.AddRange(link.Errors);
					
					_linkerWarnings.Clear();
					_linkerWarnings.AddRange(link.Warnings);

					return false;
				}
			} 

			if (PBConf.Tasks.Contains(CMD_EXPORT))
			{
				ea.Message = "\n";
				RaiseBuildStarting(ea);

				// An empty framework type stops the build here; an unrecognised non-empty type
				// falls back to PxDotNET35FrameworkGenerator.
				IPxExporter exp = PxBuildExporterFactory.CreateExporter(PBConf.FrameworkData.FrameworkType, PBConf.FrameworkData.FrameworkVersion);
				if (exp == null) return false;

				// Handlers are attached before Init, so Init's failure messages are forwarded.
				exp.BuildExporting += new BuildExporting(Exp_BuildExporting);
				exp.BuildExported += new BuildExported(Exp_BuildExported);
				exp.BuildExportFailed += new BuildExportFailed(Exp_BuildExportFailed);

				if (!exp.Init(PBConf, this)) return false;
				
				// Export failures reach callers only through BuildExportFailed events; no error
				// list is filled for this stage.
				bool rcode = exp.Build(this);
				if (!rcode) return false;

			}

			// show configuration...
			if (_showVerbose)
			{
				// The whole configuration dump is built into ea and raised as a single
				// BuildStarting event.
				ea.Message = "\n--- System Configuration ---\n";
				ea.Message += "Device type  -> " + PBConf.TipoScheda + "\n";
				ea.Message += "CPU Type     -> " + PBConf.CPUType + "\n";
				ea.Message += "TAU          -> " + PBConf.Tau.ToString() + "\n";
				// The task time is the product Tau × TauTime; for example, Tau 4 and TauTime 10
				// print 40.
				ea.Message += "TAU TaskTime -> " + ((PBConf.Tau * PBConf.TauTime)).ToString() + "\n";
				ea.Message += "--- CANOpen protocol Configuration ---\n";
				// A protocol counts as enabled unless its name equals "NESSUNO", ignoring case. A
				// null name also reads as enabled, because Compare orders null before any string
				// and so never returns 0.
				if (string.Compare(PBConf.CANOpenProtocollName, "NESSUNO", true) != 0)
				{
					ea.Message += "Enable    -> True\n";
					ea.Message += "Nodes num -> " + PBConf.nNodi.ToString() + "\n";
				}
				else
				{
					ea.Message += "Enable -> False\n";
				}
				ea.Message += "--- Ethercat protocol configuration ---\n";
				if (string.Compare(PBConf.EthercatProtocollName, "NESSUNO", true) != 0)
				{
					ea.Message += "Enable -> True\n";
				}
				else
				{
					ea.Message += "Enable -> False\n";
				}
				ea.Message += "--- Framework configuration ---\n";
				if (PBConf.FrameworkData.Enable)
				{
					ea.Message += "Enable            -> True\n";
					ea.Message += "Library name      -> " + PBConf.FrameworkData.ClassName + "\n";
					ea.Message += "Framework type    -> " + PBConf.FrameworkData.FrameworkType + "\n";
					ea.Message += "Framework version -> " + PBConf.FrameworkData.FrameworkVersion + "\n";
				}
				else
				{
					ea.Message += "Enable -> False\n";
				}
				RaiseBuildStarting(ea);
			}

			// show memory used
			ea.Message = "\n--- Memory Usage (bytes) ---\n";
			// The memory report runs even when no task was requested, and its text is raised
			// before a memory failure returns false.
			bool isOk = true;
			ea.Message += GetMemoryAfterBuild(PBConf, out isOk);

			RaiseBuildStarting(ea);
			if (!isOk) return false;

			return true;
		}

		/// <summary>
		/// Reads list.cmd from the application directory. Each line of exactly two space-separated
		/// tokens names a file, relative to that directory, which GeneratedMemReader loads together
		/// with mem.cfg from the same directory, and the text of every loaded file is appended to
		/// the report. Without list.cmd it returns empty text and ok is true.
		/// </summary>
		private string GetMemoryAfterBuild(PxBuildFileManager cfg, out bool ok)
		{
			System.Text.StringBuilder retMem = new System.Text.StringBuilder();

			// Cleared first, so the list reflects only this run.
			_memoryErrors.Clear();

			BuilderUtils.NormalizzaPath(cfg.SystemPath);
			string tmpDir = BuilderUtils.NormalizzaPath(cfg.ApplicationPath);
			// preparo l'ambiente per l'esecuzione della list
			string listcmd = System.IO.Path.Combine(tmpDir, "list.cmd");
			if (!System.IO.File.Exists(listcmd))
			{
				ok = true;
				return retMem.ToString();
			}

			EvvaTo.Utility.GeneratedMemReader memReader = new EvvaTo.Utility.GeneratedMemReader();
			bool retValue = true;
			// Each flag starts true and turns false once its error is added. This records at most
			// one code, one near and one far memory error, each naming the first task that
			// exceeded that area, while later invalid tasks still fail the result.
			bool codeErrSent = true;
			bool nearErrSent = true;
			bool farErrSent = true;
			string[] lines = System.IO.File.ReadAllLines(listcmd);
			foreach (string line in lines)
			{
				// This is string.Split with empty entries kept, so "x y" gives two tokens, but a
				// double space gives three and the line is skipped.
				string[] strs = line.Split(new char[] { ' ' });
				if (strs.Length == 2)
				{
					string fileName = System.IO.Path.Combine(tmpDir, strs[0]);
					string coffDir = System.IO.Path.Combine(tmpDir, "mem.cfg");
					// A file the reader fails to load adds nothing to the report and does not fail
					// the check.
					if (memReader.Load(fileName, coffDir))
					{
						retMem.Append(memReader.ToString());
						if (!memReader.IsValid)
						{
							if (memReader.ExceedAppMemory && codeErrSent)
							{
								EvvaTo.PxBuildError err = new EvvaTo.PxBuildError(0, "CODE MEMORY ERROR", "", memReader.TaskName, 0);
								_memoryErrors.Add(err);
								codeErrSent = false;
							}
							if (memReader.ExceedNearMemory && nearErrSent)
							{
								EvvaTo.PxBuildError err = new EvvaTo.PxBuildError(0, "NEAR MEMORY ERROR", "", memReader.TaskName, 0);
								_memoryErrors.Add(err);
								nearErrSent = false;
							}
							if (memReader.ExceedFarMemory && farErrSent)
							{
								EvvaTo.PxBuildError err = new EvvaTo.PxBuildError(0, "FAR MEMORY ERROR", "", memReader.TaskName, 0);
								_memoryErrors.Add(err);
								farErrSent = false;
							}

							// This is set for any invalid file, even when none of the three exceed
							// flags is set.
							retValue = false;
						}
					}
				}
			}

			ok = retValue;
			// A failing report ends with an extra line break.
			if (!ok) retMem.AppendLine();
			return retMem.ToString();
		}

		#region Exporter
		//------------------------
		private void Exp_BuildExportFailed(object sender, BuildEventArgs e)
		{
			// Each exporter, linker and compiler handler re-raises the worker's message with the
			// stage id from BuilderTypes. Only the failure handlers set the ERROR message type;
			// the others leave it at 0.
			RaiseBuildFailed(new BuildEventArgs((int)BuilderTypes.EXPORTER, e.Message, (int)BuildMessageType.ERROR));
		}

		private void Exp_BuildExported(object sender, BuildEventArgs e)
		{
			RaiseBuildTeminated(new BuildEventArgs((int)BuilderTypes.EXPORTER, e.Message));
		}

		private void Exp_BuildExporting(object sender, BuildEventArgs e)
		{
			RaiseBuildStarting(new BuildEventArgs((int)BuilderTypes.EXPORTER, e.Message));
		}
		#endregion

		#region Linker
		//------------------------
		private void Linker_LinkFailed(object sender, LinkEventArgs e)
		{
			RaiseBuildFailed(new BuildEventArgs((int)BuilderTypes.LINKER, e.Message, (int)BuildMessageType.ERROR));
		}

		private void Linker_LinkTeminated(object sender, LinkEventArgs e)
		{
			RaiseBuildTeminated(new BuildEventArgs((int)BuilderTypes.LINKER, e.Message));
		}

		private void Linker_LinkMessage(object sender, LinkEventArgs e)
		{
			RaiseBuildMessage(new BuildEventArgs((int)BuilderTypes.LINKER, e.Message));
		}

		private void Linker_LinkStarting(object sender, LinkEventArgs e)
		{
			RaiseBuildStarting(new BuildEventArgs((int)BuilderTypes.LINKER, e.Message));
		}
		#endregion

		#region  Compiler
		//------------------------
		private void Compiler_CompileFailed(object sender, CompilerEventArgs e)
		{
			RaiseBuildFailed(new BuildEventArgs((int)BuilderTypes.COMPILER, e.Message, (int)BuildMessageType.ERROR));
		}

		private void Compiler_CompileTeminated(object sender, CompilerEventArgs e)
		{
			RaiseBuildTeminated(new BuildEventArgs((int)BuilderTypes.COMPILER, e.Message));
		}

		private void Compiler_CompileMessage(object sender, CompilerEventArgs e)
		{
			RaiseBuildMessage(new BuildEventArgs((int)BuilderTypes.COMPILER, e.Message));
		}

		private void Compiler_CompileStarting(object sender, CompilerEventArgs e)
		{
			RaiseBuildStarting(new BuildEventArgs((int)BuilderTypes.COMPILER, e.Message));
		}
		#endregion

		#region Events
		//------------------------
		public event BuildStarting BuildStarting;
		protected void RaiseBuildStarting(BuildEventArgs e)
		{
			// Each raiser does nothing when no handler is subscribed; otherwise handlers run
			// synchronously on the thread that called Generate.
			if (BuildStarting != null) BuildStarting(this, e);
		}

		public event BuildMessage BuildMessage;
		protected void RaiseBuildMessage(BuildEventArgs e)
		{
			if (BuildMessage != null) BuildMessage(this, e);
		}

		public event BuildTeminated BuildTeminated;
		protected void RaiseBuildTeminated(BuildEventArgs e)
		{
			if (BuildTeminated != null) BuildTeminated(this, e);
		}

		public event BuildFailed BuildFailed;
		protected void RaiseBuildFailed(BuildEventArgs e)
		{
			if (BuildFailed != null) BuildFailed(this, e);
		}
		#endregion
	}
}
