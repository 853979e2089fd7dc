using System;
using System.Collections.Generic;
using System.Linq;
using DLPConsoleWPF.Core.Network;
using System.Collections.ObjectModel;
using System.Windows;
using DLPConsoleWPF.Dialogs;
using NLog;
using System.Windows.Threading;
using DLPConsoleWPF.Screens;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.HostProfile
{
	/// <summary>
	/// View model for one host's share list. It subscribes to the network model and profiler
	/// singletons when constructed.
	/// </summary>
	class HostProfilePanelViewModel : DispatcherObject, System.ComponentModel.INotifyPropertyChanged
	{
	    private NetworkScanner _scanner = new NetworkScanner();
		
		static Logger logger = LogManager.GetCurrentClassLogger();

		private const string NEVER = "Never";

		public HostProfilePanelViewModel()
		{
			// The list is rebuilt only when the updated host is the one on display. Updates to
			// other hosts are ignored.
			DLPNetworkModel.Instance.OnHostUpdated += new DLPNetworkModel.OnHostUpdatedHandler((h) =>
				{
					if (h == CurrentHost)
						DoShowHost();
				});
			// Each completed share is persisted here. SaveChanges runs under the shared DbLock so
			// it does not overlap other users of the context.
			SharesProfiler.Instance.OnShareCompleted += new SharesProfiler.OnShareCompletedHandler(this.OnShareCompleted);
		}

		private Host _currentHost;

		public Host CurrentHost
		{
			get { return _currentHost; }
			set 
			{
				// Assigning the same host again does nothing, so the list is not rebuilt.
				if (_currentHost != value)
				{
					_currentHost = value;
					NotifyPropertyChanged("CurrentHost");
					DoShowHost();
				}
			}
		}

		void DoShowHost()
		{
			// The list is cleared before the null check, so a null host leaves it empty and
			// NoDataVisibility shows.
			Shares.Clear();
			if (_currentHost == null)
				return;
			foreach (DLPConsoleWPF.Core.Share sh in _currentHost.Shares)
			{
				Shares.Add(new ProfiledShareViewModel(sh));
			}
			NotifyPropertyChanged("Shares");
			NotifyPropertyChanged("NoDataVisibility");
		}

		ObservableCollection<ProfiledShareViewModel> _shares;
		public ObservableCollection<ProfiledShareViewModel> Shares
		{
			get
			{
				return _shares;
			}
			set
			{
				_shares = value;
				// An empty property name tells WPF bindings that every property on this object
				// changed.
				NotifyPropertyChanged("");
			}
		}

		public Visibility NoDataVisibility
		{
			get
			{
				if (_shares == null || _shares.Count <= 0)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}
		
		/// <summary>
		/// Each read builds a new filtered copy of _shares. A copy already bound does not follow
		/// later changes.
		/// </summary>
		public ObservableCollection<ProfiledShareViewModel> AdministrativeShares
		{
			get
			{
				return new ObservableCollection<ProfiledShareViewModel>
                    (from x in _shares where x.IsAdministrative select x);
			}
		}

		public ObservableCollection<ProfiledShareViewModel> UserShares
		{
			get
			{
                return new ObservableCollection<ProfiledShareViewModel>
				    (from x in _shares where x.IsAdministrative == false select x);
			}
		}

		int _foldersCount;
		public int FoldersCount
		{
			get { return _foldersCount; }
			set { _foldersCount = value; }
		}

		ProfiledShareViewModel _selectedShareViewModel;

		public ProfiledShareViewModel SelectedShareViewModel
		{
			get 
			{
				// An explicitly set selection wins. Otherwise the first share whose IsSelected
				// flag is set is used.
				if (_selectedShareViewModel != null)
					return _selectedShareViewModel;
                return _shares != null ? _shares.FirstOrDefault(x => x.IsSelected == true): null;
			}

			set 
			{
				// The previous selection's flag is cleared first, so only one share chosen through
				// this setter is marked.
				if (_selectedShareViewModel != null)
					_selectedShareViewModel.IsSelected = false;
				_selectedShareViewModel = value;
				if (_selectedShareViewModel != null)
					_selectedShareViewModel.IsSelected = true;
				// The path and the last-assessed text derive from the selection, so they are
				// raised together with it.
				NotifyPropertyChanged("SelectedSharePath");
				NotifyPropertyChanged("SelectedShareViewModel");
                NotifyPropertyChanged("LastAssessed");
                NotifyPropertyChanged("LastAssessedVisibility");
			}
		}

		public string SelectedSharePath
		{
			get
			{
				if (SelectedShareViewModel != null)
					return SelectedShareViewModel.SharePath;
				return "N//A";
			}
		}

		RelayCommand _refreshSharesCommand;

		public RelayCommand RefreshSharesCommand
		{
			get
			{
				if (_refreshSharesCommand == null)
					_refreshSharesCommand = 
						new RelayCommand((param) =>
						{
							OnRefreshShares();
						});
				return _refreshSharesCommand;
			}
		}

		MessageDialog _dialog;
		
		void CloseProgress()
		{
			this.Dispatcher.BeginInvoke(new Action(()=>
				{
					_dialog.Close();
				}));
		}
		
		void OnShareCompleted(Share sh, bool completed)
		{
			// SaveProfile writes the profile into SerializedProfile and saves under DbLock.
			sh.SaveProfile();
		}

		void OnRefreshShares()
		{
			bool scanning;
			// scanning is captured so the dialog title can tell scanning from profiling. Profiling
			// is checked only when the host is not scanning.
			if ((scanning = _currentHost.IsScanningActive()) || _currentHost.IsProfilingActive())
			{
				var dlg = new MessageDialog()
				{
					Title = scanning ? "Host is being scanned" : "Host is being profiled",
					Kind = MessageDialog.DialogKind.dkOK,
					Prompt = "Can't refresh shares",
				};
				dlg.ShowDialog();
				return;
			}
			
			// Found shares collect here and reach the host in one UpdateShares call when the
			// server finishes.
			List<Share> shares = new List<Share>();

			_scanner = new NetworkScanner();

			_scanner.OnServerFinished += (server, hostState, error) =>
			{
                // Results are matched to hosts by name. A server not in the all-hosts group is
                // ignored.
                var host = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name == server); 
                if (host == null)
                    return;
				logger.Debug("#CRITICAL UI SLOWDOWN 7# OnServerFinished()=> host = {0}, state = {1}", host.Name, error ?? "");
                host.HostState = hostState;
                host.UpdateShares(shares);
                // Invoke runs the close on the dialog's dispatcher thread, whichever thread raised
                // the callback.
                Dispatcher.Invoke(new Action(_dialog.Close));                
			};

			_scanner.OnShareFound += (server, share) =>
			{
				var host = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name == server);
				if (host == null)
					return;
				var risk = DLPConsoleWPF.Core.EffectiveRights.SecurityRiskCalculation.CalculateSecurityRisk(
					   share.NetName, share.ShareSD, share.ShareSDResolved, share.ObjectSD, share.ObjectSDResolved, share.ShareType);
				// The calculated risk is stored as an int. Shares of type Special are marked
				// administrative.
				var dShare = new Share()
				{
					Name = share.NetName,
					AccessRisk = (int)risk,
					IsAdministrative = share.ShareType == DLP.Network.ShareEnumerator.ShareType.Special,
					Host = host
				};
                shares.Add(dShare);        
			};
			_dialog = new MessageDialog()
			{
				Title = "Refreshing shares...",
				Kind = MessageDialog.DialogKind.dkCancel,
				ContentControl = new Spinner()
				{
					IsAnimated = true,
					Margin = new Thickness(10, 0, 0, 0),
				},
				OnCancel = () =>
					{
						CancelRefresh();
					},
			};
			_dialog.ContentControl.RenderTransform
				= new System.Windows.Media.ScaleTransform(3.0, 3.0);

			// The scan starts once the dialog exists, which OnServerFinished closes.
            _scanner.InvestigateSingleServer(_currentHost.GetUser(), _currentHost.GetPassword(), _currentHost.Name);
			// ShowDialog blocks until the dialog is closed by OnServerFinished or by Cancel.
			_dialog.ShowDialog();
		}

        public Visibility LastAssessedVisibility
        {
            get
            {
                // Compares against the NEVER text, so the row collapses when no share is selected
                // or it has no start time.
                return LastAssessed == NEVER ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string LastAssessed
        {
            get
            {
                if (SelectedShareViewModel == null || SelectedShareViewModel.Share.Profile.StartTime == null)
                    return NEVER;
                return SelectedShareViewModel.Share.Profile.StartTime.ToString();
            }
        }

        void CancelRefresh()
        {
            // Clearing the callbacks stops further shares from being added to the pending list,
            // and the partial list from reaching the host.
            _scanner.OnServerFound = null;
            _scanner.OnShareFound = null;
            _scanner.OnServerFinished = null;
        }

		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
			}
		}

		#endregion //INotifyPropertyChanged Members
	}
}
