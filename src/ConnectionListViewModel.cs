/*
 * View model exposing a read-only wrapper over a private connection collection, seeded with one
 * fixed entry in the constructor; the wrapper reflects the private collection while callers cannot
 * modify it.
 */
using System.Collections.ObjectModel;
using DesktopCore.Config;
using Prism.Mvvm;

namespace AdminMonitor
{
    internal class ConnectionListViewModel : BindableBase
    {
        private readonly ObservableCollection<ServerConnection> _connectionListItems = new ObservableCollection<ServerConnection>();
        public ConnectionListViewModel()
        {
            _connectionListItems.Add(new ServerConnection("Боевой сервер", "http://prod-api.example"));
            ConnectionListItems = new ReadOnlyObservableCollection<ServerConnection>(_connectionListItems);
            RaisePropertyChanged(nameof(ConnectionListItems));
        }
        public readonly ReadOnlyObservableCollection<ServerConnection> ConnectionListItems;
    }
}
