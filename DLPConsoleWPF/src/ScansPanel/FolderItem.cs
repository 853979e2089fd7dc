/*
 * Tree-node model for a folder entry that tells WPF bindings when its name, icon or children
 * change, through INotifyPropertyChanged. The icon is kept as a relative resource path and turned
 * into an image each time NodeIcon is read, so setting IconUri raises a change for NodeIcon rather
 * than for itself.
 */
using System.Windows.Controls;
using DLPConsoleWPF;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DLPConsoleWPF.ScansPanel
{
    public class FolderItem : System.ComponentModel.INotifyPropertyChanged {

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; with no subscribers the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public string IconUri {
            get { return iconUri; }
            set {
                iconUri = value;
                OnPropertyChanged("NodeIcon");
            }
        }
        /// <summary>
        /// Builds a new BitmapImage from iconUri as a relative URI on every read; the setter
        /// discards values, so the icon changes only through IconUri.
        /// </summary>
        public ImageSource NodeIcon {
            get {
               BitmapImage logo = new BitmapImage();
               logo.BeginInit();
               logo.UriSource = new Uri(this.iconUri, UriKind.Relative);
               logo.EndInit();
               return logo;
            }
            set {
            }
        }
        public string Name {
            get { return name; }
            set {
                // Assigning the same name again raises no notification; Items does the same,
                // comparing by reference.
                if (value == name) { return; }
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public System.Collections.IEnumerable Items {
            get { return items; }
            set {
                if (value == items) { return; }
                items = value;
                OnPropertyChanged("Items");
            }
        }

        public FolderItem() {
        }
        public bool IsFolderItem { get { return true; } }

        /// <summary>
        /// WPF shows an item's ToString when no data template matches it, so this writes a console
        /// warning and returns text such as "FolderItem: Docs" for a node named Docs.
        /// </summary>
        public override string ToString() {
            System.Console.WriteLine("!!!Warning, FolderItem template not found");
            return string.Format("{0}: {1}", GetType().Name, Name);
        }

        /// <summary>
        /// Relative resource paths meant for IconUri; NodeIcon resolves them with UriKind.Relative.
        /// </summary>
        public const string OFFLINE_ICON = "/Resources/HostIcons/host_offline.png";
        public const string HOST_ICON = "/Resources/HostIcons/host.png";
        public const string ACCESS_DENY_ICON = "/Resources/HostIcons/host_access_denied.png";

        private string iconUri;
        private string name;
        private System.Collections.IEnumerable items;

    }
}
