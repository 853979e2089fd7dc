/*
 * Builds the item list for a multi-binding by putting an "Offline" group node first, then an
 * "Access Denied" group node, then all other items in their given order. Each group node holds the
 * host collection it was given and is added only when that collection is non-empty. Because the
 * converter derives from MarkupExtension, XAML can create it inline. ConvertBack throws, so the
 * binding can only run one way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DLPConsoleWPF.HostPanel
{
    public class HostGropingConverter : MarkupExtension, IMultiValueConverter
    {
        public HostGropingConverter() { }

        /// <summary>
        /// Returning the instance itself lets XAML use the converter without declaring it as a
        /// resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<object> c = new ObservableCollection<object>();
            // Any value count other than exactly three yields an empty list. For example, with 2
            // offline hosts, no denied hosts and 5 others, the result holds 6 items: one Offline
            // node followed by the 5 others.
            if (values.Length == 3)
            {
                ObservableCollection<HostViewModel> offlines = values[0] as ObservableCollection<HostViewModel>;
                if (offlines != null && offlines.Count > 0)
                {
                    var hs = new HostStatusViewModel(Core.HostStates.Offline, "Offline");
                    // The group takes its parent from its first host, which is why the list must
                    // be non-empty.
                    hs.Parent = offlines[0].Parent;
                    // The group node's children point to the bound collection itself, not to a
                    // copy.
                    hs.Children = offlines;
                    c.Add(hs);
                }

                ObservableCollection<HostViewModel> adenied = values[1] as ObservableCollection<HostViewModel>;
                if (adenied != null && adenied.Count > 0)
                {
                    var hs = new HostStatusViewModel(Core.HostStates.AccessDenied, "Access Denied");
                    hs.Parent = adenied[0].Parent;
                    hs.Children = adenied;
                    c.Add(hs);
                }

                IEnumerable<object> others = values[2] as IEnumerable<object>;
                // Skipped if the third value is null or does not implement IEnumerable<object>.
                if (others != null)
                {
                    foreach (object o in others)
                    {
                        c.Add(o);
                    }
                }
            }
            return c;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
