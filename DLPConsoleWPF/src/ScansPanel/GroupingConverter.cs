/*
 * Turns two bound collections of scan targets into a list of folder nodes, one for offline targets
 * and one for access-denied targets. Each folder holds one target per host name. The Offline
 * folder, when present, comes before the Access Denied folder, and a folder is left out when its
 * collection is missing or empty, so the result can be an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using DLPConsoleWPF;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.ScansPanel
{
    public class GroupingConverter : MarkupExtension, IMultiValueConverter
    {
        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            List<object> ret = new List<object>();

            // values[1] is read as the offline list and values[0] as the access-denied list, so
            // the order of sources in the binding decides which folder each lands in. A value that
            // is not an ObservableCollection<ScanTarget> counts as absent.
            ObservableCollection<ScanTarget> offline = values[1] as ObservableCollection<ScanTarget>;

            if( offline != null && offline.Count > 0 )
            {
                FolderItem offlinefolder = new FolderItem();
                offlinefolder.Name = "Offline";
                offlinefolder.IconUri = "/Resources/HostIcons/host_offline.png";
                Hashtable hostlist = new Hashtable();
                // Only the first target seen for each host name is kept. Targets without a share
                // or host are skipped. For example, targets on hosts A, B, A give two items.
                for( int i = 0; i < offline.Count; i++ )
                {
                    if( offline[i].Share != null && offline[i].Share.Host != null && !hostlist.ContainsKey( offline[i].Share.Host.Name ) )
                    {
                        hostlist.Add( offline[i].Share.Host.Name, offline[i] );
                    }
                }
                // Hashtable does not keep insertion order, so hosts may appear in a different
                // order than in the source.
                offlinefolder.Items = hostlist.Values;
                ret.Add( offlinefolder );
            }

            ObservableCollection<ScanTarget> accessDenied = values[0] as ObservableCollection<ScanTarget>;
            if( accessDenied != null && accessDenied.Count > 0 )
            {
                FolderItem accessDeniedfolder = new FolderItem();
                accessDeniedfolder.Name = "Access Denied";
                accessDeniedfolder.IconUri = "/Resources/HostIcons/host_access_denied.png";
                Hashtable hostlist = new Hashtable();
                for( int j = 0; j < accessDenied.Count; j++ )
                {
                    if( accessDenied[j].Share != null && accessDenied[j].Share.Host != null && !hostlist.ContainsKey( accessDenied[j].Share.Host.Name ) )
                    {
                        hostlist.Add( accessDenied[j].Share.Host.Name, accessDenied[j] );
                    }
                }
                accessDeniedfolder.Items = hostlist.Values;
                ret.Add( accessDeniedfolder );
            }

            return ret;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
        {
            // The conversion only runs one way.
            throw new NotSupportedException();
        }

        public override object ProvideValue( IServiceProvider serviceProvider )
        {
            // Returning itself lets XAML use the converter inline, without declaring it as a
            // resource.
            return this;
        }
    }
}
