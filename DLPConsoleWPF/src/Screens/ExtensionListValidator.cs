/*
 * Checks a list of file-extension masks for WPF binding validation, passing only when every
 * non-blank entry is "*." followed by one extension. ExtensionConverter.ConvertBack turns the
 * bound value into a string collection, and the entries are then checked in order, returning the
 * first failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace DLPConsoleWPF.Screens
{
    public class ExtensionListValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
           ExtensionConverter converter = new ExtensionConverter();
           var _value = converter.ConvertBack(value, null, null, null);
           ObservableCollection<String> lst = _value as ObservableCollection<String>;
      
               
           foreach (var exst in lst)
           {
               // Spaces around an entry are trimmed away, but a space inside it still fails the
               // symbol check below.
               string mask = exst.Trim();

               // Blank entries are skipped, so an empty list, or one with only blank entries, is
               // valid.
               if (!string.IsNullOrWhiteSpace(mask))
               {
                   
                   if (!mask.StartsWith("*."))
                   {
                       return new ValidationResult(false, string.Format("wrong extension pattern \"{0}\", must be like \"*.extension\"", exst));
                   }

                   // Only the text after the "*." prefix is checked here, so "*.d?c" fails on '?'.
                   IEnumerable<char> symblolLeft = mask.Remove(0, 2).Intersect(new char[] { '\\', '/', '?', ':', '*', '<', '>', '|', '"', ' ' });
                   if (symblolLeft.Count() > 0)
                       return new ValidationResult(false, string.Format("Wrong '{0}'. Extension can't contains symbols:  \\, /, ?, :, *, <, >, |, \", ' '", mask));

                   // A second dot fails, so "*.tar.gz" is refused.
                   if (mask.Remove(0, 2).Contains('.'))
                       return new ValidationResult(false, string.Format("Wrong '{0}'. Extension can't contains more one point symbol", mask));

                   if (mask.Remove(0, 2).Any(x => char.IsControl(x)))
                       return new ValidationResult(false, string.Format("impossible extension \"{0}\"", exst.Remove(0, 2)));
                    
               }
           }
            return new ValidationResult(true, null);
        }
    }
}
