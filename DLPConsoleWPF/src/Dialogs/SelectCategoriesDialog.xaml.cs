/*
 * Code-behind for a borderless dialog that shows document categories from a view model in the
 * window's resources; the window can be dragged with the left mouse button, and its button closes
 * it with a positive result.
 */
namespace DLPConsoleWPF.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class SelectCategoriesDialog : Window
    {
        public SelectCategoriesDialog()
        {
            this.InitializeComponent();
        }

        public SelectCategoriesDialogViewModel ViewModel
        {
            // Taken from the window's resource dictionary under the key "ViewModel", so the XAML
            // has to declare it there.
            get { return this.Resources["ViewModel"] as SelectCategoriesDialogViewModel; }

        }
        public System.Collections.ObjectModel.ObservableCollection<SelectCategoriesDialogViewModel.DocumentCategoryInFilter> DocumentCategories
		{
			get
			{
				return ViewModel.DocumentCategories;
			}
		}
		
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult tells a ShowDialog caller that the user confirmed.
            this.DialogResult = true;
            this.Close();
        }
    }
}
