/*
 * Draw is virtual and empty here, so header painting happens only in a subclass that overrides it.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velrazo.NGManager.Parameters
{
	public class PxParameterHeaderRendererBase
	{		
		public PxParameterHeaderRendererBase()
		{
		}

		public virtual void Draw(System.Drawing.Graphics gr, Rectangle rc)
		{
		}
	}
}
