using System;
using System.IO;
using Xunit;

namespace ControlCenter.Tests
{
    // The program's Logger (005_App/src/Logger.cs), called as ShellApplication calls it.
    public class LoggerTests : IDisposable
    {
        private string folder;

        public void Dispose()
        {
            if (folder != null && Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        private string NewLogFolder()
        {
            folder = Path.Combine(Path.GetTempPath(), "LoggerTests-" + Guid.NewGuid().ToString("N"));
            Logger.Initialize(folder, "test");
            return folder;
        }

        [Fact]
        public void WriteLineAndMachineGuidAreWrittenToTheLogFile()
        {
            string folder = NewLogFolder();
            Logger.WriteLine("ControlCenter 1.2.3 started");
            Logger.WriteMachineGUIDToLocalLog("1.2.3", "MachineGuid", "4f1c2a77-0000-4000-8000-000000000001");

            string[] lines = File.ReadAllLines(Path.Combine(folder, "test.hmi"));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("INFO ControlCenter 1.2.3 started", lines[0]);
            Assert.EndsWith("1.2.3 MachineGuid 4f1c2a77-0000-4000-8000-000000000001", lines[1]);
        }

        [Fact]
        public void UnhandledExceptionIsRecordedInTheLogFiles()
        {
            string folder = NewLogFolder();
            string messages = null;
            Logger.messageCallback = line => messages += line;
            try
            {
                Logger.WriteUnknownExceptionToLocalLog(new InvalidOperationException("disk gone"));
            }
            finally
            {
                Logger.messageCallback = null;
            }

            foreach (string file in new[] { "test.log", "test.debug", "test.hmi" })
            {
                string text = File.ReadAllText(Path.Combine(folder, file));
                Assert.Contains("ERROR System.InvalidOperationException: disk gone", text);
            }
            Assert.Contains("disk gone", messages);
        }
    }
}
