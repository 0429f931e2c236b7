/*
 * Exception type with default and message constructors; UserNotificationService wraps message box
 * failures in it.
 */
using System;

namespace Rerun.Exceptions
{
    [Serializable]
    public class NotificationException : Exception
    {
        public NotificationException() { }

        public NotificationException(string message)
            : base(message) { }
    }
}
