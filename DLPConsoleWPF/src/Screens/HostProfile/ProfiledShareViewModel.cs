/*
 * Wraps one Core Share for display, exposing its path, risk icon, content size and counts, and the
 * per-category results of its profile, and it drives reprofile and stop commands through
 * SharesProfiler. The constructor hooks the profile's document and folder callbacks, which only
 * arm a one-second DispatcherTimer. When the timer fires, Update raises change notifications and
 * reconciles the category view models with the profile results, so a burst of progress causes one
 * refresh. Profiling state changes are marshalled to the UI thread, and the profile is saved when
 * the state returns to Void.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLPConsoleWPF.Core;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ZetaLongPaths;

namespace DLPConsoleWPF.Screens.HostProfile
{
	public class ProfiledShareViewModel : System.Windows.DependencyObject, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so Update
		/// runs there.
		/// </summary>
		DispatcherTimer _updateTimer = new DispatcherTimer();

		public delegate void OnUpdatedHandler();
		/// <summary>
		/// Called at the end of every Update, after categories are reconciled.
		/// </summary>
		public OnUpdatedHandler OnUpdated { get; set; }

		public ProfiledShareViewModel(DLPConsoleWPF.Core.Share share)
		{
			_share = share;
			// These are assignments, not subscriptions, so they replace callbacks any other
			// wrapper set on the same profile; the latest wrapper receives the progress.
			_share.Profile.ProfilingDocumentFound = OnDocumentFound;
			_share.Profile.FolderProcessed = OnFolderProcessed;
			
			_share.ProfilingStateChanged =
				(s) =>
				{
					// Invoke runs the block on this object's UI thread and waits for it; the share
					// is passed in as shr.
					this.Dispatcher.Invoke(new Action<DLPConsoleWPF.Core.Share>((shr) =>
						{
							NotifyPropertyChanged("ReprofileVisibility");
							NotifyPropertyChanged("StopProfileVisibility");
							NotifyPropertyChanged("IsRunning");
							NotifyPropertyChanged("IsQueuedVisibility");
							if (s == Share.ProfilingStates.Void)
								shr.SaveProfile();
						}), _share);
				};

			// Seeds categories from results already in the profile, skipping empty categories as
			// Update does.
			_share.Profile.ProfilingResults.ForEach((dcr) =>
				{
					if (dcr.DocumentsCount == 0)
						return;
					var vm = new DocumentCategoryViewModel(dcr, share);
					_categories.Add(vm);
					_categoriesByName[dcr.DocumentCategory.Name] = vm;
				});
			
			_updateTimer.Interval = new TimeSpan(0, 0, 1);
			_updateTimer.Tick += (sender, args) =>
				{
					Update();
					// Stopping after the first tick makes the timer one-shot; LazyUpdate arms it
					// again.
					_updateTimer.Stop();
				};
		}

		/// <summary>
		/// Indexes _categories by category name so Update can find, refresh or remove an entry;
		/// both collections must be changed together.
		/// </summary>
		Dictionary<string, DocumentCategoryViewModel> _categoriesByName 
			= new Dictionary<string, DocumentCategoryViewModel>();

		ObservableCollection<DocumentCategoryViewModel> _categories =
			new ObservableCollection<DocumentCategoryViewModel>();

		bool _isUserVisible;

		public bool IsUserVisible
		{
			get { return _isUserVisible; }
			set 
			{ 
				_isUserVisible = value;
				NotifyPropertyChanged("IsUserVisible");
			}
		}

		bool _isSelected;
		bool _isExpanded;
		readonly Share _share;
		RelayCommand _reprofileCommand;
		RelayCommand _stopProfileCommand;

		public DLPConsoleWPF.Core.Share Share
		{
			get { return _share; }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set 
			{
				_isSelected = value;
				NotifyPropertyChanged("IsSelected");
				NotifyPropertyChanged("SharePath");
			}
		}

		public bool IsExpanded
		{
			get { return _isExpanded; }
			set 
			{
				_isExpanded = value;
				NotifyPropertyChanged("DetailsVisibility");
			}
		}

		public System.Windows.Visibility DetailsVisibility
		{
			get
			{
				return _isExpanded ? System.Windows.Visibility.Visible :
					System.Windows.Visibility.Collapsed;
			}
		}

		public bool IsProfiled
		{
			get
			{
				return _share.SerializedProfile != null;
			}
		}

		public string RiskIcon
		{
			get
			{
				// Risk 1 maps to medium and 2 to high; any other value, including 0, maps to low.
				switch (Share.Risk)
				{
					case 1:
						return "/Resources/RiskMedium.png";
					case 2:
						return "/Resources/RiskHigh.png";
					default:
						return "/Resources/RiskLow.png";
				}
			}
		}
		
		public string ShareTypeString
		{
			get
			{
				return IsAdministrative ? "System" : "User";
			}
		}
		
		public bool IsAdministrative
		{
			get
			{
                return Share.IsAdministrative;
			}
		}
		
		public string SharePath
		{
			get
			{
				return Share.UncPath;
			}
		}

		public string ShareName
		{
			get
			{
				return Share.Name;
			}
		}

		public decimal ShareContentSize
		{
			get
			{
				// Sum of all category sizes plus the size of files outside any category.
				return Share.Profile.ProfilingResults.Sum(x => x.DocumentsSize) +
					Share.Profile.OtherFilesSize;
			}
		}

		public string ShareContentSizeText
		{
			get
			{
				string szStr = "";
				// Picks the largest binary unit the size strictly exceeds and rounds to one
				// decimal: 1,572,864 exceeds 1,048,576 and shows as 1.5 MB, while exactly 1024 is
				// not over 1024 and shows as plain 1024.
				if (ShareContentSize > (1048576 * (decimal)1048576))
					szStr = string.Format("{0} TB",
						Decimal.Round(ShareContentSize / (1024 * 1024 * 1024 * (decimal)1024), 1));
				else
					if (ShareContentSize > (1024 * 1048576))
						szStr = string.Format("{0} GB",
							Decimal.Round(ShareContentSize / (1024 * 1024 * (decimal)1024), 1));
					else
						if (ShareContentSize > (1048576))
							szStr = string.Format("{0} MB",
								Decimal.Round(ShareContentSize / (1024 * (decimal)1024), 1));
						else
							if (ShareContentSize > (1024))
								szStr = string.Format("{0} KB",
									Decimal.Round(ShareContentSize / (decimal)1024, 1));
							else
								szStr = string.Format("{0}", Decimal.Round(ShareContentSize, 1));
				return szStr;
			}
		}
		
		public long FoldersProcessed
		{
			get
			{
				return Share.Profile.DirectoriesCount;
			}
		}

		public int ShareContentCount
		{
			get
			{
				return Share.Profile.ProfilingResults.Sum(x => x.DocumentsCount) +
					(int)Share.Profile.OtherFilesCount;
			}
		}

		public void Update()
		{
			NotifyPropertyChanged("RiskIcon");
			NotifyPropertyChanged("ShareContentSize");
			NotifyPropertyChanged("ShareContentSizeText");
			NotifyPropertyChanged("ShareContentCount");
			NotifyPropertyChanged("FoldersProcessed");
			NotifyPropertyChanged("IsProfiled");

			// Reconciles each result: zero documents removes its view model if one exists, a known
			// name gets the new results pushed in, and a new name gets a new view model; names
			// absent from ProfilingResults are left untouched.
			Share.Profile.ProfilingResults.ForEach((dcr) =>
				{
					DocumentCategoryViewModel vm = null;
					if (dcr.DocumentsCount == 0)
					{
						if (_categoriesByName.TryGetValue(dcr.DocumentCategory.Name, out vm))
						{
							_categoriesByName.Remove(dcr.DocumentCategory.Name);
							_categories.Remove(vm);
						}
						return;
					}
					string key = dcr.DocumentCategory.Name;
					if (_categoriesByName.TryGetValue(key, out vm))
					{
						vm.SetProfilingResults(dcr);
						return;
					}
					vm = new DocumentCategoryViewModel(dcr, Share);
					_categories.Add(vm);
					_categoriesByName[dcr.DocumentCategory.Name] = vm;
				});
			// Categories builds a new sorted copy on every read, so this notification makes
			// bindings fetch it again.
			NotifyPropertyChanged("Categories");

			if (OnUpdated != null)
				OnUpdated();
		}

		public void LazyUpdate()
		{
			// Starting only when idle means calls within the pending second do not push the tick
			// later.
			if (!_updateTimer.IsEnabled)
				_updateTimer.Start();
		}

		public void OnDocumentFound(ZlpFileInfo doc, decimal size)
		{
			LazyUpdate();
		}
		
		public void OnFolderProcessed(ZlpDirectoryInfo dir)
		{
			LazyUpdate();
		}

		public ObservableCollection<DocumentCategoryViewModel> Categories
		{
			get
			{
				// Sorted by name, with an Other entry built from OtherFilesSize and
				// OtherFilesCount appended last when there are other files; that entry is never
				// stored in _categories.
				var list = from x in _categories orderby x.CategoryName select x;
				var ret = new ObservableCollection<DocumentCategoryViewModel>(list);
				if (_share.Profile.OtherFilesCount > 0)
				{
					ret.Add(new DocumentCategoryViewModel(new ShareProfile.CategoryResults(new DocumentCategory()
						{
							Name = "Other"
						})
					{
						DocumentsSize = _share.Profile.OtherFilesSize,
						DocumentsCount = (int)_share.Profile.OtherFilesCount,
					}, _share));
				}
				return ret;
			}
		}

		public System.Windows.Visibility ReprofileVisibility
		{
			get
			{
				return _share.ProfilingState == Share.ProfilingStates.Void ? 
					System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			}
		}

		public System.Windows.Visibility StopProfileVisibility
		{
			get
			{
				return _share.ProfilingState == Core.Share.ProfilingStates.Queued ||
					_share.ProfilingState == Core.Share.ProfilingStates.Running ?
					System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
			}
		}

		public bool IsRunning
		{
			get
			{
				return _share.ProfilingState == Core.Share.ProfilingStates.Running;
			}
		}

		public System.Windows.Visibility IsQueuedVisibility
		{
			get
			{
				return _share.ProfilingState == Share.ProfilingStates.Queued ?
					System.Windows.Visibility.Visible :
					System.Windows.Visibility.Collapsed;
			}
		}

		public RelayCommand ReprofileCommand
		{
			get
			{
				return _reprofileCommand ?? (_reprofileCommand =
					new RelayCommand(param =>
						{
							OnReprofile();
						}));
			}
		}

		void OnReprofile()
		{
			// Dismisses the hint bubble for this cell and records in saved settings that it was
			// used.
			DLPBubblesEngine.Instance.CloseBubble("ShareReprofileCellBubble");
			Properties.Settings.Default.Bub_ReprofileCellActivated = true;
			Properties.Settings.Default.Save();
			// Both category collections are emptied together, so the new run's results rebuild
			// them from scratch through Update.
			_categories.Clear();
			_categoriesByName.Clear();
			DLPConsoleWPF.Core.SharesProfiler.Instance.StartProfiling(this.Share);
		}

		public RelayCommand StopProfileCommand
		{
			get
			{
				return _stopProfileCommand ?? (_stopProfileCommand =
					new RelayCommand(param =>
					{
						OnStopProfile();
					}));
			}
		}

		void OnStopProfile()
		{
			DLPConsoleWPF.Core.SharesProfiler.Instance.StopProfiling(this.Share);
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
