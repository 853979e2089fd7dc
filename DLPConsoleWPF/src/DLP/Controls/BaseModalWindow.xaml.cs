namespace DLP.Controls
{
    /// <summary>
    /// Interaction logic for BaseModalWindow.xaml
    /// </summary>
    public partial class BaseModalWindow
    {
        public BaseModalWindow()
        {
            // Loads the XAML; HeaderBox stays null until this runs.
            this.InitializeComponent();
        }
    }
}
