/*
 * Puts a PxTreeListView on a shown form with eight 60-pixel columns: column 0 for the item text,
 * then one column per editor type. The five rows A, A1, A1a, A2 and B are kept in one flat item
 * list with parent links. The view's selection, expand, collapse and end-edit events are written
 * to _log as short strings carrying item indexes, and each test compares that log. Clicks and keys
 * go through the View subclass. Key presses on an open editor go through Raise, which calls the
 * editor control's protected handlers by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Velrazo.TreeListView;
using Velrazo.TreeListView.Editors;
using Xunit;

namespace VTB2.Tests.VelrazoTreeListView
{
    /// <summary>
    /// Drives a shown PxTreeListView (under Xvfb) through its mouse, key and editor paths.
    /// Rows: A (A1 (A1a), A2), B; one column per editor kind.
    /// </summary>
    public class PxTreeListViewTests : IDisposable
    {
        /// <summary>Opens the control's protected input handlers to the tests.</summary>
        class View : PxTreeListView
        {
            public void ClickAt(Point p)
            {
                // OnClick carries no position, so the system cursor is moved onto p before it is
                // raised.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                Cursor.Position = PointToScreen(p);
                OnClick(EventArgs.Empty);
            }
            public void Key(Keys k) { ProcessDialogKey(k); }
            /// <summary>
            /// VisiblesItems holds the rows whose parents are all expanded, which at the start are
            /// A and B.
            /// </summary>
            public int VisibleRows { get { return VisiblesItems.Count; } }
        }
        class Provider : IPxTreeListViewSubitemEditorProvider
        {
            public object[] GetData(object sender, PxTreeListViewSubitem si)
            {
                // The boolean editor gets its two texts; any other editor that asks for data gets
                // the three levels used by column 4.
                return sender is PxTreeListViewBooleanEditor ? new object[] { "True", "False" } : new object[] { "low", "mid", "high" };
            }
        }
        /// <summary>
        /// Index 0 stands for the text column, which has no editor type. Entry i of Start is the
        /// first text of column i in every row.
        /// </summary>
        static readonly Type[] Kinds = { null, typeof(PxTreeListViewNumericEditor), typeof(PxTreeListViewHexNumericEditor),
            typeof(PxTreeListViewFilteredTextBox), typeof(PxTreeListViewComboEditor), typeof(PxTreeListViewBooleanEditor),
            typeof(PxTreeListViewTrackbarEditor), typeof(PxTreeListViewCheckAndTextEditor) };
        static readonly string[] Start = { "A", "12", "FF", "x_1", "mid", "False", "50", "on" };

        readonly Form _form = new Form();
        readonly View _v = new View();
        readonly PxTreeListViewItem _a, _a1, _a1a, _a2, _b;
        readonly List<string> _log = new List<string>();

        public PxTreeListViewTests()
        {
            _form.ClientSize = new Size(600, 300);
            _v.Dock = DockStyle.Fill;
            _form.Controls.Add(_v);
            foreach (Type t in Kinds)
            {
                _v.Columns.Add(new PxTreeListViewColumn(t == null ? "Name" : t.Name, 60));
                // Every column after the text column gets one registered editor instance of its
                // type.
                if (t != null)
                    _v.RegisterEditor((IPxTreeListViewSubitemEditor)Activator.CreateInstance(t));
            }
            _v.EditorProvider = new Provider();
            _v.AllowSubitemEdit = true;
            // The flat indexes are A 0, A1 1, A1a 2, A2 3 and B 4; the log uses these numbers.
            _a = Add(null, "A"); _a1 = Add(_a, "A1"); _a1a = Add(_a1, "A1a"); _a2 = Add(_a, "A2"); _b = Add(null, "B");
            _form.Show();
            // The handlers are attached only after the rows exist and the form is shown, so the
            // log starts empty in each test.
            _v.ItemSelected += (s, e) => _log.Add("sel " + e.IdItem);
            _v.ItemExpanded += (s, e) => _log.Add("exp " + e.IdItem);
            _v.ItemCollepsed += (s, e) => _log.Add("col " + e.IdItem);
            _v.SubItemEndEdit += (s, e) => _log.Add(string.Format("end {0}.{1} {2}>{3}", e.IdItem, e.IdSubItem, e.OldText, e.NewText));
        }
        public void Dispose() { _form.Dispose(); }

        /// <summary>Adds a row to the view's flat list and, for a child, to its parent.</summary>
        PxTreeListViewItem Add(PxTreeListViewItem parent, string text)
        {
            PxTreeListViewItem it = new PxTreeListViewItem(text);
            // Each subitem gets the editor type of its column; the item's own text is column 0.
            for (int i = 1; i < Kinds.Length; i++)
                it.SubItems.Add(Start[i]).Editor = Kinds[i];
            _v.Items.Add(it);
            if (parent != null)
                parent.ChildItems.Add(it);
            return it;
        }
        /// <summary>
        /// Columns are 60 pixels wide, so x = col * 60 + 40 falls inside column col, e.g. 160 for
        /// col 2 (120 to 180). row counts visible rows, not flat indexes.
        /// </summary>
        Point Cell(int row, int col) { return new Point(col * 60 + 40, _v.HeaderHeight + row * _v.ItemHeight + _v.ItemHeight / 2); }
        static void Raise(Control c, string handler, EventArgs e)
        {
            // GetMethod with NonPublic finds the protected handler whether it is declared on the
            // control's class or on a base class.
            c.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }
        /// <summary>Selects row A and clicks its cell <paramref name="col"/>; returns the editor control shown.</summary>
        Control BeginEdit(int col)
        {
            // A click starts editing only on a row that is already selected; a first click on a
            // row just selects it, as the click on B in the next tests shows.
            _v.SelectItem(_a);
            _v.ClickAt(Cell(0, col));
            // Null when no editor control was added; more than one child would throw.
            return _v.Controls.Cast<Control>().SingleOrDefault();
        }

        [Fact]
        public void GlyphClickAndLeftRightExpandAndCollapse()
        {
            Assert.Equal(2, _v.VisibleRows);
            _v.SelectItem(_a);
            // The glyph at the left of the row toggles it without opening an editor.
            _v.ClickAt(new Point(_v.GlyphSize / 2, Cell(0, 0).Y));
            Assert.True(_a.Expanded);
            Assert.Equal(4, _v.VisibleRows);
            Assert.Empty(_v.Controls);

            _v.Key(Keys.Down);
            // Right on a collapsed row expands it, and on an expanded row moves to its first
            // child. Left on a child moves to the parent, and on an expanded row collapses it.
            _v.Key(Keys.Right);
            Assert.True(_a1.Expanded);
            _v.Key(Keys.Right);
            Assert.Same(_a1a, _v.SelectedItems.Single());
            _v.Key(Keys.Left);
            _v.Key(Keys.Left);
            Assert.False(_a1.Expanded);
            _v.Key(Keys.Left);
            _v.Key(Keys.Left);
            Assert.False(_a.Expanded);
            Assert.Equal(2, _v.VisibleRows);
            // SelectItem logs sel 0, and the glyph click adds no second selection event.
            Assert.Equal(new[] { "sel 0", "exp 0", "sel 1", "exp 1", "sel 2", "sel 1", "col 1", "sel 0", "col 0" }, _log);
        }

        [Fact]
        public void ClickAndUpDownSelectVisibleRows()
        {
            _v.ClickAt(Cell(1, 3));
            Assert.Same(_b, _v.SelectedItems.Single());
            Assert.Empty(_v.Controls);
            // Up from B goes to A and clears B's selected state.
            _v.Key(Keys.Up);
            Assert.Equal(ItemState.isNormal, _b.State);
            _a.Expanded = true;
            // Down walks only visible rows: A1 (1), then A2 (3), skipping the collapsed A1a, then
            // B (4).
            _v.Key(Keys.Down);
            _v.Key(Keys.Down);
            _v.Key(Keys.Down);
            Assert.Equal(new[] { "sel 4", "sel 0", "exp 0", "sel 1", "sel 3", "sel 4" }, _log);
        }

        [Theory]
        [InlineData(0, "Axis")]
        [InlineData(1, "3.5")]
        [InlineData(2, "1A")]
        [InlineData(3, "y_2")]
        [InlineData(4, "high")]
        [InlineData(5, "True")]
        [InlineData(6, "120")]
        [InlineData(7, "off")]
        public void EachEditorKindEndsWithOldAndNewText(int col, string text)
        {
            Control ed = BeginEdit(col);
            // The editor shows the cell's text: a trackbar as its Value, a composite control
            // through its inner text box, anything else through Text.
            Assert.Equal(Start[col], ed is TrackBar ? ((TrackBar)ed).Value.ToString() : ed.Controls.OfType<TextBox>().FirstOrDefault()?.Text ?? ed.Text);
            if (ed is ComboBox)
                ((ComboBox)ed).SelectedItem = text;
            else if (ed is TrackBar)
                ((TrackBar)ed).Value = int.Parse(text);
            else if (ed is PxTreeListViewCheckAndTextControl)
            {
                ed.Controls.OfType<TextBox>().Single().Text = text;
                ((PxTreeListViewCheckAndTextControl)ed).Checked = true;
            }
            else
                ed.Text = text;
            // Selecting another row ends the edit and writes the new text into the cell.
            _v.SelectItem(_b);

            Assert.Null(_v.CurrEditor);
            Assert.Equal(text, _a.SubItems[col].Text);
            // The log holds the SelectItem entry, the end entry with old and new text, and the new
            // selection; the click itself adds no entry.
            Assert.Equal(new[] { "sel 0", "end 0." + col + " " + Start[col] + ">" + text, "sel 4" }, _log);
        }

        [Fact]
        public void CancelledBeginEditLeavesTheText()
        {
            // Cancel is set only for column 1, so column 2 can still be edited.
            _v.SubItemBeginEdit += (s, e) => e.Cancel = e.IdSubItem == 1;
            Assert.Null(BeginEdit(1));
            Assert.Null(_v.CurrEditor);
            Assert.Equal("12", _a.SubItems[1].Text);
            Assert.NotNull(BeginEdit(2));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(4)]
        [InlineData(6)]
        public void OtherKeysKeepEditingAndEscapeCancels(int col)
        {
            Control ed = BeginEdit(col);
            // Right is an ordinary key here, so the editor stays open.
            Raise(ed, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Right));
            Assert.NotNull(_v.CurrEditor);
            ed.Text = "1";
            // Escape closes the editor without writing the typed text or raising the end event.
            Raise(ed, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Escape));
            Assert.Null(_v.CurrEditor);
            Assert.Equal(Start[col], _a.SubItems[col].Text);
            Assert.Equal(new[] { "sel 0" }, _log);
        }

        [Fact]
        public void EscapeAfterAReturnEditAndStopEditFalseLeaveTheText()
        {
            Control ed = BeginEdit(0);
            ed.Text = "Axis";
            // Return commits Axis and logs the only end entry.
            Raise(ed, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Return));
            ed = BeginEdit(0);
            ed.Text = "xyz";
            Raise(ed, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Escape));
            Assert.Null(_v.CurrEditor);
            BeginEdit(0).Text = "xyz";
            // StopEdit(false) closes the editor without committing, as Escape does.
            _v.CurrEditor.StopEdit(false);
            Assert.Equal("Axis", _a.SubItems[0].Text);
            Assert.Equal(new[] { "end 0.0 A>Axis" }, _log.Where(l => l.StartsWith("end")));
        }

        [Theory]
        [InlineData(1, "1.", "x.")]
        [InlineData(2, "aF9$", ".g")]
        [InlineData(3, "b7_", ".-")]
        public void TextEditorsFilterTypedCharacters(int col, string accepted, string refused)
        {
            Control ed = BeginEdit(col);
            // AllowCharacters lets '_' through, alongside the b and 7 that the box accepts anyway.
            if (col == 3)
                ((PxTreeListViewFilteredTextBox)_v.CurrEditor).AllowCharacters = "_";
            ed.Text = "";
            for (int i = 0; i < accepted.Length + refused.Length; i++)
            {
                KeyPressEventArgs e = new KeyPressEventArgs((accepted + refused)[i]);
                Raise(ed, "OnKeyPress", e);
                // Handled set to true means the character was refused.
                Assert.Equal(i >= accepted.Length, e.Handled);
                // Raising OnKeyPress alone does not change the text, so accepted characters are
                // appended by hand. That is how the numeric box sees the first '.' and refuses the
                // second.
                if (!e.Handled)
                    ed.Text += e.KeyChar;
            }
        }

        [Fact]
        public void HeaderClickTogglesSortOrderOfSortableColumns()
        {
            _v.Columns[0].AllowItemsSort = true;
            _v.ColumnClicked += (s, e) => _log.Add("sort " + e.IdColumn + " " + _v.Columns[e.IdColumn].SortOrder);
            // y = 5 falls in the header; x 30 is in column 0 and x 90 in column 1, which was not
            // made sortable.
            _v.ClickAt(new Point(30, 5));
            _v.ClickAt(new Point(30, 5));
            _v.ClickAt(new Point(90, 5));
            // Each click on column 0 flips its order, first Ascending and then Descending. The
            // click on column 1 adds no entry, so ColumnClicked is not raised for it.
            Assert.Equal(new[] { "sort 0 Ascending", "sort 0 Descending" }, _log.Where(l => l.StartsWith("sort")));
        }

        [Fact]
        public void ItemEventsReportTheIndexOfTheItem()
        {
            _v.ItemAdded += (s, e) => _log.Add("add " + e.IdItem);
            _v.ItemRemoved += (s, e) => _log.Add("rem " + e.IdItem);
            _v.Items.Insert(1, new PxTreeListViewItem("N"));
            // After the insert, B sits at index 5.
            _v.Items.Remove(_b);
            _v.Items.Remove(_a1);
            // Removing A1 also takes its child A1a out of the list, the child (3) before A1 (2).
            Assert.Equal(new[] { "add 1", "rem 5", "rem 0", "rem 3", "rem 2" }, _log);
            Assert.Equal(new[] { "A", "N", "A2" }, _v.Items.Select(i => i.Text));
        }
    }
}
