/*
 * Generic tree node holding a display name, an image string and an observable collection of child
 * items of type T.
 */
using System.Collections.ObjectModel;

namespace DLPConsoleWPF.Common
{
    public class HierarchicalViewModel<T>
    {
        private ObservableCollection<T> _children = new ObservableCollection<T>();

        public ObservableCollection<T> Children
        {
            get { return _children; }
            set { _children = value; }
        }
        public string Name { get; set; }
        public string Image { get; set; }
    }
}
