using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DLPConsoleWPF
{
    /// <summary>
    /// The start-up splash. Its window runs on a thread and dispatcher of its own, so it stays
    /// drawn while Main works (licensing, the scanner search, the database) before the
    /// application's dispatcher runs. Global is the one splash of the program.
    /// </summary>
    public class Splash
    {
        public static readonly Splash Global = new Splash();

        private readonly object _lock = new object();
        private SplashWindow _window;

        public void ShowSplash()
        {
            lock (_lock)
            {
                if (_window == null)
                {
                    var created = new ManualResetEvent(false);
                    var thread = new Thread(() =>
                    {
                        _window = new SplashWindow();
                        _window.Closed += (s, e) => Dispatcher.CurrentDispatcher.InvokeShutdown();
                        _window.Show();
                        created.Set();
                        Dispatcher.Run();
                    });
                    thread.Name = "Splash";
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    created.WaitOne();
                    return;
                }
            }
            Invoke(w => w.Show());
        }

        public void HideSplash()
        {
            Invoke(w => w.Hide());
        }

        /// <summary>
        /// Closes the window and ends its thread; a later ShowSplash starts a new one.
        /// </summary>
        public void CloseSplash()
        {
            SplashWindow window;
            lock (_lock)
            {
                window = _window;
                _window = null;
            }
            if (window != null)
                window.Dispatcher.Invoke(new Action(window.Close));
        }

        public void SetVersion(string version)
        {
            Invoke(w => w.Version.Text = "Version " + version);
        }

        public void SetLicense(string license)
        {
            Invoke(w => w.License.Text = license);
        }

        public void SetProgress(string progress)
        {
            Invoke(w => w.Progress.Text = progress);
        }

        private void Invoke(Action<SplashWindow> action)
        {
            SplashWindow window;
            lock (_lock)
            {
                window = _window;
            }
            if (window != null)
                window.Dispatcher.Invoke(new Action(() => action(window)));
        }
    }

    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
