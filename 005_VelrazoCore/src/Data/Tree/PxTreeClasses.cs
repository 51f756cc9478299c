/*
 * Declares four delegate types for tree-change notifications, each taking a sender and
 * PxTreeEventArgs.
 */
namespace Velrazo.Core.Data.Tree
{
    public delegate void NodeAdded(object sender, PxTreeEventArgs e);
    public delegate void NodeModified(object sender, PxTreeEventArgs e);
    public delegate void NodeRemoved(object sender, PxTreeEventArgs e);
    public delegate void Cleared(object sender, PxTreeEventArgs e);    
}
