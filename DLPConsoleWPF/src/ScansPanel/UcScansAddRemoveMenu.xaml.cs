/*
 * Code-behind for the plus and minus buttons of the scans panel menu. It exposes bindable commands
 * that the button handlers run as routed commands against CommandTarget. Construction registers
 * the plus-button bubble with the shared bubble engine, and pressing plus closes that bubble
 * before running AddCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DLPConsoleWPF.ScansPanel
{
    public partial class UcScansAddRemoveMenu : UserControl
    {
        public UcScansAddRemoveMenu()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because ScanPlusButtonBubble is a named element
            // created by it. The plus handler later closes the bubble by that same name.
            DLPBubblesEngine.Instance.RegisterBubble(ScanPlusButtonBubble, this);
        }

        #region AddCommand

        /// <summary>
        /// Set from XAML or a binding, and the plus handler needs a RoutedCommand here.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(UcScansAddRemoveMenu), new UIPropertyMetadata());

        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        #endregion
        #region RemoveCommand

        public static readonly DependencyProperty RemoveCommandProperty = DependencyProperty.Register("RemoveCommand", typeof(ICommand), typeof(UcScansAddRemoveMenu), new UIPropertyMetadata());

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        #endregion
        #region HaveActiveScans

        /// <summary>
        /// Starts as false until a binding or caller sets it.
        /// </summary>
        public static readonly DependencyProperty HaveActiveScansProperty = DependencyProperty.Register("HaveActiveScans", typeof(bool), typeof(UcScansAddRemoveMenu), new UIPropertyMetadata(false));

        public bool HaveActiveScans
        {
            get { return (bool)GetValue(HaveActiveScansProperty); }
            set { SetValue(HaveActiveScansProperty, value); }
        }

        #endregion

        #region CommandTarget

        /// <summary>
        /// Passed as the target element when the add and remove commands are executed. A null
        /// target lets routing start from the element with keyboard focus.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(UcScansAddRemoveMenu), new UIPropertyMetadata());

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        #endregion


        private void OnPlusMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DLPBubblesEngine.Instance.CloseBubble("ScanPlusButtonBubble");
            (AddCommand as RoutedCommand).Execute("+", CommandTarget);
            // AddCommand is invoked once, as a RoutedCommand with "+" against CommandTarget.
            // The cast assumes AddCommand is a RoutedCommand and
            // AddCommand is not null.
        }

        /// <summary>
        /// Runs RemoveCommand with "-" as its parameter. Unlike the plus handler, it leaves the
        /// bubble open.
        /// </summary>
        private void OnMinusMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (RemoveCommand as RoutedCommand).Execute("-", CommandTarget);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
