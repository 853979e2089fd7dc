namespace DLPScanner.Patterns
{
    /// <summary>
    /// Adds a settable running hit total. The status patterns derive from this.
    /// </summary>
    public class PatternWithStatistics : AbstractPattern
    {
        // to use only with restricted sets of files
        private long _totalHitCount = 0;

        // to use only with restricted sets of files
        public long TotalHitCount
        {
            get { return _totalHitCount;  }
            set { _totalHitCount = value;  }
        }
    }
}
