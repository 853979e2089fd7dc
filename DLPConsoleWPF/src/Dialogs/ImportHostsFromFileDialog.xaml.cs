/*
 * Import reads the chosen file on the background task. It trims each line, drops blank ones and
 * removes duplicates while ignoring case, then passes the rest to InvestigateHosts. Next stays off
 * until FileName names an existing file. If the file cannot be read, the error text becomes the
 * progress text and no host is looked at.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using DLPConsoleWPF.Core.Network;
using Microsoft.Win32;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// Looks into the hosts a text file lists, one name or IP address a line; blank lines are
    /// skipped.
    /// </summary>
    public class ImportHostsFromFileDialogViewModel : ImportHostsViewModel
    {
        private string _fileName;

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                // The notification lets bindings pick up a name set from Browse.
                NotifyPropertyChanged("FileName");
            }
        }

        protected override bool CanNext()
        {
            // File.Exists gives false for a null or empty name, so Next stays off until a file is
            // chosen.
            return base.CanNext() && File.Exists(FileName);
        }

        protected override void Import(NetworkScanner networkScanner)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(FileName);
            }
            catch (Exception e)
            {
                SetProgressTextSafe(e.Message);
                return;
            }
            // Lines " hostA", "HOSTA", "" and "hostB" give "hostA" and "hostB"; the first spelling
            // of a duplicate is kept.
            var hosts = lines.Select(l => l.Trim())
                             .Where(l => l.Length > 0)
                             .Distinct(StringComparer.CurrentCultureIgnoreCase)
                             .ToList();
            InvestigateHosts(networkScanner, hosts);
        }
    }

    public partial class ImportHostsFromFileDialog
    {
        public ImportHostsFromFileDialog()
        {
            InitializeComponent();
            DataContext = ViewModel = new ImportHostsFromFileDialogViewModel();
        }

        public ImportHostsFromFileDialogViewModel ViewModel { get; private set; }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*" };
            // ShowDialog returns a nullable bool; only an explicit true sets FileName, so Cancel
            // keeps the previous name.
            if (dialog.ShowDialog(this) == true)
                ViewModel.FileName = dialog.FileName;
        }
    }
}
