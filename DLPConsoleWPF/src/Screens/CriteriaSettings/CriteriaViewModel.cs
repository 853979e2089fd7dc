/*
 * Wraps one PatternDefinition for the criteria settings tree. Name edits go straight to the
 * pattern and are then stored through DLPPatternsModel.Instance.UpdatePatternDefinition. Turning
 * selection on reports this row to the callback given at construction. Description and Image are
 * worked out from the pattern on every read, and only Name and IsSelected raise PropertyChanged,
 * so a change made to the pattern elsewhere is not announced.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.CriteriaSettings
{
    /// <summary>
    /// One criteria (pattern definition) in the criteria settings tree. Selecting it makes it the
    /// one the criteria settings page edits.
    /// </summary>
    public class CriteriaViewModel : INotifyPropertyChanged
    {
        private readonly PatternDefinition _pattern;
        /// <summary>
        /// Called with this row only when IsSelected turns true. Deselecting never calls it, and a
        /// null callback is skipped.
        /// </summary>
        private readonly Action<CriteriaViewModel> _onSelected;
        private bool _isSelected;

        public CriteriaViewModel(PatternDefinition pattern, Action<CriteriaViewModel> onSelected)
        {
            _pattern = pattern;
            _onSelected = onSelected;
        }

        public PatternDefinition Pattern
        {
            get { return _pattern; }
        }

        public string Name
        {
            get { return _pattern.Name; }
            set
            {
                // The equality check keeps an unchanged name from raising a notice and from a
                // needless store.
                if (_pattern.Name != value)
                {
                    _pattern.Name = value;
                    NotifyPropertyChanged("Name");
                    // Stores the whole pattern after its in-memory name has changed, so the store
                    // receives the new name.
                    DLPPatternsModel.Instance.UpdatePatternDefinition(_pattern);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                    if (value && _onSelected != null)
                        _onSelected(this);
                }
            }
        }

        /// <summary>
        /// What the criteria looks for: a summary's children joined by its And/Or, else its
        /// expression or keywords.
        /// </summary>
        public string Description
        {
            get
            {
                if (_pattern.Type == PatternDefinition.PatternType.Summary)
                {
                    if (_pattern.Children == null)
                        return "";
                    // The separator is the pattern's Expr in upper case, with AND when Expr is
                    // null. For example, Expr "or" with children A and B gives "A OR B", and a
                    // single child gives just its name.
                    return string.Join(" " + (_pattern.Expr ?? "And").ToUpper() + " ", _pattern.Children.Select(c => c.Name).ToArray());
                }
                return _pattern.Expr ?? "";
            }
        }

        public string Image
        {
            // A new EditSummaryCriteriaViewModel is built on every read only to take its Image for
            // this pattern.
            get { return new EditSummaryCriteriaViewModel(_pattern).Image; }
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
