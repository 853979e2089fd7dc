/*
 * Signals compile failures, calls made out of order, and native match errors.
 */
using System;

namespace PCRECS
{
    public class RegexException : Exception
    {
        public RegexException(string message) : base(message)
        {
        }
    }
}
