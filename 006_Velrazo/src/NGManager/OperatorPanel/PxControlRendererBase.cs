using System.Drawing;

namespace Velrazo.NGManager.OperatorPanel
{
    /// <summary>
    /// Base renderer: holds the control it draws and the scale applied to fixed sizes
    /// (DrawRatio, 1 by default). Subclasses draw in Draw.
    /// </summary>
    public class PxControlRendererBase : IPxControlRenderer
    {
        private object _control;
        private double _drawRatio = 1.0;

        public PxControlRendererBase()
        {
        }

        public object Control
        {
            get { return _control; }
            set { _control = value; }
        }

        public double DrawRatio
        {
            get { return _drawRatio; }
            set { _drawRatio = value; }
        }

        /// <summary>
        /// Nothing is cached here, so nothing changes.
        /// </summary>
        public virtual bool Update()
        {
            return false;
        }

        public virtual void Draw(Graphics Gr)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
