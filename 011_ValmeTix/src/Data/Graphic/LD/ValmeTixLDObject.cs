/*
 * Base for every ladder node: a tree link to its parent and children, a link to the owning
 * network, and a grid Location and Size that layout fills in. Objects start at (0,0) with a 1x1
 * Size. Grouping blocks set IsLogical, so layout files them apart from drawable elements and Trace
 * prints only their children.
 */
using System;
using System.Collections.Generic;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDObject : ValmeTixObject
	{
		protected LDObjectType _ldType;
		protected bool _isLogical;
		/// <summary>
		/// Its Parent is this object, so any child added through it gets this object as Parent.
		/// </summary>
		protected ValmeTixLDObjectsCollection _childs = new ValmeTixLDObjectsCollection();
		
		public ValmeTixLDObject():base()
		{
			_childs.Parent = this;
			_isLogical = false;
			Location = new ValmeTixPoint(0, 0);
			Size = new ValmeTixPoint(1, 1);
		}
		public ValmeTixLDObject Parent { get; set; }
		public ValmeTixLDNetwork ParentNetwork { get; set; }
		public object TopParent { get; set; }
		public ValmeTixLDObjectsCollection Childs { get { return _childs; } }
		public LDObjectType LDType { get { return _ldType; } }
		public bool IsLogical { get { return _isLogical; } }
		public ValmeTixPoint Location { get; set; }
		public ValmeTixPoint Size { get; set; }
		
		public virtual bool AddChild(ValmeTixLDObject obj)
		{
			Childs.Add(obj);
			return true;
		}
		public virtual bool AddChild(int idx, ValmeTixLDObject obj)
		{
			Childs.Insert(idx, obj);
			return true;
		}
		public virtual bool RemoveChild(ValmeTixLDObject obj)
		{
			if (_childs.IndexOf(obj) < 0) return false;
			_childs.Remove(obj);
			return true;
		}
		public virtual bool ConnectObject(ValmeTixLDObject obj, bool before, bool parallel)
		{
			return false;
		}
		/// <summary>
		/// Tries the direct network link first, then walks up the Parent chain; at the root it
		/// returns TopParent, which for the Input block is the network.
		/// </summary>
		public virtual object GetParentNetwork()
		{
			if (ParentNetwork != null)
			{
				return ParentNetwork;
			}
			if (Parent == null) return TopParent;
			return Parent.GetParentNetwork();
		}
		#region Calcolo delle posizioni
		public virtual bool CalculatePosition(ref int r, ref int c)
		{
			return false;
		}
		#endregion
		public virtual void Trace(string indent)
		{
			if (!IsLogical)
			{
				Console.Write(indent + GetType().ToString() + " Name:" + Name);
				Console.WriteLine(" Pos:" + Location.Row.ToString() + "," + Location.Column.ToString());
			}
			
			string nInd;
			
			nInd = indent + "  ";
			foreach(ValmeTixLDObject pbj in Childs)
			{
				pbj.Trace(nInd);
			}
		}
	}
}
