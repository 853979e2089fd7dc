/*
 * Manages help bubbles: popups that fade in, stay for about ten seconds and close on their own,
 * shown only while saved Settings flags say the user has not yet done a given first-run step. One
 * shared instance reads name-to-text pairs from a file at construction. RegisterBubble attaches
 * each popup's text, click-to-close handler and animation, and Start or AskToOpenBubble decide
 * from Settings and model state which bubble opens. Bubbles are keyed by the popup's Name, so
 * every call naming a bubble needs RegisterBubble for that name first. Foreground-window checks
 * keep bubbles invisible while the master page is not the active window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Runtime.InteropServices;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF {
    public class DLPBubblesEngine {

        private class BubbleDef {

            public Popup popup { get; set; }
            public Storyboard storyboard { get; set; }
            public FrameworkElement frameworkElement { get; set; }
            }

        private static readonly DLPBubblesEngine _instance = new DLPBubblesEngine();
        /// <summary>
        /// Bubble text keyed by popup Name, filled from bubblesdef.lst.
        /// </summary>
        private Dictionary<string, string> BubText = new Dictionary<string,string>();
        private Dictionary<string, BubbleDef> _bubblesList = new Dictionary<string, BubbleDef>();

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        public DLPBubblesEngine() {
            const string bubDef = "bubblesdef.lst";

            // The path is relative, so the file is looked for in the current working directory. A
            // missing file leaves every bubble with its XAML text.
            if (System.IO.File.Exists(bubDef))
            {
                StreamReader sr = File.OpenText(bubDef);
                try
                {
                    string s;
                    while ((s = sr.ReadLine()) != null)
                    {
                       // Each line is name;text split at the first ';', so the text may itself
                       // contain semicolons. Lines without one are ignored, and a later line for
                       // the same name wins.
                       var tt = s.Split(new string[] { ";" }, 2, StringSplitOptions.RemoveEmptyEntries);
                       if (tt.Length > 1)
                       {
                           BubText[tt[0]] = tt[1];
                       }
                    }
                }
                finally
                {
                    sr.Close();
                }
            }
        } 

        public static DLPBubblesEngine Instance
        {
            get { return _instance; }
        }

        public void Load() 
        {
        }

        private static bool IsActive(Window wnd)
        {
            if (wnd == null)
                return false;

            // Compares the OS foreground window handle with this window's own handle.
            return GetForegroundWindow() == new WindowInteropHelper(wnd).Handle;
        }

        public static bool IsApplicationActive() {

            foreach (Window window in Application.Current.Windows.OfType<Window>()) {
              
                if (IsActive(window))
                    return true;
            }
            return false;
        }

        public TextBlock FindTextBlock(Visual p)
        {
            TextBlock tb = null;

            // Searches depth-first in child order and returns the first TextBlock met; the loop
            // stops once a subtree yields one.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(p); ++i) 
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(p, i);

                if (childVisual is TextBlock)
                    return childVisual as TextBlock;

                if (childVisual != null)
                    tb = FindTextBlock(childVisual);

                if (tb != null)
                    break;
            }

            return tb;
        }

        public void RegisterBubble(Popup p, FrameworkElement fe) 
        {
            // Text from the file replaces the first TextBlock found under the popup's Grid child.
            var tb = FindTextBlock(p.Child as Grid);

            if (BubText.ContainsKey(p.Name))
                tb.Text = BubText[p.Name];

            p.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    // Any left click on the bubble is marked handled, so its content never
                    // receives it, and the click closes the popup.
                    e.Handled = true;

                    if (sender is Popup && (sender as Popup).IsOpen)
                        (sender as Popup).IsOpen = false;

            };

            p.Opened += (sender, e) =>
                {
                    // When MasterPage.CurrentMasterPage is not the foreground window, the bubble
                    // is squeezed to zero width instead of closed, so it stays open but invisible.
                    if (!IsActive(MasterPage.CurrentMasterPage)) {

                        (sender as Popup).Width = 0;
                        (sender as Popup).MaxWidth = 0;            
                    }
            };

            Grid g = p.Child as Grid;
            fe.RegisterName("transform" + g.GetHashCode(), g);
            fe.RegisterName("transform" + p.GetHashCode(), p);

            // Opacity timeline: 0 to 1 over the first second, held until 11 s, back to 0 at 12 s.
            DoubleAnimationUsingKeyFrames opacityAnimation = new DoubleAnimationUsingKeyFrames();
            opacityAnimation.KeyFrames.Add(
                new EasingDoubleKeyFrame() { Value = 0.0, KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))});
            opacityAnimation.KeyFrames.Add( 
                new EasingDoubleKeyFrame() { Value = 1.0, KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)) });
            opacityAnimation.KeyFrames.Add(
                 new EasingDoubleKeyFrame() { Value = 1.0, KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(11)) });
            opacityAnimation.KeyFrames.Add(
                new EasingDoubleKeyFrame() { Value = 0.0, KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(12)) });
            Storyboard.SetTargetName(opacityAnimation, g.Name);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));
  
            // At 12 s, as the fade ends, the popup is closed.
            BooleanAnimationUsingKeyFrames isOpenAnimation = new BooleanAnimationUsingKeyFrames();
            isOpenAnimation.KeyFrames.Add(
                new DiscreteBooleanKeyFrame() { Value = false, KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(12)) });
            Storyboard.SetTargetName(isOpenAnimation, p.Name);
            Storyboard.SetTargetProperty(isOpenAnimation, new PropertyPath(Popup.IsOpenProperty));

            Storyboard storyboard= new Storyboard();
            storyboard.Children.Add(opacityAnimation);
            storyboard.Children.Add(isOpenAnimation);

             // Add throws if a popup with the same Name was already registered.
             _bubblesList.Add(p.Name, new BubbleDef() { popup = p, storyboard = storyboard, frameworkElement = fe });
        }

        public void UpdateBubblesLayout()
        {
            foreach (BubbleDef bd in _bubblesList.Values)
            {
                if (bd != null)
                {
                    if (bd.popup.IsOpen)
                    {
                        // Changing the offset and setting it back makes an open popup recompute
                        // its position, for example after its owner moved, while the net offset
                        // stays unchanged.
                        bd.popup.HorizontalOffset += 1;
                        bd.popup.HorizontalOffset -= 1;
                    }
                }
            }
        }

        public void SetBubblesVisibility(System.Windows.Visibility v) 
        {
            foreach (BubbleDef bd in _bubblesList.Values)
            {
                if (bd != null)
                {
                    // Hiding sets the width to zero instead of closing, so open bubbles and their
                    // storyboards keep running; 265 restores the visible width.
                    if (v == System.Windows.Visibility.Visible)
                    {
                        bd.popup.Width = 265;
                        bd.popup.MaxWidth = 265;
                    }
                    else
                    {
                        bd.popup.Width = 0;
                        bd.popup.MaxWidth = 0;
                    }
                }
            }
        }

        public void CloseBubble(string s) 
        {
            // s must be a registered name, since the indexer throws for any other; the null check
            // only covers a stored null.
            var bd = _bubblesList[s];

            if (bd != null) {
                bd.popup.IsOpen = false;
            }
        }

        public void CloseAllBubbles()
        {

            foreach (BubbleDef bd in _bubblesList.Values) {

                if (bd != null) {
                    bd.popup.IsOpen = false;
                }
            }
        }

        public void OpenBubble(string s)
        {
            var bd = _bubblesList[s];

            if (bd != null) {

                bd.popup.IsOpen = true;
                // Restarts the 12-second fade and auto-close.
                bd.frameworkElement.BeginStoryboard(bd.storyboard);
            }
        }

        public bool AskToOpenBubble(string s) 
        {
            var bd = _bubblesList[s];

            if (bd == null)
                return false;

            bool res = false;

            // Each name maps to its own show condition; any other registered name leaves res
            // false.
            if (s == "HostPlusButtonBubble")
                res = DLPNetworkModel.Instance.AllHostsGroup.Hosts.Count == 0;
            else if (s == "SearchBarBubble")
                res = DLPNetworkModel.Instance.AllHostsGroup.Hosts.Count == 0;
            else if (s == "ShareReprofileCellBubble")
            {
                // Bub_StartCount <= 3 limits this to while Start has counted at most three starts.
                res = Settings.Default.Bub_StartCount <= 3 && !Settings.Default.Bub_ReprofileCellActivated;

                // Opening this bubble also asks for the scan plus bubble, which opens only when
                // its own conditions hold.
                if (res)
                    AskToOpenBubble("ScanPlusButtonBubble");
            }
            else if (s == "TargetSelectorBubble")
                res = !Settings.Default.Bub_FirstScanCreated;
            else if (s == "CriteriaComboboxBubble")
            {
                res = !Settings.Default.Bub_DetailsPageWasOpened;

                if (res)
                    AskToOpenBubble("ConfigButtonBubble");
            }
            else if (s == "ExportButtonBubble")
                res = !Settings.Default.Bub_DetailsPageWasPopulated;
            else if (s == "BinocularBubble")
                res = !Settings.Default.Bub_FirstBinocularClicked;
            else if (s == "ScanPlusButtonBubble")
            {
                // Scans are read under the database lock. This bubble opens only when hosts exist
                // and no scan has been stored yet.
                lock (DLPDbContext.Instance.DbLock)
                    res = Settings.Default.Bub_StartCount <= 3 && DLPNetworkModel.Instance.AllHostsGroup.Hosts.Count > 0 && DLPDbContext.Instance.Scans.ToList().Count == 0;
            }
            else if (s == "ConfigButtonBubble")
            {
                res = Settings.Default.Bub_StartCount <= 3 && !Settings.Default.Bub_SystemSettingsActivated;
            }

            // Assigned either way, so a false condition also closes a bubble that is already open.
            bd.popup.IsOpen = res;

            if (res) 
            {
                bd.frameworkElement.BeginStoryboard(bd.storyboard);
            }

            return res;
        }

        public void Start() 
        {
            Settings.Default.Bub_StartCount += 1;
            // Persisted immediately so the increment survives the session.
            Settings.Default.Save();
            
            BubbleDef bd = null;
            bool res = false;

            // HelpIconBubble must already be registered, since the indexer throws otherwise.
            bd = _bubblesList["HelpIconBubble"];

            if (bd != null)
            {
                res = Settings.Default.Bub_StartCount <= 3 && !Settings.Default.Bub_HelpActivated;

                if (res)
                {
                    bd.popup.IsOpen = true;
                    bd.frameworkElement.BeginStoryboard(bd.storyboard);
                }
            }

           // Tries the host, scan and config bubbles in turn and stops at the first that opens;
           // any tried before it are set closed by AskToOpenBubble.
           if (!AskToOpenBubble("HostPlusButtonBubble"))
               if (!AskToOpenBubble("ScanPlusButtonBubble"))
                   AskToOpenBubble("ConfigButtonBubble");
        }
    }
}
