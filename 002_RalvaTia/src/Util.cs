using System;
using System.Xml;
using System.Diagnostics;
using Microsoft.Win32;

namespace RalvaTia 
{
    public static class Util
    {
        public static int DriverVersionGet()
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
            return Value - 10;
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
        /// Writes a DWORD under HKLM, which needs write access to that key. A missing subkey is not
        /// created: the null key throws, and the exception is logged and swallowed.
        /// </summary>
        public static void RegistryValueSet(string Subkey, string Name, int Value)
        {
            if (String.IsNullOrEmpty(Subkey) || String.IsNullOrEmpty(Name))
            {
                UtilLogger.Log("Util::RegistryValueSet [int] IsNullOrEmpty = true!");
                return;
            }

            try
            {
                RegistryKey regPath = Registry.LocalMachine.OpenSubKey(Subkey, true);
                regPath.SetValue(Name, Value, RegistryValueKind.DWord);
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
    }
}
