using System;
using System.Collections.Generic;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a editors collection and provides the SetProvider and FindEditor interface
    /// </summary>
    public class PxTreeListViewSubitemEditorCollection : List<IPxTreeListViewSubitemEditor>
    {
        /// <summary>
        /// Protected reference to the IPxTreeListViewSubitemEditorProvider instance
        /// </summary>
        protected IPxTreeListViewSubitemEditorProvider _provider = null;
        /// <summary>
        /// Gets or sets the IPxTreeListViewSubitemEditorProvider for this collection
        /// </summary>
        public IPxTreeListViewSubitemEditorProvider Provider
        {
            get
            {
                return _provider;
            }
            set
            {
                // Every editor already in the list gets the new provider. Add gives it to later
                // ones, so all editors share one provider.
                _provider = value;
                foreach (var item in this)
                    item.Provider = _provider;
            }
        }
        /// <summary>
        /// Add an editor to the collection
        /// </summary>
        /// <param name="ed">An IPxTreeListViewSubitemEditor instance</param>
        public new void Add(IPxTreeListViewSubitemEditor ed)
        {
            if (ed == null)
                return;
            // Null editors are ignored. The provider is set before the editor joins the list.
            ed.Provider = this.Provider;
            base.Add(ed);
        }
        /// <summary>
        /// Find an editor for an Type
        /// </summary>
        public IPxTreeListViewSubitemEditor FindEditor(Type typ)
        {
            // A null type returns the first editor. On an empty collection this indexer throws
            // ArgumentOutOfRangeException.
            if (typ == null)
                return this[0];

            // Matching needs the exact runtime type, so a subclass does not match its base type.
            // The first match wins, and no match gives null.
            foreach (var item in this)
                if (item.GetType() == typ)
                    return item;

            return null;
        }
        /// <summary>
        /// Return default editor
        /// </summary>
        /// <returns>The current default editor or the first editor in the list</returns>
        public IPxTreeListViewSubitemEditor GetDefaultEditor()
        {
            // An empty collection gives null here, unlike FindEditor(null).
            if (Count <= 0)
                return null;

            return this[0];
        }
    }
}
