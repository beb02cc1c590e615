using AdminMonitor.MainPages.QueryEditor.TreeItems;
using Prism.Events;

namespace AdminMonitor.Events
{
    /// <summary>
    /// A stored or new query was picked in the tree; the editor opens it.
    /// </summary>
    public class QueryItemSelected : PubSubEvent<QueryItem>
    {
    }
}
