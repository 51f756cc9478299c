using System.Drawing;

namespace Velrazo.TreeListView.Renderers
{
    /// <summary>
    /// Defines a renderer for combo text and selected index
    /// </summary>
    public class PxTreeListViewSubitemComboRenderer : IPxTreeListViewSubitemRenderer
    {
        /// <summary>
        /// This renderer holds no state, and creating it has no side effects.
        /// </summary>
        public PxTreeListViewSubitemComboRenderer()
        {

        }
        public void Draw(Graphics gr, Rectangle rc, PxTreeListViewSubitem si)
        {

        }
    }
}
