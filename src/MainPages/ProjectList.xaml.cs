using System.Windows;
using System.Windows.Controls;
using DesktopCore;
using WelranixServerAPI;

namespace AdminMonitor.MainPages
{
    /// <summary>
    /// Логика взаимодействия для ProjectList.xaml
    /// </summary>
    public partial class ProjectList : Page
    {
        public delegate void OpenProjectMonitorContainer(string projectName, string name);
        public event OpenProjectMonitorContainer OnOpenProjectMonitor;

        public ProjectList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The project sessions are read again each time the page is shown, so new project logins
        /// appear.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            lvProjects.ItemsSource = CoreService.GetAvailableSessions();
        }

        private void btOpenProject_Click(object sender, RoutedEventArgs e)
        {
            if (lvProjects.SelectedItem is Session session)
            {
                OnOpenProjectMonitor?.Invoke(session.SessionAlias, session.login);
            }
        }
    }
}
