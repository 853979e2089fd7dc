using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Input;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;
using DLPConsoleWPF.Controls;
using System.Reflection.Emit;
using System.Management;


namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// Turns a ScanHistory into its run time in the culture's general short date and time pattern,
    /// for the history combo. Any other value, including null, gives an empty string.
    /// </summary>
    public class HostDetailsScanHistoryNameConverter : MarkupExtension, IValueConverter
    {

        public HostDetailsScanHistoryNameConverter()
        {

        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, with no
        /// resource entry.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ScanHistory)
            {
                ScanHistory sh= (value as ScanHistory);
                {
                    return string.Format("{0:g}", sh.ScanDateTime);
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter are one-way only.
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Shows a Scan's name; any other value gives an empty string.
    /// </summary>
    public class HostDetailsScanNameConverter : MarkupExtension, IValueConverter
    {

        public HostDetailsScanNameConverter()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Scan)
            {
                Scan s = (value as Scan);
                return string.Format("{0}", s.Name);
                
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }




    /// <summary>
    /// One converter for pie and line chart tooltips, picked by the parameter string. An unknown
    /// parameter, or a value of the wrong type, is passed through unchanged.
    /// </summary>
    internal class PieTooltipConverter : MarkupExtension, IValueConverter
    {
        public PieTooltipConverter() { }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // "content" reads the second child of a Panel as a ContentControl and wraps its
                // content in brackets with a leading space, so a panel with fewer than two
                // children throws here.
                if ("content".Equals(parameter) && value is System.Windows.Controls.Panel)
                {
                    return string.Format(" ({0})", (((value as System.Windows.Controls.Panel).Children[1]) as ContentControl).Content);
                }
                else if ("1".Equals(parameter) && value is KeyValuePair<string, int>)
                {
                    KeyValuePair<string, int> data = (KeyValuePair<string, int>)value;
                    return data.Value;
                }
                else if ("2".Equals(parameter) && value is KeyValuePair<string, int>)
                {
                    return ((KeyValuePair<string, int>)value).Key;
                }
                else if ("linePattern".Equals(parameter) && value is LineChartPoint)
                {
                    return (value as LineChartPoint).Pattern;
                }
                else if ("lineDate".Equals(parameter) && value is LineChartPoint)
                {
                    return (value as LineChartPoint).Key;
                }
                else if ("lineHits".Equals(parameter) && value is LineChartPoint)
                {
                    return (value as LineChartPoint).Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Passes the value straight back, so a two-way binding writes the target value to the
        /// source as is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
