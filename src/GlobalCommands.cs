/*
 * Holds one application-wide composite command in a static field.
 */
using Prism.Commands;

namespace AdminMonitor
{
    public static class GlobalCommands
    {
        public static CompositeCommand MyCompositeCommand = new CompositeCommand();
    }
}
