/*
 * Builds the criteria tree from DLPPatternsModel: user patterns under one root and system patterns
 * under the other, each wrapped in a CriteriaViewModel that reports selection through the callback
 * given at construction. Reset clears and refills both roots, so every earlier CriteriaViewModel
 * is replaced and callers must look items up again by pattern.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.CriteriaSettings
{
    /// <summary>
    /// The criteria settings tree: two fixed roots, the user's criteria and the system criteria,
    /// whose children Reset rebuilds from DLPPatternsModel in name order.
    /// </summary>
    public class CriteriaTreeViewModel
    {
        /// <summary>
        /// Each collection holds one root item, and Reset fills that item with First.
        /// </summary>
        private readonly ObservableCollection<CriteriaCategoryViewModel> _myCriteria = new ObservableCollection<CriteriaCategoryViewModel>
        {
            new CriteriaCategoryViewModel { Name = "My Criteria", Image = "/Resources/CriteriaIcons/usr.png", IsExpanded = true }
        };

        private readonly ObservableCollection<CriteriaCategoryViewModel> _systemCriteria = new ObservableCollection<CriteriaCategoryViewModel>
        {
            new CriteriaCategoryViewModel { Name = "System Criteria", Image = "/Resources/CriteriaIcons/std.png", IsExpanded = true }
        };

        private readonly Action<CriteriaViewModel> _onSelected;

        public CriteriaTreeViewModel(Action<CriteriaViewModel> onSelected)
        {
            _onSelected = onSelected;
        }

        public ObservableCollection<CriteriaCategoryViewModel> MyCriteria
        {
            get { return _myCriteria; }
        }

        public ObservableCollection<CriteriaCategoryViewModel> SystemCriteria
        {
            get { return _systemCriteria; }
        }

        /// <summary>
        /// Both roots, for one tree view.
        /// </summary>
        public IEnumerable<CriteriaCategoryViewModel> Categories
        {
            // Copied with ToList, so each read is a separate list holding both roots.
            get { return _myCriteria.Concat(_systemCriteria).ToList(); }
        }

        public IEnumerable<CriteriaViewModel> AllCriteria
        {
            // Flattens only the roots' direct children, user criteria before system criteria.
            get { return Categories.SelectMany(c => c.Children); }
        }

        public void Reset()
        {
            Fill(_myCriteria.First(), DLPPatternsModel.Instance.CustomPatterns);
            Fill(_systemCriteria.First(), DLPPatternsModel.Instance.SystemPatterns);
        }

        private void Fill(CriteriaCategoryViewModel category, List<PatternDefinition> patterns)
        {
            // Clearing first keeps repeated calls to Reset from duplicating items.
            category.Children.Clear();
            // Sorted by name in the current culture into the tree only; the model's lists keep
            // their own order.
            foreach (var pattern in patterns.OrderBy(p => p.Name, StringComparer.CurrentCulture))
            {
                category.Children.Add(new CriteriaViewModel(pattern, _onSelected));
            }
        }
    }
}
