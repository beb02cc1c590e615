// Stand-in for the MaterialDesignThemes card (not the real library): a ContentControl that shows its content.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class Card : ContentControl
    {
    }
}
