// Stand-in for the DevExpress WPF hamburger menu navigation button (not the real library): a Button with IsSelected shown as bold text.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.WindowsUI
{
    public class HamburgerMenuNavigationButton : Button
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(HamburgerMenuNavigationButton),
                new PropertyMetadata(false, OnIsSelectedChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HamburgerMenuNavigationButton button = (HamburgerMenuNavigationButton)d;
            if ((bool)e.NewValue)
            {
                button.FontWeight = FontWeights.Bold;
            }
            else
            {
                button.ClearValue(FontWeightProperty);
            }
        }
    }
}
