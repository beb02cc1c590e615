// Stand-in for the DevExpress WPF tree list row (not the real library): a TreeViewItem whose child rows are RowControls too.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class RowControl : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RowControl();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RowControl;
        }
    }
}
