using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PrerequisitesService;
using PrerequisitesService.Exceptions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the install step in its host, Mono's installutil, against a fresh registry folder, and
    /// reads the value that Mono keeps there.
    /// </summary>
    public class PrerequisitesServiceTests
    {
        private static readonly string MessageFile = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "EventLogMessages.dll");

        private static string Install(string existingValue)
        {
            var registry = RerunTests.NewFolder();
            var key = Path.Combine(registry, "LocalMachine", "system", "currentcontrolset", "services", "eventlog", "application", "rerun");
            if (existingValue != null)
            {
                Directory.CreateDirectory(key);
                new XElement("values", new XElement("value", new XAttribute("name", "EventMessageFile"), new XAttribute("type", "string"), existingValue)).Save(Path.Combine(key, "values.xml"));
            }

            // Mono's installutil reads an argument that starts with '/' as an option, so the
            // assembly is named from its own folder.
            var assembly = typeof(PrerequisitesServiceInstaller).Assembly.Location;
            var start = new ProcessStartInfo("mono", string.Format("{0} {1}", Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "installutil.exe"), Path.GetFileName(assembly))) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(assembly) };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (var installUtil = Process.Start(start))
            {
                Assert.True(installUtil.WaitForExit(60000));
            }

            return XDocument.Load(Path.Combine(key, "values.xml")).Root.Elements("value").Single(v => (string)v.Attribute("name") == "EventMessageFile").Value;
        }

        [Fact]
        public void InstallWritesTheMessageFileWhenTheKeyIsMissing()
        {
            Assert.Equal(MessageFile, Install(null));
        }

        [Fact]
        public void InstallReplacesAnEmptyValueAndKeepsAnyOther()
        {
            Assert.Equal(MessageFile, Install(string.Empty));
            Assert.Equal("/kept/EventLogMessages.dll", Install("/kept/EventLogMessages.dll"));
        }

        [Fact]
        public void InstallFailureCarriesTheChainOfMessages()
        {
            // A file where the registry folder should be: nothing can be written under it. This is
            // the test process's first use of the registry, so Mono takes the path from here.
            var notAFolder = Path.Combine(RerunTests.NewFolder(), "registry");
            File.WriteAllText(notAFolder, string.Empty);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", notAFolder);
            try
            {
                var exception = Assert.Throws<PrerequisitesException>(() => new PrerequisitesServiceInstaller().Install(new Hashtable()));
                Assert.StartsWith("There was a problem trying to check for prerequisites: There was a problem checking for the EventMessageFile registry entry: ", exception.Message);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            }
        }
    }
}
