using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    /// <summary>
    /// Lookups along a control's parent chain.
    /// </summary>
    public static class PxControlsUtils
    {
        /// <summary>
        /// The nearest enclosing PxPageBase, or null.
        /// </summary>
        public static PxPageBase FindParentPage(Control ctrl)
        {
            for (Control c = ctrl == null ? null : ctrl.Parent; c != null; c = c.Parent)
            {
                if (c is PxPageBase)
                    return (PxPageBase)c;
            }
            return null;
        }

        /// <summary>
        /// The nearest enclosing PxPager, or null.
        /// </summary>
        public static PxPager FindParentPager(Control ctrl)
        {
            for (Control c = ctrl == null ? null : ctrl.Parent; c != null; c = c.Parent)
            {
                if (c is PxPager)
                    return (PxPager)c;
            }
            return null;
        }
    }
}
