using System.Windows;
using System.Windows.Controls;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public partial class MessageDialog : Window
    {
        // Callback delegate for handling Cancel button click
        public delegate void OnCancelHandler();
        public OnCancelHandler OnCancel { get; set; }

        public MessageDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Setting DialogResult closes a dialog shown with ShowDialog. The explicit Close also
        /// covers a window shown without it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // In order to dismiss the dialog box the button has to change the 
            // DialogResult property on this (the dialog box) object to a non-null value
            DialogResult = true;
            this.Close();

        }

        //Create a new dependency property called PromptProperty wrapped in a getter and setter
        public static readonly DependencyProperty PromptProperty =
            DependencyProperty.Register("Prompt", typeof(string), typeof(MessageDialog), new UIPropertyMetadata(null));

        public string Prompt
        {
            get { return (string)GetValue(PromptProperty); }
            set { this.SetValue(PromptProperty, value); }
        }

        // Buttons' visibility properties
        private System.Windows.Visibility _brdYesVisibility;
        public System.Windows.Visibility BrdYesVisibility
        {
            get { return _brdYesVisibility; }
            set { _brdYesVisibility = value; }
        }

        private System.Windows.Visibility _brdNoVisibility;
        public System.Windows.Visibility BrdNoVisibility
        {
            get { return _brdNoVisibility; }
            set { _brdNoVisibility = value; }
        }

        private System.Windows.Visibility _brdOKVisibility;
        public System.Windows.Visibility BrdOKVisibility
        {
            get { return _brdOKVisibility; }
            set { _brdOKVisibility = value; }
        }

        private System.Windows.Visibility _brdCancelVisibility;
        public System.Windows.Visibility BrdCancelVisibility
        {
            get { return _brdCancelVisibility; }
            set { _brdCancelVisibility = value; }
        }

        // Dialog kind, which is defuned here and set from outside
        public enum DialogKind
        {
            dkOKCancel = 0,
            dkYesNo = 1,
            dkOK = 2,
            dkCancel = 3
        }

        // It is saved in the local variable
        private DialogKind _kind;
        public DialogKind Kind
        {
            get { return _kind; }
            // When it is set, Buttons' visibility is updated accordingly
            set
            {
                _kind = value;

                // Each kind shows exactly one button set: Yes/No, OK/Cancel, OK only, or Cancel
                // only. These properties raise no change notification, so Kind should be set
                // before the bindings are read.
                BrdYesVisibility = _kind == DialogKind.dkYesNo ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                BrdNoVisibility = _kind == DialogKind.dkYesNo ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                BrdOKVisibility = _kind == DialogKind.dkOK || _kind == DialogKind.dkOKCancel ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                BrdCancelVisibility = _kind == DialogKind.dkOKCancel || _kind == DialogKind.dkCancel ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ContentPresenter loaded callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentPresenterLoaded(object sender, RoutedEventArgs e)
        {
            /*****************************************************************
             * It would have been much easier if the ContentPresenter could be
             * accessed by its name from the attached method, but it is very
             * awkward. See the exact error
             * 
             * <The name 'contentPresenter' does not exist in the namespace 'clr-namespace:Dialogs'>
             * 
             * That's why a heavy-handed technique of modifying the content of
             * of this control through the control's Loaded event is used. 
             *****************************************************************/
            _contentPresenter = sender as ContentControl;
            if (_contentPresenter != null)
            {
                // Custom content set before load is applied here. When there is none, the
                // presenter is collapsed and the prompt text is shown.
                _contentPresenter.Content = ContentControl;
                _contentPresenter.Visibility = _contentControl == null ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

            }

        }

        private ContentControl _contentPresenter;

        // Control being displayed in the ContentControl
        private Control _contentControl;
        public System.Windows.Controls.Control ContentControl
        {
            get { return _contentControl; }
            set
            {
                _contentControl = value;
                // Just like above, if the _contentPresenter has been loaded
                // we ccan set its properties directly. Otherwise, this will bw taken
                // care of in the loaded event for ContentPresenter.
                if (_contentPresenter != null)
                {
                    // Null content leaves the previous content in place and only collapses the
                    // presenter.
                    if (_contentControl != null)
                        _contentPresenter.Content = _contentControl;
                    _contentPresenter.Visibility = _contentControl == null ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
                if (_textBlock != null)
                {
                    _textBlock.Visibility = _contentControl == null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        private TextBlock _textBlock;
        private void TextBlockLoaded(object sender, RoutedEventArgs e)
        {
            // Text of the contro_textBlock
            _textBlock = sender as TextBlock;
            if(_textBlock != null)
            {
                _textBlock.Visibility = _contentControl == null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Process the cancel button click.
        /// It has to be explicitly handled to call the Cancellation event handler n the underlying control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // The Cancel button is marked IsCancel, so the dialog closes anyway. This handler only
            // adds the caller's notification.
            if(OnCancel != null)
                OnCancel();
        }
    }
}
