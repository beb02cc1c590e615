using System.Windows;
using System.Windows.Controls;

namespace AdminMonitor.MainPages
{
    /// <summary>
    /// Логика взаимодействия для OpenedProjects.xaml
    /// </summary>
    public partial class OpenedProjects : Page
    {
        public OpenedProjects()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A project already open gets its tab selected; otherwise a new tab is added for it.
        /// </summary>
        public void OpenProject(string projectName, string name)
        {
            foreach (TabItem tab in tcProjects.Items)
            {
                if ((string)tab.Header == projectName)
                {
                    tcProjects.SelectedItem = tab;
                    return;
                }
            }
            TabItem item = new TabItem
            {
                Header = projectName,
                Content = new TextBlock { Text = "Проект: " + projectName + "\nПользователь: " + name, Margin = new Thickness(10) }
            };
            tcProjects.Items.Add(item);
            tcProjects.SelectedItem = item;
        }
    }
}
