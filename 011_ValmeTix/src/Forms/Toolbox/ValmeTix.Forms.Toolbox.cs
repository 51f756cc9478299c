/*
 * Plain data holders for a toolbox: a section is a named list of items, and each item pairs a name
 * with an untyped tag; nothing validates or raises events.
 */
using System.Collections.Generic;

namespace ValmeTix.Forms.Toolbox
{
    public class ValmeTixToolboxSection : ValmeTixToolboxItemsList
    {
        public ValmeTixToolboxSection()
        {
        }

        public string Name { get; set; }
    }

    public class ValmeTixToolboxItem
    {
        public ValmeTixToolboxItem()
        {
        }

        public string Name { get; set; }

        public object Tag { get; set; }
    }

    public class ValmeTixToolboxItemsList : List<ValmeTixToolboxItem>
    {
        public ValmeTixToolboxItemsList()
        {
        }
    }
}
