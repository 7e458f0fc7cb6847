/*
 * Represents one attached device, identified by its symbolic link path, and opens one or two
 * FSHidTopLevelCollection objects on it. Col01 is opened on the given path, and ColFF is opened on
 * a derived path when FSUtil.HasTopLevelCollection2 reports a second collection. Before opening
 * them, the constructor may launch an elevated external helper to attach a lower filter driver,
 * depending on a per-product registry value. The static helpers start that same executable with
 * different switches and write flags to the vendor registry key. Release closes the collections,
 * while the handle notification is added by EvtDeviceNotificationSubscribe and removed by
 * EvtDeviceNotificationUnsubscribe.
 */
using System;
using System.Diagnostics;

namespace RaldeVex
{
    public class FSHid
    {
        #region Top Level Collections interfaces

        /// <summary>
        /// This collection is opened on the constructor's path. DeviceHandle and the handle
        /// notification both use it.
        /// </summary>
        public FSHidTopLevelCollection Col01 { get; private set; }
        /// <summary>
        /// This stays null unless the device reports a second top-level collection.
        /// </summary>
        public FSHidTopLevelCollection ColFF { get; private set; }
        /// <summary>
        /// Holds the notification handle from SubscribeDeviceHandle; it is zero until subscribed.
        /// </summary>
        private IntPtr m_DeviceNotificationHandle = IntPtr.Zero;

        //*************************************************************************************
        #region **** PUBLIC INTERFACE ******
        public FSHid(string strSymbolicLinkName)
        {
            Col01 = null;
            ColFF = null;

            // This must be set before the checks below, because ProductId, IsModePlayStation and
            // IsModeXbox all parse SymbolicLinkName.
            SymbolicLinkName = strSymbolicLinkName;

            // reset lowerfilter driver for hidden device states
            if ( ! IsLowerFilterDriverInstalled(this.ProductId)
              && ! this.IsModePlayStation
              && ! this.IsModeXbox
               )
            {
                 // The helper runs only when neither mode flag is set and the registry says the
                 // filter is missing. On success it writes 0, so a value of 1 triggers one launch
                 // and later constructions skip it.
                 SoftwareFirstInstallExecute(this.ProductId);
            }

            HasMultiTopLevelCollection = FSUtil.HasTopLevelCollection2(strSymbolicLinkName);
            Col01 = new FSHidTopLevelCollection(strSymbolicLinkName); // for ffb adjustments
            // The second path comes from the lower-cased first one by replacing "col01" with
            // "col03" and "0000#" with "0002#". For example, "...&col01#...&0000#..." becomes
            // "...&col03#...&0002#...".
            if (HasMultiTopLevelCollection)
            {
                // construct new symbolic link name
                string strSymbolicLinkName2 = strSymbolicLinkName.ToLower().Replace("col01", "col03").ToLower().Replace("0000#", "0002#");

                // new col03 open
                ColFF = new FSHidTopLevelCollection(strSymbolicLinkName2); // for mode update only 
            }
        }

        /// <summary>
        /// Closes the handles of each collection that was opened. It does not unregister the device
        /// notification.
        /// </summary>
        public void Release()
        {
            if (Col01 != null)
            {
                Col01.Release();
            }
            if (ColFF != null)
            {
                ColFF.Release();
            }
        }

        internal void EvtDeviceNotificationSubscribe(IntPtr hMainForm)
        {
            if (Col01 != null)
            {
                // The notification is registered on Col01's raw handle, so a query-remove message
                // can be matched to this device. The result is discarded.
                bool bOK = FSDevNotification.SubscribeDeviceHandle(hMainForm, Col01.DeviceHandle, out m_DeviceNotificationHandle);
            }
        }

        internal void EvtDeviceNotificationUnsubscribe()
        {
            // When nothing was subscribed the handle is zero, and the call returns false without
            // touching the OS.
            bool bOK = FSDevNotification.UnsubscribeDeviceHandle(m_DeviceNotificationHandle);
        }
        #endregion
        //*************************************************************************************

        #endregion

        #region Installation & Upgrade Events

        /// <summary>
        /// Determine if lower filter driver is installed
        /// </summary>
        /// <returns></returns>
        public static bool IsLowerFilterDriverInstalled(int pid)
        {
            // "x4" gives four lowercase hex digits, so a pid of 26 becomes "PID_001a".
            string pid_value = "PID_" + pid.ToString("x4");
            object regValue = null;
            try
            {
                // OpenSubKey returns null for a missing key. GetValue then throws, and the catch
                // returns false, so the constructor launches the helper.
                Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel");
                regValue = Key.GetValue(pid_value);
                Key.Close();
            }
            catch (Exception ex)
            {
                FSUtil.Log("IsLowerFilterDriverInstalled failed! " + ex.ToString());
                return false;
            }

            // no regkey means vision in default state, which is lowerfilter enabled
            if (regValue == null)
            {
                // An absent value is the default state and counts as installed.
                return true;
            }

            // default?
            Int32 value = (Int32)regValue;
            // Only 0 counts as installed. Any other DWORD makes the constructor run the helper.
            return (value == 0); // 0 means disabled
        }

        /// <summary>
        /// Default to enabled
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static bool SoftwareFirstInstallFlagDisable(int pid)
        {
            string pid_value = "PID_" + pid.ToString("x4");
            // Writing 0 makes IsLowerFilterDriverInstalled report true for this product, so the
            // constructor will not launch the helper for it again.
            return FSUtil.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", pid_value, 0, Microsoft.Win32.RegistryValueKind.DWord);
        }

        /// <summary>
        /// Driver activation routine
        /// </summary>
        /// <param name="ProductId"></param>
        /// <returns></returns>
        public static bool SoftwareFirstInstallExecute(int ProductId)
        {
            FSUtil.Log("SoftwareFirstInstallExecute " + ProductId.ToString());

            // result
            bool result = false;

            // param check
            if (ProductId == 0)
                return false;

            // driver service install check
            object regValue = FSUtil.RegistryValueGet("SYSTEM\\CurrentControlSet\\Services\\JalnerioWheelFilterUsb", "Start");
            // A missing Start value under the filter service key means the service is not
            // installed, so nothing is launched.
            if (regValue == null)
            {
                // n/a
                return false;
            }

            string pid = "pid_" + ProductId.ToString("x4");
            // The argument is a switch, a hardware id and a service name, separated by commas. For
            // example, ProductId 0x1234 gives the hardware id USB\vid_0eb7&pid_1234.
            string arg = "-LowerFiltersAttach,USB\\vid_0eb7&" + pid + ",JalnerioWheelFilterUsb";

            ProcessStartInfo Info = new ProcessStartInfo();
            Info.CreateNoWindow = false;
            Info.UseShellExecute = false;
            // The relative path is resolved against the process's current working directory.
            Info.FileName = "..\\FWSetupCustomAction.exe";
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.Arguments = arg;
            // This overrides the false set earlier. The runas verb needs shell execution to
            // request elevation.
            Info.UseShellExecute = true;
            Info.Verb = "runas";

            try
            {
                using (Process Process = Process.Start(Info))
                {
                    // The wait lasts up to 10 seconds, and the flag is written and true returned
                    // whether or not the helper finished in that time.
                    bool timeout = Process.WaitForExit(10000);
                    SoftwareFirstInstallFlagDisable(ProductId);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // A failed launch is logged and returns false; with runas this includes the user
                // declining the elevation prompt.
                FSUtil.Log("SoftwareFirstInstallExecute Process.Start failed! " + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Starts the helper without elevation and waits at most 500 ms. The result is true
        /// whenever the process started, whatever the outcome of its check.
        /// </summary>
        public static bool YellowMarkErrorCheck()
        {
            string arg = "-YellowMarkUsbDevicesCheck";

            ProcessStartInfo Info = new ProcessStartInfo();
            Info.CreateNoWindow = false;
            Info.FileName = "..\\FWSetupCustomAction.exe";
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.Arguments = arg;
            Info.UseShellExecute = true;

            try
            {
                using (Process Process = Process.Start(Info))
                {
                    bool timeout = Process.WaitForExit(500);
                }
            }
            catch (Exception ex)
            {
                FSUtil.Log("YellowMarkErrorCheck failed! " + ex.ToString());
                return false;
            }

            return true;
        }

        public static bool DevMngrEnableDevice(int ProductId)
        {
            FSUtil.Log("DevMngrEnableDevice " + ProductId.ToString());

            // param check
            if (ProductId == 0)
                return false;

            string pid = "pid_" + ProductId.ToString("x4");
            // This builds the same hardware-id form as the filter attach, but without a service
            // name.
            string arg = "-DevMngrEnableDevice,USB\\vid_0eb7&" + pid;

            ProcessStartInfo Info = new ProcessStartInfo();
            Info.CreateNoWindow = false;
            Info.FileName = "..\\FWSetupCustomAction.exe";
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.Arguments = arg;
            Info.UseShellExecute = true;
            Info.Verb = "runas";

            try
            {
                using (Process Process = Process.Start(Info))
                {
                    bool timeout = Process.WaitForExit(500);
                }
            }
            catch (Exception ex)
            {
                FSUtil.Log("DevMngrEnableDevice failed! " + ex.ToString());
                return false;
            }

            return true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Fetain logical device string
        /// </summary>
        public string SymbolicLinkName { get; private set; }

        /// <summary>
        /// Set in the constructor; it decides whether ColFF is opened.
        /// </summary>
        public bool HasMultiTopLevelCollection { get; private set; }

		public Microsoft.Win32.SafeHandles.SafeFileHandle DeviceHandle
		{
			// Returns Col01's handle, which becomes null after Col01.Release.
			get { return Col01.DeviceHandle; }
		}

        public int ProductId
        {
            get
            {
                // The product id is parsed from the path on every read and is not cached.
                return FSUtil.ProductIdGet(SymbolicLinkName);
            }
        }

        public bool IsModePlayStation
        {
            get
            {
                return FSUtil.IsModePlayStation(SymbolicLinkName);
            }
        }
        public bool IsModeXbox
        {
            get
            {
                return FSUtil.IsModeXbox(SymbolicLinkName);
            }
        }
        public bool IsUpdateMode
        {
            get
            {
                return FSUtil.IsModeUpdate(SymbolicLinkName);
            }
        }

        #endregion
        //*************************************************************************************
    }
}
