/*
 * Shows the firmware state of the attached wheel base, motor, quick release, rim, rim video,
 * button module, pedals and up to three USB adapters, and drives their updates, downgrades and
 * post-update calibrations from one window. An automatic update is a state machine held in m_step.
 * PrivateFirmwareUpdateNextStep runs the block for the current step. A step either advances m_step
 * so a later block runs in the same call, or returns to wait for a Next click, an updater page
 * event or a device arrival. WndProc hands WM_DEVICECHANGE to a static device list that writes
 * shared static mode and arrival fields, and a one-second DispatcherTimer reads them to resume the
 * machine. Several manual-mode buttons reuse the same machine and stop it early through
 * m_ModeManualUpdate, and most refreshes re-enumerate m_Device and then redraw through
 * DisplayInfoUpdate.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FS_WHEEL_SWTYPE = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE;
using FS_WHEEL_SW_MODULETYPE = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE;
using FS_WHEEL_BASETYPE = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE;
using FS_FIRMWARE_VERSION = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Windows message number for device arrival and removal notices; WndProc forwards only
        /// this message to m_DeviceList and ignores all others.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Holds the enumerated devices and their current and latest firmware versions. Every
        /// display method and update step reads it, and Release followed by Initialize
        /// (RefreshFirmwareInfo) replaces its contents, so values read before a refresh can be
        /// stale afterwards.
        /// </summary>
        public JalnerioDevice m_Device;
        /// <summary>
        /// Static, created in the constructor; its FirmwareUpdateDetected event is handled by
        /// WebUpdate_FirmwareUpdateDetected, which marshals onto the dispatcher before touching
        /// controls.
        /// </summary>
        public static FSWebUpdate m_WebUpdate;
        /// <summary>
        /// Wraps updater-process launch and wait, the custom dialogs and the persisted flags
        /// (manual mode, downgrade level, USB adapter mode) that the constructor and Window_Closing
        /// reset.
        /// </summary>
        private FirmwareManager m_FirmwareManager = new FirmwareManager();

        /// <summary>
        /// Ticks once a second after TimerRimChangeStart and runs TimerRimChange_Tick, which is
        /// where device arrivals during an update are turned into further steps.
        /// </summary>
        private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Current step of the update state machine. START means idle; a value strictly between
        /// START and MAX means an automatic update is running, which PrivatePrematureExitCheck and
        /// the timer tick both test. Steps advance with m_step++, so the next block in
        /// PrivateFirmwareUpdateNextStep is chosen by the step constants' order.
        /// </summary>
        private int m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
        /// <summary>
        /// Shifter gear being calibrated; -1 means none yet. btnNext_Click pre-increments it before
        /// each calibration call while it is below 8, and btnShifterCalibrateSkip_Click sets it to
        /// 8 to end the calibration.
        /// </summary>
        private int m_gear = -1;
        /// <summary>
        /// -1 when no manual update is running; otherwise the FIRMWARE_UPDATE_STEP value of the
        /// manual button pressed. IsManualUpdateModeFinished compares it with m_step to stop the
        /// shared state machine once that device's steps are done.
        /// </summary>
        private int m_ModeManualUpdate = -1;
        /// <summary>
        /// Which instruction picture is on screen, derived from its path in
        /// PrivateCurrentDisplayInstructionSet. The timer tick ignores arrivals while a PS or XBO
        /// mode-switch picture is showing.
        /// </summary>
        private int m_CurrentDisplayInstruction = FirmwareManager.DISPLAY_INSTRUCTION.NONE;
        /// <summary>
        /// Filled by the out parameter of UpdatePromptShow. When true the tuning menu data is saved
        /// before the base flash and reloaded in the TUNING_MENU_RELOAD step; it is forced false
        /// when a base downgrade is not allowed.
        /// </summary>
        private bool m_bTuningMenuSaveAndReload = true;
        /// <summary>
        /// Set only after a base updater was started successfully. Center calibration, shifter
        /// calibration, tuning-menu store and the wait screen after the base step all depend on it,
        /// and PrivateStepFinish clears it.
        /// </summary>
        private bool m_bWheelBaseGetsUpdated = false;
        /// <summary>
        /// Set after a motor updater starts; motor sensor calibration runs only while it is true,
        /// and it is cleared when the calibration progress bar reaches 100.
        /// </summary>
        private bool m_bWheelBaseMotorGetsUpdated = false;
        /// <summary>
        /// Set once the base step sees a connected base; PrivateStepFinish then requires a
        /// successful WheelBaseConnectionCheck instead of a single refresh.
        /// </summary>
        private bool m_IsWheelBaseIncludedInUpdates = false;
        /// <summary>
        /// Dialog shown for IsWheelBaseCSWV1 bases; the timer tick closes it once the updater
        /// process it waits for is running.
        /// </summary>
        private DlgWheelBaseV1 m_CswV1dlg;
        /// <summary>
        /// Second-pass marker for the first update to semantic versioning. btnNext_Click sets it
        /// after the WQR-first pass and restarts the update, so PrivateAutoFirmwareUpdateStart then
        /// takes the direct motor path.
        /// </summary>
        private bool m_IsWqrAndMotorUpdatedToSemanticVersion = false;
        /// <summary>
        /// True during the WQR-first pass; btnNext_Click needs it to trigger the restart described
        /// above and clears it.
        /// </summary>
        private bool m_IsCurrentlyUpdatingToSemanticVersion = false;
        /// <summary>
        /// While true, base and motor are flashed even when already current, and the state machine
        /// stops right after shifter calibration through FirmwareDowngradeFinished.
        /// </summary>
        private bool m_IsCurrentlyDowngradingFirmware = false;
        /// <summary>
        /// Set for a motor at major 38 with base major 669 to 672. The base is flashed first; after
        /// the base arrives the timer tick clears this flag and sends the machine back to the motor
        /// step.
        /// </summary>
        private bool m_IsCurrentlyUpgradingFromPDDMotorV38 = false;
        /// <summary>
        /// Chosen by downgrade level 3 in the selection dialog; after the motor flash it raises the
        /// downgrade level to 3, and the timer tick clears it after arrival and re-runs the motor
        /// step.
        /// </summary>
        private bool m_IsCurrentlyDowngradingToPDDMotorV30 = false;
        /// <summary>
        /// False only during the level 3 downgrade; the motor step that runs after the flag above
        /// is cleared jumps straight to motor calibration and sets this back to true.
        /// </summary>
        private bool m_IsDowngradeToPDDMotorV30Finished = true;
        /// <summary>
        /// When set at update start, PrivateStepFinish shows the downgrade warning;
        /// IsManualUpdateModeFinished shows it only when this is false.
        /// </summary>
        private bool m_bShowPddDowngradeWarning = false;

        /// <summary>
        /// Static because WndProc is static; created in OnSourceInitialized from the window handle,
        /// so it is null until then.
        /// </summary>
        private static FSContainerDevice m_DeviceList = null;
        /// <summary>
        /// Written by OnDeviceChange through ref and compared with MODE_PID values by the timer
        /// tick, the console check and the USB rim checks. The tick also resets it to UNINITIALIZED
        /// once to stop repeated handling of a rim unplug.
        /// </summary>
        private static int m_DeviceMode = FirmwareManager.MODE_PID.UNINITIALIZED;
        /// <summary>
        /// Arrival flag set by OnDeviceChange and also by the timer tick for EUFE bases. Steps
        /// clear it before starting a flash so that only an arrival after the flash resumes the
        /// update.
        /// </summary>
        private static bool m_bJalnerioDeviceDetected = false;

        /// <summary>
        /// Driver version range picked in the downgrade dialog; an empty value makes
        /// FirmwareDowngradeFinished show the generic reinstall text.
        /// </summary>
        private string m_DriverRangeFwDowngrade = string.Empty;
        /// <summary>
        /// Filled by OnDeviceChange and used by PrivateStepSWXboxModeChangePrompt to choose which
        /// mode-switch picture to show.
        /// </summary>
        private static uint m_XboModeSwType = 0;
        /// <summary>
        /// Local path of the downloaded video file. VideoDownloadCompleted extracts it when the
        /// path contains ".zip"; otherwise it is passed on as is.
        /// </summary>
        private string m_BentleyVideoFileDownload = string.Empty;
        /// <summary>
        /// Button-module state cached just before the base flash, because the module may not be
        /// reported while the base restarts. It is used once for the mode-switch picture and then
        /// cleared.
        /// </summary>
        private bool m_IsBMEPreviouslyConnected = false;
        /// <summary>
        /// Set when the changelog dialog returns false. PrivateAutoFirmwareUpdateStart reads it,
        /// clears it and abandons that start.
        /// </summary>
        private bool m_CancelUpdate = false;
        /// <summary>
        /// Remembers, between ticks, that FwUsbSteeringWheelUpdater was seen running, so the tick
        /// can detect the moment it exits.
        /// </summary>
        private bool m_IsRunningFwUsbSteeringWheelUpdater = false;

        /// <summary>
        /// Instruction page hosted in frameInstructions; the timer tick calls its NextPageShow when
        /// the USB updater has closed.
        /// </summary>
        private pagePBMWFirmwareUpdate m_pagePBMWFirmwareUpdate = null;
        /// <summary>
        /// Instruction page for the PSWBENT rim; its finished and cancelled events feed back into
        /// the state machine.
        /// </summary>
        private pagePSWBENTFirmwareUpdate m_pagePSWBENTFirmwareUpdate = null;
        /// <summary>
        /// Shared out value of every CustomMessageBoxShow call, so each caller must read it right
        /// after its own call, before another dialog overwrites it.
        /// </summary>
        private bool IsXCancelButtonPressed = false;
        /// <summary>
        /// When set, the next tick in PC_USB_SW_BENTLEY mode starts the USB steering updater once
        /// and clears it.
        /// </summary>
        private bool m_EufeUsbSteeringUpdaterShow = false;
        /// <summary>
        /// Passed as the auto flag to EufeUpdaterStart for the USB rim targets. The cancel handler
        /// of the PSWBENT page uses it to abandon a running automatic update.
        /// </summary>
        private bool m_EufeUsbSteeringUpdateAuto = false;
        #region CONSTRUCTOR
        /// <summary>
        /// The order matters: the working directory is set before anything loads relative files,
        /// the logger needs the driver version, InitializeComponent must precede Initialize because
        /// Initialize writes to named controls, and the web version check starts last after its
        /// handler is attached.
        /// </summary>
        public MainWindow()
        {
            // The single-instance check runs in App.OnStartup, before this window is created.

            // Affecting webbrowser -> make sure this is before webbrowser
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // Driver update
            string sDriverName = Util.DriverNameGet();
            // Read before the logger starts because UtilLogger.Initialize takes it as input.
            string sDriverVersion = Util.DriverVersionGet();
            // Log
            UtilLogger.Initialize(sDriverVersion);
            // Loads the latest known firmware versions before any device is enumerated or shown.
            UtilFirmwareVersion.LatestFirmwareVersionRead();

            // Creates the named XAML controls; Initialize below fills them through
            // DisplayInfoUpdate and would have nothing to write to before this.
            InitializeComponent();
            // Prepares the application data folder before device enumeration.
            Util.AppDataFolderInitialize();

            // Initialize device data container
            m_Device = new JalnerioDevice();
            // Scan for attached device
            Initialize();

            // Current driver
            txtDriverName.Text = sDriverName;
            // The driver name was set just above from the same pair of values read before logging
            // started.
            txtDriverVersion.Text = sDriverVersion;
            // Persisted flags start from automatic mode, no downgrade and adapter mode 0;
            // Window_Closing sets the manual flag back to true and resets the other two.
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);
            m_FirmwareManager.FirmwareDowngradeLevelSet(0);
            // This value is later set to an adapter's product id during adapter updates so the
            // updater shows the matching picture.
            m_FirmwareManager.UsbAdapterModeSet(0);

            // Initialize periodic notifier
            TimerRimChangeStart(); // 1 second

            // A one-time request to start in manual mode is honoured and then cleared, so the next
            // start is in automatic mode again.
            if (m_FirmwareManager.IsManualUpdateEnableOnStartup())
            {
                // Changing IsChecked raises chkManualUpdateMode_Checked, which sets the manual
                // flag and shows the manual buttons.
                chkManualUpdateMode.IsChecked = true;
                m_FirmwareManager.ManualUpdateDisableOnStartup();
            }

            //WEBUPDATE
            m_WebUpdate = new FSWebUpdate();
            // Subscribed before NewVersionCheck so that a result reported during or after the
            // check still reaches the handler.
            m_WebUpdate.FirmwareUpdateDetected += new DelegateFirmwareUpdateDetected(WebUpdate_FirmwareUpdateDetected);
            m_WebUpdate.NewVersionCheck();
        }
        /// <summary>
        /// The window handle exists only from this point, so the device list that listens for
        /// device notifications is built here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HwndSource supplies both the raw handle for FSContainerDevice and the hook point
            // for WndProc.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            m_DeviceList = new FSContainerDevice(source.Handle);

            // If BCP is connected, get firmware info
            if (m_Device.IsWheelRimVideoConnected = m_DeviceList.FindProductId("A702"))
            {
                // The if condition above assigns the lookup result to IsWheelRimVideoConnected and
                // tests it, so a directly attached video rim gets its firmware read before the
                // first tick.
                BentleyVideoFirmwareInfoUpdate();
            }

            // Added after m_DeviceList is assigned, so WndProc never sees it null.
            source.AddHook(WndProc);
        }
        /// <summary>
        /// Static hook, so it can only pass static fields by ref to OnDeviceChange. It returns zero
        /// and leaves handled false, so WPF still processes every message.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // Writes the current device mode, the arrival flag and the console switch type;
                // nothing here resumes the update, because the timer tick reads these fields later
                // on the UI thread.
                m_DeviceList.OnDeviceChange(msg, wParam, lParam, ref m_DeviceMode, ref m_bJalnerioDeviceDetected, ref m_XboModeSwType);
            }
            return IntPtr.Zero;
        }
        #endregion CONSTRUCTOR

        #region FIRMWARE_VERSION MANAGEMENT
        // Called when in update mode (both manual and auto update)
        private bool Initialize()
        {
            // Enumerates devices, then polls the firmware reports until all versions are known or
            // the retry limit hits, redraws everything and returns whether a wheel base was found.
            // That result is what RefreshFirmwareInfo and WheelBaseConnectionCheck treat as "base
            // connected".
            bool bDeviceWheelBaseFound = false;
            bool bDevicePedalsFound = false;
            // One slot per USB adapter index 0 to 2, matching the indexes passed to
            // IsUsbAdapterConnected and FirmwareVersionUsbAdapter.
            bool[] bDeviceUsbAdapterFound = { false, false, false };
            m_Device.Enumerate(ref bDeviceWheelBaseFound, ref bDevicePedalsFound, ref bDeviceUsbAdapterFound);
            int iCounter = 0;
            // With the break at counter 11 the loop runs at most 11 rounds of report requests plus
            // a 100 ms sleep, about 1.1 s, and a device that never reports all versions is shown
            // with whatever was read.
            while (!m_Device.AllFirmwareVersionsAcquired())
            {
                if (iCounter > 10)
                {
                    break;
                }

                // Make some feature report calls to get all firmware info and settins
                m_Device.WheelDebugDataReportTrigger();
                m_Device.WheelButtonModuleDetectionRefresh();
                // Called only for its report traffic here; the returned flag is not used.
                m_Device.HasWheelSettingsChanged();

                Thread.Sleep(100);
                iCounter++;
            }

            BmeFirmwareVersionBugCheck();

            // Display all info
            DisplayInfoUpdate(bDeviceWheelBaseFound, m_Device.IsPedalsConnected, bDeviceUsbAdapterFound);
            // Pedals use m_Device.IsPedalsConnected instead of the enumerated flag, but the return
            // value reflects only the base.
            return bDeviceWheelBaseFound;
        }
        /// <summary>
        /// Control setup runs first and writes placeholder notes and styles; the version text
        /// follows, and FirmwareVersionSet runs last so its up-to-date or available status replaces
        /// the placeholders.
        /// </summary>
        private void DisplayInfoUpdate(bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound, bool[] IsDeviceUsbAdapterFound)
        {
            ControlInitialize(IsDeviceWheelBaseFound); // Enable/Disable update button
            FirmwareVersionShow(IsDeviceWheelBaseFound, IsDevicePedalsFound, IsDeviceUsbAdapterFound);
            FirmwareVersionSet(IsDeviceWheelBaseFound, IsDevicePedalsFound, IsDeviceUsbAdapterFound);
        }
        /// <summary>
        /// Closing either proceeds with cleanup or is cancelled by PrivatePrematureExitCheck; with
        /// no device object it only closes the log.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (null == m_Device)
            {
                UtilLogger.Log("Window_Closing null == m_Device!");
                UtilLogger.Exit();
                return;
            }

            // Only automatic mode asks for confirmation. An indeterminate checkbox (null) does not
            // compare equal to false, so it skips the prompt like manual mode.
            if (false == chkManualUpdateMode.IsChecked && true == PrivatePrematureExitCheck())
            {
                e.Cancel = true;
                return;
            }

            // Leaves the persisted manual flag set on exit, the opposite of the constructor's
            // reset.
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(true);
            m_FirmwareManager.FirmwareDowngradeLevelSet(0);
            m_FirmwareManager.UsbAdapterModeSet(0);
            // The timer stops before the device is released so no later tick works on a released
            // device.
            m_DispatcherTimer.Stop();
            m_Device.Release();

            // A new delegate instance removes the earlier subscription because delegates compare
            // equal by target and method.
            m_WebUpdate.FirmwareUpdateDetected -= new DelegateFirmwareUpdateDetected(WebUpdate_FirmwareUpdateDetected);

            // Update desktop app
            m_FirmwareManager.CplV2Launch();
            // The log closes last, after the launch above, so the launch is still logged.
            UtilLogger.Exit();
        }
        /// <summary>
        /// Returns true when the close must be cancelled. It prompts mid-update, or when some
        /// firmware is outdated and a base or USB pedals are connected; otherwise it lets the
        /// window close.
        /// </summary>
        private bool PrivatePrematureExitCheck()
        {
            // Update mode check
            UtilLogger.Log("PrivatePrematureExitCheck m_step=" + m_step);
            // With neither a base nor a directly attached video rim there is nothing to protect,
            // so the window may close without asking.
            if (!m_Device.IsWheelBaseConnected && !m_Device.IsWheelRimVideoConnected /*bug fix for CLSEGT Bentely*/)
            {
                UtilLogger.Log("PrivatePrematureExitCheck m_step=" + m_step + ", m_Device.IsWheelBaseConnected=false!");
                return false;
            }

            // Confirm if to exit during update procedure
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.START < m_step && m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX)
            {
                // The dialog returns true for Yes; answering No cancels the close.
                if (!m_FirmwareManager.CustomMessageBoxShow(this,
                        "Premature exit warning:",
                        "Exiting in the middle of automatic update procedure is not recommended!\n\nAre you sure you want to exit now?\n\n",
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                        0,
                        DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_RED,
                        ref IsXCancelButtonPressed
                    )
                )
                {
                    return true;
                }
                return false;
            }

            // Outside an update, exit is only questioned while something is outdated and a base or
            // USB pedals are still connected.
            if (!m_Device.AllFirmwaresUpdated())
            {
                if (m_Device.IsWheelBaseConnected || m_Device.IsPedalsConnectedViaUsb)
                {
                    if (!m_FirmwareManager.CustomMessageBoxShow(this,
                            "Not all firmwares are up to date.",
                            "Are you sure you want to exit now?\n\n",
                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                            0,
                            0,
                            ref IsXCancelButtonPressed
                        )
                    )
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Drops the current handles, waits 50 ms, then re-enumerates and redraws, returning
        /// whether a base was found. Many steps call it only to make m_Device current.
        /// </summary>
        private bool RefreshFirmwareInfo()
        {
            m_Device.Release();
            Thread.Sleep(50);
            return Initialize();
        }
        #endregion FIRMWARE_VERSION MANAGEMENT

        #region CONTROL INITIALIZATION
        /// <summary>
        /// Sets button states, pictures, panel visibility and notes from the latest enumeration.
        /// Rows of gridMain are hidden by giving them zero star height: row 2 motor, 5 rim video, 7
        /// WQR, 9 to 11 USB adapters.
        /// </summary>
        private void ControlInitialize(bool IsDeviceWheelBaseConnected)
        {
            // Enable/Disable update button
            btnUpdateFirmware.IsEnabled = IsDeviceWheelBaseConnected;
            // Downgrade becomes available only when both base and motor are current; this method
            // never disables it.
            if (IsDeviceWheelBaseConnected && m_Device.IsFirmwareVersionWheelBaseUpdated && m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
            {
                btnDowngradeFirmware.IsEnabled = true;
            }

            // Picture paths come from the device object as relative URIs resolved against the
            // application, which is why the constructor fixes the working directory.
            imgWheelBase.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseGet(), UriKind.Relative));
            imgWheelBaseMotor.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseMotorGet(), UriKind.Relative));
            imgWheelBaseWQR.Source = new BitmapImage(new Uri(m_Device.PicWQRGet(), UriKind.Relative));
            imgWheelRim.Source = new BitmapImage(new Uri(m_Device.PicWheelRimGet(true), UriKind.Relative));
            imgWheelRimVideo.Source = new BitmapImage(new Uri(m_Device.PicWheelRimVideoGet(), UriKind.Relative));
            imgWheelRimModule.Source = new BitmapImage(new Uri(m_Device.PicWheelRimModuleGet(), UriKind.Relative));
            imgPedals.Source = new BitmapImage(new Uri(m_Device.PicPedalsGet(), UriKind.Relative));
            imgUsbAdapter.Source = new BitmapImage(new Uri(m_Device.PicUsbAdapterGet(0), UriKind.Relative));
            imgUsbAdapter2.Source = new BitmapImage(new Uri(m_Device.PicUsbAdapterGet(1), UriKind.Relative));
            imgUsbAdapter3.Source = new BitmapImage(new Uri(m_Device.PicUsbAdapterGet(2), UriKind.Relative));

            // The base panel follows the caller's flag, while the motor, video and module panels
            // follow the device object.
            pnlWheelBase.Visibility = IsDeviceWheelBaseConnected ? Visibility.Visible : Visibility.Collapsed;
            pnlWheelBaseMotor.Visibility = m_Device.IsWheelBaseMotorFirmwareUpdateCapable ? Visibility.Visible : Visibility.Collapsed;
            pnlWheelRimVideo.Visibility = m_Device.IsWheelRimVideoConnected ? Visibility.Visible : Visibility.Collapsed;
            pnlWheelRimModule.Visibility = m_Device.IsWheelRimButtonModuleConnected ? Visibility.Visible : Visibility.Collapsed;

            // Re-applies manual-mode visibility so each manual button's enabled state matches the
            // fresh enumeration.
            PrivateManualUpdateModeSettingSet(chkManualUpdateMode.IsChecked.Value);

            if (!IsDeviceWheelBaseConnected)
            {
                // Without a base only the status note changes; the product name keeps its previous
                // text.
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBase,
                    "[not connected]",
                    Brushes.Black,
                    FontWeights.SemiBold,
                    16
                );
            }
            else
            {
                txtNameWheelBase.Text = m_Device.WheelBaseProductNameGet() + " Firmware: ";
            }

            if (!m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
            {
                // Motor versions are shown only for motor-capable bases; the row collapses
                // otherwise.
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBaseMotor,
                    "[not applicable]",
                    Brushes.Black,
                    FontWeights.SemiBold,
                    16
                );
                //To hide Grid.Row="2" grid row, unless it's a Podium Base or CSL DD (have Motor)
                gridMain.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                // The row gets a one-star height again, because an earlier refresh may have set it
                // to zero.
                txtNameWheelBaseMotor.Text = m_Device.WheelBaseProductNameGet() + " Motor Firmware: ";
                gridMain.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
            }

            // A WQR note is written even though the row is then collapsed, so the text is right if
            // the row is shown again.
            if (!m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
            {
                // Only for POD/CSL DD
                string sNote = "[Only available for Jalnerio Direct Drive Wheel Bases]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBaseWQR,
                    sNote,
                    Brushes.Black,
                    FontWeights.Regular,
                    12
                );
                //To hide Grid.Row="7" grid row, unless it's a Podium Wheel Base or CSL Wheel Base DD
                gridMain.RowDefinitions[7].Height = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                gridMain.RowDefinitions[7].Height = new GridLength(1, GridUnitType.Star);
            }

            // Wheel Rim
            txtNameWheelRim.Visibility = m_Device.IsWheelRimConnected ? Visibility.Visible : Visibility.Collapsed;
            txtFirmwareVersionWheelRim.Visibility = m_Device.IsWheelRimFirmwareUpdateCapable ? Visibility.Visible : Visibility.Collapsed;
            // Rims that cannot be updated show a name with a note instead of a version.
            if (!m_Device.IsWheelRimFirmwareUpdateCapable)
            {
                txtNameWheelRim.Text = m_Device.WheelRimProductNameGet(false, true) + " : No update required";

                string sNote = "[Formula V2, McLaren GT3 V1/V2, WRC, Podium Hub and CSL UH can be updated when connected to the Wheel Base]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRim,
                    sNote,
                    Brushes.Black,
                    FontWeights.Regular,
                    12
                );
            }
            else
            {
                // A smaller font is used only when the rim type is CSSWPVGT.
                if (FS_WHEEL_SWTYPE.CSSWPVGT == m_Device.SteeringWheelType)
                {
                    txtNameWheelRim.FontSize = 12.5;
                }
                else
                {
                    txtNameWheelRim.FontSize = 13.8;
                }

                txtNameWheelRim.Text = m_Device.WheelRimProductNameGet(false, true) + " Firmware: ";
                // Passing null keeps the version text written elsewhere and only restores the bold
                // 16-point style.
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRim,
                    null,
                    Brushes.Black,
                    FontWeights.SemiBold,
                    16
                );
            }

            // "CLSEGT Bentley special update feature"
            if (m_Device.IsWheelRimVideoUpdateCapable || m_Device.IsWheelRimVideoConnected)
            {
                // The video row shows when the rim can take video updates or is attached directly;
                // only direct attachment lets the video version be read.
                gridMain.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
                if (!m_Device.IsWheelRimVideoConnected)
                {
                    string sNote = "[To check if a new video is available, please connect the Bentley GT3 Steering Wheel directly to the PC using the USB-C cable]";
                    // Ask user to hook up Bentley to the PC
                    PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimVideo,
                        sNote,
                        Brushes.Black,
                        FontWeights.Regular,
                        12
                    );
                }
                else
                {
                    // With the rim attached by USB, the rim row is forced visible and relabelled
                    // with the PSWBENT name and picture, replacing what the rim branch above set.
                    string sProductName = UtilDevice.WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT, 0, false, true);
                    txtNameWheelRimVideo.Text = sProductName + " Video Firmware: ";
                    imgWheelRim.Source = new BitmapImage(new Uri(UtilDevice.PicWheelRimGet(FS_WHEEL_SWTYPE.PSWBENT, FS_WHEEL_SW_MODULETYPE.UNINITIALIZED, false, true), UriKind.Relative));
                    txtNameWheelRim.Visibility = Visibility.Visible;
                    txtFirmwareVersionWheelRim.Visibility = Visibility.Visible;
                    txtNameWheelRim.Text = UtilDevice.WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT, FS_WHEEL_SW_MODULETYPE.UNINITIALIZED, false, true) + " Firmware: ";
                }
            }
            else
            {
                gridMain.RowDefinitions[5].Height = new GridLength(0, GridUnitType.Star);
            }

            // Wheel Button Module
            if (!m_Device.IsWheelRimButtonModuleConnected)
            {
                string sNote = "[Button Module Endurance can be updated when connected to the Wheel base via ClubSport Universal Hub or Podium Hub]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimButtonModule,
                    sNote,
                    Brushes.Black,
                    FontWeights.Regular,
                    12
                );
            }
            else
            {
                // Module name is requested with the module flag set and the rim flag clear, unlike
                // the rim name calls above.
                txtNameWheelRimModule.Text = m_Device.WheelRimProductNameGet(true, false) + " Firmware: ";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimButtonModule,
                    null,
                    Brushes.Black,
                    FontWeights.SemiBold,
                    16
                );
            }

            // Pedal
            txtNamePedals.Text = m_Device.PedalsProductNameGet() + " Firmware: ";
            // The pedal note is always written here; FirmwareVersionSet replaces it with a status
            // only for pedals connected via USB.
            var sNote_Pedal = "[ClubSport Pedals V3 and CSL Elite Pedals LC can only be updated when connected to the PC directly via USB]";
            PrivateTextBlockPropertySet(txtInfoFirmwareVersionPedals,
                sNote_Pedal,
                Brushes.Black,
                FontWeights.Regular,
                12
            );

            // USB Adapter (Base, ClubSport and CSL Elite)
            if (m_Device.IsUsbAdapterConnected(0))
            {
                // Each adapter row is shown and named only when that index is connected; indexes 1
                // and 2 follow the same pattern below.
                txtNameUsbAdapter.Text = m_Device.UsbAdapterProductNameGet(0) + " Firmware: ";
                gridMain.RowDefinitions[9].Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                gridMain.RowDefinitions[9].Height = new GridLength(0, GridUnitType.Star);
            }

            if (m_Device.IsUsbAdapterConnected(1))
            {
                txtNameUsbAdapter2.Text = m_Device.UsbAdapterProductNameGet(1) + " Firmware: ";
                gridMain.RowDefinitions[10].Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                gridMain.RowDefinitions[10].Height = new GridLength(0, GridUnitType.Star);
            }

            if (m_Device.IsUsbAdapterConnected(2))
            {
                txtNameUsbAdapter3.Text = m_Device.UsbAdapterProductNameGet(2) + " Firmware: ";
                gridMain.RowDefinitions[11].Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                gridMain.RowDefinitions[11].Height = new GridLength(0, GridUnitType.Star);
            }
        }
        private void FirmwareVersionShow(bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound, bool[] IsDeviceUsbAdapterFound)
        {
            if (IsDeviceWheelBaseFound)
            {
                string sWheelBaseFw, sWheelBaseMotorFw, sWQRFw, sWheelRimFw, sWheelRimModuleFw;
                sWheelBaseFw = m_Device.FirmwareVersionWheelBase.Major.ToString();
                sWheelBaseMotorFw = m_Device.FirmwareVersionWheelBaseMotor.Major.ToString();
                // WQR reads "n/a" unless the base supports WQR updates; the semantic block below
                // can still replace it.
                sWQRFw = !(m_Device.IsWheelBaseWQRFirmwareUpdateCapable) ? "n/a" : m_Device.FirmwareVersionWheelBaseWQR.Major.ToString();
                sWheelRimFw = m_Device.FirmwareVersionWheelSteeringWheel.Major.ToString();
                sWheelRimModuleFw = m_Device.FirmwareVersionWheelButtonModule.Major.ToString();

                // CLSE, CLSE+, CSL DD (S2)
                if (m_Device.HasSemanticVersioning)
                {
                    if (m_Device.FirmwareVersionWheelBase.Minor > 0 || m_Device.FirmwareVersionWheelBase.Patch > 0 || m_Device.FirmwareVersionWheelBase.Revision > 0)
                    {
                        sWheelBaseFw = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.FirmwareVersionWheelBase.Major,
                            m_Device.FirmwareVersionWheelBase.Minor,
                            m_Device.FirmwareVersionWheelBase.Patch,
                            m_Device.FirmwareVersionWheelBase.Revision);
                    }

                    // When the base revision is 0 and the motor revision is above 0, the motor row
                    // is filled from the latest motor version, not the installed one; otherwise a
                    // non-zero motor revision shows the installed version.
                    if (m_Device.FirmwareVersionWheelBase.Revision == 0 && m_Device.FirmwareVersionWheelBaseMotor.Revision > 0)
                    {
                        sWheelBaseMotorFw = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Major,
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Minor,
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Patch,
                            m_Device.LatestFirmwareVersionWheelBaseMotor.Revision);
                    }
                    else if (m_Device.FirmwareVersionWheelBaseMotor.Revision > 0)
                    {
                        sWheelBaseMotorFw = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.FirmwareVersionWheelBaseMotor.Major,
                            m_Device.FirmwareVersionWheelBaseMotor.Minor,
                            m_Device.FirmwareVersionWheelBaseMotor.Patch,
                            m_Device.FirmwareVersionWheelBaseMotor.Revision);
                    }

                    if (m_Device.FirmwareVersionWheelBaseWQR.Major != 0 &&
                        m_Device.FirmwareVersionWheelBaseWQR.Minor == 0 &&
                        m_Device.FirmwareVersionWheelBaseWQR.Patch == 0 &&
                        m_Device.FirmwareVersionWheelBaseWQR.Revision == 0)
                    {
                        sWQRFw = m_Device.FirmwareVersionWheelBaseWQR.Major.ToString();
                    }
                    else
                    {
                        sWQRFw = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.FirmwareVersionWheelBaseWQR.Major,
                            m_Device.FirmwareVersionWheelBaseWQR.Minor,
                            m_Device.FirmwareVersionWheelBaseWQR.Patch,
                            m_Device.FirmwareVersionWheelBaseWQR.Revision);
                    }
                }

                // EUFE rims always show four parts; other rims do so only when a part after Major
                // is non-zero.
                if (m_Device.IsSteeringWheelEufe || m_Device.FirmwareVersionWheelSteeringWheel.Minor > 0 || m_Device.FirmwareVersionWheelSteeringWheel.Patch > 0 || m_Device.FirmwareVersionWheelSteeringWheel.Revision > 0)
                {
                    sWheelRimFw = string.Format("{0}.{1}.{2}.{3}",
                        m_Device.FirmwareVersionWheelSteeringWheel.Major,
                        m_Device.FirmwareVersionWheelSteeringWheel.Minor,
                        m_Device.FirmwareVersionWheelSteeringWheel.Patch,
                        m_Device.FirmwareVersionWheelSteeringWheel.Revision);
                }

                // Module versions use four parts only for EUFE modules, whatever the values.
                if (m_Device.IsWheelModuleEufe)
                {
                    sWheelRimModuleFw = string.Format("{0}.{1}.{2}.{3}",
                        m_Device.FirmwareVersionWheelButtonModule.Major,
                        m_Device.FirmwareVersionWheelButtonModule.Minor,
                        m_Device.FirmwareVersionWheelButtonModule.Patch,
                        m_Device.FirmwareVersionWheelButtonModule.Revision);
                }

                // Wheel Base Firmware
                txtFirmwareVersionWheelBase.Text = sWheelBaseFw;

                // Wheel Base Motor Firmware
                txtFirmwareVersionWheelBaseMotor.Text = sWheelBaseMotorFw;

                // Wheel Base WQR Firmware
                txtFirmwareVersionWheelBaseWQR.Text = sWQRFw;

                // Wheel Rim Firmware
                txtFirmwareVersionWheelRim.Text = sWheelRimFw;

                // Wheel Button Module Firmware
                txtFirmwareVersionWheelRimButtonModule.Text = sWheelRimModuleFw;
            }

            // Runs even without a base. The directly attached rim's video and USB versions always
            // show in four parts, and the rim row takes the USB version.
            if (m_Device.IsWheelRimVideoConnected)
            {
                string sFirmwareVersionVideo = string.Format("{0}.{1}.{2}.{3}",
                    m_Device.FirmwareVersionWheelSwVideo.Major,
                    m_Device.FirmwareVersionWheelSwVideo.Minor,
                    m_Device.FirmwareVersionWheelSwVideo.Patch,
                    m_Device.FirmwareVersionWheelSwVideo.Revision);
                txtFirmwareVersionWheelRimVideo.Text = sFirmwareVersionVideo;
                string sFirmwareVersionUsb = string.Format("{0}.{1}.{2}.{3}",
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Major,
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Minor,
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Patch,
                    m_Device.FirmwareVersionWheelSteeringWheelUsb.Revision);
                txtFirmwareVersionWheelRim.Text = sFirmwareVersionUsb;
            }

            // Pedals Firmware
            if (IsDevicePedalsFound)
            {
                // Pedals reached only through the base show "n/a" because their version is read
                // over USB.
                string sPedalsFw = m_Device.IsPedalsConnectedViaUsb ? m_Device.FirmwareVersionPedals : "n/a";
                txtFirmwareVersionPedals.Text = sPedalsFw;
            }

            // USB Adaptor 1, 2, 3 Firmware
            if (IsDeviceUsbAdapterFound[0])
            {
                txtFirmwareVersionUsbAdapter.Text = m_Device.FirmwareVersionUsbAdapter(0);
            }

            if (IsDeviceUsbAdapterFound[1])
            {
                txtFirmwareVersionUsbAdapter2.Text = m_Device.FirmwareVersionUsbAdapter(1);
            }

            if (IsDeviceUsbAdapterFound[2])
            {
                txtFirmwareVersionUsbAdapter3.Text = m_Device.FirmwareVersionUsbAdapter(2);
            }
        }
        /// <summary>
        /// Writes the status notes from the latest versions, using the same Major-only versus
        /// four-part rules as the installed display, and then enables the update button when
        /// anything is outdated.
        /// </summary>
        private void FirmwareVersionSet(bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound, bool[] IsDeviceUsbAdapterFound)
        {
            if (IsDeviceWheelBaseFound)
            {
                string sLatestVersionWheelBase, sLatestVersionWheelBaseMotor, sLatestVersionWheelBaseWQR, sLatestVersionWheelRim, sLatestVersionWheelRimButtonModule;
                sLatestVersionWheelBase = m_Device.LatestFirmwareVersionWheelBase.Major.ToString();
                sLatestVersionWheelBaseMotor = m_Device.LatestFirmwareVersionWheelBaseMotor.Major.ToString();
                sLatestVersionWheelBaseWQR = m_Device.LatestFirmwareVersionWheelBaseWQR.Major.ToString();
                sLatestVersionWheelRim = m_Device.LatestFirmwareVersionWheelRim.Major.ToString();
                sLatestVersionWheelRimButtonModule = m_Device.LatestFirmwareVersionWheelRimButtonModule.Major.ToString();

                // Semantic bases always show the latest base and motor versions in four parts,
                // whatever their values.
                if (m_Device.HasSemanticVersioning)
                {
                    sLatestVersionWheelBase = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.LatestFirmwareVersionWheelBase.Major,
                            m_Device.LatestFirmwareVersionWheelBase.Minor,
                            m_Device.LatestFirmwareVersionWheelBase.Patch,
                            m_Device.LatestFirmwareVersionWheelBase.Revision);

                    sLatestVersionWheelBaseMotor = string.Format("{0}.{1}.{2}.{3}",
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Major,
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Minor,
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Patch,
                        m_Device.LatestFirmwareVersionWheelBaseMotor.Revision);

                    // Podium DD bases keep the Major-only WQR string.
                    if (!m_Device.IsWheelBasePodiumDD) // POD DD no QR
                    {
                        sLatestVersionWheelBaseWQR = string.Format("{0}.{1}.{2}.{3}",
                        m_Device.LatestFirmwareVersionWheelBaseWQR.Major,
                        m_Device.LatestFirmwareVersionWheelBaseWQR.Minor,
                        m_Device.LatestFirmwareVersionWheelBaseWQR.Patch,
                        m_Device.LatestFirmwareVersionWheelBaseWQR.Revision);
                    }
                }

                // The choice depends on the installed rim version (or EUFE) but formats the latest
                // rim version, so both rows use the same form.
                if (m_Device.FirmwareVersionWheelSteeringWheel.Minor > 0 || m_Device.FirmwareVersionWheelSteeringWheel.Patch > 0 || m_Device.FirmwareVersionWheelSteeringWheel.Revision > 0 || m_Device.IsSteeringWheelEufe)
                {
                    sLatestVersionWheelRim = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.LatestFirmwareVersionWheelRim.Major,
                            m_Device.LatestFirmwareVersionWheelRim.Minor,
                            m_Device.LatestFirmwareVersionWheelRim.Patch,
                            m_Device.LatestFirmwareVersionWheelRim.Revision);
                }

                // Unlike the rim, this test looks at the latest module version itself.
                if (m_Device.LatestFirmwareVersionWheelRimButtonModule.Minor > 0 || m_Device.LatestFirmwareVersionWheelRimButtonModule.Patch > 0 || m_Device.LatestFirmwareVersionWheelRimButtonModule.Revision > 0)
                {
                    sLatestVersionWheelRimButtonModule = string.Format("{0}.{1}.{2}.{3}",
                            m_Device.LatestFirmwareVersionWheelRimButtonModule.Major,
                            m_Device.LatestFirmwareVersionWheelRimButtonModule.Minor,
                            m_Device.LatestFirmwareVersionWheelRimButtonModule.Patch,
                            m_Device.LatestFirmwareVersionWheelRimButtonModule.Revision);
                }

                // The base status is written whenever a base exists; the rows below are written
                // only when their device applies.
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBase,
                    m_Device.IsFirmwareVersionWheelBaseUpdated,
                    sLatestVersionWheelBase);
                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBaseMotor,
                        m_Device.IsFirmwareVersionWheelBaseMotorUpdated,
                        sLatestVersionWheelBaseMotor);
                }

                if (m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBaseWQR,
                        m_Device.IsFirmwareVersionWheelBaseWQRUpdated,
                        sLatestVersionWheelBaseWQR);
                }

                if (m_Device.IsWheelRimFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRim,
                        m_Device.IsFirmwareVersionWheelRimUpdated,
                        sLatestVersionWheelRim);
                }

                if (m_Device.IsWheelRimButtonModuleConnected)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimButtonModule,
                        m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated,
                        sLatestVersionWheelRimButtonModule);

                    // Fixing refresh issue at runtime
                    if (!m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated)
                    {
                        // The broken-module button is updated only while the module is outdated;
                        // once it is current the button keeps whatever visibility was set before.
                        btnModuleUpdateBrokenFirmware.Visibility = m_Device.IsBrokenBMRFw() ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }

            // "CLSEGT Bentley special update feature"
            if (m_Device.IsWheelRimVideoConnected)
            {
                // Until the web check has supplied the latest video version, a blue "checking"
                // note is shown; WebUpdate_FirmwareUpdateDetected writes the real status when the
                // version arrives.
                if (m_WebUpdate.IsBentleyVideoVersionAcquired)
                {
                    string sLatestVersionWheelRimVideo = string.Format("{0}.{1}.{2}.{3}",
                        m_Device.LatestFirmwareVersionWheelRimVideo.Major,
                        m_Device.LatestFirmwareVersionWheelRimVideo.Minor,
                        m_Device.LatestFirmwareVersionWheelRimVideo.Patch,
                        m_Device.LatestFirmwareVersionWheelRimVideo.Revision);

                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimVideo, m_Device.IsFirmwareVersionWheelRimVideoUpdated, sLatestVersionWheelRimVideo);
                }

                // Default message, Checking online, please wait...
                else
                {
                    string sNote = "Checking online, please wait...";
                    PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimVideo,
                        sNote,
                        Brushes.Blue,
                        FontWeights.SemiBold,
                        16
                    );
                }

                FS_FIRMWARE_VERSION latestUsb;
                // The latest USB rim version for PSWBENT comes from the local table, given an
                // empty current version; the result feeds the rim row status just below.
                latestUsb = UtilFirmwareVersion.LatestFirmwareVersionWheelRim(FS_WHEEL_SWTYPE.PSWBENT, new FS_FIRMWARE_VERSION(), true);

                string sLatestVersionWheelRim = string.Format("{0}.{1}.{2}.{3}",
                         latestUsb.Major,
                         latestUsb.Minor,
                         latestUsb.Patch,
                         latestUsb.Revision);

                // The rim row status compares the USB rim version with the PSWBENT table, not the
                // base-connected rim values used earlier.
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRim,
                    UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(FS_WHEEL_BASETYPE.UNINITIALIZED, FS_WHEEL_SWTYPE.PSWBENT, m_Device.FirmwareVersionWheelSteeringWheelUsb, true),
                    sLatestVersionWheelRim);
            }

            // Pedals
            if (IsDevicePedalsFound && m_Device.IsPedalsConnectedViaUsb)
            {
                // USB pedals get a version status; pedals via the base keep the note from
                // ControlInitialize.
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionPedals,
                    m_Device.IsFirmwareVersionPedalsUpdated,
                    m_Device.LatestFirmwareVersionPedals);
            }

            // USB Adaptors
            // 1, 2, 3 Firmware
            if (IsDeviceUsbAdapterFound[0])
            {
                // Adapter statuses come from per-index latest values; the same is done for indexes
                // 1 and 2.
                string sFirmware = m_Device.LatestFirmwareVersionUsbAdapter(0);
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionUsbAdapter,
                    m_Device.IsFirmwareVersionUsbAdapterUpdated(0),
                    sFirmware);
            }

            if (IsDeviceUsbAdapterFound[1])
            {
                string sFirmware = m_Device.LatestFirmwareVersionUsbAdapter(1);
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionUsbAdapter2,
                    m_Device.IsFirmwareVersionUsbAdapterUpdated(1),
                    sFirmware);
            }

            if (IsDeviceUsbAdapterFound[2])
            {
                string sFirmware = m_Device.LatestFirmwareVersionUsbAdapter(2);
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionUsbAdapter3,
                    m_Device.IsFirmwareVersionUsbAdapterUpdated(2),
                    sFirmware);
            }
            // This overrides the enable set in ControlInitialize, so the button is on whenever any
            // firmware is outdated, even with no base.
            btnUpdateFirmware.IsEnabled = !m_Device.AllFirmwaresUpdated();
        }
        private void FirmwareVersionInfoUpdate(TextBlock txtInfo, bool IsUpdated, string LatestFirmware)
        {
            // Version Checking
            if (IsUpdated || "0.0.0.0" == LatestFirmware)
            {
                string sNote = "Firmware is up to date!";
                PrivateTextBlockPropertySet(txtInfo,
                    sNote,
                    Brushes.Green,
                    FontWeights.SemiBold,
                    16
                );
            }
            else
            {
                string sNote = "Firmware V" + LatestFirmware + " is available!";
                PrivateTextBlockPropertySet(txtInfo,
                    sNote,
                    Brushes.Red,
                    FontWeights.SemiBold,
                    16
                );
            }
        }
        /// <summary>
        /// Empty or null text leaves the current text in place and changes only colour, weight and
        /// size.
        /// </summary>
        private void PrivateTextBlockPropertySet(TextBlock txtInfo, string text, SolidColorBrush Foreground, FontWeight FontWeight, int FontSize)
        {
            if (!string.IsNullOrEmpty(text))
            {
                txtInfo.Text = text;
            }
            txtInfo.Foreground = Foreground;
            txtInfo.FontWeight = FontWeight;
            txtInfo.FontSize = (double)FontSize;
        }
        #endregion CONTROL INITIALIZATION

        #region FIRMWARE UPDATE
        /// <summary>
        /// Tries RefreshFirmwareInfo up to iWaitInSec times, sleeping one second after each miss.
        /// With the default 20 a missing base takes about 20 s plus enumeration time. Because every
        /// try re-enumerates, callers also use it just to refresh m_Device; with bErrorMessageShow
        /// false a failure returns silently.
        /// </summary>
        private bool WheelBaseConnectionCheck(int iWaitInSec = 20, bool bErrorMessageShow = true)
        {
            bool bDeviceConnected = false;
            for (int i = 0; i < iWaitInSec; i++)
            {
                // A true result means Initialize found a base; other devices may still be missing.
                if (RefreshFirmwareInfo())
                {
                    bDeviceConnected = true;
                    UtilLogger.Log("DeviceConnectionCheck true == bDeviceConnected");
                    break;
                }
                else
                {
                    UtilLogger.Log("DeviceConnectionCheck...waiting");
                    Thread.Sleep(1000);
                }
            }
            if (false == bDeviceConnected)
            {
                if (bErrorMessageShow)
                {
                    // After the error dialog, LogsCollect gathers the diagnostics the message
                    // refers to.
                    UtilLogger.Log("ERROR: WheelBaseConnectionCheck DeviceConnectionCheck false == bDeviceConnected <---", true); // must display!
                    string sNote = "Failed to detect Jalnerio Wheel Base or has been disconnected from PC!" + Environment.NewLine + Environment.NewLine;
                    sNote += "Please note of the following details:" + Environment.NewLine;
                    sNote += " - Is the Tuning Menu still working properly?" + Environment.NewLine;
                    sNote += " - What is the color of the LED power indicator? Is it flashing?" + Environment.NewLine;
                    sNote += " - Is the Wheel Base listed in the Game Controllers Panel?" + Environment.NewLine + Environment.NewLine;
                    sNote += "Please close the Firmware Manager, restart the Wheel Base and retry the update." + Environment.NewLine + Environment.NewLine;
                    sNote += "If the problem persists, please contact JALNERIO support and send the latest \"JalnerioDiag_<date>_<time>.zip\" for analysis." + Environment.NewLine + Environment.NewLine;
                    sNote = sNote + "Click \"OK\" to show folder with \"JalnerioDiag_<date>_<time>.zip\"";

                    MessageBox.Show(sNote, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Error);

                    UtilLogger.LogsCollect();
                    return bDeviceConnected;
                }
            }
            return bDeviceConnected;
        }
        /// <summary>
        /// Builds the pre-flash note, decides whether the dialog offers the downgrade-to-motor
        /// option and whether a base downgrade is allowed, and shows the prompt. On cancel it hides
        /// the wait screen, resets m_step and the manual mode, and returns false.
        /// </summary>
        private bool PrivateWheelBaseNoteShow(int iNoteDisplayDelay = 5)
        {
            string sNote = string.Empty;

            // XBO or PS4 version only
            if (m_Device.IsWheelBasePS4Compatible)
            {
                sNote += "- [PlayStation Version only] Wheel Base will reboot into PlayStation Mode after firmware update." + Environment.NewLine + Environment.NewLine;
            }
            else if (m_Device.IsWheelRimXboxOneCompatible)
            {
                sNote += "- [Xbox Version only] Wheel Base will reboot into Xbox One Mode after firmware update." + Environment.NewLine + Environment.NewLine;
            }

            bool bDowngradeToPDDMotorV30 = false;
            // The motor option is offered for DD bases whose motor is outdated or during a
            // downgrade.
            if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated || m_IsCurrentlyDowngradingFirmware)
            {
                // ManualFirmwareDowngradeToPDDMotorV30 for PDD (DD, not ST)
                if (m_Device.IsWheelBaseDD)
                {
                    bDowngradeToPDDMotorV30 = true;
                }
            }
            // The wait screen is shown behind the prompt and stays up until the flash or its
            // failure hides it.
            WaitScreenDisplay(true);

            bool bIsWheelBaseFirmwareDowngradeAllowed = true;
            // Podium DD bases with base major below 669 and revision 0 get no downgrade option,
            // and the tuning-menu save is forced off below.
            if (m_Device.IsWheelBasePodiumDD && m_Device.FirmwareVersionWheelBase.Major < 669 && m_Device.FirmwareVersionWheelBase.Revision == 0)
            {
                bIsWheelBaseFirmwareDowngradeAllowed = false;
            }

            // The out argument overwrites m_bTuningMenuSaveAndReload with the user's choice before
            // the base flash uses it.
            if (!m_FirmwareManager.UpdatePromptShow(this,
                    "Please Note:",
                    sNote,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                    iNoteDisplayDelay,
                    out m_bTuningMenuSaveAndReload,
                    m_Device.HasWheelBaseMultipleTopLevelCollection,
                    bDowngradeToPDDMotorV30,
                    0,
                    bIsWheelBaseFirmwareDowngradeAllowed
                )
            )
            {
                WaitScreenDisplay(false);
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                m_ModeManualUpdate = -1;
                return false;
            }

            if (!bIsWheelBaseFirmwareDowngradeAllowed)
            {
                // This overrides the user's choice, so no tuning data is saved or reloaded in this
                // case.
                m_bTuningMenuSaveAndReload = false;
            }
            return true;
        }
        /// <summary>
        /// Entry point for an automatic update, also re-entered by btnNext_Click for the second
        /// semantic-version pass. It handles the major-38 motor case, shows the changelog, and
        /// starts the update unless the changelog was rejected.
        /// </summary>
        private void btnUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnUpdateFirmware_Click >> ");

            // Downgrade stays off during the update; PrivateStepFinish enables it again when base
            // and motor are current.
            btnDowngradeFirmware.IsEnabled = false;

            // Broken motor v38 upgrade
            if (38 == m_Device.FirmwareVersionWheelBaseMotor.Major &&
                m_Device.FirmwareVersionWheelBase.Major >= 669 &&
                m_Device.FirmwareVersionWheelBase.Major <= 672)
            {
                m_FirmwareManager.CustomMessageBoxShow(this,
                        "Please be informed: ",
                        "Due to recent internal hardware communication changes,\nyour Podium Direct Direct will be updated first to Wheel Base firwmare V687 before being updated to the latest firmwares.\n\n",
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                        0,
                        0,
                        ref IsXCancelButtonPressed
                    );

                // Closing the notice with X abandons the update before any flag or downgrade level
                // is changed.
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("btnUpdateFirmware_Click true == IsXCancelButtonPressed");
                    return;
                }

                // Upgrade to PDD motor v30, then upgrade to normal v42+
                m_FirmwareManager.FirmwareDowngradeLevelSet(1);
                m_IsCurrentlyUpgradingFromPDDMotorV38 = true;
            }

            // Null arguments make the changelog auto-close after 10 s; a false result sets
            // m_CancelUpdate, which PrivateAutoFirmwareUpdateStart reads next.
            lnkViewChangelog_Click(null, null);

            if(m_Device.IsUpgradingFirmwareWithTMV2())
            {
                m_FirmwareManager.MessageTMV2Show(this);
            }
            // Only sets the warning flag; the warning itself appears in PrivateStepFinish.
            if (m_Device.IsPddUpgradingToSemanticVersioning())
            {
                m_bShowPddDowngradeWarning = true;
            }

            PrivateAutoFirmwareUpdateStart();
        }
        /// <summary>
        /// Picks the first step by device priority: a base first, then a directly attached video
        /// rim, then USB pedals, then any USB adapter. It disables the mode checkbox and update
        /// button and runs the state machine; downgrades enter here too.
        /// </summary>
        private void PrivateAutoFirmwareUpdateStart()
        {
            UtilLogger.Log("btnUpdateFirmware_Click >> ");

            // A rejected changelog consumes the flag, undoes any downgrade level set by the
            // major-38 path, and returns before any state changes.
            if (m_CancelUpdate)
            {
                m_CancelUpdate = false;
                UtilLogger.Log("lnkViewChangelog_Click = false. Update Cancelled. ");
                m_FirmwareManager.FirmwareDowngradeLevelSet(0);
                return;
            }

            // Detect wheel base
            if (m_Device.IsWheelBaseConnected)
            {
                // The result is ignored; the call only makes m_Device current in case the base was
                // unplugged since the last refresh.
                WheelBaseConnectionCheck(); // Check in case of wiring disconnect while start updating

                // The major-38 path starts at the base step; otherwise the machine starts at the
                // motor step, which the block below may change.
                if (m_IsCurrentlyUpgradingFromPDDMotorV38)
                {
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                }
                else
                {
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                }

                bool bMotorUpdatePending = false;
                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
                {
                    if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated || m_IsCurrentlyDowngradingFirmware)
                    {
                        // On the first move to semantic versioning, the WQR is flashed before
                        // anything else; the WQR step advances m_step one past the motor step set
                        // above, and the machine continues from there.
                        if (!m_IsWqrAndMotorUpdatedToSemanticVersion && m_Device.HasSemanticVersioning && m_Device.IsFirstUpdateToSemanticVersioning)
                        {
                            m_IsCurrentlyUpdatingToSemanticVersion = true;
                            // QRv25 need to update first, before semantic V2 semantic FW 1.2.0 (PROD beta, production)
                            if (false == PrivateStepWheelBaseWQRUpdate())
                            {
                                return;
                            }

                            // Update to Semantic V2 semantic
                            PrivateFirmwareUpdateNextStep();
                            // Returns before the checkbox and button are disabled at the end of
                            // this method.
                            return;
                        }

                        // Otherwise direct motor update
                        bMotorUpdatePending = true;
                    }
                }

                // Direct to WB update
                if (!bMotorUpdatePending)
                {
                    // With no motor flash pending the machine starts at the base step, whether the
                    // motor is current or the base has no motor.
                    if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable && m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
                    {
                        UtilLogger.Log("MainWindow::PrivateAutoFirmwareUpdateStart BaseMotorUpdated. step=WHEEL_BASE_UPDATE");

                        m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                    }
                    else if (false == m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
                    {
                        m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                    }
                }
            }

            // Detect wheel rim improved from base
            else if (m_Device.IsWheelRimVideoConnected)
            {
                // A directly attached video rim without a base starts at the USB rim step.
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE;
            }

            // Detect USB adapter
            else if (m_Device.IsPedalsConnectedViaUsb)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
            }
            else if (m_Device.IsUsbAdapterConnected(0) || m_Device.IsUsbAdapterConnected(1) || m_Device.IsUsbAdapterConnected(2))
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            }

            // Controls are disabled before the first step so the user cannot start a second run;
            // PrivateStepFinish and manual-finish handling re-enable the checkbox.
            chkManualUpdateMode.IsEnabled = false;
            btnUpdateFirmware.IsEnabled = false;

            PrivateFirmwareUpdateNextStep();
        }
        /// <summary>
        /// Runs the state machine. The if blocks are in step order and each checks m_step after the
        /// previous block may have advanced it, so one call can run several steps. A block returns
        /// when it must wait for an arrival, a click or a page event, and those later call this
        /// method again.
        /// </summary>
        private void PrivateFirmwareUpdateNextStep()
        {
            UtilLogger.Log("PrivateFirmwareUpdateNextStep >> " + m_step);

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_step)
            {
                // A false result means the connection check failed or the motor flash was
                // cancelled or failed; the step has already finished or reset the state where
                // needed.
                if (false == PrivateStepWheelBaseMotorUpdate())
                {
                    return;
                }

                // During the motor-V30 downgrade, level 3 is set right after the motor flash so
                // the following steps are blocked.
                if (m_IsCurrentlyDowngradingToPDDMotorV30)
                {
                    m_FirmwareManager.FirmwareDowngradeLevelSet(3); // Make sure all other updates are blocked
                }
                else if (!m_IsDowngradeToPDDMotorV30Finished)
                {
                    // The motor step that runs after the V30 downgrade has been cleared sends the
                    // machine straight to motor calibration, and the downgrade counts as finished.
                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION;
                    m_IsDowngradeToPDDMotorV30Finished = true;
                }
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_step)
            {
                // IMPORTANT: Wheel Base is updated last on POD/CSL DD due to update lissajous pattern
                // BUT!!! On sound pending update for motor v1.43+ or higher, update base first and then motor
                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable && false == m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
                {
                    // A base step with an outdated motor flashes the motor first and comes back
                    // here for the base.
                    UtilLogger.Log("PrivateFirmwareUpdateNextStep updating MOTOR before WB update........");

                    m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                    if (false == PrivateStepWheelBaseMotorUpdate())
                    {
                        return;
                    }
                }

                // The base step either waits for the base to return (the timer tick resumes) or
                // calls this method again itself, so this call ends here.
                PrivateStepWheelBaseUpdate();
                return; // Next step in callback, waiting on device arrival
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                // In PC mode the console check advances m_step and the blocks below continue; in
                // PS or XBO mode it shows an instruction and the next blocks do nothing.
                PrivateStepWheelBaseConsoleCheck();
            }

            // During the major-38 upgrade and the V30 downgrade the machine stops here; the timer
            // tick continues it after the base has arrived.
            if (m_IsCurrentlyUpgradingFromPDDMotorV38 || m_IsCurrentlyDowngradingToPDDMotorV30)
            {
                return;
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION == m_step)
            {
                PrivateStepWheelBaseMotorCalibrate();
            }

            // Checked after each group of steps so a manual update ends as soon as its last step
            // has passed.
            if (IsManualUpdateModeFinished(m_step))
            {
                return;
            }

            // Call the following steps while waiting for arrivals or when the above are skipped
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step)
            {
                // Center calibration either shows the calibration screen and waits for Next, or
                // advances m_step when no calibration is needed.
                PrivateStepWheelBaseCenterCalibrate();
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.TUNING_MENU_RELOAD == m_step)
            {
                PrivateStepTuningMenuReload();
            }

            if (IsManualUpdateModeFinished(m_step))
            {
                return;
            }

            // wait until the instruction is being confirmed by the user
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step)
            {
                // True means the shifter screen is showing; the current gear, -1 at first, is then
                // sent to the device.
                if (PrivateStepWheelBaseShifterCalibrate())
                {
                    m_Device.WheelBaseShifterCalibrate(m_gear);
                }
            }

            if (IsManualUpdateModeFinished(m_step))
            {
                return;
            }

            // A downgrade ends once shifter calibration is passed; the WQR, rim, module and USB
            // steps are skipped.
            if (true == m_IsCurrentlyDowngradingFirmware && m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION)
            {
                FirmwareDowngradeFinished();
                return;
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_step)
            {
                // A false result leaves m_step where the step left it and ends this call.
                if (false == PrivateStepWheelBaseWQRUpdate())
                {
                    return;
                }
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_step)
            {
                // The rim step returns false both on failure and when it is waiting for an arrival
                // at the console check.
                if (false == PrivateStepWheelRimUpdate())
                {
                    return;
                }
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_step)
            {
                if (false == PrivateStepWheelRimModuleUpdate())
                {
                    return;
                }
            }

            // The USB rim and video steps do nothing for a rim attached through the base, apart
            // from advancing.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE == m_step)
            {
                if (false == PrivateStepUsbWheelRimUpdate())
                {
                    return;
                }
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
            {
                if (false == PrivateStepUsbWheelRimVideoUpdate())
                {
                    return;
                }
            }

            // The pedal and adapter steps advance m_step themselves when they finish, and on
            // cancel they run PrivateStepFinish.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS == m_step)
            {
                if (false == PrivateStepUsbPedalsUpdate())
                {
                    return;
                }
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER == m_step)
            {
                if (false == PrivateStepUsbAdapterUpdate())
                {
                    return;
                }
            }

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.MAX == m_step)
            {
                // MAX is reached only after every step above has advanced; the finish step reports
                // and resets.
                PrivateStepFinish();
            }
        }
        /// <summary>
        /// Flashes the base: shows the note, optionally saves tuning data, caches the module state,
        /// puts the base into update mode, and waits for the matching updater process. On success
        /// it clears the arrival flag and sets m_bWheelBaseGetsUpdated.
        /// </summary>
        public bool PrivateWheelBaseFirmwareUpdate(int iNoteDisplayDelay = 5)
        {
            UtilLogger.Log("--------------------------------->> WheelBaseFirmwareUpdate initiated");

            // Cleared first so that a cancel or failure below leaves it false and later
            // calibration steps skip.
            m_bWheelBaseGetsUpdated = false;

            // Show Note
            if (!PrivateWheelBaseNoteShow(iNoteDisplayDelay))
            {
                return false;
            }

            // IMPORTANT:  Save before update since downgrade is always faster!!!
            if (m_bTuningMenuSaveAndReload)
            {
                // Saved before the flash, while the old firmware still answers.
                m_Device.WheelTuningMenuDataSave();
            }

            // Cache current BME control state
            m_IsBMEPreviouslyConnected = m_Device.IsWheelRimButtonModuleConnected;

            // MODE 0
            if (m_Device.IsWheelBaseCSWV1)
            {
                // CSW V1 bases enter update mode through a dialog; a false result means the base
                // updater never appeared.
                if (false == CSWV1UpdateModeSet())
                {
                    WaitScreenDisplay(false);
                    return false;
                }
            }
            else
            {
                // True when the checkbox is unchecked, which is automatic mode, and passed
                // unchanged to EufeUpdaterStart.
                bool bIsManualUpdateActive = (false == chkManualUpdateMode.IsChecked) ? true : false;
                if (m_Device.IsWheelBaseEufe)
                {
                    m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.WB, bIsManualUpdateActive, false);
                }
                else
                {
                    // Non-EUFE bases are switched to their bootloader directly, and the updater
                    // process is expected to start by itself.
                    m_Device.WheelBaseBootloaderModeSet();
                }
            }

            string sLoadedUpdaterName = m_Device.IsWheelBaseEufe ? "FirmwareUpdaterEufe" : "FwClubSportBaseUpdater";
            // The updater name depends on the base type; if it does not appear within the limit, a
            // connection check with an error message runs before false is returned.
            if (false == m_FirmwareManager.UpdaterWait(sLoadedUpdaterName, 60))
            {
                // Check for possible motor/base disconnect before throwing error dialog
                WheelBaseConnectionCheck(bErrorMessageShow: true);

                WaitScreenDisplay(false);
                UtilLogger.Log("PrivateWheelBaseFirmwareUpdate UpdaterWait for FwClubSportBaseUpdater failed!");
                return false;
            }

            WaitScreenDisplay(false);

            // The flag is cleared after the updater started, so only the base coming back after
            // the flash counts as the arrival the timer waits for.
            m_bJalnerioDeviceDetected = false;
            m_bWheelBaseGetsUpdated = true;
            UtilLogger.Log("<<--------------------------------- WheelBaseFirmwareUpdate ended");
            return true;
        }
        /// <summary>
        /// Shows the CSW V1 dialog modally and reports whether the base updater process is running
        /// once it closes. The timer tick closes the dialog when that process appears.
        /// </summary>
        private bool CSWV1UpdateModeSet()
        {
            UtilLogger.Log("CSWV1UpdateModeSet");
            m_CswV1dlg = new DlgWheelBaseV1();
            m_CswV1dlg.Owner = this;
            m_CswV1dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_CswV1dlg.ShowDialog();

            bool bIsCSWV1InUpdateMode = m_FirmwareManager.IsUpdaterRunning("FwBaseUpdateWindow");
            UtilLogger.Log("CSWV1UpdateModeSet IsCSWV1InUpdateMode = " + bIsCSWV1InUpdateMode);
            return bIsCSWV1InUpdateMode;
        }
        /// <summary>
        /// Starts the updater for the motor, WQR, rim, button module or USB rim targets. EUFE
        /// targets re-read their version and use the EUFE updater; the USB rim uses target 10 for
        /// video. All other targets switch the base's CDC mode, and the method waits up to the
        /// limit for the updater process.
        /// </summary>
        private bool PrivateWheelBaseMotorOrRimUpdate(byte mode, bool IsRecoveryAttempt = false)
        {
            UtilLogger.Log("--------------------------------->> WheelBaseMotorOrRimUpdate initiated > MODE: " + mode);

            // This ends up true in automatic mode (checkbox unchecked), the same convention as in
            // PrivateWheelBaseFirmwareUpdate.
            bool IsManualUpdateModeActive = false;

            // ToogleButton/CheckBox have three states.If IsChecked true the state is true, if it's false the state is false, but if the state is indeterminated the state is null.
            IsManualUpdateModeActive = (false == chkManualUpdateMode.IsChecked) ? true : false;

            // EUFE
            if (m_Device.IsWheelBaseEufe && JalnerioDevice.CDC_MODE.WQR == mode)
            {
                // The version is re-read just before starting, so the updater uses a current
                // value.
                m_Device.EufeQrVersionRecheck();
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.QR, IsManualUpdateModeActive, false);
            }
            else if (m_Device.IsWheelBaseEufe && JalnerioDevice.CDC_MODE.STEERING_WHEEL == mode)
            {
                m_Device.EufeSwVersionRecheck();
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.SW, IsManualUpdateModeActive, false);
            }
            else if (m_Device.IsWheelBaseEufe && JalnerioDevice.CDC_MODE.BUTTON_MODULE == mode)
            {
                m_Device.EufeSwExtVersionRecheck();
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.SW_EXT, IsManualUpdateModeActive, false);
            }
            else if (m_Device.IsWheelRimVideoConnected && JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB == mode)
            {
                // USB rim targets take the auto flag from m_EufeUsbSteeringUpdateAuto rather than
                // from the checkbox.
                m_FirmwareManager.EufeUpdaterStart(FirmwareManager.EUFE_TARGET.SW, m_EufeUsbSteeringUpdateAuto, true);
            }
            else if(m_Device.IsWheelRimVideoConnected && JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB == mode)
            {
                m_FirmwareManager.EufeUpdaterStart(10, m_EufeUsbSteeringUpdateAuto, true);
            }
            else
            {
                // Every mode not matched above, including the motor and non-EUFE rim, WQR and
                // module targets, goes through the base's CDC mode switch.
                m_Device.CDCModeSet(mode);          // MODE 1 no QR
            }

            // EUFE bases and directly attached rims are watched through the EUFE updater;
            // everything else through the motor updater name.
            string sLoadedUpdaterName = (m_Device.IsWheelBaseEufe || m_Device.IsWheelRimVideoConnected) ? "FirmwareUpdaterEufe" : "FwBaseMotorUpdater";
            if (false == m_FirmwareManager.UpdaterWait(sLoadedUpdaterName, 60))
            {
                UtilLogger.Log("ERROR: PrivateWheelBaseMotorOrRimUpdate failed! A problem has been encountered while starting Update Mode", true); // must display!

                string sNote = string.Empty;
                // A recovery attempt gets a shorter message saying the base must be restarted by
                // hand.
                if (IsRecoveryAttempt)
                {
                    sNote = "Firmware Manager failed to recover and restart the " + Util.UpdateModeStringNameGet(mode) + " to Update Mode." + Environment.NewLine + Environment.NewLine;
                    sNote += "Wheel Base must be manually restarted to return to normal mode." + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    sNote = "A problem has been encountered while starting Update Mode (" + Util.UpdateModeStringNameGet(mode) + ")." + Environment.NewLine + Environment.NewLine;
                    sNote += "Please note of the following details:" + Environment.NewLine;
                    sNote += " - Is the Tuning Menu still working properly?" + Environment.NewLine;
                    sNote += " - What is the color of the LED power indicator? Is it flashing?" + Environment.NewLine;
                    sNote += " - Is the Wheel Base listed in the Game Controllers Panel?" + Environment.NewLine + Environment.NewLine;
                    sNote += "Please close the Firmware Manager, restart the Wheel Base and retry the update." + Environment.NewLine + Environment.NewLine;
                }

                sNote += "If the problem persists, please contact JALNERIO support and send the latest \"JalnerioDiag_<date>_<time>.zip\" for analysis." + Environment.NewLine + Environment.NewLine;
                sNote += "Click \"OK\" to show folder with \"JalnerioDiag_<date>_<time>.zip\"";

                MessageBox.Show(sNote, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Error);

                // Diagnostics are collected after the dialog closes, and false is returned.
                UtilLogger.LogsCollect();
                return false;
            }

            UtilLogger.Log("<<--------------------------------- WheelBaseMotorOrRimUpdate ended");
            return true;
        }
        /// <summary>
        /// Puts USB pedals in bootloader mode and waits up to 10 for their updater; on failure it
        /// refreshes the device info so the display matches reality, then returns false.
        /// </summary>
        private bool PrivatePedalsViaUsbUpdate() // unable to check "wWheelBaseConnectionCheck();" if parsing already initialized
        {
            UtilLogger.Log("PrivatePedalsViaUsbUpdate >>");
            m_Device.PedalsUsbBootloaderModeSet();

            if (false == m_FirmwareManager.UpdaterWait("FwPedalsUpdater", 10))
            {
                RefreshFirmwareInfo();
                UtilLogger.Log("PrivateStepUsbPedalsUpdate UpdaterWait for FwPedalsUpdater failed!");
                return false;
            }

            UtilLogger.Log("PrivatePedalsViaUsbUpdate <<");
            return true;
        }
        /// <summary>
        /// Same as the pedal path for USB adapter index 0 to 2, with the adapter updater name.
        /// </summary>
        private bool PrivateUsbAdapterUpdate(int index)
        {
            UtilLogger.Log("PrivateUsbAdapterUpdate >> index:" + index);

            m_Device.UsbAdapterBootloaderModeSet(index);

            if (false == m_FirmwareManager.UpdaterWait("FwClubSportUsbUpdater", 10))
            {
                RefreshFirmwareInfo();
                UtilLogger.Log("PrivateStepUsbPedalsUpdate UpdaterWait for FwClubSportUsbUpdater failed!");
                return false;
            }

            UtilLogger.Log("PrivateUsbAdapterUpdate <<");
            return true;
        }
        #endregion FIRMWARE UPDATE

        #region FIRMWARE UPDATE STEP
        /// <summary>
        /// Shows or hides the instruction overlay and Next button, optionally changes the picture,
        /// and records which instruction is showing. A null URI keeps the old picture but records
        /// NONE.
        /// </summary>
        private void PrivateInstructionsPropertySet(Visibility visInstruction, Uri uriPicInstruction, Visibility visBtnNext, bool bBtnNextEnabled = true)
        {
            cnvInstruction.Visibility = visInstruction;
            picInstruction.Visibility = visInstruction;
            btnNext.Visibility = visBtnNext;
            btnNext.IsEnabled = bBtnNextEnabled;

            // Focus goes to Next only when it is enabled, so Enter confirms the step.
            if (bBtnNextEnabled)
            {
                btnNext.Focus();
            }

            if (null != uriPicInstruction)
            {
                picInstruction.Source = new BitmapImage(uriPicInstruction);
            }

            m_CurrentDisplayInstruction = PrivateCurrentDisplayInstructionSet(uriPicInstruction);
        }
        /// <summary>
        /// Classifies the picture by substring. Any path with "XBO" means the XBO mode switch, and
        /// "TIP_PS4_TO_PC_MODE_CSL" means the PS switch. Everything else, such as
        /// "Image/OTHERS/TIP_PLEASE_WAIT.jpg", is NONE.
        /// </summary>
        private int PrivateCurrentDisplayInstructionSet(Uri uriPicInstruction)
        {
            if (null == uriPicInstruction)
            {
                return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
            }
            else if (uriPicInstruction.OriginalString.Contains("XBO"))
            {
                return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB;
            }
            else if (uriPicInstruction.OriginalString.Contains("TIP_PS4_TO_PC_MODE_CSL"))
            {
                return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS;
            }
            return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
        }
        /// <summary>
        /// Acts on the mode reported by device-change handling. PS mode shows the switch picture
        /// without a Next button, and the tick continues once the mode becomes PC. XBO mode shows a
        /// picture with Next. Any other mode refreshes and advances, and the mode is returned so
        /// the tick can tell PC apart.
        /// </summary>
        private int PrivateStepWheelBaseConsoleCheck(int iWaitDeviceConnectionCheck = 2)
        {
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck >>");
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck m_DeviceMode:" + m_DeviceMode);
            WaitScreenDisplay(false);
            
            if (FirmwareManager.MODE_PID.PS == m_DeviceMode)
            {
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing PS mode instruction");
                Uri uriPicInstruction = new Uri(m_Device.PicPs4ToPcWheelRimGet(), UriKind.Relative);
                // Next is hidden, so only the timer tick's PS-to-PC check can continue from here.
                PrivateInstructionsPropertySet(Visibility.Visible, uriPicInstruction, Visibility.Collapsed, true);
            }
            else if (FirmwareManager.MODE_PID.XBO == m_DeviceMode)
            {
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing XBO mode instruction");
                // CSL+, CSR Elite, CSR Elite+, CSP (PID 0x00F9) > COMPETITION
                // CSP V3 (PID 0x6215), P212, BCP Xbox > PC Factory, PBMW Xbox > COMPETITION
                // CSL DD, CSC, CSR Accel Competition, CS Advance RS > COMPETITION
                PrivateStepSWXboxModeChangePrompt();
            }
            else
            {
                // The refresh makes the device info current for the steps that follow.
                RefreshFirmwareInfo();
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck proceeding to next step");
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck <<");
            return m_DeviceMode;
        }
        private void PrivateStepSWXboxModeChangePrompt()
        {
            // The picture depends on the switch type from device-change handling and on whether a
            // module was attached before the base flash; the cached flag is then cleared so it is
            // used only once.
            string sPicInstructionUri = UtilDevice.PicXboxToPcWheelRimGet(m_XboModeSwType, m_IsBMEPreviouslyConnected);
            m_IsBMEPreviouslyConnected = false;

            Uri uriPicInstruction = new Uri(sPicInstructionUri, UriKind.Relative);
            PrivateInstructionsPropertySet(Visibility.Visible, uriPicInstruction, Visibility.Visible, true);
        }
        /// <summary>
        /// Offers center calibration after a base flash. If the rim is not reported, it re-reads
        /// settings twice at 50 ms, and on the third pass asks the user to attach a rim and
        /// refreshes. With a rim it shows the calibration screen and waits; otherwise it advances
        /// m_step. A failed connection check returns false.
        /// </summary>
        private bool PrivateStepWheelBaseCenterCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate >>");
            // For a V1/V1.5 base to be able to detect the wheel center after the update, a wheel should be connected.
            // If no wheel is connected, the user is asked to connect a wheel.
            if (false == WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate failed! false == DeviceConnectionCheck");
                return false;
            }

            // Three passes: passes 0 and 1 only re-read settings; pass 2 prompts and refreshes,
            // and the loop then ends whatever the result.
            for (int iRetryCount = 0; iRetryCount < 3; iRetryCount++)
            {
                if (!m_Device.IsWheelRimConnected &&
                    m_bWheelBaseGetsUpdated)
                {
                    if (iRetryCount < 2)
                    {
                        UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate iRetryCount:" + iRetryCount);
                        Thread.Sleep(50);
                        if (m_Device.HasWheelSettingsChanged())
                        {
                            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate true == HasRimSettingsChanged");
                        }
                    }
                    else
                    {
                        string sSteeringWheelNote = string.Empty;
                        m_FirmwareManager.CustomMessageBoxShow(this, "Steering wheel is not attached.", "Please attach a steering wheel now to perform center calibration." + sSteeringWheelNote + "\n\nClick 'OK' after a steering wheel has been attached.\n\n", DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, 0, ref IsXCancelButtonPressed);

                        WheelBaseConnectionCheck();
                    }
                }
            }

            if (m_Device.IsWheelRimConnected &&
                m_bWheelBaseGetsUpdated)
            {
                // A blank picture sits behind the calibration controls; Next stays disabled until
                // the calibrate button is pressed.
                Uri uriPicInstruction = new Uri("Image/OTHERS/BLANK.jpg", UriKind.Relative);
                PrivateInstructionsPropertySet(Visibility.Visible, uriPicInstruction, Visibility.Visible, false);
                pnlTextWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                picRimWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                picRimWheelBaseCenterCalibrate.Source = new BitmapImage(new Uri(m_Device.PicWheelRimGet(false), UriKind.Relative));
                btnWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                btnWheelBaseCenterCalibrate.IsEnabled = true;

                // The rim picture swings back to center as a cue for the user.
                SteeringWheelCentreAnimation();

                // A manual WQR update may skip calibration, so Next is enabled with a SKIP label
                // here.
                if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate)
                {
                    btnNext.IsEnabled = true;
                    txtBtnNext.Text = "S K I P";
                }
            }
            else
            {
                // Handle the wheel rim issue immediately after MCU Basestation update is finished
                m_step++;
            }

            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate <<");
            return true;
        }
        /// <summary>
        /// Reloads saved tuning data when the user chose that, stores the tuning setting after a
        /// base flash, and always advances.
        /// </summary>
        private void PrivateStepTuningMenuReload()
        {
            UtilLogger.Log("PrivateStepTuningMenuReload >>");

            if (m_bTuningMenuSaveAndReload)
            {
                m_Device.WheelTuningMenuDataReload();
            }

            if (m_bWheelBaseGetsUpdated)
            {
                m_Device.WheelTuningMenuSettingStore();
            }

            m_step++; // Next step
            UtilLogger.Log("PrivateStepTuningMenuReload <<");
        }
        /// <summary>
        /// Offers shifter calibration after a base flash when an H shifter is attached. It
        /// re-checks up to three times at 10 ms and stops early if the shifter is no longer
        /// reported. It shows the picture for m_gear with a skip button and returns true, or
        /// advances m_step and returns false.
        /// </summary>
        private bool PrivateStepWheelBaseShifterCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate >>");
            bool isShifterConnected = false;
            if (m_Device.IsShifterModeHConnected && m_bWheelBaseGetsUpdated)
            {
                for (int iRetryCount = 0; iRetryCount < 3; iRetryCount++)
                {
                    UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate iRetryCount:" + iRetryCount);
                    Thread.Sleep(10);
                    if (m_Device.HasWheelSettingsChanged())
                    {
                        UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate true == HasWheelSettingsChanged");
                        if (!m_Device.IsShifterModeHConnected)
                        {
                            break;
                        }
                    }

                }
            }

            if (m_Device.IsShifterModeHConnected && m_bWheelBaseGetsUpdated)
            {
                //After a firmware update and a bus reset a calibration of the shifter lever should be carried out.    
                Uri uriPicInstruction = new Uri(m_Device.PicShifterCalGet(m_gear), UriKind.Relative);
                PrivateInstructionsPropertySet(Visibility.Visible, uriPicInstruction, Visibility.Visible, true);
                btnShifterCalibrateSkip.Visibility = Visibility.Visible;

                isShifterConnected = true;
                // Past gear 7 the Next label reads FINISH, because btnNext_Click stops calibrating
                // at gear 8.
                if (m_gear > 7)
                {
                    txtBtnNext.Text = "F I N I S H";
                }
            }
            else
            {
                m_step++; // Next step
            }
            UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate <<");
            return isShifterConnected;
        }
        /// <summary>
        /// Checks the base and flashes it when outdated or downgrading. On a failed flash it
        /// re-enables the checkbox and resets the downgrade level without advancing. After
        /// advancing it waits for the base arrival when a flash started, and otherwise continues
        /// the machine directly.
        /// </summary>
        private void PrivateStepWheelBaseUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseUpdate >>");
            // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseUpdate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return;
            }

            if (m_Device.IsWheelBaseConnected)
            {
                m_IsWheelBaseIncludedInUpdates = true;
                if (!m_Device.IsFirmwareVersionWheelBaseUpdated || m_IsCurrentlyDowngradingFirmware)
                {
                    // m_step is left on the base step here, so a retry would start from it.
                    if (!PrivateWheelBaseFirmwareUpdate())
                    {
                        UtilLogger.Log("PrivateStepWheelBaseUpdate PrivateWheelBaseFirmwareUpdate failed!");
                        chkManualUpdateMode.IsEnabled = true;
                        m_FirmwareManager.FirmwareDowngradeLevelSet(0);
                        return;
                    }
                }

                m_step++; // Next step
            }

            // Wait for Wheel Base arrival and skip auto update
            if (m_bWheelBaseGetsUpdated)
            {
                // The timer tick resumes the machine when the flashed base arrives.
                WaitScreenDisplay(true);
            }
            else
            {
                // No flash happened, so no arrival will come and the next steps run now.
                PrivateFirmwareUpdateNextStep();
            }
            UtilLogger.Log("PrivateStepWheelBaseUpdate <<");
        }
        /// <summary>
        /// Runs the motor flash or skips to the WQR step. EUFE bases return true without changing
        /// m_step. Cancel or failure runs PrivateStepFinish and returns false; success sets the
        /// motor flag and advances.
        /// </summary>
        private bool PrivateStepWheelBaseMotorUpdate() // unable to check "wWheelBaseConnectionCheck();" if parsing already initialized
        {
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate >>");
            // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized

            if (false == WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorUpdate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return false;
            }

            // NOTE: FW parsing already initialized when CSL V2 update thru EUFE will not work since base status is >  FS_ConnectionProcess::POLLING (timing). no more parsing!!!

            // EUFE skip check
            if (m_Device.IsWheelBaseEufe)
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorUpdate IsWheelBaseEufe");
                return true;
            }

            // No motor, or a current motor without a downgrade, jumps straight to the WQR step.
            if (!m_Device.IsWheelBaseMotorFirmwareUpdateCapable || (m_Device.IsFirmwareVersionWheelBaseMotorUpdated && !m_IsCurrentlyDowngradingFirmware))
            {
                // ADVANCE USERS ONLY!!!
                // in case user dont have base firmware release that includes Motor firmware,
                // user will have option to update Motor manually

                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
            }
            else
            {
                WaitScreenDisplay(true);

                string sNote1 = "Info:";
                string sNote2 = " - " + m_Device.WheelBaseProductNameGet() + " Motor firmware will be updated." + Environment.NewLine;
                if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated || m_IsCurrentlyDowngradingFirmware)
                {
                    if (m_Device.IsWheelBasePodiumDD)
                    {
                        // The fan note goes into the dialog title argument, sNote1, not into the
                        // body.
                        sNote1 += Environment.NewLine + Environment.NewLine + " - Fan may run at full speed after Motor firmware update. Fan will return to normal speed after the Wheel Base firmware update.";
                    }
                }

                m_FirmwareManager.CustomMessageBoxShow(this,
                        sNote1,
                        sNote2,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                        0,
                        0,
                        ref IsXCancelButtonPressed
                    );

                // The X button, not OK, cancels the whole update.
                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("PrivateStepWheelBaseMotorUpdate true == IsXCancelButtonPressed");
                    PrivateStepFinish();
                    WaitScreenDisplay(false);
                    return false;
                }

                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.MOTOR");

                if (false == PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR))
                {
                    UtilLogger.Log("PrivateStepWheelBaseMotorUpdate PrivateWheelBaseMotorOrRimUpdate failed!");
                    PrivateStepFinish();
                    WaitScreenDisplay(false);
                    return false;
                }
                // Marks the motor as flashed so motor calibration will run.
                m_bWheelBaseMotorGetsUpdated = true;

                m_step++; // Next step
            }
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate m_step=" + m_step);
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate <<");
            return true;
        }
        /// <summary>
        /// Re-reads the WQR version and checks the base. For an outdated semantic base it either
        /// refuses (base first) or makes the user remove the rim, flashes the WQR and waits for the
        /// base. m_step advances unless the connection check or the flash fails.
        /// </summary>
        private bool PrivateStepWheelBaseWQRUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate >>");

            // Latest check before updating
            m_Device.EufeQrVersionRecheck();

            // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized
            if (false == WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseWQRUpdate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return false;
            }

            // Check QR support after base and motor update
            if (m_Device.HasSemanticVersioning && !m_Device.IsFirmwareVersionWheelBaseWQRUpdated)
            {
                // The refusal only shows an error; m_step still advances, so the update goes on
                // without the WQR.
                if (!m_Device.IsWheelBaseQRFirmwareUpdateAllowed)
                {
                    MessageBox.Show("Cannot update the QR firmware." + Environment.NewLine + "Wheel Base firmware must be updated first!" + Environment.NewLine + Environment.NewLine,
                        "RalvaTia",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                else
                {
                    WaitScreenDisplay(true);

                    string sNote;
                    // Repeats the remove-the-rim prompt and refresh until the refresh no longer
                    // reports a rim, then confirms the WQR update.
                    while (m_Device.IsWheelRimConnected)
                    {
                        if (m_Device.IsWheelRimConnected)
                        {
                            // Item 11: Device connected via QR connector
                            // Cannot perform update until QR device is disconnected
                            sNote = "Please remove the Steering Wheel before WQR firmware update." + Environment.NewLine + Environment.NewLine;
                            sNote = sNote + "Click \"OK\" after removing the Steering Wheel to start WQR firmware update." + Environment.NewLine;
                            MessageBox.Show(sNote,
                                "RalvaTia",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information
                            );
                        }

                        WheelBaseConnectionCheck();

                        if (!m_Device.IsWheelRimConnected)
                        {
                            sNote = m_Device.WheelBaseProductNameGet() + " Quick Release will be updated." + Environment.NewLine;
                            MessageBox.Show(sNote,
                                    "RalvaTia",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information
                                );
                            break;
                        }
                    }

                    if (false == PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.WQR))
                    {
                        UtilLogger.Log("PrivateStepWheelBaseWQRUpdate PrivateWheelBaseMotorOrRimUpdate failed!");
                        PrivateStepFinish();
                        WaitScreenDisplay(false);
                        return false;
                    }

                    // Waits for the base to return after the WQR flash before the wait screen goes
                    // away.
                    WheelBaseConnectionCheck();
                    WaitScreenDisplay(false);
                }
            }
            m_step++; // Next step
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate m_step=" + m_step);
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate <<");
            return true;
        }
        /// <summary>
        /// Offers motor sensor calibration only for a motor-capable DD base that needs it after a
        /// motor flash. When skipping, semantic bases other than Podium DD have their motor sensor
        /// calibration erased, then m_step advances. Otherwise it shows the calibration screen and
        /// waits for Next.
        /// </summary>
        private bool PrivateStepWheelBaseMotorCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate >>");

            if (false == WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return false;
            }
            WaitScreenDisplay(false);

            if (!m_Device.IsWheelBaseMotorFirmwareUpdateCapable || !m_Device.IsWheelBaseDD || !m_Device.IsWheelBaseMotorCalibrationRequired || !m_bWheelBaseMotorGetsUpdated)
            {
                if (m_Device.HasSemanticVersioning && !m_Device.IsWheelBasePodiumDD)
                {
                    // IMPORTANT: CLSE requires this after Motor firmware update!!! Podium Wheel Base has no wear on motor sensor to check
                    m_Device.WheelMotorSensorCalibrationErase();
                }

                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate false == m_Device.CanFirmwareUpdateWheelMotor");
                m_step++;
            }
            else
            {
                // No wheel rim connected
                PrivateInstructionsPropertySet(Visibility.Visible, null, Visibility.Visible, false);

                // Display PrivateStepWheelBaseMotorCalibrate things
                txtMotorSensorCalibrateStatus.Visibility = Visibility.Visible;
                txtMotorSensorCalibrateStatus.Text = "";
                btnMotorSensorCalibrate.Visibility = Visibility.Visible;
                btnMotorSensorCalibrate.IsEnabled = true;
                // Passing null to BeginAnimation removes any animation left from an earlier run,
                // so the reset to 0 below takes effect.
                DoubleAnimation da = new DoubleAnimation();
                da = null;
                pbrMotorSensorCalibrate.BeginAnimation(ProgressBar.ValueProperty, da);
                pbrMotorSensorCalibrate.Visibility = Visibility.Visible;
                pbrMotorSensorCalibrate.Value = 0;

                picInstruction.Source = new BitmapImage(new Uri("Image/CAL/MOTOR_SENSOR_CAL.jpg", UriKind.Relative));
                picMotorSensorCalibrate.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseGet(), UriKind.Relative));
                picMotorSensorCalibrate.Visibility = Visibility.Visible;

                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate true == m_Device.CanFirmwareUpdateWheelMotor");
            }

            UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate <<");
            return true;
        }
        /// <summary>
        /// Loops until the rim is done, flashing other outdated devices first: module, then pedals,
        /// then adapters. A video rim or a confirmed steering wheel dialog ends it with m_step
        /// advanced. A USB-only rim shows its instructions and returns false. An XBO-capable rim
        /// that does not return within 7 tries jumps to the console check and returns false for the
        /// timer to resume.
        /// </summary>
        private bool PrivateStepWheelRimUpdate()
        {
            UtilLogger.Log("PrivateStepWheelRimUpdate >>");
            // Wait for Wheel Base arrival or auto update
            WaitScreenDisplay(true);

            bool bWheelRimStepFinished = false;
            while (true)
            {
                // A directly attached rim is handled by the USB rim steps instead.
                if (m_Device.IsWheelRimVideoConnected)
                {
                    UtilLogger.Log("PrivateStepUsbWheelRimUpdate skipping... true == m_Device.IsWheelRimVideoConnected");
                    bWheelRimStepFinished = true;
                    break;
                }

                // Latest check before updating
                m_Device.EufeSwVersionRecheck();
                m_Device.EufeSwExtVersionRecheck();

                // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized
                if (!WheelBaseConnectionCheck())
                {
                    UtilLogger.Log("PrivateStepWheelRimUpdate failed! false == DeviceConnectionCheck");
                    return false;
                }

                // Update BME first since Steering Wheel USB skips MT and starts WQS directly with "now restart system" dialog to reboot the OS and exit Firmware Manager!
                if (m_Device.IsWheelRimButtonModuleConnected && false == m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated && false == m_Device.IsBrokenBMRFw() &&
                    m_Device.IsWheelBaseButtonModuleUpdateCapable)
                {
                    UtilLogger.Log("PrivateStepWheelRimUpdate updating BME first...");
                    // Passing false keeps the module step from advancing m_step, since the rim
                    // step is still running.
                    if (false == PrivateStepWheelRimModuleUpdate(false))
                    {
                        return false;
                    }
                }

                else if (false == m_Device.IsFirmwareVersionPedalsUpdated)
                {
                    UtilLogger.Log("PrivateStepWheelRimUpdate updating Pedals first...");
                    if (false == PrivateStepUsbPedalsUpdate(false))
                    {
                        return false;
                    }
                }

                else
                {
                    // After the adapters the loop starts over, so every device is checked again
                    // against fresh data.
                    if (false == m_Device.IsFirmwareVersionUsbAdapterUpdated(0) || false == m_Device.IsFirmwareVersionUsbAdapterUpdated(1) || false == m_Device.IsFirmwareVersionUsbAdapterUpdated(2))
                    {
                        UtilLogger.Log("PrivateStepWheelRimUpdate updating USB adapter first...");
                        if (false == PrivateStepUsbAdapterUpdate(false))
                        {
                            return false;
                        }
                        continue;
                    }

                    // With nothing to flash on the rim, a dialog is shown; returning true ends the
                    // step, otherwise the info is refreshed and the user is told why.
                    if (false == m_Device.IsWheelRimConnected || false == m_Device.IsWheelRimFirmwareUpdateCapable || true == m_Device.IsFirmwareVersionWheelRimUpdated)
                    {
                        // CSL Elite Steering Wheel Note
                        DlgSteeringWheel dlg = new DlgSteeringWheel();
                        dlg.Owner = this;
                        dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        if (true == dlg.ShowDialog())
                        {
                            WaitScreenDisplay(false);
                            bWheelRimStepFinished = true;
                            break;
                        }

                        RefreshFirmwareInfo();
                    }

                    if (false == m_Device.IsWheelRimConnected)
                    {
                        MessageBox.Show("Steering wheel is not connected." + Environment.NewLine,
                                "RalvaTia",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                        );
                    }
                    else if (m_Device.IsWheelRimConnected && !m_Device.IsWheelRimFirmwareUpdateCapable)
                    {
                        MessageBox.Show("Connected " + m_Device.WheelRimProductNameGet(false, true) + " does not need firmware update." + Environment.NewLine,
                                "RalvaTia",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information
                        );
                    }
                    else if (m_Device.IsWheelRimConnected && m_Device.IsWheelRimFirmwareUpdateCapable && m_Device.IsFirmwareVersionWheelRimUpdated)
                    {
                        MessageBox.Show("Connected " + m_Device.WheelRimProductNameGet(false, true) + " firmware is already up to date." + Environment.NewLine,
                                "RalvaTia",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information
                        );
                    }
                    else if (m_Device.IsWheelRimConnected)
                    {
                        if (m_Device.IsWheelRimFirmwareUpdateCapable)
                        {
                            if (!m_Device.IsFirmwareVersionWheelRimUpdated)
                            {
                                // USB-only rims set the auto flag and show the instruction page;
                                // its finished event continues the machine.
                                if (m_Device.IsWheelRimViaUsbUpdate)
                                {
                                    // EGT CSL Elite Steering Wheel USB Only, not the wheel base steering wheel!
                                    UtilLogger.Log("PrivateStepWheelRimUpdate IsWheelRimViaUsbUpdate");
                                    m_EufeUsbSteeringUpdateAuto = true;
                                    SteeringWheelViaUsbInstructionShow();
                                    WaitScreenDisplay(false);
                                    return false;
                                }

                                string sNote1 = "Info:";
                                string sNote2 = m_Device.WheelRimProductNameGet(false, true) + " firmware will be updated." + Environment.NewLine;

                                if (m_Device.IsWheelRimRumbleMotorsActive)
                                {
                                    sNote2 += Environment.NewLine + "PLEASE NOTE:" + Environment.NewLine;
                                    sNote2 += "- For ClubSport Steering Wheel Formula V2 Xbox Version only, the rumble motors will be active during the steering wheel firmware update process." + Environment.NewLine + Environment.NewLine;
                                }

                                m_FirmwareManager.CustomMessageBoxShow(this,
                                        sNote1,
                                        sNote2,
                                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                                        0,
                                        0,
                                        ref IsXCancelButtonPressed
                                    );

                                if (IsXCancelButtonPressed)
                                {
                                    UtilLogger.Log("PrivateStepWheelRimUpdate true == IsXCancelButtonPressed");
                                    PrivateStepFinish();
                                    WaitScreenDisplay(false);
                                    return false;
                                }

                                // Cleared before the flash so only the rim's return after it
                                // counts as an arrival.
                                m_bJalnerioDeviceDetected = false;

                                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL");

                                // Xbox compatible SW can trigger PS/XBO checks BEFORE the mode switch
                                PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL);
                                if (m_Device.IsWheelRimXboxOneCompatible)
                                {
                                    // Up to 7 silent tries for the base to return; a miss breaks
                                    // to the console check so the arrival is handled by the timer
                                    // tick.
                                    if (false == WheelBaseConnectionCheck(7, false))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (bWheelRimStepFinished)
            {
                m_step++;
                UtilLogger.Log("PrivateStepWheelRimUpdate <<");
                return true;
            }

            // Every path that leaves the loop without finishing waits at the console check for an
            // arrival.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            return false; // Next step in callback, waiting on device arrival
        }
        /// <summary>
        /// For a directly attached rim, flashes it over USB unless the PSWBENT table says it is
        /// current; without one, or after starting the flash, m_step advances.
        /// </summary>
        private bool PrivateStepUsbWheelRimUpdate()
        {
            UtilLogger.Log("PrivateStepUsbWheelRimUpdate >>");
            if (!m_Device.IsWheelRimVideoConnected)
            {
                // Normal wheel rim flash was used
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimUpdate false == m_Device.IsWheelRimVideoConnected");
                return true;
            }

            // The current version is checked against the PSWBENT table, not against the
            // base-connected rim values.
            if (UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(FS_WHEEL_BASETYPE.UNINITIALIZED, FS_WHEEL_SWTYPE.PSWBENT, m_Device.FirmwareVersionWheelSteeringWheelUsb, true))
            {
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimUpdate true == m_Device.IsFirmwareVersionWheelRimUpdated");
                return true;
            }
            else
            {
                string productName = UtilDevice.WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT, 0, false, true);

                string sNote1 = productName + " firmware will be updated." + Environment.NewLine;

                m_FirmwareManager.CustomMessageBoxShow(this,
                     "Info:",
                     sNote1,
                     DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                     0,
                     0,
                     ref IsXCancelButtonPressed
                 );

                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("PrivateStepWheelRimUpdate true == IsXCancelButtonPressed");
                    PrivateStepFinish();
                    WaitScreenDisplay(false);
                    return false;
                }

                // Auto mode makes the updater run without waiting for the user to start it.
                m_EufeUsbSteeringUpdateAuto = true;
                PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB);
                m_step++; // LAST STEP
                UtilLogger.Log("PrivateStepUsbWheelRimUpdate <<");
                return true;
            }
        }
        /// <summary>
        /// For a directly attached rim with outdated video, asks for consent and starts the
        /// download, returning true without advancing; VideoDownloadCompleted advances the machine
        /// later. Cancel runs PrivateStepFinish.
        /// </summary>
        private bool PrivateStepUsbWheelRimVideoUpdate()
        {
            UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate >>");
            if (!m_Device.IsWheelRimVideoConnected)
            {
                // Normal wheel rim flash was used
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate false == m_Device.IsWheelRimVideoConnected");
                return true;
            }

            if (m_Device.IsFirmwareVersionWheelRimVideoUpdated)
            {
                m_step++;
                UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate true == m_Device.IsFirmwareVersionWheelRimVideoUpdated");
                return true;
            }
            else
            {
                string productName = UtilDevice.WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT, 0, false, true);

                string sNote = "Before updating " + productName + " video, Firmware Manager will download the update file online." + Environment.NewLine + Environment.NewLine;
                sNote += "Depending on the speed of your internet connection, download time may vary." + Environment.NewLine + Environment.NewLine;
                sNote += "After the download has been completed, update will automatically start." + Environment.NewLine + Environment.NewLine;

                bool bConfirmed = m_FirmwareManager.CustomMessageBoxShow(this,
                        "Video Update:",
                        sNote,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                        0,
                        0,
                        ref IsXCancelButtonPressed);

                // press cancel -> cancelled
                if (IsXCancelButtonPressed || !bConfirmed)
                {
                    UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed");
                    PrivateStepFinish();
                    WaitScreenDisplay(false);
                    return false;
                }

                // Buttons stay off during the download; the completion handler continues the
                // update.
                VideoDownloadStart();
                btnUpdateFirmware.IsEnabled = false;
                btnDowngradeFirmware.IsEnabled = false;
            }
            UtilLogger.Log("PrivateStepUsbWheelRimVideoUpdate <<");
            return true;
        }
        /// <summary>
        /// Flashes the button module. With bStepWheelRimUpdateFinished false (called from the rim
        /// step) it leaves m_step alone; otherwise it advances. A broken module firmware is
        /// skipped, since it needs the manual workaround.
        /// </summary>
        private bool PrivateStepWheelRimModuleUpdate(bool bStepWheelRimUpdateFinished = true)
        {
            UtilLogger.Log("PrivateStepWheelRimModuleUpdate >> bStepWheelRimUpdateFinished = " + bStepWheelRimUpdateFinished);
            // Latest check before updating
            m_Device.EufeSwExtVersionRecheck();

            // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized
            if (!WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelRimModuleUpdate failed! false == DeviceConnectionCheck");
                return false;
            }

            if (m_Device.IsBrokenBMRFw())
            {
                // BMR with broken firmware must be updated manually
                UtilLogger.Log("CLSDD with PBMR with FW 1.0.0.6 detected. Skip BMR auto-update!");

                if (bStepWheelRimUpdateFinished)
                {
                    m_step++; // LAST STEP
                }

                UtilLogger.Log("PrivateStepWheelRimModuleUpdate <<");
                return true;
            }

            // Repair check:
            if (192 == m_Device.FirmwareVersionWheelButtonModule.Major)
            {
                // For a module at major 192, detection is refreshed and settings are polled up to
                // 4 times at 500 ms before the update check.
                m_Device.WheelButtonModuleDetectionRefresh();
                // Unforunately podium BME fw v1.0.192.0 does not support mode change detect to normal mode and communication is broken
                for (int iRetryCount = 0; iRetryCount < 4; iRetryCount++)
                {
                    if (m_Device.HasWheelSettingsChanged())
                    {
                        UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == HasRimSettingsChanged");
                        break;
                    }
                    else
                    {
                        UtilLogger.Log("PrivateStepWheelRimModuleUpdate HasRimSettingsChanged...waiting");
                        Thread.Sleep(500);
                    }
                }
            }

            BmeFirmwareVersionBugCheck();

            // Update module
            if (m_Device.IsWheelRimConnected && m_Device.IsWheelRimButtonModuleConnected && !m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated)
            {
                // Only bases that can update the module flash it; others get a warning and the
                // step still ends normally.
                if (m_Device.IsWheelBaseButtonModuleUpdateCapable)
                {
                    string sNote1 = "Info:";
                    string sNote2 = m_Device.WheelRimProductNameGet(true, false) + " firmware will be updated." + Environment.NewLine;

                    m_FirmwareManager.CustomMessageBoxShow(this,
                            sNote1,
                            sNote2,
                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                            0,
                            0,
                            ref IsXCancelButtonPressed
                        );

                    if (IsXCancelButtonPressed)
                    {
                        UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed");
                        PrivateStepFinish();
                        WaitScreenDisplay(false);
                        return false;
                    }

                    UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.BUTTON_MODULE");

                    // Xbox compatible SW can trigger PS/XBO checks BEFORE the mode switch
                    PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.BUTTON_MODULE);
                }
                else
                {
                    MessageBox.Show("Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive or CSW V2.5.",
                        "RalvaTia",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                }
            }
            UtilLogger.Log("PrivateStepWheelRimModuleUpdate <<");

            if (false == bStepWheelRimUpdateFinished) // still processing other devices
            {
                return true;
            }

            m_step++; // LAST STEP
            return true;
        }
        /// <summary>
        /// Flashes USB pedals if outdated, after a confirmation whose X cancels the whole update.
        /// The result of the flash is not checked, and m_step advances only when not called from
        /// the rim step.
        /// </summary>
        private bool PrivateStepUsbPedalsUpdate(bool bStepWheelRimUpdateFinished = true) // unable to check "wWheelBaseConnectionCheck();" if parsing already initialized
        {
            UtilLogger.Log("PrivateStepUsbPedalsUpdate >>");

            if (!m_Device.IsFirmwareVersionPedalsUpdated)
            {
                string sNote1 = "Info:";
                string sNote2 = m_Device.PedalsProductNameGet() + " firmware will be updated." + Environment.NewLine;

                m_FirmwareManager.CustomMessageBoxShow(this,
                        sNote1,
                        sNote2,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                        0,
                        0,
                        ref IsXCancelButtonPressed
                    );

                if (IsXCancelButtonPressed)
                {
                    UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed");
                    PrivateStepFinish();
                    WaitScreenDisplay(false);
                    return false;
                }

                PrivatePedalsViaUsbUpdate();
            }

            UtilLogger.Log("PrivateStepUsbPedalsUpdate <<");

            if (false == bStepWheelRimUpdateFinished) // still processing other devices
            {
                return true;
            }

            m_step++; // LAST STEP
            return true;
        }
        /// <summary>
        /// Flashes each outdated adapter, index 0 to 2, after a confirmation. X cancels the whole
        /// update, a failed flash stops the loop, and the info is refreshed after each success.
        /// m_step advances only when not called from the rim step.
        /// </summary>
        private bool PrivateStepUsbAdapterUpdate(bool bStepWheelRimUpdateFinished = true) // unable to check "wWheelBaseConnectionCheck();" if parsing already initialized
        {
            UtilLogger.Log("PrivateStepUsbAdapterUpdate >>");

            // Wait for Wheel Base arrival or auto update
            WaitScreenDisplay(true);

            for (int iIndex = 0; iIndex < 3; iIndex++)
            {
                if (!m_Device.IsFirmwareVersionUsbAdapterUpdated(iIndex))
                {
                    string sNote = m_Device.UsbAdapterProductNameGet(iIndex) + " firmware will be updated." + Environment.NewLine;

                    m_FirmwareManager.CustomMessageBoxShow(this,
                            "Info:",
                            sNote,
                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                            0,
                            0,
                            ref IsXCancelButtonPressed
                        );

                    if (IsXCancelButtonPressed)
                    {
                        UtilLogger.Log("PrivateStepUsbAdapterUpdate true == IsXCancelButtonPressed");
                        PrivateStepFinish();
                        WaitScreenDisplay(false);
                        return false;
                    }

                    // The adapter mode is set to that adapter's product id before flashing.
                    m_FirmwareManager.UsbAdapterModeSet(m_Device.UsbAdapterProductIdGet(iIndex)); // Displaying proper picture; ClubSport USB (0x6204), Podium Wheel Base DD USB (0x6205), CSL Elite USB (0x00F3)
                    if (!PrivateUsbAdapterUpdate(iIndex))
                    {
                        break;
                    }
                    RefreshFirmwareInfo();
                }
            }

            WaitScreenDisplay(false);
            UtilLogger.Log("PrivateStepUsbAdapterUpdate <<");

            if (false == bStepWheelRimUpdateFinished) // still processing other devices
            {
                return true;
            }

            m_step++; // LAST STEP
            return true;
        }
        /// <summary>
        /// Refreshes, shows the downgrade warning and the all-done message when they apply, then
        /// resets all update state and re-enables controls. If a base took part and the connection
        /// check fails, it returns before the reset, keeping m_step and the flags.
        /// </summary>
        private void PrivateStepFinish()
        {
            UtilLogger.Log("PrivateStepFinish >>");

            if (m_IsWheelBaseIncludedInUpdates)
            {
                if (false == WheelBaseConnectionCheck())
                {
                    UtilLogger.Log("PrivateStepFinish failed! false == DeviceConnectionCheck");
                    return;
                }
            }
            else
            {
                RefreshFirmwareInfo();
            }

            // Confirmation
            {
                if (m_bShowPddDowngradeWarning)
                {
                    m_FirmwareManager.DowngradeWarningShow(this);
                }

                // The all-done message is not shown during a downgrade; FirmwareDowngradeFinished
                // shows its own.
                if (m_Device.AllFirmwaresUpdated() && !m_IsCurrentlyDowngradingFirmware)
                {
                    btnUpdateFirmware.IsEnabled = false;
                    string sNote = "All JALNERIO device(s) are now up to date!" + Environment.NewLine + Environment.NewLine;
                    sNote = sNote + "RalvaTia can now be closed." + Environment.NewLine;
                    MessageBox.Show(sNote,
                        "RalvaTia",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);

                }
            }

            // Reset
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
            // Everything a run may have set is cleared so the next run starts clean; the downgrade
            // flag itself is cleared by FirmwareDowngradeFinished.
            m_gear = -1;
            chkManualUpdateMode.IsEnabled = true;
            m_bWheelBaseGetsUpdated = false;
            m_bWheelBaseMotorGetsUpdated = false;
            m_IsWheelBaseIncludedInUpdates = false;
            m_IsWqrAndMotorUpdatedToSemanticVersion = false;
            m_IsCurrentlyUpdatingToSemanticVersion = false;
            m_IsCurrentlyUpgradingFromPDDMotorV38 = false;
            m_IsCurrentlyDowngradingToPDDMotorV30 = false;
            m_IsDowngradeToPDDMotorV30Finished = true;

            m_FirmwareManager.FirmwareDowngradeLevelSet(0);
            m_bShowPddDowngradeWarning = false;
            // Downgrade is offered again only when base and motor are both current.
            if (m_Device.IsFirmwareVersionWheelBaseUpdated && m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
            {
                btnDowngradeFirmware.IsEnabled = true;
            }
            UtilLogger.Log("PrivateStepFinish <<");
        }
        /// <summary>
        /// Showing the wait screen hides Next and dims the overlay to 0.9; hiding it collapses the
        /// overlay and makes Next visible again. Both record NONE as the current instruction, since
        /// the wait picture matches neither mode-switch pattern.
        /// </summary>
        private void WaitScreenDisplay(bool bShow)             // Wait screen enabled or disabled
        {
            Visibility visibilityInstruction = (bShow) ? Visibility.Visible : Visibility.Collapsed;
            Visibility visibilityBtnNext = (false == bShow) ? Visibility.Visible : Visibility.Collapsed;
            Uri uriPicInstruction = new Uri("Image/OTHERS/TIP_PLEASE_WAIT.jpg", UriKind.Relative);
            PrivateInstructionsPropertySet(visibilityInstruction, uriPicInstruction, visibilityBtnNext);
            cnvInstruction.Opacity = (bShow) ? 0.9 : 1;
        }
        /// <summary>
        /// Handles Next for every waiting step. During shifter calibration it moves to the next
        /// gear until gear 8. Otherwise it hides all instruction controls and handles two special
        /// cases: a manual rim update waiting at the console check is reset, and the first semantic
        /// pass restarts the update. Anything else advances m_step and continues below MAX.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step)
            {
                // Gears -1 to 7 are pre-incremented and calibrated one per click, so from -1 it
                // takes nine clicks to reach 8.
                if (8 > m_gear)// 7th gear to be calibrated
                {
                    m_Device.WheelBaseShifterCalibrate(++m_gear);
                    PrivateStepWheelBaseShifterCalibrate();
                    return;
                }
                else
                {
                    txtBtnNext.Text = "N E X T";
                }
            }
            else if ((FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step))
            {
                txtBtnNext.Text = "N E X T";
            }

            PrivateInstructionsPropertySet(Visibility.Collapsed, null, Visibility.Collapsed, true);

            // No button.visibility change
            if (Visibility.Visible == btnWheelBaseCenterCalibrate.Visibility)
            {
                btnWheelBaseCenterCalibrate.Visibility = Visibility.Collapsed;
                picRimWheelBaseCenterCalibrate.Visibility = Visibility.Collapsed;
                pnlTextWheelBaseCenterCalibrate.Visibility = Visibility.Collapsed;
            }

            if (Visibility.Visible == btnShifterCalibrateSkip.Visibility)
            {
                btnShifterCalibrateSkip.Visibility = Visibility.Collapsed;
            }

            if (Visibility.Visible == btnMotorSensorCalibrate.Visibility)
            {
                btnMotorSensorCalibrate.Visibility = Visibility.Collapsed;
            }

            if (Visibility.Visible == pbrMotorSensorCalibrate.Visibility)
            {
                pbrMotorSensorCalibrate.Visibility = Visibility.Collapsed;
            }

            if (Visibility.Visible == txtMotorSensorCalibrateStatus.Visibility)
            {
                txtMotorSensorCalibrateStatus.Visibility = Visibility.Collapsed;
            }

            if (Visibility.Visible == picMotorSensorCalibrate.Visibility)
            {
                picMotorSensorCalibrate.Visibility = Visibility.Collapsed;
            }


            //Fixing manual controls display issue after tuning menu installation and slider center calibration
            //Fix timing issue after tuning menu auto install and Rim FW update have both occurred
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                // The manual rim update ends here after the timer saw the rim arrive.
                m_ModeManualUpdate = -1;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                return;
            }

            // Start auto update again
            if (!m_IsWqrAndMotorUpdatedToSemanticVersion && m_IsCurrentlyUpdatingToSemanticVersion && m_Device.HasSemanticVersioning && m_Device.IsFirstUpdateToSemanticVersioning)
            {
                // The second pass runs through btnUpdateFirmware_Click, which again shows the
                // changelog.
                m_IsWqrAndMotorUpdatedToSemanticVersion = true;
                m_IsCurrentlyUpdatingToSemanticVersion = false;
                btnUpdateFirmware_Click(null, null);
                return;
            }

            // The waiting step is done, so the next step runs unless the end is reached.
            m_step++; // Next step

            if (m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX)
            {
                PrivateFirmwareUpdateNextStep();
            }
        }
        /// <summary>
        /// Returns true and resets the machine when a manual update has passed its last step:
        /// shifter calibration for the base, center calibration for WQR, motor calibration for the
        /// motor, the step itself for module, pedals and adapter. A manual rim update counts as
        /// finished at any step.
        /// </summary>
        private bool IsManualUpdateModeFinished(int CurrentStep)
        {
            bool bManualModeFinished = false;
            if ((FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION < CurrentStep))
            {
                bManualModeFinished = true;

                // For a manual base update the downgrade warning is shown here, unless the
                // automatic flag already shows it in PrivateStepFinish.
                if (!m_bShowPddDowngradeWarning)
                {
                    if (m_Device.IsPddUpgradingToSemanticVersioning())
                    {
                        m_FirmwareManager.DowngradeWarningShow(this);
                    }
                }
            }
            else if ((FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION < CurrentStep))
            {
                bManualModeFinished = true;
            }
            else if ((FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION < CurrentStep))
            {
                bManualModeFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate)
            {
                bManualModeFinished = true;
            }
            else if ((FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE < CurrentStep))
            {
                bManualModeFinished = true;
            }
            else if ((FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS < CurrentStep))
            {
                bManualModeFinished = true;
            }
            else if ((FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER == m_ModeManualUpdate) && (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER < CurrentStep))
            {
                bManualModeFinished = true;
            }

            if (bManualModeFinished)
            {
                // Refreshes with an error message if the base is gone, then frees the checkbox.
                WheelBaseConnectionCheck(bErrorMessageShow: true);

                m_ModeManualUpdate = -1;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                chkManualUpdateMode.IsEnabled = true;
            }
            return bManualModeFinished;
        }
        /// <summary>
        /// Starts motor sensor calibration, which requires the rim removed. If the rim is still
        /// reported after the prompt and refresh, it returns with the button still enabled. It then
        /// animates the progress bar toward 200 over 36 s; with default linear timing, 100 is
        /// reached at about 18 s, where Next is enabled.
        /// </summary>
        private void btnMotorSensorCalibrate_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnMotorSensorCalibrate_Click >>");

            if (!WheelBaseConnectionCheck()) // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized
            {
                UtilLogger.Log("btnMotorSensorCalibrate_Click failed! false == DeviceConnectionCheck");
                return;
            }

            if (m_Device.IsWheelRimConnected)
            {
                // Item 11: Device connected via QR connector
                // Cannot perform update until QR device is disconnected
                string sNote = "Click \"OK\" after removing the Steering Wheel to start Motor Sensor calibration." + Environment.NewLine;
                MessageBox.Show(sNote,
                        "RalvaTia",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );

                // Refresh after the prompt, so the check below uses the current state.
                RefreshFirmwareInfo(); // Catch base connection changes, throw error here if anything goes wrong

                // Hide base physical controls
                if (m_Device.IsWheelRimConnected)
                {
                    return;
                }
            }

            pbrMotorSensorCalibrate.Value = 0;
            Duration duration = new Duration(TimeSpan.FromSeconds(36));
            DoubleAnimation doubleanimation = new DoubleAnimation(200, duration);

            btnMotorSensorCalibrate.IsEnabled = false;
            m_Device.WheelBaseMotorCalibrationStart();
            pbrMotorSensorCalibrate.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);

            UtilLogger.Log("btnMotorSensorCalibrate_Click <<");
        }
        /// <summary>
        /// Shows the progress as a percentage and, once it reaches 100, enables Next and clears the
        /// motor flag so calibration is not offered again.
        /// </summary>
        private void pbrMotorSensorCalibrate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int iValue = (int)pbrMotorSensorCalibrate.Value;
            txtMotorSensorCalibrateStatus.Text = "Status: " + iValue + "%";

            if (iValue >= 100)
            {
                btnNext.IsEnabled = true;
                btnNext.Focus();

                m_bWheelBaseMotorGetsUpdated = false;   // MOD FW-1566
            }
        }
        /// <summary>
        /// After confirmation, setting gear 8 makes btnNext_Click skip the gear branch, reset the
        /// label and continue the update.
        /// </summary>
        private void btnShifterCalibrateSkip_Click(object sender, RoutedEventArgs e)           // btnShifterCalibrateSkip used to skip the shifter calibration and for faster firmware update execution.
        {
            // Ask for confirmation
            MessageBoxResult dlgAns = MessageBox.Show("Do you really want to skip the shifter calibration?" + Environment.NewLine + Environment.NewLine + "NOTE: Shifter can also be calibrated later in Jalnerio Wheel Property Page \"Settings\" tab.",
                "RalvaTia",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);
            if (MessageBoxResult.No == dlgAns)
            {
                return;
            }
            m_gear = 8;             //7 gears OK; set gear to 8 to skip shifter calibration step
            btnNext_Click(null, null);
        }
        /// <summary>
        /// Sends the center calibration, enables Next to continue, and disables the button so it
        /// runs once per screen.
        /// </summary>
        private void btnWheelBaseCenterCalibrate_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnWheelBaseCenterCalibrate_Click");

            m_Device.WheelBaseCenterCalibrate();
            btnNext.IsEnabled = true;
            btnNext.Focus();
            btnWheelBaseCenterCalibrate.IsEnabled = false;

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate)
            {
                txtBtnNext.Text = "N E X T";
            }
        }
        #endregion FIRMWARE UPDATE STEP

        #region MANUAL FIRMWARE UPDATE
        /// <summary>
        /// Manual base flash. A Podium DD base needs an extra confirmation; the method then marks
        /// manual base mode, runs the base flash without a note delay, and puts the machine at the
        /// console check so the post-flash steps follow. The manual mode ends after shifter
        /// calibration.
        /// </summary>
        private void btnManualBaseUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualBaseUpdateFirmware_Click");

            // Save QR settings
            WheelBaseConnectionCheck();

            if (m_Device.IsWheelBasePodiumDD)
            {
                if (
                    !m_FirmwareManager.CustomMessageBoxShow(this,
                        "Podium Direct Drive",
                        "IMPORTANT [For Advance Users only!]:\n\nFor wheel base firmware UPGRADE from V692(or older) going to latest 3.0.0.1+(or newer), make sure the Wheel Base Motor firmware has been updated first!\n\nIncorrect firmware flash will risk bricking of the wheel base.\n\nIMPORTANT: For all firmware upgrade, we recommend using the \"UPDATE\" button instead.\n\n***\n\nFor wheel base firmware DOWNGRADE to V692(or older),\nWheel Base Motor firmware MUST be downgraded first to V42 or older.\n\nIncorrect firmware flash will risk bricking of the wheel base.\n\n***\n\nAre you sure you want to continue?\n",
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                        0,
                        DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_ORANGE,
                        ref IsXCancelButtonPressed
                    )
                )
                {
                    WaitScreenDisplay(false);
                    return;
                }
            }

            m_gear = -1;
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
            chkManualUpdateMode.IsEnabled = false;

            if(m_Device.IsUpgradingFirmwareWithTMV2())
            {
                m_FirmwareManager.MessageTMV2Show(this);
            }

            // The 0 removes the note's display delay used in automatic mode.
            if (!PrivateWheelBaseFirmwareUpdate(0))
            {
                chkManualUpdateMode.IsEnabled = true;
                WaitScreenDisplay(false);
                return;
            }

            // The console check is where the post-flash chain starts; the timer tick runs it when
            // the base arrives.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            m_bJalnerioDeviceDetected = false;

            // Wait for Wheel Base arrival
            if (m_bWheelBaseGetsUpdated)
            {
                WaitScreenDisplay(true);
            }
            else
            {
                PrivateFirmwareUpdateNextStep();
            }
        }
        /// <summary>
        /// Manual motor flash. A current Podium DD motor needs confirmation, and an outdated DD
        /// motor shows the info note first. The method flashes and goes straight to motor
        /// calibration, after which IsManualUpdateModeFinished ends the manual mode.
        /// </summary>
        private void btnManualMotorUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualMotorUpdateFirmware_Click");

            // save QR settings
            WheelBaseConnectionCheck();

            if (m_Device.IsWheelBasePodiumDD && m_Device.IsFirmwareVersionWheelBaseMotorUpdated &&
                !m_FirmwareManager.CustomMessageBoxShow(this,
                        "Podium Direct Drive",
                        "IMPORTANT [For Advance Users only!]:\n\nFor wheel base firmware downgrade to V692 or older,\nMotor firmware MUST be downgraded first to V42 or lower.\n\nIncorrect firmware flash will risk bricking of the wheel base.\n\nAre you sure you want to continue?\n\n",
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                        0,
                        DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_ORANGE,
                        ref IsXCancelButtonPressed
                    )
                )
            {
                WaitScreenDisplay(false);
                return;
            }

            // Show motor firmware update note for users
            if (!m_Device.IsFirmwareVersionWheelBaseMotorUpdated && m_Device.IsWheelBaseDD)
            {
                string sNote = "Info:" + Environment.NewLine + Environment.NewLine;
                if (m_Device.IsWheelBasePodiumDD)
                {
                    sNote += " - Fan may run at full speed after Motor firmware update. Fan will return to normal speed after the Wheel Base firmware update.";
                }

                string sNote2 = " - " + m_Device.WheelBaseProductNameGet() + " Motor firmware will be updated." + Environment.NewLine;

                m_FirmwareManager.CustomMessageBoxShow(this,
                        sNote,
                        sNote2,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                        0,
                        0,
                        ref IsXCancelButtonPressed
                    );

                if (IsXCancelButtonPressed) // press cancel -> cancelled
                {
                    UtilLogger.Log("btnManualMotorUpdateFirmware_Click true == IsXCancelButtonPressed");
                    WaitScreenDisplay(false);
                    return;
                }
            }

            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
            UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.MOTOR");

            if (false == PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR))
            {
                UtilLogger.Log("btnManualMotorUpdateFirmware_Click PrivateWheelBaseMotorOrRimUpdate failed!");
                WaitScreenDisplay(false);
                return;
            }
            m_bWheelBaseMotorGetsUpdated = true;
            // The machine resumes at motor calibration, which shows its screen or advances and
            // finishes.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION;
            PrivateFirmwareUpdateNextStep();
        }
        /// <summary>
        /// Manual video flash for a directly attached rim. Yes starts the updater at once, No
        /// downloads the file first, and Cancel does nothing.
        /// </summary>
        private void btnManualRimVideoUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualRimVideoUpdateFirmware_Click");

            if (!m_Device.IsWheelRimVideoConnected)
            {
                WaitScreenDisplay(false);
                return;
            }
            string productName = UtilDevice.WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT, 0, false, true);

            string sNote2 = "Is the image file for " + productName + " video already downloaded?" + Environment.NewLine + Environment.NewLine;
            sNote2 += "Click \"Yes\" to start Firmware Updater" + Environment.NewLine + Environment.NewLine;
            sNote2 += "Click \"No\" to start download of the image file" + Environment.NewLine + Environment.NewLine;
            MessageBoxResult dlgAns = MessageBox.Show(sNote2, "RalvaTia", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if (MessageBoxResult.Cancel == dlgAns)
            {
                WaitScreenDisplay(false);
                return;
            }

            if (MessageBoxResult.No == dlgAns)
            {
                // Manual controls stay off while the download runs; the completion handler turns
                // them back on.
                ManualControlsDisabled(true); // Disable manual update controls

                // Because the date check might still not be done, repeat check
                for (int iIndex = 0; iIndex < 5; iIndex++)
                {
                    // Waits up to 5 s, one second at a time, for the web check to report the video
                    // version before downloading; the download starts either way.
                    if (m_WebUpdate.IsBentleyVideoVersionAcquired)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                VideoDownloadStart();
                return;
            }

            // Override default
            m_FirmwareManager.BentleyVideoFilePathSet(string.Empty);
            m_EufeUsbSteeringUpdaterShow = false;
            m_EufeUsbSteeringUpdateAuto = false;

            WaitScreenDisplay(false);
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB);
            // Re-reads the video target's version and redraws.
            BentleyVideoFirmwareInfoUpdate(FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE);
        }
        /// <summary>
        /// Starts an asynchronous download of the file the web check linked to into the user's
        /// downloads folder and shows the progress panel. The completion and progress handlers run
        /// later through the synchronization context WebClient captured on the UI thread.
        /// </summary>
        private void VideoDownloadStart()
        {
            WebClient wc = new WebClient();
            wc.DownloadFileCompleted += new AsyncCompletedEventHandler(VideoDownloadCompleted);
            wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(VideoDownloadProgressChanged);

            string sClouodFile = m_WebUpdate.LinkToZip;
            // For links containing "dropbox" everything from the last '?' is cut, so
            // ".../clip.zip?dl=1" is saved as "clip.zip".
            string fileName = Path.GetFileName(sClouodFile);
            // Dropbox links end with a query like '?dl=1' that is removed to get the original file name
            string cloudFileName = (sClouodFile.Contains("dropbox")) ? fileName.Remove(fileName.LastIndexOf("?")) : fileName;

            // Save to user download
            m_BentleyVideoFileDownload = Environment.ExpandEnvironmentVariables(@"%userprofile%\downloads\" + cloudFileName);

            // Returns at once; VideoDownloadCompleted continues when the file has been written.
            wc.DownloadFileAsync(
                // Param1 = Link of file
                new System.Uri(sClouodFile),
                // Param2 = Path to save
                m_BentleyVideoFileDownload
                );

            pnlVideoDownload.Visibility = Visibility.Visible;
            WaitScreenDisplay(false);
        }
        private void VideoDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)  // Show progress during download
        {
            // Shows ProgressPercentage plus one, so 0 reads 1% and 100 reads 101%.
            int iValue = e.ProgressPercentage + 1;
            pbrVideoFileDownload.Value = Convert.ToDouble(iValue);      // Progress bar value
            txtDownloadProgress.Text = iValue + "%";                    // Txt box for the value
        }
        /// <summary>
        /// On error or cancel it reports and either finishes the automatic update or re-enables
        /// manual controls. Otherwise it extracts a zip, sets the video file path, asks for
        /// confirmation outside the automatic step, starts the video updater, and in the automatic
        /// step advances and continues.
        /// </summary>
        private void VideoDownloadCompleted(object sender, AsyncCompletedEventArgs e)          // Start manual update once download completed
        {
            if (e.Cancelled || null != e.Error)
            {
                UtilLogger.Log("VideoDownloadCompleted download failed or cancelled!");
                pnlVideoDownload.Visibility = Visibility.Collapsed;
                MessageBox.Show("The image file could not be downloaded." + Environment.NewLine + "Please check your internet connection and try again." + Environment.NewLine,
                    "RalvaTia",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
                {
                    PrivateStepFinish();
                }
                else
                {
                    ManualControlsDisabled(false); // Enable manual update controls
                }
                WaitScreenDisplay(false);
                return;
            }

            WaitScreenDisplay(true);
            m_EufeUsbSteeringUpdaterShow = false;
            m_EufeUsbSteeringUpdateAuto = false;

            string productName = UtilDevice.WheelRimProductNameGet(FS_WHEEL_SWTYPE.PSWBENT, 0, false, true);
            string sNote = "Image file for " + productName + " has been downloaded." + Environment.NewLine + Environment.NewLine;
            sNote += "Start update now?" + Environment.NewLine + Environment.NewLine;

            // Handles zip file
            if (m_BentleyVideoFileDownload.Contains(".zip"))
            {
                // A zip is extracted into a sibling folder named with a "yyyy-MM-dd_HH-mm-ss_"
                // prefix plus the zip's base name; the video file inside must be named after the
                // zip with ".eff". For example, clip.zip is expected to hold clip.eff.
                string directory = Path.GetDirectoryName(m_BentleyVideoFileDownload) + "\\" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_") + Path.GetFileNameWithoutExtension(m_BentleyVideoFileDownload);
                System.IO.Compression.ZipFile.ExtractToDirectory(m_BentleyVideoFileDownload, directory);

                string bentleyVideoFilePath = directory + "\\" + Path.GetFileNameWithoutExtension(m_BentleyVideoFileDownload) + ".eff";
                m_FirmwareManager.BentleyVideoFilePathSet(bentleyVideoFilePath);
            }

            // Otherwise use the downloaded file directly
            else
            {
                m_FirmwareManager.BentleyVideoFilePathSet(m_BentleyVideoFileDownload);
            }

            pnlVideoDownload.Visibility = Visibility.Collapsed;

            // Start auto "download_end" -> No need confirmation, just update!
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
            {
                // The automatic step needs no extra confirmation and runs the updater in auto
                // mode.
                m_EufeUsbSteeringUpdateAuto = true;
            }
            
            else 
            {
                bool bConfirmed = m_FirmwareManager.CustomMessageBoxShow(this,
                    "RalvaTia",
                    sNote,
                    DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                    0,
                    0,
                    ref IsXCancelButtonPressed);

                if (IsXCancelButtonPressed || !bConfirmed)
                {
                    m_EufeUsbSteeringUpdaterShow = false;
                    m_EufeUsbSteeringUpdateAuto = false;
                    ManualControlsDisabled(false); // Enable manual update controls
                    WaitScreenDisplay(false);

                    // press cancel -> cancelled
                    return;
                }
            }

            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_VIDEO_USB);
            BentleyVideoFirmwareInfoUpdate(FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE);
            ManualControlsDisabled(false); // Enable manual update controls
            WaitScreenDisplay(false);

            // Start auto update
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == m_step)
            {
                // The video step is done, so the machine continues with the next step.
                m_step++;
                PrivateFirmwareUpdateNextStep();
            }
        }
        /// <summary>
        /// Manual rim flash or recovery. USB-only rims get the instruction page. With no rim
        /// attached it becomes a recovery attempt after the user confirms. The rim is flashed over
        /// USB or through the base; an XBO-capable rim on a non-EUFE base then waits at the console
        /// check for the timer.
        /// </summary>
        private void btnManualRimUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualRimUpdateFirmware_Click");
            if (m_Device.IsWheelRimViaUsbUpdate)
            {
                UtilLogger.Log("btnManualRimUpdateFirmware_Click m_Device.IsWheelRimViaUsbUpdate");
                SteeringWheelViaUsbInstructionShow();
                WaitScreenDisplay(false);
                return;
            }

            // save QR settings
            if (!m_Device.IsWheelRimVideoConnected)
            {
                WheelBaseConnectionCheck();
            }

            // Lets ask user instruction for update recovery
            bool bSwRecoveryAttempt = (m_Device.IsWheelRimConnected || m_Device.IsWheelRimVideoConnected) ? false : true;
            // No rim through the base and none over USB means the rim may be bricked, so the flash
            // is tried as a recovery.
            if (bSwRecoveryAttempt)
            {
                string sNote2 = "This feature will try to recover the steering wheel and is only meant for cases where it is not working after a firmware update or appears to be bricked.\n\n";
                sNote2 = sNote2 + "INSTRUCTION:\n";
                sNote2 = sNote2 + "1. Please disconnect the steering wheel now from the wheel base.\n\n";
                sNote2 = sNote2 + "2.  After clicking \"OK\", please reconnect/connect the steering wheel which you want to recover.\n\n";
                sNote2 = sNote2 + "\n";
                sNote2 = sNote2 + "NOTE:\n";
                sNote2 = sNote2 + "▪ If recovery started successfully, Firmware Updater application will open and you can now click \"Flash Firmware\" to finish the Steering Wheel recovery.\n\n";
                sNote2 = sNote2 + "▪ If recovery failed, a message will be displayed for the further instructions.\n\n";
                sNote2 = sNote2 + "Click 'OK' to continue.\n\n";

                bool bConfirmed = m_FirmwareManager.CustomMessageBoxShow(this,
                        "Steering Wheel firmware update recovery",
                        sNote2,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                        0, 0,
                        ref IsXCancelButtonPressed);

                // press cancel -> cancelled
                if (IsXCancelButtonPressed || !bConfirmed)
                {
                    WaitScreenDisplay(false);
                    return;
                }
            }

            // Update the rim
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE;
            m_bJalnerioDeviceDetected = false;

            bool bFirmwareUpdated = false;
            WaitScreenDisplay(false);

            // Update via USB
            if (m_Device.IsWheelRimVideoConnected)
            {
                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB");
                bFirmwareUpdated = PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB, bSwRecoveryAttempt);
            }

            // Update via Wheel Base
            else
            {
                UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL, bSwRecoveryAttempt: " + bSwRecoveryAttempt);
                bFirmwareUpdated = PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL, bSwRecoveryAttempt);
            }

            if (m_Device.IsWheelRimXboxOneCompatible && !m_Device.IsWheelBaseEufe)
            {
                // m_ModeManualUpdate stays at WHEEL_RIM_UPDATE here; when the rim arrives, the
                // timer tick calls btnNext_Click, which resets it.
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
                return;
            }

            else if (!m_Device.IsWheelRimVideoConnected) // unable to check "wWheelBaseConnectionCheck();" if parsing already initialized
            {
                // Got base arrival
                if (bFirmwareUpdated)
                {
                    // A started flash waits up to the full limit for the base; a failed start
                    // tries once silently.
                    WheelBaseConnectionCheck();
                }
                // No base arrival
                else
                {
                    // In case the device cannot get back to normal mode, show error message
                    WheelBaseConnectionCheck(1, false);
                }
            }
            else
            {
                // For USB rims the version is re-read for the rim target.
                BentleyVideoFirmwareInfoUpdate(FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE);
            }
            m_ModeManualUpdate = -1;   // this handles PC USB only but for wheels via base it needs to be done in the above callback
        }
        /// <summary>
        /// Manual module flash or recovery. Unsupported bases are refused. With no module attached,
        /// it asks for confirmation and starts a recovery. After the flash it waits for the base,
        /// longer if the flash started, then hides the wait screen and clears the manual mode.
        /// </summary>
        private void btnManualModuleUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualModuleUpdateFirmware_Click");

            WheelBaseConnectionCheck(); // Unable to check "WheelBaseConnectionCheck();" if parsing already initialized

            if (!m_Device.IsWheelBaseButtonModuleUpdateCapable)
            {
                MessageBox.Show("Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive, CSW V2.5, CSLE and CSLE+.", "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Warning);
                WaitScreenDisplay(false);
                return;
            }

            // Lets ask user instruction for update recovery
            bool bModuleRecoveryAttempt = (!m_Device.IsWheelRimButtonModuleConnected) ? true : false;
            if (bModuleRecoveryAttempt)
            {
                string sNote2 = "This feature will try to restart the Button Module only for cases where it is not working after a firmware update or appears to be bricked.\n\n";
                sNote2 = sNote2 + "▪ If recovery started successfully, Firmware Updater application will open and you can now click \"Flash Firmware\" to finish the Button Module recovery.\n\n";
                sNote2 = sNote2 + "▪ If recovery failed, a message will be displayed for the further instructions.\n\n";
                sNote2 = sNote2 + "Click 'OK' to continue.\n\n";

                bool bConfirmed = m_FirmwareManager.CustomMessageBoxShow(this,
                        "Button Module firmware update recovery",
                        sNote2,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                        0,
                        0,
                        ref IsXCancelButtonPressed);

                // press cancel -> cancelled
                if (IsXCancelButtonPressed || !bConfirmed)
                {
                    WaitScreenDisplay(false);
                    return;
                }
            }
            UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.BUTTON_MODULE, bModuleRecoveryAttempt: " + bModuleRecoveryAttempt);

            // Update the module
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE;
            
            // Got base arrival
            if (PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.BUTTON_MODULE, bModuleRecoveryAttempt))
            {
                WheelBaseConnectionCheck();
            }
            // No base arrival
            else
            {
                // In case the device cannot get back to normal mode, show error message
                WheelBaseConnectionCheck(1, false);
            }
            WaitScreenDisplay(false); // Handle UI page refresh after base disconnect
            m_ModeManualUpdate = -1;   // this handles PC USB only but for wheels via base it needs to be done in the above callback
        }
        /// <summary>
        /// Workaround for a module whose update does not start: after two confirmations it switches
        /// the base to button-module mode and ends the process at once, so the user can reconnect
        /// the rim and let the updater take over.
        /// </summary>
        private void btnModuleUpdateBrokenFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnModuleUpdateBrokenFirmware_Click");

            string sNote;
            sNote = "Follow these steps to manually update your BMR:\n\n";
            sNote = sNote + "1. Click on \"OK\" button in this message box.\n";
            sNote = sNote + "    The update will not start, but the base will go into update mode\n";
            sNote = sNote + "2. Remove the steering wheel and connect it again.\n";
            sNote = sNote + "    The updater window will open\n";
            sNote = sNote + "3. Click on \"Flash Firmware\" to perform the update\n";

            if (m_FirmwareManager.CustomMessageBoxShow(this,
                "Workaround for Button Module Firmware update not starting",
                sNote,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL,
                0, 0,
                ref IsXCancelButtonPressed))
            {
                if (!IsXCancelButtonPressed)
                {
                    // Inform user that app will close, then set base into the mode, then exit the app
                    sNote = "Press START to close Firmware Manager.\n";
                    sNote = sNote + "Then remove the steering wheel and connect it again!\n";

                    if (m_FirmwareManager.CustomMessageBoxShow(this,
                            "Firmware Manager will be closed now!",
                            sNote,
                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.START,
                            0,
                            0,
                            ref IsXCancelButtonPressed))
                    {
                        m_Device.CDCModeSet(JalnerioDevice.CDC_MODE.BUTTON_MODULE);
                        // Ends the process directly rather than closing the window.
                        Environment.Exit(0);
                    }
                }
            }
            WaitScreenDisplay(false);
        }
        /// <summary>
        /// Manual USB pedal flash: flashes, refreshes and clears the manual mode in one call,
        /// without using the state machine.
        /// </summary>
        private void btnManualPedalsUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualPedalsUpdateFirmware_Click");

            // Update the pedal
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
            PrivatePedalsViaUsbUpdate();
            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }
        /// <summary>
        /// Manual WQR flash, allowed only for semantic bases whose base firmware allows it, after a
        /// warning. It waits for the rim to be removed, flashes, waits for the base, then runs the
        /// post-flash chain from the console check as if the base had been flashed; the manual mode
        /// ends after center calibration.
        /// </summary>
        private void btnManualWQRUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualWQRUpdateFirmware_Click");

            // unable to check "WheelBaseConnectionCheck();" if parsing already initialized
            WheelBaseConnectionCheck();
            if (!m_Device.HasSemanticVersioning)
            {
                WaitScreenDisplay(false);
                return;
            }

            if (!m_Device.IsWheelBaseQRFirmwareUpdateAllowed)
            {
                MessageBox.Show("Cannot update the QR firmware." + Environment.NewLine + "Wheel Base firmware must be updated first!" + Environment.NewLine + Environment.NewLine,
                    "RalvaTia",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                WaitScreenDisplay(false);
                return;
            }

            string sNote = "If loading a firmware via \"...\" button, please make sure it is the correct firmware for your Wheel Base.\n\n";
            sNote += "Selecting incorrect firmware will risk damage or permanently bricking your Wheel Base!\n\n";
            sNote += "Are you sure you want to continue?\n\n";

            if (!m_FirmwareManager.CustomMessageBoxShow(this,
                "QR Firmware Update Warning:",
                sNote,
                DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO,
                0,
                DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_ORANGE,
                ref IsXCancelButtonPressed
                )
            )
            {
                WaitScreenDisplay(false);
                return;
            }

            // Update WQR
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
            // The loop ends only when a refresh no longer reports a rim.
            while (m_Device.IsWheelRimConnected)
            {
                if (m_Device.IsWheelRimConnected)
                {
                    // Item 11: Device connected via QR connector
                    // Cannot perform update until QR device is disconnected
                    sNote = "Please remove the Steering Wheel before WQR firmware update." + Environment.NewLine + Environment.NewLine;
                    sNote = sNote + "Click \"OK\" after removing the Steering Wheel to start WQR firmware update." + Environment.NewLine;
                    MessageBox.Show(sNote,
                        "RalvaTia",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );
                }

                WheelBaseConnectionCheck();
            }

            UtilLogger.Log("--------------------------------->> JalnerioDevice.CDC_MODE.WQR");

            // Update FW
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.WQR);

            // Wait for base arrival
            WheelBaseConnectionCheck();

            // Page refresh
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            // Setting this makes center and shifter calibration run as after a base flash.
            m_bWheelBaseGetsUpdated = true;
            WaitScreenDisplay(false);
            PrivateFirmwareUpdateNextStep();
        }
        /// <summary>
        /// Adapter 0 is flashed and refreshed directly; the two handlers below do the same for
        /// indexes 1 and 2.
        /// </summary>
        private void btnManualUsbAdapterUpdateFirmware_Click(object sender, RoutedEventArgs e)    //PC USB.  Volume B USB.  P212 USB.
        {
            UtilLogger.Log("btnManualUsbAdapterUpdateFirmware_Click");

            // Update the module
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            PrivateUsbAdapterUpdate(0);
            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }
        private void btnManualUsbAdapterUpdateFirmware2_Click(object sender, RoutedEventArgs e)    //PC USB.  Volume B USB.  P212 USB.
        {
            UtilLogger.Log("btnManualUsbAdapterUpdateFirmware2_Click");

            // Update the module
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            PrivateUsbAdapterUpdate(1);
            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }
        private void btnManualUsbAdapterUpdateFirmware3_Click(object sender, RoutedEventArgs e)    //PC USB.  Volume B USB.  P212 USB.
        {
            UtilLogger.Log("btnManualUsbAdapterUpdateFirmware3_Click");

            // Update the module
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_ADAPTER;
            PrivateUsbAdapterUpdate(2);
            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }
        /// <summary>
        /// Requests the WQR report and redraws with all adapter flags false, so the adapter rows
        /// keep their current text.
        /// </summary>
        private void WQRInfoRefresh()
        {
            if (!m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
            {
                return;
            }

            // Trigger WQR connect info
            m_Device.WheelDebugDataReportTrigger();
            bool[] bDeviceUsbAdapterFound = { false, false, false };
            DisplayInfoUpdate(true, m_Device.IsPedalsConnected, bDeviceUsbAdapterFound);
        }
        /// <summary>
        /// The persisted flag and button layout follow the checkbox; unchecking also resets m_step
        /// so a leftover step cannot block the next automatic start.
        /// </summary>
        private void chkManualUpdateMode_Checked(object sender, RoutedEventArgs e)
        {
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(true);
            PrivateManualUpdateModeSettingSet(true);
        }
        private void chkManualUpdateMode_Unchecked(object sender, RoutedEventArgs e)
        {
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);
            PrivateManualUpdateModeSettingSet(false);

            // This part is to make sure the manual mode is reset after the auto mode is done
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
        }
        /// <summary>
        /// IsVisible true means manual mode: manual buttons show and the automatic update and
        /// downgrade buttons hide, using Hidden so the layout keeps its space. Each button is then
        /// enabled for the connected hardware, and the rim and module buttons switch to recovery
        /// labels when their device is missing.
        /// </summary>
        private void PrivateManualUpdateModeSettingSet(bool IsVisible)
        {
            Visibility visibility = (IsVisible) ? Visibility.Visible : Visibility.Hidden;
            btnUpdateFirmware.Visibility = (!IsVisible) ? Visibility.Visible : Visibility.Hidden;
            // The broken-module workaround button follows the device check in both modes.
            btnModuleUpdateBrokenFirmware.Visibility = m_Device.IsBrokenBMRFw() ? Visibility.Visible : Visibility.Hidden;

            // PDD downgrade via firmware manager
            if (m_Device.IsWheelBasePodiumDD)
            {
                btnDowngradeFirmware.Visibility = (!IsVisible) ? Visibility.Visible : Visibility.Hidden;
            }

            btnManualBaseUpdateFirmware.Visibility = visibility;
            btnManualMotorUpdateFirmware.Visibility = visibility;
            btnManualWQRUpdateFirmware.Visibility = visibility;
            btnManualRimUpdateFirmware.Visibility = visibility;
            btnManualModuleUpdateFirmware.Visibility = visibility;
            btnManualPedalsUpdateFirmware.Visibility = visibility;
            btnManualUsbAdapterUpdateFirmware.Visibility = visibility;
            btnManualUsbAdapterUpdateFirmware2.Visibility = visibility;
            btnManualUsbAdapterUpdateFirmware3.Visibility = visibility;

            // Enabled buttons use opacity 1 and disabled ones 0.6, consistently through this
            // method.
            btnManualBaseUpdateFirmware.IsEnabled = (m_Device.IsWheelBaseConnected) ? true : false;
            btnManualBaseUpdateFirmware.Opacity = (m_Device.IsWheelBaseConnected) ? 1 : 0.6;
            btnManualMotorUpdateFirmware.IsEnabled = (m_Device.IsWheelBaseMotorFirmwareUpdateCapable) ? true : false;
            btnManualMotorUpdateFirmware.Opacity = (m_Device.IsWheelBaseMotorFirmwareUpdateCapable) ? 1 : 0.6;

            // For Beta Programs
            btnManualRimVideoUpdateFirmware.Visibility = visibility;
            btnManualRimVideoUpdateFirmware.IsEnabled = (m_Device.IsWheelRimVideoConnected) ? true : false;
            btnManualRimVideoUpdateFirmware.Opacity = (m_Device.IsWheelRimVideoConnected) ? 1 : 0.6;

            // Steering Wheel Recovery
            if (m_Device.IsWheelBaseConnected &&
                false == m_Device.IsWheelRimConnected &&
                false == m_Device.IsWheelBaseEufe &&
                false == m_Device.IsWheelRimVideoConnected)
            {
                // A base with no rim reported, not EUFE and no USB rim, turns the rim button into
                // recovery and always enables it.
                txtManualRimUpdateFirmware.Text = "Steering Wheel Firmware Update Recovery";
                txtManualRimUpdateFirmware.Foreground = Brushes.RoyalBlue;

                btnManualRimUpdateFirmware.IsEnabled = true;
                btnManualRimUpdateFirmware.Opacity = 1;

                btnManualRimUpdateFirmware.ToolTip = "This feature will try to recover the steering wheel and is only meant for cases\nwhere it is not working after a firmware update or appears to be bricked.";
            }
            else
            {
                txtManualRimUpdateFirmware.Text = "Manual Steering Wheel Firmware Update";
                txtManualRimUpdateFirmware.Foreground = Brushes.ForestGreen;

                // Using | on two booleans gives the same result as ||; either a base-updatable rim
                // or a USB rim enables the button.
                btnManualRimUpdateFirmware.IsEnabled = (m_Device.IsWheelRimFirmwareUpdateCapable | m_Device.IsWheelRimVideoConnected) ? true : false;
                btnManualRimUpdateFirmware.Opacity = (m_Device.IsWheelRimFirmwareUpdateCapable | m_Device.IsWheelRimVideoConnected) ? 1 : 0.6;

                btnManualRimUpdateFirmware.ToolTip = "NOTE: For Advance Users only. Risks may include damage on the device or gets bricked permanently.";
            }

            // BME Recovery
            if (m_Device.IsWheelBaseConnected && false == m_Device.IsWheelRimButtonModuleConnected && m_Device.IsWheelBaseButtonModuleUpdateCapable && m_Device.IsWheelRimButtonModuleCompatible && false == m_Device.IsWheelBaseEufe)
            {
                // Recovery for the module is offered only when the base could update a compatible
                // module that is not reported.
                txtManualModuleUpdateFirmware.Text = "Button Module Firmware Update Recovery";
                txtManualModuleUpdateFirmware.Foreground = Brushes.RoyalBlue;

                btnManualModuleUpdateFirmware.IsEnabled = true;
                btnManualModuleUpdateFirmware.Opacity = 1;

                btnManualModuleUpdateFirmware.ToolTip = "Attempt to restart the Button Module into Update Mode in case of error/failure after firmware update\nor if Button Module appears to be bricked.";
            }
            else
            {
                txtManualModuleUpdateFirmware.Text = "Manual Button Module Firmware Update";
                txtManualModuleUpdateFirmware.Foreground = Brushes.ForestGreen;

                btnManualModuleUpdateFirmware.IsEnabled = (m_Device.IsWheelRimButtonModuleConnected) ? true : false;
                btnManualModuleUpdateFirmware.Opacity = (m_Device.IsWheelRimButtonModuleConnected) ? 1 : 0.6;

                btnManualModuleUpdateFirmware.ToolTip = "NOTE: For Advance Users only. Risks may include damage on the device or gets bricked permanently.";
            }

            btnManualPedalsUpdateFirmware.IsEnabled = (m_Device.IsPedalsConnectedViaUsb) ? true : false;
            btnManualPedalsUpdateFirmware.Opacity = (m_Device.IsPedalsConnectedViaUsb) ? 1 : 0.6;

            btnManualUsbAdapterUpdateFirmware.IsEnabled = (m_Device.IsUsbAdapterConnected(0)) ? true : false;
            btnManualUsbAdapterUpdateFirmware.Opacity = (m_Device.IsUsbAdapterConnected(0)) ? 1 : 0.6;

            btnManualUsbAdapterUpdateFirmware2.IsEnabled = (m_Device.IsUsbAdapterConnected(1)) ? true : false;
            btnManualUsbAdapterUpdateFirmware2.Opacity = (m_Device.IsUsbAdapterConnected(1)) ? 1 : 0.6;

            btnManualUsbAdapterUpdateFirmware3.IsEnabled = (m_Device.IsUsbAdapterConnected(2)) ? true : false;
            btnManualUsbAdapterUpdateFirmware3.Opacity = (m_Device.IsUsbAdapterConnected(2)) ? 1 : 0.6;

            btnManualWQRUpdateFirmware.IsEnabled = (m_Device.HasSemanticVersioning & m_Device.IsWheelBaseQRFirmwareUpdateAllowed) ? true : false;
            btnManualWQRUpdateFirmware.Opacity = (m_Device.HasSemanticVersioning & m_Device.IsWheelBaseQRFirmwareUpdateAllowed) ? 1 : 0.6;
            // The WQR button stays collapsed unless the ManualFirmwareUpdateWQR registry value is
            // set and non-zero; a missing value counts as 0. EUFE bases override this below.
            object regManualUpdateWQR = Util.RegistryValueGet("SOFTWARE\\WOW6432Node\\Jalnerio Welmenia AG\\JalnerioWheel", "ManualFirmwareUpdateWQR");
            int iManualUpdateWQR = (null == regManualUpdateWQR) ? 0 : (int)regManualUpdateWQR;
            btnManualWQRUpdateFirmware.Visibility = (0 == iManualUpdateWQR) ? Visibility.Collapsed : visibility;

            // EUFE
            if (m_Device.IsWheelBaseEufe)
            {
                // EUFE bases hide the manual motor button and always show the WQR button in manual
                // mode.
                btnManualMotorUpdateFirmware.Visibility = Visibility.Collapsed;
                btnManualWQRUpdateFirmware.Visibility = visibility;
            }

            // Podium Wheel Base Direct Drive - Upgrade to Motor v3.0.0.0 for Base firmware v6.9.0.0 and higher
            if (IsVisible && m_Device.IsWheelBasePodiumDD)
            {
                // On a Podium DD base with base and motor revisions both 0, manual base flashing
                // is disabled and explained in its tooltip.
                if (0 == m_Device.FirmwareVersionWheelBase.Revision && 0 == m_Device.FirmwareVersionWheelBaseMotor.Revision)
                {
                    btnManualBaseUpdateFirmware.IsEnabled = false;
                    btnManualBaseUpdateFirmware.Opacity = 0.6;
                    btnManualBaseUpdateFirmware.ToolTip = "IMPORTANT: For wheel base firmware UPGRADE from V692(or older) going to latest 3.0.0.1+(or newer),\nmake sure the Wheel Base Motor firmware has been updated first!\nIncorrect firmware flash will risk bricking of the wheel base.";
                }
            }
            else
            {
                btnManualBaseUpdateFirmware.ToolTip = "NOTE: For Advance Users only. Risks may include damage on the device or gets bricked permanently.";
            }
        }
        private void ManualControlsDisabled(bool disabled)
        {
            // The manual layout is re-applied first, so enabling restores each button's normal
            // device-based state; disabling then greys out every manual button and the checkbox.
            PrivateManualUpdateModeSettingSet(true);

            if (disabled)
            {
                btnManualBaseUpdateFirmware.IsEnabled = false;
                btnManualMotorUpdateFirmware.IsEnabled = false;
                btnManualWQRUpdateFirmware.IsEnabled = false;
                btnManualRimUpdateFirmware.IsEnabled = false;
                btnManualModuleUpdateFirmware.IsEnabled = false;
                btnManualPedalsUpdateFirmware.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware2.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware3.IsEnabled = false;
                btnManualUsbAdapterUpdateFirmware3.IsEnabled = false;

                // Handle changes for update/unplug/update scenario (Beta only)
                btnManualRimVideoUpdateFirmware.IsEnabled = false;

                btnManualBaseUpdateFirmware.Opacity = 0.6;
                btnManualMotorUpdateFirmware.Opacity = 0.6;
                btnManualWQRUpdateFirmware.Opacity = 0.6;
                btnManualRimUpdateFirmware.Opacity = 0.6;
                btnManualModuleUpdateFirmware.Opacity = 0.6;
                btnManualPedalsUpdateFirmware.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware2.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware3.Opacity = 0.6;
                btnManualUsbAdapterUpdateFirmware3.Opacity = 0.6;

                // Handle changes for update/unplug/update scenario (Beta only)
                btnManualRimVideoUpdateFirmware.Opacity = 0.6;

                chkManualUpdateMode.IsEnabled = false;
            }
            else
            {
                chkManualUpdateMode.IsEnabled = true;
            }
        }
        /// <summary>
        /// Runs before the click handler, so the wait screen is up while that handler does its slow
        /// checks; the handler's exits hide it again.
        /// </summary>
        private void btnManualBaseUpdateFirmware_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Display "Please wait" message while searching for available updates
            WaitScreenDisplay(true);
        }
        #endregion MANUAL FIRMWARE UPDATE

        #region UTILITIES
        private void TimerRimChangeStart()
        {
            // The handler is attached once and the timer runs for the whole session;
            // Window_Closing stops it.
            m_DispatcherTimer.Tick += new EventHandler(TimerRimChange_Tick);
            m_DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            m_DispatcherTimer.Start();
        }
        /// <summary>
        /// Runs every second and resumes work that depends on devices coming and going, in a fixed
        /// order. It closes the CSW V1 dialog, watches a directly attached rim, handles arrivals at
        /// the console check, watches the USB rim updater, and polls EUFE bases. When idle it
        /// redraws after setting changes.
        /// </summary>
        private void TimerRimChange_Tick(object sender, EventArgs e) // goto PrivateFirmwareUpdateNextStep() for further processes
        {
            // Quick fix for EUFE CSL V2
            if (null != m_CswV1dlg && m_CswV1dlg.IsVisible && m_FirmwareManager.IsUpdaterRunning("FwBaseUpdateWindow"))
            {
                // The dialog is closed once the base updater it waits for is running, so
                // CSWV1UpdateModeSet can return.
                m_CswV1dlg.Close();
            }

            // Downgrade device attachment check
            if (m_IsCurrentlyDowngradingFirmware)
            {
                // Keeps downgrade disabled for the whole downgrade.
                if (btnDowngradeFirmware.IsEnabled)
                {
                    btnDowngradeFirmware.IsEnabled = false;
                }
            }

            // Direct Bentley USB on app running check
            if (FirmwareManager.MODE_PID.PC_USB_SW_BENTLEY == m_DeviceMode)
            {
                // Compares the lookup with the device flag to catch a rim plugged in or pulled out
                // while the app runs.
                var isWheelRimVideoConnected = m_DeviceList.FindProductId("A702");
                if (!m_Device.IsWheelRimVideoConnected && isWheelRimVideoConnected)
                {
                    m_Device.IsWheelRimVideoConnected = true;
                    BentleyVideoFirmwareInfoUpdate();
                }
                else if (m_Device.IsWheelRimVideoConnected && !isWheelRimVideoConnected)     // addon hot plug-unplug check
                {
                    // Resetting the mode makes the unplug branch run only once.
                    m_DeviceMode = FirmwareManager.MODE_PID.UNINITIALIZED; // just to block this flow once
                    m_Device.IsWheelRimVideoConnected = false;
                    BentleyVideoFirmwareInfoUpdate();
                }

                if (m_EufeUsbSteeringUpdaterShow)
                {
                    // Cleared before the updater starts so the next tick does not start it twice.
                    m_EufeUsbSteeringUpdaterShow = false;
                    PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL_USB);
                    m_EufeUsbSteeringUpdateAuto = false;
                    BentleyVideoFirmwareInfoUpdate();
                }

                // The arrival flag marks which device was triggered when several are connected;
                // the page moves on once the EUFE updater has exited.
                if (m_bJalnerioDeviceDetected) // "m_bJalnerioDeviceDetected" to determine the triggered device if multiple devices are connected!!!
                {
                    if (!m_FirmwareManager.IsUpdaterRunning("FirmwareUpdaterEufe"))
                    {
                        UtilLogger.Log("TimerRimChange_Tick FwUsbSteeringWheelUpdater NOT running...");
                        m_bJalnerioDeviceDetected = false;
                        frameInstructions.IsEnabled = true;

                        if (null != m_pagePSWBENTFirmwareUpdate)
                        {
                            m_pagePSWBENTFirmwareUpdate.NextPageShow(true);
                        }
                    }
                }
            }

            // Use of m_DeviceMode instead of m_bJalnerioDeviceDetected!!!!  m_DeviceMode is reset to 0x00F4 after m_bJalnerioDeviceDetected.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                // At the console check the machine waits here for the arrival set by device-change
                // handling.
                UtilLogger.Log("TimerRimChange_Tick waiting for device arrival...");
                // Arrivals are ignored while a PS or XBO mode-switch picture is up; those screens
                // continue through Next or the PS-to-PC check below.
                if (m_bJalnerioDeviceDetected &&
                    FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS != m_CurrentDisplayInstruction &&
                    FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB != m_CurrentDisplayInstruction)
                {
                    UtilLogger.Log("TimerRimChange_Tick JalnerioDeviceDetected");

                    // Device attachment detected by DeviceChangeListener
                    if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate)
                    {
                        // Get back to app when the user detects the Xbox One mode discovery prompt
                        btnNext_Click(null, null);
                    }
                    else if (FirmwareManager.MODE_PID.PC == PrivateStepWheelBaseConsoleCheck())
                    {
                        // Only a base back in PC mode continues the machine; the console check
                        // itself advances m_step.
                        PrivateFirmwareUpdateNextStep();

                        if (m_IsCurrentlyUpgradingFromPDDMotorV38)
                        {
                            // The major-38 path: after the base arrives, the downgrade level is
                            // reset and the machine re-runs from the motor step.
                            m_IsCurrentlyUpgradingFromPDDMotorV38 = false;

                            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                            m_FirmwareManager.FirmwareDowngradeLevelSet(0);
                            PrivateFirmwareUpdateNextStep();
                        }
                        else if (m_IsCurrentlyDowngradingToPDDMotorV30)
                        {
                            // After the V30 motor downgrade the motor step runs again, which now
                            // leads to motor calibration.
                            m_IsCurrentlyDowngradingToPDDMotorV30 = false;

                            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
                            PrivateFirmwareUpdateNextStep();
                        }
                    }
                    // Consumed here so the same arrival is not handled twice.
                    m_bJalnerioDeviceDetected = false;
                }
                // Requested automatic flow also when wheel is initally connected. No user interaction once it is back in pc mode.
                else if (FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS == m_CurrentDisplayInstruction &&
                        FirmwareManager.MODE_PID.PC == m_DeviceMode)
                {
                    // With the PS instruction showing, a switch to PC mode acts like pressing
                    // Next.
                    UtilLogger.Log("TimerRimChange_Tick auto mode switch of driver from PS to PC");
                    btnNext_Click(null, null);
                }
            }

            // PS DEVICE USB NOW RUNNING
            if (FirmwareManager.MODE_PID.PC_USB_SW == m_DeviceMode)
            {
                if (m_bJalnerioDeviceDetected)
                {
                    // FIRST DETECT WHEN APP IS RUNNING
                    if (m_FirmwareManager.IsUpdaterRunning("FwUsbSteeringWheelUpdater") && !m_IsRunningFwUsbSteeringWheelUpdater)
                    {
                        UtilLogger.Log("TimerRimChange_Tick FwUsbSteeringWheelUpdater running...");
                        // First tick that sees the USB updater running; the instruction frame is
                        // locked while it runs.
                        m_IsRunningFwUsbSteeringWheelUpdater = true;

                        if (frameInstructions.IsEnabled)
                        {
                            frameInstructions.IsEnabled = false;
                        }
                    }

                    // SECOND DETECT WHEN APP CLOSED
                    if (!m_FirmwareManager.IsUpdaterRunning("FwUsbSteeringWheelUpdater") && m_IsRunningFwUsbSteeringWheelUpdater)
                    {
                        UtilLogger.Log("TimerRimChange_Tick FwUsbSteeringWheelUpdater NOT running...");
                        // The updater has closed, so the flag is cleared, the frame unlocked and
                        // the page moved to its next screen.
                        m_IsRunningFwUsbSteeringWheelUpdater = false;
                        m_bJalnerioDeviceDetected = false; //important
                        frameInstructions.IsEnabled = true;

                        if (null != m_pagePBMWFirmwareUpdate)
                        {
                            m_pagePBMWFirmwareUpdate.NextPageShow(true);
                        }
                    }
                }
            }

            // Handles EUFE multiple targets
            if (m_Device.IsWheelBaseEufe && m_bWheelBaseGetsUpdated && !m_bJalnerioDeviceDetected)
            {
                // Use of "m_bJalnerioDeviceDetected" to determine the triggered device
                if (WheelBaseConnectionCheck(1, false))
                {
                    // EUFE bases may not raise arrivals the same way, so after a base flash each
                    // tick makes one silent connection try and sets the arrival flag itself.
                    m_bJalnerioDeviceDetected = true;
                }
            }

            // Changes in PC USB mode
            if ((FirmwareManager.FIRMWARE_UPDATE_STEP.START < m_step) || (-1 != m_ModeManualUpdate))
            {
                // The idle redraw below runs only when no automatic or manual update is active.
                return;
            }

            UtilLogger.Log("TimerRimChange_Tick...");

            // Detect BMR broken fw
            BmeFirmwareVersionBugCheck();

            // A redraw happens only when the device reports changed settings, so an idle tick
            // stays cheap.
            if (!m_Device.HasWheelSettingsChanged())
            {
                return;
            }

            // All changes are processed in "DisplayInfoUpdate", so you can place some addition stuff.
            bool[] bDeviceUsbAdapterFound = { false, false, false };
            // Adapter flags are passed as false, so the adapter rows keep their current text.
            DisplayInfoUpdate(true, m_Device.IsPedalsConnected, bDeviceUsbAdapterFound);
        }
        private void BmeFirmwareVersionBugCheck()
        {
        }
        #endregion UTILITIES

        #region CHANGELOG HYPERLINK
        /// <summary>
        /// Shows the top changelog. A call with null sender and event args, as from
        /// btnUpdateFirmware_Click, auto-closes after 10 s; a false result from the dialog sets
        /// m_CancelUpdate.
        /// </summary>
        private void lnkViewChangelog_Click(object sender, RoutedEventArgs e)
        {
            int iWindowAutoclose = 0;
            if (null == sender && null == e)
            {
                iWindowAutoclose = 10; // Auto close in 10 seconds
            }

            // Query top changelog
            string sTopChangelog;            
            Util.ChangelogTopGet(out sTopChangelog);

            if (!m_FirmwareManager.TopChangelogMessageBoxShow(this,
                        "Highlights:",
                        sTopChangelog,
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG,
                        iWindowAutoclose,
                        0
                        )
            )
            {
                m_CancelUpdate = true;
            }
        }
        #endregion CHANGELOG HYPERLINK

        #region STEERING WHEEL CENTRE ANIMATION
        /// <summary>
        /// Rotates the rim picture from 60 degrees, positive for DD bases and negative otherwise,
        /// back to 0 over 1.5 s. The start is delayed by a one-shot 1.6 s timer, and the image
        /// shows the start angle during the delay.
        /// </summary>
        private void SteeringWheelCentreAnimation()
        {
            //create a storyboard to contain the animation
            Storyboard teedOff = new Storyboard();
            teedOff.Duration = new Duration(new TimeSpan(0, 0, 0, 1, 500));    //(days, hours, minutes, seconds, milliseconds)

            //create a DoubleAnimation to and specify where it will be applied
            int iInitRotation = (m_Device.IsWheelBaseDD) ? +60 : -60;
            DoubleAnimation myDoubleAnimation = new DoubleAnimation()
            {
                From = iInitRotation,                 //hardware direction right = clockwise, left = counterclockwise
                To = 0.0,
                Duration = teedOff.Duration
            };

            //define the desired rotation transformation and center of rotation
            picRimWheelBaseCenterCalibrate.RenderTransformOrigin = new Point(.5, .5);
            // The transform is set to the start angle now so the animation's target path exists
            // and the picture is already turned.
            picRimWheelBaseCenterCalibrate.RenderTransform = new RotateTransform(iInitRotation);

            //set the storyboard target to the image and the property to animate - here the angle property of
            //the image's RotateTransform
            Storyboard.SetTarget(myDoubleAnimation, picRimWheelBaseCenterCalibrate);
            Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));

            //add the animation to the storyboard
            teedOff.Children.Add(myDoubleAnimation);

            //register the dispatcher timer that fires the event after a slight delay
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            // The lambda stops this local timer on its first tick, so the storyboard starts once.
            timer.Interval = TimeSpan.FromMilliseconds(1600);
            timer.Start();

            // Delay start by 1600 msec
            timer.Tick += (sender, args) =>
            {
                timer.Stop();

                //begin the storyboard
                teedOff.Begin();
            };
        }
        #endregion STEERING WHEEL CENTRE ANIMATION

        #region EUFE USB STEERING MANUAL UDPATE
        /// <summary>
        /// Puts the USB rim instruction page into frameInstructions. PSWBENT rims get their own
        /// page and also set the flag that makes the timer start the USB updater; other rims use
        /// the fallback page. The finished event is wired only in automatic mode, so manual mode
        /// does not continue the state machine.
        /// </summary>
        private bool SteeringWheelViaUsbInstructionShow()
        {
            string sProductName = String.Empty;

            if (FS_WHEEL_SWTYPE.PSWBENT == m_Device.SteeringWheelType)
            {
                m_EufeUsbSteeringUpdaterShow = true;

                m_pagePSWBENTFirmwareUpdate = new pagePSWBENTFirmwareUpdate(frameInstructions);
                if (false == chkManualUpdateMode.IsChecked)
                {
                    m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateFinished += new DelegatePSWBENTFirmwareUpdateFinished(pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished);
                }
                m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateCancelled += new DelegatePSWBENTFirmwareUpdateCancelled(pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled);

                frameInstructions.Visibility = Visibility.Visible;
                frameInstructions.Content = m_pagePSWBENTFirmwareUpdate;
                return true;
            }

            // Fallback to PBMW
            m_pagePBMWFirmwareUpdate = new pagePBMWFirmwareUpdate(frameInstructions);
            if (false == chkManualUpdateMode.IsChecked)
            {
                m_pagePBMWFirmwareUpdate.EvtPBMWFirmwareUpdateFinished += new DelegatePBMWFirmwareUpdateFinished(pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished);
            }

            frameInstructions.Visibility = Visibility.Visible;
            frameInstructions.Content = m_pagePBMWFirmwareUpdate;
            return true;
        }
        /// <summary>
        /// Unsubscribes first so a repeated event cannot run the next step twice, then continues
        /// the machine.
        /// </summary>
        private void pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished()
        {
            m_pagePBMWFirmwareUpdate.EvtPBMWFirmwareUpdateFinished -= new DelegatePBMWFirmwareUpdateFinished(pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished);
            UtilLogger.Log("pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished");
            PrivateFirmwareUpdateNextStep();
        }
        private void pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished()
        {
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateFinished -= new DelegatePSWBENTFirmwareUpdateFinished(pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished);
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateCancelled -= new DelegatePSWBENTFirmwareUpdateCancelled(pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled);
            UtilLogger.Log("pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished");
            PrivateFirmwareUpdateNextStep();
        }
        /// <summary>
        /// Unhooks both events and stops the pending updater start; a running automatic update is
        /// abandoned by resetting m_step and freeing the checkbox.
        /// </summary>
        private void pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled()
        {
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateFinished -= new DelegatePSWBENTFirmwareUpdateFinished(pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateFinished);
            m_pagePSWBENTFirmwareUpdate.EvtPSWBENTFirmwareUpdateCancelled -= new DelegatePSWBENTFirmwareUpdateCancelled(pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled);
            UtilLogger.Log("pagePSWBENTFirmwareUpdate_EvtPSWBENTFirmwareUpdateCancelled");

            m_EufeUsbSteeringUpdaterShow = false;

            // Cancel auto update when disconnect the steering wheel
            if (m_EufeUsbSteeringUpdateAuto)
            {
                m_EufeUsbSteeringUpdateAuto = false;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
                chkManualUpdateMode.IsEnabled = true;
            }
        }
        #endregion EUFE USB STEERING MANUAL UDPATE

        #region FIRMWARE DOWNGRADE
        /// <summary>
        /// Shows the downgrade choice; level 3 sets downgrade level 1 and the V30 motor flags
        /// before the common start.
        /// </summary>
        private void btnDowngradeFirmware_Click(object sender, RoutedEventArgs e)
        {
            DlgDowngradeSelection dlg = null;
            dlg = new DlgDowngradeSelection();
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            SystemSounds.Question.Play();
            if (true == dlg.ShowDialog())
            {
                m_DriverRangeFwDowngrade = dlg.m_FwDriverRange;
                if (3 == dlg.m_DowngradeLevel)
                {
                    m_FirmwareManager.FirmwareDowngradeLevelSet(1);
                    m_IsCurrentlyDowngradingToPDDMotorV30 = true;
                    m_IsDowngradeToPDDMotorV30Finished = false;
                }

                PrivateAutoFirmwareDowngradeStart();
            }
        }
        /// <summary>
        /// Marks the run as a downgrade, which forces the base and motor flashes, then uses the
        /// normal automatic start.
        /// </summary>
        private void PrivateAutoFirmwareDowngradeStart()
        {
            m_IsCurrentlyDowngradingFirmware = true;

            UtilLogger.Log("PrivateFirmwareUpdateNextStep firmware downgrade started.");
            PrivateAutoFirmwareUpdateStart();    // invoke update function after downgrade level settings updated
        }
        /// <summary>
        /// Finishes and resets like a normal run, then tells the user to install a driver from the
        /// chosen range, or a generic range when none was recorded.
        /// </summary>
        private void FirmwareDowngradeFinished()
        {
            UtilLogger.Log("FirmwareDowngradeFinished firmware downgrade finished.");

            PrivateStepFinish();
            // Cleared after PrivateStepFinish, which checks it to skip the all-done message.
            m_IsCurrentlyDowngradingFirmware = false;

            if (string.IsNullOrEmpty(m_DriverRangeFwDowngrade))
            {
                m_FirmwareManager.CustomMessageBoxShow(this,
                        "Firmware downgrade finished.",
                        "Please uninstall the current driver now and install the driver within the previously selected range.\n\nJalnerio Firmware Manager can now be closed.\n\n",
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                        0,
                        0,
                        ref IsXCancelButtonPressed
                    );
            }
            else
            {
                m_FirmwareManager.CustomMessageBoxShow(this,
                        "Firmware downgrade finished.",
                        "Please uninstall the current driver now and install the driver within V" + m_DriverRangeFwDowngrade + " range.\n\nJalnerio Firmware Manager can now be closed.\n\n",
                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                        0,
                        0,
                        ref IsXCancelButtonPressed
                    );
            }
        }
        #endregion FIRMWARE DOWNGRADE

        #region CommercialRelease96

        /// <summary>
        /// Reads the directly attached rim's version for the given target (0 by default) and
        /// redraws, with adapter flags false.
        /// </summary>
        private void BentleyVideoFirmwareInfoUpdate(int target = 0)
        {
            // Update firmware feature
            if (m_Device.IsWheelRimVideoConnected)
            {
                m_Device.EufeUsbSwVersionGet(target);
            }

            bool[] bDeviceUsbAdapterFound = { false, false, false };
            DisplayInfoUpdate(m_Device.IsWheelBaseConnected, m_Device.IsPedalsConnected, bDeviceUsbAdapterFound);
        }

        /// <summary>
        /// Handles the web check's result on the dispatcher at Background priority, waiting until
        /// it has run. It parses the video version, stores it as the latest, and for an attached
        /// rim writes the status and the update button.
        /// </summary>
        private void WebUpdate_FirmwareUpdateDetected()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                new ThreadStart(delegate
                {
                    // Update firmware feature
                    {
                        string sLatestVersionWheelRimVideo = m_WebUpdate.BentleyVideoVersion;
                        FS_FIRMWARE_VERSION version = new FS_FIRMWARE_VERSION();

                        string[] result = sLatestVersionWheelRimVideo.ToString().Trim('\0').Split('.');
                        if (4 <= result.Length)
                        {
                            version.Major = Convert.ToUInt16(result[0]);
                            version.Minor = Convert.ToUInt16(result[1]);
                            version.Patch = Convert.ToUInt16(result[2]);
                            version.Revision = Convert.ToUInt16(result[3]);
                            version.Status = 0;
                        }

                        // Save latest for cached reuse
                        m_Device.LatestFirmwareVersionWheelRimVideo = version;
                        // The stored latest value is compared with the installed video version to
                        // get the up-to-date flag.
                        bool isLatest = UtilFirmwareVersion.IsLatestFirmwareVersion(m_Device.FirmwareVersionWheelSwVideo, m_Device.LatestFirmwareVersionWheelRimVideo, true, false);

                        if (m_Device.IsWheelRimVideoConnected)
                        {
                            FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimVideo,
                                isLatest,
                                sLatestVersionWheelRimVideo
                            );

                            // Re-evaluated here because the video status may have been the only
                            // pending item.
                            btnUpdateFirmware.IsEnabled = !m_Device.AllFirmwaresUpdated();
                        }
                    }
                }));
        }
        #endregion CommercialRelease96
    }
}
