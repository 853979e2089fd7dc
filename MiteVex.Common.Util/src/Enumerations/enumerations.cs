/*
 * Result and lifecycle values for retry management, each pinned to an explicit integer starting at
 * zero.
 */
namespace MiteVex.Common.Util.Enumerations
{
    public enum RetryManagerOperationResult
    {
        kFailure = 0,
        kSuccess = 1,
        kNoInformation = 2
    }

    public enum RetryManagerState
    {
        kCreated = 0,
        kStopped = 1,
        kStartPending = 2,
        kRunning = 3
    }
}
