/*
 * Keeps a shared trace log and gathers diagnostics into a zip, both under the "Jalnerio Logs"
 * folder in the public profile. Initialize opens the log for appending and writes a header, Log
 * appends prefixed lines, and Exit writes a footer and releases the writer and stream, so Log only
 * writes between Initialize and Exit. OperationHoursCounterLog opens and closes its own separate
 * file on each call to record one hex dump. LogsCollect runs dxdiag and an event-scraper script,
 * then copies or moves files into a timestamped folder, zips it and removes the folder. The file
 * helpers catch their exceptions, log them and return false.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Globalization;

namespace FendaTor
{
    //******************************************************+
    // Logger class 
    //******************************************************+
    public static class UtilLogger
    {
        /// <summary>
        /// The one open writer shared by Log, HeaderSet and FooterSet; while it is null each of
        /// them returns without writing.
        /// </summary>
        private static StreamWriter m_LogFileWriter;
        private static FileStream m_FileStream;

        /// <summary>
        /// If any step throws, Exit runs; its footer is skipped because the writer is still null,
        /// and both fields end up null, so later Log calls do nothing.
        /// </summary>
        public static void Initialize()
        {
            // create log file
            String LogfileName = System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + "\\Jalnerio Logs" + "\\" + "FwControlPanelV2.log";

            // Open the log file for writing - create one if not found
            try
            {
                if (File.Exists(LogfileName) == false)
                {
                    // Disposing at once releases the handle from File.Create so that File.Open
                    // below can open the same file.
                    File.Create(LogfileName).Dispose();
                }

                // Append puts each session after earlier ones, and FileShare.ReadWrite lets other
                // handles read and write the file while this stream stays open.
                m_FileStream = File.Open(LogfileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);

                if (m_FileStream != null)
                {
                    m_LogFileWriter = new StreamWriter(m_FileStream);
                }
            }
            catch (System.Exception)
            {
                UtilLogger.Exit();
                return;
            }


            // The header is only written after a successful open, since HeaderSet needs the
            // writer.
            HeaderSet();
        }

        /// <summary>
        /// FooterSet has to run before the writer is released, because it writes through it.
        /// </summary>
        public static void Exit()
        {
            // write to log file
            FooterSet();

            if (m_LogFileWriter != null)
            {
                // The writer is flushed and closed before the stream, so text still in its buffer
                // reaches the file first.
                m_LogFileWriter.Flush();
                m_LogFileWriter.Close();
                m_LogFileWriter.Dispose();
                m_LogFileWriter = null;
            }

            // When the writer exists, closing it has already closed this stream; this block still
            // releases a stream whose writer was never created.
            if (m_FileStream != null)
            {
                m_FileStream.Close();
                m_FileStream.Dispose();
                m_FileStream = null;
            }
        }

        /// <summary>
        /// Text is buffered and not flushed here, so it may only reach the disk on Exit or when the
        /// buffer fills. Example: Log("ready") adds the line "FCpl: ready".
        /// </summary>
        public static void Log(String message)
        {
            if (m_LogFileWriter == null) return;

            m_LogFileWriter.Write("FCpl: " + message + System.Environment.NewLine);
        }

        private static void HeaderSet()
        {

            if (m_LogFileWriter == null)
            {
                return;
            }

            m_LogFileWriter.Write("----------------------------------------------------" + Environment.NewLine);
            m_LogFileWriter.Write("FendaTor" + Environment.NewLine);
            m_LogFileWriter.Write("Driver Package V" + Util.DriverVersionGet().ToString() + Environment.NewLine);
            m_LogFileWriter.Write("Call Date: " + System.DateTime.Now.ToString() + Environment.NewLine);
            m_LogFileWriter.Write("----------------------------------------------------" + Environment.NewLine);
            m_LogFileWriter.Write("[START TRACE]" + Environment.NewLine);
        }

        private static void FooterSet()
        {
            // The two extra newlines leave blank lines between one session's end marker and the
            // next header.
            if (m_LogFileWriter == null) return;
            m_LogFileWriter.Write("[END TRACE]" + Environment.NewLine +
                                  Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Independent of Initialize: each call opens, writes and closes its own file, so it works
        /// even when the main log is closed, but then its error message is dropped.
        /// </summary>
        public static void OperationHoursCounterLog(byte[] InputReport)
        {
            StreamWriter fileStreamWriter = null;
            FileStream fileStream = null;

            String LogfileName = System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + "\\Jalnerio Logs" + "\\" + "FwOperationHoursCounter.log";
            
            try
            { 
                if (File.Exists(LogfileName) == false)
                {
                    File.Create(LogfileName).Dispose();
                }

                fileStream = File.Open(LogfileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite);

                if (fileStream != null)
                {
                    fileStreamWriter = new StreamWriter(fileStream);
                }

                if (fileStreamWriter != null)
                {
                    fileStreamWriter.Write("----------------------------------------------------" + Environment.NewLine);
                    fileStreamWriter.Write("Operation Hours Counter" + Environment.NewLine);
                    fileStreamWriter.Write("Driver Package V" + Util.DriverVersionGet().ToString() + Environment.NewLine);
                    fileStreamWriter.Write("Call Date: " + System.DateTime.Now.ToString() + Environment.NewLine);
                    // "hh" is a 12-hour clock with no AM/PM marker, and each DateTime.Now call
                    // reads the clock again, so this line and the date line can differ slightly.
                    fileStreamWriter.Write("Call Time: " + System.DateTime.Now.ToString("hh:mm:ss.fff") + Environment.NewLine);
                    fileStreamWriter.Write("----------------------------------------------------" + Environment.NewLine);
                    fileStreamWriter.Write("[START LOG]" + Environment.NewLine);

                    String OutputString = String.Empty;
                    // Each byte becomes two upper-case hex digits and a space, e.g. {0x01, 0xAB}
                    // gives "01 AB ". An empty array writes an empty line, and a null array throws
                    // here and is handled by the catch.
                    for (int index = 0; index <= InputReport.Length - 1; index++)
                    {
                        OutputString += String.Format("{0:X2} ", InputReport[index]);
                    }
                    fileStreamWriter.Write(OutputString + Environment.NewLine);
                    fileStreamWriter.Write("[END LOG]" + Environment.NewLine +
                          Environment.NewLine + Environment.NewLine);
                }
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::OperationHoursCounterLog | Write Failed! " + ex.Message.ToString());
                // The finally block still runs after this return, so the file is closed on failure
                // too.
                return;
            }
            finally
            {
                if (fileStreamWriter != null)
                {
                    fileStreamWriter.Flush();
                    fileStreamWriter.Close();
                    fileStreamWriter.Dispose();
                    fileStreamWriter = null;
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                }
            }
        }

        /// <summary>
        /// Returns true whenever it reaches the end; exceptions from IsPathEmpty,
        /// ZipFile.CreateFromDirectory or Process.Start are not caught here and reach the caller.
        /// </summary>
        public static Boolean LogsCollect(Boolean DeviceFound)
        {
            DateTime localDate = DateTime.Now;
            // Invariant culture and a 24-hour, dash-separated day-month-year_hour-minute-second
            // form give a name free of path-invalid characters that sorts within a day.
            String formatedTimestamp = localDate.ToString("dd-MM-yyyy_HH-mm-ss", CultureInfo.InvariantCulture);

            String SearchLogFolderName = DIR.LOGFOLDER;
            // The working folder sits inside the searched log folder; GetFiles looks only at the
            // top level, so files copied into it are not found again.
            String TargetFolderName = DIR.LOGFOLDER + "\\" + "JalnerioDiag_" + formatedTimestamp;
            String TargetCompressFolderName = DIR.COMPRESSEDFOLDER + "\\" + "JalnerioDiag_" + formatedTimestamp;

            // Results are ignored; if a folder can't be created, the later copies fail one by one
            // and each failure is logged.
            UtilLogger.CreateDirectory(DIR.COMPRESSEDFOLDER);
            UtilLogger.CreateDirectory(TargetFolderName);

            //CollectLogFile (.log), BakAndLog.txt (.txt) and Compressed files (.compressed)
            //Collect dxdiag first before
            PrivateCollectDxDiag();
            // Both tools run before the searches, so files they leave in the log folder are
            // collected; dxdiag writes dxdiag.txt there and is picked up by the "*.txt" search.
            PrivateScrapeEventViewer();

            String[] Events = new String[0];
            // On failure Events keeps its empty array, so the loop below does nothing; the same
            // holds for the later searches.
            UtilLogger.GetFiles(SearchLogFolderName, "*.events", ref Events);

            foreach (String name in Events)
            {
                String TargetFileName = null;
                UtilLogger.GetFileName(name, ref TargetFileName);
                // Events files are moved: the original is deleted only after its copy succeeds, so
                // a failed copy leaves it in place.
                if (UtilLogger.Copy(name, TargetFolderName + "\\" + TargetFileName, true))
                {
                    //Delete the original file
                    UtilLogger.Delete(SearchLogFolderName + "\\" + TargetFileName);
                }
            }

            String[] LogFile = new String[0];
            UtilLogger.GetFiles(SearchLogFolderName, "*.log", ref LogFile);

            String[] TextFile = new String[0];
            UtilLogger.GetFiles(SearchLogFolderName, "*.txt", ref TextFile);

            String[] CompressedFile = new String[0];
            UtilLogger.GetFiles(SearchLogFolderName, "*.compressed", ref CompressedFile);

            // Log and text files are copied but kept, so the live logs stay where they are.
            foreach (String name in LogFile)
            {
                String TargetFileName = null;
                UtilLogger.GetFileName(name, ref TargetFileName);
                UtilLogger.Copy(name, TargetFolderName + "\\" + TargetFileName, true);
            }

            foreach (String name in TextFile)
            {
                String TargetFileName = null;
                UtilLogger.GetFileName(name, ref TargetFileName);
                UtilLogger.Copy(name, TargetFolderName + "\\" + TargetFileName, true);
            }

            // Compressed files are moved like events files, so each is bundled only once.
            foreach (String name in CompressedFile)
            {
                String TargetFileName = null;
                UtilLogger.GetFileName(name, ref TargetFileName);
                if (UtilLogger.Copy(name, TargetFolderName + "\\" + TargetFileName, true))
                {
                    UtilLogger.Delete(name);
                }
            }

            // With nothing copied, no zip is made; an empty zip name would otherwise land in the
            // Compressed folder.
            if (UtilLogger.IsPathEmpty(TargetFolderName))
            {
                UtilLogger.DeleteDirectory(TargetFolderName);
            }
            else
            { 
                //Now just compress
                ZipFile.CreateFromDirectory(TargetFolderName, TargetCompressFolderName + ".zip");
                // Once the zip exists the loose copies are removed, leaving only the timestamped
                // zip.
                UtilLogger.DeleteDirectory(TargetFolderName);
            }

            // When PUBLIC is set this is the same path as DIR.COMPRESSEDFOLDER, where the new zip
            // was written.
            Process.Start(System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + FILE.FOLDER_LOGFILE);

            return true;
        }

        /// <summary>
        /// Directory.CreateDirectory succeeds when the folder already exists, so this returns true
        /// in that case too.
        /// </summary>
        public static bool CreateDirectory(String Dir)
        {
            try
            {
                Directory.CreateDirectory(Dir);
            }
            catch (Exception ex)
            {
                UtilLogger.Log("UtilLogger::CreateDirectory | Directory.CreateDirectory Failed! " + Dir + " " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Searches the top level only; on failure Files keeps whatever the caller passed in.
        /// </summary>
        public static bool GetFiles(String Path, String TargetFile, ref String[] Files)
        {
            try
            {
                Files = Directory.GetFiles(Path, TargetFile);
            }
            catch (System.Exception)
            {
                UtilLogger.Log("UtilLogger::GetFiles | " +  TargetFile + " not found in " + Path);
                return false;
            }   
   
            return true;
        }

        /// <summary>
        /// Returns the part after the last separator, e.g. "C:\Logs\a.log" gives "a.log".
        /// </summary>
        public static bool GetFileName(String FilePath, ref String Name)
        {
            try
            {
                Name = Path.GetFileName(FilePath);
            }
            catch (System.Exception ex)
            {
                UtilLogger.Log("UtilLogger::GetFileName | " + FilePath + " not found " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        public static bool Copy(String Source, String Dest, bool Overwrite)
        {
            try
            {
                File.Copy(Source, Dest, Overwrite);
            }
            catch (Exception ex)
            {
                UtilLogger.Log("UtilLogger::Copy | File.Copy Failed! " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        public static bool Delete(String Source)
        {
            try
            {
                // Read-only files make File.Delete throw, so attributes are reset to Normal first.
                File.SetAttributes(Source, System.IO.FileAttributes.Normal);
                File.Delete(Source);
            }
            catch (Exception ex)
            {
                UtilLogger.Log("UtilLogger::Delete | File.Delete Failed! " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Not wrapped in try: a missing folder throws to the caller. Only files count, so a folder
        /// holding just subfolders is reported empty.
        /// </summary>
        public static bool IsPathEmpty(String Path)
        {
            String[] Files;
            
            Files = Directory.GetFiles(Path);

            if(Files.Length == 0)
            {
                UtilLogger.Log("UtilLogger::IsPathEmpty | " + Path + " is Empty");
                return true;
            }

            return false;
        }

        public static bool DeleteDirectory(String Dir)
        {
            try
            {
                // Recursive, so the folder is removed with everything in it.
                Directory.Delete(Dir,true);
            }
            catch (Exception ex)
            {
                UtilLogger.Log("UtilLogger::DeleteDirectory | Directory.Delete Failed! " + Dir + " " + ex.Message.ToString());
                return false;
            }

            return true;
        }

        private static int PrivateCollectDxDiag()
        {
            // A 32-bit process on 64-bit Windows is redirected away from System32; the "sysnative"
            // path reaches the 64-bit dxdiag instead.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                // Spawn the 64bit version of DxDiag
                FileName = IntPtr.Size == 4 && Environment.Is64BitOperatingSystem
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "sysnative", "dxdiag.exe")
                    : Path.Combine(Environment.SystemDirectory, "dxdiag.exe")
            };

            try
            {
                // The output path is quoted because "Jalnerio Logs" contains a space.
                startInfo.Arguments = "/dontskip /whql:off /64bit /t \"" + System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + "\\Jalnerio Logs\\dxdiag.txt\"";
                using (Process p = Process.Start(startInfo))
                {
                    // Waits with no timeout, so LogsCollect blocks until dxdiag ends; a non-zero
                    // exit code is turned into an exception and logged below.
                    p.WaitForExit();

                    if (p.ExitCode != 0)
                        throw new Exception("DXDIAG failed with exit code " + p.ExitCode);
                }
                // 1 means dxdiag finished with exit code zero, 0 any failure; LogsCollect ignores
                // the value.
                return 1;
            }
            catch (Exception ex)
            {
                UtilLogger.Log("UtilLogger::PrivateCollectDxDiag | Log.Start()() Failed! " + ex.Message.ToString());
                return 0;
            }

        }

        private static void PrivateScrapeEventViewer()
        { 
            Process apps = new Process();
            apps.StartInfo.UseShellExecute = true;
            // A relative path, so the script is found relative to the current directory.
            apps.StartInfo.FileName = DIR.EVENTSCRAPERFOLDER + @"\" + FILE.EVENTSCRAPER;//Get Files Directory
            apps.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                apps.Start();
                // Waits with no timeout so the scraper finishes before LogsCollect searches for
                // its output.
                apps.WaitForExit();
                apps.Close();
            }
            catch (Exception ex)
            {
                UtilLogger.Log("UtilLogger::PrivateScrapeEventViewer | Log.Start()() Failed! " + ex.Message.ToString());
            }
        }
    }

    /// <summary>
    /// These values are built once, when the type is first used. If PUBLIC is unset,
    /// GetEnvironmentVariable yields null and the paths start with "\Jalnerio Logs".
    /// </summary>
    public struct DIR
    {
        /// <summary>
        /// Static and not readonly, so any code can reassign these paths after they are first
        /// built.
        /// </summary>
        public static String COMPRESSEDFOLDER = Environment.GetEnvironmentVariable("PUBLIC") + "\\Jalnerio Logs\\" + "Compressed";
        public static String LOGFOLDER = Environment.GetEnvironmentVariable("PUBLIC") + "\\Jalnerio Logs";
        public static String EVENTSCRAPERFOLDER = "EventViewerScraper";
    }

    public struct FILE
    {
        public static String DXDIAG = "DxDiag.exe";
        /// <summary>
        /// Relative to PUBLIC; LogsCollect prefixes it with the expanded variable.
        /// </summary>
        public static String FOLDER_LOGFILE = "\\Jalnerio Logs\\" + "Compressed";
        public static String EVENTSCRAPER = "CollectJalnerioEvents.bat";
    }
}
