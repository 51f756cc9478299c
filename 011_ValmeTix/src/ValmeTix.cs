/*
 * Shared building blocks: event argument types, a row/column point, an exception type, a reference
 * record, a serializer base whose methods do nothing, and a generic collection. The collection
 * wraps a List, rejects duplicates, and rejects null on Add, Insert and Remove. After every add,
 * insert, replace or remove it first calls the ReorderIds hook and then raises an event carrying
 * the item in Tag. Clear skips the hook and raises its own event with null arguments.
 */
using System;
using ValmeTix;
using ValmeTix.Data;
using System.Collections.Generic;
using VTB2.Debugger;

namespace ValmeTix
{
    public class ValmeTixEventArgs : EventArgs
    {
        public ValmeTixEventArgs()
        {
        }
    }

    public class ValmeTixDataEventArgs : EventArgs
    {
        public ValmeTixDataEventArgs()
        {
            POU = null;
            Tag = null;
        }

        public ValmeTixDataEventArgs(ValmeTixPOU pou)
        {
            POU = pou;
            Tag = null;
        }

        /// <summary>
        /// Overloads are resolved on the static type: new ValmeTixDataEventArgs(null) binds to the
        /// POU overload and leaves Tag null, while a POU passed as object lands in Tag.
        /// </summary>
        public ValmeTixDataEventArgs(object obj)
        {
            POU = null;
            Tag = obj;
        }

        public ValmeTixPOU POU { get; set; }
        public object Tag { get; set; }
    }

    public class ValmeTixEditorEventArgs : EventArgs
    {
        public ValmeTixEditorEventArgs() : this(0, "")
        {

        }

        public ValmeTixEditorEventArgs(int id) : this(id, "")
        {

        }

        public ValmeTixEditorEventArgs(string str) : this(0, str)
        {

        }

        /// <summary>
        /// The other constructors chain here, with 0 and an empty string as defaults.
        /// </summary>
        public ValmeTixEditorEventArgs(int id, string str)
        {
            CmdId = id;
            Text = str;
        }

        public int CmdId { get; set; }
        public string Text { get; set;}
    }

    public class ValmeTixPoint
    {
        public ValmeTixPoint()
        {
        }

        public ValmeTixPoint(int r, int c)
        {
            Row = r;
            Column = c;
        }

        /// <summary>
        /// Copies the two coordinates; a null p throws NullReferenceException.
        /// </summary>
        public ValmeTixPoint(ValmeTixPoint p)
        {
            Row = p.Row;
            Column = p.Column;
        }

        public int Row { get; set; }
        public int Column { get; set; }
    }

    public class ValmeTixCollection<T> : IEnumerable<T>
    {
        /// <summary>
        /// The backing store and the collection's only state; subclasses can reach it directly
        /// because it is protected.
        /// </summary>
        protected List<T> _list = new List<T>();

        public ValmeTixCollection()
        {
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public T this[int idx]
        {
            get
            {
                if (idx < 0 || idx >= _list.Count)
                {
                    throw new IndexOutOfRangeException();
                }

                return _list[idx];
            }

            set
            {
                if (idx < 0 || idx >= _list.Count)
                {
                    throw new IndexOutOfRangeException();
                }

                // The duplicate check covers every slot, so storing the item already at idx back
                // into idx also throws.
                if (_list.Contains(value))
                {
                    throw new ValmeTixException("Object already exist");
                }

                // The replaced item gets no ObjectRemoved event; only ObjectAdded is raised, for
                // the new item.
                _list[idx] = value;
                ReorderIds();
                RaiseObjectAdded(value);
            }
        }

        public bool Contains(T obj)
        {
            return _list.Contains(obj);
        }

        /// <summary>
        /// Compares with the virtual AreSameObjects, not with Equals as Contains does. Because the
        /// base version always returns false, this class on its own returns -1 for every item.
        /// </summary>
        public int IndexOf(T obj)
        {
            int i = 0;
            foreach (var lobj in this)
            {
                if (AreSameObjects(lobj, obj))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        public virtual void Add(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException();
            }

            if (_list.Contains(obj))
            {
                throw new ValmeTixException("Object already exist");
            }

            _list.Add(obj);
            // The list is changed and ReorderIds has run before ObjectAdded fires, so handlers see
            // the updated state.
            ReorderIds();
            RaiseObjectAdded(obj);
        }

        public virtual void Insert(int idx, T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException();
            }

            if (_list.Contains(obj))
            {
                throw new ValmeTixException("Object already exist");
            }

            // idx must name an existing slot, so idx == Count is rejected: with 3 items Insert(3,
            // x) throws, and Insert on an empty collection always throws. Use Add to append.
            if (idx < 0 || idx >= Count)
            {
                throw new IndexOutOfRangeException();
            }

            _list.Insert(idx, obj);
            ReorderIds();
            RaiseObjectAdded(obj);
        }

        public virtual bool Remove(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException();
            }

            // A missing item throws instead of returning false.
            if (!_list.Contains(obj))
            {
                throw new ValmeTixException("The object is not in list");
            }

            bool removed = _list.Remove(obj);
            if (removed)
            {
                ReorderIds();
                RaiseObjectRemoved(obj);
            }

            return removed;
        }

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        public virtual bool RemoveAt(int idx)
        {
            if (idx < 0 || idx >= Count)
            {
                throw new IndexOutOfRangeException();
            }
            
            T obj = _list[idx];

            _list.RemoveAt(idx);
            ReorderIds();
            RaiseObjectRemoved(obj);

            return true;
        }

        /// <summary>
        /// Unlike the other mutators, Clear makes no ReorderIds call and raises no per-item events;
        /// ObjectAllRemoved fires even when the list was already empty.
        /// </summary>
        public virtual void Clear()
        {
            _list.Clear();
            RaiseObjectAllRemoved();
        }

        protected virtual void ReorderIds()
        {
        }

        /// <summary>
        /// Override this to give IndexOf an identity rule.
        /// </summary>
        protected virtual bool AreSameObjects(T a, T b)
        {
            return false;
        }

        public event ObjectAdded ObjectAdded;
        protected void RaiseObjectAdded(T obj)
        {
            if (ObjectAdded != null)
            {
                // The item goes in Tag, and POU stays null.
                ObjectAdded(this, new ValmeTixDataEventArgs((object)obj));
            }
        }

        public event ObjectRemoved ObjectRemoved;
        protected void RaiseObjectRemoved(T obj)
        {
            if (ObjectRemoved != null)
            {
                ObjectRemoved(this, new ValmeTixDataEventArgs((object)obj));
            }
        }

        public event ObjectAllRemoved ObjectAllRemoved;
        protected void RaiseObjectAllRemoved()
        {
            if (ObjectAllRemoved != null)
            {
                // Handlers receive null event arguments.
                ObjectAllRemoved(this, null);
            }
        }

        public virtual IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    public class ValmeTixException : Exception
    {
        public ValmeTixException() : base()
        {
        }

        public ValmeTixException(string message) : base(message)
        {
        }

        public ValmeTixException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ValmeTixReference
    {
        public ValmeTixReference()
        {
        }

        public int NetworkId { get; set; }
        /// <summary>
        /// Location has no default and stays null until it is set.
        /// </summary>
        public ValmeTixPoint Location { get; set; }
        public int Lenght { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Plain list with no change events, unlike ValmeTixCollection.
    /// </summary>
    public class ValmeTixReferencesCollection : List<ValmeTixReference>
    {
        public ValmeTixReferencesCollection()
        {
        }
    }

    /// <summary>
    /// The base versions return false without touching the file or the project; they are virtual,
    /// so a subclass can supply the format.
    /// </summary>
    public class ValmeTixSerializer
    {
        public ValmeTixSerializer()
        {
        }

        public virtual bool Serialize(string filename, ValmeTixProject prj)
        {
            return false;
        }

        public virtual bool Deserialize(string filename, ValmeTixProject prj)
        {
            return false;
        }
    }
}
