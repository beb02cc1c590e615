// Stand-in for the maker's server API (not the real library): a login session on a server.
namespace WelranixServerAPI
{
    public class Session
    {
        public string login { get; set; }
        public string passwordEncoded { get; set; }
        /// <summary>The server's address: here, the path of its SQLite database file.</summary>
        public string address { get; set; }
        public string SessionAlias { get; set; }
    }

    public class SessionItem
    {
    }
}
