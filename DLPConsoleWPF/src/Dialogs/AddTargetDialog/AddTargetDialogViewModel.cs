/*
 * Backs the add-target dialog by building a tree of host-group nodes from
 * DLPNetworkModel.Instance.HostGroups on first access, with each node given the shared collection
 * and this view model. The selected element receives the dialog's single ShareFilter, and any
 * change to that filter makes the selected element raise FilteredShares again. GetCheckedTargets
 * merges every group's checked targets without duplicates, and SelectAllCommand checks or unchecks
 * the selected element's filtered shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using DLPConsoleWPF.Core;
using System.Collections.ObjectModel;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
	public class AddTargetDialogViewModel : DispatcherObject, INotifyPropertyChanged
	{
		public AddTargetDialogViewModel()
		{
			// With this subscription, any filter flag change reaches FilterChanged, which
			// refreshes the selected element's share list.
			_filter.PropertyChanged += FilterChanged;
		}

		/// <summary>
		/// Always reads false, and any assigned value is discarded.
		/// </summary>
		public bool IsSelected
		{
			get { return false; }
			set
			{
			}
		}

		public bool IsExpanded
		{
			get { return true; }
			set
			{
			}
		}



		/// <summary>
		/// Groups are searched in order, and the Host of the first node whose Name equals name
		/// exactly is returned; null if no group has it.
		/// </summary>
		public Host GetHostByName(string name)
		{
			foreach(var htg in ImportedHostsGroups)
			{
				var host = htg.Hosts.FirstOrDefault(x => x.Name.Equals(name));
				if (host != null)
					return host.Host;
			}
			return null;
		}

		private ShareFilter _filter = new ShareFilter();
		public ShareFilter Filter
		{
			get { return _filter; }
		}

		private void FilterChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(_selectedHost != null)
			{
				SelectedHost.NotifyPropertyChanged("FilteredShares");
			}
		}

		private ObservableCollection<HostGroupNodeModel> _importedHostsGroups;
		public ObservableCollection<HostGroupNodeModel> ImportedHostsGroups
		{
			get
			{
				// The collection is built once, so later changes to the model's HostGroups do not
				// show up here.
				if (_importedHostsGroups == null)
				{
					_importedHostsGroups = new ObservableCollection<HostGroupNodeModel>();
					var hostsGroups = DLPNetworkModel.Instance.HostGroups;
					foreach (var group in hostsGroups)
					{
						_importedHostsGroups.Add(new HostGroupNodeModel(group, _importedHostsGroups, this));
					}
				}
				return _importedHostsGroups;
			}
		}

		public bool IsGrouped
		{
			get
			{
				return _selectedHost is HostGroupNodeModel ? true : false;
			}
		}

		private IAddTargetElement _selectedHost;
		public IAddTargetElement SelectedHost
		{
			get
			{
				return _selectedHost;
			}
			set
			{
				_selectedHost = value;
				NotifyPropertyChanged("SelectedHost");
				// Each newly selected element gets the same filter instance, so its FilteredShares
				// use the dialog's current settings.
				if (_selectedHost != null)
					_selectedHost.Filter = Filter;
				NotifyPropertyChanged("IsGrouped");
				// Makes WPF re-query CanExecute so SelectAllCommand updates for the new selection.
				CommandManager.InvalidateRequerySuggested();
			}
		}

		public bool Focusable
		{
			get { return false; }
		}

		public List<string> GetCheckedTargets()
		{
			// Collect the checked targets of every host group into one list.
			var selectedTargets = ImportedHostsGroups.Aggregate(new List<string>(),
				(list, x) =>
				{
					list.AddRange(x.GetCheckedTargets());
					return list;
				}
			);
			// Remove  duplicities
			var uniqueTargets = new HashSet<string>(selectedTargets);

			// Parse it to list and return
			return uniqueTargets.ToList();
		}

		private RelayCommand<string> _selectAllCommand;
		public RelayCommand<string> SelectAllCommand
		{
			get
			{
				return _selectAllCommand ??
					(_selectAllCommand = new RelayCommand<string>(OnSelectAll, CanSelectAll));
			}
		}

		private bool CanSelectAll(string selectMode)
		{
			// The command is disabled when nothing is selected or the selection has no shares at
			// all, even though the filtered set may be empty for other reasons.
			return SelectedHost != null && SelectedHost.Shares.Count != 0;
		}

		private void OnSelectAll(string selectMode)
		{
			if (SelectedHost != null)
			{
				foreach (ShareDetailModel item in SelectedHost.FilteredShares)
				{
					// "Select" checks every listed share. "Deselect" unchecks only shares that
					// matched the filter, so a share listed only because it is checked stays
					// checked. Any other mode changes nothing.
					if (selectMode == "Select")
						item.IsChecked = true;
					if (selectMode == "Deselect")
						if ((item.isFilterMatched))
						{
							item.IsChecked = false;
						}
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}
}
