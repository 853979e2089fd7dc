using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        private string _header = "Help";
        public HelpWindow()
        {
            InitializeComponent();
        }

        public string Header
        {
            get {
                return _header;
            }
            set {
            }
        }

        /// <summary>
        /// The document is replaced first, so a missing file leaves it empty and the error text
        /// goes into a fresh document.
        /// </summary>
        public void SetContent(string path)
        {
            HeaderBox.Text = Header; //sets window header
            try
            {
                ContentBox.Document = new FlowDocument();
                if (System.IO.File.Exists(path))
                {
                    TextRange tr = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                    // File.Exists was checked above, so this only opens the existing file.
                    using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        tr.Load(fs, DataFormats.Rtf);
                    }
                }
            }
            catch
            { //loads text just when file exist and path to it is specified right
                TextRange tr = new TextRange(ContentBox.Document.ContentStart, ContentBox.Document.ContentEnd);
                tr.Text = "Could not load help file: " + path;
            }
        }


        private void mainBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 60 matches the header row height in the XAML, so change both together.
            if (e.GetPosition(this).Y < 60)
            { //only if user clicks on the 60px header - allows moving the window
                DragMove();
            }
        }
    }
}
