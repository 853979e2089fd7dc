/*
 * Attached bool property that makes a TextBox select all of its text when it gains keyboard focus.
 * Setting the property on a TextBoxBase subscribes GotFocus to its GotKeyboardFocus event, and the
 * handler then queues the selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DLPConsoleWPF.Behaviours
{
    public static class SelectAllBehaviour
    {
        public static readonly DependencyProperty SelectAllProperty =
            DependencyProperty.RegisterAttached("SelectAll",
            typeof(bool), typeof(SelectAllBehaviour),
            new UIPropertyMetadata(false, OnSelectAllAttachedPropertyChanged)); 
        public static bool GetSelectAll(TextBoxBase target) 
        {
            return (bool)target.GetValue(SelectAllProperty);
        }
        public static void SetSelectAll(TextBoxBase target, bool value) 
        {
            target.SetValue(SelectAllProperty, value);
        }
        private static void OnSelectAllAttachedPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) 
        {
            TextBoxBase tb = (TextBoxBase)o;
            tb.GotKeyboardFocus += GotFocus; 
        }

        private static void GotFocus(object sender, RoutedEventArgs e) 
        {
            var element = sender as TextBox; 
            // Other TextBoxBase types, such as RichTextBox, pass through untouched.
            if (element == null) return;
        
            // Queued at Background priority so it runs after the pending focus and mouse handling,
            // which can otherwise move the caret and drop the selection.
            element.Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Action)(() =>{element.SelectAll();}));
        }
    }
}
