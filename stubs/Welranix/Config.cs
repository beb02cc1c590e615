// Stand-in for the maker's core library (not the real library): the list of server connections,
// kept as JSON under the user's application-data folder (WELRANIX/Monitor8).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DesktopCore.Config
{
    public class ServerConnection
    {
        public string ConnectionName { get; set; }
        public string ConnectionAddress { get; set; }

        public ServerConnection(string ConnectionName, string ConnectionAddress)
        {
            this.ConnectionName = ConnectionName;
            this.ConnectionAddress = ConnectionAddress;
        }
    }

    /// <summary>
    /// Hands out the same instances each time and keeps the active connection by its position.
    /// Every change is saved; the file is read at start.
    /// </summary>
    public class ConnectionConfig
    {
        private class Stored
        {
            public List<ServerConnection> Connections = new List<ServerConnection>();
            public int Active = -1;
        }

        private readonly Stored stored;

        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "WELRANIX", "Monitor8", "connections.json");
            }
        }

        public ConnectionConfig()
        {
            stored = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(FilePath)) : new Stored();
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored, Formatting.Indented));
        }

        public List<ServerConnection> GetConnectionList()
        {
            return stored.Connections;
        }

        public ServerConnection GetActive()
        {
            return stored.Active >= 0 && stored.Active < stored.Connections.Count ? stored.Connections[stored.Active] : null;
        }

        public void SetActive(ServerConnection connection)
        {
            stored.Active = stored.Connections.IndexOf(connection);
            Save();
        }

        public void Add(ServerConnection connection)
        {
            stored.Connections.Add(connection);
            Save();
        }

        public void Edit(int index, ServerConnection connection)
        {
            stored.Connections[index] = connection;
            Save();
        }

        public void Remove(int index)
        {
            stored.Connections.RemoveAt(index);
            if (stored.Active == index)
                stored.Active = -1;
            else if (stored.Active > index)
                stored.Active--;
            Save();
        }
    }
}
