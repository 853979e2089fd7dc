/*
 * Builds the two-branch criteria tree shown while editing a summary pattern: a "My Criteria" node
 * for custom patterns and a "System Criteria" node for system patterns. Callers set CustomPatterns
 * and SystemPatterns, then call Reset with the pattern being edited. Reset rebuilds both branches
 * and leaves out the edited pattern and any pattern containing it. It pre-checks the edited
 * pattern's direct children and routes every item's check callback to OnCriteriaCheckStateChanged.
 * It also disables the editor controls for system patterns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.CriteriaSettings {
    public class EditSummaryCriteriaTreeViewModel : INotifyPropertyChanged {

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Property Change

        public delegate void OnCriteriaCheckStateChangedHandler(EditSummaryCriteriaViewModel item, bool isChecked);
        /// <summary>
        /// Receives check changes from every top-level item built by Reset; it is read at the
        /// moment of each change, so it may be assigned before or after Reset.
        /// </summary>
        public OnCriteriaCheckStateChangedHandler OnCriteriaCheckStateChanged { get; set; }

        #endregion


        /// <summary>
        /// Holds a single category node created here; Reset reaches it with First() and only
        /// replaces that node's Children.
        /// </summary>
        private readonly ObservableCollection<EditSummaryCriteriaCategoryViewModel> _myCriteria = new ObservableCollection<EditSummaryCriteriaCategoryViewModel> {
            new EditSummaryCriteriaCategoryViewModel {
                Name = "My Criteria",
                Children = new ObservableCollection<EditSummaryCriteriaViewModel>(),
                Image = "/Resources/CriteriaIcons/usr.png"
            }
        };
        public ObservableCollection<EditSummaryCriteriaCategoryViewModel> MyCriteria {
            get { return _myCriteria; }
        }

        private readonly ObservableCollection<EditSummaryCriteriaCategoryViewModel> _systemCriteria = new ObservableCollection<EditSummaryCriteriaCategoryViewModel>
         {
             new EditSummaryCriteriaCategoryViewModel
             {
                 Name = "System Criteria",
                 Children = new ObservableCollection<EditSummaryCriteriaViewModel>(),
                Image = "/Resources/CriteriaIcons/std.png"

             }
         };

        public ObservableCollection<EditSummaryCriteriaCategoryViewModel> SystemCriteria {
            get { return _systemCriteria; }
        }

        private List<PatternDefinition> _customPatterns;
        public List<PatternDefinition> CustomPatterns {
            get { return this._customPatterns; }
            set { _customPatterns = value; }
        }

        private List<PatternDefinition> _systemPatterns;
        public List<PatternDefinition> SystemPatterns {
            get { return this._systemPatterns; }
            set { _systemPatterns = value; }
        }

        /// <summary>
        /// Checks item when its pattern is among the direct children of patternDefinition, then
        /// applies the same test down item's subtree; null Children checks nothing. Reset calls
        /// this before attaching the item's callback, so restored checks never reach
        /// OnCriteriaCheckStateChanged.
        /// </summary>
        private void RestoreCheckState(EditSummaryCriteriaViewModel item, PatternDefinition patternDefinition) {
            if (patternDefinition.Children == null) return;
            if (patternDefinition.Children.Any(child => child == item.Pattern)) {
                item.IsChecked = true;
            }
            foreach (var subItem in item.Children) {
                RestoreCheckState(subItem, patternDefinition);
            }
        }

        /// <summary>
        /// Depth-first search of parent's whole descendant tree, treating null Children as a leaf.
        /// Example: if A contains B and B contains C, HasChild(A, C) is true through the recursive
        /// call on B.
        /// </summary>
        private bool HasChild(PatternDefinition parent, PatternDefinition child) {
            if (parent.Children == null) return false;
            foreach (var pattern in parent.Children) {
                if (pattern == child) {
                    return true;
                }
                var result = HasChild(pattern, child);
                if (result) return true;
            }
            return false;
        }

        /// <summary>
        /// Both CustomPatterns and SystemPatterns must be set first, since they are enumerated
        /// directly. Skipping the edited pattern and every pattern containing it at any depth keeps
        /// the tree from offering a criterion that would include the edited pattern inside itself.
        /// </summary>
        public void Reset(PatternDefinition patternDefinition) {
            IsEditorControlsEnabled = !patternDefinition.IsSystem;

            var parent = _myCriteria.First();
            parent.Children.Clear();
            foreach (var pattern in _customPatterns) {
                if (pattern == patternDefinition || HasChild(pattern, patternDefinition)) continue;
                var item = new EditSummaryCriteriaViewModel(pattern);
                RestoreCheckState(item, patternDefinition);
                item.OnCheckStateChanged = (itm, isChecked) => {
                    if (OnCriteriaCheckStateChanged != null) {
                        OnCriteriaCheckStateChanged(itm, isChecked);
                    }
                };
                parent.Children.Add(item);
            }

            parent = _systemCriteria.First();
            parent.Children.Clear();
            foreach (var pattern in _systemPatterns) {
                if (pattern == patternDefinition || HasChild(pattern, patternDefinition)) continue;
                var item = new EditSummaryCriteriaViewModel(pattern);
                RestoreCheckState(item, patternDefinition);
                item.OnCheckStateChanged = (itm, isChecked) => {
                    if (OnCriteriaCheckStateChanged != null) {
                        OnCriteriaCheckStateChanged(itm, isChecked);
                    }
                };
                parent.Children.Add(item);
            }

            // The category collections are the same instances, so these notifications are what
            // make bindings re-read both branches after the rebuild.
            NotifyPropertyChanged("MyCriteria");
            NotifyPropertyChanged("SystemCriteria");
        }

        private bool _isEditorControlsEnabled;
        public bool IsEditorControlsEnabled {
            get {
                return _isEditorControlsEnabled;
            }
            set {
                if (_isEditorControlsEnabled != value) {
                    _isEditorControlsEnabled = value;
                    NotifyPropertyChanged("IsEditorControlsEnabled");
                }
            }
        }
    }
}
