/*
 * Tree node for a category. It adds nothing to TreeItem.
 */
namespace AdminMonitor.MainPages.QueryEditor.TreeItems
{
    class CategoryItem : TreeItem
    {
    }
}
