/*
 * Presents a ladder-diagram program as a scrolling grid of networks and turns grid clicks into a
 * selected network and object. Painting walks the network list from top to bottom: it draws the
 * header strip with labels and separators, then each network's comment, contacts, function blocks,
 * OR-branch lines and output column. Edit commands come in through MenageCommand as integer codes.
 * The structural edits store a snapshot of the network list in the undo manager, change the list,
 * then refresh the scroll extent and repaint. Any change raised by a subscribed network, or
 * triggered here directly, goes through Network_NetworkModified, which marks the POU modified. The
 * shared settings singleton supplies the pens, brushes, font and cell size, and is read again
 * whenever it reports a change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValmeTix.Forms.Editors;
using ValmeTix.Data;
using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;
using System.Diagnostics;
using VTB2.Debugger;

namespace ValmeTix.Forms.Editors.Graphic.LD
{	
    /// <summary>
    /// Ladder-diagram editor. Every operation requires Pou to be a ValmeTixLDPOU and throws
    /// ValmeTixException otherwise. Networks are stacked vertically in grid rows, so a network's
    /// first row is the sum of the Heights of the networks above it.
    /// </summary>
    public class ValmeTixLDEditor : ValmeTixBaseGraphEditor
    {
        /// <summary>
        /// Ladder section of the shared settings. The pen and brush overrides, the header font and
        /// EnsureNetworkVisible read it. InitializeSettings and UpdateSettings fetch it again, so
        /// it always reflects the singleton's current ladder settings.
        /// </summary>
        private ValmeTixLDSettings _ldSettings;
        /// <summary>
        /// Backing field for SelectedNetwork. Assign through the property so the old network's
        /// Selected flag is cleared and the new one's is set, because header painting picks the
        /// label brush from that flag.
        /// </summary>
        protected ValmeTixLDNetwork _selectedNetwork;
        /// <summary>
        /// Does the drawing of objects, comments and connection lines. It starts as a base
        /// renderer, and the Renderer setter replaces null with a new one, so drawing code never
        /// checks it for null.
        /// </summary>
        protected ValmeTixLDBaseRenderer _renderer = new ValmeTixLDBaseRenderer();

        public ValmeTixLDEditor()
        {
            // Runs before the settings hookup, so the components container exists when the editor
            // is first configured.
            InitializeComponent();
            this.ShowScrollBar = true;
            // An LD-specific undo manager. Every Store/Undo/Redo call below goes through it with
            // the POU's network collection.
            this.UndoRedoManager = new ValmeTixLDUndoRedo();
            // The subscription ties this editor to the settings singleton's event. Dispose removes
            // it, so a disposed editor is no longer held or repainted by settings changes.
            ValmeTixEditorSettings.Instance.SettingsModified += new SettingsModified(EditorSettings_SettingsModified);
            UpdateSettings();
        }

        /// <summary>
        /// Any settings change reloads the ladder settings and repaints. The arguments are not
        /// inspected.
        /// </summary>
        private void EditorSettings_SettingsModified(object sender, ValmeTixDataEventArgs e)
        {
            UpdateSettings();
        }

        public ValmeTixLDBaseRenderer Renderer
        {
            get { return _renderer; }
            // A null assignment falls back to a new base renderer. Any assignment repaints
            // immediately so the new renderer takes effect on screen.
            set
            {
                _renderer = value;
                if (_renderer == null)
                {
                    _renderer = new ValmeTixLDBaseRenderer();
                }
                this.Invalidate();
            }
        }

        /// <summary>
        /// These overrides read live from the ladder settings instead of caching, so after
        /// UpdateSettings swaps _ldSettings the next paint uses the new pens and brushes.
        /// </summary>
        public override Pen GridPen { get { return _ldSettings.GridPen; } }
        public override Brush NetworkHeaderBrush { get { return _ldSettings.NetworkHeaderBrush; } }
        public override Brush NetworkSelectedBrush { get { return _ldSettings.NetworkSelectedBrush; } }
        public override Pen ObjectPen { get { return _ldSettings.ObjectPen; } }
        public override Brush ObjectBrush { get { return _ldSettings.ObjectBrush; } }
        

        /// <summary>
        /// Setting null clears the Selected flag of the previous network and leaves no network
        /// selected. Objects selected inside the old network keep their selection, because this
        /// setter does not touch SelectedObjects.
        /// </summary>
        public ValmeTixLDNetwork SelectedNetwork
        {
            get { return _selectedNetwork; }
            set
            {
                if (_selectedNetwork != null)
                {
                    _selectedNetwork.Selected = false;
                }
                _selectedNetwork = value;
                if (_selectedNetwork != null)
                {
                    _selectedNetwork.Selected = true;
                }
            }
        }

        /// <summary>
        /// Base setup runs first. The cell size is then overwritten with the ladder value, so
        /// whatever the base computed for _gridCellSize does not survive.
        /// </summary>
        protected override void InitializeSettings()
        {
            base.InitializeSettings();

            _ldSettings = ValmeTixEditorSettings.Instance.IECSettings.Ladder;
            _gridCellSize = _ldSettings.GridCellSize;
        }

        /// <summary>
        /// A negative start column is treated as a selection of the whole network and opens the
        /// network dialog. Any cell column opens the dialog for the single selected block.
        /// </summary>
        protected override void ShowProperties(ValmeTixCellRange range)
        {
            if (range.Start.Column < 0)
            {
                MenageNetworkProperies();
                return;
            }

            MenageBlockProperies();
        }

        /// <summary>
        /// Removes the modification handlers from the outgoing program's networks before the base
        /// switches POUs, so later edits to that program no longer mark it modified or repaint this
        /// editor. Removing with a fresh delegate works because delegates compare equal by target
        /// and method. Any exception during this cleanup is swallowed.
        /// </summary>
        public override bool SetPOU(ValmeTixPOU p)
        {
            ValmeTixLDProgram prog = null;
            bool ret;

            if (Pou != null)
            {
                try
                {
                    prog = Pou as ValmeTixLDProgram;
                    if (prog != null)
                    {
                        foreach (ValmeTixLDNetwork net in prog.Networks)
                        {
                            net.NetworkModified -= new NetworkModified(Network_NetworkModified);
                        }
                    }
                }
                catch
                {
                }
            }

            // The selection is reset after the base call, so the previous program's selected
            // network loses its Selected flag.
            ret = base.SetPOU(p);
            SelectedNetwork = null;
            
            // For an LD program, the first network and its first object become the selection.
            // Every network is then subscribed for modification events, and the undo manager is
            // initialized for the new program. An empty program ends with no selection.
            prog = p as ValmeTixLDProgram;
            if (prog != null)
            {
                if (prog.Networks.Count > 0)
                {
                    SelectedNetwork = prog.Networks[0] as ValmeTixLDNetwork;
                    if (SelectedNetwork.Objects.Count > 0)
                    {
                        SelectedNetwork.SelectedObjects.Add(SelectedNetwork.Objects[0], true);
                    }
                }

                foreach (ValmeTixLDNetwork net in prog.Networks)
                {
                    net.NetworkModified += new NetworkModified(Network_NetworkModified);
                }

                if (this.UndoRedoManager != null)
                {
                    this.UndoRedoManager.Initialize();
                }
            }

            // The virtual height follows the new program's total network height, so the scrollbar
            // matches it before the first paint.
            UpdateScrollMinSize();
            return ret;
        }

        /// <summary>
        /// Maps an editor-wide grid row back to a network and a row inside it. Example: with
        /// networks of Height 3 and 4, a click on row 5 fails the first network (last row 2).
        /// startRow becomes 3, and the second network (last row 6) matches, so FindObjectAtPosition
        /// receives row 5 - 3 = 2. If no network contains the row, the previous selection stays and
        /// no repaint is requested.
        /// </summary>
        protected override void OnSelectionChanged(ValmeTixCellRange range)
        {
            base.OnSelectionChanged(range);

            ValmeTixLDPOU D = Pou as ValmeTixLDPOU;
            if (D == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            int startRow = 0;
            foreach (ValmeTixLDNetwork net in D.Networks)
            {
                // Only the network's last row is compared. Because networks are visited top to
                // bottom, the first network whose last row reaches the selection is the one that
                // contains it.
                if (((startRow + net.Height - 1) >= range.Start.Row) && (range.End.Row <= (startRow + net.Height - 1)))
                {
                    SelectedNetwork = net;
                    ValmeTixLDObject obj = net.FindObjectAtPosition(range.Start.Row - startRow, range.Start.Column);
                    if (obj != null)
                    {
                        net.SelectedObjects.Add(obj, true);
                        this.Invalidate();
                        return;
                    }
                    // A click that hits no object still selects the network and only repaints.
                    this.Invalidate();
                    return;
                }
                startRow += net.Height;
            }
        }

        protected override void CalculateGridCellSize()
        {
            base.CalculateGridCellSize();

            _gridCellSize.Width *= 4;
            _gridCellSize.Height *= 2;
            _gridCellSize = _ldSettings.GridCellSize;
        }

        /// <summary>
        /// Sums the Heights of the networks that come before net. Example: Heights 2, 3 and 4 give
        /// start rows 0, 2 and 5. If net is not found, the result is the total of all Heights,
        /// which is the row just below the last network.
        /// </summary>
        protected override int GetStartRowNetwork(ValmeTixNetwork net)
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            int startRow = 0;
            foreach (ValmeTixLDNetwork n in S.Networks)
            {
                if (n == net)
                {
                    return startRow;
                }
                startRow += n.Height;
            }
            return startRow;            
        }

        /// <summary>
        /// Draws a 3-pixel black separator at the right edge of the header strip. Then, for each
        /// network, it draws "Label(Id)" five pixels below its first row and a horizontal rule
        /// under its last row. Every y value subtracts VerticalScrollPosition so the header scrolls
        /// with the grid.
        /// </summary>
        protected override void DrawNetworkHeader(PaintEventArgs e)
        {
            base.DrawNetworkHeader(e);

            // This pen is created here and disposed right after use. The ObjectPen used below
            // comes from the settings and is left undisposed.
            Pen p = new Pen(Color.Black, 3.0f);
            e.Graphics.DrawLine(p, NetworkHeaderSize-2, 0, NetworkHeaderSize-2, this.Height);
            p.Dispose();

            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            int startRow = 0;
            Brush b = ObjectBrush;
            p = ObjectPen;
            foreach (ValmeTixLDNetwork net in S.Networks)
            {
                string str = net.Label + "(" + net.Id + ")";
                // Example: cell height 20 and scroll position 30. A network starting at row 4 gets
                // its label at y = 4*20 - 30 + 5 = 55.
                float startY = startRow * GridCellSize.Height - VerticalScrollPosition + 5;
                // The selected network's label uses NetworkSelectedBrush. All others use
                // ObjectBrush.
                if (!net.Selected)
                {
                    e.Graphics.DrawString(str, _ldSettings.Font, b, 5, startY);
                }
                else
                {
                    e.Graphics.DrawString(str, _ldSettings.Font, NetworkSelectedBrush, 5, startY);
                }
                startRow += net.Height;
                // startRow already points past this network, so the rule lands on the boundary
                // with the next network.
                int rowY = startRow * GridCellSize.Height - VerticalScrollPosition;
                e.Graphics.DrawLine(p, 0, rowY, this.Width, rowY);
            }
        }

        /// <summary>
        /// Nothing is painted in the designer. Each network draws in its own rows, offset by the
        /// accumulated startRow. Its comment is drawn whenever it has text, but its objects are
        /// drawn only when it has a Root.
        /// </summary>
        protected override void DrawIECObjects(PaintEventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            
            ValmeTixLDPOU P = Pou as ValmeTixLDPOU;
            if (P == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            int startRow = 0;
            foreach (ValmeTixLDNetwork net in P.Networks)
            {
                if (!string.IsNullOrEmpty(net.Comment))
                {
                    // GetStartRowNetwork yields the same value as this loop's startRow. The
                    // comment occupies column 0 of the network's first row.
                    int r = GetStartRowNetwork(net);
                    Rectangle rect = GetCellRectangle(r, 0);
                    Renderer.DrawComment(e.Graphics, net.Comment, rect);
                }

                if (net.Root != null)
                {
                    int startCol = 0;
                    foreach (ValmeTixLDObject obj in net.Objects)
                    {
                        int nRow = obj.Location.Row;
                        // From Objects, only contacts and function blocks are drawn by this loop.
                        // Any other type in that list is skipped here.
                        if (obj is ValmeTixLDContact)
                        {
                            DrawObjectAtLocation(e.Graphics, obj, nRow + startRow, obj.Location.Column, false);
                        }
                        else if (obj is ValmeTixLDFbBlock)
                        {
                            DrawObjectAtLocation(e.Graphics, obj, nRow + startRow, obj.Location.Column, false);
                        }
                    }

                    // OR branches are kept in LogicalObjects and drawn as connection lines, not as
                    // cells.
                    foreach (ValmeTixLDObject obj in net.LogicalObjects)
                    {
                        DrawLogicalObject(e.Graphics, obj, startRow);
                    }

                    bool first = true;
                    // Outputs sit in the column after the network's width. Example: Width 3 puts
                    // every output in column 4. Only the first output is drawn with first set to
                    // true.
                    startCol = net.Width + 1;
                    foreach (ValmeTixLDObject obj in net.OutputsObjects)
                    {
                        int nRow = obj.Location.Row;
                        DrawObjectAtLocation(e.Graphics, obj, nRow + startRow, startCol, first);
                        first = false;
                    }
                    
                }
                startRow += net.Height;
            }
        }

        /// <summary>
        /// Converts a grid position to a pixel rectangle and calls the renderer only when that
        /// rectangle intersects the client area, so off-screen cells cost no drawing. A null object
        /// draws nothing.
        /// </summary>
        protected void DrawObjectAtLocation(Graphics gr, ValmeTixLDObject obj, int nRow, int nCol, bool first)
        {
            if (obj == null)
            {
                return;
            }

            Rectangle rect = GetCellRectangle(nRow, nCol);

            if (this.ClientRectangle.IntersectsWith(rect))
            {
                Renderer.DrawObject(gr, obj, rect, first);
            }
        }

        /// <summary>
        /// Only ValmeTixLDOrBlock objects produce lines; other types are ignored. Each child gets a
        /// link, with the flag false, from its last column to the column just right of the OR
        /// block. Two more links, with the flag true, then join the OR's own row to the last
        /// child's row at its left and right edge columns. Example: an OR at row 1, column 2,
        /// Size.Column 3, with children on rows 1 and 2, gets rails from row 1 to row 2 at columns
        /// 2 and 5.
        /// </summary>
        protected void DrawLogicalObject(Graphics gr, ValmeTixLDObject obj, int startRow)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is ValmeTixLDOrBlock)
            {
                Rectangle p1 = Rectangle.Empty, p2 = Rectangle.Empty;
                int pos = obj.Location.Row;
                foreach (ValmeTixLDObject child in obj.Childs)
                {
                    p1 = GetCellRectangle(child.Location.Row + startRow, child.Location.Column + child.Size.Column - 1);
                    p2 = GetCellRectangle(child.Location.Row + startRow, obj.Location.Column + obj.Size.Column);
                    _renderer.DrawLogicalConnection(gr, p1, p2, false);
                    // pos ends as the row of the last child visited. With no children the rails
                    // start and end on the OR's own row.
                    pos = child.Location.Row;
                }

                p1 = GetCellRectangle(obj.Location.Row + startRow, obj.Location.Column);
                p2 = GetCellRectangle(pos + startRow, obj.Location.Column);
                _renderer.DrawLogicalConnection(gr, p1, p2, true);

                p1 = GetCellRectangle(obj.Location.Row + startRow, obj.Location.Column + obj.Size.Column);
                p2 = GetCellRectangle(pos + startRow, obj.Location.Column + obj.Size.Column);
                _renderer.DrawLogicalConnection(gr, p1, p2, true);
            }
        }

        /// <summary>
        /// Returns true for the codes that end in return true, and false for unknown codes. Codes
        /// 9, 10 and 12 are acted on but still return false, because they break out to the final
        /// return. Arguments are unboxed with (int) casts, so those codes need pars to hold enough
        /// boxed ints.
        /// </summary>
        public override bool MenageCommand(int cmd, object[] pars)
        {
            switch (cmd)
            {
                case 6:
                    Undo();
                    return true;
                case 7:
                    Redo();
                    return true;
                case 2:
                    Cut();
                    return true;
                case 3:
                    Copy();
                    return true;
                case 4:
                    Paste();
                    return true;
                case 8:
                    SelectAll();
                    return true;
                case 9:
                    GotoLine((int)pars[0]);
                    break;
                case 10:
                    ReadOnly = (int)pars[0] != 0;
                    break;
                case 12:
                    // pars[1] nonzero turns debugging on with pars[0] as the debugger. An object
                    // that is not an IVTBDebugger becomes null through the as cast, and
                    // MenageDebugLoop then does nothing. The renderer's DebugMode is kept equal to
                    // the editor's.
                    if ((int)pars[1] != 0)
                    {
                        Debugger = pars[0] as IVTBDebugger;
                        DebugMode = true;
                    }
                    else
                    {
                        Debugger = null;
                        DebugMode = false;
                    }
                    if (_renderer != null)
                    {
                        _renderer.DebugMode = DebugMode;
                    }
                    break;
                case 51:
                    MenageNetworkProperies();
                    return true;
                case 53:
                    MenageBlockProperies();
                    return true;
                case 52:
                    AddNewFunctionBlock();
                    return true;                    
                case 56:
                    AddNewGotoLabel();
                    return true;                    
                case 57:
                    AddNewReturn();
                    return true;                    
                case 50:
                    AddNewNetwork();
                    return true;                    
                case 59:
                    RemoveCurrentNetwork();
                    return true;                    
                case 60:
                    MoveCurrentNetworkUp();
                    return true;                    
                case 61:
                    MoveCurrentNetworkDown();
                    return true;                    
                case 62:
                    MoveCurrentNetworkToTop();
                    return true;                    
                case 63:
                    MoveCurrentNetworkToBottom();
                    return true;                    
                case 101:
                    AddNewContactBefore();
                    return true;                    
                case 102:
                    AddNewContactAfter();
                    return true;                    
                case 103:
                    AddNewContactParallelBefore();
                    return true;                    
                case 104:
                    AddNewContactParallelAfter();
                    return true;                    
                case 105:
                    AddNewCoil();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Outlines only the start cell of the selected range in red, whatever the range's size. A
        /// range with a negative start column draws nothing.
        /// </summary>
        protected override void DrawSelection(PaintEventArgs e)
        {
            if (SelectedRange.Start.Column < 0)
            {
                return;
            }
            Pen p = new Pen(Color.Red);
            Rectangle r = GetCellRectangle(SelectedRange.Start.Row, SelectedRange.Start.Column);
            e.Graphics.DrawRectangle(p, r);
            p.Dispose();
        }

        /// <summary>
        /// The virtual height is the total network rows times the cell height, plus the bottom
        /// padding and 2 pixels. Example: Heights 2 and 3, cell height 20 and padding 0 give 5*20 +
        /// 2 = 102. The width is 0, so this method never asks for horizontal scrolling.
        /// </summary>
        protected override void UpdateScrollMinSize()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            int h = 0;

            foreach (ValmeTixLDNetwork net in S.Networks)
            {
                h += net.Height;
            }

            h *= GridCellSize.Height;

            AutoScrollMinSize = new Size(0, h + this.Padding.Bottom + 2);
        }

        /// <summary>
        /// Finds the network by Id, not by list position. row and col are relative to that network.
        /// The selected range is stored in editor-wide rows and tagged with the network's Id. An
        /// unknown Id changes nothing.
        /// </summary>
        public override void SelectObject(int netId, int row, int col)
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            foreach (ValmeTixLDNetwork net in S.Networks)
            {
                if (net.Id == netId)
                {
                    SelectedNetwork = net;
                    ValmeTixLDObject obj = net.FindObjectAtPosition(row, col);
                    net.SelectedObjects.Add(obj, true);
                    // The range holds grid rows, counted from the first network.
                    int r = GetStartRowNetwork(net) + row;
                    _selectedRange = new ValmeTixCellRange(net.Id, r, col, r, col);
                    EnsureNetworkVisible(net.Id);
                    return;
                }
            }
        }

        /// <summary>
        /// Scrolls only upward. When the network's first row lies above the current scroll value,
        /// the view moves so it starts at that row. Otherwise the value stays, for example a
        /// network below the visible area. Example: cell height 20 and 6 rows before the network
        /// give y = 120. A scroll value of 200 becomes 120, while a value of 100 is kept. An
        /// unknown Id does nothing.
        /// </summary>
        public override void EnsureNetworkVisible(int netId)
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            int nRow = 0;
            foreach (ValmeTixLDNetwork net in S.Networks)
            {
                if (net.Id != netId)
                {
                    nRow += net.Height;
                }
                else
                {
                    int y = nRow * _ldSettings.GridCellSize.Height;
                    if (y <= this.VerticalScroll.Value)
                    {
                        this.VerticalScroll.Value = y;
                    }
                    UpdateScrollbars();
                    this.Invalidate();
                    return;
                }
            }
        }

        /// <summary>
        /// Called from the constructor and on every settings change. It reloads the ladder
        /// settings, cell size and grid-line choice, then repaints.
        /// </summary>
        protected override void UpdateSettings()
        {
            _ldSettings = ValmeTixEditorSettings.Instance.IECSettings.Ladder;
            _gridCellSize = ValmeTixEditorSettings.Instance.IECSettings.Ladder.GridCellSize;
            _gridLines = ValmeTixEditorSettings.Instance.IECSettings.Ladder.GridLines;
            this.Invalidate();
        }

        /// <summary>
        /// A null result from the manager means there is nothing to undo and leaves the editor
        /// untouched. Otherwise the selection is cleared first, so no object of a replaced network
        /// stays marked. The restored networks are then put into the same collection instance the
        /// POU already holds.
        /// </summary>
        public override void Undo()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            // The current list is handed to the manager. The collection it returns is the state to
            // show.
            ValmeTixNetworksCollection c = UndoRedoManager.Undo(S.Networks);

            if (c == null)
            {
                return;
            }

            if (SelectedNetwork != null)
            {
                SelectedNetwork.SelectedObjects.Clear();
            }
            SelectedNetwork = null;

            S.Networks.Clear();

            foreach (ValmeTixNetwork net in c)
            {
                S.Networks.Add(net);
                // The restored networks mark the POU modified like the ones they replace.
                net.NetworkModified += new NetworkModified(Network_NetworkModified);
            }

            UpdateScrollMinSize();
            UpdateScrollbars();

            // Called directly with null arguments to mark the POU modified and repaint, since no
            // network raised an event for the swap.
            Network_NetworkModified(this, null);
        }

        /// <summary>
        /// Same flow as Undo. The manager returns the state to show without receiving the current
        /// list, and null means there is nothing to redo.
        /// </summary>
        public override void Redo()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixNetworksCollection c = UndoRedoManager.Redo();

            if (c == null)
            {
                return;
            }

            if (SelectedNetwork != null)
            {
                SelectedNetwork.SelectedObjects.Clear();
            }
            SelectedNetwork = null;

            S.Networks.Clear();

            foreach (ValmeTixNetwork net in c)
            {
                S.Networks.Add(net);
                // The restored networks mark the POU modified like the ones they replace.
                net.NetworkModified += new NetworkModified(Network_NetworkModified);
            }

            S.Networks.Clear();

            foreach (ValmeTixNetwork net in c)
            {
                S.Networks.Add(net);
            }

            UpdateScrollMinSize();
            UpdateScrollbars();

            Network_NetworkModified(this, null);
        }

        /// <summary>
        /// Acts only when the selected network has exactly one selected object. The snapshot is
        /// taken before removal so Undo can restore it. Contacts are removed with RemoveContact,
        /// and coils and labels with RemoveOutputObject. Any other type stays in the network, but
        /// the selection is still cleared.
        /// </summary>
        public override void Cut()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            if (SelectedNetwork == null)
            {
                return;
            }

            if(SelectedNetwork.SelectedObjects.Count!=1)
            {
                return;
            }

            UndoRedoManager.Store(S.Networks);

            foreach (ValmeTixLDObject obj in SelectedNetwork.SelectedObjects)
            {
                if (obj is ValmeTixLDContact)
                {
                    SelectedNetwork.RemoveContact(obj as ValmeTixLDContact);
                }

                if (obj is ValmeTixLDCoil)
                {
                    SelectedNetwork.RemoveOutputObject(obj);
                }

                if (obj is ValmeTixLDLabel)
                {
                    SelectedNetwork.RemoveOutputObject(obj);
                }
            }
            SelectedNetwork.SelectedObjects.Clear();
        }

        /// <summary>
        /// Opens a dialog bound directly to SelectedNetwork. Cancel returns without further action.
        /// On OK the network recomputes its object positions and raises its own modification event,
        /// which reaches Network_NetworkModified through the subscription made when the network was
        /// attached.
        /// </summary>
        protected void MenageNetworkProperies()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            if (SelectedNetwork == null)
            {
                return;
            }

            ValmeTixLDNetworkPropForm frm = new ValmeTixLDNetworkPropForm();
            frm.Network = SelectedNetwork;

            if (frm.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            SelectedNetwork.CalculateObjectsPositions();
            SelectedNetwork.RaiseNetworkModified(SelectedNetwork);

            this.Invalidate();
        }

        /// <summary>
        /// Needs exactly one selected object in the selected network, then opens the dialog for its
        /// type. Contact and coil dialogs get the Provider. The label dialog gets the whole network
        /// list. Any other object type, such as a function block, opens nothing.
        /// </summary>
        protected void MenageBlockProperies()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            if (SelectedNetwork == null)
            {
                return;
            }

            if(SelectedNetwork.SelectedObjects.Count!=1)
            {
                return;
            }

            ValmeTixLDObject obj = SelectedNetwork.SelectedObjects[0];
            if (obj is ValmeTixLDContact)
            {
                ValmeTixLDContactPropForm frm = new ValmeTixLDContactPropForm();
                frm.Provider = Provider;
                frm.Contact = obj as ValmeTixLDContact;
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
                this.Invalidate();
                return;
            }

            if (obj is ValmeTixLDCoil)
            {
                ValmeTixLDCoilPropForm frm = new ValmeTixLDCoilPropForm();
                frm.Provider = Provider;
                frm.Coil = obj as ValmeTixLDCoil;
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
                this.Invalidate();
                return;
            }

            if (obj is ValmeTixLDLabel)
            {
                ValmeTixLDLabelPropForm frm = new ValmeTixLDLabelPropForm();
                frm.Networks = S.Networks;
                frm.Label = obj as ValmeTixLDLabel;
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
                this.Invalidate();
                return;
            }
        }

        /// <summary>
        /// Returns silently when there is no Provider, or when it yields null or something that is
        /// not a ValmeTixLDFbBlock. The undo snapshot is taken only after a usable block exists, so
        /// an aborted attempt leaves no undo entry.
        /// </summary>
        protected void AddNewFunctionBlock()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            if (SelectedNetwork == null)
            {
                return;
            }

            if (Provider == null)
            {
                return;
            }

            object p = Provider.CreateObject(ValmeTixObjectCatId.FunctionBlock);
            if (p == null)
            {
                return;
            }

            ValmeTixLDFbBlock fbBlock = p as ValmeTixLDFbBlock;
            if (fbBlock == null)
            {
                return;
            }

            UndoRedoManager.Store(S.Networks);

            SelectedNetwork.AddFunctionBlock(fbBlock);

            // The scroll extent is recomputed after the add, so AutoScrollMinSize follows any
            // change in the network's Height.
            UpdateScrollMinSize();
            UpdateScrollbars();
            this.Invalidate();
        }

        /// <summary>
        /// Needs a selected network. The snapshot is taken before the label is added, so Undo
        /// removes the label.
        /// </summary>
        protected void AddNewGotoLabel()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            if (SelectedNetwork == null)
            {
                return;
            }

            UndoRedoManager.Store(S.Networks);

            SelectedNetwork.AddLabel();
            
            UpdateScrollMinSize();
            UpdateScrollbars();
            this.Invalidate();
        }

        /// <summary>
        /// Ignores the selection. The return always goes into the first network, and an empty POU
        /// first gets a new network. The snapshot is taken before that network is created, so Undo
        /// also removes it.
        /// </summary>
        protected void AddNewReturn()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = null;

            UndoRedoManager.Store(S.Networks);

            if (S.Networks.Count <= 0)
            {
                net = new ValmeTixLDNetwork();
                S.Networks.Add(net);
            }
            else
            {
                net = S.Networks[0] as ValmeTixLDNetwork;
            }

            net.OutputsObjects.Add(new ValmeTixLDReturn());
            // Laid out like the other outputs, so the return takes its own row.
            net.CalculateObjectsPositions();
            UpdateScrollMinSize();
            UpdateScrollbars();

            this.Invalidate();
        }

        /// <summary>
        /// Inserts relative to the selected object with before = true and parallel = false.
        /// </summary>
        protected void AddNewContactBefore()
        {
            AddNewContact(true, false);
        }

        /// <summary>
        /// Inserts with before = false and parallel = false.
        /// </summary>
        protected void AddNewContactAfter()
        {
            AddNewContact(false, false);
        }

        /// <summary>
        /// Inserts with before = true and parallel = true.
        /// </summary>
        protected void AddNewContactParallelBefore()
        {
            AddNewContact(true, true);
        }

        /// <summary>
        /// Inserts with before = false and parallel = true.
        /// </summary>
        protected void AddNewContactParallelAfter()
        {
            AddNewContact(false, true);
        }
        
        /// <summary>
        /// Works on the selected network, or on the first network when none is selected. The new
        /// contact is placed relative to the first selected object, or null when nothing is
        /// selected. When the POU has no networks, it adds a starter network instead, which already
        /// holds one contact and one coil.
        /// </summary>
        protected void AddNewContact(bool before, bool parallel)
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = null;

            UndoRedoManager.Store(S.Networks);

            if (S.Networks.Count <= 0)
            {
                AddNewNetwork();
                return;
            }

            net = SelectedNetwork;

            if (net == null)
            {
                net = S.Networks[0] as ValmeTixLDNetwork;
            }

            ValmeTixLDObject sel = null;
            if (net.SelectedObjects.Count > 0)
            {
                sel = net.SelectedObjects[0];
            }

            net.AddContact(sel, before, parallel);

            UpdateScrollMinSize();
            UpdateScrollbars();

            this.Invalidate();
        }

        /// <summary>
        /// Uses the same network fallback as AddNewContact: the selected network, otherwise the
        /// first one. An empty POU gets a starter network instead of a separate coil.
        /// </summary>
        protected void AddNewCoil()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = null;

            UndoRedoManager.Store(S.Networks);

            if (S.Networks.Count <= 0)
            {
                AddNewNetwork();
                return;
            }

            net = SelectedNetwork;

            if (net == null)
            {
                net = S.Networks[0] as ValmeTixLDNetwork;
            }

            net.AddCoil();

            UpdateScrollMinSize();
            UpdateScrollbars();

            this.Invalidate();
        }

        /// <summary>
        /// The new network is subscribed before it joins the list, so its later changes mark the
        /// POU modified. It is appended at the end and seeded with one contact and one coil output.
        /// It is then laid out and becomes the selected network.
        /// </summary>
        protected void AddNewNetwork()
        {
            ValmeTixLDPOU P = Pou as ValmeTixLDPOU;
            if (P == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            UndoRedoManager.Store(P.Networks);
            
            ValmeTixLDNetwork net = new ValmeTixLDNetwork();
            net.NetworkModified += new NetworkModified(Network_NetworkModified);

            P.Networks.Add(net);

            ValmeTixLDObject o = null;

            // A brand-new network normally has no selected object, so the contact is added with a
            // null reference object.
            if (net.SelectedObjects.Count > 0)
            {
                o = net.SelectedObjects[0];
            }

            net.AddContact(o, false, false);

            net.OutputsObjects.Add(new ValmeTixLDCoil());

            net.CalculateObjectsPositions();
            SelectedNetwork = net;

            UpdateScrollMinSize();
            UpdateScrollbars();

            this.Invalidate();
        }

        /// <summary>
        /// Unsubscribes and removes the selected network if the POU holds it, with a snapshot taken
        /// first. The selection moves to the network now at the removed index, or to the last one
        /// if the removed network was last. Example: removing index 2 of 3 leaves a count of 2, so
        /// index 1 is selected. Removing index 0 selects the former second network.
        /// </summary>
        protected void RemoveCurrentNetwork()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = SelectedNetwork;
            if (net == null)
            {
                return;
            }

            if (!S.Networks.Contains(net))
            {
                return;
            }

            UndoRedoManager.Store(S.Networks);

            int index = S.Networks.IndexOf(net);

            net.NetworkModified -= new NetworkModified(Network_NetworkModified);
            S.Networks.Remove(net);

            if (S.Networks.Count > 0)
            {
                if (index >= S.Networks.Count)
                {
                    index = S.Networks.Count - 1;
                }
                SelectedNetwork = S.Networks[index] as ValmeTixLDNetwork;
            }

            UpdateScrollMinSize();
            UpdateScrollbars();
            this.Invalidate();

            // The list change is not raised by any network, so the POU is marked modified by
            // calling the handler directly.
            Network_NetworkModified(this, new ValmeTixDataEventArgs());
        }

        /// <summary>
        /// Needs a selected network. The snapshot and the reordering happen in MoveNetwork.
        /// </summary>
        protected void MoveCurrentNetworkUp()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = SelectedNetwork;
            if (net == null)
            {
                return;
            }

            MoveNetwork(net, MoveNetworkFlags.Up);
        }

        /// <summary>
        /// Needs a selected network, then moves it one place down through MoveNetwork.
        /// </summary>
        protected void MoveCurrentNetworkDown()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = SelectedNetwork;
            if (net == null)
            {
                return;
            }

            MoveNetwork(net, MoveNetworkFlags.Down);
        }
        
        /// <summary>
        /// Needs a selected network, then moves it to the top through MoveNetwork.
        /// </summary>
        protected void MoveCurrentNetworkToTop()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = SelectedNetwork;
            if (net == null)
            {
                return;
            }

            MoveNetwork(net, MoveNetworkFlags.Top);
        }

        /// <summary>
        /// Needs a selected network, then moves it to the bottom through MoveNetwork.
        /// </summary>
        protected void MoveCurrentNetworkToBottom()
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            ValmeTixLDNetwork net = SelectedNetwork;
            if (net == null)
            {
                return;
            }

            MoveNetwork(net, MoveNetworkFlags.Bottom);
        }

        /// <summary>
        /// Stores a snapshot, then lets the collection reorder the network according to pos.
        /// Heights are unchanged, but each network's start row shifts. The scroll extent is
        /// refreshed, the view repainted and the POU marked modified.
        /// </summary>
        protected void MoveNetwork(ValmeTixLDNetwork net, MoveNetworkFlags pos)
        {
            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            if (net == null)
            {
                return;
            }

            UndoRedoManager.Store(S.Networks);

            switch (pos)
            {
                case MoveNetworkFlags.Up:
                    S.Networks.MoveNetworkUp(net);
                    break;
                case MoveNetworkFlags.Down:
                    S.Networks.MoveNetworkDown(net);
                    break;
                case MoveNetworkFlags.Top:
                    S.Networks.MoveNetworkToTop(net);
                    break;
                case MoveNetworkFlags.Bottom:
                    S.Networks.MoveNetworkToBottom(net);
                    break;
            }

            UpdateScrollMinSize();
            UpdateScrollbars();
            this.Invalidate();

            Network_NetworkModified(this, new ValmeTixDataEventArgs());
        }

        /// <summary>
        /// Ignores sender and arguments, which is why other methods call it directly with null or
        /// empty arguments. A null Pou only repaints.
        /// </summary>
        private void Network_NetworkModified(object sender, ValmeTixDataEventArgs e)
        {
            if (Pou != null)
            {
                Pou.Modified = true;
            }
            this.Invalidate();
        }

        /// <summary>
        /// Without a debugger it returns before the POU check. For visible networks only, every
        /// object in Objects and OutputsObjects gets its DebugValue from the debugger bit read
        /// under the object's Name. LogicalObjects are not read. UpdateDebugState then runs once
        /// per pass.
        /// </summary>
        protected override void MenageDebugLoop()
        {
            if (Debugger == null)
            {
                return;
            }

            ValmeTixLDPOU S = Pou as ValmeTixLDPOU;
            if (S == null)
            {
                throw new ValmeTixException("POU Type not valid for this editor");
            }

            foreach (ValmeTixLDNetwork net in S.Networks)
            {
                if (IsNetworkVisible(net))
                {
                    foreach (ValmeTixLDObject obj in net.Objects)
                    {
                        bool res = Debugger.ReadBit(obj.Name);
                        obj.DebugValue = res;
                    }

                    foreach (ValmeTixLDObject obj in net.OutputsObjects)
                    {
                        bool res = Debugger.ReadBit(obj.Name);
                        obj.DebugValue = res;
                    }
                }
            }

            UpdateDebugState();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Removes the settings subscription made in the constructor, so the singleton stops
            // calling into a disposed editor.
            if (disposing)
            {
                ValmeTixEditorSettings.Instance.SettingsModified -= new SettingsModified(EditorSettings_SettingsModified);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
