// Stand-in for the DevExpress WPF text editor (not the real library): a plain TextBox.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : TextBox
    {
    }
}
