/*
 * UserControl that wraps a single text editor. The constructor builds it through the virtual
 * CreateTextEditor, sizes it to fill the control, and raises its text and find events again with
 * this control as sender. DescriptionFile, AutocompleteProvider, Pou and SetPOU pass straight
 * through to that inner editor. Setting DebugMode makes the control and the editor read-only and
 * runs a BackgroundWorker loop that calls MenageDebugLoop at the configured interval until it is
 * stopped.
 */
using System;
using System.Windows.Forms;
using FastColoredTextBoxNS;
using System.Drawing;
using VTB2.Debugger;
using System.ComponentModel;

namespace ValmeTix.Forms.Editors.Text
{
	public partial class ValmeTixBaseTextCodeEditor : UserControl, ValmeTix.Editors.IValmeTixEditor
	{
		#region Protected Fields

		protected ValmeTixBaseTextEditor _textEditor;
		protected bool _debugMode;
		protected bool _stopDebug;
		private BackgroundWorker _debugWorker;

		#endregion

		#region Events

		public event EventHandler<TextChangedEventArgs> TextChanged;
		protected void RaiseTextChanged(TextChangedEventArgs e)
		{
			if (TextChanged != null)
				TextChanged(this, e);
		}

		public event EventHandler<TextChangedEventArgs> TextChangedDelayed;
		protected void RaiseTextChangedDelayed(TextChangedEventArgs e)
		{
			if (TextChangedDelayed != null)
				TextChangedDelayed(this, e);
		}
		public event RequestFind RequestFind;
		protected void RaiseRequestFind(ValmeTixEditorEventArgs e)
		{
			if (RequestFind != null)
				RequestFind(this, e);
		}
		#endregion

		#region Constructors

		public ValmeTixBaseTextCodeEditor()
		{
			InitializeComponent();

			// CreateTextEditor is virtual and runs during this constructor, before a derived
			// class's constructor body, so an override must not rely on fields that body sets.
			this._textEditor = CreateTextEditor();
			if (this._textEditor == null)
				throw new ValmeTixException("No text editor created");

			this._textEditor.Location = new Point(0, 0);
			// Sized to the designer size, then kept filling the control by anchoring on all four
			// sides.
			this._textEditor.Size = new Size(this.Width, this.Height);
			this._textEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this._textEditor.BorderStyle = BorderStyle.FixedSingle;
			this._textEditor.TextChanged += new EventHandler<TextChangedEventArgs>(Editor_TextChanged);
			this._textEditor.TextChangedDelayed += new EventHandler<TextChangedEventArgs>(Editor_TextChangedDelayed);
			this._textEditor.RequestFind += new RequestFind(Editor_RequestFind);
			this.Controls.Add(this._textEditor);
		}

		private void Editor_RequestFind(object sender, ValmeTixEditorEventArgs e)
		{
			RaiseRequestFind(e);
		}

		private void Editor_TextChanged(object sender, TextChangedEventArgs e)
		{
			RaiseTextChanged(e);
		}

		private void Editor_TextChangedDelayed(object sender, TextChangedEventArgs e)
		{
			RaiseTextChangedDelayed(e);
		}

		#endregion



		protected virtual ValmeTixBaseTextEditor CreateTextEditor()
		{
			return new ValmeTixBaseTextEditor();
		}

		#region IValmeTixEditor Members

		public string DescriptionFile
		{
			get { return _textEditor.DescriptionFile; }
			set { _textEditor.DescriptionFile = value; }
		}

		public IAutocompleteProvider AutocompleteProvider
		{
			get { return _textEditor.AutocompleteProvider; }
			set { _textEditor.AutocompleteProvider = value; }
		}

		public virtual string FilenameReference
		{
			get { return string.Empty; }
		}

		[Browsable(false)]
		public ValmeTix.Editors.IValmeTixDataProvider Provider
		{
			get;
			set;
		}

		[Browsable(false)]
		public IVTBDebugger Debugger
		{
			get;
			set;
		}

		[Browsable(false)]
		public ValmeTix.Data.ValmeTixPOU Pou
		{
			get { return _textEditor.Pou; }
		}

		[Browsable(false)]
		public Object EditorControl
		{
			get { return _textEditor; }
		}

		/// <summary>
		/// Only stores the flag; MenageChangeDebugState sets the inner editor's ReadOnly as well.
		/// </summary>
		public bool ReadOnly
		{
			get;
			set;
		}

		public bool DebugMode
		{
			get { return _debugMode; }
			set
			{
				_debugMode = value;
				MenageChangeDebugState();
			}
		}

		public virtual bool SetPOU(ValmeTix.Data.ValmeTixPOU p)
		{
			_textEditor.SetPOU(p);
			return true;
		}

		#endregion

		public virtual bool MenageCommand(int cmd, object[] pars)
		{
			// Command 1 copies the editor text into the POU, which must already be set through
			// SetPOU. Any other command returns false.
			if (cmd == 1)//save command
			{
				Pou.SourceCode = _textEditor.Text;
				return true;
			}
			return false;
		}

		#region Debug

		protected virtual void MenageChangeDebugState()
		{
			this.ReadOnly = DebugMode;
			this._textEditor.ReadOnly = DebugMode;
			if (!DebugMode)
			{
				StopDebugMode();
				return;
			}
			StartDebugMode();
		}

		protected virtual void StartDebugMode()
		{
			// One worker at a time: a start while a worker exists, even one still stopping, does
			// nothing.
			if (_debugWorker != null)
				return;
			_debugWorker = new BackgroundWorker();
			_debugWorker.WorkerReportsProgress = true;
			_debugWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DebugWorker_RunWorkerCompleted);
			_debugWorker.ProgressChanged += new ProgressChangedEventHandler(DebugWorker_ProgressChanged);
			_debugWorker.DoWork += new DoWorkEventHandler(DebugWorker_DoWork);
			_debugWorker.RunWorkerAsync();
		}

		protected virtual void StopDebugMode()
		{
			if (_debugWorker == null)
				return;
			// Only raises the flag. The loop ends after its current sleep, and RunWorkerCompleted
			// then clears the worker.
			_stopDebug = true;
		}

		protected virtual void MenageDebugLoop()
		{

		}

		private void DebugWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// The interval is read once, so a changed DebugInterval applies from the next start.
			int delay = ValmeTixEditorSettings.Instance.IECSettings.General.DebugInterval;
			while (!_stopDebug)
			{
				// Runs on the worker thread, so an override must marshal any control access to the
				// UI thread.
				MenageDebugLoop();
				System.Threading.Thread.Sleep(delay);
			}
		}

		private void DebugWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.Invalidate();
		}

		private void DebugWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.Invalidate();
			// Raised on the thread that started the worker. Resetting both fields here lets
			// StartDebugMode run again.
			_debugWorker = null;
			_stopDebug = false;
		}
		#endregion


		private void valmeTixComboFunction_SelectedIndexChanged(object sender, EventArgs e)
		{

		}



	}


}
