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

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public class SelectDatabaseEngineDialog : Window, IComponentConnector
    {
        private ListBox serversList;
        private Spinner waitSpinner;
        private string _value;
        internal SelectDatabaseEngineDialog Window;
        private bool _contentLoaded;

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
            DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
            List<string> serversList = new List<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                serversList.Add(string.Format(@"{0}\{1}", row["ServerName"], row["InstanceName"]));
            }
            base.Dispatcher.Invoke(new Action<List<string>>(stringsList =>
            {
                this.serversList.ItemsSource = stringsList;
                if (this.waitSpinner != null)
                {
                    this.waitSpinner.IsAnimated = false;
                }
            }), new object[] { serversList });
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Uri resourceLocator = new Uri(@"/RaldeNex;component/dialogs/selectdatabaseenginedialog.xaml", UriKind.Relative);
               Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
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

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            int num = connectionId;
            switch (num)
            {
                case 1:
                    this.Window = (SelectDatabaseEngineDialog) target;
                    this.Window.MouseDown += new MouseButtonEventHandler(this.Window_MouseDown);
                    return;

                case 2:
                    ((ListBox) target).Loaded += new RoutedEventHandler(this.ServersList_Loaded);
                    return;

                case 3:
                    ((Button) target).Click += new RoutedEventHandler(this.ButtonCancel_Click);
                    return;

                case 4:
                    ((Button) target).Click += new RoutedEventHandler(this.ButtonOk_Click);
                    return;
            }
            this._contentLoaded = true;
        }

        private void serversList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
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
