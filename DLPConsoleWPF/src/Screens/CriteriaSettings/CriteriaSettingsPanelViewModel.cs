/*
 * Holds the state behind the criteria settings page: the criteria tree, the tree of a summary's
 * children and the editor fields of one selected PatternDefinition. The tree reports a selection
 * through a callback into the SelectedCriteria setter. That setter reloads the summary tree and
 * the hits slider, revalidates distinct mode and raises a change for every property. Each editor
 * setter writes to the pattern only when the value differs, then Updated raises that property and
 * Description and passes the pattern to DLPPatternsModel.UpdatePatternDefinition. Pattern added,
 * removed and loaded events from the model rebuild the tree through Refresh, which keeps or sets
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DLPConsoleWPF.Controls;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.CriteriaSettings
{
    /// <summary>
    /// The criteria settings page: the criteria tree and the editor of the selected criteria.
    /// Edits go straight to the pattern entities; the database keeps them pending until the
    /// settings dialog is confirmed (DLPDbContext.CriteriaHandlingModes). System criteria are shown
    /// read-only.
    /// </summary>
    public class CriteriaSettingsPanelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Base name for added criteria; OnAddCriteria appends " (1)", " (2)" and so on until the
        /// name is free.
        /// </summary>
        private const string NEW_CRITERIA_NAME = "New Criteria";

        private readonly CriteriaTreeViewModel _criteriaTreeViewModel;
        private readonly EditSummaryCriteriaTreeViewModel _summaryTreeViewModel = new EditSummaryCriteriaTreeViewModel();
        private CriteriaViewModel _selectedCriteria;
        private RelayCommand _addCriteriaCommand;
        private RelayCommand _removeCriteriaCommand;
        /// <summary>
        /// Set only by ValidateDistinctMode; the error popup also needs
        /// _isCriteriaSettingsPanelVisible before it shows.
        /// </summary>
        private bool _isDistinctModeSliderValueInvalid;
        private bool _isCriteriaSettingsPanelVisible;
        private bool _isTooltipEnabled;

        public CriteriaSettingsPanelViewModel()
        {
            // Every selection made in the tree runs through the SelectedCriteria setter below.
            _criteriaTreeViewModel = new CriteriaTreeViewModel(c => SelectedCriteria = c);
            // Checking or unchecking a criteria in the summary tree adds it to or removes it from
            // the selected summary.
            _summaryTreeViewModel.OnCriteriaCheckStateChanged = OnSummaryChildCheckStateChanged;

            // A newly added pattern becomes the selection; after a removal or reload, Refresh
            // keeps the current selection if its pattern is still in the tree.
            DLPPatternsModel.Instance.OnPatternAdded += p => Refresh(p);
            DLPPatternsModel.Instance.OnPatternRemoved += p => Refresh(null);
            DLPPatternsModel.Instance.OnPatternsLoaded += () => Refresh(null);
            // Fills the tree once at construction; nothing is selected yet.
            _criteriaTreeViewModel.Reset();
        }

        public CriteriaTreeViewModel CriteriaTreeViewModel
        {
            get { return _criteriaTreeViewModel; }
        }

        public EditSummaryCriteriaTreeViewModel SummaryTreeViewModel
        {
            get { return _summaryTreeViewModel; }
        }

        /// <summary>
        /// True while the page loads another criteria into its controls, so that their change
        /// events write nothing back.
        /// </summary>
        public bool ChangingSelectedCriteria { get; private set; }

        public CriteriaViewModel SelectedCriteria
        {
            get { return _selectedCriteria; }
            set
            {
                // Reselecting the same criteria does nothing: it neither clears IsSelected nor
                // reloads the editor.
                if (_selectedCriteria == value)
                    return;
                // Set before any control is reloaded, so setting HitsSlider.CurrentValue below is
                // ignored by OnHitsSliderValueChanged instead of being written into the new
                // pattern; the finally block clears it even if loading throws.
                ChangingSelectedCriteria = true;
                try
                {
                    // Unmarking the old item first keeps at most one criteria marked selected.
                    if (_selectedCriteria != null)
                        _selectedCriteria.IsSelected = false;
                    _selectedCriteria = value;
                    if (value != null)
                    {
                        value.IsSelected = true;
                        // The summary tree is refilled from the current pattern lists each time a
                        // summary is selected, so it includes criteria added since the last time.
                        if (IsSummary)
                        {
                            _summaryTreeViewModel.CustomPatterns = DLPPatternsModel.Instance.CustomPatterns;
                            _summaryTreeViewModel.SystemPatterns = DLPPatternsModel.Instance.SystemPatterns;
                            _summaryTreeViewModel.Reset(value.Pattern);
                        }
                        // NumMatches is clamped to int.MaxValue before the cast, so a larger value
                        // shows as 2147483647 rather than wrapping to a negative number.
                        if (HitsSlider != null)
                            HitsSlider.CurrentValue = (int)Math.Min(value.Pattern.NumMatches, int.MaxValue);
                    }
                    // Runs also when value is null; IsKeywords is then false, so any distinct-mode
                    // error is cleared.
                    ValidateDistinctMode();
                    // Every editor binding reads the new criteria.
                    NotifyPropertyChanged("");
                }
                finally
                {
                    ChangingSelectedCriteria = false;
                }
            }
        }

        /// <summary>
        /// Null when nothing is selected; every editor property checks it before touching the
        /// pattern.
        /// </summary>
        private PatternDefinition Pattern
        {
            get { return _selectedCriteria == null ? null : _selectedCriteria.Pattern; }
        }

        public bool HasSelection
        {
            get { return Pattern != null; }
        }

        /// <summary>
        /// False for system criteria, which keeps them from being removed and makes summary-child
        /// changes be ignored.
        /// </summary>
        public bool IsEditable
        {
            get { return Pattern != null && !Pattern.IsSystem; }
        }

        public bool IsSummary
        {
            get { return Pattern != null && Pattern.Type == PatternDefinition.PatternType.Summary; }
        }

        public bool IsKeywords
        {
            get { return Pattern != null && Pattern.Type == PatternDefinition.PatternType.Keywords; }
        }

        public bool IsRegex
        {
            get { return Pattern != null && Pattern.Type == PatternDefinition.PatternType.Regex; }
        }

        /// <summary>
        /// The regular expression, or the comma-separated keywords.
        /// </summary>
        public string Expression
        {
            get { return Pattern == null ? null : Pattern.Expr; }
            set
            {
                // Writing the same text stores nothing. A changed keyword list can change
                // KeywordsCount, so distinct mode is checked again.
                if (Pattern != null && Pattern.Expr != value)
                {
                    Pattern.Expr = value;
                    Updated("Expression");
                    ValidateDistinctMode();
                }
            }
        }

        /// <summary>
        /// A summary matches when all of its checked criteria match ("And"), or any of them ("Or").
        /// </summary>
        public bool IsOrSummary
        {
            // Any Expr other than "Or" in any case, including null, reads as And.
            get { return Pattern != null && "Or".Equals(Pattern.Expr, StringComparison.CurrentCultureIgnoreCase); }
            set
            {
                if (Pattern != null && IsOrSummary != value)
                {
                    // Expr is rewritten as exactly "Or" or "And", whatever spelling it held
                    // before.
                    Pattern.Expr = value ? "Or" : "And";
                    Updated("IsOrSummary");
                }
            }
        }

        public bool IsCaseInsensitive
        {
            get { return Pattern != null && Pattern.IsCaseInsensitive; }
            set
            {
                if (Pattern != null && Pattern.IsCaseInsensitive != value)
                {
                    Pattern.IsCaseInsensitive = value;
                    Updated("IsCaseInsensitive");
                }
            }
        }

        public bool IsOnlyForUseInSummaries
        {
            get { return Pattern != null && Pattern.IsOnlyForUseInSummaries; }
            set
            {
                if (Pattern != null && Pattern.IsOnlyForUseInSummaries != value)
                {
                    Pattern.IsOnlyForUseInSummaries = value;
                    Updated("IsOnlyForUseInSummaries");
                }
            }
        }

        public bool IsDistinct
        {
            get { return Pattern != null && Pattern.IsDistinct; }
        }

        /// <summary>
        /// "" (none) and the validators the scanner knows.
        /// </summary>
        public IEnumerable<string> Validators
        {
            get { return new[] { "" }.Concat(PatternDefinition.Validators); }
        }

        public string Validator
        {
            // A null validator is shown as "", which matches the first entry of Validators.
            get { return Pattern == null ? null : Pattern.Validator ?? ""; }
            set
            {
                // Choosing the empty entry stores null, so the pattern never holds ""; choosing it
                // while the validator is already null changes nothing.
                var validator = string.IsNullOrEmpty(value) ? null : value;
                if (Pattern != null && Pattern.Validator != validator)
                {
                    Pattern.Validator = validator;
                    Updated("Validator");
                }
            }
        }

        public IEnumerable<PatternDefinition.Types> NewCriteriaTypes
        {
            // Types offered for new criteria; OnAddCriteria falls back to Regexp for any parameter
            // that is not a PatternDefinition.Types.
            get { return new[] { PatternDefinition.Types.Regexp, PatternDefinition.Types.Keyword, PatternDefinition.Types.Summary }; }
        }

        public string Description
        {
            // Read from the CriteriaViewModel, not the pattern; Updated raises it again after
            // every edit.
            get { return _selectedCriteria == null ? "" : _selectedCriteria.Description; }
        }

        public double DescriptionWidth { get; set; }

        /// <summary>
        /// Set when the description is wider than it is shown, so its tooltip shows it whole.
        /// </summary>
        public bool IsTooltipEnabled
        {
            get { return _isTooltipEnabled; }
            set
            {
                if (_isTooltipEnabled != value)
                {
                    _isTooltipEnabled = value;
                    NotifyPropertyChanged("IsTooltipEnabled");
                }
            }
        }

        #region Hits slider

        /// <summary>
        /// Set by the view and may be null, in which case a selection does not move the slider.
        /// </summary>
        public HitFilterSlider HitsSlider { get; set; }

        /// <summary>
        /// The number of matches a file needs before the criteria counts it.
        /// </summary>
        public void OnHitsSliderValueChanged(int value)
        {
            // Ignored while a selection is being loaded, with no selection, or when the value is
            // unchanged.
            if (ChangingSelectedCriteria || Pattern == null || Pattern.NumMatches == value)
                return;
            Pattern.NumMatches = value;
            Updated("NumMatches");
            ValidateDistinctMode();
        }

        /// <summary>
        /// Distinct: the slider counts different keywords, not hits.
        /// </summary>
        public void SetDistinctModeSlider()
        {
            SetDistinct(true);
        }

        public void SetSimpleModeSlider()
        {
            SetDistinct(false);
        }

        private void SetDistinct(bool isDistinct)
        {
            // With no selection or an unchanged mode, nothing is stored or revalidated.
            if (Pattern == null || Pattern.IsDistinct == isDistinct)
                return;
            Pattern.IsDistinct = isDistinct;
            Updated("IsDistinct");
            ValidateDistinctMode();
        }

        /// <summary>
        /// A distinct keyword criteria asking for more different keywords than it has can never
        /// match.
        /// </summary>
        private void ValidateDistinctMode()
        {
            var invalid = false;
            // Only keyword criteria in distinct mode can be invalid; any other case clears the
            // flag. For example, Expr "a, b, a" with NumMatches 3 gives KeywordsCount 2, so it is
            // invalid.
            if (IsKeywords && Pattern.IsDistinct)
            {
                invalid = Pattern.NumMatches > KeywordsCount;
            }
            _isDistinctModeSliderValueInvalid = invalid;
            // Both dependent properties are raised even when the flag did not change.
            NotifyPropertyChanged("IsDistinctModeSliderValidationErrorShown");
            NotifyPropertyChanged("DistinctModeSliderValidationError");
        }

        private int KeywordsCount
        {
            get
            {
                // Keywords are compared with the pattern's own case rule, so "Foo,foo" counts 2
                // when case-sensitive and 1 when case-insensitive.
                var comparer = Pattern.IsCaseInsensitive ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture;
                // Empty pieces, as from ",," or a trailing comma, are dropped; a null Expr counts
                // 0.
                return (Pattern.Expr ?? "").Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).Distinct(comparer).Count();
            }
        }

        /// <summary>
        /// The error popup floats over other windows and pages: shown only while this page is.
        /// </summary>
        public bool IsDistinctModeSliderValidationErrorShown
        {
            get { return _isDistinctModeSliderValueInvalid && _isCriteriaSettingsPanelVisible; }
        }

        public string DistinctModeSliderValidationError
        {
            get
            {
                if (!_isDistinctModeSliderValueInvalid)
                    return null;
                return string.Format("{0} different keywords are asked for, but the criteria has only {1}", Pattern.NumMatches, KeywordsCount);
            }
        }

        #endregion

        public bool IsCriteriaSettingsPanelVisible
        {
            get { return _isCriteriaSettingsPanelVisible; }
            set
            {
                if (_isCriteriaSettingsPanelVisible != value)
                {
                    _isCriteriaSettingsPanelVisible = value;
                    NotifyPropertyChanged("IsCriteriaSettingsPanelVisible");
                    // The popup's visibility depends on this flag, so it is raised as well.
                    NotifyPropertyChanged("IsDistinctModeSliderValidationErrorShown");
                }
            }
        }

        #region Commands

        /// <summary>
        /// Adds a user criteria of the type given (PatternDefinition.Types, Regexp by default) and
        /// selects it.
        /// </summary>
        public ICommand AddCriteriaCommand
        {
            get
            {
                // Created on first read and reused after that.
                if (_addCriteriaCommand == null)
                {
                    _addCriteriaCommand = new RelayCommand(param => OnAddCriteria(param));
                }
                return _addCriteriaCommand;
            }
        }

        public ICommand RemoveCriteriaCommand
        {
            get
            {
                if (_removeCriteriaCommand == null)
                {
                    // Disabled with no selection or with a system criteria selected;
                    // OnRemoveCriteria checks IsEditable again, since Execute can be called
                    // without CanExecute.
                    _removeCriteriaCommand = new RelayCommand(param => OnRemoveCriteria(), param => IsEditable);
                }
                return _removeCriteriaCommand;
            }
        }

        private void OnAddCriteria(object param)
        {
            // A null parameter, or one of any other type, gives a Regexp criteria.
            var type = param is PatternDefinition.Types ? (PatternDefinition.Types)param : PatternDefinition.Types.Regexp;
            // Names of both user and system criteria count, compared case-sensitively. For
            // example, with "New Criteria" and "New Criteria (1)" taken, the loop stops at "New
            // Criteria (2)".
            var names = new HashSet<string>(AllPatterns.Select(p => p.Name));
            var name = NEW_CRITERIA_NAME;
            for (int i = 1; names.Contains(name); i++)
            {
                name = string.Format("{0} ({1})", NEW_CRITERIA_NAME, i);
            }
            // OnAddCriteria does not select the new criteria itself; the OnPatternAdded handler
            // wired in the constructor does that through Refresh.
            DLPPatternsModel.Instance.Add(new PatternDefinition(type, name));
        }

        /// <summary>
        /// Removes the selected user criteria, first from the summaries that hold it.
        /// </summary>
        private void OnRemoveCriteria()
        {
            if (!IsEditable)
                return;
            var pattern = Pattern;
            // The matching parents are collected first and then unlinked, so the pattern leaves
            // every summary that holds it before the model removes it.
            foreach (var parent in AllPatterns.Where(p => p.Children != null && p.Children.Contains(pattern)).ToList())
            {
                parent.RemoveChild(pattern);
            }
            // The tree is rebuilt only through the OnPatternRemoved handler, not here.
            DLPPatternsModel.Instance.Remove(pattern);
        }

        #endregion

        private static IEnumerable<PatternDefinition> AllPatterns
        {
            // User criteria first, then system criteria; the query runs afresh on each read.
            get { return DLPPatternsModel.Instance.CustomPatterns.Concat(DLPPatternsModel.Instance.SystemPatterns); }
        }

        private void OnSummaryChildCheckStateChanged(EditSummaryCriteriaViewModel item, bool isChecked)
        {
            // Ignored unless an editable summary is selected, so the children of a system summary
            // are not changed.
            if (!IsSummary || !IsEditable)
                return;
            if (isChecked)
                Pattern.AddChild(item.Pattern);
            else
                Pattern.RemoveChild(item.Pattern);
            NotifyPropertyChanged("Description");
            // The tree item's Description is raised too. Unlike Updated, this does not call
            // UpdatePatternDefinition.
            _selectedCriteria.NotifyPropertyChanged("Description");
        }

        /// <summary>
        /// Rebuilds the tree from the patterns model and selects the given criteria, else the one
        /// selected before if it is still there.
        /// </summary>
        private void Refresh(PatternDefinition toSelect)
        {
            // Taken before the field is cleared, because Pattern reads through _selectedCriteria.
            var pattern = toSelect ?? Pattern;
            // Cleared without the setter, so the old item, which Reset replaces, is not touched,
            // and the setter below runs for any non-null match, even one with the same pattern.
            _selectedCriteria = null;
            _criteriaTreeViewModel.Reset();
            SelectedCriteria = _criteriaTreeViewModel.AllCriteria.FirstOrDefault(c => c.Pattern == pattern);
            // With no match, the setter returned early because both the field and the value were
            // null, so the editor bindings are refreshed here instead.
            if (SelectedCriteria == null)
                NotifyPropertyChanged("");
        }

        private void Updated(string property)
        {
            // Each edit raises its own property and Description, then hands the pattern to the
            // model.
            NotifyPropertyChanged(property);
            NotifyPropertyChanged("Description");
            DLPPatternsModel.Instance.UpdatePatternDefinition(Pattern);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
