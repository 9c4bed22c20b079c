namespace SyneRio.Library.Queue
{
    // Callback delegate to notify when a child node has been added
    public delegate void DelegateAddNode(QueueTreeNode parentNode, QueueTreeNode child_node);
    /// <summary>
    /// Raised once, when the queue build under parent has ended.
    /// </summary>
    public delegate void DelegateBuildQueueFinished(QueueTreeNode parent);
}
