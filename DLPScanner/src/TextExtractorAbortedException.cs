/*
 * Exception type carrying only a message passed to Exception.
 */
namespace DLPScanner
{
    using System;

    public class TextExtractorAbortedException : Exception
    {
        public TextExtractorAbortedException(string message) : base(message)
        {
        }
    }
}
