/*
 * Builds fixed sample data for a rule chart and a share list. TestChartData holds eight shares,
 * five with per-rule hit counts and three marked Offline or NoAccess with empty counts, and its
 * Rules property sums hits per rule across every share. TestChartDataRules creates its own
 * TestChartData, copies those totals, then rekeys each entry with its count in front for use as a
 * graph label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventLogger = DLPConsole.EventLogger;
using LogMessageType = DLPConsole.LogMessageType;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// This class is just so we can generate a rule chart. This Dictionary class is used to do that (if there's dupes).
    /// </summary>
    public class TestChartDataRules : Dictionary<string, int>
    {
        
        private TestChartData data;

        public TestChartDataRules()
        {
            data = new TestChartData();

            foreach (var k in data.Rules.Keys)
            {
                if (ContainsKey(k))
                {
                    this[k] += data.Rules[k];
                }
                else
                {
                    Add(k, data.Rules[k]);
                }
            }

            // Now, prefix each rule name with its hit count for the graph labels
            Dictionary<string, int> newH = new Dictionary<string, int>();
            // Relabelled entries go to a second dictionary first because a dictionary cannot be
            // changed while it is being enumerated; Clear then refills this one from it.
            foreach (var kvp in this)
            {
                // The format puts the value first: Rule1's total of 150 (50 from Host1 plus 50 for
                // each of the two shares using r4) becomes "150 Rule1's", and Rule5 becomes "10
                // Rule5's".
                newH.Add(String.Format("{1} {0}'s", kvp.Key, kvp.Value), kvp.Value);
            }

            Clear();
            foreach (var kvp in newH)
            {
                Add(kvp.Key, kvp.Value);
            }
        }
    }

    public class TestChartData : List<ScanItem>
    {
        public TestChartData()
        {
            Dictionary<string, int> r1 = new Dictionary<string, int>();
            r1.Add("Rule1", 50);
            r1.Add("Rule2", 10);
            r1.Add("Rule3", 12);
            r1.Add("Rule4", 16);

            Add( new ScanItem() { ShareName = @"Host1\Share1", ruleHits = r1});

            Dictionary<string, int> r2 = new Dictionary<string, int>();
            r2.Add("Rule5", 10);
            r2.Add("Rule2", 10);
            r2.Add("Rule3", 12);
            r2.Add("Rule4", 16);

            Add(new ScanItem() { ShareName = @"Host2\Share1", ruleHits = r2});

            Dictionary<string, int> r3 = new Dictionary<string, int>();
            r3.Add("Rule2", 10);
            r3.Add("Rule3", 12);
            r3.Add("Rule4", 16);

            Add(new ScanItem() { ShareName = @"Host3\Share1", ruleHits = r3 });

            Dictionary<string, int> r4 = new Dictionary<string, int>();
            r4.Add("Rule1", 50);
            r4.Add("Rule3", 12);
            r4.Add("Rule4", 16);

            Add(new ScanItem() { ShareName = @"127.0.0.1\Share1", ruleHits = r4});
            // Both IP shares reference the same r4 dictionary instance, so a change to one share's
            // counts shows in the other, and each is counted separately in Rules.
            Add(new ScanItem() { ShareName = @"192.168.123.112\Share1", ruleHits = r4 });
            // These three shares leave ruleHits as its empty initial dictionary, so they add
            // nothing to Rules.
            Add(new ScanItem() { ShareName = @"Host12\Share1", ScanStatus = ScanItemStatus.Offline});
            Add(new ScanItem() { ShareName = "localhost\\Share1", ScanStatus = ScanItemStatus.NoAccess });
            Add(new ScanItem() { ShareName = "devbox.example\\Share1", ScanStatus = ScanItemStatus.NoAccess });


        }


        
        public Dictionary<string, int> Rules
        {
            get
            {
                // Sums across shares: with the data above Rule2 totals 30, Rule3 60 and Rule4 80.
                Dictionary<string, int> res = new Dictionary<string, int>();
                foreach (var item in this)
                {
                    foreach (var r in item.ruleHits.Keys)
                    {
                        if (res.ContainsKey(r))
                        {
                            res[r] += item.ruleHits[r];
                        }
                        else
                        {
                            res.Add(r, item.ruleHits[r]);
                        }
                    }
                }
                return res;
            }
            }

    }

    public class ScanItem
    {
        /// <summary>
        /// Maps rule name to hit count; HitCount and TestChartData.Rules both read it.
        /// </summary>
        public Dictionary<string, int> ruleHits = new Dictionary<string, int>();

        private string _shareName;
        private string _docsCount;
        private ScanItemStatus _scanStatus;

        public string ShareName
        {
            get { return _shareName; }
            set { _shareName = value; }
        }

        public string HitCount
        {
            get
            {
               int tot = ruleHits.Sum(x => x.Value);
               // Any status other than AllGood replaces the number with the status name, such as
               // "Offline" for Host12, so the sum is shown only for AllGood shares.
               if (ScanStatus != ScanItemStatus.AllGood)
               {
                   return ScanStatus.ToString();
               }
               return tot.ToString();
            }
        }

        public string DocsCount
        {
            get { return _docsCount; }
            set { _docsCount = value; }
        }

        public ScanItemStatus ScanStatus

        {
            get { return _scanStatus; }
            set { _scanStatus = value; }
        }
    }
}
