/*
 * Keeps the pages of one PxPager in a dictionary keyed by name and tracks which page is shown. Add
 * places each new page hidden and docked inside the pager's controls, and gives it an id if it has
 * none. Navigation by name, instance or id all ends in the CurrentPage setter, which swaps
 * visibility and raises PageChanged with the old and new page. Pager must be set before any page
 * is added, and SendBrodcastCommand hands a command to the pages in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    public class PxPagesCollection : IEnumerable<PxPageBase>
    {
        protected PxPager _pager;
        protected PxPageBase _currentPage;
        private Dictionary<string, PxPageBase> _pages = new Dictionary<string, PxPageBase>();

        public PxPagesCollection()
        {
        }

        /// <summary>
        /// Restituisce il numero di pagine
        /// </summary>
        public int Count
        {
            get
            {
                return _pages.Count;
            }
        }

        /// <summary>
        /// Restituisce il pager che contiene la collection
        /// </summary>
        public PxPager Pager
        {
            get
            {
                return _pager;
            }
            set
            {
                _pager = value;
            }
        }

        /// <summary>
        /// Restituisce una pagina a partire dal nome
        /// </summary>
        public PxPageBase this[string name]
        {
            get
            {
                if (_pages.ContainsKey(name))
                    return _pages[name];

                throw new NullReferenceException("Pagina '" + name + "' non presente");
            }
        }

        public PxPageBase this[int id]
        {
            get
            {
                // Linear search. If ids repeat, whichever page the dictionary yields first is
                // returned.
                foreach (PxPageBase p in _pages.Values)
                {
                    if (p.Id == id)
                        return p;
                }

                throw new NullReferenceException("Pagina con ID:" + id + " non presente");
            }
        }

        /// <summary>
        /// Pagina correntemente attiva
        /// </summary>
        public virtual PxPageBase CurrentPage 
        {
            get
            {
                return _currentPage;
            }
            set
            {
                // The previous page is kept so the event can report both ends of the switch.
                // Assigning null only hides the current page.
                PxPageBase op = _currentPage;
                
                if (_currentPage != null)
                {
                    _currentPage.Visible = false;
                    _currentPage = null;
                }

                _currentPage = value;
                if (_currentPage != null)
                    _currentPage.Visible = true;

                RaisePageChanged(new PxPagerEventArgs(op, _currentPage));
            }
        }

        /// <summary>
        /// Returns the smallest non-negative id no page holds, rescanning every page for each
        /// candidate. With ids 0, 1 and 3 taken, 0 and 1 are found, 2 is not, so 2 is returned.
        /// With no pages the result is 0.
        /// </summary>
        private int GetFirstFreeId()
        {
            int id = 0;
            bool f = false;
            
            while (true)
            {
                f = false;
                foreach (PxPageBase p in _pages.Values)
                {
                    if (p.Id == id)
                    {
                        f = true;
                        break;
                    }
                }
                if(f)
                    id++;
                else
                    break;
            }

            return id;
        }

        /// <summary>
        /// Aggiunge una nuova pagina
        /// </summary>
        public virtual void Add(PxPageBase page)
        {
            if (page == null)
                throw new NullReferenceException("Oggetto pagina non valido");

            Add(page.Name, page);
        }

        /// <summary>
        /// Aggiunge una nuova pagina
        /// </summary>
        public virtual void Add(string name, PxPageBase page)
        {
            // Each rejection here returns silently: no pager, a null page, an empty name, a name
            // already used, or a page already stored under another name.
            if (Pager == null)
                return;
            
            if (page == null)
                return;

            if (String.IsNullOrEmpty(name))
                return;

            if (_pages.ContainsKey(name))
                return;

            if (_pages.ContainsValue(page))
                return;

            // Pages start hidden, and only the CurrentPage setter makes one visible.
            page.Visible = false;

            if (page.Id < 0)
                page.Id = GetFirstFreeId();
            
            Pager.Controls.Add(page);
            page.Location = new Point(0, 0);
            page.Size = Pager.Size;
            // Fill makes the page follow the pager's client area from now on, after any resize.
            page.Dock = DockStyle.Fill;
            
            _pages.Add(name, page);
            
            // Init runs after the page is parented and registered, so it can already use Pager and
            // DataManager.
            page.Init();
        }

        /// <summary>
        /// Attiva la pagina a partire dal nome
        /// </summary>
        public virtual void GotoPage(string name)
        {
            if (!_pages.ContainsKey(name))
                throw new NullReferenceException("Pagina '" + name + "' non presente");

            PxPageBase p = _pages[name];
            
            // Add rejects null pages and is the only place that stores entries, so this check
            // guards a case the collection does not create itself.
            if (p == null)
                throw new NullReferenceException("Oggetto pagina '" + name + "' non valido");

            CurrentPage = p;
        }

        /// <summary>
        /// Attiva la pagina
        /// </summary>
        public virtual void GotoPage(PxPageBase page)
        {
            // Membership is checked by instance, not by name.
            if (!_pages.ContainsValue(page))
                throw new NullReferenceException("Pagina non presente");

            CurrentPage = page;
        }

        /// <summary>
        /// Attiva la pagina a partire dall'ID
        /// </summary>
        public virtual void GotoPage(int id)
        {
            // The first page whose Id matches becomes current. With no match, the current page is
            // left unchanged and an exception is thrown.
            foreach(PxPageBase p in _pages.Values)
            {
                if (p.Id == id)
                {
                    CurrentPage = p;
                    return;
                }
            }
            throw new NullReferenceException("Pagina con ID:" + id + " non presente");
        }

        /// <summary>
        /// Invia il comando a tutte le pagine
        /// </summary>
        public virtual bool SendBrodcastCommand(int cmd, object par)
        {
            // Pages are asked one by one, and the loop stops at the first that returns false, so
            // later pages never see the command. An empty collection returns true.
            foreach (PxPageBase p in _pages.Values)
            {
                if (!p.MenageCommand(cmd, par))
                    return false;
            }

            return true;
        }

        #region Eventi
        public event PageChanged PageChanged;
        protected void RaisePageChanged(PxPagerEventArgs e)
        {
            if (PageChanged != null)
                PageChanged(this, e);
        }
        #endregion


        #region IEnumerable Members

        public IEnumerator<PxPageBase> GetEnumerator()
        {
            return _pages.Values.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return _pages.Values.GetEnumerator();
        }

        #endregion
    }
}
