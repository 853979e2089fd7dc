using System;

namespace DLPConsoleWPF.Core.Scanning
{
    /// <summary>
    /// The scanner process could not be started on its host.
    /// </summary>
    public class CantExecuteScannerException : Exception
    {
        public CantExecuteScannerException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The started scanner does not answer over RPC.
    /// </summary>
    public class NoRpcConnectionException : Exception
    {
        public NoRpcConnectionException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// WMI on the host can't be reached.
    /// </summary>
    public class WmiIsNotAvailableException : Exception
    {
        public WmiIsNotAvailableException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// WMI on the host refused the credentials.
    /// </summary>
    public class WmiUnauthorizedAccessException : Exception
    {
        public WmiUnauthorizedAccessException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Any other WMI failure.
    /// </summary>
    public class WmiUnhandledException : Exception
    {
        public WmiUnhandledException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
