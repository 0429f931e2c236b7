/*
 * Writes entries to the Windows event log named by the Application setting, under the configured
 * source, through one shared EventLog created in the static constructor. Failures in that setup,
 * or in any later write, are rethrown as LoggingException carrying only the original message.
 */
using System;
using System.Diagnostics;
using Rerun.Exceptions;
using Rerun.Properties;

namespace Rerun.Services
{
    public class LoggingService
    {
        private static EventLog eventLog;

        static LoggingService()
        {
            eventLog = new EventLog(Settings.Default.Application);

            try
            {
                eventLog.Source = Settings.Default.EventLogSource;
            }
            catch (Exception ex)
            {
                throw new LoggingException(ex.Message);
            }
        }

        private LoggingService()
        {
            
        }

        public static void WriteEventLogEntry(string message, EventLogEntryType entryType)
        {
            try
            {
                eventLog.WriteEntry(message, entryType);
            }
            catch (Exception ex)
            {
                throw new LoggingException(ex.Message);
            }
        }
    }
}
