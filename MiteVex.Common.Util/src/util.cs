/*
 * Delegate types for an initial retry operation that returns a result, and a periodic one.
 */
namespace MiteVex.Common.Util
{
    public delegate MiteVex.Common.Util.Enumerations.RetryManagerOperationResult InitialRetryManagerDelegate();
    public delegate void PeriodicRetryManagerDelegate();
}
