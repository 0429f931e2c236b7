/*
 * Thin static wrappers over System.Diagnostics.Process that find processes by name or start one.
 * Any failure becomes a UtilException that names the process or file involved and carries the
 * inner message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rerun.Exceptions;

namespace Rerun.Util
{
    public class ProcessUtil
    {
        private ProcessUtil()
        {

        }

        public static List<Process> GetProcessesByName(string processName)
        {
            try
            {
                // Copies the array into a list; an empty list means no process of that name is
                // running.
                return new List<Process>(Process.GetProcessesByName(processName));
            }
            catch (Exception ex)
            {
                throw new UtilException(String.Format("There was a problem trying to get the list of running processes for the given process name (process name: {0}): {1}", processName, ex.Message));
            }
        }

        public static bool StartProcess(Process process)
        {
            bool processStarted = false;

            try
            {
                // Start returns false instead of throwing when no new process resource is started,
                // for example when an existing process is reused.
                processStarted = process.Start();
            }
            catch (Exception ex)
            {
                throw new UtilException(String.Format("There was a problem trying to start the process (process file name: {0}): {1}", process.StartInfo.FileName, ex.Message));
            }

            return processStarted;
        }
    }
}
