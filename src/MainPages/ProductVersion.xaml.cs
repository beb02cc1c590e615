using System;
using System.Linq;
using System.Windows.Controls;

namespace AdminMonitor.MainPages
{
    /// <summary>
    /// Логика взаимодействия для ProductVersion.xaml
    /// </summary>
    public partial class ProductVersion : Page
    {
        /// <summary>
        /// Lists the name and version of each assembly the program has loaded.
        /// </summary>
        public ProductVersion()
        {
            InitializeComponent();
            lvVersions.ItemsSource = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName()).OrderBy(n => n.Name).ToList();
        }
    }
}
