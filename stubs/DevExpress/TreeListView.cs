// Stand-in for the DevExpress WPF tree list view (not the real library): holds the child-nodes path; a FrameworkContentElement so XAML may name it.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class TreeListView : FrameworkContentElement
    {
        public string ChildNodesPath { get; set; }

        public string TreeDerivationMode { get; set; }
    }
}
