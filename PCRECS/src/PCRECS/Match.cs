/*
 * Holds one match result: a success flag, the per-match groups, and a link back to the Regex that
 * produced it, so later matches can be fetched on demand.
 */
namespace PCRECS
{
    public class Match
    {
        private Regex mRegex;
        private bool mSuccess;
        private GroupCollection mGroups;
        private Match mNextMatch;

        public bool Success
        {
            get { return mSuccess; }
        }

        public Match NextMatch()
        {
            // The first call asks the Regex for the next match and caches it, so later calls
            // return that same object instead of advancing again.
            if (mNextMatch == null)
                mNextMatch = mRegex.MatchNext();
            return mNextMatch;
        }

        public GroupCollection Groups
        {
            get { return mGroups; }
        }

        internal Match(Regex regex, bool success, GroupCollection groups)
        {
            mRegex = regex;
            mSuccess = success;
            mGroups = groups;
            mNextMatch = null;
        }

        internal Match(Regex regex, bool success, GroupCollection groups, Match prevMatch)
        {
            mRegex = regex;
            mSuccess = success;
            mGroups = groups;
            if (prevMatch != null)
                prevMatch.mNextMatch = this;
            mNextMatch = null;
        }
    }
}
