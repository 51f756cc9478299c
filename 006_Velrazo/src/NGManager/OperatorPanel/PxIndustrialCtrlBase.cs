/*
 * Leaves all painting to a renderer: OnPaint passes the Graphics to Renderer.Draw. Subclasses
 * supply their own renderer by overriding CreateDefaultRenderer, and the control disposes of it
 * together with itself.
 */
using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    /// <summary>
    /// Base of the controls drawn by an IPxControlRenderer. The renderer comes from
    /// CreateDefaultRenderer on first use; CalculateDimensions updates it and repaints.
    /// </summary>
    public class PxIndustrialCtrlBase : UserControl
    {
        private IPxControlRenderer _renderer;

        public PxIndustrialCtrlBase()
        {
            // Painting happens only in OnPaint, into an off-screen buffer, and again on every
            // resize; a transparent BackColor is accepted.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        protected virtual IPxControlRenderer CreateDefaultRenderer()
        {
            return new PxControlRendererBase();
        }

        protected IPxControlRenderer Renderer
        {
            get
            {
                if (_renderer == null)
                {
                    _renderer = CreateDefaultRenderer();
                    // The renderer is given this control before it is first used, so Draw has the
                    // control to work on.
                    _renderer.Control = this;
                }
                return _renderer;
            }
        }

        protected virtual void CalculateDimensions()
        {
            // The result of Update is not used: the control repaints either way.
            Renderer.Update();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Renderer.Draw(e.Graphics);
        }

        protected override void Dispose(bool disposing)
        {
            // The renderer is released only on an explicit Dispose, not from the finalizer path.
            if (disposing && _renderer != null)
                _renderer.Dispose();
            base.Dispose(disposing);
        }
    }
}
