/*
 * Compiles a pattern through the native PCRECpp wrapper, then runs matches and turns each native
 * result into a Match with its own GroupCollection. Compile must succeed before Execute, and
 * Execute must run before MatchNext. mGroups is the template built at compile time: it records the
 * group count and names. Every match clones it before ProcessMatch fills in values and positions
 * from the native side. Native failures surface as RegexException.
 */
using System;

namespace PCRECS
{
    /// <summary>
    /// Flags combine with bitwise OR; the combined value is cast to int and handed to the native
    /// compile unchanged.
    /// </summary>
    [Flags]
    public enum RegexOption
    {
        None = 0,
        CaseLess = 1,
        MultiLine = 2,
        DotAll = 4,
        Extended = 8,
        Anchored = 16,
        DollarEndOnly = 32,
        Ungreedy = 512,
        NoAutoCapture = 4096,
        TextOnlyCapture = 16777216
    }

    public class Regex : IDisposable
    {
        private PCRECpp mRegex;

        // compiled regular expression
        private string mExpr;
        private GroupCollection mGroups;

        public Regex()
        {
            mRegex = new PCRECpp();
            mExpr = null;
            mGroups = null;
        }


        public Regex(string expression)
        {
            mRegex = new PCRECpp();
            mExpr = null;
            mGroups = null;
            // Compile regular expression
            Compile(expression);
        }

        /**
         * Compile the regex expression with options
         * set the option to NoAutoCapture, and use (?<name>...) for subgroup naming matches
         **/
        public Regex(string expression, RegexOption options)
        {
            mRegex = new PCRECpp();
            mExpr = null;
            mGroups = null;
            Compile(expression, options);
        }

        public void Dispose()
        {
            if (mRegex != null)
                mRegex.Dispose();
        }

        public void Compile(string expression)
        {
            Compile(expression, RegexOption.None);
        }

        public void Compile(string expression, RegexOption options)
        {
            mExpr = expression;
            mGroups = null;

            if (!mRegex.Compile(expression, (int) options))
            {
                string sErr = mRegex.ErrorDescription();
                int iOffset = mRegex.ErrorPosition();
                throw new RegexException(string.Format(
                        "Failed to compile regexp {0}, error: {1} at position {2}",
                            expression, sErr, iOffset));
            }

            // init groups name to default name "GroupX"
            mGroups = new GroupCollection(mRegex.GroupsCount());

            // Set the group name & index query mapping pair
            for (int i = 0; i < mRegex.NamesCount(); ++i)
            {
                // Each named entry maps to a group index, and that group's default name is
                // replaced so the string indexer on GroupCollection can find it.
                int index = mRegex.GetNameIndex(i);
                mGroups[index].Name = mRegex.GetName(i);
            }

            // make it faster.
            mRegex.Optimized();
        }

        public Match Execute(string text)
        {
            // Checked before mGroups is used, because mGroups is still null when no compile has
            // succeeded.
            if (!mRegex.CanMatch())
                throw new RegexException("A regular expression is not compiled successfully");

            // Look for a match
            bool bMatch = mRegex.Match(text, text.Length);
            // Cloned even when nothing matched, so the returned Match always has the full group
            // list, holding default values.
            GroupCollection groups = mGroups.Clone();
            if (bMatch)
            {
                ProcessMatch(groups);
            }
            else if (mRegex.GetError())
            {
                throw new RegexException(string.Format(
                    "An internal exception in the PCRE. " +
                    "pcre_exec ret code {0}", mRegex.GetRetCode()));
            }

            return new Match(this, bMatch, groups);
        }

        public Match MatchNext()
        {
            if (!mRegex.CanMatch())
                throw new RegexException("A regular expression is not compiled successfully");

            // The native side must report a previous match to continue from; otherwise this
            // throws.
            if (!mRegex.CanMatchNext())
                throw new RegexException("A regular expression is not matched the first time");

            // Look for a match
            bool bMatch = mRegex.MatchNext();
            GroupCollection groups = mGroups.Clone();
            if (bMatch)
            {
                ProcessMatch(groups);
            }
            else if (mRegex.GetError())
            {
                throw new RegexException(string.Format(
                    "An internal exception in the PCRE. " +
                    "pcre_exec ret code {0}", mRegex.GetRetCode()));
            }

            return new Match(this, bMatch, groups);
        }

        public string Expression
        {
            get { return mExpr; }
        }

        public bool IsCompiled
        {
            // Non-null only after a successful Compile, because Compile sets it to null first and
            // assigns it only after the error check.
            get { return mGroups != null; }
        }

        private void ProcessMatch(GroupCollection coll)
        {
            // all group number start with index = 0 for whole match
            foreach (Group grp in coll)
            {
                int len = mRegex.GetMatchLength(grp.Index);
                // A zero length covers both an unmatched group and an empty match, and both end up
                // with Start 0 and End -1, so Length reports -1 and Value is "". For a group of
                // length 3, Value holds those 3 characters, and Start and End come from the native
                // offsets.
                if (len > 0)
                {
                    grp.SetLocation(mRegex.GetMatchStart(grp.Index),
                        mRegex.GetMatchEnd(grp.Index));
                    grp.Value = mRegex.GetMatch(grp.Index, len);
                }
                else
                {
                    grp.SetLocation(0, -1);
                    grp.Value = "";        // empty string
                }
            }
        }
    }
}
