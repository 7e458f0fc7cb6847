using System;
using System.Xml;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace RalvaTia 
{
    public static class Util
    {
        public static string DriverVersionGet()
        {
            UtilLogger.Log("Util::DriverVersionGet >> ");

            int Value = 0;
            string Subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            // Search in 64 bit registry
            try
            {
                // The 64-bit view makes a 32-bit process see 64-bit uninstall entries. On 32-bit
                // Windows, the default view is used.
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = hklm.OpenSubKey(Subkey))
                {
                    foreach (string subkey_name in key.GetSubKeyNames())
                    {
                        // Subkeys without a DisplayName are skipped. The name comparison is
                        // case-sensitive.
                        if (key.OpenSubKey(subkey_name).GetValue("DisplayName") != null)
                            if (string.Equals(key.OpenSubKey(subkey_name).GetValue("DisplayName").ToString(), "JALNERIO driver package"))
                            {
                                string[] versionString = key.OpenSubKey(subkey_name).GetValue("DisplayVersion").ToString().Split('.');
                                if (versionString.Length == 0)
                                    break; 
                                // A DisplayVersion with fewer than three parts throws
                                // IndexOutOfRangeException. The exception is caught and logged,
                                // and the method then returns -10.
                                Int32.TryParse(versionString[1] + versionString[2], out Value);
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::DriverVersionGet failed! " + e.ToString());
            }
            UtilLogger.Log("Util::DriverVersionGet << ");
            return (Value - 10).ToString();
        }

        /// <summary>
        /// Returns the first process whose name matches, ignoring case. Process names have no
        /// ".exe". OutProcess is left unchanged when nothing matches.
        /// </summary>
        public static bool UtilProcessFind(string ProcessName, ref Process OutProcess)
        {
            bool bProcessFound = false;
            Process[] arrayProcess = Process.GetProcesses();
            foreach (Process oProcess in arrayProcess)
            {
                if (String.Equals(ProcessName, oProcess.ProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    OutProcess = oProcess;
                    bProcessFound = true;
                    UtilLogger.Log("Util::UtilProcessFind " + ProcessName + " DETECTED!!!");
                    break;
                }
            }
            return bProcessFound;
        }

        /// <summary>
        /// Brings an already running instance of your WPF application to the front, restored.
        /// If there is no other instance of your application running, nothing is done.
        /// </summary>
        public static void UtilExistingInstanceShow()
        {
            //Get reference to the current Process.
            Process currentProcess = Process.GetCurrentProcess();

            //Get all Processes with the name as this Process has. (the Array should allways contain at least 1 entry)
            Process[] possibleDuplicates = Process.GetProcessesByName(currentProcess.ProcessName);

            if (possibleDuplicates.Length < 1)
                return;

            //Loop through all Processes that have the same name as the current one.
            for (int i = 0; i < possibleDuplicates.Length; i++)
            { 

                //Filter out the Process by checking if it is not the current one.
                if (possibleDuplicates[i].Id != currentProcess.Id)
                {
                    //Get reference to the window by using the ProcessHandle of the Process in the Array.
                    IntPtr hWnd = possibleDuplicates[i].MainWindowHandle;

                    //Check if window is iconic AKA minimized.
                    if (Win32.IsIconic(hWnd))
                        Win32.ShowWindowAsync(hWnd, (int)Win32.ShowWindowCommands.Restore);

                    //Restore window with SW_Restore.
                    Win32.ShowWindow(hWnd, Win32.ShowWindowCommands.Restore);

                    //Put window into foreground.
                    Win32.SetForegroundWindow(hWnd);

                    //Since we handled an instance of the existing process, we return here.
                    return;
                }
            }
        }
        /// <summary>
        /// Writes a value of the given kind under HKLM, which needs write access to that key. A
        /// missing subkey is not created: the null key throws, and the exception is logged and
        /// swallowed.
        /// </summary>
        public static void RegistryValueSet(string Subkey, string Name, object Value, RegistryValueKind ValueKind)
        {
            if (String.IsNullOrEmpty(Subkey) || String.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueSet [int] IsNullOrEmpty = true!");
                return;
            }

            try
            {
                RegistryKey regPath = Registry.LocalMachine.OpenSubKey(Subkey, true);
                regPath.SetValue(Name, Value, ValueKind);
                regPath.Close();
                UtilLogger.Log(@"Util::RegistryValueSet | Subkey: " + Subkey + "Name: " + Name + "Value: " + Value.ToString());
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::RegistryValueSet [int] | Subkey: " + Subkey + "Name: " + Name + " | " + e.ToString());
            }
        }

        /// <summary>
        /// Returns null for empty arguments, a missing key or value, or any failure, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public static object RegistryValueGet(string Subkey, string Name)
        {
            object Value = null;
            if (String.IsNullOrEmpty(Subkey) || String.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueGet [int] IsNullOrEmpty = true!");
                return null;
            }
            try
            {
                RegistryKey regPath = Registry.LocalMachine.OpenSubKey(Subkey);
                Value = regPath.GetValue(Name);
                regPath.Close();
                UtilLogger.Log(@"Util::RegistryValueGet | Subkey: " + Subkey + "Name: " + Name);
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::RegistryValueGet [int] | Subkey: " + Subkey + "Name: " + Name + " | " + e.ToString());
                return null;
            }

            return Value;
        }

        public static void ChangelogTopGet(out string message)
        {
            message = string.Empty;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Without a resolver, no external DTD or entity is fetched while loading.
                xmlDoc.XmlResolver = null;
                // The relative path is resolved against the current working directory.
                xmlDoc.Load("changelog.xml");
                XmlNode nodeTopEntries = xmlDoc.DocumentElement.SelectSingleNode("Top");
                // A missing "Top" element makes nodeTopEntries null, and the caller then gets the
                // error message below.
                message = nodeTopEntries.InnerText;
            }
            catch (Exception e)
            {
                //log the error
                UtilLogger.Log("FirmwareManager::ChangelogTopGet error: " + Environment.NewLine + e.ToString());
                message = "A problem has been encountered while reading changelog." + Environment.NewLine;
            }
        }

        /// <summary>
        /// Same as ChangelogTopGet, but returns the text of the "Full" element.
        /// </summary>
        public static void ChangelogFullGet(out string message)
        {
            message = string.Empty;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load("changelog.xml");
                XmlNode nodeTopEntries = xmlDoc.DocumentElement.SelectSingleNode("Full");
                message = nodeTopEntries.InnerText;
            }
            catch (Exception e)
            {
                //log the error
                UtilLogger.Log("FirmwareManager::ChangelogTopGet error: " + Environment.NewLine + e.ToString());
                message = "A problem has been encountered while reading changelog." + Environment.NewLine;
            }
        }

        /// <summary>
        /// Display name of the driver package whose uninstall entry DriverVersionGet reads.
        /// </summary>
        public static string DriverNameGet()
        {
            return "JALNERIO driver package";
        }

        /// <summary>
        /// Creates the log folder under %PUBLIC%, which UtilLogger.Initialize and LogsCollect
        /// write into. An existing folder is left as it is.
        /// </summary>
        public static void AppDataFolderInitialize()
        {
            try
            {
                Directory.CreateDirectory(System.Environment.ExpandEnvironmentVariables("%PUBLIC%") + @"\Jalnerio Logs");
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::AppDataFolderInitialize failed! " + e.ToString());
            }
        }

        /// <summary>
        /// Name of the part that a JalnerioDevice.CDC_MODE value puts into update mode.
        /// </summary>
        public static string UpdateModeStringNameGet(byte mode)
        {
            if (JalnerioDevice.CDC_MODE.MOTOR == mode)
                return "Wheel Base Motor";
            else if (JalnerioDevice.CDC_MODE.WQR == mode)
                return "Quick Release";
            else if (JalnerioDevice.CDC_MODE.STEERING_WHEEL == mode)
                return "Steering Wheel";
            else if (JalnerioDevice.CDC_MODE.BUTTON_MODULE == mode)
                return "Button Module";
            else if (JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB == mode)
                return "Steering Wheel (USB)";
            else if (JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB == mode)
                return "Steering Wheel Video (USB)";
            return "Unknown (" + mode + ")";
        }

        /// <summary>
        /// Current firmware version of the Quick Release (QR) of an EUFE wheel base. The EUFE
        /// updater is started with "241", writes the version to the registry value EufeFwVerQR as
        /// "a.b.c.d.s", and the value is read after at most 2 s, also when the updater has not
        /// ended by then.
        /// </summary>
        public static bool EufeQrFirmwareVersionGet(ref WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempQrVer)
        {
            return PrivateEufeFirmwareVersionGet("241", "EufeFwVerQR", ref tempQrVer);
        }

        /// <summary>
        /// Current firmware version of the steering wheel (242, EufeFwVerSW), its extension module
        /// (243, EufeFwVerSWEXT) or its video (244, EufeFwVerVideo), read like
        /// EufeQrFirmwareVersionGet. IsSwVideo wins over IsExtension. IsUsb reads a steering wheel
        /// attached to the PC by USB instead of through the wheel base. An all-zero version counts
        /// as not read.
        /// </summary>
        public static bool EufeSwFirmwareVersionGet(ref WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempSwVer, bool IsExtension, bool IsSwVideo, bool IsUsb)
        {
            UtilLogger.Log("Util::EufeSwFirmwareVersionGet IsExtension: " + IsExtension + ", IsSwVideo: " + IsSwVideo + ", IsUsb: " + IsUsb);

            bool bReturn = false;
            if (IsSwVideo)
            {
                bReturn = PrivateEufeFirmwareVersionGet("244 0 1", "EufeFwVerVideo", ref tempSwVer);
            }
            else if (IsExtension)
            {
                bReturn = PrivateEufeFirmwareVersionGet("243", "EufeFwVerSWEXT", ref tempSwVer);
            }
            else
            {
                bReturn = PrivateEufeFirmwareVersionGet((IsUsb) ? "242 0 1" : "242", "EufeFwVerSW", ref tempSwVer);
            }

            if (bReturn && 0 == tempSwVer.Major && 0 == tempSwVer.Minor && 0 == tempSwVer.Patch && 0 == tempSwVer.Revision && 0 == tempSwVer.Status)
            {
                UtilLogger.Log("Util::EufeSwFirmwareVersionGet bReturn = false!");
                bReturn = false;
            }
            return bReturn;
        }

        private static bool PrivateEufeFirmwareVersionGet(string Arguments, string ValueName, ref WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempVer)
        {
            bool bReturn = false;
            try
            {
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.CreateNoWindow = false;
                processInfo.UseShellExecute = true;
                processInfo.FileName = "FirmwareUpdaterEufe.exe";
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processInfo.Arguments = Arguments;
                using (Process process = Process.Start(processInfo))
                {
                    UtilLogger.Log("Util::PrivateEufeFirmwareVersionGet " + Arguments + " Process.Started!");
                    if (!process.WaitForExit(2000))
                    {
                        UtilLogger.Log("Util::PrivateEufeFirmwareVersionGet Process WaitForExit false!");
                    }
                }

                // Fewer than five parts leave tempVer untouched and give false.
                object value = RegistryValueGet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", ValueName);
                if (null != value)
                {
                    string[] fwVer = value.ToString().Trim('\0').Split('.');
                    if (fwVer.Length >= 5)
                    {
                        tempVer.Major = Convert.ToUInt16(fwVer[0]);
                        tempVer.Minor = Convert.ToUInt16(fwVer[1]);
                        tempVer.Patch = Convert.ToUInt16(fwVer[2]);
                        tempVer.Revision = Convert.ToUInt16(fwVer[3]);
                        tempVer.Status = Convert.ToUInt16(fwVer[4]);
                        bReturn = true;
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::PrivateEufeFirmwareVersionGet " + Arguments + " failed! " + e.ToString());
                return false;
            }
            return bReturn;
        }
    }
}
