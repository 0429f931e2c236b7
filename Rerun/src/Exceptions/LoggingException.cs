/*
 * Exception type with default and message constructors; LoggingService wraps its failures in it.
 */
using System;

namespace Rerun.Exceptions
{
    [Serializable]
    public class LoggingException : Exception
    {
        public LoggingException() { }

        public LoggingException(string message) : base(message) { }
    }
}
