/*
 * Hosts a set of pages and shows one at a time, leaving storage and visibility to a
 * PxPagesCollection that Init links back to this pager. Every page switch goes through GotoPage,
 * which first raises PageChanging so a handler can set Cancel and stop the switch, and then asks
 * the collection to change page. The collection reports each change through its own PageChanged,
 * which the pager re-raises, and GotoPage then raises PageChanged once more with the args it
 * passed to PageChanging. DataManager is an opaque object that hosted pages read back through
 * their parent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    public class PxPager : UserControl
    {
        protected object _dataManager;
        private IContainer components;
        protected PxPagesCollection _pages = new PxPagesCollection();

        public PxPager()
        {
            InitializeComponent();
            // Init must run before any page is added, because the collection ignores Add while its
            // Pager is unset.
            Init();
        }

        public virtual PxPageBase CurrentPage
        {
            get
            {
                return _pages.CurrentPage;
            }
            set
            {
                _pages.CurrentPage = value;
            }
        }

        public PxPagesCollection Pages
        {
            get
            {
                return _pages;
            }
        }

        public object DataManager
        {
            get
            {
                return _dataManager;
            }
            set
            {
                _dataManager = value;
            }
        }

        public virtual void Init()
        {
            _pages.Pager = this;
            _pages.PageChanged += new PageChanged(Pages_PageChanged);
        }

        #region Pagine
        public virtual void AddPage(PxPageBase page)
        {
            // The page's Name is its key, so a page with an empty or already used Name is skipped
            // without error. PageAdded is still raised, with args that carry no page.
            _pages.Add(page.Name, page);
            PxPagerEventArgs a = new PxPagerEventArgs();
            RaisePageAdded(a);
        }

        public virtual void GotoPage(string name)
        {
            PxPagerEventArgs a = new PxPagerEventArgs();
            // These args carry no Page or NewPage, so handlers can only decide whether to cancel.
            RaisePageChanging(a);

            if (a.Cancel)
                return;
            
            _pages.GotoPage(name);
            RaisePageChanged(a);
        }

        public virtual void GotoPage(PxPageBase page)
        {
            PxPagerEventArgs a = new PxPagerEventArgs();
            RaisePageChanging(a);

            if (a.Cancel)
                return;

            _pages.GotoPage(page);
            RaisePageChanged(a);
        }

        public virtual void GotoPage(int id)
        {
            PxPagerEventArgs a = new PxPagerEventArgs();
            RaisePageChanging(a);

            if (a.Cancel)
                return;

            // An unknown id makes the collection throw, after PageChanging has already been
            // raised.
            _pages.GotoPage(id);
            RaisePageChanged(a);
        }
        #endregion

        #region Eventi
        public event PageAdded PageAdded;
        protected void RaisePageAdded(PxPagerEventArgs e)
        {
            if (PageAdded != null)
                PageAdded(this, e);
        }

        public event PageChanging PageChanging;
        protected void RaisePageChanging(PxPagerEventArgs e)
        {
            if (PageChanging != null)
                PageChanging(this, e);
        }

        public event PageChanged PageChanged;
        protected void RaisePageChanged(PxPagerEventArgs e)
        {
            if (PageChanged != null)
                PageChanged(this, e);
        }
        #endregion

        #region Event Handlers
        private void Pages_PageChanged(object sender, PxPagerEventArgs e)
        {
            RaisePageChanged(e);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.BackColor = Color.Transparent;
            this.Name = "PxPager";
            this.ResumeLayout(false);
        }
    }

    public class PxPagerEventArgs : EventArgs
    {
        public PxPagerEventArgs() : this(null, null) { }
        public PxPagerEventArgs(PxPageBase page) : this(page, null) { }
        public PxPagerEventArgs(PxPageBase Page, PxPageBase newPage)
            : base()
        {
            this.Page = Page;
            this.NewPage = newPage;
            Cancel = false;
        }
        public PxPageBase Page
        {
            get;
            set;
        }

        public PxPageBase NewPage
        {
            get;
            set;
        }

        public bool Cancel
        {
            get;
            set;
        }
    }
}
