/*
 * Attached bool property that moves keyboard focus to the element it is set on when its value
 * becomes true. Setting it to false does nothing.
 */
using System.Windows;

namespace AdminMonitor.Helpers
{
   public static class FocusHelper
    {
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uie = (UIElement)d;
            if ((bool)e.NewValue)
                uie.Focus();
        }

        /// <summary>
        /// The default is false, so the first true is a change and reaches
        /// OnIsFocusedPropertyChanged. A second true in a row is no change and focuses nothing.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool),
                typeof(FocusHelper), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));
    }

}
