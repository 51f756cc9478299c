using System;
using System.Windows.Forms;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines delegate for ColumnClicked
    /// </summary>
    /// <param name="sender">Who has sent the message</param>
    /// <param name="e">arguments</param>
    public delegate void ColumnClicked(Object sender, PxTreeListViewEventArgs e);
    /// <summary>
    /// This is base class for all PxTreeListView events
    /// </summary>
    /// <remarks>
    /// Most of event give te item and sub item index, so we can pass that information in the event.
    /// </remarks>
    public class PxTreeListViewEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        public PxTreeListViewEventArgs()
            : this(-1, -1)
        {
        }
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="idItem">Item index</param>
        public PxTreeListViewEventArgs(Int32 idItem)
            : this(idItem, -1)
        {
        }
        /// <summary>
        /// Constructs an event instance
        /// </summary>
        /// <param name="idItem">Item index</param>
        /// <param name="idSubItem">Sub item index</param>
        public PxTreeListViewEventArgs(Int32 idItem, Int32 idSubItem)
        {
            // -1 means no item or no sub item. IdColumn always starts at -1 and Cancel at false,
            // and the raiser sets them. OldText, NewText and Tag stay null unless set. The control
            // editor fills them when an edit ends.
            IdItem = idItem;
            IdSubItem = idSubItem;
            Cancel = false;
            IdColumn = -1;
        }
        /// <summary>
        /// Allow special operation cancel
        /// </summary>
        public Boolean Cancel
        {
            set;
            get;
        }
        //
        // dados do evento
        //

        /// <summary>
        /// Index da coluna
        /// </summary>
        public Int32 IdColumn
        {
            set;
            get;
        }
        /// <summary>
        /// Index do item corrente
        /// </summary>
        public Int32 IdItem
        {
            set;
            get;
        }
        /// <summary>
        /// Index do sub item corrente
        /// </summary>
        public Int32 IdSubItem
        {
            set;
            get;
        }
        /// <summary>
        /// Texto anterior
        /// </summary>
        public String OldText
        {
            // Read together with NewText: the control editor sets both only when the edited text
            // differs from the old text.
            set;
            get;
        }
        /// <summary>
        /// Novo texto
        /// </summary>
        public String NewText
        {
            set;
            get;
        }
        /// <summary>
        /// Dado do usuário
        /// </summary>
        public Object Tag
        {
            set;
            get;
        }
    }
}
