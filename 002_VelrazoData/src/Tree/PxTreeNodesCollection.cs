/*
 * Ordered child list of one PxTreeNode that keeps each member's Parent pointing at the owning
 * node. Add sets the link and Remove clears it, and this is how PxTree.RemoveNode later tells a
 * root or detached node by a null Parent. The indexer returns null instead of throwing for bad
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrazo.Data.Tree
{
    public class PxTreeNodesCollection : IEnumerable<PxTreeNode>
    {
        #region Field declearation
        protected PxTreeNode _parent;
        protected List<PxTreeNode> _items = new List<PxTreeNode>();
        #endregion
        /// <summary>
        /// Constructor of the PxTreeNodesCollection class
        /// </summary>
        public PxTreeNodesCollection() { }

        /// <summary>
        /// 获取或者设置拥有该集合的父节点
        /// </summary>
        public PxTreeNode Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;

                // Reassigning the owner re-points every child already in the list, so the links
                // stay consistent.
                if (_items.Count > 0)
                {
                    foreach (PxTreeNode child in _items)
                    {
                        child.Parent = Parent;
                    }
                }
            }
        }

        /// <summary>
        /// 获取集合中的节点个数
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// (索引是基于0的)返回集合中指定位置的节点
        /// </summary>
        /// <param name="idx">索引位置</param>
        public PxTreeNode this[int idx]
        {
            get
            {
                // Out-of-range or negative indexes return null, so callers must check for null
                // rather than catch an exception.
                if (Count <= 0) { return null; }
                if (idx < 0 || idx >= Count) { return null; }

                return _items[idx];
            }
            set { }
        }

        /// <summary>
        /// 从集合中清除所有项
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// 在集合的结尾添加一个节点
        /// </summary>
        /// <param name="node">待添加的节点</param>
        public void Add(PxTreeNode node)
        {
            // Adding a node that is already in the list does nothing; List.Contains uses Equals,
            // which for PxTreeNode compares references.
            if (_items.Contains(node)) { return; }

            //附加父节点
            node.Parent = Parent;

            _items.Add(node);
        }

        /// <summary>
        /// 从集合中移除一个节点
        /// </summary>
        /// <param name="node"></param>
        public bool Remove(PxTreeNode node)
        {
            // A node that is not in the list is left untouched, and false is returned.
            if (!_items.Contains(node)) { return false; }
            
            bool result = _items.Remove(node);
            if (result)
            {
                // Clearing Parent keeps a removed node from still pointing at this owner, which
                // PxTree.RemoveNode depends on when it checks node.Parent.
                node.Parent = null;     //这句必须要
            }
            return result;
        }

        #region IEnumerable<PxTreeNode> Members

        /// <summary>
        /// Enumerating the list directly means adding or removing children during a foreach throws
        /// an InvalidOperationException.
        /// </summary>
        public IEnumerator<PxTreeNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        } 
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        } 
        #endregion
    }
}
