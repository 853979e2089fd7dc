using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// A legend entry: a series' name and value, and whether its series is shown.
    /// </summary>
    public class DLPLegendItem : INotifyPropertyChanged
    {
        private bool _isVisible = true;

        public string Name { get; set; }
        public int Value { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsVisible"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// DLPLegendEx's entries and the selected one.
    /// </summary>
    public class DLPLegendModel : INotifyPropertyChanged
    {
        private readonly ObservableCollection<DLPLegendItem> _items = new ObservableCollection<DLPLegendItem>();
        private DLPLegendItem _selectedItem;

        public ObservableCollection<DLPLegendItem> Items
        {
            get { return _items; }
        }

        public DLPLegendItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedItem"));
            }
        }

        /// <summary>
        /// Selects the entry of that name, or none.
        /// </summary>
        public void Select(string name)
        {
            SelectedItem = _items.FirstOrDefault(i => i.Name == name);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
