using System;
using System.Net;
using System.Threading;
using System.Web.Helpers;

namespace RalvaTia
{
    /// <summary>
    /// Reads the latest video firmware version of the USB video steering wheel, and the link to
    /// its image file, from the same links.json that the control panel reads.
    /// </summary>
    public class FSWebUpdate
    {
        #region Events

        public event DelegateFirmwareUpdateDetected FirmwareUpdateDetected;

        #endregion

        #region Properties
        public bool IsBentleyVideoVersionAcquired { get; private set; }
        /// <summary>
        /// "a.b.c.d" as published; empty until the check succeeded.
        /// </summary>
        public String BentleyVideoVersion { get; private set; } = String.Empty;
        public String LinkToZip { get; private set; } = String.Empty;

        #endregion

        public FSWebUpdate()
        {
        }

        /// <summary>
        /// Runs on a background thread. FirmwareUpdateDetected is raised on that thread once the
        /// version and link are read; a failed download or parse is only logged.
        /// </summary>
        public void NewVersionCheck()
        {
            Thread t = new Thread(() => {
                // This makes it a background thread, so a pending download does not keep the
                // process alive at exit.
                Thread.CurrentThread.IsBackground = true;
                String content = String.Empty;

                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        String contentPureString = wc.DownloadString("https://downloads.example/links.json?raw=1");
                        // WebClient decodes with the system code page by default, so the text is
                        // turned back into those bytes and read again as UTF-8.
                        Byte[] encodedBytes = System.Text.Encoding.Default.GetBytes(contentPureString);
                        content = System.Text.Encoding.UTF8.GetString(encodedBytes);
                    }
                    catch (Exception ex)
                    {
                        UtilLogger.Log("FSWebUpdate::NewVersionCheck [1] | Message: " + ex.Message.ToString() + " From: " + ex.TargetSite?.ToString() + " HResult " + ex.HResult.ToString(), false);
                    }
                }

                if (String.IsNullOrEmpty(content))
                {
                    UtilLogger.Log("FSWebUpdate::NewVersionCheck string.IsNullOrEmpty(jsonContent)!", false);
                    return;
                }

                try
                {
                    dynamic jsonContent = Json.Decode(content);
                    String webversion = jsonContent["video"]["latestVersion"];
                    String link = jsonContent["video"]["zip"];

                    LinkToZip = link;
                    BentleyVideoVersion = webversion;
                    IsBentleyVideoVersionAcquired = true;
                    UtilLogger.Log("FSWebUpdate::NewVersionCheck Web Video Version:" + webversion, false);
                }
                catch (Exception ex)
                {
                    UtilLogger.Log("FSWebUpdate::NewVersionCheck [2] | Message: " + ex.Message.ToString() + " From: " + ex.TargetSite?.ToString() + " HResult " + ex.HResult.ToString(), false);
                    return;
                }

                FirmwareUpdateDetected?.Invoke();
            });

            t.Start();
        }
    }
}
