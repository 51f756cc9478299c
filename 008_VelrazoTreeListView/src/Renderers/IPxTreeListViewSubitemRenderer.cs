using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Renderers
{
	/// <summary>
	/// Представляет контракт для отрисовщика подитема.
	/// </summary>
	public interface IPxTreeListViewSubitemRenderer
	{
		/// <summary>
		/// Draws subitem si into rc on the supplied Graphics.
		/// </summary>
		void Draw(Graphics gr, Rectangle rc, PxTreeListViewSubitem si);
	}
}
