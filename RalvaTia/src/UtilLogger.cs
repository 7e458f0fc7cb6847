using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;



namespace RalvaTia
{
    /// <summary>
    /// log class writing the firmware manager trace to a log file
    /// </summary>
    public static class UtilLogger
    {
        private static StreamWriter m_LogFileWriter = null;
        private static FileStream m_FileStream = null;

        /// <summary>
        /// Initialize log file name and header
        /// </summary>
        public static void Initialize(string DriverVersion)
        {
            // The Jalnerio Logs folder under %PUBLIC% must already exist, because File.Open does not
            // create directories and throws if it is missing. Append mode requires write-only
            // access, and FileShare.Read lets other programs read the log while it is open.
            m_FileStream = File.Open(System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + @"\Jalnerio Logs\" + "FwUpdateManager.log",
                                      FileMode.Append, FileAccess.Write, FileShare.Read);
            m_LogFileWriter = new StreamWriter(m_FileStream);
            HeaderSet(DriverVersion);
        }

        /// <summary>
        /// close the log
        /// </summary>
        public static void Exit()
        {
            // The footer is written before the flush and close so it reaches the file. Nulling the
            // fields afterwards makes later Log calls no-ops and a second Exit harmless.
            FooterSet();
            if (null != m_LogFileWriter)
            {
                m_LogFileWriter.Flush();
            }
            if (null != m_LogFileWriter)
            {
                m_LogFileWriter.Flush();
                m_LogFileWriter.Close();
                m_LogFileWriter.Dispose();
                m_LogFileWriter = null;
            }
            if (null != m_FileStream)
            {
                m_FileStream.Close();
                m_FileStream.Dispose();
                m_FileStream = null;
            }
        }

        /// <summary>
        /// costum log
        /// </summary>
        /// <param name="message"></param>
        public static void Log(string message)
        {
            if (null == m_LogFileWriter)
            {
                return;
            }
            // Calls before Initialize or after Exit are dropped silently. Text is buffered by the
            // StreamWriter and reaches the file when it is flushed, at the latest in Exit.
            m_LogFileWriter.Write("FWMNGR: " + message + Environment.NewLine);
        }

        /// <summary>
        /// Log with flush: bFlush (set for errors the user is shown) writes the text to the file
        /// at once, so a following LogsCollect finds it there.
        /// </summary>
        public static void Log(string message, bool bFlush)
        {
            Log(message);
            if (bFlush && null != m_LogFileWriter)
            {
                m_LogFileWriter.Flush();
            }
        }

        /// <summary>
        /// Copies the *.log and *.txt files of the log folder into
        /// Compressed\JalnerioDiag_&lt;date&gt;_&lt;time&gt;.zip and opens the Compressed folder. Failures
        /// are logged and give false.
        /// </summary>
        public static bool LogsCollect()
        {
            string LogFolder = System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + @"\Jalnerio Logs";
            string CompressedFolder = LogFolder + @"\Compressed";
            string LogName = "JalnerioDiag_" + DateTime.Now.ToString(@"dd-MM-yyyy_HH-mm-ss", CultureInfo.InvariantCulture);
            string LogPath = LogFolder + @"\" + LogName;

            if (null != m_LogFileWriter)
            {
                m_LogFileWriter.Flush();
            }

            try
            {
                Directory.CreateDirectory(CompressedFolder);
                Directory.CreateDirectory(LogPath);

                foreach (string file in Directory.GetFiles(LogFolder, "*.log").Concat(Directory.GetFiles(LogFolder, "*.txt")))
                {
                    // FileShare.ReadWrite lets this read the log that is still open for writing.
                    using (FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (FileStream dest = File.Create(LogPath + @"\" + Path.GetFileName(file)))
                    {
                        source.CopyTo(dest);
                    }
                }

                System.IO.Compression.ZipFile.CreateFromDirectory(LogPath, CompressedFolder + @"\" + LogName + ".zip");
                Directory.Delete(LogPath, true);

                //Open the compressed folder to show the collected logs
                Process.Start(CompressedFolder);
            }
            catch (Exception ex)
            {
                Log("UtilLogger::LogsCollect failed! " + ex.ToString(), true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// splash screen data
        /// </summary>
        /// <param name="DriverVersion"></param>
        private static void HeaderSet(string DriverVersion)
        {
            if (null == m_LogFileWriter)
            {
                return;
            }
            m_LogFileWriter.Write("-------------------------------------------------------------------" + Environment.NewLine);
            m_LogFileWriter.Write("JALNERIO Firmware Updater Wizard" + Environment.NewLine);
            m_LogFileWriter.Write("Driver Version: " + DriverVersion + Environment.NewLine);
            // DateTime.Now gives local time in the current culture's format.
            m_LogFileWriter.Write("Call Date: " + System.DateTime.Now.ToString() + Environment.NewLine);
            m_LogFileWriter.Write("-------------------------------------------------------------------" + Environment.NewLine);
            m_LogFileWriter.Write("[START TRACE]" + Environment.NewLine);
        }

        /// <summary>
        /// log token
        /// </summary>
        private static void FooterSet()
        {
            if (null == m_LogFileWriter)
            {
                return;
            }
            m_LogFileWriter.Write("[END TRACE]" + Environment.NewLine + Environment.NewLine);
        }
    }
}
