using AdminMonitor.MainPages.QueryEditor;
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using UISystemBase;


namespace AdminMonitor.MainPages
{
    /// <summary>
    /// Логика взаимодействия для QueryList.xaml
    /// </summary>
    public partial class QueryList : System.Windows.Controls.Page
    {
        public QueryList()
        {
            InitializeComponent();
            // The shared event aggregator lets this view model exchange events with other pages.
            this.DataContext = new QueryListViewModel(ApplicationService.Instance.EventAggregator);
        }
        /// <summary>
        /// Blurs the list behind the category name box; CloseCategoryBox clears it again.
        /// </summary>
        private void btAddCategory_Click(object sender, RoutedEventArgs e)
        {
            BlurEffect blur = new BlurEffect();
            blur.Radius = 15;
            ListControls.Effect = blur;
        }
        private void ListControls_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseCategoryBox();
        }

        /// <summary>
        /// Removes the blur and re-enables the list so it accepts input again.
        /// </summary>
        private void CloseCategoryBox()
        {
            ListControls.Effect = null;
            ListControls.IsEnabled = true;
        }

        private void btCancelCat_Click(object sender, RoutedEventArgs e)
        {
            CloseCategoryBox();
        }

        /// <summary>
        /// A picked recent query is handed on to the view model and the pick is cleared, so the
        /// same entry opens again when it is picked next time.
        /// </summary>
        private void lvQueryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvQueryList.SelectedItem == null)
                return;
            ((QueryListViewModel)DataContext).SelectedItem = (TreeItem)lvQueryList.SelectedItem;
            lvQueryList.SelectedItem = null;
        }
    }
}
