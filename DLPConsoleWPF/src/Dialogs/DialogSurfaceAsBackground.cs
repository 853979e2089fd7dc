/*
 * A reusable dialog frame control that exposes a title and a content object as dependency
 * properties, so markup can bind and style them. The constructor makes the header element its own
 * data context, so header bindings resolve directly against DialogTitle.
 */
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

    public partial class DialogSurfaceAsBackground : UserControl
    {
        public DialogSurfaceAsBackground()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, because HeaderBox exists only once the markup has
            // been loaded.
            this.HeaderBox.DataContext = this;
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

        /// <summary>
        /// Registered for this control type, so it is a separate property from the inherited
        /// ContentControl.ContentProperty; its default is null.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(DialogSurfaceAsBackground), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DialogTitleProperty = DependencyProperty.Register("DialogTitle", typeof(string), typeof(DialogSurfaceAsBackground), new UIPropertyMetadata("DialogTitle"));
    }
}
