using AdminMonitor.MainPages.QueryEditor.TreeItems;
using Prism.Events;

namespace AdminMonitor.Events
{
    /// <summary>
    /// The editor saved a query; the tree selects it again.
    /// </summary>
    public class QueryItemSaved : PubSubEvent<QueryItem>
    {
    }
}
