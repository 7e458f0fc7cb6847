/*
 * Acts as the bindable view model for the side panel, raising PropertyChanged so the view can
 * follow device visibility, highlights, product pictures, firmware versions and command state.
 * Device state is read from the static device slots on MainWindow (wheel base, USB pedals, USB
 * shifter, USB handbrake) whenever SetVisibilities or one of the Copy... methods is called, and
 * most of these end by asking the window to redraw its main content. The pedal and shifter options
 * are persisted in application settings, and SetVisibilities may overwrite them depending on the
 * connected hardware. Two worker threads run beside the UI: a polling loop that keeps the tray-app
 * start button's enabled state current, and a log-collection thread that disables controls while
 * it runs.
 */
using FendaTor.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Input;

using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace FendaTor
{
    public class FSSidePanel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set and cleared inside TrayAppWhatchingThread, so it is true only while the polling loop
        /// runs; StartTrayAppThread and StopTrayAppThread read it to decide whether to act.
        /// </summary>
        private bool m_TrayAppThreadRunning;
        /// <summary>
        /// Stop request polled by the watcher loop; the loop exits on the next pass after this
        /// becomes true and then resets it to false so the loop can be started again.
        /// </summary>
        private bool m_StopTrayAppThread;

        // Storage for public members
        private ICommand m_CmdShifterChecked;
        private ICommand m_CmdPedalsChecked;
        private ICommand m_CmdCollectLogs;
        private ICommand m_CmdStartTrayApp;
        private bool m_WheelBaseVisibility;
        private bool m_SteeringWheelVisibility;
        private bool m_WbPedalsVisibility;
        private bool m_WbShifterVisibility;
        private bool m_UsbPedalsVisibility;
        private bool m_UsbShifterVisibility;
        private bool m_UsbHandbrakeVisibility;
        private bool m_ForceFeedbackTestVisibility;
        private bool m_FullForceTestVisibility;
        private bool m_TuningMenuVisibility;
        private bool m_IsShownTabsVisible;
        private bool m_IsWheelBaseHighlight;
        private bool m_IsSteeringWheelHighlight;
        private bool m_IsPedalsHighlight;
        private bool m_IsUsbPedalsHighlight;
        private bool m_IsShifterHighlight;
        private bool m_IsUsbShifterHighlight;
        private bool m_IsUsbHandbrakeHighlight;
        private bool m_IsForceFeedbackTestHighlight;
        private bool m_IsTuningMenuHighlight;
        private bool m_IsFirmwareUpdatHighlight;
        private bool m_IsLinksHighlight;
        private bool m_IsSettingsHighlight;
        private bool m_IsHelpHighlight;

        private string m_PicWheelBase;
        private string m_PicWheelRim;
        private string m_PicPedals;
        private string m_PicShifter;
        private string m_PicHandbrake;
        private string m_PicPedalsUsb;
        private string m_PicShifterUsb;

        private string m_WheelBaseMode;
        private bool m_WheelBaseModeVisible;

        /// <summary>
        /// ShowFWUpdateHintCheck reads the driver-hint flag and suppresses the wheel base firmware
        /// hint while it is set.
        /// </summary>
        private bool m_ShowDriverUpdateHint;
        private bool m_ShowFWUpdateHint;

        private string m_FirmwareVersionWheelBase;
        private string m_FirmwareVersionWheelBaseMotor;
        private string m_FirmwareVersionWheelBaseWQR;
        private string m_FirmwareVersionWheelRim;
        private string m_FirmwareVersionWheelRimButtonModule;
        private string m_FirmwareVersionPedals;
        private string m_FirmwareVersionUsbPedals;
        private string m_FirmwareVersionUsbShifter;
        private string m_FirmwareVersionUsbHandbrake;
        private bool m_IsWheelBaseMotorFirmwareUpdateCapable;
        private bool m_IsWheelRimFirmwareUpdateCapable;
        private bool m_IsWheelRimButtonModuleConnected;
        private bool m_IsWheelBaseWQRFirmwareUpdateCapable;
        private bool m_IsPedalsConnectedViaUsb;
        private bool m_IsTrayAppInstalled;
        private bool m_StartTrayAppEnabled;
        private bool m_IsPedalsToggleEnabled;
        private bool m_IsShifterToggleEnabled;

        // Definition of an event to which child elements can subscribe
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Window whose UpdateGuiMainContent and MainContentShifterSet are called after state
        /// changes; the device objects themselves are read through the static
        /// MainWindow.m_device... fields, not through this reference.
        /// </summary>
        public MainWindow m_MainWindow;

        //
        // Constructor
        //
        public FSSidePanel(MainWindow MainWindow)
            : this()
        {
            // The chained private constructor has already created the commands and loaded the
            // pedal and shifter options by this point; the window is stored last, so nothing that
            // calls UpdateGuiMainContent may run before this assignment.
            m_MainWindow = MainWindow;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter below notifies
        /// under its own name without passing a string; with no subscribers the null-conditional
        /// skips the call.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These start true so the controls and the log button are usable before EnableControls or
        /// DisableControls has been called.
        /// </summary>
        private bool m_IsControlsEnabled = true;
        private bool m_IsControlsNoDeviceEnabled = true;
        private bool m_CollectLogsEnabled = true;

        // Constructor
        private FSSidePanel()
        {
            //
            // Create instances of ICommand - for MVVM
            //
            CmdShifterChecked = new FSUiCommandRelay(param => this.PrivateShifterChecked());
            // Each relay ignores its parameter and forwards to the matching private handler; the
            // view binds to the command properties, not to the handlers.
            CmdPedalsChecked = new FSUiCommandRelay(param => this.PrivatePedalsChecked());
            CmdCollectLogs = new FSUiCommandRelay(param => this.PrivateCollectLogs());
            CmdStartTrayApp = new FSUiCommandRelay(param => this.PrivateStartTrayApp());

            // check and save IsChecked status for WbPedals and WbShifter in temporary member variable (will be updated on device change)
            WbPedalsVisibility = Properties.Settings.Default.ShowPedals;
            // Reading the settings here only seeds the values; the first SetVisibilities call can
            // still override them from hardware state.
            WbShifterVisibility = Properties.Settings.Default.ShowShifter;
        }

        /// <summary>
        /// Builds the tray-app folder as the parent of the current working directory plus app\;
        /// e.g. a current directory of C:\A\B gives C:\A\app\, with a trailing separator so callers
        /// can append a file name directly.
        /// </summary>
        private string PrivateGetTrayAppDirectory()
        {
            // GetCurrentDirectory() output: with debugger: "..... \ JalnerioTuningUtility.net \FendaTor\JalnerioDashboard\bin\Debug"
            // GetCurrentDirectory() output: wo debuger:    "C:\Program Files(x86)\Jalnerio\JalnerioTuningUtility\app"
            // in every case, the app needs to be in the parent directory in a subdirectory "app"

            string strDirApp = Directory.GetCurrentDirectory();
            // Only the last backslash counts, so exactly one directory level is stripped.
            int nLastBackSlash = strDirApp.LastIndexOf('\\');
            // An index of -1 (no backslash) or 0 leaves no parent folder to build on, so an empty
            // string is returned instead.
            if ((nLastBackSlash <= 0) || (strDirApp.Length <= nLastBackSlash))
            {
                return "";
            }
            return (strDirApp.Substring(0, nLastBackSlash) + "\\app\\");
        }

        /// <summary>
        /// Checks the file system on every call, unlike the cached IsTrayAppInstalled property that
        /// the watcher loop reads.
        /// </summary>
        public bool GetTrayAppInstalled()
        {
            return (File.Exists(PrivateGetTrayAppDirectory() + "JalnerioApp.exe"));
        }
        /// <summary>
        /// Matches any running process with that name on the local machine, regardless of the
        /// folder it was started from; the name is given without the .exe extension, as
        /// GetProcessesByName expects.
        /// </summary>
        public bool GetTrayAppRunning()
        {
            return (Process.GetProcessesByName("JalnerioApp").Length > 0);
        }
        /// <summary>
        /// Starts the polling loop unless it is already marked running. The new thread is a
        /// foreground thread, so the runtime keeps the process alive while the loop runs;
        /// StopTrayAppThread has to be called before shutdown.
        /// </summary>
        public void StartTrayAppThread()
        {
            if (!m_TrayAppThreadRunning)
            {
                Thread trayAppThread = new Thread(() => TrayAppWhatchingThread());
                trayAppThread.Start();
            }
        }
        /// <summary>
        /// Only raises the stop request; the loop notices it within about one 500 ms sleep and the
        /// thread then ends by itself. Calling this when no loop is running does nothing.
        /// </summary>
        public void StopTrayAppThread()
        {
            if (m_TrayAppThreadRunning)
            {
                m_StopTrayAppThread = true;
            }
        }
        /// <summary>
        /// Polls twice a second and republishes StartTrayAppEnabled, so the start button is
        /// disabled once the tray app is running and enabled again after it exits.
        /// IsTrayAppInstalled is the cached value from the last SetVisibilities call; only the
        /// running state is re-queried here.
        /// </summary>
        private void TrayAppWhatchingThread()
        {
            if (!m_TrayAppThreadRunning)
            {
                m_TrayAppThreadRunning = true;
                while (!m_StopTrayAppThread)
                {
                    StartTrayAppEnabled = (IsTrayAppInstalled && !GetTrayAppRunning());
                    Thread.Sleep(500);
                }
                // Both flags are reset on exit so a later StartTrayAppThread call starts a fresh
                // loop instead of one that would stop at once.
                m_StopTrayAppThread = false;
                m_TrayAppThreadRunning = false;
            }
        }

        /// <summary>
        /// Re-checks installation and running state live rather than relying on
        /// StartTrayAppEnabled, which may be up to 500 ms old. Nothing is started when the
        /// executable is missing or a process of that name already runs.
        /// </summary>
        private void PrivateStartTrayApp()
        {
            bool isTrayAppInstalled = GetTrayAppInstalled();
            bool isTrayAppRunning = GetTrayAppRunning();

            if (isTrayAppInstalled && !isTrayAppRunning)
            {
                Process trayAppProcess = new Process();

                string trayAppDirectory = PrivateGetTrayAppDirectory();
                trayAppProcess.StartInfo.FileName = trayAppDirectory + "JalnerioApp.exe";
                // The working directory is the tray-app folder, so the started program resolves
                // relative paths from its own location rather than from this program's current
                // directory.
                trayAppProcess.StartInfo.WorkingDirectory = trayAppDirectory;

                trayAppProcess.Start();
            }
        }

        /////////////////////////////////////////////////////////////////
        // Visibility is changed via a device change event
        // But the change of the user option has an immediate effect on the visibility
        // You have to acknowledge that the change of the user option must not take effect at device change
        public void SaveShifterVisibilityDefault(bool Value)
        {
            // Updates the bound property first and then persists the same value, so the view and
            // the stored setting agree; Save writes the settings out immediately.
            WbShifterVisibility = Value;
            Properties.Settings.Default.ShowShifter = WbShifterVisibility;
            Properties.Settings.Default.Save();
        }

        public void SavePedalsVisibilityDefault(bool Value)
        {
            // Same sequence as SaveShifterVisibilityDefault, for the pedals option.
            WbPedalsVisibility = Value;
            Properties.Settings.Default.ShowPedals = WbPedalsVisibility;
            Properties.Settings.Default.Save();
        }

        // Shifter-Checkbox checked: Change visibility of shifter and save new state in settings
        private void PrivateShifterChecked()
        {
            // Visibility to temporary member variable WbShifterVisibility
            // If shifter input (in first or second connectivity mode) is set, then request shifter display
            // If shifter input is not set, then don't show the shifter, but save WbShifterVisibility in member variable instead

            if (MainWindow.m_device != null && MainWindow.m_device.IsShifterInputSet())
            {
                // Notify MainWindow about new shifter state
                m_MainWindow.MainContentShifterSet();
            }
            else
            {
                /////////////////////////////////////////////////////////////////
                // Visibility is changed via a device change event
                // But the change of the user option has an immediate effect on the visibility
                // - You have to acknowledge that the change of the user option must not take effect at device change.
                // - The space reserved for the shifter below the wheel base can be occupied by other devices, 
                //   but the wheel base may not be obscured by the user option for the shifter (or other wheel 
                //   base peripherals such as this) even when this is checked.
                //   Therefore the wheel base will centered per script.
                //   (also see VebBinding.m_Binding.DeviceChanged and XAML.WheelBaseImage Row="1"

                WbShifterVisibility = !Properties.Settings.Default.ShowShifter;

                // Save new shifter state
                Properties.Settings.Default.ShowShifter = WbShifterVisibility;
                // The toggle starts from the stored setting, not from WbShifterVisibility, because
                // SetVisibilities may have forced the visibility off; e.g. with ShowShifter true
                // while a USB shifter hides the wheel base shifter, a click stores false. When the
                // device reports a shifter input, this branch is skipped and the setting stays
                // unchanged.
                Properties.Settings.Default.Save();
            }

            // Both branches end here so the main content is redrawn.
            m_MainWindow.UpdateGuiMainContent();
        }

        // Pedals-Checkbox checked: Change visibility of pedals and save new state in settings
        // Sequence after checkbox clicked:
        // - Function called
        // - Checkbox variable ist toggled(requesting new pedal checked status)
        // - GUI ist refreshed (with not changed pedals visibility)
        private void PrivatePedalsChecked()
        {
            // As with the shifter, the new value is the inverse of the stored ShowPedals setting;
            // e.g. stored true gives WbPedalsVisibility false, which is then saved.
            WbPedalsVisibility = !Properties.Settings.Default.ShowPedals; // Visibility to temporary member variable WbPedalsVisibility

            // Save new pedals state
            Properties.Settings.Default.ShowPedals = WbPedalsVisibility;
            Properties.Settings.Default.Save();

            // The redraw comes after the save, so the main content reads the updated option.
            m_MainWindow.UpdateGuiMainContent();
        }

        /////////////////////////////////////////////////////////////////
        // Visibility is changed via a device change event
        // But the change of the user option has an immediate effect on the visibility
        // You have to acknowledge that the change of the user option must not take effect at device change
        public void SetVisibilities()
        {
            // Recomputes every panel flag from scratch: visibilities are first cleared to a
            // baseline, then each connected device switches its parts on, and later blocks may
            // override earlier ones, so the order of the blocks below matters.
            WheelBaseVisibility = false;
            SteeringWheelVisibility = false;

            WbShifterVisibility = false;
            WbPedalsVisibility = Properties.Settings.Default.ShowPedals;
            // USB pedals are shown only when that device object exists and its SDK reports a USB
            // connection.
            UsbPedalsVisibility = ((MainWindow.m_deviceUsbPedals != null) ? MainWindow.m_deviceUsbPedals.Sdk.IsPedalsConnectedViaUsb : false);

            ForceFeedbackTestVisibility = false;
            FullForceTestVisibility = false;
            // If a wheel base is connected, then always show shifter and pedals of this wheel base
            if (MainWindow.m_device != null)
            {
                // Wheel base and rim are shown together, both driven by the single
                // IsWheelBaseConnected flag.
                WheelBaseVisibility = MainWindow.m_device.Sdk.IsWheelBaseConnected;
                SteeringWheelVisibility = MainWindow.m_device.Sdk.IsWheelBaseConnected;
                // This value is replaced further down by either the USB-shifter branch or the
                // stored ShowShifter option.
                WbShifterVisibility = !MainWindow.m_device.Sdk.IsShifterConnectedViaUsb;
                TuningMenuVisibility = MainWindow.m_device.Sdk.HasWheelBaseTuningMenu;
                WheelBaseModeVisible = true;
                // A zero native handle for the full-force command selects the basic force feedback
                // test; a non-zero handle, or a base that is not connected, selects the full-force
                // test instead. The two flags are set opposite to each other in both branches.
                if (MainWindow.m_device.Sdk.IsWheelBaseConnected && MainWindow.m_device.Sdk.InterfaceCmdWheelFullForce == IntPtr.Zero)
                {
                    ForceFeedbackTestVisibility = true;
                    FullForceTestVisibility = false;
                }
                else
                {
                    ForceFeedbackTestVisibility = false;
                    FullForceTestVisibility = true;
                }

                // When the wheel base does not allow the pedal toggle, the user option is
                // overwritten and persisted: ShowPedals becomes the inverse of
                // IsPedalsConnectedViaUsb, e.g. USB-connected pedals give false and wheel-base
                // pedals give true.
                IsPedalsToggleEnabled = MainWindow.m_device.Sdk.IsPedalsToggleEnabled;
                if (!IsPedalsToggleEnabled)
                {
                    Properties.Settings.Default.ShowPedals = !MainWindow.m_device.Sdk.IsPedalsConnectedViaUsb;
                    Properties.Settings.Default.Save();
                    WbPedalsVisibility = Properties.Settings.Default.ShowPedals;
                }
            }

            // If USB pedals are available then show USB pedals instead of the pedals of the wheel base
            if (((MainWindow.m_deviceUsbPedals != null)) && (IsPedalsToggleEnabled))
            {
                // A USB pedals device takes the place of the wheel base pedals and the toggle is
                // switched off. When m_device is null, IsPedalsToggleEnabled was not assigned
                // above, so this test uses the value left from an earlier call.
                WbPedalsVisibility = false;
                IsPedalsToggleEnabled = false;
            }

            // A USB shifter hides the wheel base shifter and disables its toggle; without one, the
            // stored ShowShifter option decides and the toggle is available.
            if (MainWindow.m_deviceUsbShifter != null)
            {
                UsbShifterVisibility = MainWindow.m_deviceUsbShifter.Sdk.IsShifterConnectedViaUsb;
                WbShifterVisibility = false;     // No wheel base shifter display
                IsShifterToggleEnabled = false;
            }
            else
            {
                UsbShifterVisibility = false;    // Always False, because there is no hardware change
                WbShifterVisibility = Properties.Settings.Default.ShowShifter;
                IsShifterToggleEnabled = true;
            }

            // If USB Handbrake is available then show USB Handbrake
            if (MainWindow.m_deviceUsbHandbrake != null)
            {
                // Handbrake visibility depends only on the USB handbrake device; no wheel base
                // flag affects it.
                UsbHandbrakeVisibility = MainWindow.m_deviceUsbHandbrake.Sdk.IsHandbrakeConnectedViaUsb;
            }
            else
            {
                UsbHandbrakeVisibility = false;
            }

            //
            // Default display (if no common wheel base is connected)
            //
            if (MainWindow.m_device == null)
            {
                //
                // All the wheel base-specific function panels are hidden
                //
                WbPedalsVisibility = false;
                // These overrides run after the device blocks, so without a wheel base the pedal
                // and shifter options from settings have no effect even when they are true.
                WbShifterVisibility = false;
                ForceFeedbackTestVisibility = false;
                TuningMenuVisibility = false;
                WheelBaseModeVisible = false;
                // The firmware capability flags are cleared as well, so capabilities of a
                // disconnected wheel base are not shown.
                WheelFirmwareUpdateCapabilitiesSetOff();
            }
            else
            {
                TuningMenuVisibility = MainWindow.m_device.Sdk.HasWheelBaseTuningMenu;
            }

            // Tabcontrol (upper part of the window) shows tabs "Shifter" and/or "Pedals"
            // Fill tabcontaincontrols with device objects: "wheelbase shifter", "usb shifter", "wheelbase pedals", "usb pedals" (if all conditions are fulfilled)

            // Shifter
            bool isTabShifterVisible =
                ((MainWindow.m_device != null) && (MainWindow.m_deviceUsbShifter == null));

            // Pedals
            // Condition to show separate tab with pedal toggle.
            // If pedals are not usb-connected and the pedal toggle of the wheel base is enabled, the pedal tab is shown.
            bool isTabPedalsVisible =
                ((MainWindow.m_deviceUsbPedals == null) && (IsPedalsToggleEnabled == true) && (MainWindow.m_device != null));

            // Tabs appear when either condition holds; e.g. a wheel base with a USB shifter, no
            // USB pedals and the pedal toggle enabled gives shifter false and pedals true, so the
            // tab area is shown. The single | evaluates both operands, which makes no difference
            // for plain booleans.
            IsShownTabsVisible = (isTabShifterVisible | isTabPedalsVisible);

            // Installation is cached here for the watcher loop, and the start button state is
            // refreshed at once instead of waiting for the next poll.
            IsTrayAppInstalled = GetTrayAppInstalled();
            StartTrayAppEnabled = (IsTrayAppInstalled && !GetTrayAppRunning());

            // The redraw comes last so the main content sees all the flags set above.
            m_MainWindow.UpdateGuiMainContent();
        }

        /// <summary>
        /// Returns true for the five listed wheel base types and false for all others. It
        /// dereferences MainWindow.m_device without a check, so a wheel base must be connected
        /// before calling it.
        /// </summary>
        private bool PrivateGetFullForceVisibility()
        {
            if (MainWindow.m_device.Sdk.WheelBaseType == FS_WHEEL_TYPE.DD10 ||
                MainWindow.m_device.Sdk.WheelBaseType == FS_WHEEL_TYPE.DD10_PS4 ||
                MainWindow.m_device.Sdk.WheelBaseType == FS_WHEEL_TYPE.DD20 ||
                MainWindow.m_device.Sdk.WheelBaseType == FS_WHEEL_TYPE.DDCSL ||
                MainWindow.m_device.Sdk.WheelBaseType == FS_WHEEL_TYPE.GTDDPRO)
            {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Turns controls on only when at least one device slot is filled; with no device the call
        /// leaves IsControlsEnabled as it was. The separate flag IsControlsNoDeviceEnabled is set
        /// by EnableControlsNoDevice and DisableControlsNoDevice regardless of devices.
        /// </summary>
        public void EnableControls()
        {
            // Setup Enabled button
            if ((MainWindow.m_device != null) ||
                (MainWindow.m_deviceUsbPedals != null) ||
                (MainWindow.m_deviceUsbShifter != null) ||
                (MainWindow.m_deviceUsbHandbrake != null))
            {
                IsControlsEnabled = true;
            }
        }
        /// <summary>
        /// Mirror of EnableControls: e.g. calling it with all four device slots null leaves
        /// IsControlsEnabled true if it was true.
        /// </summary>
        public void DisableControls()
        {
            // Setup Disabled button
            if ((MainWindow.m_device != null) ||
                (MainWindow.m_deviceUsbPedals != null) ||
                (MainWindow.m_deviceUsbShifter != null) ||
                (MainWindow.m_deviceUsbHandbrake != null))
            {
                IsControlsEnabled = false;
            }
        }

        /// <summary>
        /// Unlike EnableControls, this and DisableControlsNoDevice set their flag without checking
        /// for devices.
        /// </summary>
        public void EnableControlsNoDevice()
        {
            // Setup Enabled button
            IsControlsNoDeviceEnabled = true;
        }

        public void DisableControlsNoDevice()
        {
            // Setup Disabled button
            IsControlsNoDeviceEnabled = false;
        }

        /// <summary>
        /// Copies picture paths from each present device; properties of absent devices keep their
        /// previous values. The USB shifter block runs after the wheel base block, so its picture
        /// replaces the wheel base shifter picture in PicShifter.
        /// </summary>
        public void CopyProductPictures()
        {
            if (MainWindow.m_device != null)
            {
                PicWheelBase = MainWindow.m_device.PicWheelBase;
                PicWheelRim = MainWindow.m_device.PicWheelRim;
                PicPedals = MainWindow.m_device.PicPedals;
                PicShifter = MainWindow.m_device.PicShifter;
            }
            if (MainWindow.m_deviceUsbPedals != null)
            {
                PicPedalsUsb = MainWindow.m_deviceUsbPedals.PicPedalsUsb;
            }
            if (MainWindow.m_deviceUsbShifter != null)
            {
                PicShifter = MainWindow.m_deviceUsbShifter.PicShifter;
            }
            if (MainWindow.m_deviceUsbHandbrake != null)
            {
                PicHandbrake = MainWindow.m_deviceUsbHandbrake.PicHandbrake;
            }
        }

        /// <summary>
        /// Only stores the text; whether it is shown is decided by WheelBaseModeVisible in
        /// SetVisibilities.
        /// </summary>
        public void WheelBaseModeStringSet(String wheelbasemode)
        {
            WheelBaseMode = wheelbasemode;
        }


        /// <summary>
        /// Resets the four capability flags that depend on a wheel base; called whenever no wheel
        /// base is present.
        /// </summary>
        private void WheelFirmwareUpdateCapabilitiesSetOff()
        {
            IsWheelBaseMotorFirmwareUpdateCapable = false;
            IsWheelRimFirmwareUpdateCapable = false;
            IsWheelRimButtonModuleConnected = false;
            IsWheelBaseWQRFirmwareUpdateCapable = false;
        }

        /// <summary>
        /// Without a wheel base only the capability flags are reset and no redraw is requested;
        /// with one, capabilities and version strings are copied from its SDK object.
        /// </summary>
        public void CopyWheelBaseFirmwareInformation()
        {
            if (MainWindow.m_device == null)
            {
                WheelFirmwareUpdateCapabilitiesSetOff();
            }
            else
            {
                IsWheelBaseMotorFirmwareUpdateCapable = MainWindow.m_device.Sdk.IsWheelBaseMotorFirmwareUpdateCapable;
                IsWheelRimFirmwareUpdateCapable = MainWindow.m_device.Sdk.IsWheelRimFirmwareUpdateCapable;
                IsWheelRimButtonModuleConnected = MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected; ;
                IsWheelBaseWQRFirmwareUpdateCapable = MainWindow.m_device.Sdk.IsWheelBaseWQRFirmwareUpdateCapable;
                // Pedal connection state comes from the wheel base only when no USB pedals device
                // exists, so a USB pedals device keeps authority over IsPedalsConnectedViaUsb.
                if (MainWindow.m_deviceUsbPedals == null)
                {
                    IsPedalsConnectedViaUsb = MainWindow.m_device.Sdk.IsPedalsConnectedViaUsb;
                }
                FirmwareVersionWheelBase = MainWindow.m_device.Sdk.FirmwareVersionWheelBase;
                FirmwareVersionWheelBaseMotor = MainWindow.m_device.Sdk.FirmwareVersionWheelBaseMotor;
                FirmwareVersionWheelRim = MainWindow.m_device.Sdk.FirmwareVersionWheelRim;
                FirmwareVersionWheelRimButtonModule = MainWindow.m_device.Sdk.FirmwareVersionWheelRimButtonModule;
                FirmwareVersionWheelBaseWQR = MainWindow.m_device.Sdk.FirmwareVersionWheelBaseWQR;
                // An empty property name tells bound views that all properties may have changed,
                // so every binding on this object refreshes, on top of the per-property
                // notifications from the setters above.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));

                // Display also changed tuning parameters ...
                m_MainWindow.UpdateGuiMainContent();
            }
        }

        /// <summary>
        /// Does nothing without a USB pedals device. The same SDK version string is written to both
        /// FirmwareVersionPedals and FirmwareVersionUsbPedals, and the wheel base capability flags
        /// are reset only when no wheel base is connected.
        /// </summary>
        public void CopyUsbPedalsFirmwareInformation()
        {
            if (MainWindow.m_deviceUsbPedals != null)
            {
                // This is the USB-device side of the priority rule in
                // CopyWheelBaseFirmwareInformation: the USB pedals SDK sets the connection flag
                // whenever that device exists.
                IsPedalsConnectedViaUsb = MainWindow.m_deviceUsbPedals.Sdk.IsPedalsConnectedViaUsb;
                FirmwareVersionPedals = MainWindow.m_deviceUsbPedals.Sdk.FirmwareVersionUsbPedals;
                FirmwareVersionUsbPedals = MainWindow.m_deviceUsbPedals.Sdk.FirmwareVersionUsbPedals;
                if (MainWindow.m_device == null)
                {
                    WheelFirmwareUpdateCapabilitiesSetOff();
                }

                // Display also changed tuning parameters ...
                m_MainWindow.UpdateGuiMainContent();
            }
        }

        /// <summary>
        /// Copies the USB shifter version and redraws; does nothing when no USB shifter is present.
        /// </summary>
        public void CopyUsbShifterFirmwareInformation()
        {
            if (MainWindow.m_deviceUsbShifter != null)
            {
                FirmwareVersionUsbShifter = MainWindow.m_deviceUsbShifter.Sdk.FirmwareVersionUsbShifter;

                // Display also changed tuning parameters ...
                m_MainWindow.UpdateGuiMainContent();
            }
        }

        /// <summary>
        /// Same pattern for the USB handbrake.
        /// </summary>
        public void CopyUsbHandbrakeFirmwareInformation()
        {
            if (MainWindow.m_deviceUsbHandbrake != null)
            {
                FirmwareVersionUsbHandbrake = MainWindow.m_deviceUsbHandbrake.Sdk.FirmwareVersionUsbHandbrake;

                // Display also changed tuning parameters ...
                m_MainWindow.UpdateGuiMainContent();
            }
        }

        // Driver Update Hint
        public bool ShowDriverUpdateHint {
            get {
                return m_ShowDriverUpdateHint;
            }
            set {
                m_ShowDriverUpdateHint = value;
                NotifyPropertyChanged();
            }
        }
        public bool isFWNotificationSeen { get; set; }
        public bool ShowFWUpdateHint {
            get {
                return m_ShowFWUpdateHint;
            }
            set {
                m_ShowFWUpdateHint = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Combines three sources into one flag. It starts false; the wheel base block sets it true
        /// only when an update is available and the driver hint is not shown, so the driver hint
        /// takes precedence. The pedal and handbrake blocks can only switch it on, never off, so
        /// one outdated device is enough: e.g. a wheel base hint suppressed by the driver hint
        /// still ends true if the USB handbrake is not up to date.
        /// </summary>
        public void ShowFWUpdateHintCheck()
        {
            ShowFWUpdateHint = false;
            if (MainWindow.m_device != null)
            {
                if (MainWindow.m_device.Sdk.IsFirmwareUpdateAvailable)
                {
                    if (!ShowDriverUpdateHint)
                    {
                        ShowFWUpdateHint = true;
                    }
                    else
                    {
                        ShowFWUpdateHint = false;
                    }
                }
                // The flag is logged after each device block, so the log shows how the final value
                // builds up.
                UtilLogger.Log("ShowFWUpdateHintCheck ShowFWUpdateHint: " + ShowFWUpdateHint.ToString());
            }
            if (MainWindow.m_deviceUsbPedals != null)
            {
                if (!MainWindow.m_deviceUsbPedals.Sdk.IsFirmwareVersionUsbPedalsUpdated)
                {
                    // Special Boxflash state (Version V0.32 and lower):
                    // On boxflash state, the firmware majorversion = 0 and minorversion = 32 (V0.32 is the last version to go boxflash.)
                    // In the app, this situation would lead to a large updatebox (ShowFWUpdateHint == true) for the inconsistant
                    // displayed major-version "0".
                    // On boxflash state, the Pedal firmware update is _not permitted_, because the official firmware file is
                    // in a different directory and additionally the version numbering is different.
                    // Regarding this, the update hint for the Pedal firmware is not displayed.
                    // Solution:
                    // Display an updatebox if the pedals are updateable, and Major != 0 (indicates out of Boxflash state)
                    if (MainWindow.m_deviceUsbPedals.Sdk.FirmwareVersionUsbPedalsMajor != 0)
                    {
                        ShowFWUpdateHint = true;
                    }
                }
                UtilLogger.Log("ShowFWUpdateHintCheck ShowFWUpdateHint: " + ShowFWUpdateHint.ToString());

            }
            if (MainWindow.m_deviceUsbHandbrake != null)
            {
                if (!MainWindow.m_deviceUsbHandbrake.Sdk.IsFirmwareVersionUsbHandbrakeUpdated)
                {
                    ShowFWUpdateHint = true;
                }
                UtilLogger.Log("ShowFWUpdateHintCheck ShowFWUpdateHint: " + ShowFWUpdateHint.ToString());
            }
        }

        /// <summary>
        /// Public entry point for the same action as CmdCollectLogs.
        /// </summary>
        public void CollectLogs()
        {
            PrivateCollectLogs();
        }

        private void PrivateCollectLogs()
        {
            // Collection runs on a background thread so the UI stays responsive, and as a
            // background thread it does not keep the process alive at exit. The log button and
            // device controls are disabled and the view redrawn right after the start.
            Thread collectLogThread = new Thread(StartCollecting) { IsBackground = true };
            collectLogThread.Start();

            CollectLogsEnabled = false;
            DisableControls();
            m_MainWindow.UpdateGuiMainContent();
        }
        /// <summary>
        /// The finally block re-enables the log button, the device controls and the no-device
        /// controls whether or not LogsCollect throws, then requests a redraw. These setters run on
        /// the worker thread, so PropertyChanged is raised from it.
        /// </summary>
        private void StartCollecting()
        {
            try
            {
                UtilLogger.LogsCollect(true);
            }
            finally
            {
                // Another dispatcher
                CollectLogsEnabled = true;
                EnableControls();
                EnableControlsNoDevice();
                m_MainWindow.UpdateGuiMainContent();
            }
        }

        /// <summary>
        /// The command properties are assigned once in the private constructor; their setters do
        /// not raise PropertyChanged, so replacing a command later would not update existing
        /// bindings.
        /// </summary>
        public ICommand CmdShifterChecked
        {
            get { return m_CmdShifterChecked; }
            set { m_CmdShifterChecked = value; }
        }
        public ICommand CmdPedalsChecked
        {
            get { return m_CmdPedalsChecked; }
            set { m_CmdPedalsChecked = value; }
        }
        public ICommand CmdCollectLogs
        {
            get { return m_CmdCollectLogs; }
            set { m_CmdCollectLogs = value; }
        }
        public ICommand CmdStartTrayApp
        {
            get { return m_CmdStartTrayApp; }
            set { m_CmdStartTrayApp = value; }
        }

        /// <summary>
        /// Each bindable setter below stores the value and raises PropertyChanged with its own
        /// name, even when the value is unchanged; SetVisibilities and the Copy... methods are the
        /// writers in this class.
        /// </summary>
        public bool WheelBaseVisibility
        {
            get { return m_WheelBaseVisibility; }
            set { m_WheelBaseVisibility = value; NotifyPropertyChanged(); }
        }
        public bool SteeringWheelVisibility
        {
            get { return m_SteeringWheelVisibility; }
            set { m_SteeringWheelVisibility = value; NotifyPropertyChanged(); }
        }
        public bool WbPedalsVisibility
        {
            get { return m_WbPedalsVisibility; }
            set { m_WbPedalsVisibility = value; NotifyPropertyChanged(); }
        }
        public bool WbShifterVisibility
        {
            get { return m_WbShifterVisibility; }
            set { m_WbShifterVisibility = value; NotifyPropertyChanged(); }
        }
        public bool UsbPedalsVisibility
        {
            get { return m_UsbPedalsVisibility; }
            set { m_UsbPedalsVisibility = value; NotifyPropertyChanged(); }
        }

        public bool UsbShifterVisibility
        {
            get { return m_UsbShifterVisibility; }
            set { m_UsbShifterVisibility = value; NotifyPropertyChanged(); }
        }

        public bool UsbHandbrakeVisibility
        {
            get { return m_UsbHandbrakeVisibility; }
            set { m_UsbHandbrakeVisibility = value; NotifyPropertyChanged(); }
        }

        public bool ForceFeedbackTestVisibility
        {
            get { return m_ForceFeedbackTestVisibility; }
            set { m_ForceFeedbackTestVisibility = value; NotifyPropertyChanged(); }
        }
        public bool FullForceTestVisibility
        {
            get { return m_FullForceTestVisibility; }
            set { m_FullForceTestVisibility = value; NotifyPropertyChanged(); }
        }
        public bool TuningMenuVisibility
        {
            get { return m_TuningMenuVisibility; }
            set { m_TuningMenuVisibility = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Written by SetVisibilities from the shifter-tab and pedals-tab conditions.
        /// </summary>
        public bool IsShownTabsVisible
        {
            get { return m_IsShownTabsVisible; }
            set { m_IsShownTabsVisible = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Starts true; changed only by EnableControls and DisableControls, and only while at least
        /// one device is present.
        /// </summary>
        public bool IsControlsEnabled
        {
            get { return m_IsControlsEnabled; }
            set { m_IsControlsEnabled = value; NotifyPropertyChanged(); }
        }

        public bool IsControlsNoDeviceEnabled
        {
            get { return m_IsControlsNoDeviceEnabled; }
            set { m_IsControlsNoDeviceEnabled = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Highlight flags carry no logic here; each setter only stores the value and notifies.
        /// </summary>
        public bool IsWheelBaseHighlight
        {
            get { return m_IsWheelBaseHighlight; }
            set { m_IsWheelBaseHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsSteeringWheelHighlight
        {
            get { return m_IsSteeringWheelHighlight; }
            set { m_IsSteeringWheelHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsPedalsHighlight
        {
            get { return m_IsPedalsHighlight; }
            set { m_IsPedalsHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsUsbPedalsHighlight
        {
            get { return m_IsUsbPedalsHighlight; }
            set { m_IsUsbPedalsHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsShifterHighlight
        {
            get { return m_IsShifterHighlight; }
            set { m_IsShifterHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsUsbShifterHighlight
        {
            get { return m_IsUsbShifterHighlight; }
            set { m_IsUsbShifterHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsUsbHandbrakeHighlight
        {
            get { return m_IsUsbHandbrakeHighlight; }
            set { m_IsUsbHandbrakeHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsForceFeedbackTestHighlight
        {
            get { return m_IsForceFeedbackTestHighlight; }
            set { m_IsForceFeedbackTestHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsTuningMenuHighlight
        {
            get { return m_IsTuningMenuHighlight; }
            set { m_IsTuningMenuHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsFirmwareUpdatHighlight
        {
            get { return m_IsFirmwareUpdatHighlight; }
            set { m_IsFirmwareUpdatHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsLinksHighlight
        {
            get { return m_IsLinksHighlight; }
            set { m_IsLinksHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsSettingsHighlight
        {
            get { return m_IsSettingsHighlight; }
            set { m_IsSettingsHighlight = value; NotifyPropertyChanged(); }
        }
        public bool IsHelpHighlight
        {
            get { return m_IsHelpHighlight; }
            set { m_IsHelpHighlight = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Picture paths are filled by CopyProductPictures from the device objects.
        /// </summary>
        public string PicWheelBase
        {
            get { return m_PicWheelBase; }
            set { m_PicWheelBase = value; NotifyPropertyChanged(); }
        }
        public string PicWheelRim
        {
            get { return m_PicWheelRim; }
            set { m_PicWheelRim = value; NotifyPropertyChanged(); }
        }
        public string PicPedals
        {
            get { return m_PicPedals; }
            set { m_PicPedals = value; NotifyPropertyChanged(); }
        }
        public string PicShifter
        {
            get { return m_PicShifter; }
            set { m_PicShifter = value; NotifyPropertyChanged(); }
        }
        public string PicHandbrake
        {
            get { return m_PicHandbrake; }
            set { m_PicHandbrake = value; NotifyPropertyChanged(); }
        }
        public string PicPedalsUsb
        {
            get { return m_PicPedalsUsb; }
            set { m_PicPedalsUsb = value; NotifyPropertyChanged(); }
        }
        public string PicShifterUsb
        {
            get { return m_PicShifterUsb; }
            set { m_PicShifterUsb = value; NotifyPropertyChanged(); }
        }
        public string WheelBaseMode
        {
            get { return m_WheelBaseMode; }
            set { m_WheelBaseMode = value; NotifyPropertyChanged(); }
        }
        public bool WheelBaseModeVisible
        {
            get { return m_WheelBaseModeVisible; }
            set { m_WheelBaseModeVisible = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Version strings are copied from the device SDK objects by the Copy...FirmwareInformation
        /// methods.
        /// </summary>
        public string FirmwareVersionWheelBase
        {
            get { return m_FirmwareVersionWheelBase; }
            set { m_FirmwareVersionWheelBase = value;NotifyPropertyChanged(); }
        }
        public string FirmwareVersionWheelBaseMotor
        {
            get { return m_FirmwareVersionWheelBaseMotor; }
            set { m_FirmwareVersionWheelBaseMotor = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionWheelBaseWQR
        {
            get { return m_FirmwareVersionWheelBaseWQR; }
            set { m_FirmwareVersionWheelBaseWQR = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionWheelRim
        {
            get { return m_FirmwareVersionWheelRim; }
            set { m_FirmwareVersionWheelRim = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionWheelRimButtonModule
        {
            get { return m_FirmwareVersionWheelRimButtonModule; }
            set { m_FirmwareVersionWheelRimButtonModule = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionPedals
        {
            get { return m_FirmwareVersionPedals; }
            set { m_FirmwareVersionPedals = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionUsbPedals
        {
            get { return m_FirmwareVersionUsbPedals; }
            set { m_FirmwareVersionUsbPedals = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionUsbShifter
        {
            get { return m_FirmwareVersionUsbShifter; }
            set{ m_FirmwareVersionUsbShifter = value; NotifyPropertyChanged(); }
        }
        public string FirmwareVersionUsbHandbrake
        {
            get { return m_FirmwareVersionUsbHandbrake; }
            set { m_FirmwareVersionUsbHandbrake = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Capability flags are copied from the wheel base SDK object and reset together by
        /// WheelFirmwareUpdateCapabilitiesSetOff.
        /// </summary>
        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            get { return m_IsWheelBaseMotorFirmwareUpdateCapable; }
            set { m_IsWheelBaseMotorFirmwareUpdateCapable = value; NotifyPropertyChanged(); }
        }
        public bool IsWheelRimFirmwareUpdateCapable
        {
            get { return m_IsWheelRimFirmwareUpdateCapable; }
            set { m_IsWheelRimFirmwareUpdateCapable = value; NotifyPropertyChanged(); }
        }
        public bool IsWheelRimButtonModuleConnected
        {
            get { return m_IsWheelRimButtonModuleConnected; }
            set { m_IsWheelRimButtonModuleConnected = value; NotifyPropertyChanged(); }
        }
        public bool IsWheelBaseWQRFirmwareUpdateCapable
        {
            get { return m_IsWheelBaseWQRFirmwareUpdateCapable; }
            set { m_IsWheelBaseWQRFirmwareUpdateCapable = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Written from the USB pedals device when present, otherwise from the wheel base.
        /// </summary>
        public bool IsPedalsConnectedViaUsb
        {
            get { return m_IsPedalsConnectedViaUsb; }
            set { m_IsPedalsConnectedViaUsb = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Cached by SetVisibilities and read on each pass of the watcher loop.
        /// </summary>
        public bool IsTrayAppInstalled
        {
            get { return m_IsTrayAppInstalled; }
            set { m_IsTrayAppInstalled = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Written from two threads: by SetVisibilities and PrivateStartTrayApp's caller on the UI
        /// side, and by the watcher loop every 500 ms.
        /// </summary>
        public bool StartTrayAppEnabled
        {
            get { return m_StartTrayAppEnabled; }
            set { m_StartTrayAppEnabled = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Set from the wheel base SDK in SetVisibilities and cleared there when USB pedals are
        /// present; also read by the pedals-tab condition.
        /// </summary>
        public bool IsPedalsToggleEnabled
        {
            get { return m_IsPedalsToggleEnabled; }
            set { m_IsPedalsToggleEnabled = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Set by SetVisibilities: false with a USB shifter, true otherwise.
        /// </summary>
        public bool IsShifterToggleEnabled
        {
            get { return m_IsShifterToggleEnabled; }
            set { m_IsShifterToggleEnabled = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// Cleared when log collection starts and set again in StartCollecting's finally block.
        /// </summary>
        public bool CollectLogsEnabled
        {
            get { return m_CollectLogsEnabled; }
            set { m_CollectLogsEnabled = value; NotifyPropertyChanged(); }
        }
    }
}
