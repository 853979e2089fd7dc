/*
 * Wraps one PatternDefinition as a row of the criteria tree. Name and IsOnlyForUseInSummaries read
 * and write the wrapped definition directly and, when a value changes, push it to
 * DLPPatternsModel.Instance.UpdatePatternDefinition. IsChecked lives only in this object and
 * reports changes both as PropertyChanged and through OnCheckStateChanged. Parent links give each
 * row its depth, and Image picks an icon from the definition's system flag and type.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.CriteriaSettings {
    public class EditSummaryCriteriaViewModel : INotifyPropertyChanged {
        private readonly PatternDefinition _patternDefinition;

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Property Change

        public delegate void OnCheckStateChangedHandler(EditSummaryCriteriaViewModel item, bool isChecked);
        /// <summary>
        /// Raised from the IsChecked setter after PropertyChanged, and only on a real change; the
        /// tree view model assigns it to forward checks upward.
        /// </summary>
        public OnCheckStateChangedHandler OnCheckStateChanged { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// A row built this way has no parent, so its Level is 0.
        /// </summary>
        public EditSummaryCriteriaViewModel(PatternDefinition definition) : this(null, definition) {

        }

        public EditSummaryCriteriaViewModel(EditSummaryCriteriaViewModel parent, PatternDefinition definition) {
            _patternDefinition = definition;
            _name = definition.Name;
            Parent = parent;
        }

        #endregion

        public PatternDefinition Pattern {
            get { return _patternDefinition; }
        }

        private bool _isChecked;
        public bool IsChecked {
            get {
                return _isChecked;
            }
            // Assigning the current value does nothing, so neither the notification nor the
            // callback fires.
            set {
                if (_isChecked != value) {
                    _isChecked = value;
                    NotifyPropertyChanged("IsChecked");
                    if (OnCheckStateChanged != null) OnCheckStateChanged(this, _isChecked);
                }
            }
        }

        /// <summary>
        /// Counts Parent links up to the root by recursion: a root row gives 0, its child 1, a
        /// grandchild 2.
        /// </summary>
        public int Level {
            get {
                if (Parent == null) return 0;
                return (1 + Parent.Level);
            }
        }

        private EditSummaryCriteriaViewModel _parent;
        public EditSummaryCriteriaViewModel Parent {
            get { return _parent; }
            set {
                _parent = value;
            }
        }

        private ObservableCollection<EditSummaryCriteriaViewModel> _children = new ObservableCollection<EditSummaryCriteriaViewModel>();
        public ObservableCollection<EditSummaryCriteriaViewModel> Children {
            get { return _children; }
            set { _children = value; }
        }

        private string _name;
        /// <summary>
        /// Returns whatever the wrapped definition currently holds rather than a copy taken at
        /// construction.
        /// </summary>
        public string Name {
            get {
                return _patternDefinition.Name;
            }
            set {
                // Only a changed name is written and persisted; the definition is changed in
                // place, so every holder of that same instance sees the new name.
                if (_patternDefinition.Name != value) {
                    _patternDefinition.Name = value;
                    NotifyPropertyChanged("Name");

                    var model = DLPPatternsModel.Instance;
                    model.UpdatePatternDefinition(_patternDefinition);
                }
            }
        }

        public bool IsOnlyForUseInSummaries {
            get { return _patternDefinition.IsOnlyForUseInSummaries; }
            set {
                if (_patternDefinition.IsOnlyForUseInSummaries != value) {
                    _patternDefinition.IsOnlyForUseInSummaries = value;
                    NotifyPropertyChanged("IsOnlyForUseInSummaries");
                    var model = DLPPatternsModel.Instance;
                    model.UpdatePatternDefinition(_patternDefinition);
                }
            }
        }

        /// <summary>
        /// The definition's Type is a long, so the enum members are cast to compare. Example: a
        /// non-system Regex pattern yields usr_reg.png. Any other type value falls through to an
        /// empty string.
        /// </summary>
        public string Image {
            get {
                if (_patternDefinition.IsSystem) {
                    switch (_patternDefinition.Type) {
                        case (long)PatternDefinition.PatternType.Summary:
                            return "/Resources/CriteriaIcons/std_sum.png";
                        case (long)PatternDefinition.PatternType.Regex:
                            return "/Resources/CriteriaIcons/std_reg.png";
                        case (long)PatternDefinition.PatternType.Keywords:
                            return "/Resources/CriteriaIcons/std_key.png";
                    }
                }
                else {
                    switch (_patternDefinition.Type) {
                        case (long)PatternDefinition.PatternType.Summary:
                            return "/Resources/CriteriaIcons/usr_sum.png";
                        case (long)PatternDefinition.PatternType.Regex:
                            return "/Resources/CriteriaIcons/usr_reg.png";
                        case (long)PatternDefinition.PatternType.Keywords:
                            return "/Resources/CriteriaIcons/usr_key.png";
                    }
                }
                return "";
            }
        }
    }
}
