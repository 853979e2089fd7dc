/*
 * Wraps another exception as its inner exception, with an empty message.
 */
using System;

namespace DLPConsoleWPF
{
    public class DLPDbException : Exception
    {
        public DLPDbException(Exception ex) : base("", ex)
        {
        }
    }
}
