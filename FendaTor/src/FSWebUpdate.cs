/*
 * Checks online for a newer driver without blocking the caller. A background thread downloads a
 * JSON document, compares its driver version with the installed one, and reports the result
 * through properties, events and the side panel's update hint. NewVersionCheck clears both status
 * flags first, and the thread sets IsOnlineUpdateChecked once it reaches an outcome. Failures go
 * through NotifyUpdateCheckError, which can be silenced by a registry value.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web.Helpers;

namespace FendaTor
{
    public class FSWebUpdate : INotifyPropertyChanged
    {
        #region Member

        private bool m_IsDriverUpdateAvailable;
        private String m_LinkToZip;

        #endregion

        #region Events

        public event DelegateDriverUpdateDetected DriverUpdateDetected;
        public event DelegateDriverUpdateCheckFailed DriverUpdateCheckFailed;
        
        #endregion

        #region Properties
        /// <summary>
        /// Set to false when a check starts and to true when the worker thread finishes, so callers
        /// can poll for completion.
        /// </summary>
        public bool IsOnlineUpdateChecked { get; private set; }
        public bool IsOnlineUpdateCheckFailed { get; private set; }

        #endregion
        /// <summary>
        /// Used to notify XAML components of changes in the values of properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public FSWebUpdate()
        {
        }
        /// <summary>
        /// Always marks the check as finished, but only flags the failure and raises
        /// DriverUpdateCheckFailed when the registry value DoNotShowUpdateFailedAgain is missing or
        /// zero; otherwise the failure stays silent and IsOnlineUpdateCheckFailed stays false.
        /// </summary>
        private void NotifyUpdateCheckError()
        {
            Object dontshowagain = Util.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "DoNotShowUpdateFailedAgain");
            IsOnlineUpdateChecked = true;
            if (dontshowagain == null || (int)dontshowagain == 0)
            {
                IsOnlineUpdateCheckFailed = true;
                DriverUpdateCheckFailed?.Invoke();
            }
        }

        /// <summary>
        /// Example: "V12" against "V9" parses to 12 and 9 and returns a positive value, whereas a
        /// text comparison would order "V12" before "V9". If either side does not parse, such as
        /// "V1.2", string CompareTo decides.
        /// </summary>
        private static int CompareVersionText(String webversion, String localversion)
        {
            int web, local;
            if (int.TryParse(webversion.TrimStart('V'), out web) && int.TryParse(localversion.TrimStart('V'), out local))
            {
                return web.CompareTo(local);
            }
            return webversion.CompareTo(localversion);
        }

        public void NewVersionCheck()
        {
            // Both flags are reset before the thread starts, so callers see the check as pending
            // at once.
            IsOnlineUpdateChecked = false;
            IsOnlineUpdateCheckFailed = false;

            Thread t = new Thread(() => {
                // A background thread does not keep the process alive if the application exits
                // during the download.
                Thread.CurrentThread.IsBackground = true;        
                String contentPureString = String.Empty;
                String content = String.Empty;

                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        // These ServicePointManager settings are process-wide and also apply to
                        // other connections made later in the process.
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        contentPureString = wc.DownloadString("https://downloads.example/links.json?raw=1");
                        // Encodes the text with the system default code page, then reads those
                        // bytes back as UTF-8.
                        Byte[] encodedBytes = System.Text.Encoding.Default.GetBytes(contentPureString);
                        content = System.Text.Encoding.UTF8.GetString(encodedBytes);
                    }
                    catch (Exception ex)
                    {                        
                        // After a failed download, content stays empty and the check below reports
                        // the error.
                        IsDriverUpdateAvailable = false;
                        UtilLogger.Log("FSWebUpdate::NewVersionCheck [1] | Message: " + ex.Message.ToString() + " From: " + ex.TargetSite?.ToString() + " HResult " + ex.HResult.ToString());
                    }
                }

                // Both a failed download and an empty response end up here.
                if (String.IsNullOrEmpty(content))
                {
                    UtilLogger.Log("FSWebUpdate::NewVersionCheck string.IsNullOrEmpty(jsonContent)!");
                    IsOnlineUpdateChecked = true;
                    NotifyUpdateCheckError();

                    return;
                }


                try
                {
                    // Errors while decoding or reading the fields are caught below and reported as
                    // a failed check.
                    dynamic jsonContent = Json.Decode(content);
                    String webversion = jsonContent["driver"]["latestVersion"];
                    String localversion = "V" + Util.DriverVersionGet().ToString();

                    // "V" is put before the local number, and both versions are compared as numbers
                    // after the "V" when they parse, else as text. If the web version is not greater,
                    // the update hint is cleared and no event is raised.
                    if (CompareVersionText(webversion, localversion) <= 0)
                    {
                        // Clears the driver hint and lets the side panel re-evaluate the firmware
                        // hint.
                        MainWindow.m_sidepanel.ShowDriverUpdateHint = false;
                        MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
                        IsOnlineUpdateChecked = true;
                        return;
                    }

                    IsDriverUpdateAvailable = true;
                    LinkToZip = jsonContent["driver"]["zip"];
                    UtilLogger.Log("Web Version:" + webversion + ", Local Version:" + localversion);
                }
                catch (Exception ex)
                {
                    UtilLogger.Log("FSWebUpdate::NewVersionCheck [2] | Message: " + ex.Message.ToString() + " From: " + ex.TargetSite?.ToString() + " HResult " + ex.HResult.ToString());
                    NotifyUpdateCheckError();
                    return;
                }

                // DriverUpdateDetected is raised last, so handlers see IsDriverUpdateAvailable and
                // LinkToZip already set.
                MainWindow.m_sidepanel.ShowDriverUpdateHint = true;
                MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
                IsOnlineUpdateChecked = true;
                DriverUpdateDetected?.Invoke();
            });

            // Returns at once; results arrive later through the events and properties.
            t.Start();
        }

        #region Update Objects
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsDriverUpdateAvailable
        {
            get { return m_IsDriverUpdateAvailable; }
            set
            {
                m_IsDriverUpdateAvailable = value;
                NotifyPropertyChanged("IsDriverUpdateAvailable");
            }
        }
        public String LinkToZip
        {
            get { return m_LinkToZip; }
            set
            {
                m_LinkToZip = value;
                NotifyPropertyChanged("LinkToZip");
            }
        }
        #endregion
    }
}
