using Prism.Events;

namespace AdminMonitor.Events
{
    /// <summary>
    /// The editor opened its project login window.
    /// </summary>
    public class LoginInProject : PubSubEvent<string>
    {
    }
}
