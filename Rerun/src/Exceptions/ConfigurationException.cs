using System;

namespace Rerun.Exceptions
{
    /// <summary>
    /// Raised when the settings cannot be read or the watch list cannot be reset.
    /// </summary>
    [Serializable]
    public class ConfigurationException : Exception
    {
        public ConfigurationException() { }

        public ConfigurationException(string message) : base(message) { }
    }
}
