/*
 * Child list of a ladder node that keeps each member's Parent and ParentNetwork in step with the
 * collection and renumbers member Ids to their positions after each Add, Insert and Remove.
 * Setting Parent or ParentNetwork also updates every current member.
 */
using System;
using System.Collections.Generic;
using Velrazo.Core.Xml;

namespace ValmeTix.Data.Graphic.LD
{
	public class ValmeTixLDObjectsCollection : System.Collections.Generic.IEnumerable<ValmeTixLDObject>
	{
		protected ValmeTixLDObject _parent;
		protected ValmeTixLDNetwork _parentNetwork;
		protected List<ValmeTixLDObject> _list = new List<ValmeTixLDObject>();
		
		public ValmeTixLDObjectsCollection()
		{
		}
		public ValmeTixLDObject this[int id]
		{
			get
			{
				// Out-of-range indexes throw ValmeTixException instead of the list's own
				// exception.
				if (id < 0) throw new ValmeTixException("Index out of range");
				if (id >= Count) throw new ValmeTixException("Index out of range");
				return _list[id];
			}
			set
			{
				if (id < 0) throw new ValmeTixException("Index out of range");
				if (id >= Count) throw new ValmeTixException("Index out of range");
				_list[id] = value;
			}
		}
		public ValmeTixLDObject Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
				foreach (ValmeTixLDObject obj in this)
				{
					obj.Parent = _parent;
				}
			}
		}
		public ValmeTixLDNetwork ParentNetwork
		{
			get
			{
				return _parentNetwork;
			}
			set
			{
				_parentNetwork = value;
				foreach (ValmeTixLDObject obj in this)
				{
					obj.ParentNetwork = _parentNetwork;
				}
			}
		}
		public int Count { get { return _list.Count; } }
		public ValmeTixLDObject Add(ValmeTixLDObject obj)
		{
			_list.Add(obj);
			obj.Parent = Parent;
			obj.ParentNetwork = ParentNetwork;
			ReorderIds();
			return obj;
		}
		public ValmeTixLDObject Insert(int idx, ValmeTixLDObject obj)
		{
			// Any index outside 0 to Count-1 appends instead of throwing, so inserting at Count or
			// at -1 adds at the end.
			if (idx < 0 || idx >= Count)
			{
				_list.Add(obj);
			}
			else
			{
				_list.Insert(idx, obj);
			}
			
			obj.Parent = Parent;
			obj.ParentNetwork = ParentNetwork;
			ReorderIds();
			return obj;
		}
		public bool Remove(ValmeTixLDObject obj)
		{
			if (!_list.Contains(obj)) return false;
			bool outVal = _list.Remove(obj);
			// A removed object loses both links, so an object moved to another collection must be
			// removed before it is added there.
			obj.Parent = null;
			obj.ParentNetwork = null;
			ReorderIds();
			return outVal;
		}
		public void Clear()
		{
			// Clear detaches every member but leaves their Ids as they were.
			foreach (ValmeTixLDObject obj in this)
			{
				obj.Parent = null;
				obj.ParentNetwork = null;
			}
			_list.Clear();
		}
		public int IndexOf(ValmeTixLDObject obj)
		{
			if (!_list.Contains(obj)) return -1;
			return _list.IndexOf(obj);
		}
		/// <summary>
		/// Ids become 0, 1, 2 in list order, so an object's Id is its current index among its
		/// siblings and changes whenever siblings are added or removed.
		/// </summary>
		protected void ReorderIds()
		{
			int idx;
			
			idx = 0;
			foreach(ValmeTixLDObject obj in this)
			{
				obj.Id = idx;
				idx++;
			}
		}
		
		
		
		#region IEnumerable<ValmeTixLDObject> Members
		public IEnumerator<ValmeTixLDObject> GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		#endregion
		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		#endregion
	}
}
