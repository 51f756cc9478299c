/*
 * Base control for one page of a PxPager. It reaches the hosting pager and its DataManager through
 * Parent, and offers virtual hooks that subclasses override for initialisation, data update and
 * command handling.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    public class PxPageBase : UserControl
    {
        private IContainer components;
        /// <summary>
        /// -1 means no id has been assigned yet. The collection replaces any negative id with the
        /// lowest free one when the page is added.
        /// </summary>
        protected int _id = -1;
        public PxPageBase()
        {
            InitializeComponent();
        }

        public object DataManager
        {
            get
            {
                if (!(Parent is PxPager))
                    return null;

                return (Parent as PxPager).DataManager;
            }
        }

        [Browsable(false)]
        public PxPager Pager
        {
            get
            {
                return Parent as PxPager;
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public virtual void Init()
        {
        }

        /// <summary>
        /// Does nothing when the page is not hosted directly in a PxPager.
        /// </summary>
        public virtual void GotoPage(string pageName)
        {
            if (Pager == null)
                return;

            Pager.GotoPage(pageName);
        }

        public virtual bool UpdateDataFromPage()
        {
            return true;
        }

        public virtual int MenageCommand(int cmd)
        {
            return 0;
        }
        
        /// <summary>
        /// Returning false stops the collection's broadcast at this page, so the default true lets
        /// a command reach every page.
        /// </summary>
        public virtual bool MenageCommand(int cmd, object par)
        {
            return true;
        }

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
            this.Name = "PxPageBase";
            this.ResumeLayout(false);
        }
    }
}
