using System;

namespace ValmeTix.Forms
{
    /// <summary>
    /// Flags per tipo di sorgente disponibile nella form delle propriertà
    /// </summary>
    [Flags]
    public enum SourceTypeFlags
    {
        /// <summary>
        /// Sorgente VTB
        /// </summary>
        VTB = 1,
        /// <summary>
        /// Sorgente LD
        /// </summary>
        LD = 2,
        /// <summary>
        /// Sorgente FBD
        /// </summary>
        FBD = 4,
        /// <summary>
        /// Tutte le sorgenti
        /// </summary>
        ALL = VTB | LD | FBD
    }
}
