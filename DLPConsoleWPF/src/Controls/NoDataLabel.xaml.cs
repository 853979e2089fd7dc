using System.Windows;
using System.Windows.Controls;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Interaction logic for NoDataLabel.xaml
    /// </summary>
    public partial class NoDataLabel : UserControl
    {
        /// <summary>
        /// A static "no data" panel with no state or behaviour beyond its XAML.
        /// </summary>
        public NoDataLabel()
        {
            InitializeComponent();
        }
    }
}
