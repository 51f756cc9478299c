/*
 * A button that, when clicked, switches its enclosing pager to another page, chosen by numeric id
 * or by name. The pager and the parent page are found lazily by searching from the button through
 * PxControlsUtils and are cached once found. A click first raises BeforeNavigate with a cancelable
 * argument so a handler can stop the jump. A TargetPageId of zero or more then wins over
 * TargetPageName, and AfterNavigate is raised only when a GotoPage call was made. With no pager,
 * or with neither target set, a click does nothing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Velrazo.NGManager.OperatorPanel
{
    public class PxNavigationButton : Button
    {
        protected PxPageBase _parentPage;
        protected PxPager _pager;
        protected string _targetPageName = string.Empty;
        /// <summary>
        /// -1 means no id is set; any value of zero or more takes precedence over TargetPageName.
        /// </summary>
        protected int _targetPageId = -1;

        public PxNavigationButton()
        {
            // The button handles its own Click, so navigation works without any wiring by the
            // hosting form.
            this.Click += new EventHandler(This_Click);
        }
        public string TargetPageName
        {
            get
            {
                return _targetPageName;
            }
            set
            {
                _targetPageName = value;
            }
        }
        public int TargetPageId
        {
            get
            {
                return _targetPageId;
            }
            set
            {
                _targetPageId = value;
            }
        }

        protected PxPageBase ParentPage
        {
            get
            {
                if (_parentPage == null)
                {
                    // Looked up on first use and cached; a null result is not cached, so the
                    // search repeats on the next access.
                    _parentPage = PxControlsUtils.FindParentPage(this);
                }
                return _parentPage;
            }
        }
        protected PxPager Pager
        {
            get
            {
                if (_pager == null)
                {
                    // Same lazy lookup as ParentPage; a button placed later inside a pager still
                    // finds it, because a null result is never kept.
                    _pager = PxControlsUtils.FindParentPager(this);
                }
                return _pager;
            }
        }
        private void This_Click(object sender, EventArgs e)
        {
            // A button outside any pager is inert, and BeforeNavigate is not raised in that case.
            if (Pager == null)
            {
                return;
            }
            CancelEventArgs args = new CancelEventArgs();
            args.Cancel = false;
            RaiseBeforeNavigate(args);
            if (args.Cancel)
            {
                return;
            }
            // With TargetPageId 2 and a TargetPageName also set, page 2 is shown and the name is
            // ignored.
            if (TargetPageId >= 0)
            {
                Pager.GotoPage(TargetPageId);
                RaiseAfterNavigate(EventArgs.Empty);
                return;
            }
            // Reached only when no id is set; a null or empty name leaves the click without effect
            // and raises no AfterNavigate.
            if (!string.IsNullOrEmpty(TargetPageName))
            {
                Pager.GotoPage(TargetPageName);
                RaiseAfterNavigate(EventArgs.Empty);
                return;
            }
        }
        //Events
        public event BeforeNavigate BeforeNavigate;
        protected void RaiseBeforeNavigate(CancelEventArgs e)
        {
            if (BeforeNavigate != null)
            {
                // All handlers share one argument object, so the Cancel value left by the last
                // handler decides.
                BeforeNavigate(this, e);
            }
        }
        public event AfterNavigate AfterNavigate;
        protected void RaiseAfterNavigate(EventArgs e)
        {
            if (AfterNavigate != null)
            {
                AfterNavigate(this, e);
            }
        }
    }
}
