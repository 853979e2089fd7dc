/*
 * Shows a modal prompt that collects one string into Input, with the Prompt text bound from the
 * dialog itself. An optional Validator decides whether the OK click closes the dialog with a true
 * result.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DLPConsoleWPF.Dialogs
{
	/// <summary>
	/// Decides whether the typed input is accepted; false keeps the dialog open.
	/// </summary>
	public delegate bool Validator(string input);

	public partial class InputDialog
	{
		public Validator Validator { get; set; }

		public static readonly System.Windows.DependencyProperty PromptProperty = System.Windows.DependencyProperty.Register("Prompt", typeof(string), typeof(InputDialog), new System.Windows.UIPropertyMetadata(null));
		public string Input { get; set; }
		public string Prompt
		{
			get { return (string)GetValue(PromptProperty); }
			set { SetValue(PromptProperty, value); }
		}

		public InputDialog()
		{
			InitializeComponent();

			// Binding to the dialog itself lets the XAML bind directly to Prompt and Input.
			DataContext = this;
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
				DragMove();
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// With no Validator, any input is accepted. Otherwise a false result leaves the dialog
			// open and marks the click handled.
			if (Validator == null || (Validator != null && Validator(Input)))
			{
				DialogResult = true;
				Close(); 
			}
			else
				e.Handled = true;
		}

		private void InputFieldLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb != null)
				tb.Focus();
		}

		/// <summary>
		/// Selecting everything on focus means typing replaces the current text instead of
		/// appending to it.
		/// </summary>
		private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			if (sender is TextBox)
				(sender as TextBox).SelectAll();
			else if (sender is PasswordBox)
				(sender as PasswordBox).SelectAll();
		}
	}
}
