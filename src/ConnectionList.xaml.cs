/*
 * Page that shows the stored server connections and changes them through an overlay panel. The
 * list is copied from the configuration service into an observable collection, wrapped in a
 * CollectionViewSource and bound to the list view. Each add, edit or delete is applied both to the
 * configuration and to the local collection at the same index, so the two stay in step. Adding and
 * editing share one overlay: EditConnection blurs and disables the main controls, and EditCancel
 * restores them. isEdit and editIDX carry the choice between appending and replacing from the row
 * button to the Apply handler.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DesktopCore.Config;

namespace AdminMonitor
{
    public partial class ConnectionList : Page
    {
        private ObservableCollection<ServerConnection> _connectionListItems = new ObservableCollection<ServerConnection>();
      
        /// <summary>
        /// Returns the view built over queryCollection, which has content only after the
        /// constructor sets its Source.
        /// </summary>
        public ICollectionView ConnectionListItems { get { return queryCollection.View; } }

        private System.Windows.Data.CollectionViewSource queryCollection = new System.Windows.Data.CollectionViewSource();

        public ConnectionList()
        {
            InitializeComponent();
            // Replaces the field initializer's empty collection with a new one holding the
            // configured connections in their order, so list positions match configuration
            // indices.
            _connectionListItems= new ObservableCollection<ServerConnection>(DesktopCore.CoreService.aConfig.GetConnectionList());
            queryCollection.Source = _connectionListItems; 
            lvConnectionList.ItemsSource = ConnectionListItems;
        }

        public delegate void BackToLoginCont();
        public event BackToLoginCont OnBackToLogin;

        /// <summary>
        /// Index of the row being edited; -1 means no edit is pending.
        /// </summary>
        private int editIDX = -1;

        public delegate void AddConnectionCont();
        public event AddConnectionCont OnAddConnection;

        private void Button_Click(object sender, RoutedEventArgs e)    
        {
           
        }
        private void btAddConnection_Click(object sender, RoutedEventArgs e)
        {
            AliasNameBox.Text = "";
            HostNameTextBox.Text = "";
            SetConnectionTitle.Text = "Добавить соединение";
            EditConnection();
        }

        private void btBackToLogin_Click(object sender, RoutedEventArgs e)
        {
            isEdit = false;
            OnBackToLogin?.Invoke();
        }

        private void DeleteConnection_Click(object sender, RoutedEventArgs e)
        {
            // The click comes from a button inside a row template, so walk up the visual tree to
            // the enclosing ListBoxItem; a click outside any row ends at null and is ignored.
            DependencyObject item = (DependencyObject)e.OriginalSource;
            while (item != null && !(item is ListBoxItem))
                item = VisualTreeHelper.GetParent(item);

            if (item == null)
                return;

            // The row's position in the list view is used as the index into both the configuration
            // and the local collection, which relies on the view showing items in source order.
            int itemPos = lvConnectionList.ItemContainerGenerator.IndexFromContainer(item);
            DesktopCore.CoreService.aConfig.Remove(itemPos);
            _connectionListItems.RemoveAt(itemPos);
        }
        private void EditConnection_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject item = (DependencyObject)e.OriginalSource;
            while (item != null && !(item is ListBoxItem))
                item = VisualTreeHelper.GetParent(item);

            if (item == null)
                return;

            // IndexFromContainer gives -1 for a container it does not know, which is why the edit
            // below is guarded.
            editIDX = lvConnectionList.ItemContainerGenerator.IndexFromContainer(item);

            ServerConnection selected = (ServerConnection)lvConnectionList.ItemContainerGenerator.ItemFromContainer(item);

            if (editIDX > -1)
            {
                isEdit = true;
                AliasNameBox.Text = selected.ConnectionName;
                HostNameTextBox.Text = selected.ConnectionAddress;
                SetConnectionTitle.Text = "Редактировать соединение";
                EditConnection();
            }
        }

        private bool isEdit = false;
        private void EditCancel()
        {
            MainControls.Effect = null;
            MainControls.IsEnabled = true;
            SetConnection.Visibility = Visibility.Hidden;
        }
        private void EditConnection()
        {
            System.Windows.Media.Effects.BlurEffect _blur = new System.Windows.Media.Effects.BlurEffect { Radius = 15 };
            MainControls.Effect = _blur;
            MainControls.IsEnabled = false;
            SetConnection.Visibility = Visibility.Visible;
        }

        private void btCancelconnection_Click(object sender, RoutedEventArgs e)
        {
            EditCancel();
            isEdit = false;
        }

        private void btApplyConnection_Click(object sender, RoutedEventArgs e)
        {
            ServerConnection sConnection = new ServerConnection(AliasNameBox.Text, HostNameTextBox.Text);
            // In edit mode the entry at editIDX is replaced in both stores; otherwise the new
            // connection is appended to both.
            if (isEdit)
            {
                _connectionListItems[editIDX] = sConnection;
                DesktopCore.CoreService.aConfig.Edit(editIDX, sConnection);
                editIDX = -1;
            }
            else
            {
                DesktopCore.CoreService.aConfig.Add(sConnection);
                _connectionListItems.Add(sConnection);
            }
            

            // Clears the fields and the edit mode before closing the overlay.
            AliasNameBox.Text = "";
            HostNameTextBox.Text = "";
            isEdit = false;
            EditCancel();
        }

        
    }
}
