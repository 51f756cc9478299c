/*
 * Ordered list of POUs that refuses duplicate instances and raises POUAdded and POURemoved when
 * Add or Remove changes the list. Serialize writes the POUs inside a POUDatas element. Deserialize
 * rebuilds the list from such an element through ValmeTixPOUFactory and raises POUAdded for each
 * rebuilt POU.
 */
using System;
using System.Collections.Generic;
using Velrazo.Core.Xml;
using System.Xml;

namespace ValmeTix.Data
{
    public class ValmeTixPOUCollection : IEnumerable<ValmeTixPOU>
    {
        protected List<ValmeTixPOU> _list = new List<ValmeTixPOU>();

        public ValmeTixPOUCollection()
        {
        }

        public ValmeTixPOU this[int idx]
        {
            get
            {
                // Out-of-range indexes throw IndexOutOfRangeException. The setter raises no events
                // and does not check for duplicates.
                if (idx < 0 || idx >= _list.Count)
                    throw new IndexOutOfRangeException();
                return _list[idx];
            }
            set
            {
                if (idx < 0 || idx >= _list.Count)
                    throw new IndexOutOfRangeException();
                _list[idx] = value;
            }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Empties the list without raising POURemoved.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
        }

        public void Add(ValmeTixPOU pou)
        {
            // An instance already in the list is ignored and raises no event.
            if (_list.Contains(pou))
                return;
            _list.Add(pou);
            RaisePOUAdded(new ValmeTixDataEventArgs(pou));
        }

        public bool Remove(ValmeTixPOU pou)
        {
            // A POU that is not in the list returns false without an event.
            if (!_list.Contains(pou))
                return false;
            bool ok = _list.Remove(pou);
            RaisePOURemoved(new ValmeTixDataEventArgs(pou));
            return ok;
        }

        public ValmeTixPOU Find(string name)
        {
            // Returns the first POU whose name matches exactly, with an ordinal and case-sensitive
            // comparison, or null.
            foreach (ValmeTixPOU obj in _list)
                if (obj.Name == name)
                    return obj;
            return null;
        }

        public bool Serialize(PxXmlOutput output)
        {
            output.Node("POUDatas").Within();
            foreach (ValmeTixPOU obj in _list)
                obj.Serialize(output);
            output.EndWithin();
            return true;
        }

        public bool Deserialize(XmlNode node)
        {
            // Any other element is ignored, the list is left untouched, and the method still
            // returns true.
            if (node.Name != "POUDatas")
                return true;
            this.Clear();
            foreach (XmlNode n in node.ChildNodes)
            {
                ValmeTixPOU pou = ValmeTixPOUFactory.CreatePOUFromNode(n);
                // Nodes that the factory cannot map to a class are skipped.
                if (pou != null)
                {
                    Add(pou);
                }
            }

            return true;
        }

        public event POUAdded POUAdded;
        protected void RaisePOUAdded(ValmeTixDataEventArgs e)
        {
            if (POUAdded != null)
                POUAdded(this, e);
        }

        public event POURemoved POURemoved;
        protected void RaisePOURemoved(ValmeTixDataEventArgs e)
        {
            if (POURemoved != null)
                POURemoved(this, e);
        }

        #region IEnumerable Members

        public IEnumerator<ValmeTixPOU> GetEnumerator()
        {
            // The cast boxes the list's struct enumerator into the interface.
            return (IEnumerator<ValmeTixPOU>) this._list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        #endregion
    }
}
