using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Screens.HostProfile;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// The content profile of the current host's shares: per share the documents found by
    /// category, with reprofile and stop; MasterPage's current host comes in through CurrentHost.
    /// </summary>
    public partial class HostProfilePanel : UserControl
    {
        public static readonly DependencyProperty CurrentHostProperty =
            DependencyProperty.Register("CurrentHost", typeof(Host), typeof(HostProfilePanel),
                new UIPropertyMetadata(null, (d, e) => ((HostProfilePanel)d).ViewModel.CurrentHost = e.NewValue as Host));

        public HostProfilePanel()
        {
            InitializeComponent();
            ViewModel = new HostProfilePanelViewModel { Shares = new ObservableCollection<ProfiledShareViewModel>() };
            DataContext = ViewModel;
            // ProfiledShareViewModel closes this bubble when a share is reprofiled.
            DLPBubblesEngine.Instance.RegisterBubble(ShareReprofileCellBubble, this);
        }

        internal HostProfilePanelViewModel ViewModel { get; private set; }

        public Host CurrentHost
        {
            get { return (Host)GetValue(CurrentHostProperty); }
            set { SetValue(CurrentHostProperty, value); }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && ViewModel.Shares.Count > 0)
                DLPBubblesEngine.Instance.AskToOpenBubble("ShareReprofileCellBubble");
        }
    }
}
