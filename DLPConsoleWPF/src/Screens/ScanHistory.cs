/*
 * Generates a random scan history for charting: each point draws its date, rule and hit count
 * lazily from one shared Random on first read. The constructor keeps only the first point for each
 * date and rule pair, using the comparer below, and the string indexer returns one rule's points
 * or per-date totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventLogger = DLPConsole.EventLogger;
using LogMessageType = DLPConsole.LogMessageType;

namespace DLPConsoleWPF.Screens
{
    public class ScanHistoryData : List<ScanHistoryPoint>
    {
        public ScanHistoryData()
        {
            // Dates fall 1 to 40 days before today and rules are Rule_1 to Rule_3, so at most 120
            // of the 1500 attempts survive; the Contains check is what fixes d's date and rule,
            // since it reads both getters.
            for (int i = 0; i < 1500; i++)
            {
                var d = new ScanHistoryPoint();
                // Try to avoid adding duplicates (same date and rule).
                if (!this.Contains(d, new comparer()))
                {
                    Add(d);
                }
            }
        }

        /// <summary>
        /// Indexer for rule name results
        /// </summary>
        public List<ScanHistoryPoint> this[string rule]
        {
            get
            {
                // For "Total", hits are summed per date into new points, in order of each date's
                // first appearance; those points draw their own random rule if it is read.
                if (rule == "Total")
                {
                    var tot = new List<ScanHistoryPoint>();
                    var grps = this.GroupBy(x => x.ScanDate);
                    foreach (var grp in grps)
                    {
                        tot.Add(new ScanHistoryPoint(grp.Key, grp.Sum(x => x.Hits)));
                    }
                    
                    return tot;
                }

                // Any other name, including one no point has, yields a matching subset or an empty
                // list.
                return this.Where(x => rule.Equals(x.Rule)).ToList();
            }
        }
    }


    public class ScanHistoryPoint
    {
        public ScanHistoryPoint() { }

        public ScanHistoryPoint(DateTime dt, int hc)
        {
            _hits = hc;
            _scanDate = dt;
        }

        private string _rule;
        private DateTime _scanDate = DateTime.MinValue;
        private int _hits = -1;

        private static readonly Random r = new Random();


        public DateTime ScanDate
        {
            get
            {
                if (_scanDate == DateTime.MinValue)
                {
                    _scanDate = DateTime.Today.AddDays(r.Next(-40, 0));
                }
                return _scanDate;
            }
            // Assignments are ignored; values come only from the two-argument constructor or the
            // lazy random draw.
            set { }
        }

        public int Hits
        {
            get
            {
                if (_hits < 0)
                {
                    _hits = r.Next(150);
                }
                return _hits;
            }
            set { }
        }

        public string Rule
        {
            get
            {
                if (_rule == null)
                {
                    _rule = "Rule_" + r.Next(1, 4).ToString(); 
                }

                return _rule;

            }
            set { }
        }




    }

    public class comparer : IEqualityComparer<ScanHistoryPoint>
    {

        public bool Equals(ScanHistoryPoint x, ScanHistoryPoint y)
        {
            // Lets try to avoid putting just copies in there...
            if (x.ScanDate == y.ScanDate && x.Rule == y.Rule)
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(ScanHistoryPoint obj)
        {
            // XORs the rule's hash with the low 32 bits of the tick count, so points equal under
            // Equals share a hash.
            return obj.Rule.GetHashCode() ^ (int) obj.ScanDate.Ticks;
        }
    }



}
