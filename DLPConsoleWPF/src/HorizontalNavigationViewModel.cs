using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Common;

namespace DLPConsoleWPF
{
    /// <summary>
    /// What the main window's left panels have selected: a host group, a host, a scan, or the
    /// configuration.
    /// </summary>
    public enum ContextType
    {
        HostGroup,
        Host,
        Scan,
        Config
    }

    /// <summary>
    /// One context of the main window's horizontal navigation: the item chosen on the left (a host
    /// group, host or scan) and the pages it offers. Choosing a page runs its Action, which shows the
    /// page, and brings the help text of that page.
    /// </summary>
    public class HorizontalNavigationViewModel : INotifyPropertyChanged
    {
        private MenuItem _selectedMenuItem;
        private object _currentLeftItem;

        /// <summary>
        /// The page named defaultMenuItem is chosen first; with no such page, the first one is
        /// chosen when the context is shown.
        /// </summary>
        public HorizontalNavigationViewModel(string title, ObservableCollection<MenuItem> menuItems, string defaultMenuItem)
        {
            Title = title;
            MenuItems = menuItems;
            _selectedMenuItem = menuItems.FirstOrDefault(m => m.Text == defaultMenuItem);
        }

        public string Title { get; private set; }

        public ObservableCollection<MenuItem> MenuItems { get; private set; }

        public ContextType CurrentType { get; set; }

        public object CurrentLeftItem
        {
            get { return _currentLeftItem; }
            set
            {
                _currentLeftItem = value;
                NotifyPropertyChanged("CurrentLeftItem");
            }
        }

        public MenuItem SelectedMenuItem
        {
            get { return _selectedMenuItem; }
            set
            {
                // The page bar's list writes null back while it switches from one context to
                // another: each context keeps its page.
                if (_selectedMenuItem == value || value == null)
                    return;
                _selectedMenuItem = value;
                NotifyPropertyChanged("SelectedMenuItem");
                DoUpdateHelpText();
                if (_selectedMenuItem.Action != null)
                    _selectedMenuItem.Action();
            }
        }

        /// <summary>
        /// The help page of the chosen page: "&lt;context&gt;_&lt;page&gt;", e.g. "HostGroup_List".
        /// </summary>
        public void DoUpdateHelpText()
        {
            var helpLink = CurrentType.ToString();
            if (SelectedMenuItem != null)
                helpLink += "_" + SelectedMenuItem.Text;
            Commands.UpdateHelpText.Execute(helpLink, MasterPage.CurrentMasterPage);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// A host's Overview page, with the scans that include the host under it.
    /// </summary>
    public class HostOverviewMenuItem : MenuItem
    {
        public ObservableCollection<HostOverviewSubItem> ScansIncluded { get; set; }
    }

    public class HostOverviewSubItem : MenuItem
    {
    }
}
