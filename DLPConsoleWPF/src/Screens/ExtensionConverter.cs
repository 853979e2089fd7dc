/*
 * ExtensionConverter is a two-way converter between a collection of file-extension patterns and
 * one comma-separated string for editing. ProvideValue returns the instance itself, so XAML can
 * create it inline as a markup extension without declaring it as a resource.
 */
using System;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Globalization;

namespace DLPConsoleWPF.Screens
{   // now for some conversions


    public class ExtensionConverter : MarkupExtension, System.Windows.Data.IValueConverter
    {
        public const char EXT_DELIMITER = ',';

        public ExtensionConverter()
        {
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter Members

        /// <summary>
        /// Any value that is not an ObservableCollection&lt;string&gt; yields null, and so does an
        /// empty collection.
        /// </summary>
        public object Convert(object values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string result = null;
            var exts = values as ObservableCollection<string>;
            if (exts != null)
            {
                foreach (string ext in exts)
                {
                    // The first item is taken as it is. Each later item is preceded by the
                    // delimiter and a space, so {"*.doc","*.pdf"} gives "*.doc, *.pdf".
                    if (result == null)
                        result = ext;
                    else
                        result += string.Format("{1} {0}", ext, EXT_DELIMITER);
                }
            }
            else
                return null;
            return result;
        }
        public object ConvertBack(object value, Type targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Let's fix all the goofy ; natural delimiters.
            string fixedExtensions = value.ToString().Replace(';', EXT_DELIMITER);
            // Now retrieve the individual items.
            string[] split = fixedExtensions.Split(EXT_DELIMITER);
            // Empty pieces are kept, so a trailing comma adds an empty entry. For example, "*.DOC;
            // .Pdf" becomes "*.doc" and "*.pdf".
            for (int i = 0; i < split.Length; i++)
            {
                split[i] = split[i].Trim().ToLower();
                // let's not let the user shoot his foot off
                if (split[i].StartsWith("."))
                    split[i] = split[i].Insert(0, "*");
            }
            return new ObservableCollection<String>(split);
        }

        #endregion
    }
}
