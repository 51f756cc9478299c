using System;
using System.Collections.Generic;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// List of visible items indexes
    /// </summary>
    public class PxTreeListViewVisiblesItems : List<Int32>
    {
    }
}
