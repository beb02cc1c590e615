// The few WPF names that the program's view models mention and net10.0 on Linux lacks. Nothing
// here does any work, but MessageBox records its last text for the error-path test.
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }

    public enum MessageBoxButton { OK }

    public enum MessageBoxImage { Hand }

    public static class MessageBox
    {
        public static string LastText;

        public static void Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            LastText = text;
        }
    }

    public class DependencyObject { }

    public class DataTemplate { }
}

namespace System.Windows.Controls
{
    public class UserControl { }

    public class DataTemplateSelector
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container) => null;
    }
}

namespace System.Windows.Documents { }

namespace System.Windows.Media.Animation { }

namespace DevExpress.Xpf.Grid { }

namespace AdminMonitor.MainPages.QueryEditor
{
    public partial class TransferObject
    {
        private void InitializeComponent() { }
    }
}
