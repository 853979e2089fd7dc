/*
 * The result of a StartScanning request: either a task id on success, or an error code and message
 * with ScanTaskId set to -1.
 */
using System;

namespace DLPCommon
{
    [Serializable]
    public class StartScanningResponse
    {
        public StartScanningResponse(Errors error, string message)
        {
            ScanTaskId = -1;
            Error = error;
            Message = message;
        }

        /// <summary>
        /// The success constructor leaves Error at default(Errors) and Message at null.
        /// </summary>
        public StartScanningResponse(int scanTaskId)
        {
            ScanTaskId = scanTaskId;
        }

        public int ScanTaskId { get; set; }
        public Errors Error { get; set; }
        public string ErrorString
        {
            get
            {
                // NoError yields an empty string, and codes without a case, such as Errors.Other,
                // read "Unknown error".
                if (Error == Errors.NoError)
                    return "";

                switch (Error)
                {
                    case Errors.TargetOffline:
                        return "Offline";
                    case Errors.AccessDenied:
                        return "Access denied";
                    case Errors.DbError:
                        return "Error on DB initialization";
                    default:
                        return "Unknown error";
                }
            }
        }
        public string Message { get; set; }
    }
}
