/*
 * Tree node for a query. It carries its SQL text alongside the TreeItem data.
 */
namespace AdminMonitor.MainPages.QueryEditor.TreeItems
{
    public class QueryItem: TreeItem
    {
        public string SQL { get; set; }
    }
}
