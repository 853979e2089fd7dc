/*
 * Runs on the background task that ImportHostsViewModel starts. It searches the directory for
 * computer objects and keeps one name for each, then passes the list to InvestigateHosts. A cancel
 * seen between results returns without investigating any host. Any exception while reading puts
 * its message in the progress text and also investigates nothing.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using DLPConsoleWPF.Core.Network;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// Looks into the computers of an Active Directory domain, read over LDAP with the chosen
    /// credentials.
    /// </summary>
    public class ImportHostsFromADDialogViewModel : ImportHostsViewModel
    {
        public string Domain { get; set; }

        protected override void Import(NetworkScanner networkScanner)
        {
            SetProgressTextSafe("Reading computers from Active Directory");
            var hosts = new List<string>();
            try
            {
                var path = string.IsNullOrWhiteSpace(Domain) ? "" : "LDAP://" + Domain.Trim();
                // An empty login passes null for both user and password, so the bind uses the
                // current process's credentials.
                var login = string.IsNullOrEmpty(Login) ? null : Login;
                using (var root = new DirectoryEntry(path, login, login == null ? null : Password))
                using (var searcher = new DirectorySearcher(root, "(objectCategory=computer)", new[] { "dNSHostName", "name" }))
                {
                    // A nonzero PageSize turns on paged search, so results beyond the server's
                    // size limit still come back, 500 at a time.
                    searcher.PageSize = 500;
                    using (var results = searcher.FindAll())
                    {
                        foreach (SearchResult result in results)
                        {
                            if (Cancellation.Token.IsCancellationRequested)
                                return;
                            // The DNS name is preferred and the plain name is the fallback; an
                            // entry with neither is skipped.
                            var name = result.Properties["dNSHostName"].Count > 0 ? result.Properties["dNSHostName"][0] : result.Properties["name"].Count > 0 ? result.Properties["name"][0] : null;
                            if (name != null)
                                hosts.Add(name.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SetProgressTextSafe("Active Directory can't be read: " + e.Message);
                return;
            }
            InvestigateHosts(networkScanner, hosts);
        }
    }

    public partial class ImportHostsFromADDialog
    {
        public ImportHostsFromADDialog()
        {
            InitializeComponent();
            DataContext = ViewModel = new ImportHostsFromADDialogViewModel();
        }

        public ImportHostsFromADDialogViewModel ViewModel { get; private set; }
    }
}
