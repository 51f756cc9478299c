/*
 * Converts object files checked in a tree into per-object output files on a BackgroundWorker.
 * Folder and option fields mirror into _iniManager, which is loaded from an ini file beside the
 * executable and saved on close. The worker reads its options only from _iniManager, which
 * btnConvert_Click refreshes before starting. For each file the worker splits lines at "#CODICE#"
 * markers, and CreateObjectFromCode writes each block either as an XML document (target "1") or
 * through VTBObjectImporter (target "2"), optionally with a Base64 JPEG image. Log text and
 * progress return to the UI through ReportProgress codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using VTB2.Core.Services.Objects;

namespace VTB2ObjectConverter
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Non-null only while a conversion runs; Application_Idle and btnConvert_Click read it to
		/// lock the controls and refuse a second start, and Worker_RunWorkerCompleted clears it.
		/// </summary>
		private BackgroundWorker _worker;
		/// <summary>
		/// Rebuilt from the checked tree nodes by btnConvert_Click before each run, then read by
		/// index on the worker thread.
		/// </summary>
		protected List<ObjectFileItem> _filesObject = new List<ObjectFileItem>();
		/// <summary>
		/// Objects already saved from the current source file; the worker clears it per file, and
		/// target "2" uses it to tell apart objects of the same type.
		/// </summary>
		protected List<VTBObject> _objects = new List<VTBObject>();
		private IniManager _iniManager = new IniManager();
		private string _iniFile = string.Empty;

		public MainForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			
			Application.Idle += new EventHandler(Application_Idle);
			
			// Each property setter below also writes the value back into _iniManager, so restoring
			// the fields keeps both in step.
			_iniFile = Application.StartupPath + Path.DirectorySeparatorChar + "VTB2ObjectConverter.ini";
			_iniManager.Load(_iniFile);
			
			SourceFolder = _iniManager.LastSourcePath;
			DestinationFolder = _iniManager.LastDestinationPath;
			ImageFolder = _iniManager.LastImageSourcePath;
			NoCreateObjectFolder = _iniManager.NoCreateObjectFolder;
			TargetVersion = _iniManager.TargetVersion;
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			// The tree is filled here, from the source folder restored in the constructor.
			UpdateList();
		}
		
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			
			// Runs after the base handler, so settings are saved even if a FormClosing handler set
			// e.Cancel.
			_iniManager.Save(_iniFile);
		}
		
		#region UI Events
		void Application_Idle(object sender, EventArgs e)
		{
			// Runs whenever the message queue goes idle, so the controls unlock as soon as _worker
			// is set back to null.
			bool enable = _worker == null;
				
			tbVTBObjectDestinationFolder.Enabled = enable;
			tbVTBObjectSourceFolder.Enabled = enable;
			
			btnConvert.Enabled = enable;
			btnVTBObjectDestinationFolder.Enabled = enable;
			btnVTBObjectSourceFolder.Enabled = enable;
			tvSourceObjects.Enabled = enable;
			cbNoCreateObjectFolder.Enabled = enable;
			cbTargetVersion.Enabled = enable;
		}
		#endregion
		
		#region Properties
		public string SourceFolder
		{
			get{ return tbVTBObjectSourceFolder.Text; }
			set{
				tbVTBObjectSourceFolder.Text = value;
				_iniManager.LastSourcePath = value;
			}
		}
		
		public string ImageFolder
		{
			get{ return tbVTBObjectImagesSourceFolder.Text; }
			set{
				tbVTBObjectImagesSourceFolder.Text = value;
				_iniManager.LastImageSourcePath = value;
			}
		}
		
		public string DestinationFolder
		{
			get{ return tbVTBObjectDestinationFolder.Text; }
			set{
				tbVTBObjectDestinationFolder.Text = value;
				_iniManager.LastDestinationPath = value;
			}
		}
		
		/// <summary>
		/// Unlike the other setters this one does not touch _iniManager;
		/// cbNoCreateObjectFolder_CheckedChanged copies the value when it changes.
		/// </summary>
		public bool NoCreateObjectFolder
		{
			get{ return cbNoCreateObjectFolder.Checked; }
			set{ cbNoCreateObjectFolder.Checked = value; }
		}
		
		public string TargetVersion
		{
			get{
				return cbTargetVersion.SelectedItem.ToString(); 
			}
			set{
				cbTargetVersion.SelectedItem = value;
				_iniManager.TargetVersion = value;
			}
		}
		#endregion
		
		#region Private Methods
		private void UpdateList()
		{
			// The tree is rebuilt from scratch; a missing source folder leaves it empty.
			tvSourceObjects.Nodes.Clear();
			
			if(!Directory.Exists(SourceFolder))
				return;
				
			// Each .mco becomes a category node whose listed names are resolved against the source
			// folder and tagged with the category as Group; an .mco with no entries adds no node.
			string[] files = Directory.GetFiles(SourceFolder, "*.mco");
			if(files != null){
				foreach(string file in files){
					McoManager mcoMngr = new McoManager();
					mcoMngr.Load(file);
					
					if(mcoMngr.Count > 0){
						TreeNode parentNode = tvSourceObjects.Nodes.Add(mcoMngr.CategoryName);
						
						foreach(string objFilename in mcoMngr){
							ObjectFileItem fileItem = new ObjectFileItem(Path.Combine(SourceFolder, objFilename));
							fileItem.Group = mcoMngr.CategoryName;
							
							TreeNode childNode = new TreeNode(fileItem.ToString());
							childNode.Tag = fileItem;
							
							parentNode.Nodes.Add(childNode);
						}
					}
				}
			}
			
			// Loose .vco files become top-level leaves with no Group, so the worker writes them
			// straight into the destination folder.
			files = Directory.GetFiles(SourceFolder, "*.vco");
			if(files != null){
				foreach(string file in files){
					ObjectFileItem fileItem = new ObjectFileItem(file);
					
					TreeNode childNode = new TreeNode(fileItem.ToString());
					childNode.Tag = fileItem;
					
					tvSourceObjects.Nodes.Add(childNode);
				}
			}
		}
		#endregion
		
		#region BAckground Task
		private void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			int total = _filesObject.Count;
			// Code 0 carries the file count, so the bar's maximum matches the i+1 values reported
			// per file.
			_worker.ReportProgress(0, total);
			
			try{
			
			for(int i=0; i<total; i++)
			{
				ObjectFileItem file = _filesObject[i];
				string pth = file.Filename;
				string destPath = _iniManager.LastDestinationPath;
				
				// With folder creation on and a grouped file, output goes under destination\Group;
				// if that folder cannot be created the file is skipped.
				if(!_iniManager.NoCreateObjectFolder && !string.IsNullOrEmpty(file.Group)){
					destPath += Path.DirectorySeparatorChar + file.Group;
					if(!Directory.Exists(destPath)){
						bool result = true;
						
						try{
							_worker.ReportProgress(i+1, "-----------------------------------------------------\n");
							_worker.ReportProgress(i+1, "Creazione cartella '" + destPath + "'...");
							Directory.CreateDirectory(destPath);
							_worker.ReportProgress(i+1, "Ok\n");	
						}
						catch{
							_worker.ReportProgress(i+1, "Fallita\n");	
							result = false;
						}
						
						_worker.ReportProgress(i+1, "-----------------------------------------------------\n");
						if(!result)
							continue;
					}
				}
				
				_worker.ReportProgress(i+1, "-----------------------------------------------------\n");
				_worker.ReportProgress(i+1, "Conversione file '" + pth + "'\n");
				_worker.ReportProgress(i+1, "-----------------------------------------------------\n");
				
				if(!File.Exists(pth))
				{
					_worker.ReportProgress(i+1, "Errore!!! il file non esiste\n");
					continue;
				}
				
				_worker.ReportProgress(i+1, "Estrazione del codice...");
				
				// Example: destination D, group G, file pump.vco gives D\G\pump; otherwise output
				// goes to destPath unchanged. A failure creating it reaches the outer catch, which
				// ends the loop.
				string outDir = destPath;
				if(!_iniManager.NoCreateObjectFolder && !string.IsNullOrEmpty(file.Group))
					outDir += Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(pth);
				
				if(!Directory.Exists(outDir))
					Directory.CreateDirectory(outDir);
				
				string[] rows = File.ReadAllLines(pth);
	
				CodeBlocks blocks = new CodeBlocks();
				
				LinesList currentBlock = null;
				// Each "#CODICE#" line starts a new block and is kept as its first line; lines
				// before the first marker are dropped. Example: rows x, #CODICE#, a, b, #CODICE#,
				// c give blocks [#CODICE#, a, b] and [#CODICE#, c].
				foreach(string row in rows)
				{
					string temp = row.TrimEnd(new char[] {'\n', '\r', ' '});
		            if (temp == "#CODICE#")
		            {
		                if (currentBlock != null)
		                    blocks.Add(currentBlock);
		                currentBlock = new LinesList();
		            }
		            
		            if (currentBlock != null)
		                currentBlock.Add(temp);
				}	
				if (currentBlock != null)
	                blocks.Add(currentBlock);
				
				_worker.ReportProgress(i+1, "Ok\n");
				_worker.ReportProgress(i+1, "Trovati " + blocks.Count + " oggetti\n");
				
				// Cleared per source file, so the type check for target "2" only compares objects
				// from the same file.
				_objects.Clear();
				
				int n=0;
				foreach(LinesList block in blocks)
				{
					n++;
					// A block with fewer than three lines, or no '$' on its third line, yields an
					// empty name and is counted but not converted.
					string name = block.ObjectName;
					if(string.IsNullOrEmpty(name)){
						_worker.ReportProgress(i+1, "Nome oggetto " + n + " non valido\n");
						continue;
					}
					_worker.ReportProgress(i+1, "Conversione oggetto '" +  name + "'...");
					
					if(CreateObjectFromCode(block, outDir, Path.GetFileName(pth)))
						_worker.ReportProgress(i+1, "Ok\n");
					else
						_worker.ReportProgress(i+1, "Fallita\n");
				}
				
				// Pauses one second after every file, so a run takes at least one second per file.
				System.Threading.Thread.Sleep(1000);
			}
			
			}
			catch(Exception ex){
				// Any uncaught exception stops the remaining files; code -1 sends its message as
				// log text without moving the bar.
				_worker.ReportProgress(-1, ex.Message);
			}			
		}
		void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Codes: -1 appends an error message, 0 resets the bar and clears the log, and any
			// other value sets the bar and appends text.
			if(e.ProgressPercentage == -1)
			{
				tbCopyTask.Text += e.UserState.ToString();
				// Selecting at the end of the text leaves the caret after the newest entry.
				tbCopyTask.Select(tbCopyTask.Text.Length, 1);
			}
			else if(e.ProgressPercentage == 0)
			{
				pbCopyTask.Minimum = 0;
				pbCopyTask.Maximum = Convert.ToInt32(e.UserState);
				pbCopyTask.Value = 0;
				
				tbCopyTask.Text = string.Empty;	
			}
			else
			{
				pbCopyTask.Value = e.ProgressPercentage;
				
				tbCopyTask.Text += e.UserState.ToString();
				tbCopyTask.Select(tbCopyTask.Text.Length, 1);
			}
		}
		void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if(_worker != null)
			{
				// Clearing _worker is what lets Application_Idle unlock the controls and
				// btnConvert_Click start another run.
				_worker = null;
			}
			
			tbCopyTask.Text += "\nOperazione terminata\n";
			tbCopyTask.Select(tbCopyTask.Text.Length, 1);
			pbCopyTask.Value = 0;
		}
		#endregion

		#region Conversion
		/// <summary>
		/// Crea l'oggetto dalla lista delle linee del codice
		/// </summary>
		/// <param name="lines">Lista delle linee del codice</param>
		/// <param name="pth">cartella di destinazione dell'oggetto</param>
		/// <returns></returns>
		private bool CreateObjectFromCode(LinesList lines, string pth, string filename)
		{
			// Returns false when the target "2" import gives null or the target version is neither
			// "1" nor "2"; write errors propagate to the worker's outer catch.
			string objName = lines.ObjectName;
			string fileExt = Path.GetExtension(filename);
			string destFilename = objName;
			
			// Computed once and used by both targets; empty when no image was found.
			string imgString = GetImageStringFromCode(lines);
			
			if(_iniManager.TargetVersion == "1") // Vtb 1
			{
				//Create XML Document:
				Velrazo.Core.Xml.PxXmlOutput xml = new Velrazo.Core.Xml.PxXmlOutput();
				xml
			    		.XmlDeclaration("1.0", "UTF-16", "")
			    		.Node("VTBObject").Within()
			    		.Node("Name").InnerText(objName)
			    		.Node("CodeType").InnerText("1")
			    		.Node("Version").InnerText(lines.ObjectVersion)
			    		.Node("Image").InnerText(imgString)
			    		.Node("Code").InnerText(lines.ToString(), true)
			    		.EndWithin();
				
				string fullPath;
		    		fullPath = pth + Path.DirectorySeparatorChar + destFilename;
		    		int n = 1;
				// Example: if the file named "Pump" exists, the loop tries "Pump1" plus the source
				// extension, then "Pump2", until a free name is found.
				while(File.Exists(fullPath))
				{
		    			fullPath = pth + Path.DirectorySeparatorChar + objName + n + fileExt;
		    			n++;
				}
				
				xml.GetXmlDocument().Save(fullPath);
				return true;
			}
			else if(_iniManager.TargetVersion == "2") // Vtb 2 o superiori
			{
				// No numbered fallback here: the name is objName plus the source extension, with
				// the version inserted only on a type clash.
				string fullPath = pth + Path.DirectorySeparatorChar + destFilename;
				VTBObjectDefs vtb1Code = new VTBObjectDefs();
				vtb1Code.AddRange(lines);
				
				VTBObject vtb2Obj = new VTBObjectImporter().ImportObject(vtb1Code);
				if(vtb2Obj == null)
					return false;
				
				// Devo verificare se il nome del file coincide con qualche nome di oggetto
				// presente all'interno dello stesso file presente in altrbe destinazioni
				foreach(VTBObject obj in _objects)
				{
					// Example: a second object of type "pump" (compared case-insensitively) with
					// Version 2 is saved as Pump2.vco instead of Pump.vco.
					if(string.Compare(obj.ObjectType, vtb2Obj.ObjectType, true) == 0)
					{
						fullPath += vtb2Obj.Version;	
						break;
					}
				}
				fullPath += fileExt;
				
				vtb2Obj.Save(fullPath, imgString);
				
				// Recording the object lets later blocks of the same file detect the type clash.
				_objects.Add(vtb2Obj);
				return true;
			}
			
			return false;
		}
		
		protected string GetImageStringFromCode(LinesList code)
		{
			Image img = null;
			bool bProprietaSection = false;
			
			// Only rows between "#PROPRIETA#" and "#END PROPRIETA#" (case-insensitive) are read.
			// Example: "P16=3,pump.bmp" splits to "3,pump.bmp", then "pump.bmp", which is looked
			// up in the image folder.
			foreach(string row in code)
			{
				if(!bProprietaSection)
				{
					if(string.Compare(row, "#PROPRIETA#", true) == 0)
						bProprietaSection = true;
				}
				else
				{
					if(string.Compare(row, "#END PROPRIETA#", true) == 0)
					{
						bProprietaSection = false;
						break;
					}
					
					string[] split = row.Split(new char[] { '=' });
					if(split.Length >= 2)
					{
						if(string.Compare(split[0], "P16", true) == 0)
						{
							split = split[1].Split(new char[] { ',' });
							if(split.Length >= 2)
							{
								string filename = split[1];
								string fullPath = _iniManager.LastImageSourcePath + Path.DirectorySeparatorChar + filename;
								// A missing image file does not end the scan; later P16 rows are
								// still tried.
								if(File.Exists(fullPath))
								{
									try
									{
										img = Image.FromFile(fullPath);
										break;
									}
									catch
									{
										// A load failure also ends the scan, leaving no image.
										img = null;
										break;
									}
								}
							}
						}
					}
				}
			}
			
			if(img == null)
				return string.Empty;
			
			// The image is re-encoded as JPEG; GetBuffer can be longer than the written data, so
			// only Length bytes are encoded.
			MemoryStream s = new MemoryStream();
			img.Save(s, System.Drawing.Imaging.ImageFormat.Jpeg);
			int len = Convert.ToInt32(s.Length);
			return Convert.ToBase64String(s.GetBuffer(), 0, len);
		}
		#endregion
		
		private void btnVTBObjectSourceFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg =  new FolderBrowserDialog();
			dlg.SelectedPath = tbVTBObjectSourceFolder.Text;
			if(dlg.ShowDialog() != DialogResult.OK)
				return;
			SourceFolder = dlg.SelectedPath;
			
			// The tree is rebuilt only when the folder is picked here, not when the text box is
			// edited.
			UpdateList();
		}
		
		private void btnVTBObjectDestinationFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg =  new FolderBrowserDialog();
			dlg.SelectedPath = tbVTBObjectDestinationFolder.Text;
			if(dlg.ShowDialog() != DialogResult.OK)
				return;
			DestinationFolder = dlg.SelectedPath;
		}
		
		private void btnVTBObjectImagesSourceFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg =  new FolderBrowserDialog();
			dlg.SelectedPath = tbVTBObjectImagesSourceFolder.Text;
			if(dlg.ShowDialog() != DialogResult.OK)
				return;
			ImageFolder = dlg.SelectedPath;
		}
		
		void btnConvert_Click(object sender, EventArgs e)
		{
			if(_worker != null)
				return;
			
			// Only emptiness is checked; the worker creates missing output folders itself.
			if(string.IsNullOrEmpty(DestinationFolder))
			{
				MessageBox.Show("Cartella di destinazione non valida", "Attenzione", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			
			_filesObject.Clear();
			
			// lettura lista oggetti selezionati
			foreach(TreeNode node in tvSourceObjects.Nodes)
			{
				// An unchecked group is skipped entirely, even if some of its children are
				// checked.
				if(node.Checked)
				{
					// vedo se è un nodo fisico o un nodo di gruppo
					if(node.Nodes.Count == 0)
					{
						// nodo fisico
						if(node.Checked)
						{
							// Leaves hold an ObjectFileItem in Tag, set by UpdateList.
							ObjectFileItem item  = node.Tag as ObjectFileItem;
							_filesObject.Add(item);
						}
					}
					else
					{
						// nodo di gruppo, analizzo l'intero gruppo
						foreach(TreeNode child in node.Nodes)
						{
							if(child.Checked)
							{
								ObjectFileItem item  = child.Tag as ObjectFileItem;
								_filesObject.Add(item);
							}
						}
					}
				}
			}
				
			// Nothing is queued when no leaf is checked, so the worker never runs with an empty
			// list.
			if(_filesObject.Count <= 0)
			{
				MessageBox.Show("Nessun file oggetti VTB selezionato per la conversione", "Attenzione", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			
			// The worker reads these options from _iniManager, so they are copied before it
			// starts.
			_iniManager.LastDestinationPath = this.DestinationFolder;
			_iniManager.LastImageSourcePath = this.ImageFolder;
			_iniManager.NoCreateObjectFolder = this.NoCreateObjectFolder;
			_iniManager.TargetVersion = this.TargetVersion;
			
			// Handlers are attached before RunWorkerAsync; ProgressChanged and RunWorkerCompleted
			// are raised on the UI thread that created the worker.
			_worker = new BackgroundWorker();
			_worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
			_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
			_worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
			_worker.WorkerReportsProgress = true;
			
			_worker.RunWorkerAsync();
		}
		
		void tvSourceObjects_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Controllo se è un nodo padre e devo "propagare" la selezione
			if(e.Node.Nodes.Count > 0)
			{
				foreach(object obj in e.Node.Nodes)
				{
					TreeNode childNode = obj as TreeNode;
					// Setting each child raises AfterCheck again for that child, which has no
					// children, so the recursion stops there.
					childNode.Checked = e.Node.Checked;
				}
			}
		}
		void cbTargetVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Keeps _iniManager in step when the user picks a version.
			_iniManager.TargetVersion = cbTargetVersion.SelectedItem.ToString();
		}
		void cbNoCreateObjectFolder_CheckedChanged(object sender, EventArgs e)
		{
			_iniManager.NoCreateObjectFolder = cbNoCreateObjectFolder.Checked;
		}
	}
}
