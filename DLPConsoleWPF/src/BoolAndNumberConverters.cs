using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DLPConsoleWPF
{
        /// <summary>
        /// Inverts a bool in both directions so a control can bind to the opposite of a flag.
        /// Values that are not bool pass through unchanged.
        /// </summary>
        public class NegateBoolConverter : MarkupExtension, IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {

                if (value is bool)
                    return !(bool)value;
                else
                    return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {

                if (value is bool)
                    return !(bool)value;
                else
                    return value;
            }

            /// <summary>
            /// Returning the instance lets XAML use the converter inline as a markup extension,
            /// with no separate resource entry.
            /// </summary>
            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                return this;
            }
        }

        /// <summary>
        /// Maps a bound value to true when it equals the ConverterParameter, so each radio button
        /// in a group can bind to one shared value.
        /// </summary>
        public class SelectedIndexToBooleanConverter : MarkupExtension, IValueConverter
        {
            //Takes the current property as input and generates the output which will be passed to TargetAction.
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A null value throws here, because Equals is called on the value itself.
                if (value.Equals(parameter))
                    return true;
                else
                    return false;
            }

            //Takes the output and converts back to input.
            //If the generated output is false, then Binding.DoNothing will cancel that binding operation.
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Unchecking a button returns Binding.DoNothing, so only the button being checked
                // writes its parameter back to the source.
                if (!value.Equals(true))
                    return Binding.DoNothing;
                return parameter;
            }

            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                return this;
            }
        }

        /// <summary>
        /// Formats a byte count with the largest unit it exceeds, using integer division. For
        /// example, 1536 gives "1 KB" and 1024 gives "1024".
        /// </summary>
        public class NumberToSizeConverter : MarkupExtension, IValueConverter
        {
            //Takes the current property as input and generates the output which will be passed to TargetAction.
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The unboxing cast requires a boxed ulong. A boxed long or int throws
                // InvalidCastException.
                ulong size = (ulong)value;
                string sizeStr = "";
                if (size > (1024 * 1024 * 1024))
                    sizeStr = string.Format("{0} GB", size / 1024 / 1024 / 1024);
                else if (size > (1024 * 1024))
                    sizeStr = string.Format("{0} MB", size / 1024 / 1024);
                else if (size > 1024)
                    sizeStr = string.Format("{0} KB", size / 1024);
                else
                    sizeStr = string.Format("{0}", size);
                return sizeStr;
            }

            //Takes the output and converts back to input.
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The formatted string cannot be parsed back, so the value is returned as it is.
                return value;
            }

            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                return this;
            }
        }
}
