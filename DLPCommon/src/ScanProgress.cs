/*
 * A snapshot of one scan task's progress as returned by GetProgress: counters, status, error and
 * the object being processed. Clone copies the counters, status, error and current object into a
 * new instance, so a caller can keep a view that later updates do not change. The two Get...String
 * methods turn Status and Error into display text.
 */
using System;

namespace DLPCommon
{
    [Serializable]
    public class ScanProgress
    {
        private int _processedObjects;
        private int _matchesCount;
        private int _totalFiles;
        private ScanStatus _status;
        private Errors _error;
        private string _currentObject;
        
        public ScanProgress() {}

        /// <summary>
        /// Only Status is set here, and the counters start at zero.
        /// </summary>
        public ScanProgress(ScanStatus status)
        {
            Status = status;
        }

        public ScanProgress Clone()
        {
            ScanProgress cloned = new ScanProgress
                                      {
                                          CurrentObject = CurrentObject,
                                          Error = Error,
                                          MatchesCount = MatchesCount,
                                          ProcessedObjects = ProcessedObjects,
                                          Status = Status,
                                          TotalFiles = TotalFiles,
                                          TotalFilesCounted = TotalFilesCounted
                                      };
            return cloned;
        }

        public int ProcessedObjects
        {
            get { return _processedObjects; }
            set { _processedObjects = value; }
        }
        public int MatchesCount
        {
            get { return _matchesCount; }
            set { _matchesCount = value; }
        }
        public int TotalFiles
        {
            get { return _totalFiles; }
            set { _totalFiles = value; }
        }
        public bool TotalFilesCounted { get; set; }

        public ScanStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public Errors Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public string CurrentObject
        {
            get { return _currentObject; }
            set { _currentObject = value; }
        }

        public bool IsQueued { get; set; }

        /// <summary>
        /// Any status other than the five handled here yields an empty string.
        /// </summary>
        public string GetStatusString()
        {
            String res = string.Empty;
            switch (Status)
            {
                case ScanStatus.Completed:
                    res = "Done";
                    break;
                case ScanStatus.Stopped:
                    res = "Stopped";
                    break;
                case ScanStatus.Paused:
                    res = "Paused";
                    break;
                case ScanStatus.Working:
                    res = "Working";
                    break;
                case ScanStatus.Error:
                    res = "Error";
                    break;
            }
            return res;
        }

        /// <summary>
        /// NoError and any value not listed yield an empty string. The wording differs from
        /// StartScanningResponse.ErrorString, for example "Access Denied" here against "Access
        /// denied" there.
        /// </summary>
        public string GetErrorString()
        {
            String res = string.Empty;
            switch (Error)
            {
                case Errors.AccessDenied:
                    res = "Access Denied";
                    break;
                case Errors.TargetOffline:
                    res = "Offline";
                    break;
                case Errors.DbError:
                    res = "DB error";
                    break;
                case Errors.Other:
                    res = "Internal error";
                    break;
            }
            return res;
        }
    }
}
