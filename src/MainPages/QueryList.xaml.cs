using AdminMonitor.MainPages.QueryEditor;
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
    }
}
