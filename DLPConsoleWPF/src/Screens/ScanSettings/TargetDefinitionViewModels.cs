/*
 * View models for a tree of scan targets: host groups, hosts, local drives, keyword nodes, shares
 * and folders, plus two fixed criteria category nodes. Each target node wraps a
 * ScanTargetDefinition whose Value is normally the parent's Value, a backslash and the node's own
 * name, so a node's Value spells its path from the root. Hosts and groups fill Children on first
 * read with five keyword nodes and then their shares. Drives, shares and folders instead list
 * subdirectories on disk, impersonating the host's scan user when one is set. CreateChild lets a
 * caller add a node by relative name without enumerating anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DLPCommon;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.ScanSettings {
	public class PatternCategoryViewModel : HierarchicalViewModel<PatternViewModel> {
		public bool IsExpanded { get; set; }
		public bool Focusable { get; set; }
		public bool IsSelected { get; set; }
	}

	/// <summary>
	/// Fixed name and icon for the category that holds the user's own criteria.
	/// </summary>
	public class CustomCriteriaCategoryViewModel : PatternCategoryViewModel {
		public CustomCriteriaCategoryViewModel() {
			Name = "My Criteria";
            Image = "/Resources/CriteriaIcons/usr.png";
		}
	}

	/// <summary>
	/// Fixed name and icon for the category that holds the built-in criteria.
	/// </summary>
	public class SystemCriteriaCategoryViewModel : PatternCategoryViewModel {
		public SystemCriteriaCategoryViewModel() {
			Name = "System Criteria";
            Image = "/Resources/CriteriaIcons/std.png";
		}
	}

	/// <summary>
	/// Base of every target node; a subclass sets _definition, DisplayValue and GroupName in its
	/// constructor.
	/// </summary>
	public class TargetDefinitionViewModel {
		protected ScanTargetDefinition _definition;

		public string DisplayValue { get; set; }

		/// <summary>
		/// Returns a new empty collection on every read, so a node that doesn't override this shows
		/// no children and anything added to the result is lost.
		/// </summary>
		public virtual ObservableCollection<TargetDefinitionViewModel> Children {
			get { return new ObservableCollection<TargetDefinitionViewModel>(); }
		}

		/// <summary>
		/// Returns null, so only overriding node types can create a child from a relative name.
		/// </summary>
		public virtual TargetDefinitionViewModel CreateChild(string relativeValue) {
			return null;
		}

		public ScanTargetDefinition Definition { get { return _definition; } }
		public string GroupName { get; set; }
	}

	public class HostGroupTargetDefinitionViewModel : TargetDefinitionViewModel {
		private ObservableCollection<TargetDefinitionViewModel> _children;
		private readonly HostGroup _group;

		public HostGroupTargetDefinitionViewModel(HostGroup group) {
			GroupName = "Groups";
			_group = group;
			// The group name is the root Value that every child path under this node starts with.
			_definition = new HostGroupScanTargetDefinition {Value = group.Name};
			DisplayValue = group.Name;
		}

		public override ObservableCollection<TargetDefinitionViewModel> Children {
			get {
				// Built once and cached, so hosts or shares added to the group after the first
				// read don't appear.
				if (_children == null) {
					_children = new ObservableCollection<TargetDefinitionViewModel>();
					_children.Add(new AllSharesTargetDefinitionViewModel(this));
					_children.Add(new RiskSharesTargetDefinitionViewModel(this, RiskSeverity.Medium));
					_children.Add(new RiskSharesTargetDefinitionViewModel(this, RiskSeverity.High));
					_children.Add(new TypeSharesTargetDefinitionViewModel(this, true));
					_children.Add(new TypeSharesTargetDefinitionViewModel(this, false));
					// The set keeps one entry per share name across all hosts, e.g. two hosts that
					// each have "docs" give a single "docs" child; these children follow the set's
					// enumeration order, not host order.
					var shareNames = new HashSet<string>();
					_group.Hosts.ForEach(
					                     h => h.Shares.ForEach(s => shareNames.Add(s.Name)));
					foreach (string shareName in shareNames) {
						_children.Add(new SharesTargetDefinitionViewModel(this, shareName));
					}
				}
				return _children;
			}
		}

		/// <summary>
		/// Builds a share node from any name without checking that a host in the group has it.
		/// </summary>
		public override TargetDefinitionViewModel CreateChild(string relativeValue) {
			return new SharesTargetDefinitionViewModel(this, relativeValue);
		}
	}

	public class HostTargetDefinitionViewModel : TargetDefinitionViewModel {
		private ObservableCollection<TargetDefinitionViewModel> _children;
		private readonly Core.Host _host;

		public HostTargetDefinitionViewModel(Core.Host host) {
			GroupName = "Hosts";
			_host = host;
			_definition = new HostScanTargetDefinition {Value = host.Name};
			DisplayValue = host.Name;
		}

		public override ObservableCollection<TargetDefinitionViewModel> Children {
			get {
				if (_children == null) {
					_children = new ObservableCollection<TargetDefinitionViewModel> {
					                                                                	new AllSharesTargetDefinitionViewModel(this),
					                                                                	new RiskSharesTargetDefinitionViewModel(this, RiskSeverity.Medium),
					                                                                	new RiskSharesTargetDefinitionViewModel(this, RiskSeverity.High),
					                                                                	new TypeSharesTargetDefinitionViewModel(this, true),
					                                                                	new TypeSharesTargetDefinitionViewModel(this, false)
					                                                                };


					// One node per share, keeping the Share object so that node can later list its
					// folders; unlike groups, no names are merged.
					foreach (Core.Share share in _host.Shares) {
						_children.Add(new ShareTargetDefinitionViewModel(this, share));
					}
				}
				return _children;
			}
		}
	}

	public class LocalDriveTargetDefinitionViewModel : TargetDefinitionViewModel {
		private ObservableCollection<TargetDefinitionViewModel> _children;
		private readonly Share _localShare;
		private readonly string _drive;

		public Share LocalShare {
			get { return _localShare; }
		}

		public string Drive {
			get { return _drive; }
		}

		public LocalDriveTargetDefinitionViewModel(Share localShare) {
			_localShare = localShare;
			// Turns an administrative share name into a drive, e.g. "C$" becomes "C:".
			_drive = localShare.Name.Replace("$", ":");
			// Value holds only the drive, not the host, so folder Values below it are local paths
			// such as "C:\Users".
			_definition = new LocalDriveScanTargetDefinition { ParentValue = localShare.Host.Name, Value = _drive };
			GroupName = "Local Drives";
			DisplayValue = _drive;
		}

		public override ObservableCollection<TargetDefinitionViewModel> Children {
			get {
				if (_children == null) {
					_children = new ObservableCollection<TargetDefinitionViewModel> ();
					// Impersonates only when the host has a ScanUser, otherwise the listing runs
					// as the current user; the using block ends the impersonation once listing is
					// done.
					using (var impersonator = new Impersonator ()) {
						if (LocalShare.Host.ScanUser != null) {
							impersonator.Impersonate (LocalShare.Host.Name, LocalShare.Host.GetUser (), LocalShare.Host.GetPassword ());
						}
						try {
							// The trailing backslash makes "C:" mean the drive root; on Windows
							// "C:" alone means the current directory on that drive.
							var dInfo = new System.IO.DirectoryInfo (_definition.Value + "\\");
							System.IO.DirectoryInfo[] subDInfo = dInfo.GetDirectories ();
							foreach (System.IO.DirectoryInfo dInfo2 in subDInfo) {
								_children.Add (new FolderTargetDefinitionViewModel (this, dInfo2.Name));
							}
						}
						catch(Exception e) {
							// Errors are logged and swallowed, leaving the cached list empty;
							// since _children is already set, later reads don't retry.
							logger.Error("ShareTargetDefinitionViewModel.Children => {0}", e);
						}
					}
					return _children;
				}
				return _children;
			}
		}

		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger ();
	}

	public class KeywordTargetDefinitionViewModel : TargetDefinitionViewModel {
		private TargetDefinitionViewModel _parent;

		public KeywordTargetDefinitionViewModel(TargetDefinitionViewModel parent) {
			GroupName = "Keywords";
			_parent = parent;
		}

		/// <summary>
		/// Folders under keyword nodes use the keyword constructor, which has no Share, so those
		/// folders never list subdirectories.
		/// </summary>
		public override TargetDefinitionViewModel CreateChild(string relativeValue) {
			return new FolderTargetDefinitionViewModel(this, relativeValue);
		}
	}

	public class AllSharesTargetDefinitionViewModel : KeywordTargetDefinitionViewModel {
		public AllSharesTargetDefinitionViewModel(TargetDefinitionViewModel parent) : base(parent) {
			// E.g. parent Value "host1" gives "host1\All Shares", which later serves as the base
			// path for folder children.
			_definition = new AllSharesScanTargetDefinition { ParentValue = parent.Definition.Value, Value = parent.Definition.Value + "\\All Shares" };
			DisplayValue = "All Shares";
		}
	}

	public class RiskSharesTargetDefinitionViewModel : KeywordTargetDefinitionViewModel {
		public RiskSharesTargetDefinitionViewModel(TargetDefinitionViewModel parent, RiskSeverity risk) : base(parent) {
			string displayValue;
			// Any value other than Low or Medium, High included, gets the high-risk label; the
			// label also becomes the last segment of Value.
			switch (risk) {
				case RiskSeverity.Low:
					displayValue = "Low Risk Shares";
					break;
				case RiskSeverity.Medium:
					displayValue = "Medium Risk Shares";
					break;
				default:
					displayValue = "High Risk Shares";
					break;
			}
			// Risk is kept as its integer value of the enum.
			_definition = new RiskSharesTargetDefinition {
				Risk = (int)risk,
				ParentValue = parent.Definition.Value,
				Value = parent.Definition.Value + "\\" + displayValue
			};
			DisplayValue = displayValue;
		}
	}

	public class TypeSharesTargetDefinitionViewModel : KeywordTargetDefinitionViewModel {
		public TypeSharesTargetDefinitionViewModel(TargetDefinitionViewModel parent, bool isAdministrative) : base(parent) {
			// True selects administrative shares, labelled "System Shares"; false selects "User
			// Shares".
			string displayValue = isAdministrative ? "System Shares" : "User Shares";
			_definition = new TypeSharesTargetDefinition {
			                                             	IsAdministrative = isAdministrative,
			                                             	ParentValue = parent.Definition.Value,
			                                             	Value = parent.Definition.Value + "\\" + displayValue
			                                             };
			DisplayValue = displayValue;
		}
	}

	public class SharesTargetDefinitionViewModel : TargetDefinitionViewModel {
		private TargetDefinitionViewModel _parent;

		public SharesTargetDefinitionViewModel(TargetDefinitionViewModel parent, string shareName) {
			GroupName = "Shares";
			_parent = parent;
			// Keeps only the name, not a Share object, and doesn't override Children, so this node
			// is always a leaf.
			_definition = new ShareScanTargetDefinition { ParentValue = parent.Definition.Value, Value = parent.Definition.Value + "\\" + shareName };
			DisplayValue = shareName;
		}
	}

	public class ShareTargetDefinitionViewModel : TargetDefinitionViewModel {
		private ObservableCollection<TargetDefinitionViewModel> _children;
		private TargetDefinitionViewModel _parent;
		private readonly Core.Share _share;

		public Core.Share Share
		{
			get { return _share; }
		}

		public ShareTargetDefinitionViewModel(TargetDefinitionViewModel parent, Core.Share share) {
			GroupName = "Shares";
			_parent = parent;
			_share = share;
			_definition = new ShareScanTargetDefinition { ParentValue = parent.Definition.Value, Value = parent.Definition.Value + "\\" + share.Name };
			DisplayValue = share.Name;
		}

		public override ObservableCollection<TargetDefinitionViewModel> Children {
			get {
				if (_children == null) {
					_children = new ObservableCollection<TargetDefinitionViewModel>();
					using (Impersonator impersonator = new Impersonator ()) {
						if (_share.Host.ScanUser != null) {
							impersonator.Impersonate (_share.Host.Name, _share.Host.GetUser (), _share.Host.GetPassword ());
						}
						try {
							// Prefixing two backslashes turns a Value such as "host1\docs" into
							// the UNC path "\\host1\docs".
							var dInfo = new System.IO.DirectoryInfo ("\\\\" + _definition.Value);
							System.IO.DirectoryInfo[] subDInfo = dInfo.GetDirectories ();
							foreach (System.IO.DirectoryInfo dInfo2 in subDInfo) {
								_children.Add (new FolderTargetDefinitionViewModel (this, dInfo2.Name));
							}
						}
						catch(Exception e) {
							logger.Error("ShareTargetDefinitionViewModel.Children => {0}", e);
						}
					}
					return _children;
				}
				return _children;
			}
		}

		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger ();
	}

	public class FolderTargetDefinitionViewModel : TargetDefinitionViewModel {
		private ObservableCollection<TargetDefinitionViewModel> _children;
		private TargetDefinitionViewModel _parent;
		private readonly string _hostOrGroup;
		private readonly string _shareName;
		private readonly Share _share;
		private readonly string _baseSharePath;

		public string HostOrGroup {
			get { return _hostOrGroup; }
		}

		public string ShareName {
			get { return _shareName; }
		}

		public Share Share {
			get { return _share; }
		}

		public string BaseSharePath {
			  get { return _baseSharePath;  }
		}

		/// <summary>
		/// For a drive the base path is the drive itself, e.g. "C:", and RelativePath is just
		/// folderName, so Value "C:\Users" has RelativePath "Users".
		/// </summary>
		public FolderTargetDefinitionViewModel(LocalDriveTargetDefinitionViewModel parent, string folderName) {
			_parent = parent;
			_share = parent.LocalShare;
			_hostOrGroup = _share.Host.Name;
			_shareName = _share.Name;
			_baseSharePath = _parent.DisplayValue;
			GroupName = "Folders";
			_definition = new FolderScanTargetDefinition {
														 	ShareName = _shareName,
														 	HostOrGroupName = _hostOrGroup,
														 	ParentValue = _parent.Definition.Value,
														 	Value = _parent.Definition.Value + "\\" + folderName,
														 	RelativePath = folderName
														 };
			DisplayValue = folderName;
		}

		public FolderTargetDefinitionViewModel(ShareTargetDefinitionViewModel parent, string folderName) {
			_parent = parent;
			_share = parent.Share;

			_hostOrGroup = _share.Host.Name;
			_shareName = _share.Name;
			// The base path "host\share" equals the parent share's Value, which lets Init strip
			// it, e.g. "host1\docs\a" gives RelativePath "a".
			_baseSharePath = _hostOrGroup + "\\" + _shareName;
			Init (folderName);
		}

		public FolderTargetDefinitionViewModel(FolderTargetDefinitionViewModel parent, string folderName) {
			_parent = parent;
			_share = parent.Share;
			// Share, host, share name and base path pass unchanged down every folder level, so
			// RelativePath always stays relative to the same share or drive.
			_hostOrGroup = parent._hostOrGroup;
			_shareName = parent._shareName;
			_baseSharePath = parent._baseSharePath;
			// Without a Share there is no host to impersonate or path to list, so an empty cached
			// list stops the Children getter from reaching disk.
			if (_share == null) {
				_children = new ObservableCollection<TargetDefinitionViewModel>();
			}
			Init (folderName);
		}

		public FolderTargetDefinitionViewModel(KeywordTargetDefinitionViewModel parent, string folderName) {
			_parent = parent;
			_share = null;
			// The keyword's ParentValue is the host or group name, and its DisplayValue stands in
			// as the share name, e.g. "All Shares".
			_hostOrGroup = parent.Definition.ParentValue;
			_shareName = parent.DisplayValue;
			// This equals the keyword node's Value (host, backslash, label), so Init can strip it
			// from folder paths.
			_baseSharePath = _hostOrGroup + "\\" + _shareName;
			if (_share == null) {
				_children = new ObservableCollection<TargetDefinitionViewModel>();
			}
			Init (folderName);
		}

		/// <summary>
		/// Shared by every constructor except the local-drive one; needs _parent, _baseSharePath,
		/// _shareName and _hostOrGroup set first.
		/// </summary>
		void Init(string folderName)
		{
			GroupName = "Folders";
			string folderPath = _parent.Definition.Value + "\\" + folderName;
			_definition = new FolderScanTargetDefinition {
															ShareName = _shareName,
															HostOrGroupName = _hostOrGroup,
															ParentValue = _parent.Definition.Value,
															Value = _parent.Definition.Value + "\\" + folderName,
															RelativePath = folderPath.Remove (0, _baseSharePath.Length + 1)
														 };
			DisplayValue = folderName;
		}


		public override ObservableCollection<TargetDefinitionViewModel> Children {
			get {
				if (_children == null) {
					_children = new ObservableCollection<TargetDefinitionViewModel>();
					using (Impersonator impersonator = new Impersonator ()) {
						if (_share.Host.ScanUser != null) {
							impersonator.Impersonate (_share.Host.Name, _share.Host.GetUser (), _share.Host.GetPassword ());
						}

						try
						{
							// A colon appears only in local-drive paths such as "C:\Users\x",
							// which are used as-is; any other Value is a host-relative path and
							// gets the UNC prefix.
							string shareAndPath =  _definition.Value.Contains (":") ? _definition.Value : "\\\\" + _definition.Value;
							var dInfo = new System.IO.DirectoryInfo (shareAndPath);
							System.IO.DirectoryInfo[] subDInfo = dInfo.GetDirectories ();
							foreach (System.IO.DirectoryInfo dInfo2 in subDInfo) {
								// Children use the folder-parent constructor, so they inherit this
								// node's Share and base path.
								_children.Add (new FolderTargetDefinitionViewModel (this, dInfo2.Name));
							}
						} catch(Exception e) {
							logger.Error("ShareTargetDefinitionViewModel.Children => {0}", e);
						}
					}
					return _children;
				}
				return _children;
			}
		}

		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger ();
	}
}
