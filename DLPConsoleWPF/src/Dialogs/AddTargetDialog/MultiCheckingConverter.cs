/*
 * Converts a grid group into the three-state value for its header checkbox: true when all of its
 * shares are checked, false when none are, and null when they are mixed. Any input that is not a
 * group gives false. ProvideValue returns the instance itself, so XAML can use the converter
 * directly as a markup extension.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
    public class MultiCheckingConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var group = value as CollectionViewGroup;
            if (group != null)
            {
                // An empty group returns true, because All holds when there are no items.
                if(group.Items.All(x => (((ShareDetailModel)x).IsChecked))) return true;
                if (group.Items.All(x => (!((ShareDetailModel)x).IsChecked))) return false;
                return null;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
