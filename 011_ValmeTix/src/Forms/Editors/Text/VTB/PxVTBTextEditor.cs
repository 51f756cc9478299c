/*
 * Sets up the text editor for the Custom language. It swaps in PxVTBSyntaxHighlighter, registers a
 * zigzag error style, and wires an autocomplete menu that gets its items from AutocompleteProvider
 * on each request. Editor options are copied from the shared VTB settings at construction and
 * again whenever those settings change. Dispose detaches from that shared event.
 */
using System;
using FastColoredTextBoxNS;
using System.Drawing;
using ValmeTix.Editors;

namespace ValmeTix.Forms.Editors.Text.VTB
{
	public class PxVTBTextEditor : ValmeTixBaseTextEditor
	{
		#region Constructors

		public PxVTBTextEditor()
		{
			this.Language = Language.Custom;
			this.AutoIndent = true;
			InitializeComponent();
			if (this.SyntaxHighlighter != null)
				this.SyntaxHighlighter.Dispose();

			SyntaxHighlighter = new PxVTBSyntaxHighlighter();
			this.AddStyle(_errStyle);
			// Must run before UpdateSettings, which writes to _autoMenu.
			InitializeAutocompleteMenu();

			ValmeTixEditorSettings.Instance.SettingsModified += new SettingsModified(EditorSettings_SettingsModified);
			UpdateSettings();
		}

		private void EditorSettings_SettingsModified(object sender, ValmeTixDataEventArgs e)
		{
			UpdateSettings();
		}

		protected override void InitializeAutocompleteMenu()
		{
			try
			{
				VTBAutocompleteMenu autoMenu = new VTBAutocompleteMenu(this);
				autoMenu.FillSourceItemsRequest += new FillSourceItemsRequest(AutoMenu_FillSourceItemsRequest);
				_autoMenu = autoMenu;
			}
			catch
			{

			}
		}

		private void AutoMenu_FillSourceItemsRequest(object sender, FillSourceItemsEventArgs e)
		{
			// With no provider, or with the menu turned off, an empty collection is set so the
			// menu has nothing to show.
			if (AutocompleteProvider == null)
			{
				_autoMenu.Items.SetAutocompleteItems(new AutocompleteItemsCollection());
				return;
			}
			if (!AutocompleteProvider.MenuEnabled)
			{
				_autoMenu.Items.SetAutocompleteItems(new AutocompleteItemsCollection());
				return;
			}
			AutocompleteItemsCollection sourceItemsCollection = AutocompleteProvider.GetAutocompleteItems(e.Text);
			_autoMenu.Items.SetAutocompleteItems(sourceItemsCollection);
		}

		#endregion

		#region Override Methods

		public override void CommentSelection(bool enable)
		{
			// Whatever enable is, the textbox's comment action runs with the CommentPrefix, which
			// the highlighter sets to a single quote.
			this.DoAction(FCTBAction.CommentSelected);
		}

		#endregion
		#region Public Methods

		public virtual void SetErrorStyle(Range range)
		{
			range.SetStyle(_errStyle);
		}

		public virtual void ClearErrors()
		{
			// Removes the error underline from the whole text, not from just one range.
			this.Range.ClearStyle(_errStyle);
		}

		#endregion

		#region Protected Methods

		protected override void UpdateSettings()
		{
			ValmeTixVTBSettings settings = ValmeTixEditorSettings.Instance.IECSettings.VTB;
			this.Font = settings.Font;
			this.ShowLineNumbers = settings.ShowLinesNumbers;
			this.AutoIndent = settings.UseAutoindentation;
			// A provider assigned later gets ShowIntellisense only when the settings change again.
			if (AutocompleteProvider != null)
				AutocompleteProvider.MenuEnabled = settings.ShowIntellisense;
			_autoMenu.AppearInterval = settings.TimeForIntellisense;
			_autoMenu.MinFragmentLength = settings.CharNumForIntellisense;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A new delegate with the same target and method removes the earlier subscription,
				// so the shared settings object no longer holds or calls this control.
				ValmeTixEditorSettings.Instance.SettingsModified -= new SettingsModified(EditorSettings_SettingsModified);
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

		#region Fields
		private System.ComponentModel.IContainer components;
		PxVTBErrorStyle _errStyle = new PxVTBErrorStyle(Pens.Red);
		#endregion
	}
}
