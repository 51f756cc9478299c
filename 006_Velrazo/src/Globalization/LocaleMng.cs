/*
 * Records the original texts and tooltips of a control tree, including list and grid columns and
 * strip items, and rewrites them through the shared Locale. Assigning Form builds the record and
 * hooks the form's events. Form_Load rebuilds it, translates everything and marks the form loaded.
 * After that, controls added to or removed from the form are rescanned, and each culture change of
 * the locale translates the whole tree again. Entries are only ever added, so the stored text
 * stays the untranslated key.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Velrazo.Core.Globalization;
using System.Diagnostics;

namespace Velrazo.Globalization
{
    /// <summary>
    /// Class that manages translations of controls in a form.
    /// It must be attached to a Form object in order to work correctly.
    /// </summary>
    public class LocaleMng : Component
    {
        private Locale _locale;
        /// <summary>
        /// Set only in Form_Load. It gates rescans on ControlAdded and ControlRemoved and, for
        /// types derived from Form, translation on culture change.
        /// </summary>
        private bool _formLoaded;
        /// <summary>
        /// Any Control can be attached. Only types derived from Form have their Load event hooked,
        /// so for other controls _formLoaded stays false.
        /// </summary>
        private Control _form;
        /// <summary>
        /// Maps each control, column header, grid column or strip item to the text and tooltip it
        /// had when first scanned. Cleared only by UpdateControlsList.
        /// </summary>
        private ControlsDictionary _controls = new ControlsDictionary();

        /// <summary>
        /// Constructor method.
        /// </summary>
        public LocaleMng()
        {
            _locale = Locale.Instance;
            // The handler is removed in Dispose, so an undisposed manager stays reachable from the
            // shared locale.
            _locale.CultureChanged += new CultureChanged(Locale_CultureChanged);
        }

        /// <summary>
        /// Main form associated to the translation object.
        /// </summary>
        /// <value>Control whose translations need to be controled.</value>
        /// <returns>Control object.</returns>
        public Control Form
        {
            get { return _form; }
            set
            {
                // Handlers are taken off the previous target before replacement, so reassigning
                // Form never leaves two sets attached.
                if (_form != null)
                {
                    // IsSubclassOf is false for a plain Form instance, so only derived form types
                    // get the Load handler.
                    if ((((System.Type)(this.Form.GetType())).IsSubclassOf(typeof(Form))))
                    {
                        (_form as Form).Load -= new EventHandler(Form_Load);
                    }
                    _form.ControlAdded -= new ControlEventHandler(Form_ControlAdded);
                    _form.ControlRemoved -= new ControlEventHandler(Form_ControlRemoved);
                    _form.Disposed -= new EventHandler(Form_Disposed);
                }
                _form = value;
                // devenv is the Visual Studio process name, so the scan is skipped when the
                // component is hosted in the designer.
                if (Process.GetCurrentProcess().ProcessName != "devenv")
                {
                    UpdateControlsList();
                } 
                if (_form!=null)
                {
                    if ((((System.Type)(this.Form.GetType())).IsSubclassOf(typeof(Form))))
                    {
                        (_form as Form).Load += new EventHandler(Form_Load);
                    }
                    _form.ControlAdded += new ControlEventHandler(Form_ControlAdded);
                    _form.ControlRemoved += new ControlEventHandler(Form_ControlRemoved);
                    _form.Disposed += new EventHandler(Form_Disposed);
                }
            }
        }

        /// <summary>
        /// Scans only the given object, not its children, and adds only keys that are missing.
        /// </summary>
        public void AddControl(object ctrl)
        {
            ScanControls(ctrl);
        }

        /// <summary>
        /// Anything that is not a Control becomes null here and is ignored.
        /// </summary>
        public void TranslateControl(object ctrl)
        {
            RecursiveTranslateForm(ctrl as Control);
        }

        /// <summary>
        /// Stops handling culture changes of the shared locale; runs too when Form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _locale != null)
            {
                _locale.CultureChanged -= new CultureChanged(Locale_CultureChanged);
            }
            base.Dispose(disposing);
        }

        #region Build controls list

        /// <summary>
        /// Texts are captured as the controls show them at this moment, so rebuilding after a
        /// translation would record translated texts as keys.
        /// </summary>
        private void UpdateControlsList()
        {
            _controls.Clear();
            if (Form == null) { return; }
            RecursiveGetControls(Form);
        }

        /// <summary>
        /// Walks the Controls tree depth first. Objects already present are not scanned again, but
        /// their children still are, so repeated calls add only new controls.
        /// </summary>
        private void RecursiveGetControls(object ctrl)
        {
            if (!_controls.ContainsKey(ctrl))
            {
                ScanControls(ctrl);
            }
            if (ctrl is Control)
            {
                foreach (Control c in (ctrl as Control).Controls)
                {
                    RecursiveGetControls(c);
                }
            }
        }

        /// <summary>
        /// MenuStrip, StatusStrip and ContextMenuStrip all derive from ToolStrip and must be tested
        /// before it. A strip's or list's own Text is never stored, and a plain control with empty
        /// Text is skipped.
        /// </summary>
        private void ScanControls(object ctrl)
        {
            if (ctrl is ListView)
            {
                GetListViewStrings(ctrl as ListView);
            }
            else if (ctrl is MenuStrip)
            {
                GetMenuStripStrings(ctrl as MenuStrip);
            }
            else if (ctrl is ToolStripMenuItem)
            {
                GetMenuItemStrings(ctrl as ToolStripMenuItem);
            }
            else if (ctrl is StatusStrip)
            {
                GetStatusStripStrings(ctrl as StatusStrip);
            }
            else if (ctrl is ContextMenuStrip)
            {
                GetContexMenuStripStrings(ctrl as ContextMenuStrip);
            }
            else if (ctrl is ToolStrip)
            {
                GetToolStripStrings(ctrl as ToolStrip);
            }
            else if (ctrl is DataGridView)
            {
                GetDataGridViewStrings(ctrl as DataGridView);
            }
            else if (ctrl is Control)
            {
                Control control = (ctrl as Control);
                if (!String.IsNullOrEmpty(control.Text))
                {
                    if (!_controls.ContainsKey(ctrl))
                    {
                        _controls.Add(control, new ControlStrings(control.Text));
                    }
                }
            }
        }

        private void GetListViewStrings(ListView lv)
        {
            if (lv == null) { return; }
            foreach (ColumnHeader ch in lv.Columns)
            {
                if (!_controls.ContainsKey(ch) && !String.IsNullOrEmpty(ch.Text))
                {
                    _controls.Add(ch, new ControlStrings(ch.Text));
                }
            }
        }

        private void GetStatusStripStrings(StatusStrip ss)
        {
            if (ss == null) { return; }
            foreach (ToolStripItem it in ss.Items)
            {
                // Only status labels are kept, and they are stored even when both text and tooltip
                // are empty.
                if (it is ToolStripStatusLabel && !_controls.ContainsKey(it))
                {
                    ToolStripStatusLabel tssl = (it as ToolStripStatusLabel);
                    _controls.Add(it, new ControlStrings(tssl.Text, tssl.ToolTipText));
                }                
            }
        }

        /// <summary>
        /// Only ToolStripMenuItem entries are stored; separators and other item types are skipped.
        /// </summary>
        private void GetContexMenuStripStrings(ContextMenuStrip ts)
        {
            if (ts == null) { return; }
            foreach (ToolStripItem it in ts.Items)
            {
                if (it is ToolStripMenuItem && !_controls.ContainsKey(it))
                {
                    _controls.Add(it, new ControlStrings(it.Text, it.ToolTipText));
                }
            }
        }
        
        /// <summary>
        /// A combo box item is stored with empty text because only its tooltip is translated later.
        /// Separators, drop-down buttons and other item types are not stored.
        /// </summary>
        private void GetToolStripStrings(ToolStrip ts)
        {
            if (ts == null) { return; }
            foreach (ToolStripItem it in ts.Items)
            {
                if (!_controls.ContainsKey(it))
                {
                    if (it is ToolStripButton)
                    {
                        ToolStripButton b = (it  as ToolStripButton);
                        _controls.Add(it, new ControlStrings(b.Text, b.ToolTipText));
                    }
                    if (it is ToolStripLabel)
                    {
                        ToolStripLabel b = (it as ToolStripLabel);
                        _controls.Add(it, new ControlStrings(b.Text, b.ToolTipText));
                    }
                    if (it is ToolStripComboBox)
                    {
                        ToolStripComboBox b = (it as ToolStripComboBox);
                        _controls.Add(it, new ControlStrings("", b.ToolTipText));
                    }
                }
            }
        }

        private void GetMenuStripStrings(MenuStrip ms)
        {
            if (ms == null) { return; }
            // Only ToolStripMenuItem entries are scanned; separators and other item types are
            // skipped.
            foreach (ToolStripItem it in ms.Items)
            {
                GetMenuItemStrings(it as ToolStripMenuItem);
            }
        }

        /// <summary>
        /// A new sub-item is added here with text only. The recursive call then finds it present
        /// and only descends into its children, so tooltips are captured for top-level items alone.
        /// A sub-item already present is not descended into.
        /// </summary>
        private void GetMenuItemStrings(ToolStripMenuItem mi)
        {
            if (mi == null) { return; }
            if (!_controls.ContainsKey(mi))
            {
                _controls.Add(mi, new ControlStrings(mi.Text, mi.ToolTipText));
            }
            if (mi.DropDownItems.Count == 0) { return; }
            foreach (ToolStripItem it in mi.DropDownItems)
            {
                if (it is ToolStripMenuItem)
                {
                    ToolStripMenuItem subi = (it as ToolStripMenuItem);
                    if (!_controls.ContainsKey(subi))
                    {
                        _controls.Add(it, new ControlStrings(subi.Text));
                        GetMenuItemStrings(subi);
                    }
                }
            }
        }

        /// <summary>
        /// Grid columns are keyed by the column object and store HeaderText; columns without a
        /// header are skipped.
        /// </summary>
        private void GetDataGridViewStrings(DataGridView lv)
        {
            if (lv == null) { return; }
            foreach (DataGridViewColumn ch in lv.Columns)
            {
                if (!_controls.ContainsKey(ch) && !String.IsNullOrEmpty(ch.HeaderText))
                {
                    _controls.Add(ch, new ControlStrings(ch.HeaderText));
                }
            }
        }



        #endregion

        /// <summary>
        /// Translates the whole form.
        /// </summary>
        private void TranslateForm()
        {
            if (_locale == null) { return; }
            if (Form == null) { return; }
            RecursiveTranslateForm(Form);
        }

        /// <summary>
        /// Translates a form and all the childs recursively.
        /// </summary>
        /// <param name="ctrl">Control to be translated</param>
        private void RecursiveTranslateForm(object ctrl)
        {
            // Only the exact ComboLanguageSelector type is skipped, together with all its
            // children; derived types are still translated. If the record is empty it is rebuilt
            // from Form first, which repeats on every call when nothing has text.
            if (_locale == null) { return; }
            if (ctrl == null) { return; }
            if (ctrl.GetType() == typeof(ComboLanguageSelector)) { return; }
            if (_controls.Count <= 0)
            {
                UpdateControlsList();
            }
            if (ctrl is ListView)
            {
                TranslateListViewStrings(ctrl as ListView);
            }
            else if (ctrl is MenuStrip)
            {
                TranslateMenuStripStrings(ctrl as MenuStrip);
            }
            else if (ctrl is StatusStrip)
            {
                TranslateStatusStripStrings(ctrl as StatusStrip);
            }
            else if (ctrl is ContextMenuStrip)
            {
                TranslateContextMenuStrings(ctrl as ContextMenuStrip);
            }
            else if (ctrl is ToolStrip)
            {
                TranslateToolStripStrings(ctrl as ToolStrip);
            }
            else if (ctrl is DataGridView)
            {
                TranslateDataGridViewStrings(ctrl as DataGridView);
            }
            // Every Control, strips included, then gets its own Text translated if it is a key,
            // and its children are visited.
            Control control = ctrl as Control;
            if (control != null)
            {
                if (_controls.ContainsKey(ctrl))
                {
                    ControlStrings cs = _controls[ctrl] as ControlStrings;
                    control.Text = _locale[cs.Text];
                }
                foreach (Control c in control.Controls)
                {
                    this.RecursiveTranslateForm(c);
                }
            }
        }
       
        /// <summary>
        /// Untranslated keys are left to the locale indexer, which takes the stored original text.
        /// </summary>
        private void TranslateListViewStrings(ListView lv)
        {
            if (lv == null) { return; }
            foreach (ColumnHeader cn in lv.Columns)
            {
                if (_controls.ContainsKey(cn))
                {
                    ControlStrings cs = _controls[cn];
                    cn.Text = _locale[cs.Text];
                }
            }
        }

        /// <summary>
        /// Only top-level menu items that were recorded are entered; TranslateMenuItemStrings
        /// handles the rest of each branch.
        /// </summary>
        private void TranslateMenuStripStrings(MenuStrip ms)
        {
            if(ms==null){return;}
            foreach (ToolStripItem  it in ms.Items)
            {
                if (_controls.ContainsKey(it) && it is ToolStripMenuItem)
                {
                    TranslateMenuItemStrings(it as ToolStripMenuItem);
                }
            }
        }

        private void TranslateStatusStripStrings(StatusStrip ss)
        {
            if(ss==null){return;}
            foreach (ToolStripItem  it in ss.Items)
            {
                // Both text and tooltip are rewritten, so an empty stored tooltip is also passed
                // through the locale.
                if (_controls.ContainsKey(it) && it is ToolStripStatusLabel)
                {
                    ToolStripStatusLabel tssl = (it as ToolStripStatusLabel);
                    ControlStrings cs = _controls[it];
                    tssl.Text = _locale[cs.Text];
                    tssl.ToolTipText = _locale[cs.ToolTip];
                }
            }
        }

        /// <summary>
        /// Only Text is set here; the tooltip stored for a top-level menu item is not applied.
        /// </summary>
        private void TranslateMenuItemStrings(ToolStripMenuItem mi)
        {
            if (mi == null) { return; }
            if (_controls.ContainsKey(mi))
            {
                ControlStrings cs = _controls[mi];
                mi.Text = _locale[cs.Text];
            }
            if (mi.DropDownItems.Count == 0) { return; }
            foreach (ToolStripItem it in mi.DropDownItems)
            {
                if (it is ToolStripMenuItem && _controls.ContainsKey(it))
                {
                    TranslateMenuItemStrings(it as ToolStripMenuItem);
                }
            }
        }

        private void TranslateContextMenuStrings(ContextMenuStrip ts)
        {
            if (ts == null) { return; }
            // Only items stored when scanning, which are menu items, are translated.
            foreach (ToolStripItem it in ts.Items)
            {
                if (_controls.ContainsKey(it))
                {
                    ControlStrings cs = _controls[it];
                    it.Text = _locale[cs.Text];
                    it.ToolTipText = _locale[cs.ToolTip];
                }
            }
        }

        /// <summary>
        /// The checks are chained, so a status label placed in a plain ToolStrip takes the
        /// ToolStripLabel branch. Combo boxes get only their tooltip, which matches the empty text
        /// stored when scanning.
        /// </summary>
        private void TranslateToolStripStrings(ToolStrip ts)
        {
            if (ts == null) { return; }
            foreach (ToolStripItem it in ts.Items)
            {
                if (_controls.ContainsKey(it))
                {
                    if (it is ToolStripButton)
                    {
                        ToolStripButton tsb = (it as ToolStripButton);
                        ControlStrings cs = _controls[it];
                        tsb.Text = _locale[cs.Text];
                        tsb.ToolTipText = _locale[cs.ToolTip];
                    }
                    else if (it is ToolStripLabel)
                    {
                        ToolStripLabel b = (it as ToolStripLabel);
                        ControlStrings cs = _controls[it];
                        b.Text = _locale[cs.Text];
                        b.ToolTipText = _locale[cs.ToolTip];
                    }
                    else if (it is ToolStripComboBox)
                    {
                        ToolStripComboBox b = (it as ToolStripComboBox);
                        ControlStrings cs = _controls[it];
                        b.ToolTipText = _locale[cs.ToolTip];
                    }
                }
            }
        }

        /// <summary>
        /// Keys are the column objects, so a column removed and recreated under the same name is
        /// not translated until it is rescanned.
        /// </summary>
        private void TranslateDataGridViewStrings(DataGridView lv)
        {
            if (lv == null) { return; }
            foreach (DataGridViewColumn cn in lv.Columns)
            {
                if (_controls.ContainsKey(cn))
                {
                    ControlStrings cs = _controls[cn];
                    cn.HeaderText = _locale[cs.Text];
                }
            }
        }




        #region Event handlers

        /// <summary>
        /// The record is rebuilt before translating, so controls added after Form was assigned are
        /// captured with their text at load time.
        /// </summary>
        private void Form_Load(object sender, EventArgs e)
        {
            if (_locale == null) { return; }
            if (_form == null) { return; }

            UpdateControlsList();
            TranslateForm();
            _formLoaded = true;
        }

        /// <summary>
        /// Only controls added directly to Form raise this. The new control is recorded but keeps
        /// its text until the next culture change.
        /// </summary>
        private void Form_ControlAdded(object sender, EventArgs e)
        {
            if (!_formLoaded) { return; }
            RecursiveGetControls(Form);
        }

        /// <summary>
        /// The rescan only adds entries, so records of removed controls stay until
        /// UpdateControlsList runs again.
        /// </summary>
        private void Form_ControlRemoved(object sender, EventArgs e)
        {
            if (!_formLoaded) { return; }
            RecursiveGetControls(Form);

        }

        /// <summary>
        /// Disposing the attached form disposes this manager, which detaches it from the locale.
        /// </summary>
        private void Form_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// A Form subclass that has not loaded yet is left alone, because Form_Load will translate
        /// it. Other controls are translated at once.
        /// </summary>
        private void Locale_CultureChanged(object sender, LocaleEventArgs e)
        {
            if (Form == null) { return; }
            if ((((System.Type)(this.Form.GetType())).IsSubclassOf(typeof(Form)))
                && !_formLoaded)
            {
                return;
            }
            if (_locale==null) { return; }
            TranslateForm();
        }
        #endregion
    }
}
