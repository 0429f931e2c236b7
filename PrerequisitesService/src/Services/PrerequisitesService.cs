/*
 * Makes sure the Rerun event log key has an EventMessageFile value. The constructor runs the check
 * at once, and if the value is missing or empty it writes the path of EventLogMessages.dll in the
 * CLR runtime directory. Failures are wrapped twice, first by the check and then by the
 * constructor, so the message carries both prefixes.
 */
using System;
using System.Security.Principal;
using PrerequisitesService.Exceptions;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Runtime.InteropServices;

namespace PrerequisitesService.Services
{
    public class PrerequisitesService
    {
        #region Private constants

        private const string EVENT_LOG_MESSAGES_DLL = "EventLogMessages.dll";
        private const string EVENT_MESSAGE_FILE = "EventMessageFile";
        private const string HKEY_EVENT_LOG_PATH = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\eventlog\Application\Rerun";

        #endregion

        #region Constructor

        public PrerequisitesService()
        {
            try
            {
                CheckForEventMessageFileRegistryEntry();
            }
            catch (Exception exception)
            {
                throw new PrerequisitesException(string.Format("There was a problem trying to check for prerequisites: {0}", exception.Message));
            }
        }

        #endregion

        #region Private methods

        private void CheckForEventMessageFileRegistryEntry()
        {
            try
            {
                // Returns null if the key is absent and the empty-string default if the value name
                // is absent. A non-string value also becomes null through the as cast.
                string eventMessageFile = Registry.GetValue(HKEY_EVENT_LOG_PATH, EVENT_MESSAGE_FILE, string.Empty) as string;

                if(string.IsNullOrEmpty(eventMessageFile))
                {
                    // Registry.SetValue creates the key if it does not exist and stores the path
                    // as a string value.
                    Registry.SetValue(HKEY_EVENT_LOG_PATH, EVENT_MESSAGE_FILE, Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), EVENT_LOG_MESSAGES_DLL));
                }
            }
            catch(Exception e)
            {
                throw new PrerequisitesException(string.Format("There was a problem checking for the EventMessageFile registry entry: {0}", e.Message));
            }
        }

        #endregion
    }
}
