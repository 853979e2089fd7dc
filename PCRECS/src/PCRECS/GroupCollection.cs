/*
 * Holds a fixed, index-ordered set of Group objects for one pattern, created with default names
 * and found by position or by name; Clone makes a fresh per-match copy that keeps only the names.
 */
using System.Collections.Generic;
using System.Collections;

namespace PCRECS
{
    public class GroupCollection : IEnumerable<Group>
    {
        private List<Group> mGroups;

        public int Count
        {
            get { return mGroups.Count; }
        }

        public Group this[int index]
        {
            get { return mGroups[index]; }
        }

        /// <summary>
        /// Linear scan; returns the first group whose name equals the key, or null when none does.
        /// </summary>
        public Group this[string name]
        {
            get {
                foreach (Group g in mGroups)
                {
                    if (g.Name == name)
                        return g;
                }
                return null;
            }
        }

        IEnumerator<Group> IEnumerable<Group>.GetEnumerator()
        {
            return mGroups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mGroups.GetEnumerator();
        }

        internal GroupCollection Clone()
        {
            // New groups start with Value "" and zero positions, so only names need copying; each
            // match then fills its own copy without touching the source.
            GroupCollection dup = new GroupCollection(Count);

            // to copy group init info
            for (int i = 0; i < Count; ++i)
            {
                dup[i].Name = this[i].Name;
            }

            return dup;
        }

        internal GroupCollection(int count)
        {
            mGroups = new List<Group>();
            for (int i = 0; i < count; ++i)
            {
                mGroups.Add(new Group(i));
            }
        }
    }
}
