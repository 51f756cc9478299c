/*
 * A tree node that owns a PxTreeNodesCollection of children and points back to its parent, with
 * arbitrary data in Tag. DoEvaluate and FindNodeFromData walk the subtree depth first, parent
 * before children.
 */
using System;

namespace Velrazo.Data.Tree
{
    /// <summary>
    /// 表示树结构中的节点
    /// </summary>
    public class PxTreeNode
    {
        protected PxTreeNode _parent;
        protected PxTreeNodesCollection _childs = new PxTreeNodesCollection();

        public PxTreeNode()
        {
            // Linking the collection to this node is what lets Add set each new child's Parent to
            // this node.
            _childs.Parent = this;
        }

        /// <summary>
        /// 获取或者设置该树节点的父节点
        /// </summary>
        public PxTreeNode Parent
        {
            get { return _parent; }
            // Assigning Parent directly does not add or remove the node from any Childs
            // collection.
            set { _parent = value; }
        }

        /// <summary>
        /// 获取该节点的子节点集合
        /// </summary>
        public PxTreeNodesCollection Childs
        {
            get { return _childs; }
        }

        /// <summary>
        /// 获取或者设置该节点所绑定的数据
        /// </summary>
        public Object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// 以树结构来遍历各个节点，也即由根结点开始，顺着树枝一直遍历到叶子结点
        /// </summary>
        /// <param name="obj">传递给各个node节点的用户参数</param>
        /// <remarks>如果方法返回true，表示正常继续执行，如果返回false，表示中断执行</remarks>
        public virtual bool DoEvaluate(object obj)
        {
            // The base node does no work of its own; subclasses override this, and a false from
            // any child stops the walk at once.
            foreach (PxTreeNode child in Childs)
            {
                if (!child.DoEvaluate(obj)) { return false; }
            }

            return true;
        }

        /// <summary>
        /// 从当前节点开始找，找到绑定了指定数据的节点
        /// </summary>
        /// <param name="data"></param>
        public virtual PxTreeNode FindNodeFromData(object data)
        {
            // Tag and data are typed as object, so == compares references; a null data matches the
            // first node whose Tag is null.
            if (Tag == data)
            {
                return this;
            }

            // Children are searched in list order, and the first match found in depth-first order
            // is returned.
            foreach (PxTreeNode child in Childs)
            {
                PxTreeNode result = child.FindNodeFromData(data);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
