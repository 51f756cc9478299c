using System;
using System.Windows.Forms;

namespace ValmeTix.Forms
{
    /// <summary>
    /// Each member is a single bit so they can be combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum SourceTypeFlags
    {
        VTB = 1,
        LD = 2,
        FBD = 4,

        /// <summary>
        /// Equals VTB | LD | FBD (1 + 2 + 4); a new flag must be added here as well.
        /// </summary>
        ALL = 7,    //!< show all (vtb, ld, fbd)
    }

}
