// Stand-in for the DevExpress WPF tree list (not the real library): a TreeView of RowControls with a two-way SelectedItem, Columns and a View.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    public class TreeListControl : TreeView
    {
        public new static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeListControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged));

        private readonly ObservableCollection<TreeListColumn> columns = new ObservableCollection<TreeListColumn>();

        public new object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<TreeListColumn> Columns
        {
            get { return columns; }
        }

        public TreeListView View { get; set; }

        public override void EndInit()
        {
            base.EndInit();
            BuildItemTemplate();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RowControl();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RowControl;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SetCurrentValue(SelectedItemProperty, e.NewValue);
        }

        private void BuildItemTemplate()
        {
            // The template is built once, at EndInit, and only when no ItemTemplate is set, so
            // columns added later change nothing, whereas the DevExpress tree list follows changes
            // to its Columns.
            if (columns.Count == 0 || ItemTemplate != null)
            {
                return;
            }

            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            // Only the first column's field is shown, as a single line of text per node, where the
            // DevExpress tree list shows a cell for each column.
            text.SetBinding(TextBlock.TextProperty, new Binding(columns[0].FieldName));

            HierarchicalDataTemplate template = new HierarchicalDataTemplate();
            if (View != null && !string.IsNullOrEmpty(View.ChildNodesPath))
            {
                template.ItemsSource = new Binding(View.ChildNodesPath);
            }
            template.VisualTree = text;
            ItemTemplate = template;
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeListControl tree = (TreeListControl)d;
            if (e.NewValue == null || ReferenceEquals(e.NewValue, ((TreeView)tree).SelectedItem))
            {
                return;
            }

            TreeViewItem container = FindContainer(tree, e.NewValue);
            if (container != null)
            {
                container.IsSelected = true;
            }
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            TreeViewItem direct = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (direct != null)
            {
                return direct;
            }

            foreach (object child in parent.Items)
            {
                ItemsControl childContainer = parent.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl;
                if (childContainer != null)
                {
                    TreeViewItem found = FindContainer(childContainer, item);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
