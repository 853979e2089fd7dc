using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Screens.CriteriaSettings;

namespace DLPConsoleWPF.Screens.ScanSettings
{
    /// <summary>
    /// A pattern row of the scan settings: with a scan attached it is checked exactly when the scan
    /// has the pattern (Scan.Patterns), and checking it adds or removes it there and stores the
    /// scan; without one (a default selection) it keeps the state it is given.
    /// </summary>
    public class PatternViewModel : INotifyPropertyChanged
    {
        private Scan _scan;
        private bool _isChecked;

        public PatternViewModel(PatternDefinition pattern)
        {
            Pattern = pattern;
        }

        public PatternDefinition Pattern { get; private set; }

        public string Name
        {
            get { return Pattern.Name; }
        }

        public string Image
        {
            get { return new EditSummaryCriteriaViewModel(Pattern).Image; }
        }

        public void Attach(Scan scan)
        {
            _scan = scan;
            NotifyPropertyChanged("IsChecked");
        }

        public void SetCheckedState(bool isChecked)
        {
            _isChecked = isChecked;
            NotifyPropertyChanged("IsChecked");
        }

        public bool IsChecked
        {
            get { return _scan != null ? _scan.Patterns.Any(p => p.PatternId == Pattern.Id) : _isChecked; }
            set
            {
                SetCheckedState(value);
                if (_scan == null)
                    return;
                var selected = _scan.Patterns.FirstOrDefault(p => p.PatternId == Pattern.Id);
                if (value && selected == null)
                    _scan.Patterns.Add(new ScanPattern(_scan, Pattern));
                else if (!value && selected != null)
                    _scan.Patterns.Remove(selected);
                else
                    return;
                DLPScansModel.Instance.UpdateScan(_scan);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
