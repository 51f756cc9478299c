/*
 * List of block pins that adds nothing to List<ValmeTixBlockPin>.
 */
using System.Collections.Generic;

namespace ValmeTix.Data.Graphic
{
    public class ValmeTixBlockPinsCollection : List<ValmeTixBlockPin>
    {
        public ValmeTixBlockPinsCollection()
        {
        }
    }
}
