// Stand-in for the WPF Toolkit's charting (assembly System.Windows.Controls.DataVisualization.Toolkit),
// which is not available: a chart control that holds its series and palette (one entry to start with, as the
// toolkit's style gives one); it draws nothing itself.
using System.Collections;
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface ISeries
    {
    }

    public class DataPoint : Control
    {
    }

    public class LineSeries : Control, ISeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string IndependentValuePath { get; set; }
        public string DependentValuePath { get; set; }
        public object Title { get; set; }
    }

    public class Chart : Control
    {
        private readonly Collection<ISeries> _series = new ObservableCollection<ISeries>();
        private readonly Collection<ResourceDictionary> _palette = new ObservableCollection<ResourceDictionary> { new ResourceDictionary() };

        public Collection<ISeries> Series
        {
            get { return _series; }
        }

        public Collection<ResourceDictionary> Palette
        {
            get { return _palette; }
        }
    }
}
