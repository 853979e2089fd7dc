/*
 * Legend control that keeps its model's selected item and the SelectedKey dependency property in
 * step, both ways. When the model selects an item, the item's Name and Value become SelectedKey.
 * When SelectedKey is set from outside, the model selects the entry with that name. Clicking an
 * entry toggles its IsVisible flag and raises ItemHide or ItemShow with the entry's name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.ComponentModel;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Legend User Control 
    /// </summary>
    public partial class DLPLegendEx : UserControl
    {
        public delegate void HideShowHandler (object sender, string item);
        public event HideShowHandler ItemHide;
        public event HideShowHandler ItemShow;

        public DLPLegendEx()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, so Model is read once the markup has loaded.
            Model.PropertyChanged += new PropertyChangedEventHandler(Model_PropertyChanged);
        }

        // When the legenditem is selected, we need to create a value pair
        // that will be passed to the chart to select the correct series
        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null selection leaves SelectedKey at its last value rather than clearing it.
            if (e.PropertyName == "SelectedItem" && Model.SelectedItem != null)
            {
                SelectedKey = new System.Collections.Generic.KeyValuePair<string, int>(Model.SelectedItem.Name, Model.SelectedItem.Value);
            }
        }

        #region SelectedKey Dependency Property
        public static readonly DependencyProperty SelectedKeyProperty =
            DependencyProperty.Register("SelectedKey", typeof(KeyValuePair<string, int>), typeof(DLPLegendEx),
            new UIPropertyMetadata(SelectedKeyChanged));

        // Set the underlying value
        public KeyValuePair<string, int> SelectedKey
        {
            get { return (KeyValuePair<string, int>)GetValue(SelectedKeyProperty); }
            set { SetValue(SelectedKeyProperty, value); }
        }

        // SelectedKey property changed (select the matching legend item)
        public static void SelectedKeyChanged(DependencyObject o, DependencyPropertyChangedEventArgs ea)
        {
            var elem = o as DLPLegendEx;
            // Only the Key (the item name) drives selection; the int Value is ignored on this
            // path.
            elem.Model.Select(((KeyValuePair<string, int>)(ea.NewValue)).Key);
        }
        #endregion

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext must be a DLPLegendItem for the toggle to work.
            var tb = (sender as FrameworkElement).DataContext as DLPLegendItem;
            if (tb.IsVisible)
            {
                tb.IsVisible = false;
                // A null check is needed because the event is null when nothing has subscribed.
                if (ItemHide != null)
                {
                    ItemHide(this, tb.Name);
                }
            }
            else
            {
                tb.IsVisible = true;
                if (ItemShow != null)
                {
                    ItemShow(this, tb.Name);
                }
            }
        }

        /// <summary>
        /// Provides access to the data
        /// </summary>
        public DLPLegendModel Model
        {
            // Read-only view of ViewModel; the event handlers and SelectedKeyChanged all go
            // through it.
            get { return ViewModel; }
        }
    }
}
