/*
 * Page hosting a navigation frame whose content is chosen from a side menu. Each sub-page is
 * created on first use and kept in a field, so returning to a section shows the same instance with
 * its state. The project list is subscribed to OpenProject when it is created, so opening a
 * project from it navigates to the opened-projects page, passes on both names and marks that menu
 * entry as selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace AdminMonitor
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Created up front because Page_Loaded shows it as the first content of the frame.
        /// </summary>
        private MainPages.QueryList ql = new MainPages.QueryList();
        private MainPages.OpenedProjects op;
        private MainPages.ProjectList pl;
        private MainPages.ProductVersion pv;

        public MainPage()
        {
            InitializeComponent();
        }

        private void OpenProject(string projectName, string name)
        {
            if (op == null)
            {
                op = new MainPages.OpenedProjects();
            }
            _NavigationFrame.Navigate(op);
            op.OpenProject(projectName, name);
            btOpenedProjectsNav.IsSelected = true;
        }

        private void HamburgerMenuNavigationButton_Click(object sender, RoutedEventArgs e)
        {
            if(op == null)
            {
                op = new MainPages.OpenedProjects();
            }
            _NavigationFrame.Navigate(op);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _NavigationFrame.Navigate(ql);
        }

        private void btProjectList_Click(object sender, RoutedEventArgs e)
        {
           if(pl == null)
            {
                pl = new MainPages.ProjectList();
                // Subscribed only when the page is created, so the handler is attached once.
                pl.OnOpenProjectMonitor += OpenProject;
            }
            _NavigationFrame.Navigate(pl);
        }

        private void btQueryList_Click(object sender, RoutedEventArgs e)
        {
            if (ql == null)
            {
                ql = new MainPages.QueryList();
            }
            _NavigationFrame.Navigate(ql);
        }

        private void Dashboard_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void ProductVersions_Click(object sender, RoutedEventArgs e)
        {
            if(pv == null)
            {
                pv = new MainPages.ProductVersion();
            }
            _NavigationFrame.Navigate(pv);
        }
    }
}
