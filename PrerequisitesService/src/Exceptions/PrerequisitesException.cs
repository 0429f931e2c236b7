/*
 * Exception that the prerequisite check and the installer raise when the check fails.
 */
using System;

namespace PrerequisitesService.Exceptions
{
    [Serializable]
public class PrerequisitesException : Exception
{
    public PrerequisitesException() { }
    public PrerequisitesException(string message)
        : base(message) { }
}
}
