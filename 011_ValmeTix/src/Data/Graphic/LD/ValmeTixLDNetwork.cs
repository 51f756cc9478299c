/*
 * One ladder network: a tree of input logic under an Input root and a flat column of outputs such
 * as coils and labels. The edit methods shown change the tree or the outputs, recompute the layout
 * and then raise the modified event. Layout fills Objects with drawable input elements and
 * LogicalObjects with grouping blocks; search, hit-testing, Width and Height all read Objects, so
 * they reflect the last layout. The network saves as a Network element with Comment, Input and
 * Outputs children and recomputes the layout after loading.
 */
using System;
using System.Collections.Generic;
using Velrazo.Core.Xml;
using System.Xml;
using ValmeTix.Data;
using System.Globalization;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDNetwork : ValmeTixNetwork
	{
		protected int _width;
		protected int _height;
		protected ValmeTixLDObject _root;
		protected ValmeTixLDSelectedObjectsList _selectedObjects = new ValmeTixLDSelectedObjectsList();
		/// <summary>
		/// Filled only by CalculateObjectsPositions: Objects holds drawable input elements and
		/// LogicalObjects the grouping blocks.
		/// </summary>
		protected ValmeTixLDObjectList _objects = new ValmeTixLDObjectList();
		protected ValmeTixLDObjectList _logicalObjects = new ValmeTixLDObjectList();
		protected ValmeTixLDObjectsCollection _outputsObjects = new ValmeTixLDObjectsCollection();
		
		public ValmeTixLDNetwork():base()
		{
			// The root reaches the network through TopParent, and the outputs collection passes
			// the network to every output added later.
			ValmeTixLDInputBlock inBlk = new ValmeTixLDInputBlock();
			inBlk.ParentNetwork = this;
			_root = inBlk;
			OutputsObjects.ParentNetwork = this;
		}
		public string Comment { get; set; }
		public int Width { get { return _width; } }
		public int Height { get { return _height; } }
		public override int GetHeight() { return _height; }
		public ValmeTixLDObject Root { get { return _root; } }
		
		public ValmeTixLDSelectedObjectsList SelectedObjects { get { return _selectedObjects; } }
		public ValmeTixLDObjectList Objects { get { return _objects; } }
		public ValmeTixLDObjectList LogicalObjects { get { return _logicalObjects; } }
		public ValmeTixLDObjectsCollection OutputsObjects { get { return _outputsObjects; } }
		public int StartRow { get; set; }
		public string LabelText { get { return Label + "(" + Id.ToString() + ")"; } }
		
		/// <summary>
		/// Matches only an object's top-left cell, its Location, and Size is not used, so a 2x2
		/// function block answers only at its first cell. Drawable input elements are checked
		/// before outputs, and no match returns null.
		/// </summary>
		public ValmeTixLDObject FindObjectAtPosition(int row, int col)
		{
			foreach(ValmeTixLDObject obj in Objects)
			{
				if (row < obj.Location.Row || row > obj.Location.Row)
				{
					continue;
				}
				if (col < obj.Location.Column || col > obj.Location.Column)
				{
					continue;
				}
				return obj;
			}
			
			int idx;
			
			idx = -1;
			foreach(ValmeTixLDObject obj in OutputsObjects)
			{
				idx++;
				if (row < obj.Location.Row || row > obj.Location.Row)
				{
					continue;
				}
				if (col < obj.Location.Column || col > obj.Location.Column)
				{
					continue;
				}
				return obj;
			}
			return null;
		}
		#region Métodos ValmeTixNetwork
		/// <summary>
		/// Every match carries the network's Id, so the editor can select it.
		/// </summary>
		public override ValmeTixReferencesCollection Find(string text, bool WholeWord, bool CaseSensitive)
		{
			ValmeTixReferencesCollection list = new ValmeTixReferencesCollection();
			foreach(ValmeTixLDObject obj in Objects)
			{
				// Without CaseSensitive both texts are upper-cased with the invariant culture.
				// WholeWord then needs the whole name to equal the text; otherwise any substring
				// counts, so "mot" finds "Motor1". A null name is searched as empty.
				string t = text;
				string n = obj.Name ?? string.Empty;
				if (!CaseSensitive)
				{
					t = t.ToUpper(CultureInfo.InvariantCulture);
					n = n.ToUpper(CultureInfo.InvariantCulture);
				}
				if (!WholeWord)
				{
					if (n.Contains(t))
					{
						ValmeTixReference cRef = new ValmeTixReference();
						cRef.NetworkId = Id;
						cRef.Location = new ValmeTixPoint(obj.Location.Row, obj.Location.Column);
						list.Add(cRef);
					}
					continue;
				}
				if (string.Compare(t, n) != 0) continue;
				ValmeTixReference fRef = new ValmeTixReference();
				fRef.NetworkId = Id;
				fRef.Location = new ValmeTixPoint(obj.Location.Row, obj.Location.Column);
				list.Add(fRef);
			}
			foreach(ValmeTixLDObject obj in OutputsObjects)
			{
				string t = text;
				string n = obj.Name ?? string.Empty;
				if (!CaseSensitive)
				{
					t = t.ToUpper(CultureInfo.InvariantCulture);
					n = n.ToUpper(CultureInfo.InvariantCulture);
				}
				if (!WholeWord)
				{
					if (n.Contains(t))
					{
						ValmeTixReference cRef = new ValmeTixReference();
						cRef.NetworkId = Id;
						cRef.Location = new ValmeTixPoint(obj.Location.Row, obj.Location.Column);
						list.Add(cRef);
					}
					continue;
				}
				if (string.Compare(t, n) != 0) continue;
				ValmeTixReference fRef = new ValmeTixReference();
				fRef.NetworkId = Id;
				fRef.Location = new ValmeTixPoint(obj.Location.Row, obj.Location.Column);
				list.Add(fRef);
			}
			return list;
		}
		#endregion
		#region Aggiunta contatti e gestione
		/// <summary>
		/// With a selected object, ConnectObject splices the contact beside it and a refused
		/// connection returns null; with none, the contact is appended to the root. The new contact
		/// is selected and the layout recomputed before the event fires.
		/// </summary>
		public ValmeTixLDContact AddContact(ValmeTixLDObject selectedObj, bool before, bool parallel)
		{
			ValmeTixLDContact objC;
			
			objC = new ValmeTixLDContact();
			if (selectedObj != null)
			{
				if (!selectedObj.ConnectObject(objC, before, parallel))
				{
					return null;
				}
			}
			else
			{
				try
				{
					if (!Root.AddChild(objC)) return null;
				}
				catch
				{
					throw;
				}
			}
			this.SelectedObjects.Add(objC, true);
			CalculateObjectsPositions();
			RaiseNetworkModified(this);
			return objC;
		}
		/// <summary>
		/// Removing from a grouping block can collapse that block when one child remains.
		/// </summary>
		public bool RemoveContact(ValmeTixLDContact cnt)
		{
			if (cnt == null) return false;
			if (cnt.Parent == null) return false;
			
			cnt.Parent.RemoveChild(cnt);
			CalculateObjectsPositions();
			RaiseNetworkModified(this);
			return true;
		}
		#endregion
		#region Aggiunta e gestione coil
		/// <summary>
		/// Coils are appended to the outputs collection, so they take the row after the last
		/// output.
		/// </summary>
		public ValmeTixLDCoil AddCoil()
		{
			ValmeTixLDCoil objC;
			
			objC = new ValmeTixLDCoil();
			OutputsObjects.Add(objC);
			objC.ParentNetwork = this;
			
			CalculateObjectsPositions();
			RaiseNetworkModified(this);
			return objC;
		}
		
		public bool RemoveOutputObject(ValmeTixLDObject obj)
		{
			if (obj == null) return false;
			if (OutputsObjects.IndexOf(obj) < 0) return false;
			
			OutputsObjects.Remove(obj);
			CalculateObjectsPositions();
			RaiseNetworkModified(this);
			return true;
		}
		#endregion
		
		#region Aggiunta e gestione label
		public ValmeTixLDLabel AddLabel()
		{
			ValmeTixLDLabel objC;
			
			objC = new ValmeTixLDLabel();
			OutputsObjects.Add(objC);
			
			CalculateObjectsPositions();
			RaiseNetworkModified(this);
			return objC;
		}
		#endregion
		
		#region Aggiunta function bloks e gestione
		public ValmeTixLDFbBlock AddFunctionBlock(ValmeTixLDFbBlock blk)
		{
			if (!Root.AddChild(blk)) return null;
			this.SelectedObjects.Add(blk, true);
			CalculateObjectsPositions();
			RaiseNetworkModified(this);
			return blk;
		}
		#endregion
		#region Calcolo delle posizioni
		/// <summary>
		/// Lays out the input tree from row 0, or from row 1 when a Comment is set, and rebuilds
		/// Objects and LogicalObjects from scratch; Width and Height are the furthest Location plus
		/// Size of any drawable element. Outputs then stack one per row in column Width + 1 from
		/// the same start row, and Height grows to cover them. With two 1x1 contacts in series at
		/// (0,0) and (0,1), Width is 2, so three coils take column 3 in rows 0 to 2 and Height
		/// becomes 3.
		/// </summary>
		public virtual void CalculateObjectsPositions()
		{
			int row;
			int col;
			
			_objects.Clear();
			_logicalObjects.Clear();
			
			row = 0;
			col = 0;
			if (!string.IsNullOrEmpty(Comment)) row++;
			Root.CalculatePosition(ref row, ref col);
			// Prints the laid-out tree to the console on every layout.
			Root.Trace("");
			_height = 0;
			_width = 0;
			foreach(ValmeTixLDObject pbj in Objects)
			{
				ValmeTixPoint loc;
				
				loc = pbj.Location;
				if (_height < (loc.Row + pbj.Size.Row)) _height = loc.Row + pbj.Size.Row;
				if (_width < (loc.Column + pbj.Size.Column)) _width = loc.Column + pbj.Size.Column;
			}
			
			col = Width + 1;
			row = 0;
			if (!string.IsNullOrEmpty(Comment)) row++;
			foreach(ValmeTixLDObject pbj in OutputsObjects)
			{
				pbj.Location = new ValmeTixPoint(row, col);
				row++;
			}
			if (row > _height)
			{
				_height = row;
			}
		}
		#endregion
		
		#region Métodos IPxSerializable
		public override bool Serialize(PxXmlOutput output)
		{
			output.Node("Network");
			output.Attribute("Id", Id.ToString());
			output.Attribute("Label", Label);
			output.Within();
			output.Node("Comment").InnerText(Comment, true);
			
			this.Root.Serialize(output);
			output.Node("Outputs");
			output.Within();
			foreach(ValmeTixLDObject pbj in OutputsObjects)
			{
				pbj.Serialize(output);
			}
			output.EndWithin();
			output.EndWithin();
			
			return true;
		}
		/// <summary>
		/// Id and Label attributes are required, and a missing one throws.
		/// </summary>
		public override bool Deserialize(XmlNode node)
		{
			XmlAttribute aId;
			XmlAttribute aLabel;
			
			aId = node.Attributes["Id"];
			aLabel = node.Attributes["Label"];
			Id = Convert.ToInt32(aId.Value);
			Label = aLabel.Value;
			foreach(XmlNode pNode in node.ChildNodes)
			{
				if (pNode.Name == "Comment")
				{
					Comment = pNode.InnerText;
					continue;
				}
				if (pNode.Name == "Input")
				{
					ValmeTixLDObject pbj;
					
					// A loaded Input replaces the root the constructor made and gets the same
					// network link the constructor set on that root.
					pbj = ValmeTixLDObjectFactory.CreateObject(pNode.Name);
					if (pbj != null)
					{
						if (!pbj.Deserialize(pNode)) continue;
						((ValmeTixLDInputBlock)pbj).ParentNetwork = this;
						_root = pbj;
					}
					continue;
				}
				if (pNode.Name == "Outputs")
				{
					foreach(XmlNode pStNode in pNode.ChildNodes)
					{
						ValmeTixLDObject pbj;
						
						// Unknown output element names, and outputs that fail to load, are
						// skipped.
						pbj = ValmeTixLDObjectFactory.CreateObject(pStNode.Name);
						if (pbj == null) continue;
						if (!pbj.Deserialize(pStNode)) continue;
						this.OutputsObjects.Add(pbj);
					}
				}
			}
			CalculateObjectsPositions();
			return true;
		}
		#endregion
	}
}
