/*
 * Checks PxTree node handling: adding under a parent, lookup by Tag through FindNodeFromData, and
 * RemoveNode with and without collapsing the parent, together with the NodeAdded and NodeRemoved
 * events and the rule for nodes without a parent.
 */
using System.Collections.Generic;
using Velrazo.Data.Tree;
using Xunit;

namespace VTB2.Tests.VelrazoData
{
    public class PxTreeTests
    {
        [Fact]
        public void AddsFindsAndRemovesNodesCollapsingTheParentOnRequest()
        {
            PxTree tree = new PxTree();
            List<string> events = new List<string>();
            tree.NodeAdded += (s, e) => events.Add("add");
            tree.NodeRemoved += (s, e) => events.Add("removed " + e.Node.Tag);
            // Setting Root raises no NodeAdded; the four "add" entries come from the AddNode
            // calls.
            tree.Root = new PxTreeNode { Tag = "root" };
            PxTreeNode axes = tree.AddNode(tree.Root); axes.Tag = "axes";
            PxTreeNode x = tree.AddNode(axes); x.Tag = "x";
            PxTreeNode y = tree.AddNode(axes); y.Tag = "y";
            PxTreeNode z = tree.AddNode(axes); z.Tag = "z";
            Assert.Same(y, tree.FindNodeFromData("y"));

            Assert.True(tree.RemoveNode(z, false));
            Assert.Equal(2, axes.Childs.Count);
            Assert.Null(z.Parent);

            // With true, the parent axes is removed as well and y moves up under the root; the
            // event list shows NodeRemoved only for axes, not for z or x.
            Assert.True(tree.RemoveNode(x, true));
            Assert.Same(y, tree.Root.Childs[0]);
            Assert.Same(tree.Root, y.Parent);
            Assert.Null(tree.FindNodeFromData("axes"));
            Assert.Equal(new[] { "add", "add", "add", "add", "removed axes" }, events);
        }

        [Fact]
        public void RemovesOnlyTheRootAmongParentlessNodes()
        {
            PxTree tree = new PxTree();
            tree.Root = new PxTreeNode();
            // A parentless node that is not the Root is refused with false.
            Assert.False(tree.RemoveNode(new PxTreeNode(), false));
            Assert.True(tree.RemoveNode(tree.Root, false));
            Assert.Null(tree.Root);
        }
    }
}
