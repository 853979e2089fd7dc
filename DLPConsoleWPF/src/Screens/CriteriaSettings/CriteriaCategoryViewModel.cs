/*
 * Tree node view models for criteria screens: one category type adds selection, expansion and
 * focus flags, while the other exposes its children through a view sorted by name.
 */
using DLPConsoleWPF.Common;

namespace DLPConsoleWPF.Screens.CriteriaSettings
{
    public class CriteriaCategoryViewModel : HierarchicalViewModel<CriteriaViewModel>
    {
        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }
        public bool Focusable { get; set; }
    }

    public class EditSummaryCriteriaCategoryViewModel : HierarchicalViewModel<EditSummaryCriteriaViewModel>
    {
        private System.Windows.Data.CollectionViewSource _sortedChildrenView;
        public System.ComponentModel.ICollectionView SortedChildren
        {
            get
            {
                // The view is built once, on first access, and then cached, so it stays bound to
                // whichever Children collection was assigned at that moment.
                if (_sortedChildrenView == null)
                {
                    _sortedChildrenView = new System.Windows.Data.CollectionViewSource();
                    _sortedChildrenView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
                    _sortedChildrenView.Source = this.Children;
                }
                return _sortedChildrenView.View;
            }
        }
    }
}
