/*
 * Code-behind for a panel that edits either one host or a host group, and that can reassess all of
 * their shares. Setting CurrentGroup or CurrentHost fills the view model and the password box and
 * records which of the two is active; the reassess and password handlers branch on that choice.
 * Reassessing asks for confirmation, runs a fresh NetworkScanner over the host or over each host
 * in the group, and collects found shares per server in _sharesByServer. It can optionally profile
 * each share, then writes the lists back to the hosts. A modal spinner stays open until the scan
 * or profiling ends or the user cancels. Password edits go to the host or group and are saved to
 * the database later on the dispatcher.
 */
namespace DLPConsoleWPF.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using DLPConsoleWPF.Core.Network;
    using DLPConsoleWPF.Core.EffectiveRights;
    using DLP.Network.ShareEnumerator;
    using DLPConsoleWPF.Dialogs;
    using System.Windows.Threading;
    using DLPConsoleWPF.Core;
    using Share = DLPConsoleWPF.Core.Share;

    /// <summary>
    /// Interaction logic for HostSettingsPanel.xaml
    /// </summary>
    public partial class HostSettingsPanel : UserControl
    {
        /// <summary>
        /// The profiler and scanner are shared between a reassess run and CancelReassess; the
        /// scanner is replaced at the start of each run.
        /// </summary>
        SharesProfiler _profiler = new SharesProfiler();
        NetworkScanner _scanner = new NetworkScanner();
        /// <summary>
        /// Shares found in the current run, keyed by server name; the list is cleared at each run's
        /// start and read when a server or profiling finishes.
        /// </summary>
        private Dictionary<string, List<Share>> _sharesByServer = new Dictionary<string, List<Share>>();

        /// <summary>
        /// Set to true by CurrentGroup and false by CurrentHost; it picks the prompt text, the
        /// hosts to scan and the credentials.
        /// </summary>
        bool _isGroupContext = false;

        HostGroup _hostGroup;
        Host _host;

        public HostGroup CurrentGroup
        {
            get { return _hostGroup; }
            // The value must not be null, since its Password is read straight away.
            set
            {
                _hostGroup = value;
                ViewModel.HostGroup = _hostGroup;
                edtPassword.Password = _hostGroup.Password;
                _isGroupContext = true;
            }
        }

        public Host CurrentHost
        {
            get { return _host; }
            set
            {
                _host = value;
                ViewModel.Host = _host;
                edtPassword.Password = _host.ScanPassword;
                _isGroupContext = false;
            }
        }

        /// <summary>
        /// Holds the confirmation dialog first and then the progress dialog; CloseProgress closes
        /// whichever one is current.
        /// </summary>
        MessageDialog _dialog;

        public HostSettingsPanel()
        {
            this.InitializeComponent();
        }

        private void CloseProgress()
        {
            // BeginInvoke queues the close on the UI thread and returns at once, so scanner and
            // profiler callbacks do not wait on it.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    _dialog.Close();
                }));
        }

        private void CancelReassess()
        {
            // Detaching every scanner callback stops the running scan's later events from updating
            // hosts or closing the dialog; profiling itself is stopped.
            _scanner.OnNetworkInvestigated = null;
            _scanner.OnServerFinished = null;
            _scanner.OnServerFound = null;
            _scanner.OnServersInvestigated = null;
            _scanner.OnShareFound = null;
            _profiler.StopProfiling();
        }


        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Emptying the map first means this run writes back only the shares it finds itself.
            _sharesByServer.Clear();

            _dialog = new MessageDialog()
                    {
                        Title = "Confirm"
                    };
            if (_isGroupContext)
            {
                _dialog.Prompt = string.Format("Are you sure you want to reassess all shares in host group '{0}' ?", CurrentGroup.Name);
            }
            else
            {
                _dialog.Prompt = string.Format("Are you sure you want to reassess all shares in host '{0}' ?", CurrentHost.Name);
            }
            _dialog.Kind = MessageDialog.DialogKind.dkYesNo;
            _dialog.ShowDialog();

            // A null result, where the dialog closed without a choice, is treated like No.
            if (_dialog.DialogResult == null)
                return;

            if (_dialog.DialogResult.Value)
            {
                // When profiling ends, each server's non-empty list is written to the host taken
                // from its first share, and then the spinner closes.
                _profiler.OnCompleted =
                    new SharesProfiler.OnCompletedHanlder((bool success) =>
                    {
                        foreach (var item in _sharesByServer)
                        {
                            if (item.Value.Count > 0)
                            {
                                item.Value.First().Host.UpdateShares(item.Value);
                            }
                        }
                        CloseProgress();
                    });

                // Each profiled share saves its profile as soon as that share finishes.
                _profiler.OnShareCompleted += new SharesProfiler.OnShareCompletedHandler((Share s, bool b) =>
                    {
                        s.SaveProfile();
                    });

                // A new scanner starts with no handlers, so the += below attach exactly one set
                // for this run.
                _scanner = new NetworkScanner();

                _scanner.OnServerFinished +=
                    new NetworkScanner.OnServerFinishedHandler((server, hostState, error) =>
                        {
                            // The server name is matched exactly against every known host, and
                            // servers with no matching host are skipped.
                            Host host = DLPNetworkModel.Instance.AllHostsGroup
                                                        .Hosts
                                                        .FirstOrDefault(h => h.Name == server);

                            if (host == null)
                                return;

                            // Servers that reported no shares have no entry in the map, so
                            // UpdateShares is not called for them here.
                            if (_sharesByServer.ContainsKey(server))
                            {
                                host.UpdateShares(_sharesByServer[server]);
                            }
                        });

                _scanner.OnShareFound +=
                    new NetworkScanner.OnShareFoundHandler((string server, DLP.Network.ShareEnumerator.Share share) =>
                        {
                            Host host = DLPNetworkModel.Instance.AllHostsGroup
                                                        .Hosts
                                                        .FirstOrDefault(h => h.Name == server);
                            if (host == null)
                                return;

                            // The risk is computed from the share and object security descriptors
                            // (raw and resolved) and the share type, then stored as an int.
                            var securityRisk =
                                SecurityRiskCalculation.CalculateSecurityRisk(share.NetName,
                                share.ShareSD, share.ShareSDResolved, share.ObjectSD,
                                                    share.ObjectSDResolved, share.ShareType);

                            var localShare =
                                new Share()
                                {
                                    Name = share.NetName,
                                    AccessRisk = (int)securityRisk,
                                    IsAdministrative = (share.ShareType == ShareType.Special),
                                    Host = host
                                };

                            // The first share found for a server creates that server's list.
                            if (!_sharesByServer.ContainsKey(server))
                            {
                                _sharesByServer[server] = new List<Share>();
                            }

                            _sharesByServer[server].Add(localShare);

                            // Shares are profiled only when the option is set, and the profiler's
                            // OnCompleted then does the write-back.
                            if (ViewModel.dataObject.IsProfileShareContent)
                            {
                                _profiler.StartProfiling(localShare);
                            }
                        });

                _scanner.OnNetworkInvestigated +=
                    new NetworkScanner.OnNetworkInvestigatedHandler(() =>
                        {
                            // Without profiling, the end of the scan ends the run. With profiling,
                            // the spinner closes here only if the profiler is already idle;
                            // otherwise OnCompleted closes it.
                            if (!ViewModel.dataObject.IsProfileShareContent)
                            {
                                CloseProgress();
                                return;
                            }

                            if (!_profiler.IsRunning)
                            {
                                CloseProgress();
                            }
                        });

                if (_isGroupContext)
                {
                    // In group context each host is scanned with its own user and password.
                    CurrentGroup.Hosts.ForEach(h => _scanner.InvestigateSingleServer(h.GetUser(), h.GetPassword(), h.Name));
                }
                else
                {
                    _scanner.InvestigateSingleServer(CurrentHost.GetUser(), 
                        CurrentHost.GetPassword(), 
                        CurrentHost.Name);
                }

                // The progress dialog is made after the scan starts, and ShowDialog blocks this
                // handler until CloseProgress or Cancel closes it.
                _dialog = new MessageDialog()
                {
                    Title = "Reassessing shares...",
                    Kind = MessageDialog.DialogKind.dkCancel,
                    ContentControl = new Spinner { IsAnimated=true, Margin=new Thickness(10,0,0,0) },
                    OnCancel = new MessageDialog.OnCancelHandler(() => CancelReassess())
                };
                _dialog.ContentControl.RenderTransform = new ScaleTransform(3, 3);
                _dialog.ShowDialog();
            }
        }

        private void edtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Changes are ignored while the box is hidden, such as when the CurrentGroup or
            // CurrentHost setters assign Password then.
            if (!((PasswordBox)sender).IsVisible)
                return;

            var passwordHasChanged = false;
            // The group is checked before the host, and only a password that differs from the
            // stored one is written. An unchanged password saves nothing.
            if (ViewModel.dataObject._group != null && ViewModel.dataObject._group.Password != edtPassword.Password)
            {
                ViewModel.dataObject._group.Password = edtPassword.Password;

                // notify password has changed
                passwordHasChanged = true;
            }
            else if (ViewModel.dataObject._host != null && ViewModel.dataObject._host.ScanPassword != edtPassword.Password)
            {
                ViewModel.dataObject._host.ScanPassword = edtPassword.Password;

                // notify password has changed
                passwordHasChanged = true;
            }
            if (!passwordHasChanged)
                return;

            // save lazily
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // The save takes DbLock, and it runs later through BeginInvoke, so this
                    // handler returns before the database write.
                    lock (DLPDbContext.Instance.DbLock)
                    {
                        DLPDbContext.Instance.SaveChanges();
                    }
                    // The notification prefers the host over the group, which is the reverse of
                    // the order the write branch checks them in.
                    if (ViewModel.dataObject._host != null)
                    {
                        DLPConsoleWPF.Core.DLPNetworkModel.Instance.NotifyHostChanged(ViewModel.dataObject._host);
                    }
                    else if (ViewModel.dataObject._group != null)
                    {
                        DLPConsoleWPF.Core.DLPNetworkModel.Instance.NotifyGroupChanged(ViewModel.dataObject._group);
                    }
                }));
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                ((TextBox)sender).SelectAll();
            }
            else if (sender is PasswordBox)
            {
                ((PasswordBox)sender).SelectAll();
            }
        }
    }
}
