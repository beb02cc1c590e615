// Stand-in for the MaterialDesignThemes popup box (not the real library): a ContentControl that shows its content.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class PopupBox : ContentControl
    {
    }
}
