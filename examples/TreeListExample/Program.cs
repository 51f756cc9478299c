/*
 * A Windows Forms window shows a PxTreeListView with ten columns: a name column, then one column
 * for each editor kind. The table Editors, the values in Add and the combo Provider line up column
 * by column, and every row takes the same sample values. Main registers one instance of each
 * editor before it sets the provider and builds the rows. It then wires the control's events to a
 * log list that shows the newest entry first. AskTextEditor changes a cell through its own dialog,
 * raises SubItemEndEdit itself and repaints the view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velrazo.TreeListView;
using Velrazo.TreeListView.Editors;

namespace TreeListExample
{
    /// <summary>
    /// The host's part for a PxTreeListView: a form with a tree of a few levels, one column per
    /// editor kind, a provider for the combo editors and a log of the control's events.
    /// </summary>
    static class Program
    {
        /// <summary>Editor of each column after the name column (null: the default text box).</summary>
        static readonly Type[] Editors = { null, typeof(PxTreeListViewNumericEditor), typeof(PxTreeListViewHexNumericEditor),
            typeof(PxTreeListViewFilteredTextBox), typeof(PxTreeListViewComboEditor), typeof(PxTreeListViewBooleanEditor),
            typeof(PxTreeListViewTrackbarEditor), typeof(PxTreeListViewCheckAndTextEditor), typeof(AskTextEditor) };
        /// <summary>
        /// Titles has one more entry than Editors because column 0 holds the item's own text, so
        /// subitem i belongs to column i + 1.
        /// </summary>
        static readonly string[] Titles = { "Name", "Text", "Numeric", "Hex", "Filtered", "Combo", "Boolean", "Trackbar", "Check+text", "Form" };

        [STAThread]
        static void Main()
        {
            Form form = new Form { Text = "PxTreeListView example", ClientSize = new Size(900, 360) };
            ListBox log = new ListBox { Dock = DockStyle.Bottom, Height = 110 };
            PxTreeListView view = new PxTreeListView { Dock = DockStyle.Fill, AllowSubitemEdit = true, AllowColumnRisize = true };
            // The Fill view is added before the bottom log, so the log is docked first and the
            // view takes the space that is left.
            form.Controls.Add(view);
            form.Controls.Add(log);

            // The name column is 150 pixels wide and the others 80, and only column 0 allows
            // sorting.
            for (int i = 0; i < Titles.Length; i++)
                view.Columns.Add(new PxTreeListViewColumn(Titles[i], i == 0 ? 150 : 80) { AllowItemsSort = i == 0 });
            // The filtered text box takes letters, digits and '_'; the form editor needs the view.
            foreach (IPxTreeListViewSubitemEditor ed in new IPxTreeListViewSubitemEditor[] { new PxTreeListViewNumericEditor(),
                new PxTreeListViewHexNumericEditor(), new PxTreeListViewFilteredTextBox("_"), new PxTreeListViewComboEditor(),
                new PxTreeListViewBooleanEditor(), new PxTreeListViewTrackbarEditor(), new PxTreeListViewCheckAndTextEditor(), new AskTextEditor(view) })
                view.RegisterEditor(ed);
            view.EditorProvider = new Provider();

            // Images 0, 1 and 2 are the dots passed as the image index in Add, one for each tree
            // level.
            view.ImageList = new ImageList();
            foreach (Color c in new[] { Color.SteelBlue, Color.SeaGreen, Color.Goldenrod })
            {
                Bitmap bmp = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bmp))
                    g.FillEllipse(new SolidBrush(c), 3, 3, 10, 10);
                view.ImageList.Images.Add(bmp);
            }

            // The control's own glyphs are blank placeholders: the host gives "+" and "-".
            view.GlyphImageList = new ImageList();
            // The first bitmap (open false) gets the extra vertical stroke and becomes "+"; the
            // second stays "-".
            foreach (bool open in new[] { false, true })
            {
                Bitmap bmp = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.DrawRectangle(Pens.Gray, 3, 3, 9, 9);
                    g.DrawLine(Pens.Black, 5, 8, 10, 8);
                    if (!open)
                        g.DrawLine(Pens.Black, 8, 5, 8, 10);
                }
                view.GlyphImageList.Images.Add(bmp);
            }

            PxTreeListViewItem plant = Add(view, null, "Plant", 0);
            PxTreeListViewItem axes = Add(view, plant, "Axes", 1);
            Add(view, axes, "Axis X", 2);
            Add(view, axes, "Axis Y", 2);
            Add(view, plant, "Inputs", 1).Tag = "locked";
            Add(view, null, "Network", 0);
            // The inner Add runs first, so "Drives" is in the list before its child "Drive 1".
            PxTreeListViewItem node = Add(view, Add(view, null, "Drives", 0), "Drive 1", 1);
            Add(view, node, "Brake", 2);
            view.ExpandAll();

            // Inserting at index 0 keeps the newest event at the top of the list box, and each
            // entry is also written to the console.
            Action<string> write = s => { log.Items.Insert(0, s); Console.WriteLine(s); };
            view.ItemSelected += (s, e) => write("ItemSelected " + e.IdItem);
            // IdItem indexes the view's flat Items list, which holds children as well as roots.
            view.ItemExpanded += (s, e) => write("ItemExpanded " + view.Items[e.IdItem].Text);
            view.ItemCollepsed += (s, e) => write("ItemCollepsed " + view.Items[e.IdItem].Text);
            view.ItemHelpRequest += (s, e) => write("ItemHelpRequest " + view.Items[e.IdItem].Text);
            view.ColumnClicked += (s, e) => write("ColumnClicked " + e.IdColumn + " " + view.Columns[e.IdColumn].SortOrder);
            // A row tagged "locked" is not edited.
            view.SubItemBeginEdit += (s, e) =>
            {
                // Calling Equals on the literal also works for rows whose Tag is null; only the
                // "Inputs" row is tagged, so only its cells refuse to edit.
                e.Cancel = "locked".Equals(view.Items[e.IdItem].Tag);
                write("SubItemBeginEdit " + e.IdItem + "." + e.IdSubItem + (e.Cancel ? " cancelled" : ""));
            };
            view.SubItemEndEdit += (s, e) => write("SubItemEndEdit " + e.IdItem + "." + e.IdSubItem + " '" + e.OldText + "' -> '" + e.NewText + "'");

            Application.Run(form);
        }

        /// <summary>Adds a row with sample values to the view's list and, for a child, to its parent.</summary>
        static PxTreeListViewItem Add(PxTreeListView view, PxTreeListViewItem parent, string text, int image)
        {
            PxTreeListViewItem it = new PxTreeListViewItem(text, image);
            // values needs at least Editors.Length entries: "medium" and "True" are items of the
            // lists Provider returns.
            string[] values = { "note", "12.5", "1F", "ax_1", "medium", "True", "100", "on", "ask" };
            for (int i = 0; i < Editors.Length; i++)
                it.SubItems.Add(values[i]).Editor = Editors[i];
            view.Items.Add(it);
            // Every row goes into the flat list, and a child is also linked to its parent, which
            // must already be in the list.
            if (parent != null)
                parent.ChildItems.Add(it);
            return it;
        }

        /// <summary>Values for the combo editors.</summary>
        class Provider : IPxTreeListViewSubitemEditorProvider
        {
            public object[] GetData(object sender, PxTreeListViewSubitem si)
            {
                // The boolean editor gets True/False, and every other caller, such as the combo
                // editor, gets low/medium/high.
                if (sender is PxTreeListViewBooleanEditor)
                    return new object[] { "True", "False" };
                return new object[] { "low", "medium", "high" };
            }
        }

        /// <summary>A form editor: asks for the new text in a small dialog.</summary>
        class AskTextEditor : PxTreelIstViewFormEditorBase
        {
            readonly PxTreeListView _view;
            public AskTextEditor(PxTreeListView view) { _view = view; }
            public override void UpdateData()
            {
                PxTreeListViewSubitem si = CurrSubitem;
                using (Form dlg = new Form { Text = "New text", ClientSize = new Size(220, 30), StartPosition = FormStartPosition.CenterParent })
                {
                    TextBox tb = new TextBox { Text = si.Text, Dock = DockStyle.Fill };
                    Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right, Width = 50 };
                    dlg.Controls.Add(tb);
                    dlg.Controls.Add(ok);
                    dlg.AcceptButton = ok;
                    // A cancelled dialog or unchanged text returns without raising any event.
                    if (dlg.ShowDialog(_view) != DialogResult.OK || tb.Text == si.Text)
                        return;
                    // The indices come from FindIndex on the flat item list and on the row's
                    // subitems, matching the IdItem/IdSubItem of the control's own events.
                    PxTreeListViewEventArgs e = new PxTreeListViewEventArgs(_view.Items.FindIndex(si.Item), si.Item.SubItems.FindIndex(si));
                    e.OldText = si.Text;
                    // OldText is taken before this chained assignment writes the new text into
                    // both the event and the cell.
                    e.NewText = si.Text = tb.Text;
                    _view.RaiseSubItemEndEdit(e);
                    // The cell was changed directly, so the view is invalidated to repaint it.
                    _view.Invalidate();
                }
            }
        }
    }
}
