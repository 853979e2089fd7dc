using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF
{
    /// <summary>
    /// The main window's own data: its search bar.
    /// </summary>
    public class MasterPageViewModel
    {
        public MasterPageViewModel()
        {
            SearchBarViewModel = new SearchBarViewModel();
        }

        public SearchBarViewModel SearchBarViewModel { get; private set; }
    }

    /// <summary>
    /// The search bar finds a host by name: it offers the known host names, and Enter selects the
    /// host whose name was typed (any case) in the hosts panel.
    /// </summary>
    public class SearchBarViewModel : INotifyPropertyChanged
    {
        public SearchBarViewModel()
        {
            DLPNetworkModel.Instance.OnHostAddedToGroup += (group, host) => NotifyPropertyChanged("Items");
            DLPNetworkModel.Instance.OnHostRemovedFromGroup += (group, host) => NotifyPropertyChanged("Items");
        }

        public string Text { get; set; }

        public IEnumerable<string> Items
        {
            get
            {
                var allHosts = DLPNetworkModel.Instance.AllHostsGroup;
                if (allHosts == null)
                    return new string[0];
                return allHosts.Hosts.Select(h => h.Name).OrderBy(n => n).ToList();
            }
        }

        public void ProcessInputText()
        {
            var allHosts = DLPNetworkModel.Instance.AllHostsGroup;
            if (allHosts == null || string.IsNullOrWhiteSpace(Text))
                return;
            var host = allHosts.Hosts.FirstOrDefault(h => string.Equals(h.Name, Text.Trim(), StringComparison.CurrentCultureIgnoreCase));
            if (host != null)
                Commands.SelectHost.Execute(host, MasterPage.CurrentMasterPage);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
