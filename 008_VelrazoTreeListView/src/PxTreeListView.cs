using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.ComponentModel;

using Velrazo.TreeListView.Editors;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// PxTreeListView control.
    /// </summary>
    /// <seealso cref="Velrazo.TreeListView.PxTreeListViewColumns"/>
    /// <seealso cref="Velrazo.TreeListView.PxTreeListViewItems"/>
    /// <seealso cref="Velrazo.TreeListView.PxTreeListViewSelectedItems"/>
    public class PxTreeListView : UserControl
    {
        /// <summary>
        /// Index of column being resized.
        /// </summary>
        protected int _resizeColumnIdx = -1;
        /// <summary>
        /// Last column size.
        /// </summary>
        protected int _lastColumnSize = -1;
        /// <summary>
        /// Flag that indicates column rize mode.
        /// </summary>
        protected bool _resizeAllowed = false;
        /// <summary>
        /// Subitem editors registered with control.
        /// </summary>
        protected PxTreeListViewSubitemEditorCollection _editors = new PxTreeListViewSubitemEditorCollection();
        /// <summary>
        /// Edit disable flag.
        /// </summary>
        protected bool _editDisabled;
        /// <summary>
        /// Flag indicates the column drag mode.
        /// </summary>
        protected bool _dragToResize;
        /// <summary>
        /// Value holding previous drag pos.
        /// </summary>
        protected int _prevDragResizePos;
        /// <summary>
        /// Form owner draw colors flag.
        /// </summary>
        protected bool _ownerDraw = true;
        /// <summary>
        /// Send events flag.
        /// </summary>
        protected bool _sendEvents = true;
        /// <summary>
        /// Holds the previous SendEvent property when BeginUpdateItems.
        /// </summary>
        protected bool _prevSendEvent = true;
        /// <summary>
        /// Pixel height of header.
        /// </summary>
        protected int _headerHeight = 20;
        /// <summary>
        /// Pixel height of tree item.
        /// </summary>
        protected int _itemHeight = -1;
        /// <summary>
        /// Local autoscroll minimal size for no scrollbar mode.
        /// </summary>
        private System.Drawing.Size _localAutoScrollMinSize;
        /// <summary>
        /// Draw lines beetwen items flag.
        /// </summary>
        protected bool _showLines = true;
        /// <summary>
        /// Columns collection.
        /// </summary>
        protected PxTreeListViewColumns _columns;
        /// <summary>
        /// Items collection.
        /// </summary>
        protected PxTreeListViewItems _items;
        /// <summary>
        /// Selected items collection.
        /// </summary>
        protected PxTreeListViewSelectedItems _selectedItems;
        /// <summary>
        /// Visible items collection.
        /// </summary>
        protected PxTreeListViewVisiblesItems _visiblesItems = new PxTreeListViewVisiblesItems();
        /// <summary>
        /// Top item.
        /// </summary>
        protected int _firstVisibleItem;
        /// <summary>
        /// Images list.
        /// </summary>
        protected ImageList _imageList;
        /// <summary>
        /// Images list for openned and collapsed glyphs.
        /// </summary>
        protected ImageList _glyphImageList;
        /// <summary>
        /// Color of lines.
        /// </summary>
        protected Color _linesColor = SystemColors.Control;
        /// <summary>
        /// Current edit control. Null if it's not in edit mode.
        /// </summary>
        protected IPxTreeListViewSubitemEditor _currEditor;
        /// <summary>
        /// Renderer for use in the editing of the header.
        /// </summary>
        private readonly VisualStyleElement headerElement = VisualStyleElement.Header.Item.Normal;
        private VisualStyleRenderer headerRenderer;
        private bool _drawing = false;

        /// <summary>
        /// Show\hide the scrollbar.
        /// </summary>
        bool showScrollBar = false;
        const int WM_HSCROLL = 276; // Horizontal scroll
        const int WM_VSCROLL = 277; // Vertical scroll
        const int SB_ENDSCROLL = 8; // Lets you know when the mouse has been released.
        const int WM_MOUSEWHEEL = 522;

        /// <summary>
        /// Designer components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Default contrator.
        /// </summary>
        public PxTreeListView()
        {
            InitializeComponent();
            // All painting happens in OnPaint on a double buffer, and any resize repaints the
            // whole control.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            _columns = new PxTreeListViewColumns(this);
            _items = new PxTreeListViewItems(null);
            // Items calls back through View (InvokeAddItem and similar) to refresh the visible
            // list and raise events.
            _items.View = this;
            _selectedItems = new PxTreeListViewSelectedItems();
            showScrollBar = true;
            _glyphImageList = new ImageList();
            _glyphImageList.ImageSize = new Size(16, 16);
            _glyphImageList.ColorDepth = ColorDepth.Depth32Bit;
            // The order matters: index 0 is the collapsed glyph and index 1 the expanded one, as
            // read in DrawItemInternal.
            _glyphImageList.Images.Add(PxTreeListViewInternalRes.GlyphClose);
            _glyphImageList.Images.Add(PxTreeListViewInternalRes.GlyphOpen);
            InitializeStyles();

            // This virtual call runs in the base constructor. Overrides therefore execute before
            // the derived constructor body and must not depend on fields it sets.
            PopulateEditorsList();
        }
        #region properies
        /// <summary>
        /// Draw background, header, items or subitems by yourself.
        /// </summary>
        /// <remarks>
        /// Control doesn't draw background, header, items and subitems if you specify <c>OwnerDraw</c> property - true.
        /// </remarks>
        /// <seealso cref="PxTreeListView.RaiseDrawBackground"/>
        /// <seealso cref="PxTreeListView.RaiseDrawColumnHeader"/>
        /// <seealso cref="PxTreeListView.RaiseDrawItem"/>
        /// <seealso cref="PxTreeListView.RaiseDrawSubItem"/>
        public bool OwnerDraw
        {
            get { return _ownerDraw; }
            set { _ownerDraw = value; }
        }
        /// <summary>
        /// Sending events to outside.
        /// </summary>
        [Browsable(false)]
        public bool SendEvents
        {
            get { return _sendEvents; }
            set { _sendEvents = value; }
        }
        /// <summary>
        /// Header columnes
        /// </summary>
        public PxTreeListViewColumns Columns
        {
            get { return _columns; }
        }
        /// <summary>
        /// Tree items
        /// </summary>
        [Browsable(false)]
        public PxTreeListViewItems Items
        {
            get { return _items; }
        }
        /// <summary>
        /// Selected tree item.
        /// </summary>
        [Browsable(false)]
        public PxTreeListViewSelectedItems SelectedItems
        {
            get { return _selectedItems; }
        }
        /// <summary>
        /// Pixel height of header.
        /// </summary>
        public int HeaderHeight
        {
            get { return _headerHeight; }
            // The scroll minimum size is updated before UpdateScrollbars, which reads it.
            set { _headerHeight = value; UpdateScrollMinSize(); UpdateScrollbars(); Invalidate(); }
        }
        /// <summary>
        /// Pixel height of tree item.
        /// </summary>
        public int ItemHeight
        {
            get 
            { 
                // When no height is set, the height is the measured height of "Ag" in Font plus 2,
                // truncated. For example, 15.2 gives 17.
                if( _itemHeight < 0 )
                    using (Graphics g = CreateGraphics())
                        return (int)(g.MeasureString("Ag", Font).Height + 2);
                else
                    return _itemHeight; 
            }
            set { _itemHeight = value; UpdateScrollMinSize(); UpdateScrollbars(); Invalidate(); }
        }
        /// <summary>
        /// Allow to resize columns.
        /// </summary>
        public bool AllowColumnRisize
        {
            get;
            set;
        }
        /// <summary>
        /// Allow to edit item subitems. 
        /// </summary>
        public bool AllowSubitemEdit
        {
            get;
            set;
        }
        /// <summary>
        /// Draw lines beetwen items flag.
        /// </summary>
        public bool ShowLines
        {
            get { return _showLines; }
            set { _showLines = value; Invalidate(); }
        }
        /// <summary>
        /// Index of the first visible item.
        /// </summary>
        [Browsable(false)]
        public int FirstVisibleItem
        {
            get { return _firstVisibleItem; }
        }
        /// <summary>
        /// SmallImagesList
        /// </summary>
        public ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; Invalidate(); }
        }
        /// <summary>
        /// ImageList for Collapsed and Openned glyhps.
        /// </summary>
        [Browsable(false)]
        public ImageList GlyphImageList
        {
            get { return _glyphImageList; }
            set { _glyphImageList = value; Invalidate(); }
        }
        /// <summary>
        /// Visible items collection.
        /// </summary>
        [Browsable(false)]
        protected PxTreeListViewVisiblesItems VisiblesItems
        {
            get { return _visiblesItems; }
        }
        /// <summary>
        /// Color of lines.
        /// </summary>
        public Color LinesColor
        {
            get { return _linesColor; }
            set { _linesColor = value; Invalidate(); }
        }
        /// <summary>
        /// Subitem editor provider.
        /// </summary>
        [Browsable(false)]
        public IPxTreeListViewSubitemEditorProvider EditorProvider
        {
            get { return _editors.Provider; }
            set { _editors.Provider = value; }
        }
        public IPxTreeListViewSubitemEditor CurrEditor
        {
            get { return _currEditor; }
            set { _currEditor = value; }
        }
        #endregion
        #region public methods
        /// <summary>
        /// Called when big row insert\remove operations starts.
        /// </summary>
        public virtual void BeginUpdateItems()
        {
            // _prevSendEvent holds a single value, so only one Begin/End pair is tracked at a
            // time.
            _prevSendEvent = SendEvents;
            SendEvents = false;
        }
        /// <summary>
        /// Called when big row insert\remove operations ends.
        /// </summary>
        public virtual void EndUpdateItems()
        {
            // The visible list is rebuilt once here instead of once for each change made while
            // events were off.
            UpdateVisiblesItems();
            SendEvents = _prevSendEvent;
            Invalidate();
        }
        /// <summary>
        /// Expand all tree items.
        /// </summary>
        /// <seealso cref="PxTreeListViewItem.Expanded"/>
        public void ExpandAll()
        {
            // Events are off while Expanded is set on each item. Callers get no per-item events,
            // and the visible list is rebuilt once at the end.
            bool old = SendEvents;
            SendEvents = false;
            foreach (PxTreeListViewItem it in Items)
                if (it.HasChild)
                    it.Expanded = true;
            SendEvents = old;
            UpdateVisiblesItems();
            Invalidate();
        }
        /// <summary>
        /// Expand tree item.
        /// </summary>
        /// <param name="it">item to expand.</param>
        /// <seealso cref="PxTreeListViewItem.Expanded"/>
        public void ExpandItem(PxTreeListViewItem it)
        {
            // Does not change it.Expanded. It refreshes the visible list and reports the item, so
            // the flag must already be set.
            if (it == null) return;
            UpdateVisiblesItems();
            RaiseItemExpanded(new PxTreeListViewEventArgs(Items.FindIndex(it)));
            Invalidate();
        }
        /// <summary>
        /// Collapse all tree items.
        /// </summary>
        /// <seealso cref="PxTreeListViewItem.Expanded"/>
        public void CollapseAll()
        {
            bool old = SendEvents;
            SendEvents = false;
            foreach (PxTreeListViewItem it in Items)
                if (it.HasChild)
                    it.Expanded = false;
            SendEvents = old;
            UpdateVisiblesItems();
            Invalidate();
        }
        /// <summary>
        /// Collapse tree item.
        /// </summary>
        /// <param name="it">item to collapse.</param>
        /// <seealso cref="PxTreeListViewItem.Expanded"/>
        public void CollapseItem(PxTreeListViewItem it)
        {
            if (it == null) return;
            UpdateVisiblesItems();
            RaiseItemCollepsed(new PxTreeListViewEventArgs(Items.FindIndex(it)));
            Invalidate();
        }
        /// <summary>
        /// Select a tree item.
        /// </summary>
        /// <param name="it">item to select</param>
        /// <remarks>
        /// EnshureVisible operation performed with selected item. 
        /// </remarks>
        /// <seealso cref="EnsureVisible"/>
        public void SelectItem(PxTreeListViewItem it)
        {
            // Any active edit is ended before the selection moves.
            if (CurrEditor != null)
            {
                CurrEditor.StopEdit(true);
            }
            // Selection is single: after this call SelectedItems holds only the given item.
            SelectedItems.Clear();
            SelectedItems.Add(it);
            this.RaiseItemSelected(new PxTreeListViewEventArgs(Items.FindIndex(it)));
            // EnsureVisible invalidates when it scrolls, so a repaint is requested here only when
            // it did not.
            if (!(EnsureVisible(it)))
                Invalidate();
        }
        /// <summary>
        /// Select tree item by id.
        /// </summary>
        /// <param name="id">item id.</param>
        /// <seealso cref="SelectItem(PxTreeListViewItem)"/>
        public void SelectItem(int id)
        {
            // Ids outside 0..Count-1 are ignored without an error.
            if (id < 0 || id >= Items.Count)
                return;
            SelectItem(Items[id]);
        }
        /// <summary>
        /// Get the item bound rectangle. Item rectangle calculated according to horizontal and vertical scrolling.
        /// </summary>
        /// <param name="it">Tree item to calc position.</param>
        /// <returns>Item bound rectangle.</returns>
        protected virtual Rectangle GetItemRect(PxTreeListViewItem it)
        {
            if (!Items.Contains(it))
                return Rectangle.Empty;
            int I = Items.IndexOf(it);
            return GetItemRect(I);
        }
        /// <summary>
        /// Get the item bound rectangle. Item rectangle calculated according to horizontal and vertical scrolling.
        /// </summary>
        /// <param name="itemIndex">Item index.</param>
        /// <returns></returns>
        protected virtual Rectangle GetItemRect(int itemIndex)
        {
            int y = HeaderHeight;
            int width = Columns.Width;
            int height = ItemHeight;
            int x = -HorizontalScroll.Value;
            // itemIndex is a position in VisiblesItems, as EnsureVisible passes it. For example,
            // header 20, ItemHeight 17, scroll 34 and row 5 give y = 20 - 34 + 85 = 71.
            y -= VerticalScrollPosition - itemIndex * ItemHeight;
            return new Rectangle(x, y, width, height);
        }
        /// <summary>
        /// Make item visible.
        /// </summary>
        /// <param name="it">item to enshure.</param>
        /// <returns></returns>
        public bool EnsureVisible(PxTreeListViewItem it)
        {
            if (!Items.Contains(it))
                return false;

            // The direct parent is opened before the row position is looked up.
            if (it.ParentItem != null && !it.ParentItem.Expanded)
                it.ParentItem.Expanded = true;
            int I = Items.IndexOf(it);
            // Converts an Items index into a row position in VisiblesItems, which is what
            // EnsureVisible(int) expects.
            I = VisiblesItems.IndexOf(I);
            return EnsureVisible(I);
        }
        /// <summary>
        /// Make item visible.
        /// </summary>
        /// <param name="id">item id to enshure.</param>
        /// <returns></returns>
        public bool EnsureVisible(int id)
        {
            // The rectangle is in client coordinates, so rows above HeaderHeight are hidden under
            // the header. Returns true only when it scrolled, in which case it has already
            // invalidated.
            Rectangle rc = GetItemRect(id);
            if (rc.Top < HeaderHeight)
            {
                // Scrolls up just enough to place the row's top at the header's bottom edge,
                // clamped to Minimum.
                int n = HeaderHeight - rc.Top;
                int v = VerticalScrollPosition - n;
                if (v < VerticalScroll.Minimum) v = VerticalScroll.Minimum;
                VerticalScroll.Value = v;
                UpdateScrollbars();
                Invalidate();
                return true;
            }
            else
            {
                if (rc.Bottom > Height)
                {
                    // Scrolls down one extra row beyond the amount needed. For example, Height
                    // 200, row bottom 220 and ItemHeight 17 scroll by 37. The result is clamped to
                    // Maximum.
                    int n = rc.Bottom - Height + ItemHeight;
                    int v = VerticalScrollPosition + n;
                    if (v > VerticalScroll.Maximum) v = VerticalScroll.Maximum;
                    VerticalScroll.Value = v;
                    UpdateScrollbars();
                    Invalidate();
                    return true;
                }
            }
            return false;
        }
        protected virtual PxTreeListViewItem FindItemFromPoint(Point pt)
        {
            if (pt.X > Columns.Width)
                return null;
            if (pt.Y < 0)
                return null;
            int height = HeaderHeight + _visiblesItems.Count * ItemHeight;
            if (pt.Y > height)
                return null;
            // Converts to content coordinates, and the row is y / ItemHeight. For example, pt.Y
            // 60, header 20, scroll 34 and ItemHeight 17 give y = 74, which is row 4.
            int y = pt.Y - HeaderHeight + VerticalScrollPosition;
            if (y < 0)
                return null;
            int I = y / ItemHeight;
            if (I >= _visiblesItems.Count)
                return null;
            int idx = _visiblesItems[I];
            // Guards against a visible list that still refers to indexes past the end of Items.
            if (idx >= Items.Count)
                return null;
            return Items[idx];
        }
        protected virtual PxTreeListViewSubitem FindSubItemFromPoint(Point pt)
        {
            PxTreeListViewItem item = FindItemFromPoint(pt);
            if (item == null)
                return null;
            int x1 = -HorizontalScroll.Value;
            int x2 = -HorizontalScroll.Value;
            for (int I = 0; I < Columns.Count; I++)
            {
                if (I >= item.SubItems.Count)
                    return null;
                x2 += Columns[I].Width;
                // Column spans are half-open [x1, x2) and include the horizontal scroll. Returns
                // null when the row has fewer subitems than the column index.
                if (pt.X >= x1 && pt.X < x2)
                    return item.SubItems[I];
                x1 = x2;
            }
            return null;
        }
        /// <summary>
        /// Returns cell rectangle by subitem object.
        /// </summary>
        /// <param name="si">Subitem object.</param>
        /// <returns></returns>
        public virtual Rectangle GetSubitemRect(PxTreeListViewSubitem si)
        {
            int Row = -1;
            int Col = -1;

            int I = 0;
            for (I = 0; I < VisiblesItems.Count; I++)
            {
                PxTreeListViewItem item = Items[VisiblesItems[I]];
                if (item == si.Item)
                {
                    Row = I;
                    break;
                }
            }
            for (I = 0; I < si.Item.SubItems.Count; I++)
            {
                if (si.Item.SubItems[I] == si)
                {
                    Col = I;
                    break;
                }
            }
            // Returns Empty when the owning item has no entry in VisiblesItems or the subitem is
            // not in its item.
            if (Col < 0 || Row < 0)
                return Rectangle.Empty;

            int x1 = Columns.ColumnLeft(Col) - HorizontalScroll.Value;
            int y1 = Row * ItemHeight + HeaderHeight - VerticalScrollPosition;

            return new System.Drawing.Rectangle(x1, y1, this.Columns[Col].Width, ItemHeight);
        }
        /// <summary>
        /// Calculate visible items.
        /// </summary>
        protected virtual void UpdateVisiblesItems()
        {
            // VisiblesItems holds the indexes into Items whose IsVisible is true, in Items order.
            // Rebuilding it also refreshes the scroll extents.
            _visiblesItems.Clear();
            int I = 0;
            for (I = 0; I < _items.Count; I++)
            {
                if (Items[I].IsVisible)
                {
                    _visiblesItems.Add(I);
                }
            }
            UpdateScrollMinSize();
        }
        /// <summary>
        /// Update maximal size of autoscroll. Called when cells count changed.
        /// </summary>
        protected void UpdateScrollMinSize()
        {
            int width = _columns.Width;
            int height = _visiblesItems.Count * ItemHeight + HeaderHeight;
            // Content height is rows * ItemHeight + HeaderHeight, plus bottom padding and 2 px.
            // For example, 10 rows of 17 with a 20 px header give 192 + Padding.Bottom.
            AutoScrollMinSize = new System.Drawing.Size(width, height + Padding.Bottom+2);
        }
        /// <summary>
        /// Internal calls. Called when all items deleted
        /// </summary>
        internal void InvokeClearItems()
        {
            Invalidate();
            UpdateVisiblesItems();
            RaiseItemsDeleteAll();
        }
        /// <summary>
        /// Internal calls. Called when item added.
        /// </summary>
        /// <param name="iItem">Added item indext.</param>
        internal void InvokeAddItem(int iItem)
        {
            // The visible list is rebuilt before the event, so handlers see the updated rows.
            Invalidate();
            UpdateVisiblesItems();
            RaiseItemAdded(new PxTreeListViewEventArgs(iItem));
        }
        /// <summary>
        /// Internal calls. Called when item removed.
        /// </summary>
        /// <param name="iItem">Removed item index.</param>
        internal void InvokeRemoveItem(int iItem)
        {
            Invalidate();
            UpdateVisiblesItems();
            RaiseItemRemoved(new PxTreeListViewEventArgs(iItem));
        }
        #endregion

        /// <summary>
        /// Initializes the UI styles.
        /// </summary>
        protected void InitializeStyles()
        {
            // These styles will not be light up upon switching themes if not individually targeted:
            if (Application.RenderWithVisualStyles && VisualStyleRenderer.IsElementDefined(headerElement))
            {
                // When visual styles are off or the element is undefined, the renderer stays null
                // and headers fall back to a black outline.
                this.headerRenderer = new VisualStyleRenderer(headerElement);
            }
        }
        [Browsable(false)]
        public virtual int GlyphSize
        {
            get
            {
                // Without a glyph list the size is 10. IndentSize follows it, so each tree level
                // indents by one glyph width.
                if (GlyphImageList == null)
                    return 10;
                else
                    return GlyphImageList.ImageSize.Width;
            }
        }
        [Browsable(false)]
        public virtual int IndentSize
        {
            get { return GlyphSize; }
        }
        #region overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            // While this is set, arrow keys do not change the selection.
            _drawing = true;
            // draw background.
            DrawBackgroundInternal(e.Graphics);
            // Rows are clipped below the header band so that rows scrolled upward never paint over
            // it. The header is drawn last, after ResetClip.
            int offsetY = HeaderHeight;
            Rectangle rcArea = new Rectangle(0, offsetY, Width, Height - offsetY);
            e.Graphics.SetClip(rcArea);


            int width = Columns.Width;
            int height = ItemHeight;
            int x = -HorizontalScroll.Value;
            // The first painted row is scroll / ItemHeight, and offsetY shifts it up by the part
            // already scrolled past. For example, scroll 40 with ItemHeight 17 gives row 2 at y =
            // 20 - (40 - 34) = 14.
            int first = VerticalScrollPosition / ItemHeight;
            if (first < 0) first = 0;

            int iFirst = first;
            offsetY = HeaderHeight - (VerticalScrollPosition - first * ItemHeight);
            for (int I = iFirst; I < _visiblesItems.Count; I++)
            {
                PxTreeListViewItem it = Items[_visiblesItems[I]];
                Rectangle rc = new Rectangle(x, offsetY, width, height);
                if (rcArea.Top < Height && rcArea.Bottom > HeaderHeight)
                {
                    DrawItemInternal(it, e.Graphics, rc);
                }
                offsetY += height;
            }
            DrawLines(e.Graphics);
            e.Graphics.ResetClip();
            DrawHeadersInternal(e.Graphics);
            _drawing = false;
        }
        /// <summary>
        /// Draw lines beetwen tree items.
        /// </summary>
        /// <param name="gr"></param>
        protected virtual void DrawLines(Graphics gr)
        {
            if (!ShowLines)
                return;
            
            int x = -this.HorizontalScroll.Value;
            int top = HeaderHeight - VerticalScrollPosition;
            
            int height = ClientRectangle.Height;
            int I = 0;
            Pen p = new Pen(LinesColor);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            if (Columns.Count > 0)
            {
                for (I = 0; I < Columns.Count; I++)
                {
                    x += Columns[I].Width;
                    // The first separator is moved 1 px left. Each later line sits at the running
                    // right edge of its column.
                    if (I == 0) x--;
                    gr.DrawLine(p, x, top, x, height);
                }
            }

            if (Items.Count > 0)
            {
                top = HeaderHeight - VerticalScrollPosition;
                int width = ClientRectangle.Width;
                // Row separators start one row below the first row's top and run across the full
                // client width until past the bottom. They are drawn even below the last item.
                do
                {
                    top += ItemHeight;

                    gr.DrawLine(p, 0, top, width, top);
                } while (top <= ClientRectangle.Height);
               
            }
            p.Dispose();
        }
        /// <summary>
        /// Try to call event handler of OnDrawBackground. 
        /// </summary>
        /// <param name="gr">Graphics device.</param>
        protected virtual void DrawBackgroundInternal(Graphics gr)
        {
            PxTreeListViewOwnerDrawEventArgs e = new PxTreeListViewOwnerDrawEventArgs(gr);
            RaiseDrawBackground(e);
            // Any result other than odrDefault means the handler painted the background, so the
            // default fill is skipped.
            if (e.DrawResult != PxOwnerDrawResults.odrDefault)
                return;
            SolidBrush brsh = new SolidBrush(BackColor);
            gr.FillRectangle(brsh, ClientRectangle);
            brsh.Dispose();
        }
        /// <summary>
        /// Try to call event handler of DrawHeader.
        /// </summary>
        /// <param name="gr">Graphics device.</param>
        protected virtual void DrawHeadersInternal(Graphics gr)
        {
            if (HeaderHeight <= 0)
                return;
            
            SolidBrush brsh = new SolidBrush(ForeColor);
            int x = -HorizontalScroll.Value;
            int height = HeaderHeight;
            Rectangle rc = Rectangle.Empty;

            // One args object serves every column. Each raise resets DrawResult, and Rect,
            // IdSubItem and DrawState are set anew.
            PxTreeListViewOwnerDrawEventArgs e = new PxTreeListViewOwnerDrawEventArgs(gr);

            for (int I = 0; I < Columns.Count; I++)
            {
                PxTreeListViewColumn col = Columns[I];
                int width = col.Width;
                rc = new Rectangle(x, 0, width, height);

                gr.SetClip(rc);

                e.Rect = rc;
                e.IdSubItem = I;
                // Each column raises twice, once for background and once for content, so a handler
                // can take over either part alone.
                e.DrawState = PxOwnerDrawState.odsBackground;
                RaiseDrawColumnHeader(e);
                if (e.DrawResult == PxOwnerDrawResults.odrDefault)
                {
                    if (this.headerRenderer != null)
                    {
                        this.headerRenderer.DrawBackground(gr, rc);
                    }
                    else
                    {
                        gr.DrawRectangle(Pens.Black, rc);
                    }
                }

                e.DrawState = PxOwnerDrawState.odsContent;
                RaiseDrawColumnHeader(e);
                if (e.DrawResult == PxOwnerDrawResults.odrDefault)
                {
                    SizeF szText = gr.MeasureString(col.Text, Font);
                    float textPos_X = x + 2;
                    // HeaderHeight / 2 is integer division before the float text height is
                    // subtracted. For example, 20 and 15 give 10 - 7.5 = 2.5.
                    float textPos_Y = rc.Top + (height / 2 - szText.Height / 2);
                    gr.DrawString(col.Text, Font, brsh, textPos_X, textPos_Y);
                }

                x += width;
                gr.ResetClip();
            }


            //Empty header part
            {
                rc = new Rectangle(x, 0, ClientRectangle.Width - x, height);

                e.Rect = rc;
                // IdSubItem -1 marks the area right of the last column, which is not a column.
                e.IdSubItem = -1;
                e.DrawState = PxOwnerDrawState.odsBackground;
                RaiseDrawColumnHeader(e);
                if (e.DrawResult == PxOwnerDrawResults.odrDefault)
                {
                    if (this.headerRenderer != null)
                    {
                        this.headerRenderer.DrawBackground(gr, rc);
                    }
                    else
                    {
                        gr.DrawRectangle(Pens.Black, rc);
                    }
                }


            }

            brsh.Dispose();
        }
        /// <summary>
        /// Try to call event handler of DrawItem.
        /// </summary>
        /// <param name="gr">Graphics device.</param>
        protected virtual void DrawItemInternal(PxTreeListViewItem it, Graphics gr, Rectangle rc)
        {
            SolidBrush brshFore = null;
            if( it.ForeColor.IsEmpty )
                brshFore= new SolidBrush(ForeColor);
            else
                brshFore = new SolidBrush(it.ForeColor);

            SolidBrush brshBack = null;
            if (it.BackColor.IsEmpty)
                brshBack = new SolidBrush(BackColor);
            else
                brshBack = new SolidBrush(it.BackColor);


            // Selection colours replace both the item and the control colours. The old brushes are
            // disposed first so they are not leaked.
            if (it.State == ItemState.isSelected)
            {
                brshBack.Dispose();
                brshBack = new SolidBrush(SystemColors.Highlight);
                brshFore.Dispose();
                brshFore = new SolidBrush(SystemColors.HighlightText);
            }
            // The item background is raised as its own event. The default fill runs only if the
            // handler left DrawResult at odrDefault.
            PxTreeListViewOwnerDrawEventArgs e = new PxTreeListViewOwnerDrawEventArgs(gr, PxOwnerDrawState.odsBackground, it, 0, rc);
            RaiseDrawItem(e);
            if (e.DrawResult == PxOwnerDrawResults.odrDefault)
                gr.FillRectangle(brshBack, rc);

            // The indent is (level + 1) * IndentSize. The extra step is the slot for the expand
            // glyph, which is drawn just left of indentSz. For example, level 2 with IndentSize 16
            // gives 48, so the glyph sits at 32..48 and the image starts at 48.
            int indentSz = it.CalculateIndent() * IndentSize;
            indentSz += IndentSize;
            int glyphImgSz = 0;
            if (this.ImageList != null)
                glyphImgSz = this.ImageList.ImageSize.Width;

            SizeF szText;

            // Only cells that have both a column and a subitem are drawn. Extra subitems or extra
            // columns are left blank.
            int subItemCnt = it.SubItems.Count;
            if (Columns.Count < subItemCnt)
                subItemCnt = Columns.Count;

            #region Draw Subitems
            int x = 0;
            for (int I = 0; I < subItemCnt; I++)
            {
                PxTreeListViewColumn col  = Columns[I];
                Rectangle rcSi = new Rectangle(rc.Left + x, rc.Top, col.Width, rc.Height);

                e.DrawState = PxOwnerDrawState.odsContent;
                e.IdSubItem = I;
                if (I == 0)
                    e.ItemIndent = indentSz;
                else
                    e.ItemIndent = 0;
                e.Rect = rcSi;
                RaiseDrawSubItem(e);

                if (e.DrawResult == PxOwnerDrawResults.odrDefault)
                {
                    e.Graphics.SetClip(rcSi);
                    string text = it.SubItems[I].Text;
                    // Format is a composite format string, with the text passed as argument {0},
                    // for example "[{0}]". The argument is a string, so a specifier such as {0:N2}
                    // has no effect. A malformed Format throws FormatException.
                    if (!string.IsNullOrEmpty(it.SubItems[I].Format))
                        text = string.Format(it.SubItems[I].Format, text);
                    
                    szText = gr.MeasureString(text, Font);
                    float textPos_Y = rcSi.Top + (rcSi.Height / 2 - szText.Height / 2);
                    if (I == 0)
                    {
                        /// Draw item glyph openned|collapsed 
                        gr.DrawString(text, Font, brshFore, rcSi.Left + indentSz + glyphImgSz, textPos_Y);
                        if (it.HasChild)
                        {
                            try
                            {
                                // Images[0] is drawn for collapsed rows and Images[1] for expanded
                                // ones, which matches the order they are added in the constructor.
                                // A glyph list that is missing or has too few images fails here,
                                // and the failure is swallowed.
                                Rectangle rcGlphImg = new Rectangle(rcSi.Left + indentSz - GlyphSize, rcSi.Top + (rcSi.Height / 2 - GlyphSize / 2), GlyphSize, rcSi.Height);
                                if (!it.Expanded)
                                    gr.DrawImageUnscaled(GlyphImageList.Images[0], rcGlphImg);
                                else
                                    gr.DrawImageUnscaled(GlyphImageList.Images[1], rcGlphImg);

                            }
                            catch
                            {
                                // on exception do nothing
                            }
                        }
                        /// Draw item image
                        if (glyphImgSz > 0 && it.ImageIndex >= 0 && it.ImageIndex < this.ImageList.Images.Count)
                        {
                            Rectangle rectImg = new Rectangle(rcSi.Left + indentSz, rcSi.Top + (rcSi.Height / 2 - glyphImgSz / 2), glyphImgSz, rcSi.Height);
                            gr.DrawImageUnscaled(ImageList.Images[it.ImageIndex], rectImg);
                        }
                        x = col.Width + 2;
                    }
                    else
                    {
                        gr.DrawString(text, Font, brshFore, rcSi.Left + 2, textPos_Y);
                        x += col.Width;
                    }
                    e.Graphics.ResetClip();
                }
                else
                    x += col.Width;
            }
            #endregion

            brshFore.Dispose();
            brshBack.Dispose();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            PxTreeListViewSelectedItems iSel = SelectedItems;
            // Help is reported only for a single selected item, and before the base handling.
            if( iSel.Count == 1)
            {
                PxTreeListViewEventArgs e = new PxTreeListViewEventArgs(Items.IndexOf(iSel[0]));
                RaiseItemHelpRequest (e);
            }
            base.OnHelpRequested(hevent);
        }
        /// <summary>
        /// Arrow keys are always consumed, even with no selection, so they never move focus to
        /// another control. Navigation needs exactly one selected item.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            PxTreeListViewSelectedItems it = SelectedItems;

            switch (keyData)
            {
                case Keys.Up:
                    if (it.Count == 1)
                    {
                        PxTreeListViewItem selItem = it[0];
                        int idx = Items.IndexOf(selItem);
                        // Up and Down step through VisiblesItems positions, so rows hidden under
                        // collapsed parents are skipped.
                        if (VisiblesItems.Contains(idx))
                        {
                            idx = VisiblesItems.IndexOf(idx);
                            if (idx > 0)
                            {
                                idx--;
                                idx = VisiblesItems[idx];
                                if (!_drawing)
                                    SelectItem(Items[idx]);
                            }
                        }
                    }
                    return true;
                case Keys.Down:
                    if (it.Count == 1)
                    {
                        PxTreeListViewItem selItem = it[0];
                        int idx = Items.IndexOf(selItem);
                        if (VisiblesItems.Contains(idx))
                        {
                            idx = VisiblesItems.IndexOf(idx);
                            if (idx < VisiblesItems.Count - 1)
                            {
                                idx++;
                                idx = VisiblesItems[idx];
                                if (!_drawing)
                                    SelectItem(Items[idx]);
                            }
                        }
                    }
                    return true;
                case Keys.Left:
                    if (it.Count == 1)
                    {
                        PxTreeListViewItem selItem = it[0];
                        if (selItem.HasChild)
                        {
                            // Left collapses an expanded branch first. Otherwise it moves to the
                            // parent.
                            if (selItem.Expanded)
                            {
                                selItem.Expanded = false;
                            }
                            else
                            {
                                if (selItem.ParentItem != null)
                                    SelectItem(selItem.ParentItem);
                            }
                        }
                        else if (selItem.ParentItem != null)
                        {
                            SelectItem(selItem.ParentItem);
                        }
                    }
                    return true;
                case Keys.Right:
                    if (it.Count == 1)
                    {
                        PxTreeListViewItem selItem = it[0];
                        if (selItem.HasChild)
                        {
                            if (!selItem.Expanded)
                            {
                                selItem.Expanded = true;
                            }
                            else
                            {
                                // Right on an expanded branch moves to its first child. This
                                // relies on HasChild meaning ChildItems is not empty.
                                SelectItem(selItem.ChildItems[0]);
                            }
                        }
                    }
                    return true;
                case Keys.Return:
                    return base.ProcessDialogKey(keyData);
                default:
                    return base.ProcessDialogKey(keyData);
            }

        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (AllowColumnRisize)
            {
                if (_dragToResize)
                {
                    // Scroll extents are recomputed once, when the drag ends. During the drag the
                    // control is only invalidated.
                    _dragToResize = false;
                    UpdateScrollMinSize();
                    UpdateScrollbars();
                    return;
                }

            }
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Point pt = new Point(e.X, e.Y);
            if (AllowColumnRisize)
            {
                // The resize check comes before glyph and row hit tests. A press on a column edge
                // in the header therefore never changes the selection.
                if (CursorOnHeader(pt))
                {
                    if (CheckResizeColumns(e))
                    {
                        _dragToResize = true;
                        return;
                    }
                }
            }
            PxTreeListViewItem it = null;
            // A glyph click only toggles Expanded. It returns before the selection code, so the
            // selected row does not change, and blocks editing for the Click that follows.
            if (HitTest(pt, Velrazo.TreeListView.HitTest.htExpandGlyph))
            {
                it = FindItemFromPoint(pt);
                if (it != null)
                    if (it.HasChild)
                    {
                        if (!it.Expanded)
                            it.Expanded = true;
                        else
                            it.Expanded = false;
                    }
                _editDisabled = true;
                return;
            }

            it = FindItemFromPoint(e.Location);
            if (!SelectedItems.Contains(it))
            {
                // A click on a row that was not selected selects it and blocks editing for the
                // Click that follows. Editing starts only when an already selected row is clicked.
                _editDisabled = true;
                SelectItem(it);
            }
            else
                _editDisabled = false;
            PxTreeListViewSubitem si = FindSubItemFromPoint(e.Location);
            
            
            return;
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point it = new Point(e.X, e.Y);

            // During a drag, every move resizes the column, even after the pointer has left the
            // header.
            if (CursorOnHeader(it) || _dragToResize)
            {
                if (CheckResizeColumns(e))
                    return;
            }

            Cursor = Cursors.Default;
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // Click carries no location, so the cursor position is converted to client
            // coordinates. This assumes the pointer has not moved since the button was released.
            Point pt = PointToClient(Cursor.Position);
            if (CursorOnHeader(pt))
            {
                int colIdx = GetColumnIndexFromPoint(pt);
                if (colIdx >= 0)
                {
                    SortItems(colIdx);
                }
                return;
            }
            else
            {
                PxTreeListViewSubitem si = FindSubItemFromPoint(pt);
                if (si == null)
                    return;
                // While an editor is open, a click only ends the edit. Another click is needed to
                // start a new one.
                if (_currEditor != null)
                {
                    _currEditor.StopEdit(true);
                    return;
                }
                if (SelectedItems.Count == 1 && AllowSubitemEdit && !_editDisabled)
                {
                    // An editor registered for the subitem's Editor type is used first, then the
                    // collection default. If neither exists, nothing is edited.
                    IPxTreeListViewSubitemEditor editor = _editors.FindEditor(si.Editor);
                    if (editor == null)
                        editor = _editors.GetDefaultEditor();
                    if (editor != null)
                    {
                        int idItem = Items.FindIndex(si.Item);
                        int idSubitem = si.Item.SubItems.FindIndex(si);
                        PxTreeListViewEventArgs args = new PxTreeListViewEventArgs(idItem, idSubitem);
                        // Handlers can set Cancel to prevent editing. While SendEvents is false no
                        // handler runs, so editing always proceeds.
                        RaiseSubItemBeginEdit(args);
                        if (!args.Cancel)
                        {
                            editor.StartEdit(si);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Calculate column index from point
        /// </summary>
        /// <param name="pt">Point in the control's coordinate</param>
        /// <returns>The column index containing point. If <c>-1</c> the point was beyond the columns.</returns>
        protected virtual int GetColumnIndexFromPoint(Point pt)
        {
            int x = -HorizontalScroll.Value;
            for (int I = 0; I < Columns.Count; I++)
            {
                PxTreeListViewColumn col = Columns[I];
                x += col.Width;
                // Includes the horizontal scroll, and a column's right edge pixel belongs to that
                // column. For example, widths 50 and 80 at scroll 0 map x = 50 to column 0 and x =
                // 51 to column 1.
                if (pt.X <= x)
                    return I;
            }
            return -1;

        }
        /// <summary>
        /// Return the index of column under mouse cursor.
        /// </summary>
        /// <param name="e">Mouse information.</param>
        /// <returns>-1 no column found</returns>
        /// <remarks>Unlike <c>GetColumnIndexFromPoint</c> this method doesn't take scrolling into account.</remarks>
        protected virtual int FindColumn(MouseEventArgs e)
        {
            int ll = 0;

            for (int I = 0; I < Columns.Count; I++)
            {
                PxTreeListViewColumn col = Columns[I];
                ll += col.Width;
                if (e.X < ll)
                    return I;
            }
            return -1;
        }
        /// <summary>
        /// Check cursor location and call resize routine if cursor on allowed resizing position.
        /// </summary>
        /// <param name="e">Mouse parameters.</param>
        /// <returns>True if processed and it's not empty position. Or false</returns>
       
        protected virtual bool CheckResizeColumns(MouseEventArgs e)
        {
            if (_dragToResize == false)
            {
                _resizeAllowed = false;
                _resizeColumnIdx = -1;

                if (AllowColumnRisize)
                {
                    int x = -HorizontalScroll.Value;
                    for (int I = 0; I < Columns.Count; I++)
                    {
                        PxTreeListViewColumn col = Columns[I];
                        x += col.Width;
                        // The grab zone is ±2 px around each column's right edge, in scrolled
                        // coordinates. The first edge that matches wins.
                        if (Math.Abs(e.X - x) <= 2)
                        {
                            Cursor = Cursors.SizeWE;
                            _lastColumnSize = x;
                            _resizeAllowed = true;
                            _resizeColumnIdx = I;
                            _prevDragResizePos = col.Width;
                            return true;
                        }
                    }
                }
                Cursor = Cursors.Default;
                return false;
            }
            else
            {
                if (_resizeColumnIdx >= 0)
                {
                    // The width is taken from the width and edge position recorded when the drag
                    // began, not from the previous move. It never goes below 2 px. For example, a
                    // 100 px column with its edge at 150: the mouse at 130 gives 80, and the mouse
                    // at 40 gives 2.
                    int delta = e.X - _lastColumnSize;
                    if (_prevDragResizePos + delta < 2)
                        delta = 2 - _prevDragResizePos;
                    Columns[_resizeColumnIdx].Width = _prevDragResizePos + delta;
                    Invalidate();
                }
            }
            // In drag mode this always returns true. OnMouseMove then leaves the resize cursor in
            // place even outside the header.
            return true;
            
        }
        /// <summary>
        /// Chech if point on header area.
        /// </summary>
        /// <param name="e">Point</param>
        /// <returns>True if point on header, False if not</returns>
        protected virtual bool CursorOnHeader(Point e)
        {
            return HitTest(e, Velrazo.TreeListView.HitTest.htHeader); 
        }
        protected virtual bool HitTest(Point e, HitTest typ)
        {
            switch (typ)
            {
                case Velrazo.TreeListView.HitTest.htHeader:
                    {
                        // Both bounds are inclusive, so y == HeaderHeight still counts as header.
                        if (e.Y > HeaderHeight)
                            return false;
                        if (e.X > Columns.Width)
                            return false;
                        return true;
                    }
                case Velrazo.TreeListView.HitTest.htExpandGlyph:
                    {
                        PxTreeListViewItem it = FindItemFromPoint(e);
                        if (it != null)
                        {
                            if (it.HasChild)
                            {
                                int indent = it.CalculateIndent();
                                indent *= IndentSize;
                                // The hit zone is the glyph slot drawn by DrawItemInternal when
                                // IndentSize equals GlyphSize. Its bounds are exclusive. For
                                // example, at level 1 with IndentSize 16 it covers 16 < x < 32.
                                if (e.X > indent && e.X < indent + IndentSize)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
            }
            return false;
        }
        #endregion
        #region public properies
		/// <summary>
		/// Get autoscroll status.
		/// </summary>
		[Browsable(false)]
		public override bool AutoScroll
		{
			// Reports true whatever the base flag holds. Only the getter is overridden, so the
			// inherited setter still changes the base state.
			get{ return true; }
		}

		/// <summary>
		/// (De)Activate the scrollbars.
		/// </summary>
		[Browsable(true), DefaultValue(true), Description("Scollbar visibility.")]
		public bool ShowScrollBar
		{
			get { return showScrollBar; }
			set
			{
				if (value != showScrollBar)
				{
					showScrollBar = value;

					this.VerticalScroll.Enabled = value;
					// Only the scrollbars' enabled and visible flags change here. The stored
					// minimum size is not recomputed.
					this.VerticalScroll.Visible = value;
					this.HorizontalScroll.Enabled = value;
					this.HorizontalScroll.Visible = value;

					this.Invalidate();
				}
			}
		}
        /// <summary>
        /// Get or set autoscroll minimal size.
        /// </summary>
        /// <remarks>
        /// If <c>ShowScrollBar</c> property true then the setter and getter of <c>System.Windows.Forms.ScrollableControl.AutoScrollMinSize</c> will be called.
        /// Else set <c>AutoScrollMinSize</c> property in 0,0 value.
        /// </remarks>
		public new Size AutoScrollMinSize
		{
			// This hides the base property, and UpdateScrollMinSize assigns through it. Calls made
			// through a ScrollableControl reference reach the base property and skip this logic.
			get
			{
				if (showScrollBar)
				{
					return base.AutoScrollMinSize;
				}
				else
				{
					// no actual base calls
					return _localAutoScrollMinSize;
				}
			}
			set
			{
				if (showScrollBar)
				{
					// The base class only computes scroll ranges while its own AutoScroll flag is
					// on. The getter override always reports true, so the real flag is read
					// through base.
					if (base.AutoScroll == false)
						base.AutoScroll = true;
					Size minScrollSize = new Size(value.Width, value.Height);
					this.VerticalScroll.Visible = true;
					this.HorizontalScroll.Visible = true;
					base.AutoScrollMinSize = minScrollSize;
				}
				else
				{
					if (base.AutoScroll == true) 
                        base.AutoScroll = false;
					base.AutoScrollMinSize = new Size(0, 0);

					this.VerticalScroll.Visible = false;
					this.HorizontalScroll.Visible = false;

					// The base auto-scroll is off here, but Maximum is still kept as content minus
					// client size. That lets code such as EnsureVisible move VerticalScroll.Value.
					// For example, 500 px of content in a 300 px client gives a Maximum of 200.
					this.VerticalScroll.Maximum = Math.Max(0, value.Height - this.ClientSize.Height);
					this.HorizontalScroll.Maximum = Math.Max(0, value.Width - this.ClientSize.Width);
					_localAutoScrollMinSize = value;

					if (_itemHeight >= 0)
						this.VerticalScroll.SmallChange = _itemHeight;
				}
			}
		}
		/// <summary>
		/// Get vertical scroll position
		/// </summary>
		public int VerticalScrollPosition
		{
			get { return VerticalScroll.Value; }
		}
		/// <summary>
		/// Get horizontal scroll position.
		/// </summary>
		public  int HorizontalScrollPosition
		{
			get { return HorizontalScroll.Value; }
		}
		/// <summary>
		/// Updates scrollbars.
		/// </summary>
		public void UpdateScrollbars()
		{
			if (ShowScrollBar == true)
			{
				// Two assignments of different sizes make the base class redo its scroll layout
				// even when the content size has not changed. The net size is left as it was.
				base.AutoScrollMinSize -= new Size(1, 0);
				base.AutoScrollMinSize += new Size(1, 0);
			}
			else
			{
				// Without scrollbars, assigning the property to itself recomputes the scroll
				// Maximum values against the current ClientSize.
				AutoScrollMinSize = AutoScrollMinSize;
			}

			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(OnScrollbarsUpdated));
		}

        protected virtual void OnScrollbarsUpdated()
        {
        }

        protected override void WndProc(ref Message m)
        {
            // The whole control is repainted on every scroll step except the end-of-scroll notice,
            // and on the wheel. Invalidate only marks the control, so the paint happens after base
            // handling has moved the position.
            if (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL)
                if (m.WParam.ToInt32() != SB_ENDSCROLL)
                    Invalidate();
            if( m.Msg == WM_MOUSEWHEEL)
            {
                Invalidate();
            }

            base.WndProc(ref m);
        }
        #endregion
        /// <summary>
        /// Add default editors to colection
        /// </summary>
        protected virtual void PopulateEditorsList()
        {
            RegisterEditor(new Velrazo.TreeListView.Editors.PxTreeListViewCtrlEditorBase());
        }
        /// <summary>
        /// RegisterSubitem editor
        /// </summary>
        /// <param name="ed">the Subitem editor</param>
        /// <seealso cref="Velrazo.TreeListView.Editors.PxTreeListViewCtrlEditorBase"/>
        /// <seealso cref="Velrazo.TreeListView.Editors.PxTreeListViewTextBoxEditor"/>
        public virtual void RegisterEditor(Velrazo.TreeListView.Editors.IPxTreeListViewSubitemEditor ed)
        {
            if (ed == null)
                return;
            // Only one editor per concrete type is kept. A second one of the same type is ignored
            // and the first is retained.
            if (_editors.FindEditor(ed.GetType()) != null)
                return;
            
            _editors.Add(ed);
        }
        /// <summary>
        /// Unregister subitem editor.
        /// </summary>
        /// <param name="typ">Editor object type.</param>
        /// <seealso cref="Velrazo.TreeListView.Editors.PxTreeListViewCtrlEditorBase"/>
        /// <seealso cref="Velrazo.TreeListView.Editors.PxTreeListViewTextBoxEditorBase"/>
        public virtual void UnregisterEditor(Type typ)
        {
            if (typ == null)
                return;
            IPxTreeListViewSubitemEditor ed = _editors.FindEditor(typ);
            if (ed == null)
                return;
            _editors.Remove(ed);
        }
        /// <summary>
        /// Handles the sort items operation. Toggles the column <c>SortOrder</c> and raises the column clicked event.
        /// </summary>
        /// <param name="colIdx">Column index id.</param>
        /// <seealso cref="PxTreeListViewColumn.SortOrder"/>
        public virtual void SortItems(int colIdx)
        {
            if (colIdx < 0 || colIdx >= Columns.Count)
                return;

            PxTreeListViewColumn col = Columns[colIdx];
            if (col.AllowItemsSort == false)
                return;
            // Anything other than Ascending, including None, becomes Ascending, so the first click
            // sorts ascending. Items are not reordered here.
            if( col.SortOrder == SortOrder.Ascending)
                col.SortOrder = SortOrder.Descending;
            else
                col.SortOrder = SortOrder.Ascending;

            PxTreeListViewEventArgs args = new PxTreeListViewEventArgs();
            args.IdColumn = colIdx;
            RaiseColumnClicked(args);
            
            Invalidate();
        }
        #region control events
        public event ColumnClicked ColumnClicked;
        protected void RaiseColumnClicked(PxTreeListViewEventArgs e)
        {
            // Unlike the other events, this one is raised even while SendEvents is false.
            if (ColumnClicked != null)
                ColumnClicked(this, e);
        }
       
        /// <summary>
        /// Called when the Items count becomes null from nonnull value.
        /// </summary>
        public event ItemsDeleteAll ItemsDeleteAll;
        /// <summary>
        /// Called when the Items count becomes null from nonnull value.
        /// </summary>
        public void RaiseItemsDeleteAll()
        {
            // All item events are suppressed while SendEvents is false, for example between
            // BeginUpdateItems and EndUpdateItems.
            if (ItemsDeleteAll != null && SendEvents)
                ItemsDeleteAll(this, new PxTreeListViewEventArgs());
        }
        /// <summary>
        /// Called when new Items added.
        /// </summary>
        public event ItemAdded ItemAdded;
        /// <summary>
        /// Called when new Items added.
        /// </summary>
        /// <param name="e">Identifier of added item.</param>
        public void RaiseItemAdded(PxTreeListViewEventArgs e)
        {
            if (ItemAdded != null && SendEvents)
                ItemAdded(this, e);
        }
        /// <summary>
        /// Called when item modified
        /// </summary>
        public event ItemModified ItemModified;
        /// <summary>
        /// Called when item modified
        /// </summary>
        /// <param name="e">Identifier of changed item.</param>
        public void RaiseItemModified(PxTreeListViewEventArgs e)
        {
            if (ItemModified != null && SendEvents)
                ItemModified(this, e);
        }
        /// <summary>
        /// Called when item deleted
        /// </summary>
        public event ItemRemoved ItemRemoved;
        /// <summary>
        /// Called when item deleted
        /// </summary>
        /// <param name="e">Identifier of removed item.</param>
        public void RaiseItemRemoved(PxTreeListViewEventArgs e)
        {
            if (ItemRemoved != null && SendEvents)
                ItemRemoved(this, e);
        }

        /// <summary>
        /// Called when item selected with/and or keyboard
        /// </summary>
        public event ItemSelected ItemSelected;
        /// <summary>
        /// Called when item selected with/and or keyboard
        /// </summary>
        /// <param name="e">Identifier of active item. If <c>-1</c> no item selected.</param>
        public void RaiseItemSelected(PxTreeListViewEventArgs e)
        {
            if (ItemSelected != null && SendEvents)
                ItemSelected(this, e);
        }
        /// <summary>
        /// Called when item was expanded.
        /// </summary>
        public event ItemExpanded ItemExpanded;
        /// <summary>
        /// Called when item was expanded.
        /// </summary>
        /// <param name="e">Identifier of expanded item.</param>
        public void RaiseItemExpanded(PxTreeListViewEventArgs e)
        {
            if (ItemExpanded != null && SendEvents)
                ItemExpanded(this, e);
        }
        /// <summary>
        /// Called when item was collapsed.
        /// </summary>
        public event ItemCollepsed ItemCollepsed;
        /// <summary>
        /// Called when item was collapsed.
        /// </summary>
        /// <param name="e">Identifier of collapsed item.</param>
        public void RaiseItemCollepsed(PxTreeListViewEventArgs e)
        {
            if (ItemCollepsed != null && SendEvents)
                ItemCollepsed(this, e);
        }
        /// <summary>
        /// Called when the current item requests help.
        /// </summary>
        public event ItemHelpRequest ItemHelpRequest;
        /// <summary>
        /// Called when the current item requests help
        /// </summary>
        /// <param name="e">Identifier of item. Sender's item</param>
        public void RaiseItemHelpRequest(PxTreeListViewEventArgs e)
        {
            if (ItemHelpRequest != null && SendEvents)
                ItemHelpRequest(this, e);
        }
        /// <summary>
        /// Called when edit subitem request was occured
        /// </summary>
        public event SubItemBeginEdit SubItemBeginEdit;
        /// <summary>
        /// Called when edit subitem request was occured
        /// </summary>
        /// <param name="e">Identifiers of item and subitem to edit.</param>
        public void RaiseSubItemBeginEdit(PxTreeListViewEventArgs e)
        {
            if (SubItemBeginEdit != null && SendEvents)
                SubItemBeginEdit(this, e);

        }
        /// <summary>
        /// Called when Subitem was changed
        /// </summary>
        public event SubItemEndEdit SubItemEndEdit;
        /// <summary>
        /// Called when Subitem was changed.
        /// </summary>
        /// <param name="e">Identifiers of item and subitem to edit.</param>
        public void RaiseSubItemEndEdit(PxTreeListViewEventArgs e)
        {
            if (SubItemEndEdit != null && SendEvents)
                SubItemEndEdit(this, e);
        }
       

    
        /// <summary>
        /// Draw background event.
        /// </summary>
        public event DrawBackground DrawBackground;
        /// <summary>
        /// Draw background event.
        /// </summary>
        /// <param name="e">Draw event argumenst.</param>
        public void RaiseDrawBackground(PxTreeListViewOwnerDrawEventArgs e)
        {
            // DrawResult is reset before every raise, so a reused args object never carries an
            // earlier result. Handlers run only when both SendEvents and OwnerDraw are true.
            // Otherwise default drawing is always used.
            e.DrawResult = PxOwnerDrawResults.odrDefault;
            if (DrawBackground != null && SendEvents && OwnerDraw)
                DrawBackground(this, e);
        }

        /// <summary>
        /// Draw column header event.
        /// </summary>
        public event DrawColumnHeader DrawColumnHeader;
        /// <summary>
        /// Draw column header event.
        /// </summary>
        /// <param name="e">Draw event argumenst.</param>
        public void RaiseDrawColumnHeader(PxTreeListViewOwnerDrawEventArgs e)
        {
            e.DrawResult = PxOwnerDrawResults.odrDefault;
            if (DrawColumnHeader != null && SendEvents && OwnerDraw)
                DrawColumnHeader(this, e);
        }
        /// <summary>
        /// Draw single tree item event
        /// </summary>
        public event DrawItem DrawItem;
         /// <summary>
        /// Draw single tree item event
        /// </summary>
        /// <param name="e">Draw event argumenst.</param>
        public void RaiseDrawItem(PxTreeListViewOwnerDrawEventArgs e)
        {
            e.DrawResult = PxOwnerDrawResults.odrDefault;
            if (DrawItem != null && SendEvents && OwnerDraw)
                DrawItem(this, e);
        }

        /// <summary>
        /// Draw single subitem event.
        /// </summary>
        public event DrawSubItem DrawSubItem;
        /// <summary>
        /// Draw single subitem event.
        /// </summary>
        /// <param name="e">Draw event argumenst.</param>
        public void RaiseDrawSubItem(PxTreeListViewOwnerDrawEventArgs e)
        {
            e.DrawResult = PxOwnerDrawResults.odrDefault;
            if (DrawSubItem != null && SendEvents && OwnerDraw)
                DrawSubItem(this, e);
        }
        #endregion

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents using the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PxTreeListView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(2, 2);
            this.Name = "PxTreeListView";
            this.Size = new System.Drawing.Size(410, 341);
            this.ResumeLayout(false);
        }
    }
}
