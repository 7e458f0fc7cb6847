/*
 * Coordinates the work around a firmware update. It launches the external updater and
 * control-panel executables, waits for or checks on a process by name, shows the modal prompts
 * used during updates, and reads and writes flags in the application's registry key. The nested
 * structs act as integer enumerations for update steps, display instructions, PID modes and
 * updater targets. The three message-box helpers first consult IsMessageBoxDelayDisabled so a
 * registry flag can remove the countdown, then show the window centred on its owner and turn the
 * outcome into a bool. IsCurrentInstanceRunning detects another instance through a named mutex.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using System.IO;


namespace RalvaTia
{
    public class FirmwareManager
    {
        // Value to determine the update step of the FirmwareManager
        public struct FIRMWARE_UPDATE_STEP
        {
            /// <summary>
            /// Values run from 0 to 14 in order, with MAX one past the last. They are static
            /// fields, not constants, so they cannot be used as switch case labels.
            /// </summary>
            public static int START                         = 0;
            public static int WHEEL_BASE_MOTOR_UPDATE       = 1;
            public static int WHEEL_BASE_UPDATE             = START + 2;
            public static int CONSOLE_COMPATIBILITY_CHECK   = START + 3;
            public static int WHEEL_BASE_MOTOR_CALIBRATION  = START + 4;
            public static int CENTER_CALIBRATION            = START + 5;
            public static int TUNING_MENU_RELOAD            = START + 6;
            public static int SHIFTER_CALIBRATION           = START + 7;
            public static int WHEEL_BASE_WQR                = START + 8;
            public static int WHEEL_RIM_UPDATE              = START + 9;
            public static int WHEEL_RIM_MODULE_UPDATE		= START + 10;
            public static int USB_WHEEL_RIM_UPDATE			= START + 11;
            public static int USB_WHEEL_RIM_VIDEO_UPDATE	= START + 12;
            public static int USB_PEDALS                    = START + 13;
            public static int USB_ADAPTER				    = START + 14;
            public static int MAX                           = START + 15;
        }
        public struct DISPLAY_INSTRUCTION
        {
            /// <summary>
            /// Value 2 is not assigned, and MAX is one past the highest value, 6.
            /// </summary>
            public static int NONE                          = 0;
            public static int SCREEN_WHITE                  = 1;
            public static int SCREEN_WAIT                   = 3;
            public static int MODE_SWITCH_PS                = 4;
            public static int MODE_SWITCH_XB                = 5;
            public static int CALIBRATE_SHIFTER             = 6;
            
            public static int MAX                           = 7;
        }
        public struct MODE_PID
        {
            /// <summary>
            /// MAX is 5, equal to PC_USB_SW_BENTLEY rather than one past it.
            /// FSContainerDevice.DeviceModeGet returns PC, PS, XBO, PC_USB_SW or PC_USB_SW_BENTLEY.
            /// </summary>
            public static int UNINITIALIZED = 0;
            public static int PC            = 1;
            public static int PS            = 2;
            public static int XBO           = 3;
            public static int PC_USB_SW     = 4;    // USB STEERING WHEEL EXTERNAL YOKE
            public static int PC_USB_SW_BENTLEY = 5;// USB STEERING WHEEL INTERNAL YOKE
            
            public static int MAX           = 5;
        }

        public struct EUFE_TARGET
        {
            /// <summary>
            /// EufeUpdaterStart passes the target value as the first command-line argument.
            /// </summary>
            public static int UNINITIALIZED = 0;
            public static int WB            = 1;    // WHEEL BASE
            public static int QR            = 2;    // QUICK RELEASE
            public static int SW            = 3;    // USB STEERING WHEEL BASE INTERNAL YOKE/ EXTERNAL YOKE
            public static int SW_EXT        = 4;    // RESERVED
            public static int MAX           = 5;
        }

        /// <summary>
        /// Set only when IsCurrentInstanceRunning creates the named mutex. Holding the reference
        /// keeps the mutex object alive for as long as this manager exists, and its name is what
        /// another instance finds through OpenExisting.
        /// </summary>
        private Mutex m_SingleInstanceMutex;

        public FirmwareManager()
        {

        }

        public bool UpdaterWait(string ProcessName, int MaxWaitInSeconds = 60)
        {
            Process Updater = new Process();

            UtilLogger.Log("FirmwareManager::UpdaterWait Checking for " + ProcessName + " in " + MaxWaitInSeconds + " seconds...", false);

            // Checks once per second and sleeps before each check, so the first check comes after
            // one second; with the default of 60 it gives up after about 60 seconds. Once the
            // process is found, WaitForExit blocks with no timeout, and the whole call blocks the
            // calling thread.
            int i = 0;
            for (; i < MaxWaitInSeconds; i++)
            {
                System.Threading.Thread.Sleep(1000);
                if (true == Util.UtilProcessFind(ProcessName, ref Updater)) // TRUE if the process has been found
                {
                    UtilLogger.Log("waiting for " + ProcessName + " exit...", false);
                    Updater.WaitForExit();
                    UtilLogger.Log(ProcessName + " exited....", false);
                    break;
                }
            }

            // i reaches MaxWaitInSeconds only when the loop never broke. A MaxWaitInSeconds of 0
            // or less skips the loop and returns false at once.
            if (i >= MaxWaitInSeconds)
            {
                UtilLogger.Log("FirmwareManager::UpdaterWait Max waiting time for " + ProcessName + " has been reached....", false);

                return false;
            }

            return true;
        }

        public bool IsUpdaterRunning(string ProcessName)
        {
            Process Updater = new Process();
            // A single immediate check, unlike UpdaterWait; the result is only logged and
            // returned.
            bool UpdaterIsFound = Util.UtilProcessFind(ProcessName, ref Updater); ;

            if (false == UpdaterIsFound)
            {
                UtilLogger.Log(ProcessName + " is NOT running....", false);

                return UpdaterIsFound;
            }

            UtilLogger.Log(ProcessName + " is now running....", false);

            return UpdaterIsFound;
        }

        public void CplLaunch()
        {
            ProcessStartInfo controlJoyProp = new ProcessStartInfo();
            controlJoyProp.CreateNoWindow = false;
            controlJoyProp.UseShellExecute = false;
            controlJoyProp.WindowStyle = ProcessWindowStyle.Hidden;

            bool is64bit = Environment.Is64BitOperatingSystem;

            // Because UseShellExecute is false, the relative path resolves against the current
            // working directory; joy.cpl is passed as the helper's argument.
            controlJoyProp.FileName = (is64bit) ? "..\\controlXp64.exe" : "..\\controlXp32.exe";
            controlJoyProp.Arguments = "joy.cpl";

            try
            {
                // Disposing the Process object only releases its handle; the launched program
                // keeps running and is not waited for.
                using (Process UpdaterExe = Process.Start(controlJoyProp))
                {
                    UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Started!", false);
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Start failed! " + ex.ToString(), false);
            }            
        }

        public void CplV2Launch()
        {
            ProcessStartInfo controlJoyProp = new ProcessStartInfo();
            controlJoyProp.CreateNoWindow = false;
            controlJoyProp.UseShellExecute = false;
            controlJoyProp.WindowStyle = ProcessWindowStyle.Hidden;
            String filename = "..\\ui\\FendaTor.exe";
            // Tries the first UI path, then the second, and if neither exists it logs and returns
            // without launching anything.
            if (File.Exists(filename))
            {
                controlJoyProp.FileName = filename;
            }
            else
            {
                filename = "..\\..\\JalnerioUI\\UI\\Jalnerio.exe";
                if (File.Exists(filename))
                {
                    controlJoyProp.FileName = filename;
                }
                else
                {
                    UtilLogger.Log("FirmwareManager::CplV2Launch(): cannot find UI EXE!", false);
                    return;
                }
            }
            
            
            try
            {
                using (Process UpdaterExe = Process.Start(controlJoyProp))
                {
                    UtilLogger.Log("FirmwareManager::CplV2Launch UtilCommandLineAppLaunch Process.Started!", false);
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FirmwareManager::CplV2Launch UtilCommandLineAppLaunch Process.Start failed! " + ex.ToString(), false);
            }            
        }


        public Boolean EufeUpdaterStart(int target, Boolean IsAutoMode, Boolean IsUsbSteeringWheel = false)
        {
            /*
            * @param[in] args[1] target int 
            * @param[in] args[2] IsAutoMode int
            */
            ProcessStartInfo startinfo = new ProcessStartInfo();
            startinfo.CreateNoWindow = false;
            startinfo.UseShellExecute = false;
            startinfo.FileName = "FirmwareUpdaterEufe.exe";
            startinfo.WindowStyle = ProcessWindowStyle.Hidden;

            // The arguments are the target, the auto flag and the USB flag as space-separated
            // numbers. For example, target WB (1) in auto mode for a non-USB wheel gives "1 1 0".
            startinfo.Arguments = target + ((IsAutoMode==true)? " 1": " 0") + ((IsUsbSteeringWheel == true) ? " 1" : " 0");

            try
            {
                // Returns as soon as the process starts and does not wait for the updater to
                // finish; UpdaterWait can poll for it by process name.
                using (Process UpdaterExe = Process.Start(startinfo))
                {
                    UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process.Started!", false);
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FirmwareManager::EufeUpdaterStart Process.Start failed! " + ex.ToString(), false);

                return false;
            }

            return true;

        }


        public Boolean IsCurrentInstanceRunning()
        {
            try
            {
                // If the named mutex already exists, another instance holds it and the method
                // returns true. Any exception from OpenExisting, not only not-found, leads to
                // creating the mutex and returning false.
                Mutex.OpenExisting("_JALNERIOFWUPDATER_");
                UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning Trying to open mutex (_JALNERIOFWUPDATER_)", false);
            }
            catch (Exception ex)
            {
                // initiallyOwned is false because detection relies on the name existing, not on
                // who owns the mutex.
                m_SingleInstanceMutex = new Mutex(false, "_JALNERIOFWUPDATER_");
                UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning(): No instance found. " + ex.ToString(), false);
                return false;
            }

            UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning Instance found, already running", false);
            return true;
        }

        public bool CustomMessageBoxShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel, ref bool IsXCancelButtonPressed)
        {
            // A DelayDisabled registry value of 1 removes the countdown for every prompt shown
            // through this helper.
            if(true == IsMessageBoxDelayDisabled())
                iDelayToProceed = 0;
            
            DlgCustom dlgCustom = null;

            dlgCustom = new DlgCustom(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel);

            dlgCustom.Owner = winOwner;
            dlgCustom.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // The sound plays before the modal call, which blocks until the dialog closes.
            System.Media.SystemSounds.Exclamation.Play();
            bool? Result = dlgCustom.ShowDialog();

            //check if OK or CANCEL were pressed due to the DialogResult property
            IsXCancelButtonPressed = dlgCustom.IsXCancelButtonPressed;

            // True only when the left button set DialogResult true. The right button and a frame
            // close both give false, and the ref flag tells them apart: false after a button, true
            // after a frame close.
            if (true == Result)
                return true;
            else
                return false;
        }

        public bool UpdatePromptShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, out bool bSaveTuningMenu, bool hasMultiTLC, bool bFanWarningShow,  int MessageLevel, bool bShowTuningMenuReload = true)
        {
            if (true == IsMessageBoxDelayDisabled())
                iDelayToProceed = 0;

            DlgUpdatePrompt dlgCustom   = null;
            dlgCustom                   = new DlgUpdatePrompt(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel, hasMultiTLC, bFanWarningShow, bShowTuningMenuReload);
           
            dlgCustom.Owner         = winOwner;
            dlgCustom.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            System.Media.SystemSounds.Exclamation.Play();
            bool? Result = dlgCustom.ShowDialog();

            // Copied however the dialog was closed, so it is set even when Result is false.
            bSaveTuningMenu = dlgCustom.bReloadTuningMenu;

            if (true == Result)
                return true;
            else
                return false;
        }

        public Boolean TopChangelogMessageBoxShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel = 0)
        {
            if (true == IsMessageBoxDelayDisabled())
                iDelayToProceed = 0;


            DlgCustom dlgCustom = new DlgCustom(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel);

            dlgCustom.Owner = winOwner;
            dlgCustom.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            System.Media.SystemSounds.Exclamation.Play();
            // DialogResult is ignored here and either button counts as accepted. With the
            // CHANGELOG layout its single OK button returns true, and only closing the window
            // another way returns false.
            dlgCustom.ShowDialog();

            //check if OK or CANCEL were pressed due to the DialogResult property
            if (true == dlgCustom.IsXCancelButtonPressed)
                return false;

            return true;
        }
        public void ManualFirmwareUpdateFlagSet(bool bEnable)
        {
            // The flag is stored as a DWORD, 1 or 0, in the application's registry key.
            int value = (true == bEnable) ? 1 : 0;
            Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "ManualFirmwareUpdate", value, Microsoft.Win32.RegistryValueKind.DWord);
            UtilLogger.Log("FirmwareManager::ManualFirmwareUpdateFlagSet bEnable=" + bEnable, false);
        }

        public void FirmwareDowngradeLevelSet(int level)
        {
            // Written as a DWORD exactly as given, with no range check.
            Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "DowngradeLevel", level, Microsoft.Win32.RegistryValueKind.DWord);
            UtilLogger.Log("FirmwareManager::FirmwareDowngradeLevelSet FirmwareDowngradeLevelSet=" + level, false);
        }
        public void UsbAdapterModeSet(int PID)
        {
            Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "UsbAdapterMode", PID, Microsoft.Win32.RegistryValueKind.DWord);
            UtilLogger.Log("FirmwareManager::UsbAdapterModeSet UsbAdapterMode=" + PID, false);
        }

        public void BentleyVideoFilePathSet(String path)
        {
            Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "VideoFile", path, Microsoft.Win32.RegistryValueKind.String);
            UtilLogger.Log("FirmwareManager::BentleyVideoFilePathSet path=" + path, false);
        }
        public bool IsMessageBoxDelayDisabled()
        {
            object objValue = Util.RegistryValueGet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "DelayDisabled");

            UtilLogger.Log("FirmwareManager::IsMessageBoxDelayDisabled disabled=" + objValue, false);

            if (null == objValue)
                return false;

            // The unboxing cast needs the stored object to be an int, and any other type throws
            // InvalidCastException. Any integer other than 1 returns false.
            if((int)objValue == 1)
            {
                return true;
            }

            return false;

        }

        public bool IsManualUpdateEnableOnStartup()
        {
            object objValue = Util.RegistryValueGet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "IsManualUpdateEnableOnStartup");

            UtilLogger.Log("FirmwareManager::IsManualUpdateEnableOnStartup objValue=" + objValue, false);

            if (null == objValue)
                return false;

            // Same rules as IsMessageBoxDelayDisabled: a missing value gives false, and only 1
            // gives true.
            if ((int)objValue == 1)
            {
                return true;
            }

            return false;

        }

        public void ManualUpdateDisableOnStartup()
        {
            // Writes 0, so IsManualUpdateEnableOnStartup returns false afterwards.
            Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "IsManualUpdateEnableOnStartup", 0, Microsoft.Win32.RegistryValueKind.DWord);
        }

        public void MessageTMV2Show(Window winOwner)
        {
            Boolean IsXCancelButtonPressed = false;
            String msg;
            msg =   "■ After this firmware update the tuning menu will be in a new \"Standard Mode\" which limits the functionality to only the most essential settings." + Environment.NewLine + Environment.NewLine;
            msg +=  "■ With the following button combination you will be able to switch to \"Advanced Mode\" which will give you access to all settings like usual." + Environment.NewLine + Environment.NewLine;
            msg +=  "1. Go into the tuning menu by pressing the tuning menu button." + Environment.NewLine + Environment.NewLine;
            msg +=  "2. While in the tuning menu: Press and hold the tuning menu button for 3 seconds (Info on wheel display is blinking during the change)." + Environment.NewLine + Environment.NewLine;
            msg +=  "3. Release the tuning menu button after the display indicates the mode was changed (Info on wheel display stopped blinking)." + Environment.NewLine + Environment.NewLine;
            msg +=  "4. Now you've switched the mode. The same process also switches back to standard mode if you prefer it simplified." + Environment.NewLine + Environment.NewLine;

            // A single OK button with no delay and level 0; neither the result nor the close flag
            // is used.
            CustomMessageBoxShow(winOwner, "Note:", msg, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);
        }

        public void DowngradeWarningShow(Window winOwner)
        {
            DlgDowngradeWarning dlgDowngradeWarning = new DlgDowngradeWarning();
            dlgDowngradeWarning.Owner = winOwner;
            dlgDowngradeWarning.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            System.Media.SystemSounds.Exclamation.Play();
            // The dialog's result is neither checked nor returned.
            dlgDowngradeWarning.ShowDialog();
        
        }
    }
}
