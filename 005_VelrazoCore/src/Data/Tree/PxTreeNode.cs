using System;

namespace Velrazo.Core.Data.Tree
{
    /// <summary>
    /// Singolo nodo appartenente ad una struttura dati
    /// </summary>
    public class PxTreeNode
    {
        #region Constructor

        /// <summary>
        /// Inizializzazione predefinita
        /// </summary>
        public PxTreeNode()
        {
            // Links the collection back to this node so that added children can learn their
            // parent.
            _childs.Parent = this;
        }

        #endregion

        #region Public Properties

        protected PxTreeNode _parent = null;

        /// <summary>
        /// Porprietà per l'accesso al parente ( null se è un root )
        /// </summary>
        public PxTreeNode Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        protected PxTreeNodesCollection _childs = new PxTreeNodesCollection();

        /// <summary>
        /// Propietà per accedere alla lista di figli
        /// </summary>
        public PxTreeNodesCollection Childs
        {
            get { return _childs; }
        }

        /// <summary>
        /// impostare il tag del nodo
        /// </summary>
        public Object Tag
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Valuta un nodo e tutti i suoi figli
        /// </summary>
        /// <param name="obj">parametro di valutazione oggetto</param>
        /// <returns>valore booleano risultanti dalla valutazione</returns>
        public virtual bool DoEvaluate(Object obj)
        {
            // Stops at the first child that returns false; a leaf returns true.
            foreach (PxTreeNode child in Childs)
            {
                if (!child.DoEvaluate(obj)) { return false; }
            }
            return true;
        }

        public virtual PxTreeNode FindNodeFromData(object data)
        {
            // Tags are compared by reference, so equal boxed values or copied strings are not
            // found. Search is depth-first in pre-order, returning the first match.
            if (Tag == data) { return this; }

            foreach (PxTreeNode child in Childs)
            {
                PxTreeNode node = child.FindNodeFromData(data);
                if (node != null) { return node; }
            }

            return null;
        }
        #endregion
    }
}
