/*
 * Converts the list of selected host-panel items into a Visibility for one context-menu entry,
 * with the converter parameter naming that entry. Only the first item of the list decides the
 * result. Its own type, or its parent's type, picks a table of visible and collapsed entries.
 * Anything not matched ends as Visible. The class serves as its own markup extension, so XAML can
 * use it inline.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DLPCommon;

namespace DLPConsoleWPF.HostPanel
{
   [ValueConversion(typeof(List<HostsPanelItemViewModel>), typeof(Visibility))]
   public class MenuVisibilityConverter : MarkupExtension, IValueConverter
   {
      /// <summary>
      /// Returning the instance itself lets XAML write the converter as a markup extension inside a
      /// binding instead of declaring it as a resource.
      /// </summary>
      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return this;
      }

        /// <summary>
        /// The parameter must be non-null, since every path with a non-null value calls ToString on
        /// it. A null value, a value that is not a List of HostsPanelItemViewModel, or an empty
        /// list all end at the final return of Visible. The last two also write an UnknownParameter
        /// line to the console first.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                 List<HostsPanelItemViewModel> vml = value as List<HostsPanelItemViewModel>;
                if (vml != null && vml.Count > 0)
                {
                    // For the root all-hosts node only adding hosts, removing hosts and removing a
                    // host from the system are shown, and every group entry collapses. An
                    // unrecognised parameter breaks out of the switch and falls through to the
                    // later checks rather than returning.
                    if (vml[0].GetType() == typeof(AllHostsGroupViewModel))
                    {
                        switch (parameter.ToString())
                        {
                            case "AddHost":
                                return Visibility.Visible;
                            case "AddToGroup":
                                return Visibility.Collapsed;
                            case "RemoveHosts":
                                return Visibility.Visible;
                            case "RemoveGroup":
                                return Visibility.Collapsed;
                            case "RemoveHostFromGroup":
                                return Visibility.Collapsed;
                            case "RemoveHostFromSystem":
                                return Visibility.Visible;
                            case "RemoveOnlyGroup":
                                return Visibility.Collapsed;
                            case "RemoveGroupAndHosts":
                                return Visibility.Collapsed;
                            default:
                                Console.WriteLine("UnknownParameter {0}", parameter.ToString());
                                break;
                        }
                    }
                    // A selected ordinary group shows all eight known entries.
                    if (vml[0].GetType() == typeof(HostGroupViewModel))
                    {
                        switch (parameter.ToString())
                        {
                            case "AddHost":
                                return Visibility.Visible;
                            case "AddToGroup":
                                return Visibility.Visible;
                            case "RemoveHosts":
                                return Visibility.Visible;
                            case "RemoveGroup":
                                return Visibility.Visible;
                            case "RemoveHostFromGroup":
                                return Visibility.Visible;
                            case "RemoveHostFromSystem":
                                return Visibility.Visible;
                            case "RemoveOnlyGroup":
                                return Visibility.Visible;
                            case "RemoveGroupAndHosts":
                                return Visibility.Visible;
                            default:
                                Console.WriteLine("UnknownParameter {0}", parameter.ToString());
                                break;
                        }
                    }
                    // This check runs before the HostViewModel check, so an item directly under
                    // the all-hosts node takes this table even if it is a host. For example, a
                    // HostViewModel whose parent is AllHostsGroupViewModel, with parameter
                    // RemoveHostFromGroup, returns Collapsed here. A host under another group
                    // reaches the next block and returns Visible.
                    if (vml[0].Parent != null && vml[0].Parent.GetType() == typeof(AllHostsGroupViewModel))
                    {
                        switch (parameter.ToString())
                        {
                            case "AddHost":
                                return Visibility.Visible;
                            case "AddToGroup":
                                return Visibility.Visible;
                            case "RemoveHosts":
                                return Visibility.Visible;
                            case "RemoveGroup":
                                return Visibility.Collapsed;
                            case "RemoveHostFromGroup":
                                return Visibility.Collapsed;
                            case "RemoveHostFromSystem":
                                return Visibility.Visible;
                            case "RemoveOnlyGroup":
                                return Visibility.Collapsed;
                            case "RemoveGroupAndHosts":
                                return Visibility.Collapsed;
                            default:
                                Console.WriteLine("UnknownParameter {0}", parameter.ToString());
                                break;
                        }
                    }
                    // Hosts inside an ordinary group show every entry except the three
                    // group-removal ones.
                    if (vml[0].GetType() == typeof(HostViewModel))
                    {
                        switch (parameter.ToString())
                        {
                            case "AddHost":
                                return Visibility.Visible;
                            case "AddToGroup":
                                return Visibility.Visible;
                            case "RemoveHosts":
                                return Visibility.Visible;
                            case "RemoveGroup":
                                return Visibility.Collapsed;
                            case "RemoveHostFromGroup":
                                return Visibility.Visible;
                            case "RemoveHostFromSystem":
                                return Visibility.Visible;
                            case "RemoveOnlyGroup":
                                return Visibility.Collapsed;
                            case "RemoveGroupAndHosts":
                                return Visibility.Collapsed;
                            default:
                                Console.WriteLine("UnknownParameter {0}", parameter.ToString());
                                break;
                        }
                    }
                }
               // Reached when no block returned, such as for an unknown parameter or an item of
               // another type, so the result then defaults to Visible.
               Console.WriteLine("UnknownParameter {0}", parameter.ToString());
            }
           return Visibility.Visible;
        }

      /// <summary>
      /// The conversion is one-way, and a TwoWay binding through this converter would throw here.
      /// </summary>
      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
