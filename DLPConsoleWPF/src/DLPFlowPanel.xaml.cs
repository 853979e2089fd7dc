/*
 * Declares a menu entry model holding an action to run, display text and a position, with a
 * protected helper that raises PropertyChanged for whatever code calls it, and a user control that
 * only loads its markup.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace DLPConsoleWPF
{
	public class MenuItem : INotifyPropertyChanged
	{
		public System.Action Action { get; set; }
		public string Text { get; set; }
		public int Index { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the event only when a handler is attached; the auto-properties above never call
		/// this, so notifications come only from explicit calls.
		/// </summary>
		protected void NotifyPropertyChanged( string info )
		{
			if( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( info ) );
			}
		}

	}

	/// <summary>
	/// Interaction logic for DLPFlowPanel.xaml
	/// </summary>
	public partial class DLPFlowPanel : UserControl
	{
		public DLPFlowPanel()
		{
			InitializeComponent();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}
