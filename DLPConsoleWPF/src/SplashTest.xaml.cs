/*
 * Constructing this window shows the global splash with the assembly version, steps it through
 * five progress messages one second apart, then hides it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;
using System.Reflection;

namespace DLPConsoleWPF
{
    public partial class SplashTest : Window
    {
        public SplashTest()
        {
            InitializeComponent();

            Splash.Global.ShowSplash();
            Splash.Global.SetVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString());

            Thread.Sleep(1000);
            Splash.Global.SetProgress("Bubing... ");

            Thread.Sleep(1000);
            Splash.Global.SetProgress("Youtubing... ");

            Thread.Sleep(1000);
            Splash.Global.SetProgress("Cubing... ");

            Thread.Sleep(1000);
            Splash.Global.SetProgress("Rubing... ");

            Thread.Sleep(1000);
            Splash.Global.SetProgress("Pubing... ");

            // All of this blocks the constructing thread for about eight seconds in total before
            // the window can appear.
            Thread.Sleep(1000);
            Thread.Sleep(1000);
            Thread.Sleep(1000);

            Splash.Global.HideSplash();

        }
    }
}
