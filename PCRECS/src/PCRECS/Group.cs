using System;

namespace PCRECS
{
    public class Group
    {
        private string mName;
        private string mValue;
        private int mIndex;    // group index
        private int mStart;    // start location of a matched string if a text is matched
        private int mEnd;     // end location

        public string Value
        {
            get { return mValue; }
            set { mValue = value; }
        }
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public int Index
        {
            get { return mIndex; }
        }
        public int Start
        {
            get { return mStart; }
        }
        public int End
        {
            get { return mEnd; }
        }
        /// <summary>
        /// An unmatched or zero-length group holds Start 0 and End -1, so Length is -1 rather than
        /// 0.
        /// </summary>
        public int Length
        {
            get { return mEnd - mStart; }
        }

        // for setting default value with group matched location
        internal void SetLocation(int start, int end)
        {
            mStart = start;
            mEnd = end;
        }

        /// <summary>
        /// The default name is "Group" plus the index, e.g. index 2 gives "Group2". Named groups
        /// overwrite it after compile.
        /// </summary>
        internal Group(int index)
        {
            mIndex = index;
            mName = string.Format("Group{0}", index);
            mValue = "";
        }
    }
}
