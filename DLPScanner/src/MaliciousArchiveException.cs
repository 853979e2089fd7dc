/*
 * Exception type that only passes its message to Exception.
 */
namespace DLPScanner
{
    using System;

    public class MaliciousArchiveException : Exception
    {
        public MaliciousArchiveException(string message) : base(message)
        {
        }
    }
}
