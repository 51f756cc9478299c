namespace Velrazo.NGManager.OperatorPanel
{
    #region  Using statements.

    using System.Drawing;

    #endregion

    /// <summary>
    /// Interface for Control renderers.
    /// </summary>
    public interface IPxControlRenderer : System.IDisposable
    {
        /// <summary>
        /// Gets or sets the control to renderize.
        /// </summary>
        /// <remarks>
        /// When you must indicate that the control is redendered with repaint
        /// options any time for every redrawing call.
        /// </remarks>
        object Control
        {
            get;
            set;
        }

        /// <summary>
        /// Method that update the information in the objects.
        /// </summary>
        /// <returns>return true if the update request change in the control, false
        /// in other case.</returns>
        bool Update();

        /// <summary>
        /// Method that draw the renderer.
        /// </summary>
        /// <param name="Gr">Graphics object that really draw.</param>
        void Draw(Graphics Gr);
    }
}
