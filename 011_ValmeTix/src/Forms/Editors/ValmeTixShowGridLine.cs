using System;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Mostra o nasconde le linee orizzontali e verticali
    /// </summary>
    [Flags]
    public enum ValmeTixShowGridLine
    {
        /// <summary>
        /// Non mostra nulla
        /// </summary>
        None = 0,

        /// <summary>
        /// Mostra solo le linee orizzontali
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Mostra solo le linee verticali
        /// </summary>
        Vertical = 2,

        /// <summary>
        /// Mostra tutto 
        /// </summary>
        Both = Horizontal | Vertical
    }
}
