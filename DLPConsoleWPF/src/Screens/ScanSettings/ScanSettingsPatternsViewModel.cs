/*
 * Presents two checkable lists of detection patterns, custom and system, each under one category
 * node. Whenever MyCriteria or SystemCriteria is read, its list is rebuilt from
 * DLPPatternsModel.Instance: patterns are copied, sorted by name, filtered to those not reserved
 * for summaries, wrapped in new row view models and attached to the current Scan. The checked
 * pattern ids of both lists are captured before a rebuild and reapplied afterwards, so selection
 * survives. Pattern add and remove events raise a MyCriteria change, so bound views read the
 * getter again and the list is rebuilt. The select-all and deselect-all commands set every row in
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DLPConsoleWPF.Screens.ScanSettings
{
    public class ScanSettingsPatternsViewModel : INotifyPropertyChanged
    {
        private DLPConsoleWPF.Core.Scan _scan;
        private RelayCommand _selectAllCommand;
        private RelayCommand _deselectAllCommand;
        /// <summary>
        /// Each collection holds exactly one category node, and the members below call First() on
        /// it, which throws InvalidOperationException if the collection is ever emptied.
        /// </summary>
        private readonly ObservableCollection<CustomCriteriaCategoryViewModel> _myCriteria = new ObservableCollection<CustomCriteriaCategoryViewModel>()
		{
			new CustomCriteriaCategoryViewModel()
		};

        private readonly ObservableCollection<SystemCriteriaCategoryViewModel> _systemCriteria = new ObservableCollection<SystemCriteriaCategoryViewModel>()
		{
			new SystemCriteriaCategoryViewModel()
		};
        public event PropertyChangedEventHandler PropertyChanged;

        public ScanSettingsPatternsViewModel()
        {
            _myCriteria = new ObservableCollection<CustomCriteriaCategoryViewModel>()
		{
			new CustomCriteriaCategoryViewModel()
		};
            _systemCriteria = new ObservableCollection<SystemCriteriaCategoryViewModel>()
		{
			new SystemCriteriaCategoryViewModel()
		};

            // The singleton's events keep a reference to this instance through these lambdas for
            // as long as they stay subscribed.
            DLPConsoleWPF.Core.DLPPatternsModel.Instance.OnPatternAdded += (DLPConsoleWPF.Core.PatternDefinition def) =>
            {
                // Raising MyCriteria makes bindings read that getter again, which is what actually
                // rebuilds the custom list; the pattern argument is not used.
                NotifyPropertyChanged("MyCriteria");
            };

            DLPConsoleWPF.Core.DLPPatternsModel.Instance.OnPatternRemoved += (DLPConsoleWPF.Core.PatternDefinition def) =>
            {
                NotifyPropertyChanged("MyCriteria");
            };
        }


        /// <summary>
        /// Refreshes only the displayed name of the existing custom rows, without rebuilding them
        /// or touching their checked state.
        /// </summary>
        public void UpdateCustomCriteria()
        {

            var children = _myCriteria.First().Children;
            foreach (PatternViewModel pat in children)
            {
                pat.NotifyPropertyChanged("Name");
            }
        }
        public ObservableCollection<CustomCriteriaCategoryViewModel> MyCriteria
        {
            get
            {
                // ToList makes a separate list, so sorting it leaves the model's own collection
                // order unchanged.
                List<DLPConsoleWPF.Core.PatternDefinition> patterns = DLPConsoleWPF.Core.DLPPatternsModel.Instance.CustomPatterns.ToList();
                patterns.Sort(delegate(DLPConsoleWPF.Core.PatternDefinition x, DLPConsoleWPF.Core.PatternDefinition y)
                {
                    // string.Compare is culture-sensitive and sorts a null name before any other
                    // name.
                    return string.Compare(x.Name, y.Name);
                });

                if (_myCriteria.Count > 0)
                {
                    // The checked ids of both lists: SelectByGuids below sets the rows of both.
                    var selected = GetSelectedPatterns();

                    // Every read of this getter discards the old rows and creates new view models,
                    // so row objects held elsewhere go stale after any read.
                    _myCriteria.First().Children.Clear();

                    foreach (var pat in patterns)
                    {
                        if (pat.IsOnlyForUseInSummaries == false)
                        {
                            var patternVM = new PatternViewModel(pat);
                            // Until Scan is set, _scan is null and rows are attached to null.
                            patternVM.Attach(_scan);
                            _myCriteria.First().Children.Add(patternVM);
                        }
                    }

                    // For example, if patterns A and C were checked and B is newly added, the
                    // rebuilt rows A and C are checked and B is unchecked; rows of the system list
                    // are reset to match as well.
                    SelectByGuids(selected);
                }
                return _myCriteria;
            }
        }

        public ObservableCollection<SystemCriteriaCategoryViewModel> SystemCriteria
        {
            get
            {
                List<DLPConsoleWPF.Core.PatternDefinition> patterns = DLPConsoleWPF.Core.DLPPatternsModel.Instance.SystemPatterns.ToList();
                patterns.Sort(delegate(DLPConsoleWPF.Core.PatternDefinition x, DLPConsoleWPF.Core.PatternDefinition y)
                {
                    return string.Compare(x.Name, y.Name);
                });

                // NeedsToUpdate currently returns true for any input, so the system list is
                // rebuilt on every read just like the custom one.
                if (_systemCriteria.Count > 0 && NeedsToUpdate(_systemCriteria.First().Children, patterns))
                {
                    // The checked ids of both lists: SelectByGuids below sets the rows of both.
                    var selected = GetSelectedPatterns();

                    _systemCriteria.First().Children.Clear();

                    foreach (var pat in patterns)
                    {
                        if (pat.IsOnlyForUseInSummaries == false)
                        {
                            var patternVM = new PatternViewModel(pat);
                            patternVM.Attach(_scan);
                            _systemCriteria.First().Children.Add(patternVM);
                        }
                    }

                    SelectByGuids(selected);
                }
                return _systemCriteria;
            }
        }

        /// <summary>
        /// Ignores both arguments.
        /// </summary>
        bool NeedsToUpdate(ObservableCollection<PatternViewModel> first, List<DLPConsoleWPF.Core.PatternDefinition> second)
        {
            return true;
        }

        public DLPConsoleWPF.Core.Scan Scan
        {
            get
            {
                return _scan;
            }
            set
            {
                // _scan is assigned first because the getters read below rebuild both lists and
                // attach each new row to _scan; the loops then attach every row once more.
                _scan = value;
                NotifyPropertyChanged("Scan");
                foreach (PatternViewModel pat in MyCriteria.First().Children)
                {
                    pat.Attach(_scan);
                }
                foreach (PatternViewModel pat in SystemCriteria.First().Children)
                {
                    pat.Attach(_scan);
                }
            }
        }

        /// <summary>
        /// Every row in both lists receives an explicit state, so a row whose id is missing from
        /// selected becomes unchecked; a null list throws on the first row.
        /// </summary>
        public void SelectByGuids(List<Guid> selected)
        {
            foreach (PatternViewModel pat in _myCriteria.First().Children)
            {
                if (selected.Contains(pat.Pattern.Id))
                {
                    pat.SetCheckedState(true);
                }
                else
                {
                    pat.SetCheckedState(false);
                }
            }

            foreach (PatternViewModel pat in _systemCriteria.First().Children)
            {
                if (selected.Contains(pat.Pattern.Id))
                {
                    pat.SetCheckedState(true);
                }
                else
                {
                    pat.SetCheckedState(false);
                }
            }
        }

        /// <summary>
        /// Custom ids come first, then system ids; an id checked in both lists appears twice.
        /// </summary>
        public List<Guid> GetSelectedPatterns()
        {
            var retval = new List<Guid>();
            foreach (PatternViewModel pat in _myCriteria.First().Children.Where(x => x.IsChecked == true))
            {
                retval.Add(pat.Pattern.Id);
            }
            foreach (PatternViewModel pat in _systemCriteria.First().Children.Where(x => x.IsChecked == true))
            {
                retval.Add(pat.Pattern.Id);
            }
            return retval;
        }

        /// <summary>
        /// Gets the SelectAllCommand
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // Created on first access and cached, so bindings always get the same command;
                    // the command parameter is ignored.
                    _selectAllCommand = new RelayCommand(
                        param => this.OnSelectAll());
                }
                return _selectAllCommand;
            }
        }

        private void OnSelectAll()
        {
            var patterns = _myCriteria.First().Children;

            foreach (PatternViewModel pat in patterns)
            {
                // Goes through the IsChecked setter, whereas SelectByGuids uses SetCheckedState.
                pat.IsChecked = true;
            }
            patterns = _systemCriteria.First().Children;
            foreach (PatternViewModel pat in patterns)
            {
                pat.IsChecked = true;
            }
        }



        /// <summary>
        /// Gets the DeselectAllCommand
        /// </summary>
        public RelayCommand DeselectAllCommand
        {
            get
            {
                if (_deselectAllCommand == null)
                {
                    _deselectAllCommand = new RelayCommand(
                        param => this.OnDeselectAll());
                }
                return _deselectAllCommand;
            }
        }

        /// <summary>
        /// An empty name means every property changed, so bindings read both list getters again and
        /// both lists are rebuilt with their checks kept.
        /// </summary>
        public void RefreshView()
        {
            NotifyPropertyChanged("");
        }

        private void OnDeselectAll()
        {
            var patterns = _myCriteria.First().Children;
            foreach (PatternViewModel pat in patterns)
            {
                pat.IsChecked = false;
            }
            patterns = _systemCriteria.First().Children;
            foreach (PatternViewModel pat in patterns)
            {
                pat.IsChecked = false;
            }
        }

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
