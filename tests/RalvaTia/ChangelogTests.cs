/*
 * Checks that Util's changelog readers resolve changelog.xml against the current working folder.
 * From the test assembly's folder they return the top entry and the full text. From an empty
 * folder both return the same one-line error.
 */
using System;
using System.IO;
using RalvaTia;
using Xunit;

namespace Tests.RalvaTia
{
    /// <summary>
    /// Job: show the changelog. RalvaTia's MainWindow makes its own folder the working folder and
    /// reads changelog.xml from there (Util.ChangelogTopGet / ChangelogFullGet).
    /// </summary>
    public class ChangelogTests
    {
        [Fact]
        public void TopAndFullTextsComeFromTheChangelogBesideTheProgram()
        {
            string workingFolder = Directory.GetCurrentDirectory();
            string emptyFolder = Path.Combine(Path.GetTempPath(), "RalvaTiaChangelog_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(emptyFolder);
            try
            {
                // The changelog.xml beside the assembly is found only because the working folder
                // is moved here first.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(Util).Assembly.Location));
                Util.ChangelogTopGet(out string top);
                Util.ChangelogFullGet(out string full);
                Assert.Equal("Firmware update for the attached wheel base, steering wheel, pedals and USB adapters.", top);
                // The full text must begin with the top entry.
                Assert.StartsWith(top, full);
                Assert.EndsWith("See the release notes of the installed driver package for the changes of each firmware.", full);

                // A fresh temp folder has no changelog.xml, so both readers take their error path.
                Directory.SetCurrentDirectory(emptyFolder);
                Util.ChangelogTopGet(out top);
                Util.ChangelogFullGet(out full);
                Assert.Equal("A problem has been encountered while reading changelog." + Environment.NewLine, top);
                Assert.Equal(top, full);
            }
            finally
            {
                // The working folder belongs to the whole process, so it is restored before other
                // tests run.
                Directory.SetCurrentDirectory(workingFolder);
                Directory.Delete(emptyFolder, true);
            }
        }
    }
}
