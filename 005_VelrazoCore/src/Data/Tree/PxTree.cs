using System;
using System.Collections.Generic;

namespace Velrazo.Core.Data.Tree
{
    /// <summary>
    /// General class to support tree
    /// </summary>
    public class PxTree
    {
        #region Constructor

        public PxTree()
        {
        }
        #endregion

        #region Public Properties

        protected PxTreeNode _root = null;

        /// <summary>
        /// It's the root of tree
        /// </summary>
        public PxTreeNode Root
        {
            get { return _root; }
            set { _root = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Cancella tutto il contenuto dell'albero
        /// riportandolo allo stato iniziale
        /// </summary>
        public virtual void Clear()
        {
            // The Root setter is used so that an override in a derived class also runs.
            Root = null;

            this.RaiseCleared(new PxTreeEventArgs());
        }

        public virtual PxTreeNode AddNode(PxTreeNode parent)
        {
            if (parent != null)
            {
                PxTreeNode node = new PxTreeNode();
                // The node is added through the parent's child collection, which is expected to
                // set its Parent. The node is attached under the given parent, never as root.
                parent.Childs.Add(node);
                this.RaiseNodeAdded(new PxTreeEventArgs(node));
                return node;
            }
            return null;
        }

        public virtual bool RemoveNode(PxTreeNode node, bool removeParent)
        {
            if (node == null) { return false; }

            PxTreeNode parent = node.Parent;
            if (parent == null)
            {
                // A parentless node is removed only if it is the root. A detached node gives
                // false.
                if (this._root == node)
                {
                    this._root = null;
                    this.RaiseNodeRemoved(new PxTreeEventArgs(node));
                    return true;
                }
                return false;
            }

            if (parent.Childs.Remove(node))
            {
                // When at most one sibling is left, a parent below the root is collapsed and its
                // only child (if any) moves up to the grandparent; a root parent stays.
                if ((parent.Childs.Count <= 1) && (removeParent))
                {
                    PxTreeNode oldParent = parent.Parent;
                    if (oldParent == null)
                    {
                        // oldParent is null here, so this compares the root with null and only
                        // matches an empty tree.
                        if (this._root == oldParent)
                        {
                            this._root = null;
                            this.RaiseNodeRemoved(new PxTreeEventArgs(oldParent));
                            return true;
                        }
                    }
                    else
                    {
                        if (parent.Childs.Count == 1)
                        {
                            PxTreeNode only = parent.Childs[0];
                            oldParent.Childs.Add(only);
                        }
                        oldParent.Childs.Remove(parent);
                        this.RaiseNodeRemoved(new PxTreeEventArgs(parent));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Valuta lo stato del nodo corrente e tutti i sottonodi
        /// </summary>
        /// <param name="obj">dato utile per la valutazione per non complicare la struttura esterna nels ua valutazione</param>
        /// <returns></returns>
        public virtual bool DoEvaluate(Object obj)
        {
            if (Root == null) { return false; }

            // The evaluation is true only when every node below the root returns true.
            return Root.DoEvaluate(obj);
        }

        public virtual PxTreeNode FindNodeFromData(object data)
        {
            if (Root == null) { return null; }

            return Root.FindNodeFromData(data);
        }
        #endregion

        #region Events
        public event NodeAdded NodeAdded;
        protected void RaiseNodeAdded(PxTreeEventArgs e)
        {
            if (NodeAdded != null) { NodeAdded(this, e); }
        }

        public event NodeRemoved NodeRemoved;
        protected void RaiseNodeRemoved(PxTreeEventArgs e)
        {
            if (NodeRemoved != null) { NodeRemoved(this, e); }
        }

        public event NodeModified NodeModified;

        protected void RaiseNodeModified(PxTreeEventArgs e)
        {
            if (NodeModified != null) { NodeModified(this, e); }
        }

        public event Cleared Cleared;
        protected void RaiseCleared(PxTreeEventArgs e)
        {
            if (Cleared != null) { Cleared(this, e); }
        }
        #endregion
    }

    #region ManagerEventArgs
    /// <summary>
    /// La classe per il trasferimento dei dati nelle notifiche degli eventi nella struttura dati
    /// di tipo albero
    /// </summary>
    public class PxTreeEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// Costruttore al dafult
        /// </summary>
        public PxTreeEventArgs() : this(null) { }

        /// <summary>
        /// costruttore con argomenti dell'evento
        /// </summary>
        /// <param name="node">Il Nodo Coinvolto</param>
        public PxTreeEventArgs(PxTreeNode node)
        {
            // Left null for Cleared events.
            Node = node;
        }
        #endregion

        #region Public Properties

        public PxTreeNode Node
        {
            get;
            set;
        }
        #endregion
    }
    #endregion
}
