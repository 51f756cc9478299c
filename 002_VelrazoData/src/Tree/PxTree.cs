/*
 * Holds one root PxTreeNode and changes the tree's shape through each node's Childs collection,
 * which keeps every child's Parent link in step. AddNode and RemoveNode edit that structure and
 * report the change to subscribers through the four events below, while Clear drops the whole tree
 * at once. DoEvaluate and FindNodeFromData hand the work to the root node, which recurses down its
 * children. Setting Root directly raises no event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrazo.Data.Tree
{
    /// <summary>
    /// 表示一个树对象
    /// </summary>
    public class PxTree
    {
        /// <summary>
        /// 树的根节点
        /// </summary>
        protected PxTreeNode _root;

        /// <summary>
        /// A new tree has no root, so DoEvaluate returns false and FindNodeFromData returns null
        /// until Root is assigned.
        /// </summary>
        public PxTree()
        {
        }

        /// <summary>
        /// 获取或者设置根节点
        /// </summary>
        public PxTreeNode Root
        {
            get { return _root; }
            set { _root = value; }
        }

        /// <summary>
        /// 清除该树的节点
        /// </summary>
        public virtual void Clear()
        {
            // Only the tree's reference to the root is dropped; the nodes keep their own Parent
            // and Childs links, and Cleared is raised with a null Node.
            Root = null;
            RaiseCleared(new PxTreeEventArgs());
        }

        public virtual PxTreeNode AddNode(PxTreeNode parent)
        {
            // A null parent adds nothing, raises no event and returns null.
            if (parent == null) { return null; }

            // The new node starts with no Tag and no children; callers set Tag on the returned
            // node.
            PxTreeNode child = new PxTreeNode();
            // Adding through the collection also sets child.Parent to parent.
            parent.Childs.Add(child);

            RaiseNodeAdded(new PxTreeEventArgs(child));

            return child;
        }

        /// <summary>
        /// 移除一个树节点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="removeParent">当该节点父节点的子节点个数小于等于2时，是否移除父节点.
        /// 比如：grandfather=>father=>(child0, child1), 移除child0, 此时如果removeParent值为为真，则会移除father节点，
        /// 并且把child1设置为grandfather的子节点,结果为：grandfather=>child1.</param>
        /// <returns></returns>
        public virtual bool RemoveNode(PxTreeNode node, bool removeParent)
        {
            if (node == null) { return false; }

            // A node without a parent can only be removed when it is the current root; any other
            // detached node gives false.
            if (node.Parent == null)
            {
                if (_root == node)
                {
                    _root = null;
                    RaiseNodeRemoved(new PxTreeEventArgs(node));
                    return true;
                }
                return false;
            }

            PxTreeNode parent = node.Parent;
            // Remove also clears node.Parent, so the removed node becomes detached.
            if (parent.Childs.Remove(node))
            {
                // Collapse case, for example grandfather=>father=>(child0, child1): removing
                // child0 leaves Count 1, so father is taken out and child1 moves up under
                // grandfather.
                if ((parent.Childs.Count <= 1) && removeParent)
                {
                    PxTreeNode oldParent = parent.Parent;
                    if (oldParent == null)
                    {
                        if (_root == oldParent)
                        {
                            _root = null;
                            RaiseNodeRemoved(new PxTreeEventArgs(oldParent));
                            return true;
                        }
                    }
                    else
                    {
                        // The indexer returns null instead of throwing when no child remains,
                        // which the null check below relies on.
                        PxTreeNode oldchild = parent.Childs[0];
                        // Removing father from grandfather's list clears father's Parent; adding
                        // child1 then sets child1.Parent to grandfather and places it at the end
                        // of grandfather's children, not in father's former position.
                        oldParent.Childs.Remove(parent);
                        if (oldchild != null) { oldParent.Childs.Add(oldchild); }
                        // The event reports the collapsed parent node, not the node the caller
                        // asked to remove.
                        RaiseNodeRemoved(new PxTreeEventArgs(parent));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 以graph主体为树形遍历各个node节点，
        /// </summary>
        /// <param name="obj">传递给各个node节点的用户参数</param>
        public virtual bool DoEvaluate(object obj)
        {
            // An empty tree gives false, whereas a root with no children gives true.
            if (Root == null) { return false; }

            return Root.DoEvaluate(obj);
        }

        /// <summary>
        /// 获得指定数据的节点
        /// </summary>
        /// <param name="data"></param>
        public virtual PxTreeNode FindNodeFromData(object data)
        {
            if (Root == null) { return null; }

            return Root.FindNodeFromData(data);
        }

        #region Event Raise functions: RaiseNodeAdded, RaiseNodeRemoved, RaiseNodeModified
        /// <summary>
        /// 当树中节点被添加时发生
        /// </summary>
        public event NodeAdded NodeAdded;
        /// <summary>
        /// Handlers run synchronously on the calling thread; when no handler is attached the event
        /// is skipped.
        /// </summary>
        protected void RaiseNodeAdded(PxTreeEventArgs e)
        {
            if (NodeAdded != null) { NodeAdded(this, e); }
        }

        /// <summary>
        /// 当树中节点被移除时发生
        /// </summary>
        public event NodeRemoved NodeRemoved;
        protected void RaiseNodeRemoved(PxTreeEventArgs e)
        {
            if (NodeRemoved != null) { NodeRemoved(this, e); }
        }

        /// <summary>
        /// 当树中节点被修改时发生
        /// </summary>
        public event NodeModified NodeModified;
        protected void RaiseNodeModified(PxTreeEventArgs e)
        {
            if (NodeModified != null) { NodeModified(this, e); }
        }

        /// <summary>
        /// 树被清除时发生事件
        /// </summary>
        public event Cleared Cleared;
        protected void RaiseCleared(PxTreeEventArgs e)
        {
            if (Cleared != null) { Cleared(this, e); }
        }
        #endregion
    }
}
