using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using RalvaTia;
using Xunit;

namespace Tests.RalvaTia
{
    /// <summary>
    /// Job: the diagnostics zip. RalvaTia's App opens its log with UtilLogger.Initialize, and the
    /// collect-logs button runs UtilLogger.LogsCollect. The test gives PUBLIC a folder of its own.
    /// </summary>
    [Collection("PUBLIC folder")]
    public class LogCollectionTests
    {
        [Fact]
        public void LogAndTextFilesOfTheLogFolderAreZipped()
        {
            string publicDir = Path.Combine(Path.GetTempPath(), "RalvaTiaPublic_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PUBLIC", publicDir);
            string logDir = Path.Combine(publicDir, "Jalnerio Logs");
            Directory.CreateDirectory(logDir);
            File.WriteAllText(Path.Combine(logDir, "dxdiag.txt"), "system");
            File.WriteAllText(Path.Combine(logDir, "notes.dat"), "other");
            try
            {
                UtilLogger.Initialize("1.0");
                UtilLogger.Log("update started", true);
                // The last step opens the Compressed folder in the desktop's file manager, which a
                // machine without one refuses, so the zip is checked rather than the result.
                UtilLogger.LogsCollect();

                string zip = Directory.GetFiles(Path.Combine(logDir, "Compressed"), "JalnerioDiag_*.zip").Single();
                string unzipped = Path.Combine(publicDir, "unzipped");
                ZipFile.ExtractToDirectory(zip, unzipped);
                Assert.Equal(new[] { "FwUpdateManager.log", "dxdiag.txt" }, Directory.GetFiles(unzipped).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Contains("FWMNGR: update started", File.ReadAllText(Path.Combine(unzipped, "FwUpdateManager.log")));
            }
            finally
            {
                UtilLogger.Exit();
                Directory.Delete(publicDir, true);
            }
        }
    }
}
