/*
 * User control whose constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AdminMonitor
{
    /// <summary>
    /// Interaction logic for ServerConnectionsList.xaml
    /// </summary>
    public partial class ServerConnectionsList : UserControl
    {
        public ServerConnectionsList()
        {
            InitializeComponent();
        }
    }
}
