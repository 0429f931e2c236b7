/*
 * Loads the monitoring settings once, in the static constructor, and exposes them through static
 * read-only properties; the private constructor stops anyone creating an instance. Each configured
 * executable becomes one ProcessInfo in a shared list. Process checks update those same objects,
 * and ResetJustStartedValues clears them after each check. A failure while loading is rethrown as
 * ConfigurationException, which the runtime wraps in TypeInitializationException on first use of
 * the class.
 */
using System;
using System.Collections.Generic;
using Rerun.Domain;
using Rerun.Exceptions;
using Rerun.Properties;

namespace Rerun.Services
{
    public class ConfigurationService
    {
        private static int interval;
        private static List<ProcessInfo> processInfoList;

        public static int Interval
        {
            // The setting is in seconds and is returned in milliseconds for the timer; for example
            // 30 gives 30000.
            get { return interval * 1000; }
        }

        public static List<ProcessInfo> ProcessInfoList
        {
            get { return processInfoList; }
        }

        public static string Application
        {
            get { return Settings.Default.Application; }
        }

        public static int ApplicationRestartWarningThreshhold
        {
            get { return Settings.Default.ApplicationRestartWarningThreshhold; }
        }

        public static bool ShowUserNotifications
        {
            get { return Settings.Default.ShowUserNotifications; }
        }

        static ConfigurationService()
        {
            interval = -1;

            try
            {
                // Capacity matches the number of configured entries; a duplicate entry gets its
                // own separate ProcessInfo and is checked twice.
                processInfoList = new List<ProcessInfo>(Settings.Default.ExecutableList.Count);

                foreach (string executableName in Settings.Default.ExecutableList)
                {
                    processInfoList.Add(new ProcessInfo(executableName));
                }

                // Read only after the list is built, so a failure on the list leaves interval at
                // -1 before the rethrow.
                interval = Settings.Default.Interval;
            }
            catch (Exception ex)
            {
                throw new ConfigurationException(ex.Message);
            }
        }

        private ConfigurationService()
        {

        }

        /// <summary>
        /// Clears the launch flag on every entry, so that NotifyUser warns only about launches made
        /// by the check that has just ended.
        /// </summary>
        public static void ResetJustStartedValues()
        {
            try
            {
                foreach (ProcessInfo processInfo in processInfoList)
                {
                    processInfo.JustStarted = false;
                }
            }
            catch (Exception ex)
            {
                throw new ConfigurationException(ex.Message);
            }
        }
    }
}
