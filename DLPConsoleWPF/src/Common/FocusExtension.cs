/*
 * Attached bool property that moves keyboard focus to the element it is set on once it becomes
 * true, so a binding can drive focus.
 */
using System.Windows;

namespace DLPConsoleWPF.Common {
    public static class FocusExtension {

        public static readonly DependencyProperty IsFocusedProperty =
        DependencyProperty.RegisterAttached("IsFocused",
        typeof(bool), typeof(FocusExtension),
        new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj) {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value) {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var uie = (UIElement)d;
            // The callback runs only when the value changes, so focusing again needs a reset to
            // false first; setting false never removes focus.
            if ((bool)e.NewValue) {
                uie.Focus();
            }
        }
    }
}
