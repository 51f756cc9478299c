using System.Windows.Forms;
using System.Drawing.Design;
using System;

namespace Velrazo.Forms.PropertyGrid
{
    /// <summary>
    /// Estende il componente PropertyGrid in modo da poter internazionalizzare il testo
    /// dei nomi e delle descrizioni delle proprietà associate.
    /// </summary>
    public class PxPropertyGrid : System.Windows.Forms.PropertyGrid
    {
        /// <summary>
        /// Inizializza una nuova istanza di PxPropertyGrid.
        /// </summary>
        public PxPropertyGrid()
        {
            // Double buffering cuts flicker when the grid repaints.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// Restituisce o imposta l'oggetto della cui proprietà viene visualizzata e fornita
        /// la proprietà PropertyGrid.
        /// </summary>
        public new object SelectedObject
        {
            get
            {
                return base.SelectedObject;
            }
            set
            {
                // Null clears the grid here directly, without the HookEvents(false) pass that
                // UpdateDataObject would make.
                if (value == null)
                {
                    base.SelectedObject = null;
                    return;
                }
                UpdateDataObject(value);
            }
        }


        /// <summary>
        /// Each non-null call runs HookEvents(true) again; the edit control's DoubleClick keeps a
        /// single handler, so MenageDoubleClick runs once per double-click.
        /// </summary>
        protected virtual void UpdateDataObject(object obj)
        {
            if (obj == null)
            {
                base.SelectedObject = null;
                Refresh();
                HookEvents(false);
                return;
            }
            base.SelectedObject = obj;
            Refresh();
            HookEvents(true);
        }

        /// <summary>
        /// Controlla la gestione dell'evento di doppio click
        /// </summary>
        protected virtual void HookEvents(bool connect)
        {
            // PropertyGridView and its nested GridViewEdit are internal to Windows Forms, so they
            // are matched by type name; only these two levels are searched.
            foreach (Control _control in Controls)
            {
                if (_control.GetType().ToString() == "System.Windows.Forms.PropertyGridInternal.PropertyGridView")
                {
                    foreach (Control _childControl in _control.Controls)
                    {
                        if (_childControl.GetType().ToString() == "System.Windows.Forms.PropertyGridInternal.PropertyGridView+GridViewEdit")
                        {
                            _childControl.DoubleClick -= This_DoubleClick;
                            if (connect)
                                _childControl.DoubleClick += This_DoubleClick;
                        }
                    }
                }
            }
        }

        private void This_MouseClick( object sender, MouseEventArgs e )
        {
            MenageClick( sender, e );
        }

        /// <summary>
        /// Forwards double-clicks in the edit field to MenageDoubleClick, which does nothing unless
        /// a subclass overrides it.
        /// </summary>
        private void This_DoubleClick( object sender, EventArgs e )
        {
            MenageDoubleClick( sender, e );
        }

        protected virtual void MenageClick( object sender, MouseEventArgs e )
        {
        }

        /// <summary>
        /// Gestisce l'evento di doppio click
        /// </summary>
        protected virtual void MenageDoubleClick( object sender, EventArgs e )
        {
        }
    }
}
