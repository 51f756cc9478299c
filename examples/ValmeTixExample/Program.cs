using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using FastColoredTextBoxNS;
using ValmeTix;
using ValmeTix.Data;
using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;
using ValmeTix.Editors;
using ValmeTix.Forms.Editors;
using ValmeTix.Forms.Editors.Graphic;
using ValmeTix.Forms.Editors.Graphic.LD;
using ValmeTix.Forms.Editors.Text;
using ValmeTix.Forms.Editors.Text.VTB;
using Velrazo.Core.Xml;
using VTB2.Debugger;

namespace ValmeTixExample
{
    /// <summary>
    /// Does the host's part for the ValmeTix editors: a form with the editor of a POU (an LD one
    /// and a VTB text one, picked in the list), the three toolbars wired to MenageCommand,
    /// save/load of the POUs as XML, find, debug mode, the settings page and, for the text editor,
    /// autocomplete, go to line, comment selection and error marks.
    /// </summary>
    public class MainForm : Form, IValmeTixToolbarProvider
    {
        private const string FileName = "ValmeTixExample.xml";
        private ValmeTixPOUCollection _pous = new ValmeTixPOUCollection();
        private IValmeTixEditor _editor;
        private Panel _editorPanel = new Panel();
        private TextBox _findText = new TextBox();
        private ToolStripComboBox _pouList = new ToolStripComboBox();
        private ExampleDebugger _debugger = new ExampleDebugger();
        private bool _debug;

        public event DocumentActivated DocumentActivated;

        public MainForm()
        {
            Text = "ValmeTix example";
            Size = new Size(1270, 900);
            _editorPanel.Dock = DockStyle.Fill;
            Controls.Add(_editorPanel);
            // The text that Find looks for
            _findText.Dock = DockStyle.Bottom;
            Controls.Add(_findText);

            ToolStrip host = new ToolStrip();
            AddButton(host, "Undo", delegate { _editor.MenageCommand((int)ValmeTixEditorCommands.cmdUndo, null); });
            AddButton(host, "Redo", delegate { _editor.MenageCommand((int)ValmeTixEditorCommands.cmdRedo, null); });
            AddButton(host, "Delete", delegate { _editor.MenageCommand((int)ValmeTixEditorCommands.cmdCut, null); });
            AddButton(host, "Save XML", delegate { SavePOUs(); });
            AddButton(host, "Load XML", delegate { LoadPOUs(); });
            AddButton(host, "Find", delegate { Find(_findText.Text); });
            AddButton(host, "Debug", delegate { ToggleDebug(); });
            AddButton(host, "Settings", delegate { ShowSettings(); });
            // The text editor's own commands; the line number is the one in the bottom box
            AddButton(host, "Go to line", delegate { TextEditor.GotoLine(int.Parse(_findText.Text)); TextEditor.Focus(); });
            AddButton(host, "Comment", delegate { TextEditor.CommentSelection(true); });
            AddButton(host, "Error mark", delegate { TextEditor.SetErrorStyle(TextEditor.Selection); });
            AddButton(host, "Clear errors", delegate { TextEditor.ClearErrors(); });
            _pouList.DropDownStyle = ComboBoxStyle.DropDownList;
            _pouList.SelectedIndexChanged += delegate { ShowPOU(_pous.Find(_pouList.Text)); };
            host.Items.Add(_pouList);

            // Docked top in reverse order: the last one added is the topmost.
            foreach (ValmeTixBaseToolbar tb in new ValmeTixBaseToolbar[] { new ValmeTixGraphToolbar(), new ValmeTixNetworksToolbar(), new ValmeTixLDToolbar() })
            {
                tb.Provider = this;
                tb.EditorCommand += delegate(object sender, ValmeTixEditorEventArgs e) { _editor.MenageCommand(e.CmdId, null); };
                Controls.Add(tb);
            }
            Controls.Add(host);

            ValmeTixPOU pou = ValmeTixPOUFactory.CreatePOU(ValmeTixPOUType.pouProgram, ValmeTixPOUSourceType.iecLD);
            pou.Name = "Main";
            _pous.Add(pou);
            ValmeTixPOU text = ValmeTixPOUFactory.CreatePOU(ValmeTixPOUType.pouProgram, ValmeTixPOUSourceType.iecCustom);
            text.Name = "Text";
            text.SourceCode = "' Motor control\r\n'/// Starts the motor while Start is on\r\nFUNCTION RUN(T AS LONG) AS VOID\r\n    IF Start = 1 THEN\r\n        Motor = 1\r\n        PRINT \"motor on\"\r\n    ENDIF\r\nENDFUNCTION\r\n#Region Helpers\r\nFUNCTION CLR() AS VOID\r\n    Motor = 0\r\nENDFUNCTION\r\n#End Region\r\n";
            _pous.Add(text);
            _pouList.Items.AddRange(new object[] { "Main", "Text" });
            _pouList.SelectedIndex = 0;
        }

        /// <summary>
        /// The VTB text editor shown, or null while the LD editor is.
        /// </summary>
        private PxVTBTextEditor TextEditor
        {
            get { return _editor.EditorControl as PxVTBTextEditor; }
        }

        /// <summary>
        /// The toolbar images are blank placeholders, so the buttons show their command as text;
        /// the graphic toolbar's hidden buttons (block, return, label) are shown, not the comment
        /// button, which no editor handles.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            foreach (Control c in Controls)
                if (c is ValmeTixBaseToolbar)
                    foreach (ToolStripItem item in ((ToolStrip)c).Items)
                        if (item is ToolStripButton)
                        {
                            item.Text = item.Tag.ToString().Replace("cmd", "").Replace("ld", "");
                            item.Visible = !GraphicEditorCommands.cmdAddComment.Equals(item.Tag);
                        }
        }

        private static void AddButton(ToolStrip ts, string text, EventHandler click)
        {
            ToolStripButton b = new ToolStripButton(text);
            b.Click += click;
            ts.Items.Add(b);
        }

        /// <summary>
        /// Saves the edits of the editor shown into its POU, then puts the editor that the factory
        /// gives for the POU in the panel and tells the toolbars. The text editor gets the
        /// autocomplete provider, and its find dialog puts its text in the bottom box.
        /// </summary>
        private void ShowPOU(ValmeTixPOU pou)
        {
            if (_editor != null)
                _editor.MenageCommand((int)ValmeTixEditorCommands.cmdSave, null);
            _editorPanel.Controls.Clear();
            _editor = ValmeTixEditorFactory.CreateEditor(pou);
            _editor.Provider = new ExampleDataProvider();
            ValmeTixBaseTextCodeEditor code = _editor as ValmeTixBaseTextCodeEditor;
            if (code != null)
            {
                code.AutocompleteProvider = new ExampleAutocompleteProvider();
                code.RequestFind += delegate(object sender, ValmeTixEditorEventArgs e) { _findText.Text = e.Text; };
            }
            _editor.SetPOU(pou);
            Control ctrl = (Control)_editor.EditorControl;
            ctrl.Dock = DockStyle.Fill;
            _editorPanel.Controls.Add(ctrl);
            if (DocumentActivated != null)
                DocumentActivated(this, _editor);
        }

        private void SavePOUs()
        {
            _editor.MenageCommand((int)ValmeTixEditorCommands.cmdSave, null);
            PxXmlOutput output = new PxXmlOutput();
            output.XmlDeclaration();
            _pous.Serialize(output);
            output.GetXmlDocument().Save(FileName);
        }

        private void LoadPOUs()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(FileName);
            _pous.Deserialize(doc.DocumentElement);
            _editor = null;
            ShowPOU(_pous.Find(_pouList.Text));
        }

        /// <summary>
        /// Selects the first object whose name contains the text; the text editor opens its find
        /// dialog for it instead.
        /// </summary>
        private void Find(string text)
        {
            if (TextEditor != null)
            {
                TextEditor.ShowFindDialog(text);
                return;
            }
            ValmeTixReferencesCollection refs = _editor.Pou.Find(text, false, false);
            ValmeTixBaseGraphEditor graph = _editor.EditorControl as ValmeTixBaseGraphEditor;
            if (refs.Count > 0 && graph != null)
            {
                graph.SelectObject(refs[0].NetworkId, refs[0].Location.Row, refs[0].Location.Column);
                graph.Invalidate();
            }
        }

        private void ToggleDebug()
        {
            _debug = !_debug;
            _editor.MenageCommand((int)ValmeTixEditorCommands.cmdDebugMode, new object[] { _debugger, _debug ? 1 : 0 });
        }

        private void ShowSettings()
        {
            Form dlg = new Form();
            dlg.Text = "Settings";
            dlg.Size = new Size(500, 500);
            ValmeTixSettingsCtrl ctrl = new ValmeTixSettingsCtrl();
            ctrl.Dock = DockStyle.Fill;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            dlg.Controls.Add(ctrl);
            dlg.Controls.Add(ok);
            dlg.AcceptButton = ok;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                ctrl.Save();
        }

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }

    /// <summary>
    /// The host's variables and objects: "..." in the property dialogs picks the next variable,
    /// and a new function block is a TON timer.
    /// </summary>
    public class ExampleDataProvider : IValmeTixDataProvider
    {
        private static readonly string[] Variables = { "Start", "Stop", "Motor", "Lamp" };
        private int _next;

        public object SelectVariable()
        {
            return Variables[_next++ % Variables.Length];
        }

        public string GetVariableName(object obj)
        {
            return obj.ToString();
        }

        public object CreateObject(int typ)
        {
            if (typ != ValmeTixObjectCatId.FunctionBlock)
                return null;
            ValmeTixLDFbBlock fb = new ValmeTixLDFbBlock();
            fb.Name = fb.InstanceName = "T" + (++_next);
            fb.TypeName = "TON";
            fb.Inputs.Add(new ValmeTixBlockPin { Name = "IN" });
            fb.Inputs.Add(new ValmeTixBlockPin { Name = "PT" });
            fb.Outputs.Add(new ValmeTixBlockPin { Name = "Q" });
            fb.Outputs.Add(new ValmeTixBlockPin { Name = "ET" });
            return fb;
        }

        public object GetVariableValue(object obj)
        {
            return null;
        }
    }

    /// <summary>
    /// The text editor's autocomplete list: the host's variables and the VTB keywords that start
    /// with the typed fragment.
    /// </summary>
    public class ExampleAutocompleteProvider : IAutocompleteProvider
    {
        private static readonly string[] Words = { "Start", "Stop", "Motor", "Lamp", "FUNCTION", "ENDFUNCTION", "IF", "ENDIF", "PRINT", "SELECT", "ENDSELECT" };
        private ImageList _images = new ImageList();

        public ExampleAutocompleteProvider()
        {
            MenuEnabled = true;
        }

        public bool MenuEnabled { get; set; }

        public string GetAutocompleteFunction(string text)
        {
            return text;
        }

        public AutocompleteItemsCollection GetAutocompleteItems(string text)
        {
            AutocompleteItemsCollection items = new AutocompleteItemsCollection();
            foreach (string w in Words)
                if (w.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                    items.Add(new AutocompleteItem(w));
            return items;
        }

        public ImageList CodeCompletionImageList
        {
            get { return _images; }
        }
    }

    /// <summary>
    /// A debugger with no controller behind it: each named bit toggles every second, half of
    /// them in phase and half in opposition.
    /// </summary>
    public class ExampleDebugger : IVTBDebugger
    {
        public bool ReadBit(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            return (Environment.TickCount / 1000 + name.Length) % 2 == 0;
        }
    }
}
