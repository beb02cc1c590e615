using AdminMonitor.MainPages.QueryEditor.TreeItems;
using Prism.Events;

namespace AdminMonitor.Events
{
    /// <summary>
    /// The editor asks the tree to open the move dialog for a query.
    /// </summary>
    public class ItemTransfer : PubSubEvent<TreeItem>
    {
    }
}
