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

                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread,
                // so ticks can overlap if one check takes longer than the interval.
                timer = new System.Timers.Timer();
                timer.Interval = ConfigurationService.Interval;
                timer.Elapsed += OnTimedEvent;
                timer.Enabled = true;
                // Created after the timer is enabled; its constructor runs a first check
                // immediately, and an early tick would find processService still null.
                processService = new ProcessService();             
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
                throw new ApplicationException(ex.Message);
            }
        }
    }
}
