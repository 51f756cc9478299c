namespace Velrazo.Data.Tree
{
    /// <summary>
    /// 节点被添加的事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeAdded(object sender, PxTreeEventArgs e);
    /// <summary>
    /// 节点被移除的事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeRemoved(object sender, PxTreeEventArgs e);
    /// <summary>
    /// 节点被修改事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void NodeModified(object sender, PxTreeEventArgs e);

    /// <summary>
    /// 已清除所有节点
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void Cleared(object sender, PxTreeEventArgs e);
}
