using System;
using System.Diagnostics;
using System.Timers;
using System.Windows.Forms;
using Rerun.Services;

namespace Rerun
{
    public class Program : Form
    {
        private static System.Timers.Timer timer;
        private static ProcessService processService;

        /// <summary>
        /// Hides the form before it is first shown, keeping the helper invisible and out of the
        /// taskbar.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            ShowInTaskbar = false;
            Visible = false;
            base.OnLoad(e);
        }

        private Program()
        {
            try
            {
                // Set application process priority.
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;

                // With nothing to watch no timer is created, so the form runs idle without
                // checking anything.
                if (ConfigurationService.ProcessInfoList.Count == 0)
                {
                    LoggingService.WriteEventLogEntry("There is nothing listed for monitoring, Rerun cannot start", EventLogEntryType.Error);
                    return;
                }

                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread;
                // AutoReset is off and each tick starts the timer again once its check ends, so
                // ticks never overlap.
                timer = new System.Timers.Timer();
                timer.Interval = ConfigurationService.Interval;
                timer.AutoReset = false;
                timer.Elapsed += OnTimedEvent;
                // Created before the timer is enabled; its constructor runs a first check
                // immediately, and a tick must not find processService still null.
                processService = new ProcessService();             
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format("There was a problem trying to run Rerun: {0}", ex.Message));
            }
        }

        [STAThread]
        public static void Main()
        {
            try
            {
                // Blocks on the message loop until the hidden form closes.
                Application.Run(new Program());
            }
            catch (Exception ex)
            {
                // Logging itself may throw here, and that exception is not caught.
                LoggingService.WriteEventLogEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Order matters: restart first, then warn using JustStarted, then clear the flags for the
        /// next tick.
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            try
            {
                processService.EvaluateProcesses();
                processService.NotifyUser();
                ConfigurationService.ResetJustStartedValues();
            }
            catch (Exception ex)
            {
                // The timer discards exceptions thrown from its handler, so the failure is logged.
                LoggingService.WriteEventLogEntry(ex.Message, EventLogEntryType.Error);
            }
            finally
            {
                timer.Start();
            }
        }
    }
}
