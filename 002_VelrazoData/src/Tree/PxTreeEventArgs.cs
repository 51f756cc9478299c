/*
 * Event data for the tree events, holding the affected node, or null when the event concerns the
 * whole tree.
 */
using System;

namespace Velrazo.Data.Tree
{
    /// <summary>
    /// 树操作事件参数
    /// </summary>
    public class PxTreeEventArgs : EventArgs
    {
        /// <summary>
        /// Used by PxTree.Clear, so Node is null there.
        /// </summary>
        public PxTreeEventArgs() : this(null) { }

        public PxTreeEventArgs(PxTreeNode node)
        {
            Node = node;
        }

        /// <summary>
        /// 被修改的树节点对象
        /// </summary>
        public PxTreeNode Node
        {
            get;
            set;
        }
    }
}
