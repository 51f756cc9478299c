using System.Drawing;

namespace Velrazo.TreeListView.Renderers
{
    /// <summary>
    /// Defines the base class for all PxTreeListView subitem renderers
    /// </summary>
    public class PxTreeListViewSubitemRendererBase : IPxTreeListViewSubitemRenderer
    {
        /// <summary>
        /// Draw is not virtual. A subclass must implement the renderer interface again, or calls
        /// made through the interface still reach this body.
        /// </summary>
        public PxTreeListViewSubitemRendererBase()
        {

        }
        /// <summary>
        /// Draws a subitem given the subitem
        /// </summary>
        /// <param name="gr">Draw graphics object</param>
        /// <param name="rc">The rectangle to be used to draw</param>
        /// <param name="si">The subitem</param>
        public void Draw(Graphics gr, Rectangle rc, PxTreeListViewSubitem si)
        {

        }
    }
}
