/*
 * Gathers helpers that wait for or check external processes by name, launch the joystick control
 * panel through a helper executable, detect a second running instance with a named mutex, and show
 * the custom message box and update prompt dialogs modally. Both dialog helpers first consult a
 * registry value and drop the countdown delay when that value is 1. The nested structs hold
 * integer codes for update steps, display instructions and modes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Media;
using System.Threading;



namespace RalvaTia
{
    public class FirmwareManager
    {
        /// <summary>
        /// Step codes run from 0 to 11, and MAX equals the number of steps.
        /// </summary>
        public struct FIRMWARE_UPDATE_STEP
        {
            public static int START                     = 0;

            public static int WHEEL_BASE_UPDATE         = 1;
            public static int CONSOLE_COMPATIBILITY_CHECK= 2;
            public static int CENTER_CALIBRATION        = 3;
            public static int TUNING_MENU_RELOAD        = 4;
            public static int SHIFTER_CALIBRATION       = 5;

            public static int WHEEL_BASE_MOTOR_UPDATE   = 6;
            public static int WHEEL_BASE_MOTOR_CALIBRATION = 7;

            public static int WHEEL_BASE_WQR            = 8;
            public static int WHEEL_RIM_UPDATE          = 9; 
            public static int WHEEL_RIM_MODULE_UPDATE   = 10;
            public static int USB_PEDALS                = 11;

            public static int MAX                       = 12;
        }

        /// <summary>
        /// Code 2 has no name here; MAX is 7, one past the highest code.
        /// </summary>
        public struct DISPLAY_INSTRUCTION
        {
            public static int NONE = 0;
            public static int SCREEN_WHITE = 1;
            public static int SCREEN_WAIT = 3;
            public static int MODE_SWITCH_PS= 4;
            public static int MODE_SWITCH_XB = 5;
            public static int CALIBRATE_SHIFTER = 6;


            public static int MAX = 7;
        }
        /// <summary>
        /// Zero marks a mode that has not been set yet.
        /// </summary>
        public struct MODE_PID
        {
            public static int UNINITIALIZED = 0;
            public static int PC = 1;
            public static int PS = 2;
            public static int XBO = 3;
        }

        /// <summary>
        /// Held in a field so the mutex created by IsCurrentInstanceRunning lives as long as this
        /// object; it stays null when the name already existed.
        /// </summary>
        private Mutex m_SingleInstanceMutex = null;

        public FirmwareManager()
        {
        }

        /// <summary>
        /// Polls once a second, for at most MaxWaitInSeconds checks. Once the process is found it
        /// waits with no timeout until that process exits, so the total time can exceed the limit,
        /// and it returns true only if the process was seen.
        /// </summary>
        public bool UpdaterWait(String ProcessName, int MaxWaitInSeconds = 180)
        {
            Process processExternal = new Process();

            UtilLogger.Log("FirmwareManager::UpdaterWait Checking for " + ProcessName + " in " + MaxWaitInSeconds.ToString() + " seconds...");

            int i = 0;

            // Example: with a limit of 180 and the process found on the third check, break leaves
            // i at 2 and the test below returns true. If it is never found, i ends at 180 and the
            // result is false. A limit of 0 or less skips the loop and returns false at once.
            for (i = 0; i < MaxWaitInSeconds; i++)
            {
                // Wait one second before checking the existance of FWUpdater process.
                // This is necessary so that the user choice isn't checked too quickly! 
                System.Threading.Thread.Sleep(1000);

                // Thread.Sleep above blocks the calling thread for the whole polling period.
                if (Util.UtilProcessFind(ProcessName, ref processExternal))
                {
                    UtilLogger.Log("waiting for " + ProcessName + " exit...");
                    processExternal.WaitForExit();
                    UtilLogger.Log(ProcessName + " exited....");
                    break;
                }
            }

            // Check if max waiting time has reached
            if (MaxWaitInSeconds <= i)
            {
                UtilLogger.Log("FirmwareManager::UpdaterWait Max waiting time for " + ProcessName + " has been reached....");
                return false;
            }

            return true;
        }


        /// <summary>
        /// A single check with no waiting; only the found flag is used, and the filled Process
        /// object is discarded.
        /// </summary>
        public bool IsUpdaterRunning(String ProcessName)
        {
            Process processExternal = new Process();

            bool bIsProcessFound = Util.UtilProcessFind(ProcessName, ref processExternal);
            if (false == bIsProcessFound)
            {
                UtilLogger.Log(ProcessName + " is NOT running....");
                return bIsProcessFound;
            }
            UtilLogger.Log(ProcessName + " is now running....");
            return bIsProcessFound;
        }


        /// <summary>
        /// Starts a helper executable one directory up, chosen by OS bitness, with joy.cpl as its
        /// argument, and does not wait for it to finish.
        /// </summary>
        public void CplLaunch()
        {

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            bool Is64 = Environment.Is64BitOperatingSystem;
            startInfo.FileName = Is64 ? "..\\controlXp64.exe" : "..\\controlXp32.exe";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.Arguments = "joy.cpl";

            try
            {
                // Disposing the Process object only releases its handle; the started program keeps
                // running.
                using (Process exeProcess = Process.Start(startInfo))
                {
                    UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Started!");
                }
            }
            catch (Exception ex)
            {
                // Any start failure, such as a missing executable, is logged and swallowed, so
                // callers get no signal of it.
                UtilLogger.Log("FirmwareManager::CplLaunch UtilCommandLineAppLaunch Process.Start failed! " + ex.ToString());
            }

            return;

        }

        /// <summary>
        /// Returns true when the named mutex already exists. Otherwise it creates the mutex unowned
        /// and keeps it in m_SingleInstanceMutex, so a later call in the same process also returns
        /// true.
        /// </summary>
        public bool IsCurrentInstanceRunning()
        {
            bool bIsRunning = false;
            try
            {
                // Open the mutex instance
                Mutex.OpenExisting("_JALNERIOFWUPDATER_");

                UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning Trying to open mutex (_JALNERIOFWUPDATER_)");
                bIsRunning = true;
            }
            // Name does not exist
            catch (Exception)
            {
                // Create a new instance
                m_SingleInstanceMutex = new Mutex(false, "_JALNERIOFWUPDATER_");
                // Every exception from OpenExisting, not only a missing name, is treated as no
                // instance and leads to creating the mutex.
                UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning No instance found");
                bIsRunning = false;
            }

            if (true == bIsRunning)
                UtilLogger.Log("FirmwareManager::IsCurrentInstanceRunning Instance found, already running");

            return bIsRunning;

        }
        
        

     
        /// <summary>
        /// Returns true only when the dialog closes with DialogResult true, which means the left
        /// button; the single-OK layouts close with false.
        /// </summary>
        public bool CustomMessageBoxShow(Window winOwner, string Header, string Content , int iMessageBoxButton, int iDelayToProceed , int MessageLevel = 0)
        {
            if( IsMessageBoxDelayDisabled() )
            {
                iDelayToProceed = 0;
            }
            
            DlgCustom dlgCustom = new DlgCustom(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel);
            dlgCustom.Owner = winOwner;
            dlgCustom.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Plays before ShowDialog, which blocks until the dialog closes.
            SystemSounds.Exclamation.Play();

            // Show the message box
            if (true == dlgCustom.ShowDialog())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// bSaveTuningMenu is read from the dialog after it closes; it defaults to true and only a
        /// button click changes it, so closing without a button leaves it true.
        /// </summary>
        public bool UpdatePromptShow(Window winOwner, string Header, string Content, int iMessageBoxButton, int iDelayToProceed, out bool bSaveTuningMenu, bool hasMultiTLC, int MessageLevel = 0)
        {
            if( IsMessageBoxDelayDisabled() )
            {
                iDelayToProceed = 0;
            }

            DlgUpdatePrompt dlgUpdatePrompt = null;
            dlgUpdatePrompt = new DlgUpdatePrompt(Header, Content, iMessageBoxButton, iDelayToProceed, MessageLevel, hasMultiTLC);

            dlgUpdatePrompt.Owner = winOwner;
            dlgUpdatePrompt.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            SystemSounds.Exclamation.Play();

            // Show the message box
            bool? ret = dlgUpdatePrompt.ShowDialog();
            // Assigned before either return, so the out parameter is set on both paths.
            bSaveTuningMenu = dlgUpdatePrompt.bReloadTuningMenu;
            if ( true == ret )
            {
                return true;
            }

            return false;
        }

        public void ManualFirmwareUpdateFlagSet( bool bEnable )
        {
            // Stored as 1 or 0 in the ManualFirmwareUpdate value under the application's registry
            // key.
            int iEnable = (bEnable) ? 1 : 0;
            Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "ManualFirmwareUpdate", iEnable);
            UtilLogger.Log("FirmwareManager::ManualFirmwareUpdateFlagSet bEnable=" + bEnable.ToString());
        }

        public bool IsMessageBoxDelayDisabled()
        {
            // Reads the same key written by ManualFirmwareUpdateFlagSet; a missing value comes
            // back as null and means the delay stays enabled.
            object oRet = Util.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "DelayDisabled");
            UtilLogger.Log("FirmwareManager::IsMessageBoxDelayDisabled disabled=" + ((null != oRet) ? oRet.ToString() : null) );
            if ( null == oRet ) return false;

            // Only exactly 1 disables the delay; 0 or any other integer keeps it.
            if ((int) oRet == 1) // If the value is 1, it is disabled!
            {
                return true;
            }

            return false;
        }
    
    }

   
}
