/*
 * Holds the view models for the hosts panel. ObservableCollectionEx keeps its items ordered by
 * Name as they are inserted. HostStatusViewModel is a named group node for one host state, and it
 * holds the hosts in that state as Children.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using NLog;

namespace DLPConsoleWPF.HostPanel
{
    public class ObservableCollectionEx<T> : ObservableCollection<T> where T : HostsPanelItemViewModel
    {
        public ObservableCollectionEx() : base() { }
        public ObservableCollectionEx(List<T> l) : base(l) { }
        public ObservableCollectionEx(IEnumerable<T> l) : base(l) { }

        /// <summary>
        /// The given index is ignored, and the item goes before the first existing item whose Name
        /// compares greater than or equal to its own. For example, inserting "B" into ["A","C"]
        /// skips "A" and lands at index 1. Order holds only if every item enters through this
        /// method. The comparison uses string.CompareTo, which is culture-sensitive.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            for (int i = 0; i < Count; i++)
            {
                var t = this[i];

                switch (Math.Sign(t.Name.CompareTo(item.Name)))
                {
                    case -1:
                        continue;  // Description behind me, check next item
                    case 0:
                        // A duplicate name goes before the existing equal item.
                        base.InsertItem(i, item);
                        return;
                    case 1:
                        base.InsertItem(i, item);  // Inserting description before item
                        return;
                }
            }

            base.InsertItem(Count, item);  // End of list or empty
        }
    }

    /// <summary>
    /// HostStatus
    /// </summary>
    public class HostStatusViewModel : HostsPanelItemViewModel
    {
        private string _name;
        private ObservableCollection<HostViewModel> _children;
        private Core.HostStates _hostStatus;

        /// <summary>
        /// The status is fixed at construction, and Children must be assigned separately.
        /// </summary>
        public HostStatusViewModel(Core.HostStates status, string statusName)
        {
            _hostStatus = status;
            _name = statusName;
        }

        #region Overrides of HostsPanelItemViewModel

        /// <summary>
        /// Left empty, so selecting a group node triggers no action here.
        /// </summary>
        protected override void OnSelectionChanged(bool selected)
        {
        }

        public override string Name
        {
            get { return _name; }
        }

        public override bool CanHaveItems
        {
            get { return true; }
        }

        public ObservableCollection<HostViewModel> Children
        {
            get { return _children; }
            set { _children = value; }
        }
        public Core.HostStates HostStatus
        {
            get { return _hostStatus; }
        }
        #endregion
    }
}
