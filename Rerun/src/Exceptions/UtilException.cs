/*
 * Exception type with default and message constructors; ProcessUtil wraps process lookup and start
 * failures in it.
 */
using System;

namespace Rerun.Exceptions
{
    [Serializable]
    public class UtilException : Exception
    {
        public UtilException() { }

        public UtilException(string message) : base(message) { }
    }
}
