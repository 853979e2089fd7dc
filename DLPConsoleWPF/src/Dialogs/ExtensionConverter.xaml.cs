/*
 * DialogSurface is a user control that shows hosted content under a title header. It has its own
 * DialogTitle and Content dependency properties, and the constructor wires the named parts from
 * the XAML to them. Both parts exist only after InitializeComponent has run, so the wiring must
 * come after that call.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace DLPConsoleWPF.Dialogs
{
    [ContentProperty("Content")]
    public partial class DialogSurface : UserControl
    {
        public static readonly DependencyProperty DialogTitleProperty =
            DependencyProperty.Register("DialogTitle", typeof(string),
            typeof(DialogSurface), new UIPropertyMetadata("DialogTitle"));

        /// <summary>
        /// This hides the inherited Content with its own property of the same name. Content written
        /// in XAML is stored here and shown by the content part, and the control's own visual tree
        /// stays in place.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object),
            typeof(DialogSurface), new UIPropertyMetadata(null));

    #region Constructors

        /// <summary>
        /// Both named parts bind to this control's own properties; the content part keeps the
        /// inherited data context for the hosted content.
        /// </summary>
        public DialogSurface()
        {
            InitializeComponent();

            HeaderBox.DataContext = this;
            // The type name is written in full because the named part's field is also called
            // ContentControl.
            ContentControl.SetBinding(System.Windows.Controls.ContentControl.ContentProperty,
                new Binding("Content") { Source = this });

        }
    #endregion


        #region Properties

        public string DialogTitle
        {
            get { return (string)GetValue(DialogTitleProperty); }
            set { SetValue(DialogTitleProperty, value); }
        }


        public new object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        #endregion

        private void HeaderBox_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
