/*
 * Exception type that keeps a message and the inner exception passed to its constructor.
 */
using System;

namespace DLPScanner
{
    public class TextExtractorInitException : Exception
    {
        public TextExtractorInitException(string message, Exception ex) : base(message, ex) { }
    }
}
