using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FendaTor;
using Xunit;

namespace Tests.FendaTor
{
    /// <summary>
    /// Job: collect logs. UtilLogger zips the log folder under %PUBLIC%\Jalnerio Logs into its
    /// Compressed folder. The test gives PUBLIC a folder of its own before DIR reads it.
    /// </summary>
    [Collection("PUBLIC folder")]
    public class LogCollectionTests
    {
        [Fact]
        public void LogsAreZippedAndCompressedLogsAreMovedIntoTheZip()
        {
            string publicDir = Path.Combine(Path.GetTempPath(), "FendaTorPublic_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PUBLIC", publicDir);
            string logDir = Path.Combine(publicDir, "Jalnerio Logs");
            Directory.CreateDirectory(logDir);
            File.WriteAllText(Path.Combine(logDir, "FwControlPanelV2.log"), "trace");
            File.WriteAllText(Path.Combine(logDir, "old.compressed"), "old trace");

            try
            {
                UtilLogger.LogsCollect(false);
            }
            catch (Win32Exception)
            {
                // The last step opens the Compressed folder in the desktop's file manager, which
                // a machine without one refuses.
            }

            string zip = Directory.GetFiles(Path.Combine(logDir, "Compressed"), "JalnerioDiag_*.zip").Single();
            string unzipped = Path.Combine(publicDir, "unzipped");
            ZipFile.ExtractToDirectory(zip, unzipped);
            Assert.Equal(new[] { "FwControlPanelV2.log", "old.compressed" }, Directory.GetFiles(unzipped).Select(Path.GetFileName).OrderBy(n => n));
            Assert.True(File.Exists(Path.Combine(logDir, "FwControlPanelV2.log")));
            Assert.False(File.Exists(Path.Combine(logDir, "old.compressed")));
            Directory.Delete(publicDir, true);
        }

        /// <summary>
        /// FSDevice hands each operation-hours report to UtilLogger; one that cannot be written
        /// leaves the session trace open for the lines after it.
        /// </summary>
        [Fact]
        public void FailedOperationHoursWriteKeepsTheTraceOpen()
        {
            string publicDir = Path.Combine(Path.GetTempPath(), "FendaTorPublic_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PUBLIC", publicDir);
            string logDir = Path.Combine(publicDir, "Jalnerio Logs");
            Directory.CreateDirectory(logDir);

            UtilLogger.Initialize();
            int hourBefore = DateTime.Now.Hour;
            try
            {
                UtilLogger.OperationHoursCounterLog(null);
                UtilLogger.Log("after the failed write");
            }
            finally
            {
                UtilLogger.Exit();
            }

            Assert.Contains("FCpl: after the failed write", File.ReadAllText(Path.Combine(logDir, "FwControlPanelV2.log")));
            // The call time is on the 24-hour clock.
            string callTime = File.ReadAllLines(Path.Combine(logDir, "FwOperationHoursCounter.log")).First(l => l.StartsWith("Call Time: "));
            Assert.Contains(int.Parse(callTime.Substring(11, 2)), new[] { hourBefore, DateTime.Now.Hour });
            Directory.Delete(publicDir, true);
        }
    }
}
