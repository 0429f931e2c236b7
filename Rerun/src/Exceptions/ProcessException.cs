/*
 * Exception type with default and message constructors; ProcessService wraps its failures in it.
 */
using System;

namespace Rerun.Exceptions
{
    [Serializable]
    public class ProcessException : Exception
    {
        public ProcessException() { }

        public ProcessException(string message) : base(message) { }
    }
}
