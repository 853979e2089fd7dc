/*
 * Exposes the scanner ports for applet mode and network mode as bindable properties. The values
 * are kept in the application settings rather than in fields of this class. Each setter writes the
 * settings value and then raises PropertyChanged, so views bound to the property refresh.
 */
using System;
using System.Data.SqlTypes;
using System.ComponentModel;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF.Screens
{
    public class PortsSettingsModel : INotifyPropertyChanged
    {
        public int AppletModePort 
        {
            get 
            {
                return DLPConsoleWPF.Properties.Settings.Default.ScannerPortInAppletMode;
            }

            // The setter neither checks the range nor calls Save, so validation and persisting are
            // left to the caller. The notification is raised even when the value is unchanged.
            set 
            {
                DLPConsoleWPF.Properties.Settings.Default.ScannerPortInAppletMode = value;
                NotifyPropertyChanged("AppletModePort");
            }
        }

        public int NetworkModePort
        {
            get
            {
                return DLPConsoleWPF.Properties.Settings.Default.ScannerPortInNetworkMode;
            }

            set
            {
                DLPConsoleWPF.Properties.Settings.Default.ScannerPortInNetworkMode = value;
                NotifyPropertyChanged("NetworkModePort");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check covers the case where nothing has subscribed yet.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
