using WelranixServerAPI;
using Prism.Events;

namespace AdminMonitor.Events
{
    /// <summary>
    /// A project login succeeded; the editor's sessions follow it.
    /// </summary>
    public class ProjectLoggedIn : PubSubEvent<Session>
    {
    }
}
