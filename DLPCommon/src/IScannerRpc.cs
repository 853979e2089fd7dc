using System.Collections.Generic;

namespace DLPCommon
{
    /// <summary>
    /// The scanner's remoting interface: the console drives each scan task through it.
    /// </summary>
    public interface IScannerRpc
    {
        StartScanningResponse StartScanning(ScanId scanId, string path, List<PatternDefinition> patters, ScanOptions options, string login, string password);
        void StopScanning(ScanId scanId, int id);
        ScanProgress GetProgress(ScanId scanId, int id);
        void PauseScanning(ScanId scanId, int id);
        void ResumeScanning(ScanId scanId, int id);
        bool Ping();
        void Quit();
    }

    /// <summary>
    /// A scan task's status as the scanner reports it: the values of AbstractTask.Status.
    /// </summary>
    public enum ScanStatus
    {
        Stopped = AbstractTask.Status.Stopped,
        Working = AbstractTask.Status.Working,
        Paused = AbstractTask.Status.Paused,
        Completed = AbstractTask.Status.Completed,
        Error = AbstractTask.Status.Error,
        Interrupted = Stopped,
        StatusFailed = Error
    }

    public enum Errors
    {
        NoError,
        AccessDenied,
        TargetOffline,
        DbError,
        Other,
        ExecutionError,
        DlpErrorCantConnectToMachine,
        DlpErrorCantStartRemoteExe,
        DlpErrorUnknown,
        HostOffline = TargetOffline,
        PathNotAccessible = TargetOffline,
        LogonFailure = AccessDenied,
        DbInitFailed = DbError,
        ApplicationError = DbError
    }
}
