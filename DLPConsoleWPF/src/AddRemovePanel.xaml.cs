/*
 * A header strip that shows a title next to an add button and a remove button, and turns clicks on
 * them into command executions. Consumers set Title, the two commands, their parameters and an
 * optional CommandTarget as dependency properties. The click handlers read these at click time and
 * run each command as either a routed command or a RelayCommand. IsRemoveButtonVisible collapses
 * the remove button and its separators through a change callback. ShowStarInsteadOfPlus swaps the
 * plus button for a star button by raising notifications for two derived visibility properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace DLPConsoleWPF
{
	public partial class AddRemovePanel : UserControl, INotifyPropertyChanged
	{
        /// <summary>
        /// Registered with the default "Title", so an unbound panel shows that literal text.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(string), typeof(AddRemovePanel), new UIPropertyMetadata("Title"));
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register("AddCommand",
            typeof(ICommand), typeof(AddRemovePanel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AddCommandParameterProperty = DependencyProperty.Register("AddCommandParameter",
            typeof(object), typeof(AddRemovePanel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty RemoveCommandProperty = DependencyProperty.Register("RemoveCommand",
    typeof(ICommand), typeof(AddRemovePanel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty RemoveCommandParameterProperty = DependencyProperty.Register("RemoveCommandParameter",
            typeof(object), typeof(AddRemovePanel), new UIPropertyMetadata(null));
        /// <summary>
        /// Used only when a command is a RoutedCommand, where it picks the element the command is
        /// raised on. When it is null, WPF uses the element with keyboard focus.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget",
            typeof(IInputElement), typeof(AddRemovePanel), new UIPropertyMetadata(null));
        /// <summary>
        /// Has no default value. The constructor fills it with the markup's plus button.
        /// </summary>
        public static readonly DependencyProperty AddButtonProperty = DependencyProperty.Register("AddButton", typeof(UIElement), typeof(AddRemovePanel));

        /// <summary>
        /// This is a plain field, not a dependency property, so the view sees changes only through
        /// PropertyChanged on the two derived visibilities.
        /// </summary>
        private bool _showStarInsteadOfPlus = false;

		public AddRemovePanel()
		{
            // The panel is its own data context, so the markup's bindings resolve against these
            // properties. That includes the plain CLR visibility properties, which depend on
            // PropertyChanged.
            this.DataContext = this;
			this.InitializeComponent();
            // PlusButton exists only after InitializeComponent has built the markup, so this
            // assignment has to come after that call.
            AddButton = PlusButton;
		}

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        public object AddCommandParameter
        {
            get { return GetValue(AddCommandParameterProperty); }
            set { SetValue(AddCommandParameterProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        public object RemoveCommandParameter
        {
            get { return GetValue(RemoveCommandParameterProperty); }
            set { SetValue(RemoveCommandParameterProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// The star button reuses the plus handler. Passing null event args works because that
        /// handler never reads them.
        /// </summary>
        private void OnStarButtonClicked(object sender, RoutedEventArgs e)
        {
            OnPlusMouseLeftButtonUp(this, null);
        }

        /// <summary>
        /// Dispatches on the runtime type of AddCommand: a RoutedCommand runs with CommandTarget,
        /// and a RelayCommand runs with just the parameter. A null command, or any other ICommand
        /// type, fails both checks, so the click does nothing.
        /// </summary>
        private void OnPlusMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AddCommand is RoutedCommand)
            {
                RoutedCommand command = AddCommand as RoutedCommand;
                command.Execute(AddCommandParameter, CommandTarget);
            }
            else if (AddCommand is RelayCommand)
            {
                RelayCommand command = AddCommand as RelayCommand;
                command.Execute(AddCommandParameter);
            }
        }        

        /// <summary>
        /// Mirrors the add handler for RemoveCommand and RemoveCommandParameter, with the same type
        /// dispatch and the same no-op for null or other command types.
        /// </summary>
        private void OnMinusMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (RemoveCommand is RoutedCommand)
            {
                RoutedCommand command = RemoveCommand as RoutedCommand;
                command.Execute(RemoveCommandParameter, CommandTarget);
            }
            else if (RemoveCommand is RelayCommand)
            {
                RelayCommand command = RemoveCommand as RelayCommand;
                command.Execute(RemoveCommandParameter);
            }
        }
        
        public UIElement AddButton
        {
            get { return (UIElement)GetValue(AddButtonProperty); }
            set 
            {
                SetValue(AddButtonProperty, value); 
            }
        }

        public bool IsRemoveButtonVisible
        {
            get { return (bool)GetValue(IsRemoveButtonVisibleProperty); }
            set { SetValue(IsRemoveButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to true. The callback runs only when the value actually changes, so the
        /// elements keep their markup visibility until something sets false.
        /// </summary>
        public static readonly DependencyProperty IsRemoveButtonVisibleProperty =
            DependencyProperty.Register("IsRemoveButtonVisible", typeof(bool), typeof(AddRemovePanel),
            new UIPropertyMetadata(true, PropertyChangedCallback));

        /// <summary>
        /// Applies one bool to five named elements together, mapping false to Collapsed so they
        /// take no layout space. For example, setting false hides MinusButton and its two left and
        /// two right separators.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AddRemovePanel panel = d as AddRemovePanel;
            if (panel == null)
            {
                return;
            }
            Visibility visibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
            panel.MinusButton.Visibility = visibility;
            panel.RemoveButtonLeftSeparator1.Visibility = visibility;
            panel.RemoveButtonLeftSeparator2.Visibility = visibility;
            panel.RemoveButtonRightSeparator1.Visibility = visibility;
            panel.RemoveButtonRightSeparator2.Visibility = visibility;
        }

        /// <summary>
        /// StarButtonVisibility and PlusButtonVisibility are always opposites, so exactly one of
        /// the two add buttons shows.
        /// </summary>
        public Visibility StarButtonVisibility
        {
            get
            {
                if (ShowStarInsteadOfPlus)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility PlusButtonVisibility
        {
            get
            {
                if (ShowStarInsteadOfPlus)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public bool ShowStarInsteadOfPlus
        {
            get
            {
                return _showStarInsteadOfPlus;
            }
            set
            {
                // The guard stops repeated assignments from raising notifications. Only the two
                // derived visibilities are raised, never ShowStarInsteadOfPlus itself.
                if (_showStarInsteadOfPlus != value)
                {
                    _showStarInsteadOfPlus = value;
                    NotifyPropertyChanged("PlusButtonVisibility");
                    NotifyPropertyChanged("StarButtonVisibility");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
	}
}
