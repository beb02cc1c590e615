/*
 * Page that collects a connection name and host address and hands them out through events. Accept
 * raises OnAccept with the two text box values as typed, and Back raises OnBack, leaving
 * navigation to the subscriber.
 */
using System.Windows;
using System.Windows.Controls;

namespace AdminMonitor
{
    /// <summary>
    /// Interaction logic for AddConnection.xaml
    /// </summary>
    public partial class AddConnection : Page
    {
        public delegate void AcceptContainer(string ConnectionName, string HostName);
        public event AcceptContainer OnAccept;

        public delegate void BackContainer();
        public event BackContainer OnBack;

        public AddConnection()
        {
            InitializeComponent();
        }

        private void btAccept_Click(object sender, RoutedEventArgs e)
        {
            OnAccept(ConnectionName.Text,ConnectionAddress.Text);
        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            OnBack();
        }
    }
}
