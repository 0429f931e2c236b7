/*
 * Checks each configured executable, relaunches any that are not running, and can then warn the
 * user about ones relaunched too often. EvaluateProcesses records each relaunch on the shared
 * ProcessInfo objects held by ConfigurationService. NotifyUser reads those records, so it must run
 * after an evaluation and before the flags are cleared. The constructor runs one evaluation at
 * once, and evaluation failures come back as ProcessException with a prefixed message.
 */
using System;
using System.Diagnostics;
using System.IO;
using Rerun.Domain;
using Rerun.Exceptions;
using Rerun.Util;

namespace Rerun.Services
{
	public class ProcessService
	{
		private static EventLog eventlog = new EventLog();

		public ProcessService()
		{
			try
			{
                EvaluateProcesses();
			}
            catch (Exception ex)
            {
            	throw new ProcessException(String.Format("There was a problem trying to initially evaluate the processes: {0}", ex.Message));
			}
		}

		public void EvaluateProcesses()
		{
			try
			{ 
				foreach (var processInfo in ConfigurationService.ProcessInfoList)
				{
					// FileInfo.Name strips the directory, giving for example app.exe from
					// C:\x\app.exe; the lookup takes it without the extension, app.
					var executableFile = new FileInfo(processInfo.ExecutableName);

					// The lookup matches only the process name and not its path, so a running
					// app.exe from any folder counts as running and no relaunch happens.
					var list = ProcessUtil.GetProcessesByName(Path.GetFileNameWithoutExtension(executableFile.Name));
					if (list.Count == 0)
					{
						// Counted before the start is attempted, so a launch that fails is still
						// included in the total.
						processInfo.NumberOfStarts += 1;

                        LoggingService.WriteEventLogEntry(string.Format("The following process is not running and will be started: {0}", processInfo.ExecutableName), EventLogEntryType.Information);
						// A failed start throws out of the loop, so later entries are not checked
						// in this pass.
						RecoverProcess(processInfo);
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProcessException(string.Format("There was a problem evaluating the processes: {0}", ex.Message));
			}
		}

		/// <summary>
		/// Sets JustStarted only when ProcessUtil reports that a new process was started; a start
		/// failure is rethrown as ProcessException.
		/// </summary>
		private bool RecoverProcess(ProcessInfo processInfo)
		{
			var process = new Process();
		    try
		    {
		        process.StartInfo.FileName = processInfo.ExecutableName;
		        if (ProcessUtil.StartProcess(process))
		        {
		            processInfo.JustStarted = true;
		        }
		    }
		    catch (Exception ex)
		    {
		        throw new ProcessException(string.Format("There was a problem trying to start a process (process name: {0}): {1}", processInfo.ExecutableName, ex.Message));
		    }
		    finally
		    {
		        // The Process object is disposed in every case; this frees the handle and leaves
		        // the launched program running.
		        process.Dispose();
		    }

		    return true;
		}

		public void NotifyUser()
		{
			try
			{
				if (ConfigurationService.ShowUserNotifications)
				{
					foreach (var processInfo in ConfigurationService.ProcessInfoList)
					{
						// Needs the count to be above the threshold, not equal to it: with a
						// threshold of 3, the fourth start is the first one warned about, and only
						// in the check that made it.
						if (processInfo.NumberOfStarts > ConfigurationService.ApplicationRestartWarningThreshhold &&
                            processInfo.JustStarted)
						{
                            // Blocks this timer thread until the user clicks OK; the next tick waits
                            // until then.
                            UserNotificationService.ShowSimpleQuestion(string.Format("The application '{0}' has been started {1} time(s). Are we really going to keep playing this game?", processInfo.ExecutableName, processInfo.NumberOfStarts), "Are we really going to keep playing this game?");
                            LoggingService.WriteEventLogEntry(string.Format("Rerun has warned the user after restarting '{0}' {1} time(s)", processInfo.ExecutableName, processInfo.NumberOfStarts), EventLogEntryType.Information);
						}
					}
				}
			}
			catch (NotificationException ex)
			{
				// Only notification failures are wrapped here; a logging failure passes through as
				// it is.
				throw new ProcessException(ex.Message);
			}
		}
	}
}
