/*
 * Shows and edits a ladder-diagram POU as a vertical stack of networks laid out on a grid, with
 * each network taking Height grid rows. A network's first row is the sum of the heights of the
 * networks before it, and drawing, hit-testing, scrolling and visibility each work this out by
 * walking the POU's network list. Editing commands come in through MenageCommand; most of them
 * store a snapshot of the whole network list in the undo manager before changing it, then refresh
 * the scroll extent and repaint. Colours, fonts and cell size come from the shared editor settings
 * and are reloaded whenever those settings raise SettingsModified.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FastColoredTextBoxNS;
using ValmeTix;
using ValmeTix.Data;
using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;
using ValmeTix.Forms.Editors.Graphic.LD;



namespace ValmeTix.Forms.Editors.Graphic.LD
{
	/// <summary>
	/// Summary description for ValmeTixLDEditor.
	/// </summary>
	public class ValmeTixLDEditor: ValmeTixBaseGraphEditor
	{
		#region Data
		/// <summary>
		/// Default renderer; the Renderer setter puts a new default back whenever null is assigned,
		/// so drawing code can use it without a null check.
		/// </summary>
		protected ValmeTixLDBaseRenderer _renderer=new ValmeTixLDBaseRenderer();
		/// <summary>
		/// Ladder section of the shared settings, assigned in InitializeSettings and
		/// UpdateSettings; the pen and brush properties below read from it at paint time.
		/// </summary>
		private ValmeTixLDSettings _ldSettings;
		/// <summary>
		/// Change this only through SelectedNetwork so that the networks' Selected flags stay in
		/// step with it.
		/// </summary>
		protected ValmeTixLDNetwork _selectedNetwork;

		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor
		/// <summary>
		/// Subscribes to the settings singleton here and unsubscribes in Dispose; if the
		/// unsubscribe were skipped, the singleton would keep a reference to this control.
		/// </summary>
		public ValmeTixLDEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			ShowScrollBar=true;
			// Undo manager that holds snapshots of the network list, passed to it through Store
			// before each edit.
			UndoRedoManager=new ValmeTixLDUndoRedo();
			ValmeTixEditorSettings.Instance.SettingsModified+=new SettingsModified(EditorSettings_SettingsModified);
			// Called after subscribing so the current ladder settings are loaded even if no change
			// event ever fires.
			UpdateSettings();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Any change to the shared editor settings reloads the ladder settings and repaints.
		/// </summary>
		private void EditorSettings_SettingsModified(object sender,ValmeTixDataEventArgs e)
		{
			UpdateSettings();
		}
		public ValmeTixLDBaseRenderer Renderer
		{
			get
			{
				return _renderer;
			}
			set
			{
				_renderer=value;
				// Replacing null with a fresh default keeps the rule that _renderer is never null.
				if(_renderer==null)
				{
					_renderer=new ValmeTixLDBaseRenderer();
				}
				
				Invalidate();
			}
		}

		/// <summary>
		/// These overrides pass the ladder settings' pens and brushes on to the base editor, so a
		/// settings change shows up at the next paint.
		/// </summary>
		public override Pen GridPen
		{
			get
			{
				return _ldSettings.GridPen;
			}
		}

		public override Brush NetworkHeaderBrush
		{
			get
			{
				return _ldSettings.NetworkHeaderBrush;
			}
		}

		public override Brush NetworkSelectedBrush
		{
			get
			{
				return _ldSettings.NetworkSelectedBrush;
			}
		}

		public override Pen ObjectPen
		{
			get
			{
				return _ldSettings.ObjectPen;
			}
		}

		public override Brush ObjectBrush
		{
			get
			{
				return _ldSettings.ObjectBrush;
			}
		}

		/// <summary>
		/// Setting this property clears Selected on the old network and sets it on the new one.
		/// Null deselects everything. Assigning the network that is already selected leaves it
		/// selected, because it is cleared and then set again.
		/// </summary>
		public ValmeTixLDNetwork SelectedNetwork
		{
			get
			{
				return _selectedNetwork;
			}
			set
			{
				if(_selectedNetwork!=null)
				{
					_selectedNetwork.Selected=false;
				}

				_selectedNetwork=value;
				
				if(_selectedNetwork!=null)
				{
					_selectedNetwork.Selected=true;
				}				
			}
		}

		#endregion

		#region Methods
		#region Event Handlers
		/// <summary>
		/// Runs the base setup and then swaps in the ladder settings and the ladder grid cell size.
		/// </summary>
		protected override void InitializeSettings()
		{
			base.InitializeSettings();
			_ldSettings=ValmeTixEditorSettings.Instance.IECSettings.Ladder;
			_gridCellSize=_ldSettings.GridCellSize;
		}

		/// <summary>
		/// A negative start column means the row header was clicked, so that opens the network
		/// dialog; any other cell opens the block dialog.
		/// </summary>
		protected override void ShowProperties(ValmeTixCellRange range)
		{
			if(range.Start.Column<0)
			{
				MenageNetworkProperies();
				return;
			}

			MenageBlockProperies();
		}

		/// <summary>
		/// Loads a POU. It hooks the change handler to every network, selects the first network and
		/// its first object, and sets the scroll extent.
		/// </summary>
		public override bool SetPOU(ValmeTix.Data.ValmeTixPOU p)
		{
			if(Pou!=null)
			{
				ValmeTixLDProgram prog=null;
				// If p is an LD program, the handler is removed from each of its networks first.
				// Removing a .NET event handler that was never added does nothing, and any
				// exception in this step is ignored.
				try
				{
					prog=p as ValmeTixLDProgram;
					if(prog!=null)
					{
						foreach(ValmeTix.Data.Graphic.ValmeTixNetwork net in prog.Networks)
						{
							((ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork)net).NetworkModified -= new NetworkModified(Network_NetworkModified);
						}
					}
				}
				catch
				{
				}
			}

            // The base call runs first so that Pou refers to p before the selection and the scroll
            // extent are worked out.
            bool res=base.SetPOU(p);
			// Clears the Selected flag on the previously selected network before a network of the
			// new program is chosen.
			SelectedNetwork=null;
            ValmeTixLDProgram ld=p as ValmeTixLDProgram;
            if(ld != null)
			{
				if(ld.Networks.Count>0)
				{
					SelectedNetwork=(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork) ld.Networks[0];
					if(SelectedNetwork.Objects.Count>0)
					{
						SelectedNetwork.SelectedObjects.Add(SelectedNetwork.Objects[0],true);
					}
				}

				// Each network's NetworkModified event marks the POU as modified and repaints,
				// through Network_NetworkModified.
				foreach(ValmeTix.Data.Graphic.ValmeTixNetwork net in ld.Networks)
				{
					((ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork)net).NetworkModified += new NetworkModified(Network_NetworkModified);
				}

				// The undo manager is initialized only when p is an LD program.
				if(UndoRedoManager!=null)
				{
					UndoRedoManager.Initialize();
				}
			}

			// UpdateScrollMinSize throws ValmeTixException unless Pou is an LD POU.
			UpdateScrollMinSize();

            return res;
		}

		
		/// <summary>
		/// Maps a grid selection to a network and an object. The selected rows are absolute, so pos
		/// collects the heights of the networks already passed, and the row inside the network is
		/// Start.Row minus pos.
		/// </summary>
		protected override void OnSelectionChanged(ValmeTixCellRange range)
		{
			base.OnSelectionChanged(range);
			
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			int pos=0;
			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork net in ldPou.Networks)
			{
				// Matches the first network whose last row is at or below both ends of the range.
				// For example, with heights 3 and 4, the second network covers rows 3 to 6, and
				// Start.Row 4 gives local row 1. A range whose end runs past the network that
				// holds its start goes to a later network that holds its end. If no network
				// matches, nothing changes.
				if(pos+net.Height-1>=range.Start.Row && range.End.Row<=pos+net.Height-1)
				{
					SelectedNetwork=net;
					ValmeTix.Data.Graphic.LD.ValmeTixLDObject obj=net.FindObjectAtPosition(range.Start.Row-pos,range.Start.Column);
					if(obj!=null)
					{
						net.SelectedObjects.Add(obj,true);
						Invalidate();
						return ;
					}
					else
					{
						// A row selection with no object under it only selects the network.
						if(range.Start.Column<0)
						{//Row Selection
							Invalidate();
							return;
						}
					}
					Invalidate();
					return;
				}
				pos+=net.Height;
			}
		} 

		/// <summary>
		/// After the scaling, the final assignment decides the result, so the cell size ends up as
		/// the ladder settings' GridCellSize.
		/// </summary>
		protected override void CalculateGridCellSize()
		{
			base.CalculateGridCellSize ();
			
			_gridCellSize.Width*=4;
			_gridCellSize.Height*=2;
			
			_gridCellSize=_ldSettings.GridCellSize;
		}

		/// <summary>
		/// Returns the sum of the heights of the networks before net. If net is not in the list, it
		/// returns the total height, which is the row just after the last network.
		/// </summary>
		protected override int GetStartRowNetwork(ValmeTix.Data.Graphic.ValmeTixNetwork net)
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ps=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ps==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			int pos=0;
			
			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork n in ps.Networks)
			{
				if(n==net)
				{
					return pos;
				}
				pos+=n.Height;
			}

			return pos;
		}

		protected override void DrawNetworkHeader(PaintEventArgs e)
		{
			base.DrawNetworkHeader (e);

			// Draws a 3-pixel black divider at the right edge of the header column. This pen is
			// created here, so it is disposed here, unlike ObjectPen below, which belongs to the
			// settings.
			Pen p=new Pen(Color.Black,3);
			e.Graphics.DrawLine(p,NetworkHeaderSize-2,0,NetworkHeaderSize-2,this.Height);
			p.Dispose();

			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			int pos=0;
			Brush br=ObjectBrush;
			p=ObjectPen;
			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork net in ldPou.Networks)
			{
				// The label text is the network label followed by its Id in parentheses.
				String nl=net.Label+"("+net.Id+")";
				// The label sits 5 pixels below the network's top row, adjusted for scrolling. For
				// example, with a cell height of 20, a previous height sum of 3 and a scroll of
				// 10, y is 3*20-10+5 = 55.
				float y=pos*GridCellSize.Height-VerticalScrollPosition+5;
				if(!net.Selected)
				{//Draw Network Label (if any)
					e.Graphics.DrawString(nl,_ldSettings.Font,br,5,y);
				}
				else
				{//Draw selected Line Network Label (if any)
					e.Graphics.DrawString(nl,_ldSettings.Font,NetworkSelectedBrush,5,y);
				}
				
				//Separator
				pos+=net.Height;
				// The separator is drawn on the bottom edge of the network, after its height has
				// been added to pos.
				int lineY=pos*GridCellSize.Height-VerticalScrollPosition;
				e.Graphics.DrawLine(p,0,lineY,this.Width,lineY);
			}
		}

		protected override void DrawIECObjects(PaintEventArgs e)
		{
			// Skips all drawing in the designer, before the POU type check below.
			if (DesignMode)
				return;

			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			int pos=0;
			foreach(ValmeTixLDNetwork net in ldPou.Networks)
			{
				// Render the network comment
				if (!String.IsNullOrEmpty(net.Comment))
				{
					// The comment is drawn in the column 0 cell of the network's first row.
					int startRowNetwork=GetStartRowNetwork(net);
					Rectangle rect=GetCellRectangle(startRowNetwork,0);

					Renderer.DrawComment(e.Graphics, net.Comment, rect);
				}


				// The network's objects and wiring are drawn only when it has a Root.
				if (net.Root != null)
				{
					// Render all objects
					foreach(ValmeTixLDObject obj in net.Objects)
					{
						int row=obj.Location.Row;
						// Of the entries in Objects, only contacts and function blocks are drawn
						// here, each at its own row offset by the network's first row.
						if(obj is ValmeTixLDContact)
						{													
							DrawObjectAtLocation(e.Graphics,obj,row+pos,obj.Location.Column,false);
						}
						else if(obj is ValmeTixLDFbBlock)
						{
							DrawObjectAtLocation(e.Graphics,obj,row+pos,obj.Location.Column,false);
						}
					}
	
					
					// Logical objects are drawn as connection lines, not as cells.
					foreach(ValmeTixLDObject obj in net.LogicalObjects)
					{
						DrawLogicalObject(e.Graphics,obj,pos);
					}
				

					

					bool first=true;
					// Outputs are drawn in the column just right of the network's width, each at
					// its own row. Only the first output gets first=true.
					int col=net.Width+1;
					foreach(ValmeTixLDObject obj in net.OutputsObjects)
					{
						int row=obj.Location.Row;
						DrawObjectAtLocation(e.Graphics,obj,row+pos,col,first);
						first=false;
					}
				}

				pos+=net.Height;
			}
		}

		/// <summary>
		/// Draws one object into the cell at the given absolute row and column. Null objects are
		/// ignored, and cells outside the client area are skipped.
		/// </summary>
		protected void DrawObjectAtLocation(Graphics gr,ValmeTixLDObject obj,int nRow,int nCol,bool first)
		{
			if(obj==null)
			{
				return;
			}

			Rectangle rect=GetCellRectangle(nRow,nCol);

			if(ClientRectangle.IntersectsWith(rect))
			{
				Renderer.DrawObject(gr,obj,rect,first);
			}

		}
		
		/// <summary>
		/// For an OR block, it draws a link from each child's last column to the column just right
		/// of the block. It then draws two links within a single column, on the block's left and
		/// right edges, from the block's row down to the row of its last child. For example, a
		/// block at column 1 that is 3 columns wide, with children at rows 0 and 2, gets links in
		/// column 1 and column 4 from row 0 to row 2. Other object types draw nothing.
		/// </summary>
		protected void DrawLogicalObject(Graphics gr,ValmeTixLDObject obj,int startRow)
		{
			if(obj==null)
			{
				return;
			}

			if(obj is ValmeTixLDOrBlock)
			{
				Rectangle r1=Rectangle.Empty,r2=Rectangle.Empty;
				// With no children, row stays at the block's own row, so both edge links start and
				// end on the same row.
				int row=obj.Location.Row;
				foreach(ValmeTixLDObject o in obj.Childs)
				{
					r1=GetCellRectangle(o.Location.Row+startRow,o.Location.Column+o.Size.Column-1);
					r2=GetCellRectangle(o.Location.Row+startRow,obj.Location.Column+obj.Size.Column);
					_renderer.DrawLogicalConnection(gr,r1,r2,false);
					row=o.Location.Row;
				}

				r1=GetCellRectangle(obj.Location.Row+startRow,obj.Location.Column);
				r2=GetCellRectangle(row+startRow,obj.Location.Column);
				_renderer.DrawLogicalConnection(gr,r1,r2,true);

				r1=GetCellRectangle(obj.Location.Row+startRow,obj.Location.Column+obj.Size.Column);
				r2=GetCellRectangle(row+startRow,obj.Location.Column+obj.Size.Column);
				_renderer.DrawLogicalConnection(gr,r1,r2,true);
			}

		}

		/// <summary>
		/// Runs an editor command. It returns true for the commands it handles, while Goto, RO and
		/// Online carry out their action but return false, as do unknown codes. Those three read
		/// pars[0] as a boxed int, and the cast throws for any other type.
		/// </summary>
		public override bool MenageCommand(int cmd, Object[] pars)
		{
			switch((ValmeTixCmds)cmd)
			{
				#region Edition Commands
				case ValmeTixCmds.Undo:
					Undo();
					return true;
				case ValmeTixCmds.Redo:
					Redo();
					return true;
				case ValmeTixCmds.Cut:
					Cut();
					return true;
				case ValmeTixCmds.Copy:
					Copy();
					return true;
				case ValmeTixCmds.Paste:
					Paste();
					return true;
				case ValmeTixCmds.SelectAll:
					SelectAll();
					return true;
				case ValmeTixCmds.Goto:
					GotoLine((int)pars[0]);
					return false;
				case ValmeTixCmds.RO:
					ReadOnly=(((int)pars[0])!=0);
					return false;
				// Online sets both ReadOnly and DebugMode from the same flag.
				case ValmeTixCmds.Online:
					ReadOnly=(((int)pars[0])!=0);
					DebugMode=(((int)pars[0])!=0);
					return false;
				#endregion

				#region Properties Menage Commands
				case ValmeTixCmds.Network:
					MenageNetworkProperies();
					return true;
				case ValmeTixCmds.Block:
					MenageBlockProperies();
					return true;
				#endregion

				#region Element Add Commands
				case ValmeTixCmds.FunctionBlock:
					AddNewFunctionBlock();
					return true;
				case ValmeTixCmds.Label:
					AddNewGotoLabel();
					return true;
				case ValmeTixCmds.Return:
					AddNewReturn();
					return true;
				#endregion

				#region Network Commands
				case ValmeTixCmds.NewNetwork:
					AddNewNetwork();
					return true;
				case ValmeTixCmds.RemNetwork:
					RemoveCurrentNetwork();
					return true;
				case ValmeTixCmds.MoveNetworkUp:
					MoveCurrentNetworkUp();
					return true;
				case ValmeTixCmds.MoveNetworkDown:
					MoveCurrentNetworkDown();
					return true;
				case ValmeTixCmds.MoveNetworkTop:
					MoveCurrentNetworkToTop();
					return true;
				case ValmeTixCmds.MoveNetworkBottom:
					MoveCurrentNetworkToBottom();
					return true;
				#endregion 

				#region Contact Commands
				case ValmeTixCmds.NewContactBefore:
					AddNewContactBefore();
					return true;
				case ValmeTixCmds.NewContactAfter:
					AddNewContactAfter();
					return true;
				case ValmeTixCmds.NewContactParallelBefore:
					AddNewContactParallelBefore();
					return true;
				case ValmeTixCmds.NewContactParallelAfter:
					AddNewContactParallelAfter();
					return true;
				#endregion
		
				#region Coil Commands
				case ValmeTixCmds.NewCoil:
					AddNewCoil();
					return true;
				#endregion
				default:
					return false;
			}
		}

		/// <summary>
		/// Outlines only the start cell of the selection, in red; the end of the range is not used.
		/// Row selections (negative column) draw no outline.
		/// </summary>
		protected override void DrawSelection(PaintEventArgs e)
		{
			if (SelectedRange.Start.Column<0)
				return;

			Pen selectionPen=new Pen(Color.Red);
				
			Rectangle rect=GetCellRectangle(SelectedRange.Start.Row,SelectedRange.Start.Column);
			e.Graphics.DrawRectangle(selectionPen,rect);

			selectionPen.Dispose();
		}

		/// <summary>
		/// Only the vertical extent is set, and width stays 0. For example, heights 3 and 4 with a
		/// cell height of 20 give 140, plus Padding.Bottom, plus 2.
		/// </summary>
		protected override void UpdateScrollMinSize()
		{
			// Calculate network total height

			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ps=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ps==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			int totalHeight=0;
			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork net in ps.Networks)
			{
				totalHeight += net.Height;
			}

			totalHeight*=GridCellSize.Height;

			AutoScrollMinSize=new System.Drawing.Size(0,totalHeight + Padding.Bottom+2);
		}

		/// <summary>
		/// Finds the network by Id, not by list position, and takes row and col as coordinates
		/// inside that network. If no Id matches, nothing changes.
		/// </summary>
		public override void SelectObject(int netId,int row, int col)
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ps=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ps==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			
			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork n in ps.Networks)
			{
				if(n.Id==netId)
				{
					SelectedNetwork=n;
					ValmeTix.Data.Graphic.LD.ValmeTixLDObject obj=n.FindObjectAtPosition(row,col);
					n.SelectedObjects.Add(obj,true);
					_selectedRange=new ValmeTixCellRange(n.Id, row, col, row, col);
					EnsureNetworkVisible(n.Id);
					break;
				}
			}
		}

		/// <summary>
		/// Works out the pixel top of the network from the heights before it and scrolls up to it
		/// only when that top is at or above the current scroll value. For example, heights 3 and 4
		/// with a cell height of 20 put the second network at 60: a scroll of 100 becomes 60, and a
		/// scroll of 40 stays as it is.
		/// </summary>
		public override void EnsureNetworkVisible(int netId)
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ps=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ps==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			int pos=0;
			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork n in ps.Networks)
			{
				if(n.Id!=netId)
				{
					pos+=n.Height;
				}
				else
				{
					int top=pos*_ldSettings.GridCellSize.Height;
                    if (top <= VerticalScroll.Value)
                    {
                        VerticalScroll.Value = top;
                    }

					UpdateScrollbars();
					this.Invalidate();
					break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Reloads the ladder settings, cell size and grid-line setting from the singleton on every
		/// settings change, then repaints.
		/// </summary>
		protected override void UpdateSettings()
		{
			_ldSettings=ValmeTixEditorSettings.Instance.IECSettings.Ladder;
			_gridCellSize=ValmeTixEditorSettings.Instance.IECSettings.Ladder.GridCellSize;
			this._gridLines=ValmeTixEditorSettings.Instance.IECSettings.Ladder.GridLines;
			Invalidate();
		}

		
		/// <summary>
		/// Replaces the contents of the POU's network list with the collection the undo manager
		/// returns. A null result means there is nothing to undo, and nothing changes.
		/// </summary>
		public override void Undo()
		{
			// Get Parent Pou
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			
			ValmeTixNetworksCollection undoNets=UndoRedoManager.Undo();
			if(undoNets==null)
				return;
			
			// Clean parent networks
			if(SelectedNetwork!=null)
			{
				SelectedNetwork.SelectedObjects.Clear();
			}
			SelectedNetwork=null;
			ldPou.Networks.Clear();

			foreach(ValmeTixNetwork net in undoNets)
			{
				ldPou.Networks.Add(net);
			}

			// Update editor
			UpdateScrollMinSize();
			UpdateScrollbars();
			
			// Refresh
			Network_NetworkModified(this,null);
		}

		/// <summary>
		/// Mirrors Undo, using the collection returned by the undo manager's Redo. The list is
		/// filled from redoNets twice, and both passes leave the same final contents.
		/// </summary>
		public override void Redo()
		{
			// Get Parent Pou
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}		
			
			ValmeTixNetworksCollection redoNets=UndoRedoManager.Redo();
			if(redoNets==null)
				return;

			// Clean parent networks
			if(SelectedNetwork!=null)
			{
				SelectedNetwork.SelectedObjects.Clear();
			}
			SelectedNetwork=null;
			ldPou.Networks.Clear();

			foreach(ValmeTixNetwork net in redoNets)
			{
				ldPou.Networks.Add(net);
			}

			// Clean undo networks
			ldPou.Networks.Clear();
			foreach(ValmeTixNetwork net in redoNets)
			{
				ldPou.Networks.Add(net);
			}

			// Update editor
			UpdateScrollMinSize();
			UpdateScrollbars();
			
			// Refresh
			Network_NetworkModified(this,null);
		}

		#region Commands

		/// <summary>
		/// Only a single selected object is handled. The list is stored for undo before anything is
		/// removed, so Undo can bring the object back. Contacts and coils are removed from the
		/// network, and objects of other types stay in place, but the selection is cleared either
		/// way.
		/// </summary>
		public override void Cut()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou == null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			if(SelectedNetwork==null)
			{
				return;
			}

			if(SelectedNetwork.SelectedObjects.Count!=1)
			{
				return;
			}

			UndoRedoManager.Store(ldPou.Networks);

			foreach(ValmeTix.Data.Graphic.LD.ValmeTixLDObject obj in SelectedNetwork.SelectedObjects)
			{
				if(obj is ValmeTix.Data.Graphic.LD.ValmeTixLDContact)
				{
					ValmeTix.Data.Graphic.LD.ValmeTixLDContact ct=obj as ValmeTix.Data.Graphic.LD.ValmeTixLDContact;
					SelectedNetwork.RemoveContact(ct);
				}

                if(obj is ValmeTix.Data.Graphic.LD.ValmeTixLDCoil)
				{
					ValmeTix.Data.Graphic.LD.ValmeTixLDCoil cl=obj as ValmeTix.Data.Graphic.LD.ValmeTixLDCoil;
					SelectedNetwork.RemoveCoil(cl);
				}
			}

			SelectedNetwork.SelectedObjects.Clear();
		}

		/// <summary>
		/// Opens the network properties dialog as a modal window. Only on OK are object positions
		/// recalculated and NetworkModified raised, which marks the POU as modified.
		/// </summary>
		protected void MenageNetworkProperies()
		{
			if(!(Pou is ValmeTix.Data.Graphic.LD.ValmeTixLDPOU))
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			if(SelectedNetwork==null)
			{
				return;
			}

			ValmeTixLDNetworkPropForm frm=new ValmeTixLDNetworkPropForm();
			frm.Network=SelectedNetwork;
			if(frm.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			
			SelectedNetwork.CalculateObjectsPositions();
			SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
			Invalidate();
		}

		/// <summary>
		/// Chooses the dialog by the type of the single selected object. Contact and coil dialogs
		/// get the Provider, and the label dialog gets the whole network list. Other object types
		/// open nothing.
		/// </summary>
		protected void MenageBlockProperies()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			if(SelectedNetwork==null)
			{
				return;
			}

			if(SelectedNetwork.SelectedObjects.Count!=1)
			{
				return;
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDObject obj=SelectedNetwork.SelectedObjects[0];

			if(obj is ValmeTix.Data.Graphic.LD.ValmeTixLDContact)
			{
				ValmeTixLDContactPropForm frm=new ValmeTixLDContactPropForm();
				frm.Provider=Provider;
				frm.Contact=obj as ValmeTix.Data.Graphic.LD.ValmeTixLDContact;
				if(frm.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
				Invalidate();
				return;
			}

			if(obj is ValmeTix.Data.Graphic.LD.ValmeTixLDCoil)
			{
				ValmeTixLDCoilPropForm frm=new ValmeTixLDCoilPropForm();
				frm.Provider=Provider;
				frm.Coil=obj as ValmeTix.Data.Graphic.LD.ValmeTixLDCoil;
				if(frm.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
				Invalidate();
				return;
			}


			if(obj is ValmeTix.Data.Graphic.LD.ValmeTixLDLabel)
			{
				ValmeTixLDLabelPropForm frm=new ValmeTixLDLabelPropForm();
				frm.Networks=ldPou.Networks;
				frm.Label=obj as ValmeTix.Data.Graphic.LD.ValmeTixLDLabel;
				if(frm.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				SelectedNetwork.RaiseNetworkModified(SelectedNetwork);
				Invalidate();
				return;
			}
			
		}

		protected void AddNewFunctionBlock()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			if(SelectedNetwork==null)
			{
				return;
			}

			if(Provider==null)
			{
				return;
			}

		  // The object comes from Provider. The method returns silently if there is no network, no
		  // provider, or the result is null or not a function block; the undo snapshot is taken
		  // only after those checks pass.
		  Object obj =Provider.CreateObject(2);
		  if(obj==null)
		  {
			  return;
		  }

		  if(!(obj is ValmeTix.Data.Graphic.LD.ValmeTixLDFbBlock))
		  {
			  return;
		  }

			ValmeTix.Data.Graphic.LD.ValmeTixLDFbBlock fb = obj as ValmeTix.Data.Graphic.LD.ValmeTixLDFbBlock;
			
			
			
			UndoRedoManager.Store(ldPou.Networks);
			
			SelectedNetwork.AddFunctionBlock(fb);

			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();
		}

		/// <summary>
		/// Adds a label to the selected network, with an undo snapshot taken first. It does nothing
		/// when no network is selected.
		/// </summary>
		protected void AddNewGotoLabel()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			if(SelectedNetwork==null)
			{
				return;
			}
			
			UndoRedoManager.Store(ldPou.Networks);
			
			SelectedNetwork.AddLabel();

			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();
		}

		/// <summary>
		/// Always adds the return to the first network. If there are no networks, it creates one;
		/// the undo snapshot taken before that lets Undo remove it. That new network is neither
		/// subscribed nor selected.
		/// </summary>
		protected void AddNewReturn()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=null;
			
			// Store Undo Info
			UndoRedoManager.Store(ldPou.Networks);

			if(ldPou.Networks.Count<=0)
			{
				network=new ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork();
				ldPou.Networks.Add(network);
			}
			else
			{
                network = (ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork)ldPou.Networks[0];
			}
			
			network.OutputsObjects.Add(new ValmeTix.Data.Graphic.LD.ValmeTixLDReturn());

			Invalidate();
		}

		protected void AddNewContactBefore()
		{
			AddNewContact(true,false);
		}

		
		protected void AddNewContactAfter()
		{
			AddNewContact(false,false);
		}


		protected void AddNewContactParallelBefore()
		{
			AddNewContact(true,true);
		}

		
		protected void AddNewContactParallelAfter()
		{
			AddNewContact(false,true);
		}

		/// <summary>
		/// Targets the selected network, or the first one if none is selected, and anchors the new
		/// contact on the first selected object or on null. The before and parallel flags are
		/// passed straight to the network's AddContact.
		/// </summary>
		protected void AddNewContact(bool before, bool parallel)
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=null;
			
			// Store Undo Info
			UndoRedoManager.Store(ldPou.Networks);

			// With no networks, it adds a new seeded network instead of a contact. AddNewNetwork
			// stores its own snapshot, so two snapshots are stored for this one action.
			if(ldPou.Networks.Count<=0)
			{
				AddNewNetwork();
				return;
			}
			else
			{
				network=SelectedNetwork;
				if(network==null)
				{
					network=(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork) ldPou.Networks[0];
				}
			}
			
			ValmeTix.Data.Graphic.LD.ValmeTixLDObject obj=null;
			if(network.SelectedObjects.Count>0)
			{
				obj=network.SelectedObjects[0];
			}
	
			network.AddContact(obj,before,parallel);

			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();
		}

		
		/// <summary>
		/// Same target rules as AddNewContact. With no networks, a new seeded network is created in
		/// place of the coil.
		/// </summary>
		protected void AddNewCoil()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=null;
			
			// Store Undo Info
			UndoRedoManager.Store(ldPou.Networks);

			if(ldPou.Networks.Count<=0)
			{
				AddNewNetwork();
				return;
			}
			else
			{
				network=SelectedNetwork;
				if(network==null)
				{
					network=(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork) ldPou.Networks[0];
				}
			}
						
			// Add coil to network
			network.AddCoil();

			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();
		}

		/// <summary>
		/// Appends a network at the end, hooks its change event, and seeds it with one contact and
		/// one output coil before laying out positions and selecting it.
		/// </summary>
		protected void AddNewNetwork()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}
			
			UndoRedoManager.Store(ldPou.Networks);
			
			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=new ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork();
			network.NetworkModified += new NetworkModified(Network_NetworkModified);
			ldPou.Networks.Add(network);
			
			ValmeTix.Data.Graphic.LD.ValmeTixLDObject obj=null;

			if(network.SelectedObjects.Count>0)
			{
				obj=network.SelectedObjects[0];
			}

			network.AddContact(obj,false,false);
			network.OutputsObjects.Add(new ValmeTix.Data.Graphic.LD.ValmeTixLDCoil());
			network.CalculateObjectsPositions();

			SelectedNetwork=network;

			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();
		}

		/// <summary>
		/// Removes the selected network and selects the network that now has the same index. For
		/// example, removing index 2 from three networks clamps the index to 1, the new last
		/// network. The change handler is removed before the network leaves the list.
		/// </summary>
		protected void RemoveCurrentNetwork()
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=SelectedNetwork;

			if(network==null)
				return;
			
			if(!ldPou.Networks.Contains(network))
				return;

			UndoRedoManager.Store(ldPou.Networks);

			int index=ldPou.Networks.IndexOf(network);

			network.NetworkModified -= new NetworkModified(Network_NetworkModified);
			ldPou.Networks.Remove(network);
			

			if(ldPou.Networks.Count>0)
			{
				if(index>=ldPou.Networks.Count)
				{
					index=ldPou.Networks.Count-1;
				}

                SelectedNetwork = (ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork)ldPou.Networks[index];
			}
			
			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();

			Network_NetworkModified(this, new ValmeTixDataEventArgs());
		}

		/// <summary>
		/// This wrapper and the three below check the POU type and the selection and then pass the
		/// move to MoveNetwork.
		/// </summary>
		protected void MoveCurrentNetworkUp()
		{
			if(!(Pou is ValmeTix.Data.Graphic.LD.ValmeTixLDPOU))
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=SelectedNetwork;

			if(network==null)
				return;

			MoveNetwork(network,MoveNetworkFlags.Up);
		}

		protected void MoveCurrentNetworkDown()
		{
			if(!(Pou is ValmeTix.Data.Graphic.LD.ValmeTixLDPOU))
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=SelectedNetwork;
            
			
			if(network==null)
				return;

			MoveNetwork(network,MoveNetworkFlags.Down);
		}

		protected void MoveCurrentNetworkToTop()
		{
			if(!(Pou is ValmeTix.Data.Graphic.LD.ValmeTixLDPOU))
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=SelectedNetwork;

			if(network==null)
				return;

			MoveNetwork(network,MoveNetworkFlags.Top);
		}

		protected void MoveCurrentNetworkToBottom()
		{
			if(!(Pou is ValmeTix.Data.Graphic.LD.ValmeTixLDPOU))
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork network=SelectedNetwork;

			if(network==null)
				return;

			MoveNetwork(network,MoveNetworkFlags.Bottom);
		}

		/// <summary>
		/// Stores an undo snapshot and then lets the network collection do the move. A flag value
		/// without a case moves nothing but still stores a snapshot and refreshes.
		/// </summary>
		protected void MoveNetwork(ValmeTix.Data.Graphic.LD.ValmeTixLDNetwork net, MoveNetworkFlags pos)
		{
			ValmeTix.Data.Graphic.LD.ValmeTixLDPOU ldPou=Pou as ValmeTix.Data.Graphic.LD.ValmeTixLDPOU;
			if(ldPou==null)
			{
				throw new ValmeTixException("POU Type not valid for this editor");
			}

			if(net==null)
			{
				return;
			}

			UndoRedoManager.Store(ldPou.Networks);

			switch(pos)
			{
				case MoveNetworkFlags.Up:
					ldPou.Networks.MoveNetworkUp(net);
					break;
				case MoveNetworkFlags.Down:
					ldPou.Networks.MoveNetworkDown(net);
					break;
				case MoveNetworkFlags.Top:
					ldPou.Networks.MoveNetworkToTop(net);
					break;
				case MoveNetworkFlags.Bottom:
					ldPou.Networks.MoveNetworkToBottom(net);
					break;
			}

			UpdateScrollMinSize();
			UpdateScrollbars();
			Invalidate();

			Network_NetworkModified(this, new ValmeTixDataEventArgs());
		}

		#endregion

		#endregion
		#region Events
		/// <summary>
		/// Shared change handler for network events and for direct calls after structural edits. It
		/// flags the POU as modified when one is loaded and always repaints.
		/// </summary>
		private void Network_NetworkModified(object sender, ValmeTixDataEventArgs e)
		{
			if(Pou!=null)
			{
				Pou.Modified=true;
			}

			Invalidate();
		}
		#endregion

		#region Disposing
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// A new delegate for the same target and method compares equal, so this removes
				// the handler added in the constructor.
				ValmeTixEditorSettings.Instance.SettingsModified-=new SettingsModified(EditorSettings_SettingsModified);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Code generated by the Microsoft Windows Forms Designer

		/// <summary>
		/// Designer-generated setup that creates the components container disposed in Dispose.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
