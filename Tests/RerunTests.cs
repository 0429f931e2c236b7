/*
 * Each test instance gets its own temporary folder, where copied programs, the edited config and
 * the event log files all live. A test first registers xlogo copies with Watched, then calls
 * StartRerun once, then polls the resulting state through WaitFor using Entries, Running and
 * MessageBoxWindow. Because Rerun acts on its own timer, the tests wait on conditions and fixed
 * sleeps rather than on any signal from it. Dispose ends whatever the test left running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts Rerun.exe under Mono from a fresh folder, with its shipped Rerun.exe.config changed
    /// for the test, and reads the entries it writes to Mono's local event log there. Watched
    /// programs are copies of xlogo, so DISPLAY must name a running X server.
    /// </summary>
    public class RerunTests : IDisposable
    {
        /// <summary>
        /// The xdotool search in MessageBoxWindow matches windows by this name, so it must equal
        /// the title of the box Rerun shows.
        /// </summary>
        private const string Caption = "Are we really going to keep playing this game";

        /// <summary>
        /// A new folder per instance keeps file names such as "restarted" or the log directory from
        /// clashing between tests.
        /// </summary>
        private readonly string folder = NewFolder();
        private readonly List<string> watched = new List<string>();
        private Process rerun;

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Rerun is killed before the watched copies so that it cannot start them again after they
        /// are killed.
        /// </summary>
        public void Dispose()
        {
            if (rerun != null && !rerun.HasExited)
            {
                rerun.Kill();
            }
            // The lookup is by process name, so any running process with a watched copy's file
            // name is killed, including copies that Rerun itself started.
            foreach (var process in watched.SelectMany(Running))
            {
                process.Kill();
            }
        }

        /// <summary>
        /// A copy of xlogo in the test's folder, under the given file name.
        /// </summary>
        private string Watched(string fileName)
        {
            var path = Path.Combine(folder, fileName);
            // Copying under a new name gives each watched program a distinct process name, which
            // Running relies on.
            File.Copy("/usr/bin/xlogo", path);
            watched.Add(path);
            return path;
        }

        private static Process[] Running(string path)
        {
            // Process names carry no extension, so "watched.exe" is looked up as "watched" while
            // "other" is looked up unchanged.
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path));
        }

        private void StartRerun(int interval, int threshold, bool showUserNotifications, params string[] executables)
        {
            var bin = Path.GetDirectoryName(typeof(Rerun.Program).Assembly.Location);
            // Rerun.exe is copied so that Mono reads the edited Rerun.exe.config saved beside it
            // rather than the shipped one.
            File.Copy(Path.Combine(bin, "Rerun.exe"), Path.Combine(folder, "Rerun.exe"));
            var config = XDocument.Load(Path.Combine(bin, "Rerun.exe.config"));
            Func<string, XElement> value = name => config.Descendants("setting").Single(s => (string)s.Attribute("name") == name).Element("value");
            value("Interval").Value = interval.ToString();
            value("ApplicationRestartWarningThreshhold").Value = threshold.ToString();
            value("ShowUserNotifications").Value = showUserNotifications.ToString();
            // The whole list is replaced, so an empty executables array yields an empty
            // ArrayOfString.
            value("ExecutableList").ReplaceNodes(new XElement("ArrayOfString", executables.Select(e => new XElement("string", e))));
            config.Save(Path.Combine(folder, "Rerun.exe.config"));

            var start = new ProcessStartInfo("mono", "Rerun.exe") { WorkingDirectory = folder, UseShellExecute = false };
            // The local event log type makes Mono write each entry as a file under folder/log,
            // which Entries reads back.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(folder, "log");
            rerun = Process.Start(start);
        }

        /// <summary>
        /// The entries so far, in order, as the entry type's number and the message.
        /// </summary>
        private List<string> Entries()
        {
            var log = Path.Combine(folder, "log", "Application");
            if (!Directory.Exists(log))
            {
                return new List<string>();
            }
            // Sorting on the numeric file name keeps "10" after "9", where a plain string sort
            // would put it after "1".
            return Directory.GetFiles(log).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(f =>
            {
                // The message follows the ReplacementStrings line and ends with a NUL.
                var text = File.ReadAllText(f);
                // Adding 11, the length of "EntryType: ", picks the first digit of the type, for
                // example '4' for Information or '1' for Error.
                return text[text.IndexOf("EntryType: ") + 11] + " " + text.Substring(text.IndexOf('\n', text.IndexOf("ReplacementStrings:")) + 1).TrimEnd('\0');
            }).ToList();
        }

        private int Count(string entry)
        {
            return Entries().Count(e => e == entry);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // The condition is polled every 200 ms, and the test fails once 30 seconds pass
            // without it holding.
            var until = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "Timed out");
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// The id of the message box's window, or null while there is none.
        /// </summary>
        private static string MessageBoxWindow()
        {
            var start = new ProcessStartInfo("xdotool", string.Format("search --name \"{0}\"", Caption)) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var xdotool = Process.Start(start))
            {
                var output = xdotool.StandardOutput.ReadToEnd().Trim();
                xdotool.WaitForExit();
                // Only the first id is used when several windows match, and empty output means no
                // window is open.
                return output.Length == 0 ? null : output.Split('\n')[0];
            }
        }

        [Fact]
        public void WithNothingListedRerunLogsAnErrorAndStaysIdle()
        {
            StartRerun(1, 3, true);

            WaitFor(() => Entries().Count > 0);
            // The extra two seconds give Rerun time for further checks, so the exact-list
            // assertion shows it logged nothing more.
            Thread.Sleep(2000);
            Assert.Equal(new[] { "1 There is nothing listed for monitoring, Rerun cannot start" }, Entries());
            Assert.False(rerun.HasExited);
        }

        [Fact]
        public void StoppedProgramsAreStartedAndRunningOnesLeftAlone()
        {
            var withExtension = Watched("watched.exe");
            var withoutExtension = Watched("other");
            // Notifications off, so passing the threshold shows no box.
            StartRerun(1, 1, false, withExtension, withoutExtension);

            // The sleep covers more than two one-second checks, so the following count of 1 for
            // the extension copy shows it was not started again while running.
            WaitFor(() => Running(withExtension).Length == 1 && Running(withoutExtension).Length == 1);
            Thread.Sleep(2500);
            Running(withoutExtension).Single().Kill();
            // Two entries for the killed program mean it was started once at first and once after
            // the kill.
            WaitFor(() => Count("4 The following process is not running and will be started: " + withoutExtension) == 2);
            WaitFor(() => Running(withoutExtension).Length == 1);

            Assert.Equal(1, Count("4 The following process is not running and will be started: " + withExtension));
            Assert.Single(Running(withExtension));
            Assert.Null(MessageBoxWindow());
        }

        [Fact]
        public void RestartsAboveTheThresholdWarnTheUser()
        {
            var program = Watched("restarted");
            // With a three-second interval and a threshold of 1, the first start alone does not
            // pass the threshold.
            StartRerun(3, 1, true, program);

            WaitFor(() => Running(program).Length == 1);
            // Past the first check: one start is not above the threshold, so no box yet.
            Thread.Sleep(4000);
            Running(program).Single().Kill();
            string window = null;
            // The window id is captured inside the condition so the Return key can be sent to that
            // same window.
            WaitFor(() => (window = MessageBoxWindow()) != null);
            Process.Start("xdotool", string.Format("key --window {0} Return", window)).WaitForExit();
            WaitFor(() => Entries().Any(e => e.Contains("warned")));
            // Past one more check: the flags were cleared, so the running program brings no box.
            Thread.Sleep(3500);

            Assert.Null(MessageBoxWindow());
            // Exactly one warning appears, counting two starts: the initial one and the one after
            // the kill.
            Assert.Equal(new[] { string.Format("4 Rerun has warned the user after restarting '{0}' 2 time(s)", program) }, Entries().Where(e => e.Contains("warned")));
        }

        [Fact]
        public void AProgramThatCannotBeStartedEndsRerunWithTheChainLogged()
        {
            var missing = Path.Combine(folder, "missing.exe");
            StartRerun(1, 3, true, missing);

            // A missing file makes Rerun exit on its own, and the logged error nests each level's
            // message in front of the next.
            Assert.True(rerun.WaitForExit(30000));
            var error = Entries().Single(e => e.StartsWith("1 "));
            Assert.StartsWith(string.Format("1 There was a problem trying to run Rerun: There was a problem trying to initially evaluate the processes: There was a problem evaluating the processes: There was a problem trying to start a process (process name: {0}): There was a problem trying to start the process (process file name: {0}): ", missing), error);
        }
    }
}
