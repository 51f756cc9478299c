/*
 * Base WinForms control for grid-based graphic editors of a ValmeTixPOU. It maps pixels to row and
 * column cells to the right of a fixed-width header strip, tracks one selected cell range, and
 * paints background, header, dotted grid, selected cells and a selection outline, in that order.
 * Mouse down selects the cell under the pointer, Ctrl shortcuts go to clipboard and undo hooks,
 * and the wheel goes to zoom hooks; these hooks are empty here. Scrolling runs either through the
 * base AutoScroll machinery or, when ShowScrollBar is off, through hidden bars whose Value still
 * feeds every coordinate calculation. Setting DebugMode starts a BackgroundWorker that calls
 * MenageDebugLoop off the UI thread and repaints through ReportProgress.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Velrazo.Core;
using ValmeTix.Data;
using ValmeTix.Editors;
using ValmeTix.Forms;
using ValmeTix.Data.Graphic;

namespace ValmeTix.Forms.Editors.Graphic
{
    public class ValmeTixBaseGraphEditor : UserControl, IValmeTixEditor
    {
        public ValmeTixBaseGraphEditor()
        {
            this.InitializeComponent();
            this.BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = Color.White;
            // UserPaint with AllPaintingInWmPaint skips the separate background erase and does all
            // drawing in OnPaint. OptimizedDoubleBuffer renders it off-screen first, so frequent
            // repaints from scrolling and debug polling do not flicker. ResizeRedraw repaints the
            // whole control on resize, and Selectable lets it take focus so key presses reach
            // ProcessDialogKey.
            SetStyle(ControlStyles.UserPaint
                    | ControlStyles.ResizeRedraw
                    | ControlStyles.Selectable
                    | ControlStyles.SupportsTransparentBackColor
                    | ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.OptimizedDoubleBuffer, true);

            // InitializeSettings is virtual and called from this constructor, so a derived
            // override runs before the derived constructor's own body and cannot rely on fields
            // that body sets.
            InitializeSettings();

        }
        //===================================== Proprietà =============================================

        protected ValmeTixPOU _pou;

        [Browsable(false)]
        public ValmeTixPOU Pou
        {
            get
            {
                return _pou;
            }
        }
        [Browsable(false)]
        public IValmeTixDataProvider Provider { get; set; }

        [Browsable(false)]
        public object EditorControl
        {
            get { return this; }
        }

        /// <summary>
        /// Overwritten whenever DebugMode is assigned: entering debug mode sets it true and leaving
        /// sets it false, whatever it held before.
        /// </summary>
        public bool ReadOnly { get; set; }

        [Browsable(false)]
        public VTB2.Debugger.IVTBDebugger Debugger { get; set; }

        protected bool _debugMode;
        /// <summary>
        /// Shared between threads: StopDebugMode sets it on the caller's thread, the DoWork loop
        /// polls it on the worker thread, and RunWorkerCompleted clears it for the next session.
        /// </summary>
        protected bool _stopDebug;
        /// <summary>
        /// Non-null from StartDebugMode until RunWorkerCompleted, including the time after a stop
        /// request while the loop is still finishing.
        /// </summary>
        private BackgroundWorker _debugWorker;

        /// <summary>
        /// Entering debug mode starts the worker that polls the debugger, leaving it stops it.
        /// </summary>
        public bool DebugMode
        {
            get { return _debugMode; }
            set
            {
                _debugMode = value;
                MenageChangeDebugState();
            }
        }

        //===================================== Metodi =============================================
        public virtual bool SetPOU(ValmeTixPOU p)
        {
            // Takes any unit, including null, and always reports success; Invalidate makes the
            // next paint use it.
            _pou = p;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Returns false for every command code; derived editors override it to act on the codes
        /// they know.
        /// </summary>
        public virtual bool MenageCommand(int cmd, object[] pars)
        {
            return false;
        }

        //===================================== UndoRedo =============================================


        public virtual void Undo()
        {
        }

        public virtual void Redo()
        {
        }

        public virtual void Cut()
        {
        }

        public virtual void Copy()
        {
        }

        public virtual void Paste()
        {
        }

        public virtual void SelectAll()
        {
        }

        public virtual void GotoLine(int pos)
        {
        }

        //===================================== Debug =============================================

        /// <summary>
        /// Entering debug mode makes the editor read-only and starts the polling worker. Leaving
        /// it only asks the worker to stop.
        /// </summary>
        protected virtual void MenageChangeDebugState()
        {
            // Runs on every assignment, even an unchanged one, so setting true twice still calls
            // StartDebugMode, which then returns early.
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
            // A worker still winding down after StopDebugMode also counts here, so no second loop
            // is started while one exists.
            if (_debugWorker != null)
                return;
            _debugWorker = new BackgroundWorker();
            // ReportProgress throws InvalidOperationException unless this is true, so
            // UpdateDebugState depends on it.
            _debugWorker.WorkerReportsProgress = true;
            // Handlers are attached before RunWorkerAsync. When started from the UI thread,
            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted back on that thread,
            // where Invalidate and the field resets run.
            _debugWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DebugWorker_RunWorkerCompleted);
            _debugWorker.ProgressChanged += new ProgressChangedEventHandler(DebugWorker_ProgressChanged);
            _debugWorker.DoWork += new DoWorkEventHandler(DebugWorker_DoWork);
            _debugWorker.RunWorkerAsync();
        }

        protected virtual void StopDebugMode()
        {
            if (_debugWorker == null)
                return;
            // Only raises the flag. The worker sees it after its current MenageDebugLoop call and
            // sleep, so stopping can lag by up to one interval, and _debugWorker stays set until
            // RunWorkerCompleted.
            _stopDebug = true;
        }

        /// <summary>
        /// Runs on the worker thread every DebugInterval ms; editors read their values here and
        /// then call UpdateDebugState.
        /// </summary>
        protected virtual void MenageDebugLoop()
        {
        }

        /// <summary>
        /// Asks the UI thread to repaint with the values just read.
        /// </summary>
        protected virtual void UpdateDebugState()
        {
            // Copied to a local because RunWorkerCompleted on the UI thread can null the field
            // between the check and the call.
            BackgroundWorker worker = _debugWorker;
            if (worker != null)
                worker.ReportProgress(0);
        }

        /// <summary>
        /// True when some row of the network lies inside the client area.
        /// </summary>
        protected virtual bool IsNetworkVisible(ValmeTixNetwork net)
        {
            // Converts the network's first row to a client Y. Example: start row 3, 16 px cells
            // and 20 px scrolled give top 28. A 2-row network then has bottom 60 and is visible.
            // Scrolled by 100 instead, top is -52 and bottom is -20, both above the view, so the
            // result is false.
            int top = GetStartRowNetwork(net) * GridCellSize.Height - VerticalScrollPosition;
            int bottom = top + net.GetHeight() * GridCellSize.Height;
            return bottom > 0 && top < this.Height;
        }

        private void DebugWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The interval is read once per start, so a changed setting applies from the next
            // debug session.
            int delay = ValmeTixEditorSettings.Instance.IECSettings.General.DebugInterval;
            // The flag is checked once per pass, before each MenageDebugLoop call. When it is set,
            // the method returns and the worker completes.
            while (!_stopDebug)
            {
                MenageDebugLoop();
                System.Threading.Thread.Sleep(delay);
            }
        }

        private void DebugWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised on the UI thread by UpdateDebugState's ReportProgress; the percentage is
            // ignored and the whole control is repainted.
            this.Invalidate();
        }

        private void DebugWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Invalidate();
            // Clearing the worker lets the next StartDebugMode create a fresh one, and resetting
            // the flag keeps that new loop from stopping at once.
            _debugWorker = null;
            _stopDebug = false;
        }

        //=============  Gestione grafica ======================
        protected ValmeTixGraphicUndoRedo _undoredoManager;
        public ValmeTixGraphicUndoRedo UndoRedoManager
        {
            get
            {
                return _undoredoManager;
            }
            set
            {
                _undoredoManager = value;
            }
        }

        /// <summary>
        /// Defaults to Both. The setter only enables or disables the bars; ShowScrollBar and
        /// AutoScrollMinSize handle their visibility.
        /// </summary>
        protected ScrollBars _scrollBars = ScrollBars.Both;
        public ScrollBars ScrollBars
        {
            get
            {
                return _scrollBars;
            }
            set
            {
                if (value != _scrollBars)
                {
                    _scrollBars = value;
                    switch (_scrollBars)
                    {
                        case ScrollBars.None:
                            HorizontalScroll.Enabled = false;
                            VerticalScroll.Enabled = false;
                            break;
                        case ScrollBars.Both:
                            HorizontalScroll.Enabled = true;
                            VerticalScroll.Enabled = true;
                            break;
                        case ScrollBars.Horizontal:
                            HorizontalScroll.Enabled = true;
                            VerticalScroll.Enabled = false;
                            break;
                        case ScrollBars.Vertical:
                            HorizontalScroll.Enabled = false;
                            VerticalScroll.Enabled = true;
                            break;
                    }
                }
            }
        }

        [Browsable(false)]
        public int FirstVisibleRow
        {
            get
            {
                // Maps the top-left pixel just right of the header to a cell. With 40 px scrolled
                // and 16 px rows, the row is 40/16 = 2.
                return GetCellCoordFromPoint(new Point(NetworkHeaderSize, 0)).Row;
            }
        }

        [Browsable(false)]
        public int FirstVisibleColumn
        {
            get
            {
                // The X equals NetworkHeaderSize, so the column is not forced to -1. It is the
                // horizontal scroll divided by the cell width, for example 50/16 = 3.
                return GetCellCoordFromPoint(new Point(NetworkHeaderSize, 0)).Column;
            }
        }
        /// <summary>
        /// Starts as the single cell at row 0, column 0 of network 0. OnMouseDown replaces the
        /// object rather than editing it.
        /// </summary>
        protected ValmeTixCellRange _selectedRange = new ValmeTixCellRange(0, 0, 0, 0, 0);
        [Browsable(false)]
        public ValmeTixCellRange SelectedRange
        {
            get
            {
                return _selectedRange;
            }
        }
        /// <summary>
        /// Zero until CalculateGridCellSize fills it. Coordinate conversion divides by it and the
        /// paint loops step by it, so it must be set before painting.
        /// </summary>
        protected Size _gridCellSize;

        public virtual Pen GridPen
        {
            get
            {
                // A shared stock pen; DrawGrid only reads its Color and builds its own dotted pen.
                return Pens.LightGray;
            }
        }
        /// <summary>
        /// These three fields are only disposed in Dispose. Drawing uses the virtual properties.
        /// </summary>
        private Pen _gridPen;

        public virtual Brush NetworkHeaderBrush
        {
            get
            {
                return Brushes.LightGray;
            }
        }
        private Brush _networkHeaderBrush;

        public virtual Brush NetworkSelectedBrush
        {
            get
            {
                return Brushes.Red;
            }
        }
        private Brush _selectionBrush;

        public virtual Pen ObjectPen
        {
            get
            {
                return Pens.Black;
            }
        }


        public virtual Brush ObjectBrush
        {
            get
            {
                return Brushes.Black;
            }
        }

        /// <summary>
        /// Tested as bit flags in DrawGrid: the Horizontal bit draws row lines and the Vertical bit
        /// draws column lines.
        /// </summary>
        protected ValmeTixShowGridLine _gridLines = ValmeTixShowGridLine.Both;
        public ValmeTixShowGridLine GridLines
        {
            get { return _gridLines; }
            set { _gridLines = value; Invalidate(); }
        }
        [Browsable(false)]
        public Size GridCellSize
        {
            get
            {
                return _gridCellSize;
            }
        }

        /// <summary>
        /// Width in pixels of the left header strip. Every cell X position and the header fill are
        /// offset by it, and it does not scroll.
        /// </summary>
        protected int _networkHeaderSize = 100;
        public int NetworkHeaderSize
        {
            get
            {
                return _networkHeaderSize;
            }
            set
            {
                _networkHeaderSize = value;
                Invalidate();
            }
        }


        public virtual void ZoomIn()
        {
        }

        public virtual void ZoomOut()
        {
        }

        public virtual void ZoomAll()
        {
        }

        /// <summary>
        /// Integer division truncates toward zero. With a 100 px header and 16 px cells, X = 140
        /// gives column (140-100)/16 = 2. Any X below the header is forced to column -1 because
        /// truncation would otherwise report column 0. The row adds the vertical scroll and the
        /// column adds the horizontal scroll. GridCellSize must be non-zero before this is called,
        /// or it throws DivideByZeroException.
        /// </summary>
        public virtual ValmeTixPoint GetCellCoordFromPoint(Point pt)
        {
            ValmeTixPoint p = new ValmeTixPoint();
            p.Column = (pt.X - NetworkHeaderSize + HorizontalScrollPosition) / GridCellSize.Width;
            p.Row = (pt.Y + VerticalScrollPosition) / GridCellSize.Height;
            if (pt.X < NetworkHeaderSize)
                p.Column = -1;
            return p;
        }

        protected virtual void CalculateGridCellSize()
        {
            Graphics g = Graphics.FromHwnd(this.Handle);
            // Measuring text that has a tall letter and a descender gives the full line height of
            // this control's font.
            SizeF cellSize = g.MeasureString("Aq", Font);
            g.Dispose();
            // Both sides take the measured height, so cells are square, and the cast truncates: a
            // height of 15.6 gives 15 by 15 cells.
            _gridCellSize.Width = (int)cellSize.Height;
            _gridCellSize.Height = (int)cellSize.Height;
        }



        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            Point pt = Cursor.Position;
            // WinForms raises MouseDown before DoubleClick, so SelectedRange already holds the
            // clicked cell here.
            ShowProperties(SelectedRange);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ValmeTixPoint pt = GetCellCoordFromPoint(e.Location);
            // Every click replaces the selection with one cell in network 0; clicking the header
            // strip gives column -1.
            _selectedRange = new ValmeTixCellRange(0, pt.Row, pt.Column, pt.Row, pt.Column);
            OnSelectionChanged(_selectedRange);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // A negative Delta (wheel toward the user) calls ZoomIn, and a positive one calls
            // ZoomOut; zero does nothing.
            if (e.Delta < 0)
            {
                ZoomIn();
            }
            else if (e.Delta > 0)
            {
                ZoomOut();
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // KeyEventArgs splits keyData into modifier flags and a KeyCode for CheckKey.
            KeyEventArgs a = new KeyEventArgs(keyData);
            // Only a true result consumes the key; otherwise base handling such as focus movement
            // still runs.
            if (CheckKey(keyData, a))
            {
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The previous mode is restored at the end, so later drawing on the same Graphics is
            // unaffected.
            SmoothingMode oldSmooting = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The call order sets the layering, with the selection outline drawn last so it lies
            // on top.
            DrawBackground(e);
            DrawNetworkHeader(e);
            DrawGrid(e);
            DrawIECObjects(e);
            DrawSelection(e);
            e.Graphics.SmoothingMode = oldSmooting;
        }

        protected virtual void ShowProperties(ValmeTixCellRange range)
        {
        }

        protected virtual void OnSelectionChanged(ValmeTixCellRange range)
        {
        }

        protected virtual void InitializeSettings()
        {
        }

        protected virtual void UpdateSettings()
        {
        }

        protected virtual bool CheckKey(Keys KeyData, KeyEventArgs a)
        {
            // With Ctrl held, C, V, X, A, Z and Y map to the clipboard, select-all and undo hooks;
            // Ctrl+W matches but does nothing.
            if (a.Control == true)
            {
                switch (a.KeyCode)
                {
                    case Keys.C:
                        Copy();
                        break;
                    case Keys.W:
                        break;
                    case Keys.V:
                        Paste();
                        break;
                    case Keys.X:
                        Cut();
                        break;
                    case Keys.A:
                        SelectAll();
                        break;
                    case Keys.Z:
                        Undo();
                        break;

                    case Keys.Y:
                        Redo();
                        break;
                }
            }
            else
            {
                // Without Ctrl, Delete is treated as Cut.
                switch (a.KeyCode)
                {
                    case Keys.Delete:
                        Cut();
                        break;
                }
            }
            // Returns false even after a shortcut ran, so ProcessDialogKey still passes the key to
            // base handling.
            return false;
        }

        protected virtual Rectangle GetCellRectangle(int r, int c)
        {
            int cellHeight = this.GridCellSize.Height;
            int cellWidth = this.GridCellSize.Width;
            // X holds the top edge and Y the left edge. Example: row 2, column 3, 16 px cells, a
            // 100 px header and no scroll give a 16 by 16 rectangle at left 148, top 32.
            int X = r * cellHeight - this.VerticalScrollPosition;
            int Y = NetworkHeaderSize + c * cellWidth - this.HorizontalScrollPosition;
            return new Rectangle(Y, X, cellWidth, cellHeight);
        }

        protected virtual int GetStartRowNetwork(ValmeTixNetwork net)
        {
            // Every network starts at row 0 here, which IsNetworkVisible uses unless a derived
            // class overrides this.
            return 0;
        }

        public virtual void SelectObject(int netId, int row, int col)
        {

        }

        public virtual void EnsureNetworkVisible(int netId)
        {
        }

        protected virtual void DrawBackground(PaintEventArgs e)
        {
            // base.OnPaint raises the Paint event, so handlers attached to it draw beneath the
            // header, grid and selection.
            base.OnPaint(e);
        }

        protected virtual void DrawNetworkHeader(PaintEventArgs e)
        {
            // Spans the full control height at X 0 and ignores both scroll positions, so the
            // header stays fixed while the grid moves.
            Rectangle rectHeader = new Rectangle(0, 0, NetworkHeaderSize, this.Height);
            e.Graphics.FillRectangle(NetworkHeaderBrush, rectHeader);
        }

        protected virtual void DrawGrid(PaintEventArgs e)
        {
            int X1 = 0;
            int Y1 = 0;
            int X2 = 0;
            int Y2 = 0;
            // Stock pens cannot be modified, so a new pen in the grid colour takes the dotted
            // style and is disposed below.
            Pen dashGridPen = new Pen(this.GridPen.Color);
            dashGridPen.DashStyle = DashStyle.Dot;
            try
            {
                if ((GridLines & ValmeTixShowGridLine.Horizontal) != 0)
                {
                    int cellHeight = this.GridCellSize.Height;
                    // The first line is one row below the top of the content, shifted by the
                    // scroll. Example: 16 px rows and 40 px scrolled give -24, so lines fall at
                    // -24, -8, 8, 24 and so on; the negative ones are off-screen.
                    int startpos = cellHeight - (this.VerticalScrollPosition);
                    for (X1 = startpos; X1 < this.Height; X1 += cellHeight)
                    {
                        Y1 = NetworkHeaderSize;
                        X2 = X1;
                        Y2 = this.Width;
                        e.Graphics.DrawLine(dashGridPen, Y1, X1, Y2, X2);
                    }
                }
                if ((GridLines & ValmeTixShowGridLine.Vertical) != 0)
                {
                    int cellWidth = this.GridCellSize.Width;
                    int startpos = cellWidth + this.NetworkHeaderSize;
                    // Loops over unscrolled positions starting one cell right of the header (116,
                    // 132, ... for a 100 px header and 16 px cells). Each line is then shifted
                    // left by the horizontal scroll.
                    for (Y1 = startpos; Y1 < this.Width; Y1 += cellWidth)
                    {
                        X1 = 0;
                        int rX1 = Y1 - this.HorizontalScrollPosition;
                        X2 = this.Height;
                        int rY2 = Y1 - this.HorizontalScrollPosition;
                        e.Graphics.DrawLine(dashGridPen, rX1, X1, rY2, X2);
                    }
                }
            }
            catch (Exception)
            {

            }
            // Also reached after the catch, so the pen is released even when a DrawLine call
            // throws.
            dashGridPen.Dispose();
        }

        protected virtual void DrawIECObjects(PaintEventArgs e)
        {
            int cellHeight = this.GridCellSize.Height;
            int cellWidth = this.GridCellSize.Width;
            int r = 0;
            int c = 0;
            Rectangle dimensions = default(Rectangle);
            // Walks rows from 0 and, within each row, columns from 0 until a cell's edge passes
            // the control's bounds. Both loops advance only by the cell size, so they need a
            // non-zero GridCellSize. Rows scrolled above the view are still visited but drawn
            // off-screen.
            while (true)
            {
                c = 0;
                dimensions = GetCellRectangle(r, c);
                //Verifica se la parte iniziale del rettangolo esce dalla visible region
                if (dimensions.Top > this.Height) break;
                while (true)
                {
                    dimensions = GetCellRectangle(r, c);
                    if (dimensions.Left > this.Right) break;
                    if (SelectedRange.InRange(r, c))
                        e.Graphics.FillRectangle(NetworkSelectedBrush, dimensions);
                    c++;
                }
                r++;
            }
        }

        protected virtual void DrawSelection(PaintEventArgs e)
        {
            Pen selectionPen = new Pen(System.Drawing.Color.Red);
            // Only the start cell is outlined, however large the range; the pen is created and
            // disposed on each paint.
            Rectangle r = GetCellRectangle(this.SelectedRange.Start.Row, this.SelectedRange.Start.Column);
            e.Graphics.DrawRectangle(selectionPen, r);
            selectionPen.Dispose();
        }


        /// <summary>
        /// Update the minimum AutoScroll size
        /// </summary>
        protected virtual void UpdateScrollMinSize()
        {
            // A fixed content size of 700 by 800 px plus the bottom padding and 2 px. It goes
            // through this class's AutoScrollMinSize, so ShowScrollBar decides which branch
            // applies it.
            int min = 700;
            int h = 800;
            AutoScrollMinSize = new Size(min, h + this.Padding.Bottom + 2);
        }
        //================== ScrollBars ===================
        [Browsable(false)]
        public override bool AutoScroll
        {
            // Always reports true to callers. The code reads and changes the real state through
            // base.AutoScroll instead.
            get { return true; }
        }

        const int WM_HSCROLL = 0x114;
        const int WM_VSCROLL = 0x115;
        const int SB_ENDSCROLL = 8;

        /// <summary>
        /// Starts false, so until ShowScrollBar is set to true, AutoScrollMinSize takes the branch
        /// that hides the bars and sizes them by hand.
        /// </summary>
        bool showScrollBar;

        /// <summary>
        /// Scollbar visibility.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true), Description("Scollbar visibility.")]
        public bool ShowScrollBar
        {
            get
            {
                return showScrollBar;
            }
            set
            {
                // An unchanged value returns early, so the bars and the repaint are touched only
                // on a real change.
                if (value == showScrollBar) return;
                showScrollBar = value;
                VerticalScroll.Enabled = value;
                VerticalScroll.Visible = value;
                HorizontalScroll.Enabled = value;
                HorizontalScroll.Visible = value;
                Invalidate();
            }
        }

        Size _localAutoScrollMinSize;


        /// <summary>
        /// Hides the base property, so assignments made through this class, such as in
        /// UpdateScrollMinSize, come here, while base.AutoScrollMinSize reaches the
        /// ScrollableControl value.
        /// </summary>
        public Size AutoScrollMinSize
        {
            get
            {
                if (showScrollBar)
                    return base.AutoScrollMinSize;
                else
                    return _localAutoScrollMinSize;
            }
            set
            {
                if (showScrollBar)
                {
                    // The base scrolling logic only acts on the minimum size while its AutoScroll
                    // is on, so AutoScroll is switched on first.
                    if (!base.AutoScroll)
                    {
                        base.AutoScroll = true;
                    }
                    Size adjustSize = value;
                    VerticalScroll.Visible = true;
                    HorizontalScroll.Visible = true;
                    base.AutoScrollMinSize = adjustSize;
                }
                else
                {
                    // Without bars, the base is switched off and its minimum cleared. The scroll
                    // ranges are then set by hand, so the scroll Values still carry an offset for
                    // the coordinate math.
                    if (base.AutoScroll)
                    {
                        base.AutoScroll = false;
                    }
                    base.AutoScrollMinSize = new Size(0, 0);
                    VerticalScroll.Visible = false;
                    HorizontalScroll.Visible = false;

                    // Each range is the content size minus the visible size, floored at 0.
                    // Example: content 700 by 802 in a 574 by 386 client gives a vertical range of
                    // 416 and a horizontal range of 126; content smaller than the client gives 0.
                    VerticalScroll.Maximum = Math.Max(0, value.Height - ClientSize.Height);
                    HorizontalScroll.Maximum = Math.Max(0, value.Width - ClientSize.Width);

                    _localAutoScrollMinSize = value;
                    // One small step scrolls one row. SmallChange rejects negative values, hence
                    // the check; a zero height passes it.
                    if (GridCellSize.Height >= 0)
                        this.VerticalScroll.SmallChange = GridCellSize.Height;
                }
            }
        }

        public int VerticalScrollPosition
        {
            get
            {
                return (VerticalScroll.Value);
            }
        }

        public int HorizontalScrollPosition
        {
            get
            {
                return (HorizontalScroll.Value);
            }
        }

        public void UpdateScrollbars()
        {
            // With bars shown, the base minimum is shrunk and restored by one pixel (700 to 699
            // and back), so each assignment is a real change and the base recomputes the bars.
            // Without bars, assigning the property to itself reruns the manual branch against the
            // current client size.
            if (ShowScrollBar)
            {
                base.AutoScrollMinSize -= new Size(1, 0);
                base.AutoScrollMinSize += new Size(1, 0);
            }
            else
                AutoScrollMinSize = AutoScrollMinSize;

            //Send this task to the end of the message queue
            if (IsHandleCreated)
                this.BeginInvoke(new MethodInvoker(OnScrollbarsUpdated));
        }

        protected virtual void OnScrollbarsUpdated()
        {
        }


        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL)
            {
                // Every scroll notification except the end-of-scroll one triggers a repaint, so
                // the grid follows the thumb while it is dragged.
                if (m.WParam.ToInt32() != SB_ENDSCROLL)
                    this.Invalidate();
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (_gridPen != null) _gridPen.Dispose();
            if (_selectionBrush != null) _selectionBrush.Dispose();
            if (_networkHeaderBrush != null) _networkHeaderBrush.Dispose();
            // The container is disposed only when disposing is true, not on finalizer-driven
            // calls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ValmeTixBaseGraphEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "ValmeTixBaseGraphEditor";
            this.Size = new System.Drawing.Size(576, 388);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
