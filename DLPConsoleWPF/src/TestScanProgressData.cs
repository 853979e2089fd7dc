/*
 * TestScanProgressData provides 25 sample rows of scan progress. The getters draw from one shared
 * Random, so each read returns a new value, and the setters discard what they are given.
 */
using System;
using System.Collections.ObjectModel;

namespace DLPConsoleWPF
{
    public class TestScanProgressData : ObservableCollection<TestScanProgress>
    {
        public TestScanProgressData()
        {
            for (int i = 0; i < 25; i++)
                Add(new TestScanProgress());
        }
    }

    public class TestScanProgress
    {
        static Random r = new Random();
        public int Progress
        {
            // Next(100) returns 0 to 99, and Next(10) in the other getters returns 0 to 9, which
            // gives text such as "host7".
            get { return r.Next(100); }
            set { }
        }
        public int Hits
        {
            get { return r.Next(10); }
            set { }
        }
        public string Host
        {
            get { return "host" + r.Next(10); }
            set { }
        }
        public string Login
        {
            get { return "login" + r.Next(10); }
            set { }
        }
        public string Mode
        {
            get { return "mode" + r.Next(10); }
            set { }
        }
        public string ProgressText
        {
            get { return "progress" + r.Next(10); }
            set { }
        }


    }
}
