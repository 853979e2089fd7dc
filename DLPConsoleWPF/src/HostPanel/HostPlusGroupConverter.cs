/*
 * Builds a HostsPlusGroup payload from a two-value multi-binding: the first value becomes the host
 * group, and the second is the panel's selected items, from which only host entries are kept and
 * unwrapped to their Host objects. Conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using DLPConsoleWPF.Core;


namespace DLPConsoleWPF.HostPanel
{
    public class HostsPlusGroup
    {
        public List<Host> Hosts { get; set; }
        public HostGroup HostGroup { get; set; }
    }

    public class HostPlusGroupConverter : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or differently typed second value gives an empty host list instead of an
            // error.
            var selectedItems = values[1] as List<HostsPanelItemViewModel>;
            var hostViewModels = selectedItems == null ? new List<HostViewModel>() : selectedItems.OfType<HostViewModel>().ToList();
            return new HostsPlusGroup{ HostGroup = values[0] as HostGroup, Hosts = hostViewModels.Select(vm => vm.Host).ToList()};
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
