/*
 * Tree node for a service, kept at the tree's top level. It adds nothing to TreeItem.
 */
namespace AdminMonitor.MainPages.QueryEditor.TreeItems
{
    public class ServiceItem : TreeItem
    {
    }
}
