/*
 * Uses a HostSummaryViewModel as its data context and hands each new CurrentHost value to it. A
 * binding on CurrentHost therefore drives the view model's refresh.
 */
using System.Windows;
using System.Windows.Controls;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// The host's overview page; it follows MasterPage's current host through CurrentHost.
    /// </summary>
    public partial class HostSummaryPanel : UserControl
    {
        /// <summary>
        /// A value that is not a Host reaches the view model as null.
        /// </summary>
        public static readonly DependencyProperty CurrentHostProperty =
            DependencyProperty.Register("CurrentHost", typeof(Host), typeof(HostSummaryPanel),
                new UIPropertyMetadata(null, (d, e) => ((HostSummaryPanel)d).ViewModel.CurrentHost = e.NewValue as Host));

        public HostSummaryPanel()
        {
            InitializeComponent();
            ViewModel = new HostSummaryViewModel();
            DataContext = ViewModel;
        }

        public HostSummaryViewModel ViewModel { get; private set; }

        public Host CurrentHost
        {
            get { return (Host)GetValue(CurrentHostProperty); }
            set { SetValue(CurrentHostProperty, value); }
        }
    }
}
