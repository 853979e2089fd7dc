/*
 * Two WPF value converters that also act as markup extensions, so XAML can create them inline
 * without a resource entry. NotNulltoSizeConverter turns a bound value into a GridLength: a fixed
 * size from its parameter when the value is non-null, and zero when it is null.
 * SizeModifingConverter adds an integer offset to a double and passes GridLength values through
 * unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DLPConsoleWPF
{
    [ValueConversion(typeof(object), typeof(GridLength))]
    public class NotNulltoSizeConverter : MarkupExtension, IValueConverter
    {
        public NotNulltoSizeConverter() : base() { }

        /// <summary>
        /// Returning the instance itself lets XAML use the converter inline as a markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// The bound value only decides whether the size is shown; its content is never read, so
        /// any non-null object counts.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null)
            {
                // The parameter is the size text: "Auto", a star value such as "2*" or "*", or
                // pixels. A bare "*" leaves an empty string, which is taken as 1-star.
                string size = System.Convert.ToString(parameter);
                if (size.Contains("Auto")) return new GridLength(1, GridUnitType.Auto);
                if (size.Contains("*"))
                {
                    size = size.Replace("*", "");
                    return new GridLength(String.IsNullOrWhiteSpace(size) ? 1 : Double.Parse(size), GridUnitType.Star);
                }
                // Pixel text goes through int.Parse, so "150" gives 150 pixels and text with a
                // fraction throws FormatException.
                return new GridLength(int.Parse(parameter.ToString()), GridUnitType.Pixel);
            }
            else
            {
                // A null value gives a zero-pixel length, which collapses the bound row or column.
                return new GridLength(0, GridUnitType.Pixel);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SizeModifingConverter : MarkupExtension, IValueConverter
    {
        public SizeModifingConverter() : base() { }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is read as the offset on every call, even though GridLength inputs
            // ignore it.
            int offset = System.Convert.ToInt32(parameter);
            if (value is GridLength)
            {
                return (GridLength)value;
            }
            else
            {
                // The unboxing cast needs a boxed double, so a boxed int throws
                // InvalidCastException. For example, 200.0 with parameter "-20" gives 180.0.
                return (double)value + offset;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Booleans come back inverted and every other value is returned as given.
            if (value is Boolean)
            {
                return !(bool)value;
            }
            else
            {
                return value;
            }
        }

        #endregion

        #region MarkupExtension Overrides

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
    #endregion
}
