// Stand-in for the maker's UI base library (not the real library): the application's one shared
// event aggregator.
using Prism.Events;

namespace UISystemBase
{
    public class ApplicationService
    {
        public static ApplicationService Instance { get; } = new ApplicationService();

        public IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}
