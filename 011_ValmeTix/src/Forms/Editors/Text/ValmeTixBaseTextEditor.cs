/*
 * FastColoredTextBox subclass that edits a POU's source. SetPOU loads the source text, IsInComment
 * treats everything after a single quote as comment, and GotoLine, find and read-only debug mode
 * build on the textbox. Derived editors supply the autocomplete menu and the settings through the
 * InitializeAutocompleteMenu and UpdateSettings hooks. Find keeps state across calls:
 * ShowFindDialog resets it, and each FindNext continues after the current selection, wrapping to
 * where the first search began.
 */
using System;
using System.Text.RegularExpressions;
using FastColoredTextBoxNS;
using System.Drawing;
using ValmeTix.Editors;
using ValmeTix.Data;
using VTB2.Debugger;
using System.ComponentModel;
using ValmeTix.Forms.Editors.Text.VTB;
using System.Windows.Forms;
using System.Resources;

namespace ValmeTix.Forms.Editors.Text
{
	public class ValmeTixBaseTextEditor : FastColoredTextBox, IValmeTixEditor, IVTBFindDocumentProvider
	{
		#region Protected Fields

		protected IAutocompleteProvider _autocompleteProvider;
		protected AutocompleteMenu _autoMenu;
		protected ValmeTixPOU _pou;
		protected bool _debugMode;
		protected bool _stopDebug;
		private BackgroundWorker _debugWorker;

		#endregion

		#region Events

		public event RequestFind RequestFind;
		protected void RaiseRequestFind(ValmeTixEditorEventArgs e)
		{
			if (RequestFind != null)
				RequestFind(this, e);
		}

		#endregion

		#region Autocomplete

		public IAutocompleteProvider AutocompleteProvider
		{
			get { return _autocompleteProvider; }
			set
			{
				_autocompleteProvider = value;
				// _autoMenu is created only by a derived editor, so a non-null provider must not
				// be set before it exists.
				if (value != null)
					_autoMenu.Items.ImageList = _autocompleteProvider.CodeCompletionImageList;
			}
		}
		#endregion



		#region Constructors

		public ValmeTixBaseTextEditor()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			this.BorderStyle = BorderStyle.FixedSingle;
		}

		#endregion

		#region Public Methods

		public virtual void GotoLine(int nLine)
		{
			// Takes a 1-based line and clamps it: 0 becomes the first line, and 500 in a 120-line
			// text becomes index 119.
			int line = nLine - 1;
			if (line < 0)
				line = 0;
			if (line >= this.LinesCount)
				line = this.LinesCount - 1;
			this.Selection = new Range(this, 0, line, 0, line);
			this.DoSelectionVisible();
		}

		protected virtual void UpdateSettings()
		{
		}

		public virtual void CommentSelection(bool enable)
		{
		}
		#endregion

		#region Overrided Methods

		/// <summary>
		/// Empty, so the textbox's own go-to dialog never opens.
		/// </summary>
		public override void ShowGoToDialog()
		{
		}

		public override bool IsInComment(Place range)
		{
			if (range.iLine < 0 || range.iLine >= this.Lines.Count)
				return false;
			// The first quote on the line starts the comment. In "x = 1 ' note" the quote is at 6,
			// so column 8 is inside the comment and column 6 is not.
			int idx = this.Lines[range.iLine].IndexOf("'");
			if (idx < 0) return false;
			if (idx < range.iChar)
				return true;
			return false;
		}
		#endregion



		#region Protected Methods

		protected virtual void InitializeAutocompleteMenu()
		{
		}
		#endregion

		#region IValmeTixEditor Members
		[Browsable(false)]
		public IValmeTixDataProvider Provider
		{
			get;
			set;
		}

		[Browsable(false)]
		public ValmeTixPOU Pou
		{
			get { return _pou; }
		}

		[Browsable(false)]
		public IVTBDebugger Debugger
		{
			get;
			set;
		}

		[Browsable(false)]
		public Object EditorControl
		{
			get { return this; }
		}

		public virtual bool SetPOU(ValmeTixPOU p)
		{
			_pou = p;
			// p must not be null; the POU's source replaces the whole text.
			this.Text = _pou.SourceCode;
			this.Invalidate();
			return true;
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

		public virtual bool MenageCommand(int cmd, object[] pars)
		{
			return false;
		}

		#endregion

		#region Debug

		protected virtual void MenageChangeDebugState()
		{
			this.ReadOnly = DebugMode;
			if (!DebugMode)
			{
				StopDebugMode();
				return;
			}
			StartDebugMode();
		}

		protected virtual void StartDebugMode()
		{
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
			_stopDebug = true;
		}

		private void DebugWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Only waits in 10 ms steps for the stop flag, so a stop takes effect within about one
			// step.
			while (!_stopDebug)
			{
				System.Threading.Thread.Sleep(10);
			}
		}

		private void DebugWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.Invalidate();
		}

		private void DebugWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.Invalidate();
			_debugWorker = null;
			_stopDebug = false;
		}
		#endregion

		#region idepIEC charp editor


		public VTBFindForm findForm;

		#region VTB IDE methods

		/// <summary>
		/// The find form is created once and reused. Its text comes from the argument, or else from
		/// a selection on a single line. A multi-line selection keeps the previous text. The host
		/// hears of the request, with that text, through RequestFind.
		/// </summary>
		public override void ShowFindDialog(string findText)
		{
			if (findForm == null)
				findForm = new VTBFindForm(this);

			if (findText != null)
				findForm.tbFind.Text = findText;
			else if (!this.Selection.IsEmpty && this.Selection.Start.iLine == this.Selection.End.iLine)
				findForm.tbFind.Text = this.Selection.Text;

			findForm.tbFind.SelectAll();
			firstSearch = true;
			findForm.Show();
			RaiseRequestFind(new ValmeTixEditorEventArgs(findForm.tbFind.Text));
		}

		/// <summary>
		/// startPlace is where the first search began, and later searches wrap around to stop
		/// there. Opening the find dialog, or a search that found nothing, starts over.
		/// </summary>
		private bool firstSearch = true;
		Place startPlace;
		#endregion

		#region // IVTBFindDocumentProvider Members

		public bool FindNext(string pattern, bool matchCase, bool regex, bool wholeWord)
		{
			// EditorControl is this editor, so the search runs on its own text.
			FastColoredTextBox docTextBox = this.EditorControl as FastColoredTextBox;

			try
			{
				RegexOptions options = matchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
				// Plain text is escaped and whole words are wrapped in \b, so a.b becomes
				// \ba\.b\b.
				if (!regex) pattern = Regex.Escape(pattern);
				if (wholeWord) pattern = "\\b" + pattern + "\\b";

				// A normalized clone, so Start comes before End whatever the selection direction,
				// and the live selection is left alone.
				Range currentSelection = docTextBox.Selection.Clone();
				currentSelection.Normalize();


				if (firstSearch)
				{
					startPlace = currentSelection.Start;
					firstSearch = false;
				}

				// Searching from the selection's end skips the match selected by the last call.
				currentSelection.Start = currentSelection.End;

				// Before wrapping, the search runs to the end of the text; after wrapping, only up
				// to startPlace.
				if (currentSelection.Start >= startPlace)
					currentSelection.End = new Place(docTextBox.GetLineLength(docTextBox.LinesCount - 1), docTextBox.LinesCount - 1);
				else
					currentSelection.End = startPlace;


				// Only the first match is used: it becomes the selection and is scrolled into
				// view.
				foreach (Range r in currentSelection.GetRangesByLines(pattern, options))
				{
					docTextBox.Selection = r;
					docTextBox.DoSelectionVisible();
					docTextBox.Invalidate();
					return true;
				}
				// Nothing was found ahead, and the search did not begin at the start of the text,
				// so the selection moves to (0,0) and the search runs again up to startPlace. The
				// recursive call passes regex true and wholeWord false because the pattern is
				// already escaped and wrapped; the original flags would apply both a second time.
				if (currentSelection.Start >= startPlace && startPlace > Place.Empty)
				{
					docTextBox.Selection.Start = new Place(0, 0);
					FindNext(pattern, matchCase, true, false);
					return true;
				}
				// Not found: the next call starts a new search from the selection as it is then.
				firstSearch = true;
				MessageBox.Show(Velrazo.Core.Globalization.Locale.Instance["@_Non trovato"]);
			}
			catch (Exception ex)
			{
				// An invalid regular expression arrives here as an exception whose message is
				// shown, and the method then returns false.
				MessageBox.Show(ex.Message);
			}
			return false;
		}

		public void Activate()
		{
			Focus();
		}
		#endregion
		#endregion

		#region idep IEC

		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ValmeTixBaseTextEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ValmeTixBaseTextEditor";
			this.Size = new System.Drawing.Size(669, 279);
			this.ResumeLayout(false);
		}



		#endregion



		#region IValmeTixEditor Members


		bool IValmeTixEditor.ReadOnly
		{
			get
			{
				// The interface property maps onto the textbox's own ReadOnly.
				return base.ReadOnly;
			}
			set
			{
				base.ReadOnly = value;
			}
		}

		#endregion
	}

}
