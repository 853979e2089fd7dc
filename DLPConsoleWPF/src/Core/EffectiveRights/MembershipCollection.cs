/*
 * Keeps one shared instance that maps a SID string to the SIDs it directly belongs to, filled once
 * in the private constructor. GetParentsOf walks that map recursively to collect every ancestor.
 * With the seeded entries, "S-1-5-32-545" yields "S-1-5-11" and then, one level up, "S-1-1-0".
 */
using System.Collections.Generic;

namespace DLPConsoleWPF.Core.EffectiveRights
{
    public class MembershipCollection
    {
        public static MembershipCollection Instance { get { return _instance; } }
        private static MembershipCollection _instance = new MembershipCollection();

        /// <summary>
        /// Key is a child SID; value is the set of its direct parent SIDs. Keys are compared as
        /// exact strings.
        /// </summary>
        readonly Dictionary<string, HashSet<string>> _parentsByChild = new Dictionary<string, HashSet<string>>();

        MembershipCollection()
        {
            // look at this for well-known SIDs: http://support.microsoft.com/kb/243330
            _parentsByChild["S-1-5-11"] = new HashSet<string>(new[] { "S-1-1-0" }); // Authenticated Users := Everyone's child
            _parentsByChild["S-1-5-32-546"] = new HashSet<string>(new[] { "S-1-5-11" }); // Guests := Authenticated Users child
            _parentsByChild["S-1-5-32-545"] = new HashSet<string>(new[] { "S-1-5-11" }); // Users := Authenticated Users child
            _parentsByChild["*-545"] = new HashSet<string>(new[] { "S-1-5-32-545" }); // Domain Users := Users child
        }

        /// <summary>
        /// Returns a new set on each call, empty when the SID is not a key. Each parent is added,
        /// then that parent's own ancestors are merged in, and the HashSet drops repeats.
        /// </summary>
        public HashSet<string> GetParentsOf(string sid)
        {
            var ret = new HashSet<string>();

            if (_parentsByChild.ContainsKey(sid))
                foreach (var parent in _parentsByChild[sid])
                {
                    ret.Add(parent);
                    var recursive = GetParentsOf(parent);
                    foreach (var item in recursive)
                    {
                        ret.Add(item);
                    }
                }

            return ret;
        }
    }
}
