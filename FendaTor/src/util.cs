/*
 * Collects helpers around the driver package and firmware tools: lookups of the driver's uninstall
 * and Windows Installer entries, launches of helper executables from the parent directory and its
 * fw folder, changelog reading, a one-shot UI timer and conversion between structs and bytes.
 * DriverPackageRepairViaMsiExecute builds on DriverMsiProductGuidGet. The two Eufe version getters
 * first run the firmware updater with a query argument and then read its answer from the registry,
 * so the wait must come before the read. Executable, changelog and PDF paths are relative, so they
 * all depend on the process's current directory. Most methods catch exceptions, log them through
 * UtilLogger and return a neutral value instead of throwing.
 */
using WelmeniaJalnerioSdkDll;
using Microsoft.Win32;
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace FendaTor
{
    /// <summary>
    /// Holds no fields, so calls share no state of their own and meet only through the registry,
    /// files and the current directory.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Gets the installed FANATEC driver version.
        /// </summary>
        /// <returns>The installed FANATEC driver version, reduced by ten.</returns>
        public static int DriverVersionGet()
        {
            // Stays 0 when no entry matches or parsing fails, which makes the method return -10.
            int driverVersion = 0;
            // Resolve the installation path
            string ddRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            try
            {
                // Opens the 64-bit view explicitly so the lookup sees the native Uninstall key
                // even from a 32-bit process.
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey DriverPack = hklm.OpenSubKey(ddRegPath))
                    {
                        // If the Uninstall key cannot be opened, DriverPack is null and this line
                        // throws; the catch logs it and the method returns -10.
                        foreach (string KeyName in DriverPack.GetSubKeyNames())
                        {
                            // Matches the entry by exact, case-sensitive DisplayName; entries
                            // without a DisplayName are skipped.
                            if (DriverPack.OpenSubKey(KeyName).GetValue("DisplayName") != null &&
                            string.Equals(DriverPack.OpenSubKey(KeyName).GetValue("DisplayName").ToString(), "JALNERIO driver package"))
                            {
                                // An entry with no DisplayVersion throws here and falls into the
                                // catch.
                                string[] temp = DriverPack.OpenSubKey(KeyName).GetValue("DisplayVersion").ToString().Split('.');
                                if (temp.Length == 0)
                                {
                                    break;
                                }
                                // Joins the second and third dotted parts as digits. For example,
                                // DisplayVersion "1.23.4" gives "23" + "4" = "234", so 234 is
                                // stored and 224 returned. A version with fewer than three parts
                                // throws here and is caught, leaving 0, and text that is not a
                                // number makes TryParse set 0.
                                int.TryParse(temp[1] + temp[2], out driverVersion);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::DriverVersionGet failed! " + e.ToString());
            }



            return (driverVersion - 10);
        }
        /// <summary>
        /// Find Application with ProcessName
        /// </summary>
        /// <param name="ProcessName">Application Name to search for</param>
        /// <returns></returns>
        public static bool UtilProcessFind(string ProcessName)
        {
            bool bDetected = false;
            // obtain a list of Systems.Diagnostics.Process instances representing all processes currently running on the local system
            foreach (Process p in Process.GetProcesses())
            {
                // Process names carry no ".exe" extension, so callers pass the bare name; the
                // comparison ignores case and the loop stops at the first match.
                if (string.Equals(ProcessName, p.ProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    bDetected = true;
                    UtilLogger.Log("Util::UtilProcessFind " + ProcessName + " DETECTED!!!");
                    break;
                }
            }
            return bDetected;
        }
        /// <summary>
        /// Sets the private registry value by name. 
        /// </summary>
        /// <param name="Subkey">Subkey</param>
        /// <param name="Name">Name of value to set.</param>
        /// <returns></returns>
        public static bool RegistryValueSet(string Subkey, string Name, object Value, RegistryValueKind valueKind = RegistryValueKind.DWord)
        {
            bool bResult = true;
            // An empty subkey or name is rejected before the registry is touched.
            if (string.IsNullOrEmpty(Subkey) ||
                string.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueSet [int] IsNullOrEmpty = true!");
                return false;
            }
            try
            {
                // Opens the key writable under HKLM in the process's default registry view and
                // never creates it. A missing key makes OpenSubKey return null, so SetValue throws
                // and the method returns false. With the default DWord kind, a Value that cannot
                // be stored as a 32-bit number also makes SetValue throw, giving false.
                RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(Subkey, true);
                regKeyLocalMachine.SetValue(Name, Value, valueKind);
                regKeyLocalMachine.Close();
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::RegistryValueSet [int] | Subkey: " + Subkey + "Name: " + Name + " | " + e.ToString());
                bResult = false;
            }
            return bResult;
        }
        /// <summary>
        /// Retrieves the private registry value by name. 
        /// </summary>
        /// <param name="Subkey">Subkey</param>
        /// <param name="Name">Name of value to retrieve.</param>
        /// <returns></returns>
        public static object RegistryValueGet(string Subkey, string Name)
        {
            object oResult = null;
            if (string.IsNullOrEmpty(Subkey) ||
                string.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueGet [int] IsNullOrEmpty = true!");
                return null;
            }
            try
            {
                // Opened read-only. A missing key gives null and the next line throws, so a
                // missing key, a missing value and an access error all come back as null and the
                // caller cannot tell them apart.
                RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(Subkey);
                oResult = regKeyLocalMachine.GetValue(Name);
                regKeyLocalMachine.Close();
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::RegistryValueGet [int] | Subkey: " + Subkey + "Name: " + Name + " | " + e.ToString());
                return null;
            }
            return oResult;
        }
        /// <summary>
        /// Reads the top section of the changelog
        /// </summary>
        /// <param name="message"></param>
        public static void ChangelogTopGet(out string message)
        {
            message = string.Empty;
            try
            {
                var xDoc = new XmlDocument();
                // Clearing the resolver stops the loader from fetching external DTDs or entities
                // the file refers to.
                xDoc.XmlResolver = null;
                // The name is relative, so the file is read from the current directory.
                xDoc.Load("changelog.xml");

                // Takes the first child of the root element named Top. If none exists, the next
                // line throws and the fallback text below is returned. InnerText joins all nested
                // text and drops the markup.
                var xTopNode = xDoc.DocumentElement.SelectSingleNode("Top");
                message = xTopNode.InnerText;
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::ChangelogTopGet error: " +
                              Environment.NewLine + e.ToString());

                // Replaces any partial result so the caller gets a readable message instead of an
                // empty string.
                message = "A problem has been encountered while reading changelog." +
                                                    Environment.NewLine;
            }
        }
        /// <summary>
        /// Works like ChangelogTopGet, including the fallback message, but returns the text of the
        /// root's Full child.
        /// </summary>
        public static void ChangelogFullGet(out string message)
        {
            message = string.Empty;
            try
            {
                var xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load("changelog.xml");

                var xFullNode = xDoc.DocumentElement.SelectSingleNode("Full");
                message = xFullNode.InnerText;
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::ChangelogTopGet error: " +
                              Environment.NewLine + e.ToString());

                message = "A problem has been encountered while reading changelog." +
                                                    Environment.NewLine;
            }
        }
        /// <summary>
        /// Launch CPL
        /// </summary>
        public static void CplLaunch()
        {
            ProcessStartInfo Inf = new ProcessStartInfo();
            Inf.CreateNoWindow = false;
            Inf.UseShellExecute = false;

            bool b64bitOs = Environment.Is64BitOperatingSystem;
            // Chooses the helper by operating system bitness, not process bitness, and looks for
            // it in the parent of the current directory; joy.cpl is its only argument.
            Inf.FileName = b64bitOs ? "..\\controlXp64.exe" : "..\\controlXp32.exe";
            Inf.WindowStyle = ProcessWindowStyle.Hidden;
            Inf.Arguments = "joy.cpl";
            try
            {
                // Disposing right away only releases the handle; the helper keeps running and the
                // method does not wait for it.
                using (Process.Start(Inf))
                {
                    UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Started!");
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Start failed! " + e.ToString());
            }


        }
        /// <summary>
        /// Get Driver MSI product GUID
        /// </summary>
        public static string DriverMsiProductGuidGet()
        {
            // Stays empty when no entry matches or the lookup throws, which
            // DriverPackageRepairViaMsiExecute treats as failure.
            string RETURN_PRODUCT_GUID = string.Empty;
            // Resolve the installation path UninstallString
            string ddRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey DriverPack = hklm.OpenSubKey(ddRegPath))
                    {
                        foreach (string KeyName in DriverPack.GetSubKeyNames())
                        {
                            if (DriverPack.OpenSubKey(KeyName).GetValue("DisplayName") != null &&
                            string.Equals(DriverPack.OpenSubKey(KeyName).GetValue("DisplayName").ToString(), "JALNERIO driver package"))
                            {
                                // Returns the subkey name itself rather than a stored value; the
                                // repair method then requires this name to parse as a GUID.
                                RETURN_PRODUCT_GUID = KeyName;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::DriverMsiProductGuidGet failed! " + e.ToString());
            }


            return RETURN_PRODUCT_GUID;
        }
        /// <summary>
        /// Get Driver MSI local package path
        /// </summary>
        public static string DriverMsiLocalDirGet()
        {
            // S-1-5-18 is the LocalSystem SID, so only registrations stored under that account are
            // searched.
            string user_installer_entry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products";
            // Resolve the installation path LocalPackage
            string ddRegPath = user_installer_entry;
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey UserInstallerRootKey = hklm.OpenSubKey(ddRegPath))
                    {
                        // If the Products key is missing, UserInstallerRootKey is null and this
                        // loop throws into the catch, giving an empty string.
                        foreach (string UserInstallerKeyName in UserInstallerRootKey.GetSubKeyNames())
                        {
                            // Reopens each product by full path from hklm. DisplayName is looked
                            // for one level further down, so every subkey of each product is
                            // checked.
                            using (RegistryKey UserInstallerKey = hklm.OpenSubKey(user_installer_entry + @"\" + UserInstallerKeyName))
                            {
                                foreach (string KeyName in UserInstallerKey.GetSubKeyNames())
                                {
                                    if ((UserInstallerKey.OpenSubKey(KeyName).GetValue("DisplayName") != null) &&
                                        string.Equals(UserInstallerKey.OpenSubKey(KeyName).GetValue("DisplayName").ToString(), "JALNERIO driver package"))
                                    {
                                        // The first match returns at once. A matching entry with
                                        // no LocalPackage value throws and falls into the catch,
                                        // also giving an empty string.
                                        string strLocalPackage = UserInstallerKey.OpenSubKey(KeyName).GetValue("LocalPackage").ToString();
                                        UtilLogger.Log("Util::DriverMsiLocalDirGet local MSI found! ");
                                        return strLocalPackage;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::DriverMsiLocalDirGet failed! " + e.ToString());
                return string.Empty;
            }

            UtilLogger.Log("Util::DriverMsiLocalDirGet local MSI not found! ");
            // An empty string means not found; the catch above returns the same value on error, so
            // callers cannot distinguish the two.
            return string.Empty;
        }
        /// <summary>
        /// Repair Driver package via msiexec
        /// </summary>
        public static bool DriverPackageRepairViaMsiExecute()
        {
            string strProduct_Guid = DriverMsiProductGuidGet();
            // Depends on the Uninstall lookup; no match or an error yields an empty string and the
            // method stops here.
            if (string.IsNullOrEmpty(strProduct_Guid))
            {
                UtilLogger.Log("Util::DriverPackageRepairViaMsiExecute failed! PRODUCT_GUID IsNullOrEmpty");
                return false;
            }
            Guid productGuid;
            // TryParse accepts the key name with or without braces. A matching entry whose key
            // name is not a GUID fails here, before anything is launched.
            if (!Guid.TryParse(strProduct_Guid, out productGuid))
            {
                UtilLogger.Log("Util::DriverPackageRepairViaMsiExecute failed! PRODUCT_GUID invalid");
                return false;
            }

            ProcessStartInfo Inf = new ProcessStartInfo();
            Inf.CreateNoWindow = false;
            Inf.UseShellExecute = false;
            Inf.FileName = "msiexec.exe";
            Inf.WindowStyle = ProcessWindowStyle.Hidden;
            // The "B" format writes the GUID inside braces, and msiexec's /f switch asks Windows
            // Installer to repair that product.
            Inf.Arguments = "/f " + productGuid.ToString("B");
            // This later assignment is the one in effect, so msiexec is launched through the
            // shell.
            Inf.UseShellExecute = true;
            try
            {
                using (Process.Start(Inf))
                {
                    UtilLogger.Log("Util::DriverPackageRepairViaMsiExecute Process.Started!");
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::DriverPackageRepairViaMsiExecute Process.Start failed! " + e.ToString());
                return false;
            }

            // True means msiexec was started, not that the repair succeeded; the method does not
            // wait for it.
            return true;
        }
        /// <summary>
        /// Launch Firmware Manager
        /// </summary>
        public static void FirmwareManagerLaunch()
        {
            ProcessStartInfo Inf = new ProcessStartInfo();
            Inf.CreateNoWindow = false;
            Inf.UseShellExecute = false;
            // FileName is resolved against this process's current directory, and WorkingDirectory
            // makes the child run inside that same fw folder.
            Inf.WorkingDirectory = @"..\fw";
            Inf.FileName = @"..\fw\RalvaTia.exe";
            Inf.WindowStyle = ProcessWindowStyle.Hidden;
            try
            {
                // Fire and forget: disposing only releases the handle.
                using (Process.Start(Inf))
                {
                    UtilLogger.Log("pageUpdate::FirmwareManagerLaunch UtilCommandLineAppLaunch Process.Started!");
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("pageUpdate::FirmwareManagerLaunch UtilCommandLineAppLaunch Process.Start failed! " + e.ToString());
            }
        }

        /// <summary>
        /// Launch Firmware Updater
        /// </summary>
        /// <param name="target">Device target</param>
        /// <param name="IsAutoMode">Automatic mode</param>
        public static bool EufeUpdaterStart(int target, bool IsAutoMode)
        {
            ProcessStartInfo Inf = new ProcessStartInfo();
            Inf.CreateNoWindow = false;
            Inf.UseShellExecute = false;
            Inf.WorkingDirectory = @"..\fw";
            Inf.FileName = @"..\fw\FirmwareUpdaterEufe.exe";
            Inf.WindowStyle = ProcessWindowStyle.Hidden;
            // Arguments are the target number and a mode flag. For example, target 3 in automatic
            // mode gives "3 1" and manual mode gives "3 0".
            Inf.Arguments = target.ToString() + (IsAutoMode ? " 1" : " 0");
            try
            {
                using (Process process = Process.Start(Inf))
                {
                    UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process.Started!");
                    // Blocks the caller for up to 120000 ms, that is two minutes. On timeout the
                    // updater keeps running, only a log line is written, and the method still
                    // returns true. The exit code is never read.
                    if (!process.WaitForExit(120000))
                    {
                        UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process WaitForExit false!");
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process.Start failed! " + e.ToString());
                // The method reports false only when starting the process throws.
                return false;
            }



            return true;
        }
        public static void WheelBaseRecoveryPdfOpen()
        {
            try
            {
                // Opens the PDF by its path in the current directory; any failure to start it,
                // such as a missing file, is only logged.
                Process.Start(System.IO.Directory.GetCurrentDirectory() + @"\Podium_DD_Firmware_Recovery_Instructions.pdf");
            }
            catch (Exception e)
            {
                UtilLogger.Log("pageUpdate::WheelBaseRecoveryPdfOpen failed! " + e.ToString());
            }
        }



        public static void DelayAction(int millisecond, Action action)
        {
            // The timer binds to the dispatcher of the calling thread, so the action runs on that
            // thread and only while it processes messages; call this from the UI thread.
            var timer = new DispatcherTimer();
            // The handler captures the timer and stops it after the first tick, so the action runs
            // only once.
            timer.Tick += delegate
            {
                action.Invoke();
                timer.Stop();
            };

            // For example, DelayAction(500, a) runs a once, about half a second after Start, on
            // the calling thread.
            timer.Interval = TimeSpan.FromMilliseconds(millisecond);
            timer.Start();
        }
        /// <summary>
        /// Convert Object to Byte Array
        /// </summary>
        public static byte[] StructureToByteArray(object obj)
        {
            // Marshal.SizeOf gives the unmanaged layout size, which is the length of the returned
            // array; obj must be a struct or a class with sequential or explicit layout.
            int len = Marshal.SizeOf(obj);

            byte[] arr = new byte[len];

            IntPtr ptr = Marshal.AllocHGlobal(len);

            // Passes false because the fresh block holds no earlier structure whose references
            // would need releasing.
            Marshal.StructureToPtr(obj, ptr, false);

            // Copies the unmanaged bytes out so the block can be freed before returning.
            Marshal.Copy(ptr, arr, 0, len);

            Marshal.FreeHGlobal(ptr);

            return arr;
        }
        /// <summary>
        /// Convert Byte Array to Object
        /// </summary>
        public static void ByteArrayToStructure(byte[] byteArray, ref object obj)
        {
            // The size comes from obj's runtime type, so obj must already hold an instance of the
            // target type, typically a boxed struct; a null obj throws.
            int len = Marshal.SizeOf(obj);

            // byteArray must hold at least len bytes or the copy throws; bytes beyond len are
            // ignored.
            IntPtr i = Marshal.AllocHGlobal(len);

            // create structure from ptr
            Marshal.Copy(byteArray, 0, i, len);

            // Replaces obj with a new instance built from the bytes, so the caller's reference
            // changes.
            obj = Marshal.PtrToStructure(i, obj.GetType());

            // free the allocated memory
            Marshal.FreeHGlobal(i);
        }
        /// <summary>
        /// Convert Byte Array to FS_REG_MOUSE_SETTINGS
        /// </summary>
        public static void ByteArrayToStructure(byte[] byteArray, ref FS_REG_MOUSE_SETTINGS obj)
        {
            // Typed overload, so the caller gets the struct back without casting. It keeps the
            // same length rule: at least Marshal.SizeOf bytes, with any extra bytes ignored.
            int len = Marshal.SizeOf(obj);
            IntPtr i = Marshal.AllocHGlobal(len);
            // create structure from ptr
            Marshal.Copy(byteArray, 0, i, len);
            obj = (FS_REG_MOUSE_SETTINGS)Marshal.PtrToStructure(i, typeof(FS_REG_MOUSE_SETTINGS));
            // free the allocated memory
            Marshal.FreeHGlobal(i);
        }

        /// <summary>
        /// Current Firmware version in Qualified Repository (QR).
        /// </summary>
        /// <param name="tempQrVer"></param>
        /// <returns></returns>
        public static bool EufeQrFirmwareVersionGet(ref JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempQrVer)
        {
            // Becomes true only after a full five-part version has been parsed.
            bool bReturn = false;
            #region ApplicationStart
            try
            {
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.CreateNoWindow = false;
                processInfo.UseShellExecute = false;
                processInfo.FileName = @"..\fw\FirmwareUpdaterEufe.exe";
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The updater gets the fixed argument 241 and no mode flag. The later
                // UseShellExecute = true is the assignment in effect.
                processInfo.Arguments = "241";
                processInfo.UseShellExecute = true;
                using (Process process = Process.Start(processInfo))
                {
                    UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process.Started!");
                    // Waits only 2000 ms, and the registry is read afterwards whether or not the
                    // updater has finished, so a slow run can leave an older stored value or none
                    // at all.
                    if (!process.WaitForExit(2000))
                    {
                        UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process WaitForExit false!");
                    }

                    // GET FwVerQR
                    using (RegistryKey pKeyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                    {
                        string sKeyLocalMachineSubkey = @"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel";
                        using (RegistryKey RegistryKeyFanatecWheel = pKeyLocalMachine.OpenSubKey(sKeyLocalMachineSubkey))
                        {
                            if (RegistryKeyFanatecWheel != null)
                            {
                                object valueEufeFwVerQR = RegistryKeyFanatecWheel.GetValue("EufeFwVerQR");
                                if (valueEufeFwVerQR != null)
                                {
                                    // Trims NUL characters the stored string may carry, then
                                    // splits on dots. For example, "1.2.3.4.0" gives Major 1,
                                    // Minor 2, Patch 3, Revision 4, Status 0 and true. Parts past
                                    // the fifth are ignored, and fewer than five parts leave the
                                    // result false.
                                    string[] fwVer = valueEufeFwVerQR.ToString().Trim('\0').Split('.');
                                    if (fwVer.Length >= 5)
                                    {
                                        // A part that is not a number or exceeds 65535 throws and
                                        // is caught, so the method returns false, but fields
                                        // already assigned stay changed in tempQrVer.
                                        tempQrVer.Major = Convert.ToUInt16(fwVer[0]);
                                        tempQrVer.Minor = Convert.ToUInt16(fwVer[1]);
                                        tempQrVer.Patch = Convert.ToUInt16(fwVer[2]);
                                        tempQrVer.Revision = Convert.ToUInt16(fwVer[3]);
                                        tempQrVer.Status = Convert.ToUInt16(fwVer[4]);
                                        bReturn = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process.Start failed! " + e.ToString());
                return false;
            }
            #endregion ApplicationStart
            return bReturn;
        }
        /// <summary>
        /// Current Firmware version in SW Communication Channel.
        /// </summary>
        /// <param name="tempSwVer"></param>
        /// <param name="IsExtension"></param>
        /// <param name="IsSwVideo"></param>
        /// <returns></returns>
        public static bool EufeSwFirmwareVersionGet(ref JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempSwVer, bool IsExtension, bool IsSwVideo = false)
        {
            UtilLogger.Log("Util::EufeSwFirmwareVersionGet IsExtension: " + IsExtension.ToString()); // Debug Only
            bool bReturn = false;
            #region ApplicationStart
            try
            {
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.CreateNoWindow = false;
                processInfo.UseShellExecute = false;
                processInfo.FileName = @"..\fw\FirmwareUpdaterEufe.exe";
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // IsSwVideo takes precedence over IsExtension. Each branch pairs an updater
                // argument with the registry value read later: "244 0 1" with EufeFwVerVideo,
                // "243" with EufeFwVerSWEXT, and "242" with EufeFwVerSW.
                if (IsSwVideo)
                {
                    processInfo.Arguments = "244 0 1";
                }
                else if (IsExtension)
                {
                    processInfo.Arguments = "243";
                }
                else
                {
                    processInfo.Arguments = "242";
                }
                processInfo.UseShellExecute = true;
                using (Process process = Process.Start(processInfo))
                {
                    UtilLogger.Log("Util::EufeSwFirmwareVersionGet Process.Started!");
                    // As in the QR query, the read follows a 2000 ms wait whether or not the
                    // updater has exited.
                    if (!process.WaitForExit(2000))
                    {
                        UtilLogger.Log("Util::EufeQrFirmwareVersionGet Process WaitForExit false!");
                    }

                    // GET FwVerSW , FwVerSWEXT
                    using (RegistryKey pKeyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                    {
                        string sKeyLocalMachineSubkey = @"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel";
                        using (RegistryKey RegistryKeyFanatecWheel = pKeyLocalMachine.OpenSubKey(sKeyLocalMachineSubkey))
                        {
                            if (RegistryKeyFanatecWheel != null)
                            {
                                object valueEufeFwVerSW = null;
                                // Follows the same precedence as the argument choice above, so the
                                // value read matches the query that was run.
                                if (IsSwVideo)
                                {
                                    valueEufeFwVerSW = RegistryKeyFanatecWheel.GetValue("EufeFwVerVideo");
                                }
                                else if (IsExtension)
                                {
                                    valueEufeFwVerSW = RegistryKeyFanatecWheel.GetValue("EufeFwVerSWEXT");
                                }
                                else
                                {
                                    valueEufeFwVerSW = RegistryKeyFanatecWheel.GetValue("EufeFwVerSW");
                                }

                                if (valueEufeFwVerSW != null)
                                {
                                    // Uses the same parsing rules as EufeQrFirmwareVersionGet:
                                    // NULs are trimmed, at least five dotted parts are required,
                                    // and non-numeric or overflowing parts end in a caught
                                    // exception and false.
                                    string[] fwVer = valueEufeFwVerSW.ToString().Trim('\0').Split('.');
                                    if (fwVer.Length >= 5)
                                    {
                                        tempSwVer.Major = Convert.ToUInt16(fwVer[0]);
                                        tempSwVer.Minor = Convert.ToUInt16(fwVer[1]);
                                        tempSwVer.Patch = Convert.ToUInt16(fwVer[2]);
                                        tempSwVer.Revision = Convert.ToUInt16(fwVer[3]);
                                        tempSwVer.Status = Convert.ToUInt16(fwVer[4]);
                                        
                                        // An all-zero version such as "0.0.0.0.0" is parsed but
                                        // reported as false, and tempSwVer is left holding the
                                        // zeros.
                                        if (
                                            (tempSwVer.Major == 0) &&
                                            (tempSwVer.Minor == 0) &&
                                            (tempSwVer.Patch == 0) &&
                                            (tempSwVer.Revision == 0) &&
                                            (tempSwVer.Status == 0)
                                            )
                                        {
                                            bReturn = false;
                                            UtilLogger.Log("Util::EufeSwFirmwareVersionGet bReturn = false!");
                                        }
                                        else
                                        {
                                            // Any non-zero part, e.g. "0.0.0.0.1", counts as a
                                            // valid version.
                                            bReturn = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UtilLogger.Log("Util::EufeSwFirmwareVersionGet Process.Start failed! " + e.ToString());
                return false;
            }
            #endregion ApplicationStart
            return bReturn;
        }
    }
}
