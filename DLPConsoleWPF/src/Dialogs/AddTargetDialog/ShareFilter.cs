/*
 * Holds five visibility flags for shares, two by kind and three by risk, and raises
 * PropertyChanged whenever one is set. Filtrate keeps a share when it passes both the kind check
 * and the risk check, writes that result onto the share, and also keeps any checked share. It then
 * returns the kept shares sorted by UNC path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
	public class ShareFilter : INotifyPropertyChanged
	{
		private bool _highRiskVisible = true;
		public bool HighRiskVisible
		{
			get
			{
				return _highRiskVisible;
			}
			set
			{
				_highRiskVisible = value;
				NotifyPropertyChanged("HighRiskVisible");
			}
		}

		private bool _mediumRiskVisible = true;
		public bool MediumRiskVisible
		{
			get
			{
				return _mediumRiskVisible;
			}
			set
			{
				_mediumRiskVisible = value;
				NotifyPropertyChanged("MediumRiskVisible");
			}
		}

		private bool _lowRiskVisible = true;
		public bool LowRiskVisible
		{
			get
			{
				return _lowRiskVisible;
			}
			set
			{
				_lowRiskVisible = value;
				NotifyPropertyChanged("LowRiskVisible");
			}
		}

		private bool _adminShareVisible = true;
		public bool AdminShareVisible
		{
			get
			{
				return _adminShareVisible;
			}
			set
			{
				_adminShareVisible = value;
				NotifyPropertyChanged("AdminShareVisible");
			}
		}

		private bool _userShareVisible = true;
		public bool UserShareVisible
		{
			get
			{
				return _userShareVisible;
			}
			set
			{
				_userShareVisible = value;
				NotifyPropertyChanged("UserShareVisible");
			}
		}

		public IEnumerable<ShareDetailModel> Filtrate(IEnumerable<ShareDetailModel> shares)
		{
			var ret = new List<ShareDetailModel>();
			bool AdminSharesClauseMet, RiskClauseMet, Matched;
			foreach (var share in shares)
			{
				AdminSharesClauseMet = false;
				// A share passes when the flag for its kind, administrative or user, is on; with
				// both flags off no unchecked share passes.
				AdminSharesClauseMet |= share.IsAdministrative && AdminShareVisible;
				AdminSharesClauseMet |= !share.IsAdministrative && UserShareVisible;

				RiskClauseMet = false;
				// Risk values 2, 1 and 0 pair with the high, medium and low flags; any other value
				// never passes.
				RiskClauseMet |= ((share.Risk == 2) && HighRiskVisible);
				RiskClauseMet |= ((share.Risk == 1) && MediumRiskVisible);
				RiskClauseMet |= ((share.Risk == 0) && LowRiskVisible);
				Matched = AdminSharesClauseMet && RiskClauseMet;
				// The match is stored before checked state is added. For example, a checked share
				// with Risk 0 and LowRiskVisible off is still returned but has isFilterMatched
				// false.
				share.isFilterMatched = Matched;
				Matched |= share.IsChecked;
				if(Matched)
					ret.Add(share);
			}

			// Sorting with string.CompareTo is culture-sensitive, so the output order does not
			// depend on the input order.
			ret.Sort((x, y) => x.UNCPath.CompareTo(y.UNCPath));
			return ret;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(String info)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		public ShareFilter()
		{ }
	}
}
