/*
 * Lists the parameters of a PxParametersManager in an owner-drawn two-column ListView, name and
 * value, and edits values in place. UpdateList builds a row per visible parameter and tags each
 * value cell with a PxParameterCellTag holding the parameter and an optional renderer and editor
 * from the overridable GetParameterRenderer and GetParameterEditor. A mouse-up or double click,
 * per DoubleClickActivation, on a writable list raises SubItemClicked; the list's handler runs the
 * cell's editor or overlays a TextBox. EndEditing, on Enter, Escape, focus loss, resize or scroll,
 * raises SubItemEndEditing, whose handler parses the text and writes it through the manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Velrazo.Core.NGManagers;
using Velrazo.Core.Globalization;
using System.Drawing.Drawing2D;
using Velrazo.Core;
using Velrazo.Forms;

namespace Velrazo.NGManager.Parameters
{
    /// <summary>
    /// Base for value-cell painters: Draw returns true when it painted the cell; returning false,
    /// as here, makes OnDrawSubItem fall back to default drawing.
    /// </summary>
    public class PxParameterCellRendererBase
    {
        //Members
        private object _data;
        //Constructor
        public PxParameterCellRendererBase()
        {
        }
        //Properties
        public object Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
        //Methods
        public virtual bool Draw(Graphics gr, Rectangle rc)
        {
            return false;
        }
    }
    /// <summary>
    /// Base for value-cell editors: StartEdit returns true when it changed the parameter's value,
    /// after which the list writes that value through the manager and redraws. This base never
    /// edits.
    /// </summary>
    public class PxParameterCellEditorBase
    {
        //Members
        private object _data;
        private NumberFormatInfo _ni;
        /// <summary>
        /// The cell being edited; PxParNumCellEditor refuses to start while this is null.
        /// </summary>
        private ListViewItem.ListViewSubItem _subItem;
        //Constructor
        public PxParameterCellEditorBase()
        {
        }
        //Properties
        public object Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
        public NumberFormatInfo NumberFormatInfo
        {
            get
            {
                return _ni;
            }
            set
            {
                _ni = value;
            }
        }
        public ListViewItem.ListViewSubItem SubItem
        {
            get
            {
                return _subItem;
            }
            set
            {
                _subItem = value;
            }
        }
        //Methods
        public virtual bool StartEdit()
        {
            return false;
        }
        public virtual bool EndEdit()
        {
            return false;
        }
    }
    /// <summary>
    /// Stored in each value cell's Tag, it ties the cell to its parameter and to the optional
    /// renderer and editor.
    /// </summary>
    public class PxParameterCellTag
    {
        //Members
        private PxParameterCellRendererBase _renderer;
        private PxParameterCellEditorBase _editor;
        private PxParameterData _data;
        private NumberFormatInfo _ni;
        //Constructor
        public PxParameterCellTag()
        {
        }
        //Properties
        public PxParameterCellRendererBase Renderer
        {
            get
            {
                return _renderer;
            }
            set
            {
                _renderer = null;
                _renderer = value;
                // The renderer copies the tag's Data only at this moment, so Data must be set
                // before Renderer, as UpdateList does; a later change to Data does not reach it.
                if (_renderer != null)
                {
                    _renderer.Data = Data;
                }
            }
        }
        public PxParameterCellEditorBase Editor
        {
            get
            {
                return _editor;
            }
            set
            {
                _editor = null;
                _editor = value;
                // Like Renderer, the editor copies Data and NumberFormatInfo only here; later
                // changes to the tag's values are not passed on.
                if (_editor != null)
                {
                    _editor.Data = Data;
                    _editor.NumberFormatInfo = NumberFormatInfo;
                }
            }
        }
        public PxParameterData Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
        public NumberFormatInfo NumberFormatInfo
        {
            get
            {
                return _ni;
            }
            set
            {
                _ni = value;
            }
        }
    }
}

namespace Velrazo.NGManager.Parameters
{
    public class PxParHeaderRenderer : PxParameterHeaderRendererBase
    {
        public PxParHeaderRenderer()
        {
        }
        public override void Draw(Graphics gr, Rectangle rc)
        {
            Rectangle rc2 = rc;
            // Inflate(-1, -1) shrinks the rectangle by one pixel on each side before it is filled:
            // a 100x20 bounds at 0,0 becomes 98x18 at 1,1.
            rc2.Inflate(-1, -1);

            gr.FillRectangle(Brushes.Aquamarine, rc2);
        }
    }
    public class PxParBoolCellRenderer : PxParameterCellRendererBase
    {
        public PxParBoolCellRenderer()
        {
        }
        public override bool Draw(Graphics gr, Rectangle rc)
        {
            if (Data == null)
            {
                return false;
            }
            // A false value paints green and a true one red; Convert.ToBoolean turns any non-zero
            // number into true, so a value of 0 shows green and 3 shows red.
            if (!Convert.ToBoolean((Data as PxParameterData).Value))
            {
                gr.FillRectangle(Brushes.Green, rc);
            }
            else
            {
                gr.FillRectangle(Brushes.Red, rc);
            }

            return true;
        }
    }
    public class PxParBoolCellEditor : PxParameterCellEditorBase
    {
        public PxParBoolCellEditor()
        {
        }
        /// <summary>
        /// When used as a cell's editor, returning true without any change makes the list write the
        /// unchanged value back and refresh the cell.
        /// </summary>
        public override bool StartEdit()
        {
            return true;
        }
    }
    public class PxParNumCellEditor : PxParameterCellEditorBase
    {
        public PxParNumCellEditor()
        {
        }
        /// <summary>
        /// Opens the numeric pad for a writable int or long parameter and stores the entry in
        /// par.Value. It returns false and changes nothing when the parameter or cell is missing,
        /// the parameter is read-only or of another type, the dialog closes without OK, or the
        /// entry is empty.
        /// </summary>
        public override bool StartEdit()
        {
            if (Data == null)
            {
                return false;
            }
            PxParameterData par = Data as PxParameterData;
            if (par == null)
            {
                return false;
            }
            if (par.ReadOnly)
            {
                return false;
            }
            if (SubItem == null)
            {
                return false;
            }
            if (par.ParType != typeof(int) && par.ParType != typeof(long))
            {
                return false;
            }
            
            NGManager.OperatorPanel.PxNumericPadForm f = new NGManager.OperatorPanel.PxNumericPadForm();
            // With Resolution other than 1 the current value is formatted with NumberFormatInfo;
            // at 1 it is cast to long and shown as a plain integer.
            if (par.Resolution != 1)
            {
                f.Value = par.Value.ToString(NumberFormatInfo);
            }
            else
            {
                f.Value = ((long)par.Value).ToString();
            }
            if ( f.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            if (string.IsNullOrEmpty(f.Value))
            {
                return false;
            }

            if (par.Resolution != 1)
            {
                // The entry is parsed as a double either way; at Resolution 1 it is then truncated
                // toward zero, so 12.7 becomes 12 and -3.9 becomes -3.
                par.Value = Convert.ToDouble(f.Value, NumberFormatInfo);
            }
            else
            {
                par.Value = (long)Convert.ToDouble(f.Value, NumberFormatInfo);
            }

            return true;
        }
    }
    
    
    public class PxParametersList : ListView
    {
        //Members
        private const int WM_NOTIFY = 0x0004E;
        /// <summary>
        /// Window messages on which WndProc ends any open edit without accepting it.
        /// </summary>
        private const int WM_SIZE = 0x00005;
        private const int WM_HSCROLL = 0x00114;
        private const int WM_VSCROLL = 0x0115;

        private const int HDN_ITEMCHANGINGW = HDN_FIRST - 20;
        private const int HDN_ITEMCHANGINGA = HDN_FIRST - 0;
        private const int HDN_BEGINDRAG = HDN_FIRST - 10;
        private const int HDN_FIRST = 0 - 300;
        /// <summary>
        /// When true, UpdateList puts the parameter id in brackets before each name.
        /// </summary>
        protected bool _showParId = false;

        private System.ComponentModel.Container components;
        /// <summary>
        /// Chooses whether a double click or a single mouse-up starts editing.
        /// </summary>
        private bool _doubleClickActivation;
        /// <summary>
        /// Formats every shown value and parses typed values; a null value falls back to the
        /// current culture.
        /// </summary>
        private NumberFormatInfo _ni;
        private PxParametersManager _parManager;
        private PxParameterHeaderRendererBase _headerRenderer = null;
        private ColumnHeader _colName = new ColumnHeader();
        private ColumnHeader _colValue = new ColumnHeader();
        /// <summary>
        /// Defaults to true, so editing stays off until ReadOnly is cleared.
        /// </summary>
        private bool _readOnly = true;

        public event SubItemEventHandler SubItemClicked;
        public event SubItemEventHandler SubItemBeginEditing;
        public event SubItemEndEditingEventHandler SubItemEndEditing;

        // Used for controlling the edit control
        private Control _editingControl;
        /// <summary>
        /// _editItem and _editSubItem name the cell under edit while _editingControl is non-null;
        /// EndEditing resets them to null and -1.
        /// </summary>
        private ListViewItem _editItem;
        private int _editSubItem;

        // Construction
        public PxParametersList()
        {
            InitializeComponent();

            //Configuration
            Columns.AddRange(new ColumnHeader[] { _colName, _colValue });
            AllowColumnReorder = true;
            DoubleClickActivation = true;
            FullRowSelect = true;
            GridLines = true;
            HeaderRenderer = null;
            MultiSelect = false;
            // Owner drawing routes painting through OnDrawColumnHeader and OnDrawSubItem, where
            // header and cell renderers can take over.
            OwnerDraw = true;
            // Setting ParManager runs UpdateList, which clears the items; with no manager the list
            // stays empty.
            ParManager = null;
            ReadOnly = true;
            UseCompatibleStateImageBehavior = false;
            View = View.Details;

            // These keys stay as column text until UpdateText replaces them with their localized
            // strings.
            _colName.Text = "@_Nome";
            _colName.Width = 501;
            _colValue.Text = "@_Valore";
            _colValue.Width = 120;

            // The list handles its own events, so editing works with no outside handler; handlers
            // added later run after these.
            SubItemClicked += new SubItemEventHandler(This_SubItemClicked);
            SubItemEndEditing += new SubItemEndEditingEventHandler(This_SubItemEndEditing);
        }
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
            this.components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Re-localizes the headers and rebuilds every row, because names are localized only when
        /// UpdateList creates them.
        /// </summary>
        public void UpdateText()
        {
            _colName.Text = Locale.Instance["@_Nome"];
            _colValue.Text = Locale.Instance["@_Valore"];
            UpdateList();
        }
        //Properties
        public bool DoubleClickActivation
        {
            get
            {
                return _doubleClickActivation;
            }
            set
            {
                _doubleClickActivation = value;
            }
        }
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
            }
        }
        public NumberFormatInfo NumberFormatInfo
        {
            get
            {
                return _ni;
            }
            set
            {
                _ni = value;
            }
        }
        public PxParametersManager ParManager
        {
            get
            {
                return _parManager;
            }
            set
            {
                // The handlers move from the old manager to the new one, so reads on a replaced
                // manager no longer refresh this list.
                if (_parManager != null)
                {
                    _parManager.ValuesReaded -= Manager_ValuesReaded;
                    _parManager.ValuesWrited -= Manager_ValuesWrited;
                }
                _parManager = value;
                if (_parManager != null)
                {
                    _parManager.ValuesReaded += Manager_ValuesReaded;
                    _parManager.ValuesWrited += Manager_ValuesWrited;
                }
                UpdateList();
            }
        }
        public PxParameterHeaderRendererBase HeaderRenderer
        {
            get
            {
                return _headerRenderer;
            }
            set
            {
                _headerRenderer = value;
                // This only repaints; the new renderer is used on the next header draw.
                this.Invalidate();
            }
        }
        public bool ShowParId
        {
            get
            {
                return _showParId;
            }
            set
            {
                _showParId = value;
                // Rows are rebuilt because the id prefix is part of each row's text.
                UpdateList();
            }
        }
        //Handlers
        private void This_SubItemClicked(object sender, SubItemEventArgs e)
        {
            // Only the value column (index 1) whose tag holds a writable parameter is editable;
            // every other click is ignored.
            if (e.Item == null)
            {
                return;
            }
            if (e.SubItem != 1)
            {
                return;
            }
            ListViewItem.ListViewSubItem sub = e.Item.SubItems[e.SubItem];
            if (sub.Tag == null)
            {
                return;
            }
            PxParameterCellTag tag = sub.Tag as PxParameterCellTag;
            if (tag.Data == null)
            {
                return;
            }
            PxParameterData par = tag.Data;
            if (par.ReadOnly)
            {
                return;
            }
            if (tag.Editor != null)
            {
                // The editor gets the provider's number format just before editing, replacing the
                // one set when the row was built.
                tag.Editor.NumberFormatInfo = ParManager.Provider.NumberFormatInfo;
                if (tag.Editor.StartEdit())
                {
                    // A true result means par.Value was changed, so it is written through the
                    // manager and the cell text is refreshed.
                    ParManager.WriteParValue(par, par.Value);
                    sub.Text = par.Value.ToString(NumberFormatInfo);
                    this.Invalidate();
                }
            }
            else
            {
                // Without an editor, a hidden TextBox becomes a child of the list, and
                // StartEditing places it over the cell and shows it.
                TextBox tb = new TextBox();
                tb.Visible = false;
                tb.Parent = this;
                this.StartEditing(tb, e.Item, e.SubItem);
            }
        }
        /// <summary>
        /// Runs when an edit ends; e.Cancel is true after Escape, resize or scroll, and false after
        /// Enter or focus loss.
        /// </summary>
        private void This_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            if (e.SubItem != 1)
            {
                return;
            }
            ListViewItem.ListViewSubItem sub = e.Item.SubItems[e.SubItem];
            if (sub.Tag == null)
            {
                return;
            }
            PxParameterCellTag tag = sub.Tag as PxParameterCellTag;
            if (tag.Data == null)
            {
                return;
            }
            PxParameterData par = tag.Data;
            // For a cell with an editor, the end of an edit runs the editor again and, on success,
            // writes and shows its value.
            if (tag.Editor != null)
            {
                tag.Editor.NumberFormatInfo = ParManager.Provider.NumberFormatInfo;
                if (tag.Editor.StartEdit())
                {
                    ParManager.WriteParValue(par, par.Value);
                    sub.Text = par.Value.ToString(NumberFormatInfo);
                    this.Invalidate();
                }
            }
            else
            {
                // On cancel, DisplayText is the unchanged cell text, so the old value is parsed
                // back. Text that is not a number is dropped as a cancel: the cell keeps its text.
                double val;
                if (double.TryParse(e.DisplayText, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo, out val))
                {
                    // With a format that uses comma thousands and point decimals, "1,234.5" parses
                    // to 1234.5; exponents such as "1e3" are also accepted.
                    par.Value = val;
                }
                else
                {
                    e.DisplayText = sub.Text;
                    e.Cancel = true;
                }
                if (!e.Cancel)
                {
                    // The cell shows the value written, which the manager may have limited.
                    ParManager.WriteParValue(par, par.Value);
                    e.DisplayText = par.Value.ToString(NumberFormatInfo);
                }
                this.Invalidate();
            }
        }
        private void Manager_ValuesReaded(object sender, ParametersEventArgs e)
        {
            // Reads from the manager refresh only the value texts; rows are not rebuilt, so
            // changes to visibility or names need UpdateList.
            UpdateValues();
        }
        private void Manager_ValuesWrited(object sender, ParametersEventArgs e)
        {
        }
        //virtual Methods
        public virtual PxParameterCellRendererBase GetParameterRenderer(PxParameterData par)
        {
            // No renderer is returned, so every cell draws by default unless a subclass overrides
            // this.
            return null;
        }
        public virtual PxParameterCellEditorBase GetParameterEditor(PxParameterData par)
        {
            // int and long parameters get the numeric pad editor; every other type is edited in
            // the TextBox, provided the list is not ReadOnly.
            if (par.ParType == typeof(int) || par.ParType == typeof(long))
            {
                return new PxParNumCellEditor();
            }
            return null;
        }
        /// <summary>
        /// Rebuilds all rows from the manager's parameters and skips invisible ones; each row's Tag
        /// holds the parameter, and its value cell's Tag holds a PxParameterCellTag.
        /// </summary>
        public virtual void UpdateList()
        {
            this.Items.Clear();
            if (ParManager == null)
            {
                return;
            }
            foreach (PxParameterData par in ParManager.Parameters)
            {
                if (!par.Visible)
                {
                    continue;
                }
                string name = string.Empty;
                if (ShowParId)
                {
                    // Ids below 10 get a leading zero: id 7 gives "[07] - " and id 12 gives "[12]
                    // - ".
                    if (par.Id < 10)
                    {
                        name = "[0" + par.Id + "] - " + Locale.Instance[par.DisplayName];
                    }
                    else
                    {
                        name = "[" + par.Id + "] - " + Locale.Instance[par.DisplayName];
                    }
                }
                else
                {
                    name = Locale.Instance[par.DisplayName];
                }
                ListViewItem item = this.Items.Add(name);
                item.Tag = par;

                ListViewItem.ListViewSubItem sub = item.SubItems.Add(par.Value.ToString(NumberFormatInfo));
                PxParameterCellTag tag = new PxParameterCellTag();
                // Data is set before Renderer and Editor because those setters copy it when they
                // are assigned.
                tag.Data = par;
                tag.Renderer = GetParameterRenderer(par);
                tag.Editor = GetParameterEditor(par);
                if (tag.Editor != null)
                {
                    // The editor is bound to this cell and to the list's format; the click handler
                    // later swaps in the provider's format.
                    tag.Editor.SubItem = sub;
                    tag.Editor.NumberFormatInfo = NumberFormatInfo;                    
                }
                sub.Tag = tag;
            }
        }
        /// <summary>
        /// Refreshes the text of each tagged cell from its parameter without rebuilding rows; only
        /// cells whose Tag is exactly PxParameterCellTag are touched, so a subclass of the tag is
        /// skipped.
        /// </summary>
        public virtual void UpdateValues()
        {
            this.SuspendLayout();
            foreach (ListViewItem item in this.Items)
            {
                foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
                {
                    if (sub.Tag != null && sub.Tag.GetType() == typeof(PxParameterCellTag))
                    {
                        PxParameterCellTag tag = sub.Tag as PxParameterCellTag;
                        sub.Text = tag.Data.Value.ToString(NumberFormatInfo);
                    }
                }
            }
            this.ResumeLayout();
        }
        /// <summary>
        /// The column indices in display order, which the user changes by dragging a header
        /// (AllowColumnReorder).
        /// </summary>
        public int[] GetColumnOrder()
        {
            int[] order = new int[Columns.Count];
            foreach (ColumnHeader header in Columns)
            {
                // With the value column dragged in front, DisplayIndex 0 holds column 1 and the
                // result is {1, 0}.
                order[header.DisplayIndex] = header.Index;
            }
            return order;
        }
        /// <summary>
        /// Walks the columns in display order, adding widths from the item's left edge. With
        /// widths 501 and 120 and the left edge at 0, x = 550 gives column 1 and x = 650 gives -1.
        /// </summary>
        public int GetSubItemAt(int x, int y, out ListViewItem item)
        {
            item = this.GetItemAt(x, y);
            if (item != null)
            {
                int[] columnOrder = GetColumnOrder();
                Rectangle bounds = item.GetBounds(ItemBoundsPortion.Entire);
                int subItemX = bounds.Left;
                for (int i = 0; i < Columns.Count; i++)
                {
                    ColumnHeader header = Columns[columnOrder[i]];
                    if (x < subItemX + header.Width)
                    {
                        return header.Index;
                    }
                    subItemX += header.Width;
                }
            }
            // -1 is also returned when no item lies under the point.
            return -1;
        }
        /// <summary>
        /// Adds up the widths of the columns shown before SubItem to find its left edge; the
        /// rectangle uses the row's top and height and that column's width. With widths 501 and 120
        /// in default order, sub-item 1 starts 501 pixels right of the item's left edge.
        /// </summary>
        public Rectangle GetSubItemBounds(ListViewItem Item, int SubItem)
        {
            int[] order = GetColumnOrder();
            Rectangle bounds = Rectangle.Empty;
            Rectangle ItemBounds = Item.GetBounds(ItemBoundsPortion.Entire);
            int subItemX = ItemBounds.Left;
            ColumnHeader colHeader;
            int i;
            for (i = 0; i < Columns.Count; i++)
            {
                colHeader = Columns[order[i]];
                if (colHeader.Index == SubItem)
                {
                    break;
                }
                subItemX += colHeader.Width;
            }
            return new Rectangle(subItemX, ItemBounds.Top, this.Columns[order[i]].Width, ItemBounds.Height);
        }
        protected override void WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case WM_SIZE:
                case WM_HSCROLL:
                case WM_VSCROLL:
                    // The editor's bounds are fixed when editing starts, so resizing or scrolling
                    // ends any open edit first and discards the typed text.
                    this.EndEditing(false);
                    break;
            }
            base.WndProc(ref msg);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // In double-click mode a single mouse-up does nothing; otherwise every mouse-up tries
            // to edit the cell under the pointer.
            if (DoubleClickActivation)
            {
                return;
            }

            EditSubitemAt(new Point(e.X, e.Y));
        }
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);

            if (!DoubleClickActivation)
            {
                return;
            }

            // DoubleClick carries no coordinates, so the cursor's screen position is converted to
            // client coordinates.
            Point p = this.PointToClient(Cursor.Position);
            EditSubitemAt(p);
        }
        private void EditSubitemAt(Point p)
        {
            // ReadOnly blocks the whole edit path here, before any event is raised.
            if (ReadOnly)
            {
                return;
            }
            ListViewItem item;
            int subItem = this.GetSubItemAt(p.X, p.Y, out item);
            // A hit on either column raises SubItemClicked; the list's own handler then ignores
            // column 0.
            if (subItem >= 0)
            {
                this.OnSubItemClicked(new SubItemEventArgs(item, subItem));
            }
        }
        protected void OnSubItemBeginEditing(SubItemEventArgs e)
        {
            if (this.SubItemBeginEditing != null)
            {
                SubItemBeginEditing(this, e);
            }
        }
        protected void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
        {
            if (this.SubItemEndEditing != null)
            {
                SubItemEndEditing(this, e);
            }
        }
        protected void OnSubItemClicked(SubItemEventArgs e)
        {
            if (this.SubItemClicked != null)
            {
                SubItemClicked(this, e);
            }
        }

        /// <summary>
        /// Places control c over the cell and shows it; c must already have a parent, because its
        /// bounds are converted into that parent's coordinates.
        /// </summary>
        public void StartEditing(Control c, ListViewItem Item, int SubItem)
        {
            // Fire the begin edit event
            this.OnSubItemBeginEditing(new SubItemEventArgs(Item, SubItem));
            // Get the bounds of the subitem
            Rectangle bounds = this.GetSubItemBounds(Item, SubItem);

            // Account for extra height and width
            if (bounds.X < 0)
            {
                // A cell scrolled partly off the left edge is clipped to start at 0: X = -30 with
                // width 120 becomes X = 0 with width 90.
                bounds.Width += bounds.X;
                bounds.X = 0;
            }

            if (bounds.X + bounds.Width > this.Width)
            {
                // A cell running past the right edge is cut so that it ends at the list's width.
                bounds.Width = this.Width - bounds.Left;
            }

            // Converts the rectangle from the list's client area to c's parent: first into the
            // list's parent by adding the list's position, then across by the difference between
            // the two parents' screen origins.
            bounds.Offset(this.Left, this.Top);
            // Calculate the offset for the edit control
            Point offset = new Point(0, 0);
            Point lvScreen = Parent.PointToScreen(offset);
            Point cScreen = c.Parent.PointToScreen(offset);
            bounds.Offset(lvScreen.X - cScreen.X, lvScreen.Y - cScreen.Y);
            // Set the bounds of the edit control

            c.Bounds = bounds;
            // Set the contents of the edit control
            c.Text = Item.SubItems[SubItem].Text;
            // Make it visible
            c.Visible = true;
            c.BringToFront();
            c.Focus();

            // Hang onto the edit info
            _editingControl = c;

            // Attach a LostFocus event handler on the edit control
            _editingControl.Leave += new EventHandler(_editControl_Leave);
            // Only one edit is tracked, so EndEditing must run before another StartEditing, or the
            // earlier control keeps its handlers and stays shown.
            _editingControl.KeyPress += new KeyPressEventHandler(_editControl_KeyPress);
            _editItem = Item;
            _editSubItem = SubItem;
        }
        private void _editControl_Leave(object sender, EventArgs e)
        {
            // Handle the LostFocus by ending the editing style session...and accepting changes
            this.EndEditing(true);
        }
        private void _editControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch ((int)e.KeyChar)
            {
                // Escape cancels and Enter accepts; every other key goes to the control unchanged.
                case (int)Keys.Escape:
                    this.EndEditing(false);
                    break;
                case (int)Keys.Enter:
                    this.EndEditing(true);
                    break;
            }
        }
        /// <summary>
        /// Raises SubItemEndEditing with the typed text when accepting, or with the cell's current
        /// text and Cancel set when not. It then puts the handler's DisplayText into the cell and
        /// releases the control. A call with no open edit returns at once.
        /// </summary>
        public void EndEditing(bool AcceptChanges)
        {
            if (_editingControl == null)
            {
                return;
            }
            // Create the event args
            SubItemEndEditingEventArgs Args = new SubItemEndEditingEventArgs(_editItem,
                _editSubItem, AcceptChanges ? _editingControl.Text : _editItem.SubItems[_editSubItem].Text, !AcceptChanges);
            // Fire the end edit event
            this.OnSubItemEndEditing(Args);
            // Set the display text...(in case the user changed it)
            _editItem.SubItems[_editSubItem].Text = Args.DisplayText;
            // Detach the LostFocus handler
            _editingControl.Leave -= new EventHandler(_editControl_Leave);
            _editingControl.KeyPress -= new KeyPressEventHandler(_editControl_KeyPress);
            // Hide the editing control
            _editingControl.Visible = false;
            // The TextBox is hidden but stays a child of the list.
            _editingControl = null;
            _editItem = null;
            _editSubItem = -1;
        }
        
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            // With no header renderer, the system draws the header.
            if (HeaderRenderer == null)
            {
                e.DrawDefault = true;
                return;
            }
            this.HeaderRenderer.Draw(e.Graphics, e.Bounds);
        }
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {

            // Cells without a tag, such as the name column, draw by default, and a renderer that
            // returns false also falls back to default drawing.
            if (e.SubItem.Tag == null)
            {
                e.DrawDefault = true;
                return;
            }
            PxParameterCellTag tag = e.SubItem.Tag as PxParameterCellTag;
            if (tag.Renderer == null)
            {
                e.DrawDefault = true;
                return;
            }
            PxParameterCellRendererBase renderer = tag.Renderer;

            e.DrawDefault = !renderer.Draw(e.Graphics, e.Bounds);
        }
    }
}
