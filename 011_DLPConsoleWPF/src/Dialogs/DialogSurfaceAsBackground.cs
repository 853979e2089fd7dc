namespace DLPConsoleWPF.Dialogs
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public class DialogSurfaceAsBackground : UserControl, IComponentConnector
    {
        internal Label HeaderBox;
        internal ContentControl ContentControl;
        private bool _contentLoaded;
        public DialogSurfaceAsBackground()
        {
            this.InitializeComponent();
            this.HeaderBox.DataContext = this;
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Uri resourceLocator = new Uri(@"/RaldeNex;component/dialogs/dialogsurfaceasbackground.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.HeaderBox = (Label) target;
                    this.HeaderBox.MouseDown += new MouseButtonEventHandler(this.HeaderBox_MouseDown);
                    return;

                case 2:
                    this.ContentControl = (ContentControl) target;
                    return;
            }
            this._contentLoaded = true;
        }

        private void HeaderBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public string DialogTitle
        {
            get
            {
                return (string) base.GetValue(DialogTitleProperty);
            }
            set
            {
                base.SetValue(DialogTitleProperty, value);
            }
        }

        public object Content
        {
            get
            {
                return base.GetValue(ContentProperty);
            }
            set
            {
                base.SetValue(ContentProperty, value);
            }
        }

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(DialogSurfaceAsBackground), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DialogTitleProperty = DependencyProperty.Register("DialogTitle", typeof(string), typeof(DialogSurfaceAsBackground), new UIPropertyMetadata("DialogTitle"));
    }
}
