namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// What StatusControl tells of a scan: nothing before a start (NoStart), running, finished,
    /// stopped by the user, or nothing to tell (NotSet).
    /// </summary>
    public enum ScanState
    {
        NoStart,
        Running,
        Finished,
        StoppedByUser,
        NotSet
    }
}
