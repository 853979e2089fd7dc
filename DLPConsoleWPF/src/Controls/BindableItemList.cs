/*
 * Stores BindableItem entries as an observable collection, and ToString joins the titles of
 * selected items with a non-zero GroupingMargin, using the one-character separator in DisplaySep.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.Linq;

namespace DLPConsoleWPF.Controls
{
    public class BindableItemList : ObservableCollection<BindableItem>
    {
        public string DisplaySep { get; set; }

        public BindableItemList() { }
        public BindableItemList(string DisplaySeparator)
        {
            DisplaySep = DisplaySeparator;
        }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (BindableItem item in this.Items.Where(s => s.IsSelected == true && s.GroupingMargin != 0))
            {
                sb.Append(item.Title);
                // DisplaySep must hold exactly one character, because Convert.ToChar needs that
                // both here and in the trim.
                sb.Append(System.Convert.ToChar(DisplaySep));
                sb.Append(" ");
            }

            // Trims the trailing separator and space, so titles A and B with "," give "A, B".
            return sb.ToString().TrimEnd(System.Convert.ToChar(DisplaySep), ' ');
        }
    }
}
