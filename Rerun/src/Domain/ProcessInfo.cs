/*
 * Per-executable monitoring state: the configured executable path, how many times it was found not
 * running, and whether the current check launched it.
 */
using System;

namespace Rerun.Domain
{
    [Serializable]
    public class ProcessInfo
    {
        public string ExecutableName { get; set; }
        public int NumberOfStarts { get; set; }
        public bool JustStarted { get; set; }

        public ProcessInfo(string executableName)
        {
            ExecutableName = executableName;
            NumberOfStarts = 0;
            JustStarted = false;
        }
    }
}
