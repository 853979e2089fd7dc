/*
 * Models a pattern built from other patterns joined by AND or OR, and turns per-file match counts
 * into running statistics. Each PatternStatistics wraps a simple pattern and adds to its own
 * counter whenever that pattern raises OnPatternMatched. A SummaryPattern holds such wrappers plus
 * nested SummaryPatterns, which forms a tree. LogicalHitCount walks the tree to decide whether the
 * combined condition holds, CurrentHitCount sums the raw hits when it does, and Update folds one
 * count into the threshold buckets. The Get*Ids methods flatten the tree into lists of definition
 * ids without duplicates, and Reset zeroes the directly held counters before the next unit of
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DLPScanner.Patterns
{

    // 
    //  SummaryPattern implement support for complex patterns.
    // A complex pattenr is a pattern that combines any existing pattern by
    // logical AND/OR conditions.
    // Possible combinations are:
    // 1. (A and B)  - Type = And; Patterns List will contain pattern A and pattern B.
    // 2. (A or B)   - Type = Or; The same as above.
    // 3. (r1) and (r2)  - Type = And; SummaryPatterns sub list will contain both simple A and B where A has patterns list with r1 and B with r2.
    // 4. (r1) or (r2)   - Type = Or; the same as above.
    public class SummaryPattern
    {
        /// <summary>
        /// Chooses how LogicalHitCount combines the children: Or sums them and And takes their
        /// minimum.
        /// </summary>
        private readonly Type _type;
        private readonly Guid _definitionId;
        private readonly string _name;
        private bool _skip; // if set to true do not report this pattern as matched
        /// <summary>
        /// Direct simple-pattern children, each with its own hit counter fed by the pattern's match
        /// event.
        /// </summary>
        private readonly List<PatternStatistics> _patternsStatistics = new List<PatternStatistics>();

        /// <summary>
        /// Nested summary children, evaluated recursively; the tree must not contain a cycle, or
        /// the recursive properties and id collectors never return.
        /// </summary>
        private readonly List<SummaryPattern> _summaries = new List<SummaryPattern>();
        //
        // Member vars and structures
        //

        public enum Type
        {
            And,
            Or
        } ;

        /// <summary>
        /// Binds one simple pattern to a hit counter that grows by the number of matches each time
        /// the pattern reports a match.
        /// </summary>
        public class PatternStatistics
        {
            private readonly AbstractTextPattern _pattern;
            private int _currentHitCount;

            public AbstractTextPattern Pattern
            {
                get { return _pattern; }
            }

            public PatternStatistics(AbstractTextPattern pattern)
            {
                _pattern = pattern;
                // Subscribing in the constructor means hits are counted from the moment the
                // wrapper exists, with no separate registration step.
                _pattern.OnPatternMatched += OnPatternMatched;
            }

            public void OnPatternMatched(Guid patternId, List<PatternMatch> matches)
            {
                // Adds the batch size, so one event carrying 4 matches adds 4; the counter only
                // returns to zero through the setter, as Reset does.
                _currentHitCount += matches.Count;
            }

            public int CurrentHitCount
            {
                get { return _currentHitCount; }
                set { _currentHitCount = value; }
            }
        }

        public SummaryPattern(Guid patternDefinitionId, string name, Type type, long numMatches)
        {
            _definitionId = patternDefinitionId;
            _name = name;
            _type = type;
            NumMatches = numMatches;
        }

        public long NumMatches { get; set; }

        /// <summary>
        /// Cumulative threshold buckets filled by Update: each HitCountN adds the hits of every
        /// count that reached at least N, so a count of 12 lands in the 1, 2, 5 and 10 buckets.
        /// </summary>
        public long TotalHitCount1 { get; set; }
        public long TotalHitCount2 { get; set; }
        public long TotalHitCount5 { get; set; }
        public long TotalHitCount10 { get; set; }
        public long TotalHitCount25 { get; set; }
        public long TotalHitCount50 { get; set; }
        public long TotalHitCount99 { get; set; }

        /// <summary>
        /// Companion file tallies: each FilesCountN goes up by one for every Update whose count
        /// reached at least N.
        /// </summary>
        public long TotalFilesCount1 { get; set; }
        public long TotalFilesCount2 { get; set; }
        public long TotalFilesCount5 { get; set; }
        public long TotalFilesCount10 { get; set; }
        public long TotalFilesCount25 { get; set; }
        public long TotalFilesCount50 { get; set; }
        public long TotalFilesCount99 { get; set; }


        public long CutOffCount { get; set; }

        public void AddCutOff()
        {
            this.CutOffCount = this.CutOffCount + 1;
        }

        public bool Skip
        {
            get { return _skip; }
            set { _skip = value; }
        }

        /// <summary>
        /// Recomputed on every read by walking the whole subtree, so the cost grows with the number
        /// of descendants.
        /// </summary>
        public int LogicalHitCount
        {
            get
            {
                // This function implements the logic behind the complex pattern
                var hits = 0;

                // Or gives the sum of all direct counters and each nested summary's logical count:
                // counters 3 and 0 give 3, and a node with no children gives 0.
                if (_type == Type.Or)
                {
                    // just add all the hit counts
                    foreach (var p in _patternsStatistics)
                    {
                        hits += p.CurrentHitCount;
                    }

                    foreach (var s in _summaries)
                    {
                        hits += s.LogicalHitCount;
                    }

                }
                else if (_type == Type.And)
                {
                    // Set by the first child seen, so the minimum starts from a real value rather
                    // than from the initial 0, which would pin the result at 0.
                    var init = false;

                    // we return the minimum hit count of all available patterns.
                    foreach (var p in _patternsStatistics)
                    {
                        if (!init)
                        {
                            hits = p.CurrentHitCount;
                            init = true;
                        }
                        else
                        {
                            hits = Math.Min(p.CurrentHitCount, hits);
                        }
                    }

                    // Nested summaries join the same running minimum, so And over counters 3 and 2
                    // and a nested summary worth 5 gives 2; any child at 0 makes the whole result
                    // 0, and an And with no children returns 0.
                    foreach (var s in _summaries)
                    {
                        if (!init)
                        {
                            hits = s.LogicalHitCount;
                            init = true;
                        }
                        else
                        {
                            hits = Math.Min(s.LogicalHitCount, hits);
                        }

                    }
                }


                return hits;
            }
        }

        // CurrentHitCount represents the physical hit counts
        public int CurrentHitCount
        {
            // Raw hit total gated by the logical result: an And over counters 3 and 2 has logical
            // count 2 but returns 5 here, while an And over 3 and 0 returns 0 even though 3 hits
            // were seen.
            get
            {
                // if the pattern does not cause any hits then return 0.
                if (LogicalHitCount == 0)
                {
                    return 0;
                }

                var hits = 0;
                // get the sum of currentHitCount over all children patterns and summary patterns.
                foreach (var p in _patternsStatistics)
                {
                    hits += p.CurrentHitCount;
                }

                // Nested summaries contribute their own gated totals, so a sub-summary whose
                // condition fails adds nothing.
                foreach (var s in _summaries)
                {
                    hits += s.CurrentHitCount;
                }

                return hits;
            }
        }

        /// <summary>
        /// Zeroes the counters of the directly held patterns so that the next unit starts from 0;
        /// this loop does not visit nested SummaryPattern objects.
        /// </summary>
        public void Reset()
        {
            foreach (var p in _patternsStatistics)
            {
                p.CurrentHitCount = 0;
            }
        }

        public Guid DefinitionId
        {
            get { return _definitionId; }
        }

        public string Name
        {
            get { return _name; }
        }

        public List<PatternStatistics> PatternsStatistics
        {
            get { return _patternsStatistics; }
        }

        public List<SummaryPattern> Summaries
        {
            get { return _summaries; }
        }

        /// <summary>
        /// Collects the ids of the simple patterns in the whole subtree by recursing through nested
        /// summaries; the summaries' own ids are left out.
        /// </summary>
        public List<Guid> GetAllSimplePatternIds()
        {
            // The dictionary serves as a set, so an id reachable through several branches appears
            // once; each key and its value are the same id.
            var ids = new Dictionary<Guid, Guid>();

            foreach (var p in PatternsStatistics)
            {
                if (!ids.ContainsKey(p.Pattern.DefinitionId)) ids.Add(p.Pattern.DefinitionId, p.Pattern.DefinitionId);
            }

            foreach (var sp in Summaries)
            {
                foreach (var id in sp.GetAllSimplePatternIds())
                {
                    if (!ids.ContainsKey(id)) ids.Add(id, id);
                }
            }

            return new List<Guid>(ids.Keys);
        }

        /// <summary>
        /// Like GetAllSimplePatternIds, but it also includes the definition id of every nested
        /// summary at any depth, which gives the id of every descendant.
        /// </summary>
        public List<Guid> GetAllChildrenIds()
        {
            var ids = new Dictionary<Guid, Guid>();

            foreach (var p in PatternsStatistics)
            {
                if (!ids.ContainsKey(p.Pattern.DefinitionId)) ids.Add(p.Pattern.DefinitionId, p.Pattern.DefinitionId);
            }

            foreach (var sp in Summaries)
            {
                if (!ids.ContainsKey(sp.DefinitionId)) ids.Add(sp.DefinitionId, sp.DefinitionId);
                foreach (var id in sp.GetAllChildrenIds())
                {
                    if (!ids.ContainsKey(id)) ids.Add(id, id);
                }
            }

            return new List<Guid>(ids.Keys);
        }

        /// <summary>
        /// Returns the descendants that are not direct children: all ids gathered below the nested
        /// summaries, minus the direct pattern ids and the direct summary ids. If this node holds
        /// pattern A and summary S, and S holds pattern B, the result is just B.
        /// </summary>
        public List<Guid> GetIndirectChildrenIds()
        {
            var ids = new Dictionary<Guid, Guid>();

            foreach (var sp in Summaries)
            {
                if (!ids.ContainsKey(sp.DefinitionId)) ids.Add(sp.DefinitionId, sp.DefinitionId);
                foreach (var id in sp.GetAllChildrenIds())
                {
                    if (!ids.ContainsKey(id)) ids.Add(id, id);
                }
            }
            // Removing after collection also drops a direct child id that appears again deeper in
            // the tree.
            foreach (var p in PatternsStatistics)
            {
                if (ids.ContainsKey(p.Pattern.DefinitionId)) ids.Remove(p.Pattern.DefinitionId);
            }
            foreach (var sp in Summaries)
            {
                if (ids.ContainsKey(sp.DefinitionId)) ids.Remove(sp.DefinitionId);
            }

            return new List<Guid>(ids.Keys);
        }

        /// <summary>
        /// Ids of this node's immediate children only, simple patterns first and then nested
        /// summaries, with no recursion.
        /// </summary>
        public List<Guid> GetDirectChildrenIds()
        {
            var ids = new Dictionary<Guid, Guid>();

            foreach (var p in PatternsStatistics)
            {
                if (!ids.ContainsKey(p.Pattern.DefinitionId)) ids.Add(p.Pattern.DefinitionId, p.Pattern.DefinitionId);
            }

            foreach (var sp in Summaries)
            {
                if (!ids.ContainsKey(sp.DefinitionId)) ids.Add(sp.DefinitionId, sp.DefinitionId);
            }

            return new List<Guid>(ids.Keys);
        }

        //
        // Methods
        //

        public void Update(int currentHitCount)
        {
            // Thresholds are cumulative, not exclusive: a count of 12 adds 12 to the 1, 2, 5 and
            // 10 hit totals and 1 to each of those file totals, while a count of 0 or below
            // changes nothing.
            if (currentHitCount >= 1)
            {
                TotalHitCount1 += currentHitCount;
                TotalFilesCount1 += 1;
            }

            if (currentHitCount >= 2)
            {
                TotalHitCount2 += currentHitCount;
                TotalFilesCount2 += 1;
            }

            if (currentHitCount >= 5)
            {
                TotalHitCount5 += currentHitCount;
                TotalFilesCount5 += 1;
            }

            if (currentHitCount >= 10)
            {
                TotalHitCount10 += currentHitCount;
                TotalFilesCount10 += 1;
            }

            if (currentHitCount >= 25)
            {
                TotalHitCount25 += currentHitCount;
                TotalFilesCount25 += 1;
            }

            if (currentHitCount >= 50)
            {
                TotalHitCount50 += currentHitCount;
                TotalFilesCount50 += 1;
            }

            if (currentHitCount >= 99)
            {
                TotalHitCount99 += currentHitCount;
                TotalFilesCount99 += 1;
            }
        }
    }

    // RootPattern database is linked to all patterns that are not depended on 
    // another pattern.
    public class RootPattern : SummaryPattern
    {
        /// <summary>
        /// A fixed Or node named "Root", so its logical count is the sum over everything attached
        /// to it; NumMatches is set to 1.
        /// </summary>
        public RootPattern(Guid patternDefinitionId) :
            base(patternDefinitionId, "Root", Type.Or, 1)
        {
        }

    }
}
