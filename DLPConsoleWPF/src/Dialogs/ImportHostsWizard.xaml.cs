using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// The two pages every add-hosts dialog shares, over its ImportHostBaseViewModel (the
    /// DataContext): first what to look for (Input, given by the dialog), the credentials, scan
    /// mode and profiling choices; then the progress and the hosts and shares found, of which
    /// Done adds the ticked hosts to the group. Cancel or closing the window stops the search.
    /// </summary>
    [ContentProperty("Input")]
    public partial class ImportHostsWizard : UserControl
    {
        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register("Input", typeof(object), typeof(ImportHostsWizard), new UIPropertyMetadata(null));

        private Window _window;

        public ImportHostsWizard()
        {
            InitializeComponent();
        }

        public object Input
        {
            get { return GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        private ImportHostBaseViewModel ViewModel
        {
            get { return DataContext as ImportHostBaseViewModel; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_window != null)
                return;
            _window = Window.GetWindow(this);
            _window.Closing += OnWindowClosing;
            Password.Password = ViewModel.CustomPassword ?? "";
            CustomCredentials.IsChecked = !ViewModel.IsUseDefaultCredentials;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.CustomPassword = Password.Password;
        }

        private void OnDoneClick(object sender, RoutedEventArgs e)
        {
            // OnDone keeps the dialog open when the user goes back to choose hosts.
            if (ViewModel.OnDone())
                _window.DialogResult = true;
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // A search runs (or ran) once the second page was entered; Done has already stopped it.
            if (_window.DialogResult != true && ViewModel.MainTask != null)
                ViewModel.OnCancel();
        }
    }
}
