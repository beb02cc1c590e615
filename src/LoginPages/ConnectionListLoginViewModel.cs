/*
 * Holds the login screen's state: the server connections from the shared configuration, the chosen
 * connection and the typed login. Choosing a connection writes it straight back to that
 * configuration as the active one. The constructor preselects the connection that was already
 * active there.
 */
using DesktopCore.Config;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using DesktopCore;

namespace AdminMonitor.LoginPages
{
    public class ConnectionListLoginViewModel : BindableBase
    {
        private ObservableCollection<ServerConnection> _connectionListItems;

        public ObservableCollection<ServerConnection> ConnectionListItems
        {
            get { return _connectionListItems; }
            set
            {
                if (_connectionListItems == value)
                    return;
                _connectionListItems = value;
                RaisePropertyChanged("ConnectionListItems");
            }
        }

        private int _valueIndex;

        public int ValueIndex
        {
            get { return _valueIndex; }
            set
            {
                if (_valueIndex == value)
                    return;
                _valueIndex = value;
                RaisePropertyChanged("ValueIndex");
            }
        }

        private ServerConnection _currentConnection;

        public ServerConnection CurrentConnection
        {
            get { return _currentConnection; }
            set
            {
                if (_currentConnection == value)
                    return;
                _currentConnection = value;
                // This runs before the change notice, so anything reacting to CurrentConnection
                // already finds the configuration switched.
                CoreService.aConfig.SetActive(_currentConnection);
                RaisePropertyChanged("CurrentConnection");
            }
        }

        // Empty until a login is typed or read from the registry, never null.
        private string _login = "";

        public string Login
        {
            get { return _login; }
            set
            {
                if (_login == value)
                    return;
                _login = value;
                RaisePropertyChanged("Login");
            }
        }


        public ConnectionListLoginViewModel()
        {
            // The connections are copied into a new collection, so adding to or removing from this
            // one leaves the configuration's list unchanged.
            ConnectionListItems = new ObservableCollection<ServerConnection>(CoreService.aConfig.GetConnectionList());
            var active = CoreService.aConfig.GetActive();
            // With no active connection, CurrentConnection stays null and SetActive is not called
            // during construction.
            if (active != null)
            {
                CurrentConnection = active;
            }
        }
    }
}
