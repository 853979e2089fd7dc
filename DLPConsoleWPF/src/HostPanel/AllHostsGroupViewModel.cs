/*
 * Reads return a new collection built from the group's children; writes swap in a new child list
 * and reparent each item to this group.
 */
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.HostPanel
{
	public class AllHostsGroupViewModel : HostGroupViewModel
	{
        public AllHostsGroupViewModel(HostGroup hostGroup, HostsPanelViewModel hostsPanelViewModel) : base(hostGroup, hostsPanelViewModel)
		{

		}

		public ObservableCollectionEx<HostsPanelItemViewModel> ActiveChildren
		{
			get
			{
			    if (Children == null)
			    {
			        _children = new ObservableCollectionEx<HostsPanelItemViewModel>();
			    }

				return new ObservableCollectionEx<HostsPanelItemViewModel>(Children);
			}
			
			set
			{
				// A null or identical list is ignored, though the full update below still runs.
				if (!ReferenceEquals(Children, value) && value != null)
				{
					_children = value;

					// Each item in the new list is pointed at this group.
					foreach (HostsPanelItemViewModel child in Children)
					{
						child.Parent = this;
					}

				}

				NotifyFullUpdate();
			}
		}
	}

}
