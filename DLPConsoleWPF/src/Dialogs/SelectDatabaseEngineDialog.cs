/*
 * Lets the user pick a SQL Server instance found on the network and returns it through Value. When
 * the list box loads, it is captured, double-click is wired to OK, and enumeration starts on a
 * background task. The results are handed back to the UI thread, which fills the list and stops
 * the spinner. OK closes with a result only when an entry is selected.
 */
namespace DLPConsoleWPF.Dialogs
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Sql;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    public partial class SelectDatabaseEngineDialog : Window
    {
        private ListBox serversList;
        /// <summary>
        /// Both controls are captured from their own Loaded events rather than by name; waitSpinner
        /// may still be null when the results arrive.
        /// </summary>
        private Spinner waitSpinner;
        private string _value;

        public SelectDatabaseEngineDialog()
        {
            this.InitializeComponent();
            base.Loaded += new RoutedEventHandler(this.SelectDatabaseEngineDialog_Loaded);
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
            base.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // With no selection the button does nothing and the dialog stays open.
            if (this.serversList.SelectedValue != null)
            {
                this.Value = this.serversList.SelectedValue.ToString();
                base.DialogResult = true;
                base.Close();
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        public void FillList()
        {
            // GetDataSources blocks while instances answer on the network, which is why FillList
            // runs off the UI thread.
            DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
            List<string> serversList = new List<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                string instanceName = row["InstanceName"].ToString();
                // A row with a blank instance name gives the bare server name; otherwise server
                // and instance are joined with a backslash, so HOST1 and INST give HOST1\INST.
                serversList.Add(string.IsNullOrEmpty(instanceName) ? row["ServerName"].ToString() : string.Format(@"{0}\{1}", row["ServerName"], instanceName));
            }
            // Controls may only be touched on their own thread, so the finished list is passed to
            // the dispatcher.
            base.Dispatcher.Invoke(new Action<List<string>>(stringsList =>
            {
                this.serversList.ItemsSource = stringsList;
                if (this.waitSpinner != null)
                {
                    this.waitSpinner.IsAnimated = false;
                }
            }), new object[] { serversList });
        }

        private void SelectDatabaseEngineDialog_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ServersList_Loaded(object sender, RoutedEventArgs e)
        {
            this.serversList = sender as ListBox;
            this.serversList.MouseDoubleClick += new MouseButtonEventHandler(this.serversList_MouseDoubleClick);
            Task.Factory.StartNew(new Action(this.FillList));
        }

        private void serversList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click reuses the OK logic, so it also needs a selected entry.
            this.ButtonOk_Click(sender, new RoutedEventArgs());
        }

        private void Spinner_Loaded(object sender, RoutedEventArgs e)
        {
            this.waitSpinner = sender as Spinner;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }
    }
}
