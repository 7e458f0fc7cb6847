/*
 * Keeps one append-mode trace file open for the session and gathers diagnostics into a zip.
 * Initialize opens FwControlPanelV2.log and writes a header, Log adds prefixed lines, and Exit
 * writes a footer and closes; the two static fields are the shared state, and while the writer is
 * null every write is skipped. OperationHoursCounterLog writes a hex dump to its own file on each
 * call. LogsCollect runs dxdiag and the event scraper, stages files from the log folder in a
 * timestamped subfolder, zips it into Compressed and removes the staging folder, using small
 * wrappers that log failures and return false instead of throwing.
 */
using System;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Linq;
using System.Diagnostics;

namespace FendaTor
{
    public static class UtilLogger
    {
        /// <summary>
        /// Shared by Initialize, Log, HeaderSet, FooterSet and Exit; null means tracing is off, so
        /// calls before Initialize or after Exit write nothing.
        /// </summary>
        private static StreamWriter m_LogFileWriter = null;
        /// <summary>
        /// Stream under the writer; Exit closes the writer first, then this stream.
        /// </summary>
        private static FileStream m_FileStream = null;

        public static void Initialize()
        {
            // File.Create does not create folders, so if the Jalnerio Logs folder is missing the
            // open fails, Exit runs, and tracing stays off for the session.
            string FolderPath = Environment.ExpandEnvironmentVariables("%PUBLIC%") + "\\Jalnerio Logs\\FwControlPanelV2.log";

            try
            {
                //...Initialize log file writer
                if (!File.Exists(FolderPath))
                {
                    // Create a file to write to.
                    using (File.Create(FolderPath)) {; }
                }

                // FileShare.ReadWrite lets other handles open the file while this one holds it for
                // the whole session.
                m_FileStream = File.Open(FolderPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

                if (m_FileStream != null)
                    m_LogFileWriter = new StreamWriter(m_FileStream);
            }
            catch (System.Exception)
            {
                // Exit writes a footer only if the writer exists, then releases any stream opened
                // before the failure, for example when the StreamWriter constructor throws after
                // File.Open succeeded.
                Exit();
                // Returning here skips the header, which needs a writer anyway.
                return;
            }

            // Header is written once per successful Initialize and marks where each session starts
            // in the appended file.
            HeaderSet();
        }

        public static void Exit()
        {
            // Footer must come before the close below, because the writer is set to null there.
            FooterSet();
            
            //...Close log file writer
            if (m_LogFileWriter != null)
            {
                m_LogFileWriter.Flush();
                m_LogFileWriter.Close();
                m_LogFileWriter.Dispose();
                m_LogFileWriter = null;
            }

            //...Close file stream
            if (m_FileStream != null)
            {
                m_FileStream.Close();
                m_FileStream.Dispose();
                m_FileStream = null;
            }
        }

        /// <summary>
        /// The StreamWriter buffers output, so lines reach disk when its buffer fills or Exit
        /// flushes it; if the process ends without Exit, buffered lines may be lost.
        /// </summary>
        public static void Log(string message)
        {
            if (m_LogFileWriter == null)
                return;

            //...Write string to memory
			m_LogFileWriter.Write("FCpl: " + message + Environment.NewLine);
        }

        private static void HeaderSet()
        {
            if (m_LogFileWriter == null)
                return;

            m_LogFileWriter.Write("----------------------------------------------------" + Environment.NewLine);
            m_LogFileWriter.Write("FendaTor" + Environment.NewLine);
            m_LogFileWriter.Write("Driver Package V" + Util.DriverVersionGet().ToString() + Environment.NewLine);
            m_LogFileWriter.Write("Call Date: " + DateTime.Now.ToString() + Environment.NewLine);
            m_LogFileWriter.Write("----------------------------------------------------" + Environment.NewLine);
            m_LogFileWriter.Write("[START TRACE]" + Environment.NewLine);
        }

        private static void FooterSet()
        {
            if (m_LogFileWriter == null)
                return;
            
            // Three line breaks leave blank lines between sessions appended to the same file.
            m_LogFileWriter.Write("[END TRACE]" + Environment.NewLine + Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Opens, appends and closes its own file on every call. Any failure, including a null
        /// InputReport, is written to the main trace log, which stays open.
        /// </summary>
        public static void OperationHoursCounterLog(byte[] InputReport)
        {
            StreamWriter pLogStreamWriter = null;
            FileStream pFileStream = null;

            // Same folder rule as Initialize: File.Create does not create the Jalnerio Logs
            // folder, so a missing folder makes the open fail.
            string FolderPath = Environment.ExpandEnvironmentVariables("%PUBLIC%") + "\\Jalnerio Logs\\FwOperationHoursCounter.log";

            try
            {
                //...Initialize log file writer
                if (!File.Exists(FolderPath))
                {
                    // Create a file to write to.
                    using (File.Create(FolderPath)) {; }
                }

                pFileStream = File.Open(FolderPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

                if (pFileStream != null)
                    pLogStreamWriter = new StreamWriter(pFileStream);

                if (pLogStreamWriter != null)
                {
                    pLogStreamWriter.Write("----------------------------------------------------" + Environment.NewLine);
                    pLogStreamWriter.Write("Operation Hours Counter" + Environment.NewLine);
                    pLogStreamWriter.Write("Driver Package V" + Util.DriverVersionGet().ToString() + Environment.NewLine);
                    pLogStreamWriter.Write("Call Date: " + DateTime.Now.ToString() + Environment.NewLine);
                    pLogStreamWriter.Write("Call Time: " + DateTime.Now.ToString("HH:mm:ss.fff") + Environment.NewLine);
                    pLogStreamWriter.Write("----------------------------------------------------" + Environment.NewLine);
                    pLogStreamWriter.Write("[START LOG]" + Environment.NewLine);
                    string Report = string.Empty;
                    // Each byte becomes two uppercase hex digits and a space, e.g. bytes 0x0A and
                    // 0xFF give "0A FF "; an empty array leaves a blank line between the markers.
                    for (int Index = 0; Index <= InputReport.Length - 1; Index++)
                    {
                        Report += string.Format("{0:X2} ", InputReport[Index]);
                    }

                    pLogStreamWriter.Write(Report + Environment.NewLine);

                    pLogStreamWriter.Write("[END LOG]" + Environment.NewLine + Environment.NewLine + Environment.NewLine);
                }
            }
            catch (System.Exception ex)
            {
                // Reaches the trace log only if Initialize succeeded; otherwise the failure leaves
                // no record.
                Log("UtilLogger::OperationHoursCounterLog | Write Failed! " + ex.Message.ToString());
                return;
            }
            finally
            {
                // Runs even after the return in catch, so anything already written is flushed; a
                // null report leaves the header and [START LOG] without [END LOG].
                if (pLogStreamWriter != null)
                {
                    pLogStreamWriter.Flush();
                    pLogStreamWriter.Close();
                    pLogStreamWriter.Dispose();
                    pLogStreamWriter = null;
                }

                if (pFileStream != null)
                {
                    pFileStream.Close();
                    pFileStream.Dispose();
                    pFileStream = null;
                }

            }
        }

        public static bool LogsCollect(bool DeviceFound)
        {
            DateTime localDate = DateTime.Now;
            // Every field is zero-padded and separated by hyphens or an underscore, so the name
            // has no colons or slashes and sorts per field width.
            string LogDateTime = localDate.ToString(@"dd-MM-yyyy_HH-mm-ss", CultureInfo.InvariantCulture);

            //Folder created for this collection
            string LogPath = DIR.LOGFOLDER + "\\" + "JalnerioDiag_" + LogDateTime;
            // No extension yet; ".zip" is appended when the archive is created.
            string LogZipPath = DIR.COMPRESSEDFOLDER + "\\" + "JalnerioDiag_" + LogDateTime;


            //Check if C:\Users\Public\Jalnerio Logs\Compressed exists
            //If not then create folder
            CreateDirectory(DIR.COMPRESSEDFOLDER);

            //Create Sub Folder for the collected logs
            CreateDirectory(LogPath);

            // Data Collection
            PrivateCollectDxDiag();
            // Both collectors block until their tools exit, so their output is on disk before the
            // log folder is scanned below.
            PrivateScrapeEventViewer();

            ///Move Event Logs from log folder to sub folder
            string[] Files = new string[] { };
            // Scan covers only the top level of LOGFOLDER; if it fails, Files stays the empty
            // array and the loop does nothing.
            GetFiles(DIR.LOGFOLDER, "*.events", ref Files);

            foreach (var file in Files)
            {
                string FileName = null;
                GetFileName(file, ref FileName);

                // Events files are moved: the source is deleted only after a successful copy, so a
                // failed copy leaves it for the next run.
                if (Copy(file, LogPath + "\\" + FileName, true))
                {
                    Delete(DIR.LOGFOLDER + "\\" + FileName);
                }
            }

            ///Copy .log, .txt and .compressed files from Log Folder to sub folder
            string[] LogFiles = new string[] { };
            GetFiles(DIR.LOGFOLDER, "*.log", ref LogFiles);

            string[] TextFiles = new string[] { };
            GetFiles(DIR.LOGFOLDER, "*.txt", ref TextFiles);

            string[] CompressedLogFiles = new string[] { };
            GetFiles(DIR.LOGFOLDER, "*.compressed", ref CompressedLogFiles);

            // .log and .txt files are copied but kept in the log folder, unlike .events and
            // .compressed files.
            foreach (var file in LogFiles)
            {
                string FileName = null;
                GetFileName(file, ref FileName);

                Copy(file, LogPath + "\\" + FileName, true);
            }

            foreach (var file in TextFiles)
            {
                string FileName = null;
                GetFileName(file, ref FileName);

                Copy(file, LogPath + "\\" + FileName, true);
            }

            // Moved like the events files, deleted only after a successful copy.
            foreach (var file in CompressedLogFiles)
            {
                string FileName = null;
                GetFileName(file, ref FileName);

                if (Copy(file, LogPath + "\\" + FileName, true))
                {
                    Delete(DIR.LOGFOLDER + "\\" + FileName);
                }
            }

            // If nothing was staged, the empty folder is removed and no zip is made.
            if (IsPathEmpty(LogPath) == true)
            {
                DeleteDirectory(LogPath);
            }
            else
            {
                //Create .zip from the folder. Name it after the folder
                System.IO.Compression.ZipFile.CreateFromDirectory(LogPath, LogZipPath + ".zip");

                // Zip now holds the staged copies, so the subfolder is removed.
                DeleteDirectory(LogPath);
            }

            //Open the compressed folder to show the collected logs
            Process.Start(Environment.ExpandEnvironmentVariables("%PUBLIC%") + FILE.FOLDER_LOGFILE);

            // True on every path that reaches here; exceptions from IsPathEmpty, ZipFile or
            // Process.Start are not caught in this method and pass to the caller.
            return true;
        }

        public static bool CreateDirectory(String Dir)
        {
            try
            {
                // Creates every missing parent and does nothing if the folder exists, so creating
                // COMPRESSEDFOLDER also creates LOGFOLDER.
                Directory.CreateDirectory(Dir);
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::CreateDirectory | Directory.CreateDirectory Failed! " + Dir + " " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        public static bool GetFiles(string Path, string TargetFile, ref string[] Files)
        {
            try
            {
                // On failure Files keeps whatever the caller passed in.
                Files = Directory.GetFiles(Path, TargetFile);
            }
            catch (System.Exception)
            {
                UtilLogger.Log("UtilLogger::GetFiles | " + TargetFile + " not found in " + Path);

                return false;
            }

            return true;
        }

        public static bool GetFileName(string FilePath, ref string Name)
        {
            try
            {
                // Returns the part after the last separator, e.g. a full path ending in "\b.log"
                // gives "b.log".
                Name = Path.GetFileName(FilePath);
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::GetFileName | " + FilePath + " not found " + ex.Message.ToString());

                return false;
            }

            return true;
        }

        public static bool Copy(string Source, string Dest, bool Overwrite)
        {
            try
            {
                // With Overwrite true, an existing file of the same name at Dest is replaced
                // instead of causing an exception.
                File.Copy(Source, Dest, Overwrite);
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::Copy | File.Copy Failed! " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        public static bool Delete(string Source)
        {
            try
            {
                // Clearing attributes first is needed because File.Delete fails on a read-only
                // file.
                File.SetAttributes(Source, FileAttributes.Normal);
                File.Delete(Source);
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::Delete | File.Delete Failed! " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        public static bool IsPathEmpty(string Path)
        {
            // Counts top-level files only, so a folder holding only subfolders counts as empty; a
            // missing Path throws here, uncaught, e.g. when CreateDirectory failed in LogsCollect.
            if (Directory.GetFiles(Path).Length == 0)
            {
                UtilLogger.Log("UtilLogger::IsPathEmpty | " + Path + " is Empty");
                return true;
            }

            return false;
        }

        public static bool DeleteDirectory(string Dir)
        {
            try
            {
                // Recursive, so files and subfolders inside are removed too.
                Directory.Delete(Dir, true);
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::DeleteDirectory | Directory.Delete Failed! " + Dir + " " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Data Collection
        /// </summary>
        static int PrivateCollectDxDiag()
        {
            ProcessStartInfo procInfo = new ProcessStartInfo();

            // Get the sysnative path for a 32-bit process when running on a 64-bit host.
            if ((IntPtr.Size == 4) && (Environment.Is64BitOperatingSystem))
            {
                // A 32-bit process on 64-bit Windows is redirected from System32 to SysWOW64; the
                // sysnative alias reaches the 64-bit System32 instead.
                procInfo.FileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "sysnative\\" + FILE.DXDIAG);
            }
            else
            {
                procInfo.FileName = System.IO.Path.Combine(Environment.SystemDirectory, FILE.DXDIAG);
            }

            try
            {
                // The report goes into the log folder so the *.txt step in LogsCollect picks it up.
                procInfo.Arguments = "/dontskip /whql:off /64bit /t \"" + Environment.ExpandEnvironmentVariables("%PUBLIC%") + "\\Jalnerio Logs\\dxdiag.txt\"";
                // The report path is quoted because it is passed as a single argument after /t.
                using (Process proc = Process.Start(procInfo))
                {
                    // Blocks until dxdiag finishes writing the report, so LogsCollect's *.txt scan
                    // finds it.
                    proc.WaitForExit();

                    if (proc.ExitCode != 0)
                    {
                        // A nonzero exit code is turned into an exception so it is logged below
                        // and 0 is returned, the same as a launch failure.
                        throw new Exception("DXDIAG failed with exit code " + proc.ExitCode);
                    }
                }

                // 1 on success, 0 on any failure; LogsCollect ignores the value.
                return 1;
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::PrivateCollectDxDiag | Log.Start()() Failed! " + ex.Message.ToString());
            }
       
            return 0;
		}

        private static void PrivateScrapeEventViewer()
        {

            /* Start Collect And Scrape Event Views Operations */
            Process process = new Process();

            // Shell execution lets the .bat file be started directly, and the hidden window style
            // keeps its console out of view.
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = DIR.EVENTSCRAPERFOLDER + "\\" + FILE.EVENTSCRAPER;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                process.Start();
                process.WaitForExit(); //...the event viewer scraper needs to be done before the folders get copied over.
                // Exit code is not read, so only a failure to start reaches the trace log.
                process.Close();
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::PrivateScrapeEventViewer | Log.Start()() Failed! " + ex.Message.ToString());
            }
        }
	}
}
