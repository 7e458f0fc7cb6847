/*
 * Main window of a firmware updater that reads the installed and latest firmware versions of a
 * connected wheel base, its motor, wireless quick release, steering wheel rim, rim button module
 * and pedals, shows them, and runs an update sequence across these parts. The sequence is a step
 * machine in m_step, using FirmwareManager.FIRMWARE_UPDATE_STEP constants:
 * PrivateFirmwareUpdateNextStep runs each step whose constant matches, steps that need the user
 * show an overlay and stop, and btnNext_Click advances and resumes. A window-message hook copies
 * device-change results into static fields. A one-second DispatcherTimer reads those fields to
 * resume the sequence after a reboot, and to redraw the info while idle. Manual mode sets
 * m_ModeManualUpdate to one step constant, and IsManualUpdateModeFinished ends the sequence early
 * once that part is done.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Only instance of the manager used by this window; it shows the dialogs, waits on the
        /// updaters and holds the manual-update flag.
        /// </summary>
        FirmwareManager m_FirmwareManager = new FirmwareManager();
        /// <summary>
        /// Current step of the update sequence. Step handlers often advance it with ++, so the
        /// sequence depends on the numeric order of the step constants. START means no sequence is
        /// running, and the idle polling in the timer only runs then.
        /// </summary>
        int m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
        /// <summary>
        /// Shifter gear being calibrated; -1 means calibration has not started. btnNext_Click
        /// raises it by one per click up to 8, and the skip button jumps it straight to 8.
        /// </summary>
        int m_gear = -1;
        public JalnerioDevice m_Device;
        DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
        bool m_bWheelBaseGetsUpdated = false;
        bool m_IsWheelBaseIncludedInUpdates = false;
        /// <summary>
        /// Step constant of the part chosen for a manual update, or -1 when no manual update is
        /// running. The timer skips its idle polling while this is not -1.
        /// </summary>
        int m_ModeManualUpdate = -1;
        /// <summary>
        /// Which mode-switch instruction picture is shown, derived from the picture path. The timer
        /// uses it to hold back or auto-advance at the console check.
        /// </summary>
        int m_CurrentDisplayInstruction = FirmwareManager.DISPLAY_INSTRUCTION.NONE;
        /// <summary>
        /// Filled by the user's choice in the pre-update prompt. When true, the tuning menu data is
        /// saved before the base is flashed and reloaded afterwards.
        /// </summary>
        bool m_bTuningMenuSaveAndReload = true;
        /// <summary>
        /// Kept as a field so the timer can close this dialog while it is still modal.
        /// </summary>
        DlgWheelBaseV1 m_CswV1dlg = null;

        // Windows event handling:
        private static FSContainerDevice m_DeviceList = null;
        /// <summary>
        /// The hook writes these three statics by ref, because the hook itself is static and cannot
        /// reach instance fields. They are read back on the next timer tick and by the console
        /// check step.
        /// </summary>
        private static int m_DeviceMode = FirmwareManager.MODE_PID.NONE;
        /// <summary>
        /// Set by the hook on a device arrival and cleared before each reboot-causing update, so
        /// that only arrivals after the update count as the device coming back.
        /// </summary>
        private static bool m_bJalnerioDeviceDetected = false;
        private static UInt32 m_XboModeSwType = FirmwareManager.XBOX_MODE_SWITCH_TYPE.BUTTON_COMBO;

        /// <summary>
        /// Order matters: the single-instance check runs before any device work, and its early
        /// return skips InitializeComponent entirely. The driver version is read first because the
        /// logger is initialized with it. The latest versions are loaded before Initialize draws
        /// them, and the timer starts last, once the first display is complete.
        /// </summary>
        public MainWindow()
        {
            // Another copy is already running: it is brought forward and this process shuts down
            // without creating controls or opening devices.
            if (m_FirmwareManager.IsCurrentInstanceRunning()) 
            {
                Util.UtilExistingInstanceShow();
                Application.Current.Shutdown();
                return;
            }

            int iDriverVersion = Util.DriverVersionGet();
            UtilLogger.Initialize(iDriverVersion);
            UtilFirmwareVersion.LatestFirmwareVersionRead();
            InitializeComponent();
            m_Device = new JalnerioDevice();
            Initialize();
            txtDriverVersion.Text = iDriverVersion.ToString();
            // Clears the manual flag at startup, so the unchecked default of the manual checkbox
            // and the manager flag agree.
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);
            TimerRimChangeStart();
        }

        /// <summary>
        /// Window event handling set up:
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The HwndSource only exists after the source has been initialized, so hooking has to
            // wait until this override rather than happen in the constructor.
            base.OnSourceInitialized(e);

            System.Windows.Interop.HwndSource source = System.Windows.PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            // The container gets the native window handle and holds it in a static field so the
            // static hook can forward messages to it.
            m_DeviceList = new FSContainerDevice(source.Handle);
            source.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
        }

        /// <summary>
        /// The hook writes m_DeviceMode, m_bJalnerioDeviceDetected and m_XboModeSwType by ref, and
        /// TimerRimChange_Tick reads them on its next tick. handled is never set, so the message
        /// still gets default processing.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) 
        {
            if (FirmwareManager.WM_DEVICECHANGE == msg) 
            {
                // WParam contains an event type code, LParam is a pointer to a DBT_DEV_BROADCAST_STRUCT structure.
                m_DeviceList.OnDeviceChange(msg, wParam, lParam, ref m_DeviceMode, ref m_bJalnerioDeviceDetected, ref m_XboModeSwType);
            }
            // Returning zero with handled left false lets WPF and the default procedure still
            // process every message, including WM_DEVICECHANGE.
            return IntPtr.Zero;
        }


        /// <summary>
        /// Enumerates the devices, then polls until every firmware version is known, and returns
        /// only whether the wheel base was found. The counter allows the loop body to run 11 times
        /// (count 0 to 10) at about 100 ms each, so the wait is capped near 1.1 seconds even if
        /// some version never arrives. Pedal state is read back from m_Device rather than from the
        /// out value.
        /// </summary>
        bool Initialize()
        {
            bool bIsWheelBaseConnected = false;
            bool bIsPedalsConnected = false;
            m_Device.Enumerate(out bIsWheelBaseConnected, out bIsPedalsConnected);
            int count = 0;
            while (false == m_Device.AllFirmwareVersionsAcquired())
            {
                // BT/SEMA bug when powering pedals on before the base
                if (count > 10)
                {
                    break;
                }
                // Each pass re-requests the debug report and the button-module detection and polls
                // for settings changes, which gives slow parts a chance to report their versions.
                m_Device.WheelDebugDataReportTrigger(); // SEMA V2 and CSL LC may not return version in 0x03
                m_Device.WheelButtonModuleDetectionRefresh();
                m_Device.HasWheelSettingsChanged();
                Thread.Sleep(100);
                count++;
            }
            BmeFirmwareVersionBugCheck();
            // Pedal presence is taken from m_Device.IsPedalsConnected after polling, not from the
            // out value of Enumerate.
            DisplayInfoUpdate(bIsWheelBaseConnected, m_Device.IsPedalsConnected);
           
            return bIsWheelBaseConnected;
        }

        /// <summary>
        /// Order is needed: ControlInitialize writes default texts and enables the update button by
        /// base presence. FirmwareVersionSet then overwrites the status texts of the updatable
        /// parts and sets the button's final enabled state.
        /// </summary>
        void DisplayInfoUpdate(bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound)
        {
            ControlInitialize(IsDeviceWheelBaseFound);
            FirmwareVersionShow(IsDeviceWheelBaseFound, IsDevicePedalsFound);
            FirmwareVersionSet(IsDeviceWheelBaseFound, IsDevicePedalsFound);
        }

        /// <summary>
        /// When m_Device is null only the logger is closed, and no device release or control panel
        /// launch happens. In manual mode the exit checks are skipped; otherwise the close is
        /// cancelled when PrivatePrematureExitCheck asks for it. On a real close the timer stops
        /// before the device is released, so no tick can touch a released device.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (null == m_Device)
            {
                UtilLogger.Log("Window_Closing null == m_Device!");
                UtilLogger.Exit();
                return;
            }

            if (false == chkManualUpdateMode.IsChecked &&
                PrivatePrematureExitCheck())
            {
                e.Cancel = true;
                return;
            }

            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);
            m_DispatcherTimer.Stop();
            m_Device.Release();
            m_FirmwareManager.CplLaunch();
            UtilLogger.Exit();
        }

        /// <summary>
        /// Returns true to block the exit. Without a wheel base it always allows the exit. During a
        /// running sequence (between START and MAX) it shows a warning and blocks. When some
        /// firmware is still outdated and the base or USB pedals are present, it asks Yes/No and
        /// blocks unless the user confirms.
        /// </summary>
        bool PrivatePrematureExitCheck()
        {
            UtilLogger.Log("PrivatePrematureExitCheck m_step=" + m_step);
            if (false == m_Device.IsWheelBaseConnected)
            {
                UtilLogger.Log("PrivatePrematureExitCheck m_step=" + m_step + ", m_Device.IsWheelBaseConnected=false!");
                return false;// This is true for reboot cases
            }

            if (m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.START &&
                m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX)
            {
                // Enabled OK button instead of OKCANCEL
                m_FirmwareManager.CustomMessageBoxShow(this,
                                                        "Premature exit warning:",
                                                        "Exiting in the middle of automatic update procedure is not recommended!\n\n",
                                                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK,
                                                        0,
                                                        DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_RED);
                return true;
            }

            if (false == m_Device.AllFirmwaresUpdated())
            {
                if (m_Device.IsWheelBaseConnected || m_Device.IsPedalsConnectedViaUsb)
                {
                    if (false == m_FirmwareManager.CustomMessageBoxShow(this,
                                                                        "Not all firmwares are up to date.",
                                                                        "Are you sure you want to exit now?\n\n",
                                                                        DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Re-enumerates from scratch. The device is released and given 50 ms before Initialize
        /// opens it again, which redraws the whole info area and returns whether the base was
        /// found.
        /// </summary>
        bool RefreshFirmwareInfo()
        {
            m_Device.Release();
            Thread.Sleep(50);
            return Initialize();
        }

        /// <summary>
        /// Sets images, visibility and default texts for every part from the current device flags.
        /// Rows 3 and 6 of gridMain get zero star height when the motor or WQR firmware is not
        /// updatable, so those rows take no space, and get one star otherwise.
        /// </summary>
        void ControlInitialize(bool IsDeviceWheelBaseConnected)
        {
            btnUpdateFirmware.IsEnabled = IsDeviceWheelBaseConnected;
            imgWheelBase.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseGet(), UriKind.Relative));//HIL
            imgWheelBaseMotor.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseMotorGet(), UriKind.Relative));//HIL
            imgWheelBaseWQR.Source = new BitmapImage(new Uri(m_Device.PicWQRGet(), UriKind.Relative));//HIL
            imgWheelRim.Source = new BitmapImage(new Uri(m_Device.PicWheelRimGet(true), UriKind.Relative));//HIL
            imgWheelRimModule.Source = new BitmapImage(new Uri(m_Device.PicWheelRimModuleGet(), UriKind.Relative));//HIL
            imgPedals.Source = new BitmapImage(new Uri(m_Device.PicPedalsGet(), UriKind.Relative));//HIL

            pnlWheelBase.Visibility = IsDeviceWheelBaseConnected ? Visibility.Visible : Visibility.Collapsed;//HIL
            pnlWheelBaseMotor.Visibility = (true == m_Device.IsWheelBaseMotorFirmwareUpdateCapable) ? Visibility.Visible : Visibility.Collapsed;//HIL
            pnlWheelRimModule.Visibility = m_Device.IsWheelRimButtonModuleConnected ? Visibility.Visible : Visibility.Collapsed;//HIL

            // Reapplies the manual/automatic button layout, so the enabled state of the manual
            // buttons follows the newly enumerated device.
            PrivateManualUpdateModeSettingSet((bool)chkManualUpdateMode.IsChecked);
            if (false == IsDeviceWheelBaseConnected)
            {
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBase, "[not connected]", Brushes.Black, FontWeights.SemiBold, 16);
            }
            else
            {
                txtNameWheelBase.Text = m_Device.WheelBaseProductNameGet() + " Firmware: ";
            }

            if (false == m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
            {
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBaseMotor, "[not applicable]", Brushes.Black, FontWeights.SemiBold, 16);
                gridMain.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                txtNameWheelBaseMotor.Text = m_Device.WheelBaseProductNameGet() + " Motor Firmware: ";
                gridMain.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
            }

            if (false == m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
            {
                string WarningText = "[Only available for Jalnerio Direct Drive Wheel Bases]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelBaseWQR, WarningText, Brushes.Black, FontWeights.Regular, 12);
                gridMain.RowDefinitions[6].Height = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                gridMain.RowDefinitions[6].Height = new GridLength(1, GridUnitType.Star);
            }

            txtNameWheelRim.Visibility = m_Device.IsWheelRimConnected ? Visibility.Visible : Visibility.Collapsed;
            txtFirmwareVersionWheelRim.Visibility = m_Device.IsWheelRimFirmwareUpdateCapable ? Visibility.Visible : Visibility.Collapsed;
            if (false == m_Device.IsWheelRimFirmwareUpdateCapable)
            {
                txtNameWheelRim.Text = m_Device.WheelRimProductNameGet(false, true) + " : No update required";
                string WarningText = "[Formula V2, McLaren GT3 V1/V2, WRC, Podium Hub and CSL UH can be updated when connected to the Wheel Base]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRim, WarningText, Brushes.Black, FontWeights.Regular, 12);
            }
            else
            {
                txtNameWheelRim.Text = m_Device.WheelRimProductNameGet(false, true) + " Firmware: ";
                // Passing null keeps the text already in the block and only restores the status
                // style, so FirmwareVersionSet can write the status afterwards.
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRim, null, Brushes.Black, FontWeights.SemiBold, 16);
            }

            if (false == m_Device.IsWheelRimButtonModuleConnected)
            {
                string WarningText = "[Button Module Endurance can be updated when connected to the Wheel base via ClubSport Universal Hub or Podium Hub]";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimButtonModule, WarningText, Brushes.Black, FontWeights.Regular, 12);
            }
            else
            {
                txtNameWheelRimModule.Text = m_Device.WheelRimProductNameGet(true, false) + " Firmware: ";
                PrivateTextBlockPropertySet(txtInfoFirmwareVersionWheelRimButtonModule, null, Brushes.Black, FontWeights.SemiBold, 16);
            }

            // The pedal info always starts with the USB-only note. FirmwareVersionSet replaces it
            // with a status only when the pedals are connected via USB.
            txtNamePedals.Text = m_Device.PedalsProductNameGet() + " Firmware: ";
            string WPedalNotAutoUpdateText = "[ClubSport Pedals V3 and CSL Elite Pedals LC can only be updated when connected to the PC directly via USB]";
            PrivateTextBlockPropertySet(txtInfoFirmwareVersionPedals, WPedalNotAutoUpdateText, Brushes.Black, FontWeights.Regular, 12);
        }

        /// <summary>
        /// Writes the installed version numbers. Pedals connected other than by USB, and WQR when
        /// it cannot be updated, show "n/a" instead of a number.
        /// </summary>
        void FirmwareVersionShow(bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound)
        {
            if (IsDeviceWheelBaseFound)
            {
                txtFirmwareVersionWheelBase.Text = m_Device.FirmwareVersionWheelBase.ToString();
                txtFirmwareVersionWheelBaseMotor.Text = m_Device.FirmwareVersionWheelBaseMotor.ToString();
                txtFirmwareVersionWheelBaseWQR.Text = m_Device.IsWheelBaseWQRFirmwareUpdateCapable ? m_Device.FirmwareVersionWheelBaseWQR.ToString() : "n/a";
                txtFirmwareVersionWheelRim.Text = m_Device.FirmwareVersionWheelSteeringWheel.ToString();
                txtFirmwareVersionWheelRimButtonModule.Text = m_Device.FirmwareVersionWheelButtonModule.ToString();
            }
            if (IsDevicePedalsFound)
            {
                string strFirmwareVersionPdedals = m_Device.IsPedalsConnectedViaUsb ? m_Device.FirmwareVersionPedals : "n/a";
                txtFirmwareVersionPedals.Text = strFirmwareVersionPdedals;
            }
        }

        /// <summary>
        /// Writes the up-to-date or update-available status only for parts that can be updated, so
        /// the other parts keep the notes from ControlInitialize. The last line enables the update
        /// button whenever any firmware is outdated, which replaces the base-only rule set in
        /// ControlInitialize.
        /// </summary>
        void FirmwareVersionSet(bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound)
        {
            if (IsDeviceWheelBaseFound)
            {
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBase, m_Device.IsFirmwareVersionWheelBaseUpdated, m_Device.LatestFirmwareVersionWheelBase.ToString());
                if (m_Device.IsWheelBaseMotorFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBaseMotor, m_Device.IsFirmwareVersionWheelBaseMotorUpdated, m_Device.LatestFirmwareVersionWheelBaseMotor.ToString());
                }
                if (m_Device.IsWheelBaseWQRFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelBaseWQR, m_Device.IsFirmwareVersionWheelBaseWQRUpdated, m_Device.LatestFirmwareVersionWheelBaseWQR.ToString());
                }
                if (m_Device.IsWheelRimFirmwareUpdateCapable)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRim, m_Device.IsFirmwareVersionWheelRimUpdated, m_Device.LatestFirmwareVersionWheelRim.ToString());
                }
                if (m_Device.IsWheelRimButtonModuleConnected)
                {
                    FirmwareVersionInfoUpdate(txtInfoFirmwareVersionWheelRimButtonModule, m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated, m_Device.LatestFirmwareVersionWheelRimButtonModule.ToString());
                }
            }
            if (IsDevicePedalsFound && m_Device.IsPedalsConnectedViaUsb)
            {
                FirmwareVersionInfoUpdate(txtInfoFirmwareVersionPedals, m_Device.IsFirmwareVersionPedalsUpdated, m_Device.LatestFirmwareVersionPedals);
            }

            btnUpdateFirmware.IsEnabled = !m_Device.AllFirmwaresUpdated();
        }

        /// <summary>
        /// Green "up to date" text, or red text naming the latest version; for example a latest
        /// version of "2.0" gives "Firmware V2.0 is available!".
        /// </summary>
        void FirmwareVersionInfoUpdate(TextBlock txtInfo, bool IsUpdated, string LatestFirmware)
        {
            if (IsUpdated)
            {
                string msgUpToDate = "Firmware is up to date!";
                PrivateTextBlockPropertySet(txtInfo, msgUpToDate, Brushes.Green, FontWeights.SemiBold, 16);
            }
            else
            {
                string msgAutoUpdateAvailable = "Firmware V" + LatestFirmware + " is available!";
                PrivateTextBlockPropertySet(txtInfo, msgAutoUpdateAvailable, Brushes.Red, FontWeights.SemiBold, 16);
            }
        }

        /// <summary>
        /// Set textbox appearance
        /// </summary>
        /// <param name="txtInfo">textbox</param>
        /// <param name="text">text, if null existing text will be retained for dynamic entries</param>
        /// <param name="Foreground">foreground color</param>
        /// <param name="FontWeight">regular/bold font</param>
        /// <param name="FontSize">font size</param>
        void PrivateTextBlockPropertySet(TextBlock txtInfo, string text, SolidColorBrush Foreground, FontWeight FontWeight, int FontSize)
        {
            // Null or empty text keeps the current text, so callers can restyle a block whose text
            // is filled elsewhere.
            if (false == String.IsNullOrEmpty(text))
            {
                txtInfo.Text = text;
            }
            txtInfo.Foreground = Foreground;
            txtInfo.FontWeight = FontWeight;
            txtInfo.FontSize = FontSize;
        }

        /// <summary>
        /// Retries RefreshFirmwareInfo up to iWaitInSec times, sleeping 1 s after each miss. Each
        /// try also spends the 50 ms release pause and up to about 1.1 s in Initialize, so the
        /// default 20 tries can take roughly 40 s. All waiting runs on the calling thread. The
        /// error box only appears when bErrorMessageShow is true; the result is the same either
        /// way.
        /// </summary>
        bool WheelBaseConnectionCheck(int iWaitInSec = 20, bool bErrorMessageShow = true) 
        {
            bool IsWheelBaseConnected = false;
            for (int i = 0; i < iWaitInSec; i++) 
            {
                if (RefreshFirmwareInfo()) 
                {
                    IsWheelBaseConnected = true;
                    UtilLogger.Log("DeviceConnectionCheck true == bDeviceConnected");
                    break;
                }
                UtilLogger.Log("DeviceConnectionCheck...waiting");
                Thread.Sleep(1000);
            }

            if (false == IsWheelBaseConnected)
            {
                if (bErrorMessageShow) 
                {
                    //Enabled OK button instead of OKCANCEL
                    MessageBox.Show("Failed to detect Jalnerio Wheel Base or has been disconnected from PC!" + Environment.NewLine + Environment.NewLine +
                                    "Suggestion:" + Environment.NewLine +
                                    " - Check if Wheel Base is in PC Mode." + Environment.NewLine +
                                    " - Check if Wheel Base has been stuck in Update Mode." + Environment.NewLine,
                                    "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand);
                    UtilLogger.Log("DeviceConnectionCheck false == bDeviceConnected");
                    return IsWheelBaseConnected;
                }
            }
            return IsWheelBaseConnected;
        }

        /// <summary>
        /// Builds the pre-update note. The PS4 and Xbox lines are exclusive (PS4 wins), and the fan
        /// line is only for a direct-drive base whose motor firmware is outdated. The wait screen
        /// is shown before the prompt. On cancel it is hidden again and false is returned; on OK it
        /// stays up for the update. The prompt also fills m_bTuningMenuSaveAndReload.
        /// </summary>
        bool PrivateWheelBaseNoteShow(int iNoteDisplayDelay = 5)
        {
            string strNotePrompt = string.Empty;

            if (m_Device.IsWheelBasePS4Compatible)
            {
                strNotePrompt += "- [PS4 Version only] Wheel Base will reboot into PS4 Mode after firmware update." + Environment.NewLine + Environment.NewLine;
            }
            else if (m_Device.IsWheelRimXboxOneCompatible)
            {
                strNotePrompt += "- [Xbox Version only] Wheel Base will reboot into Xbox One Mode after firmware update." + Environment.NewLine + Environment.NewLine;
            }
            if (false == m_Device.IsFirmwareVersionWheelBaseMotorUpdated && m_Device.IsWheelBaseDD)
            {
                strNotePrompt += "- Fan may run at full speed after Wheel Base firmware update. Fan will return to normal speed after the Motor firmware update." + Environment.NewLine + Environment.NewLine;
            }

            WaitScreenDisplay(true);
            if (false == m_FirmwareManager.UpdatePromptShow(this, "Please Note:", strNotePrompt, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL, iNoteDisplayDelay, out m_bTuningMenuSaveAndReload, m_Device.HasWheelBaseMultipleTopLevelCollection)) 
            { 
                WaitScreenDisplay(false); 
                return false; 
            }
            return true;
        }

        /// <summary>
        /// Starts the automatic sequence. With a base, the base is flashed first if needed, and
        /// m_step is moved one past WHEEL_BASE_UPDATE whether or not flashing was needed. Without a
        /// base but with USB pedals, it starts at USB_PEDALS. If the base was just flashed, the
        /// method only shows the wait screen; the timer resumes the sequence once the base comes
        /// back at the console check.
        /// </summary>
        private void btnUpdateFirmware_Click(object sender, RoutedEventArgs e) 
        {
            UtilLogger.Log("btnUpdateFirmware_Click >> ");
            if (m_Device.IsWheelBaseConnected)
            {
                WheelBaseConnectionCheck();
                m_IsWheelBaseIncludedInUpdates = true;//To be checked when Finish is reached at the end of update procedure
                chkManualUpdateMode.IsEnabled = false;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
                if (false == m_Device.IsFirmwareVersionWheelBaseUpdated) 
                {
                    // Passing null for both arguments makes the changelog use its 10-second
                    // display delay instead of the 0 used for a user click.
                    lnkViewChangelog_Click(null, null);
                    if (false == PrivateWheelBaseFirmwareUpdate()) 
                    { 
                        // A cancelled or failed base update re-enables the manual checkbox and
                        // leaves m_step at WHEEL_BASE_UPDATE.
                        chkManualUpdateMode.IsEnabled = true; return;
                    }
                }
                m_step++;//Skip WheelBaseUpdate step
            }
            else if (m_Device.IsPedalsConnectedViaUsb)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
            }

            chkManualUpdateMode.IsEnabled = false;
            btnUpdateFirmware.IsEnabled = false;
            if (true == m_bWheelBaseGetsUpdated) 
            {
                WaitScreenDisplay(true); 
                return;
            }

            PrivateFirmwareUpdateNextStep();
        }

        /// <summary>
        /// Runs the steps as a fall-through chain. When a step moves m_step on at once (for example
        /// by skipping), a later if in the same call can match and run in the same pass. A step
        /// that shows an overlay leaves m_step unchanged, which stops the chain until
        /// btnNext_Click. The IsManualUpdateModeFinished checks sit between groups so that a manual
        /// update of one part ends right after its own follow-up steps.
        /// </summary>
        void PrivateFirmwareUpdateNextStep()
        {
            UtilLogger.Log("PrivateFirmwareUpdateNextStep >> " + m_step);

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                PrivateStepWheelBaseConsoleCheck();
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step)
            {
                PrivateStepWheelBaseCenterCalibrate();
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.TUNING_MENU_RELOAD == m_step)
            {
                PrivateStepTuningMenuReload();
            }
            if (IsManualUpdateModeFinished(m_step)) return;
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step)
            {
                // Only when the shifter overlay is actually shown is the device told to calibrate
                // the current gear; at entry m_gear is still -1.
                if (PrivateStepWheelBaseShifterCalibrate())
                {
                    m_Device.WheelBaseShifterCalibrate(m_gear);
                }
            }
            if (IsManualUpdateModeFinished(m_step)) return;
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_step)
            {
                // A false result means the base did not come back, so the chain stops here and
                // leaves m_step unchanged.
                if (false == PrivateStepWheelBaseMotorUpdate()) return;
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION == m_step)
            {
                PrivateStepWheelBaseMotorCalibrate();
            }
            if (IsManualUpdateModeFinished(m_step)) return;
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_step)
            {
                if (false == PrivateStepWheelBaseWQRUpdate()) return;
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_step)
            {
                if (false == PrivateStepWheelRimUpdate()) return;
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_step)
            {
                PrivateStepWheelRimModuleUpdate();
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS == m_step)
            {
                PrivateStepUsbPedalsUpdate();
            }
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.MAX == m_step)
            {
                PrivateStepFinish();
            }
        }

        /// <summary>
        /// Can be called directly for manual firmware update
        /// </summary>
        /// <param name="iNoteDisplayDelay"></param>
        /// <returns></returns>
        public bool PrivateWheelBaseFirmwareUpdate(int iNoteDisplayDelay = 5) 
        {
            UtilLogger.Log("PrivateWheelBaseFirmwareUpdate >>");
            m_bWheelBaseGetsUpdated = false;
            if ( false == PrivateWheelBaseNoteShow(iNoteDisplayDelay)) 
            { 
                return false; 
            }

            // The tuning data has to be saved before the base enters bootloader mode, while the
            // device can still answer.
            if (m_bTuningMenuSaveAndReload)
            {
                m_Device.WheelTuningMenuDataSave();
            }

            // Some prompt to put the base in F/W update mode
            if (m_Device.IsWheelBaseCSWV1)
            {
                // The V1 base is put into update mode through a modal dialog, which the timer
                // closes once the updater window is running. Other bases are switched to the
                // bootloader by command.
                if (false == CSWV1UpdateModeSet())
                {
                    WaitScreenDisplay(false);
                    return false;
                }
            }
            else
            {
                // We directly start updating for CSW V2
                m_Device.WheelBaseBootloaderModeSet();
            }

            // FirmwareUpdater taking over from here.

            //WPF Window-UI bugfix will hang the app if being updated by msi (UI was using control name from earlier building)
            if (false == m_FirmwareManager.UpdaterWait("FwClubSportBaseUpdater", 180))// Allow longer iterations for v2.5 and v3
            {
                // After a failed wait, the device is re-enumerated so the display shows whatever
                // state the base is now in.
                WheelBaseConnectionCheck();
                WaitScreenDisplay(false);
                UtilLogger.Log("PrivateWheelBaseFirmwareUpdate UpdaterWait for FwClubSportBaseUpdater failed!");
                return false;
            }
            WaitScreenDisplay(false);

            // Arrivals seen during flashing are discarded, so the timer only reacts to the base
            // coming back after this point.
            m_bJalnerioDeviceDetected = false;
            m_bWheelBaseGetsUpdated = true;
            UtilLogger.Log("PrivateWheelBaseFirmwareUpdate <<");
            return true;
        }

        /// <summary>
        /// ShowDialog blocks here. The dispatcher keeps running, so TimerRimChange_Tick can close
        /// the dialog when the updater window appears. The result is only whether that updater is
        /// running once the dialog has closed, not the dialog's own result.
        /// </summary>
        bool CSWV1UpdateModeSet()
        {
            UtilLogger.Log("CSWV1UpdateModeSet");
            m_CswV1dlg = new DlgWheelBaseV1();
            m_CswV1dlg.Owner = this;
            m_CswV1dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_CswV1dlg.ShowDialog();

            bool IsCSWV1InUpdateMode = m_FirmwareManager.IsUpdaterRunning("FwBaseUpdateWindow");
            UtilLogger.Log("CSWV1UpdateModeSet IsCSWV1InUpdateMode = " + IsCSWV1InUpdateMode);
            return IsCSWV1InUpdateMode;
        }

        /// <summary>
        /// Start CDC Update (same UI for wheel base motor, wqr, wheel rim, pedals)
        /// </summary>
        bool PrivateWheelBaseMotorOrRimUpdate(byte mode) 
        { 
            UtilLogger.Log("PrivateWheelBaseMotorOrRimUpdate >> mode: " + mode);
            m_Device.CDCModeSet(mode); //FirmwareUpdater taking over from here.

            //WPF Window-UI bugfix will hang the app if being updated by msi (UI was using control name from earlier building)
            if (false == m_FirmwareManager.UpdaterWait("FwBaseMotorUpdater", 180))// Allow longer iterations for v2.5 and v3
            {
                //Enabled OK button instead of OKCANCEL
                MessageBox.Show("A problem has been encountered while starting Update Mode (" + mode + ")." + Environment.NewLine +
                "Please contact JALNERIO support for help.", "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand);
                UtilLogger.Log("PrivateWheelBaseMotorOrRimUpdate failed! A problem has been encountered while starting Update Mode");
                return false;
            }
            UtilLogger.Log("PrivateWheelBaseMotorOrRimUpdate <<");
            return true;
        }

        /// <summary>
        /// Same pattern as the CDC path, but for the pedals updater with a 10 limit. On failure the
        /// devices are re-enumerated so the display is current.
        /// </summary>
        bool PrivatePedalsViaUsbUpdate()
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
        /// Shows or hides the instruction overlay and Next button, and swaps the picture only when
        /// a URI is given. The current-instruction state is recomputed every time, so passing null
        /// also resets it to NONE even though the old picture stays on screen.
        /// </summary>
        void PrivateInstructionsPropertySet(Visibility visInstruction, Uri uriPicInstruction, Visibility visBtnNext, bool bBtnNextEnabled = true) 
        {
            cnvInstruction.Visibility = visInstruction;
            picInstruction.Visibility = visInstruction;
            btnNext.Visibility = visBtnNext;
            btnNext.IsEnabled = bBtnNextEnabled;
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
        /// Classifies by substring of the picture path. A path containing "XBO" gives the Xbox
        /// switch, "TIP_PS4_TO_PC_MODE_CSL" gives the PS switch, and anything else, including the
        /// please-wait picture, gives NONE.
        /// </summary>
        int PrivateCurrentDisplayInstructionSet(Uri uriPicInstruction)
        {
            if (null == uriPicInstruction) { return FirmwareManager.DISPLAY_INSTRUCTION.NONE; }
            if (uriPicInstruction.OriginalString.Contains("XBO")) { return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB; }
            if (uriPicInstruction.OriginalString.Contains("TIP_PS4_TO_PC_MODE_CSL")) { return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS; }
            return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
        }

        /// <summary>
        /// Acts on the last mode reported by the hook. In PS or XBO mode it shows a switch-to-PC
        /// instruction and stays on this step. In any other mode it re-enumerates and advances. The
        /// mode is returned so the timer continues the chain only when the base is in PC mode. The
        /// parameter is not used in the body.
        /// </summary>
        int PrivateStepWheelBaseConsoleCheck(int iWaitDeviceConnectionCheck = 2)
        {
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck >>");

            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck m_DeviceMode:" + m_DeviceMode);
            WaitScreenDisplay(false);
            if (FirmwareManager.MODE_PID.PS == m_DeviceMode)
            {
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing PS mode instruction");
                Uri uriTipPs4ToPcMode = new Uri(m_Device.PicPs4ToPcWheelRimGet(), UriKind.Relative);
                PrivateInstructionsPropertySet(Visibility.Visible, uriTipPs4ToPcMode, Visibility.Visible);
            }
            else if (FirmwareManager.MODE_PID.XBO == m_DeviceMode)
            {
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing XBO mode instruction");
                PrivateStepSWXboxModeChangePrompt();
            }
            else
            {
                RefreshFirmwareInfo();
                UtilLogger.Log("PrivateStepWheelBaseConsoleCheck proceeding to next step");
                // Advancing here lets the next if in PrivateFirmwareUpdateNextStep run center
                // calibration in the same pass.
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseConsoleCheck <<");

            return m_DeviceMode;
        }

        void PrivateStepSWXboxModeChangePrompt()
        {
            // The picture depends on the Xbox switch type last reported by the hook, and its path
            // contains "XBO", so the timer then treats it as an Xbox instruction.
            Uri uriTipXboxToPCMode = new Uri(UtilDevice.PicXboxToPcWheelRimGet(m_XboModeSwType), UriKind.Relative);
            PrivateInstructionsPropertySet(Visibility.Visible, uriTipXboxToPCMode, Visibility.Visible);
        }

        /// <summary>
        /// Runs only after the base was flashed in this run. The user is asked to attach a rim if
        /// missing, then an animated picture and a calibrate button appear. Next stays disabled
        /// until the calibrate button is used, except in manual WQR mode where it is enabled as a
        /// skip. Without a rim, or without a fresh base update, the step is skipped. Callers ignore
        /// the false returned on a lost base.
        /// </summary>
        bool PrivateStepWheelBaseCenterCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate >>");
            if (false == WheelBaseConnectionCheck()) 
            { 
                UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate failed! false == DeviceConnectionCheck");
                return false; 
            }
            if (false == m_Device.IsWheelRimConnected && m_bWheelBaseGetsUpdated)
            {
                m_FirmwareManager.CustomMessageBoxShow(this,
                                                      "Steering wheel is not attached.",
                                                      "Please attach a steering wheel now to perform center calibration. " + "\n\nClick 'OK' after a steering wheel has been attached.\n\n",
                                                      DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK);
                // Re-enumerates after the prompt so IsWheelRimConnected reflects a rim attached
                // while the box was open.
                WheelBaseConnectionCheck();
            }

            if (m_Device.IsWheelRimConnected && m_bWheelBaseGetsUpdated)
            {
                Uri uriBlank = new Uri("Image/OTHERS/BLANK.jpg", UriKind.Relative);
                // Passing false keeps Next disabled; btnWheelBaseCenterCalibrate_Click enables it.
                PrivateInstructionsPropertySet(Visibility.Visible, uriBlank, Visibility.Visible, false);
                pnlTextWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                picRimWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                picRimWheelBaseCenterCalibrate.Source = new BitmapImage(new Uri(m_Device.PicWheelRimGet(false), UriKind.Relative));
                btnWheelBaseCenterCalibrate.Visibility = Visibility.Visible;
                btnWheelBaseCenterCalibrate.IsEnabled = true;
                SteeringWheelCentreAnimation();
                if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate)
                {
                    btnNext.IsEnabled = true;
                    txtBtnNext.Text = "S K I P";
                }
            }
            else // Note: IsWheelRimConnected does not change to true immediately, so the below is not true on Xbox mode switching.
            {
                m_step++;//Skip center calibration step
            }
            UtilLogger.Log("PrivateStepWheelBaseCenterCalibrate <<");
            return true;
        }

        /// <summary>
        /// Always advances. The saved tuning data is reloaded only if the user chose so in the
        /// pre-update prompt, and the settings are stored only when the base was flashed in this
        /// run.
        /// </summary>
        void PrivateStepTuningMenuReload()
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
            m_step++;
            UtilLogger.Log("PrivateStepTuningMenuReload <<");
        }

        /// <summary>
        /// Shows the picture for the current gear and returns true, or skips the step when there is
        /// no H-pattern shifter or no fresh base update. The label turns to FINISH once m_gear is
        /// 8, which is the last picture before Next leaves the step.
        /// </summary>
        bool PrivateStepWheelBaseShifterCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate >>");
            bool bShifterCalibration = false;
            if (m_Device.IsShifterModeHConnected && m_bWheelBaseGetsUpdated)
            {
                Uri uriCalibration = new Uri(m_Device.PicShifterCalGet(m_gear), UriKind.Relative);
                PrivateInstructionsPropertySet(Visibility.Visible, uriCalibration, Visibility.Visible);
                btnShifterCalibrateSkip.Visibility = Visibility.Visible;
                bShifterCalibration = true;
                if (m_gear > 7)
                {
                    txtBtnNext.Text = "F I N I S H";
                }
            }
            else
            {
                m_step++;//Skip shifter calibration step
            }
            UtilLogger.Log("PrivateStepWheelBaseShifterCalibrate <<");
            return bShifterCalibration;
        }

        /// <summary>
        /// When the motor firmware cannot be updated or is already current, m_step jumps straight
        /// to WHEEL_BASE_WQR, so motor calibration is skipped too. Otherwise it flashes the motor
        /// and advances by one so calibration follows.
        /// </summary>
        bool PrivateStepWheelBaseMotorUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate >>");
            if (false == WheelBaseConnectionCheck()) 
            { 
                UtilLogger.Log("PrivateStepWheelBaseMotorUpdate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return false; 
            }
            if (false == m_Device.IsWheelBaseMotorFirmwareUpdateCapable || true == m_Device.IsFirmwareVersionWheelBaseMotorUpdated)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
            }
            else
            {
                WaitScreenDisplay(true);
                // Wheel base motor firmware available and connected
                //Enabled OK button instead of OKCANCEL
                MessageBox.Show(m_Device.WheelBaseProductNameGet() + " Motor firmware will be updated." + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR);
                m_step++;
            }
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate m_step=" + m_step);
            UtilLogger.Log("PrivateStepWheelBaseMotorUpdate <<");
            return true;
        }

        /// <summary>
        /// Flashes the wireless quick release only when it can be updated and is outdated, then
        /// re-checks the base and refreshes the WQR info. The step advances in both cases.
        /// </summary>
        bool PrivateStepWheelBaseWQRUpdate()
        {
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate >>");
            if (false == WheelBaseConnectionCheck()) 
            { 
                UtilLogger.Log("PrivateStepWheelBaseWQRUpdate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return false; 
            }

            if (m_Device.IsWheelBaseWQRFirmwareUpdateCapable && false == m_Device.IsFirmwareVersionWheelBaseWQRUpdated)
            {
                WaitScreenDisplay(true);
                // Wireless Quick Release firmware available and connected
                //Enabled OK button instead of OKCANCEL
                MessageBox.Show(m_Device.WheelBaseProductNameGet() + " Wireless Quick Release will be updated." + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.WQR);
                WheelBaseConnectionCheck();//Make sure base is still connected after update, to check version below too.
                WQRInfoRefresh();

                WaitScreenDisplay(false);
            }
            m_step++;
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate m_step=" + m_step);
            UtilLogger.Log("PrivateStepWheelBaseWQRUpdate <<");
            return true;
        }
        /// <summary>
        /// Skipped unless the base is a direct-drive base whose motor firmware can be updated.
        /// Otherwise it sets up the calibration panel with Next disabled; the progress bar enables
        /// Next when it reaches 100.
        /// </summary>
        bool PrivateStepWheelBaseMotorCalibrate()
        {
            UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate >>");
            if (false == WheelBaseConnectionCheck())
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate failed! false == DeviceConnectionCheck");
                WaitScreenDisplay(false);
                return false;
            }
            WaitScreenDisplay(false);

            if (false == m_Device.IsWheelBaseMotorFirmwareUpdateCapable || false == m_Device.IsWheelBaseDD)
            {
                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate false == m_Device.CanFirmwareUpdateWheelMotor");
                m_step++;
            }
            else
            {
                PrivateInstructionsPropertySet(Visibility.Visible, null, Visibility.Visible, false);
                txtMotorSensorCalibrateStatus.Visibility = Visibility.Visible;
                txtMotorSensorCalibrateStatus.Text = "";
                btnMotorSensorCalibrate.Visibility = Visibility.Visible;
                btnMotorSensorCalibrate.IsEnabled = true;
                // The null animation is what is passed on: BeginAnimation with null removes any
                // earlier animation on Value, so the reset to 0 below takes effect.
                DoubleAnimation doubleanimation = new DoubleAnimation();//disable unwanted animations
                doubleanimation = null;
                pbrMotorSensorCalibrate.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, doubleanimation);
                pbrMotorSensorCalibrate.Visibility = Visibility.Visible;
                pbrMotorSensorCalibrate.Value = 0;
                picInstruction.Source = new BitmapImage(new Uri("Image/CAL/MOTOR_SENSOR_CAL.jpg", UriKind.Relative));
                picMotorSensorCalibrate.Source = new BitmapImage(new Uri(m_Device.PicWheelBaseGet(), UriKind.Relative));//HIL
                picMotorSensorCalibrate.Visibility = Visibility.Visible;
                UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate true == m_Device.CanFirmwareUpdateWheelMotor");
            }
            UtilLogger.Log("PrivateStepWheelBaseMotorCalibrate <<");
            return true;
        }

        /// <summary>
        /// Loops until the rim step ends. While the rim is connected and current, an outdated
        /// button module (on a capable base) and then outdated pedals are updated first, and each
        /// restarts the loop. A rim that is absent, not updatable or current gets a confirmation
        /// dialog, and accepting it advances the step. Otherwise the rim is flashed and the loop
        /// runs again. A lost base returns false without changing m_step.
        /// </summary>
        bool PrivateStepWheelRimUpdate()
        {
            UtilLogger.Log("PrivateStepWheelRimUpdate >>");
            WaitScreenDisplay(true);
            while (true)
            {
                if (false == WheelBaseConnectionCheck()) 
                { 
                    UtilLogger.Log("PrivateStepWheelRimUpdate failed! false == DeviceConnectionCheck");
                    return false; 
                }
                if (m_Device.IsWheelRimConnected && m_Device.IsFirmwareVersionWheelRimUpdated)
                {
                    //Make sure BME seqence ends before FCR update.
                    if (m_Device.IsWheelRimButtonModuleConnected && !m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated &&
                        m_Device.IsWheelBaseButtonModuleUpdateCapable)
                    {
                        UtilLogger.Log("PrivateStepWheelRimUpdate updating BME first...");
                        //Step 1 update BUTTON MODULE firmware if needed
                        PrivateStepWheelRimModuleUpdate(false);
                        continue;
                    }

                    if (!m_Device.IsFirmwareVersionPedalsUpdated)
                    {
                        UtilLogger.Log("PrivateStepWheelRimUpdate updating Pedals first...");
                        // Update Pedals FW via USB
                        PrivateStepUsbPedalsUpdate(false);
                        continue;
                    }
                }

                // OK in this dialog is the only way the loop ends with success. Any other result
                // re-enumerates and falls into the messages below.
                if (false == m_Device.IsWheelRimConnected || false == m_Device.IsWheelRimFirmwareUpdateCapable || true == m_Device.IsFirmwareVersionWheelRimUpdated)
                {
                    // Wheel rim not connected/not supported/already up to date
                    DlgSteeringWheel m_SWdlg = new DlgSteeringWheel();// step 0
                    m_SWdlg.Owner = this;
                    m_SWdlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    bool? result = m_SWdlg.ShowDialog();
                    if (true == result)
                    {
                        WaitScreenDisplay(false);
                        m_step++;
                        UtilLogger.Log("PrivateStepWheelRimUpdate <<");
                        return true;
                    }
                    else
                    {
                        RefreshFirmwareInfo();
                    }
                }

                if (false == m_Device.IsWheelRimConnected)
                {
                    //Enabled OK button instead of OKCANCEL
                    MessageBox.Show("Steering wheel is not connected." + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else if (m_Device.IsWheelRimConnected && false == m_Device.IsWheelRimFirmwareUpdateCapable)
                {
                    //Enabled OK button instead of OKCANCEL
                    MessageBox.Show("Connected " + m_Device.WheelRimProductNameGet(false, true) + " does not need firmware update." + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else if (m_Device.IsWheelRimConnected && m_Device.IsWheelRimFirmwareUpdateCapable && m_Device.IsFirmwareVersionWheelRimUpdated)
                {
                    //Enabled OK button instead of OKCANCEL
                    MessageBox.Show("Connected " + m_Device.WheelRimProductNameGet(false, true) + " firmware is already up to date." + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else if (m_Device.IsWheelRimConnected)
                {
                    if (m_Device.IsWheelRimFirmwareUpdateCapable)
                    {
                        if (false == m_Device.IsFirmwareVersionWheelRimUpdated)
                        {
                            //Enabled OK button instead of OKCANCEL
                            string strPrompt = m_Device.WheelRimProductNameGet(false, true) + " firmware will be updated." + Environment.NewLine;
                            if (true == m_Device.IsWheelRimRumbleMotorsActive)
                            {
                                strPrompt += Environment.NewLine + "PLEASE NOTE:" + Environment.NewLine;
                                strPrompt += "- For ClubSport Steering Wheel Formula V2 Xbox Version only, the rumble motors will be active during the steering wheel firmware update process." + Environment.NewLine + Environment.NewLine;
                            }
                            MessageBox.Show(strPrompt, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            // The flag is cleared before flashing so the timer only sees arrivals
                            // that happen after this point.
                            m_bJalnerioDeviceDetected = false;
                            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL);
                            // Xbox-compatible rims can leave the base missing after the update.
                            // Seven tries without a message decide whether to wait for the device
                            // to come back instead.
                            if (m_Device.IsWheelRimXboxOneCompatible && false == WheelBaseConnectionCheck(7, false))
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Reached only by the break above. Parking at the console check lets the timer resume
            // once the base arrives again, and returning false stops the current chain.
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            return false;
        }

        /// <summary>
        /// Updates the button module when it is attached to a connected rim, is outdated, and the
        /// base can update it; on other bases a message explains the limit.
        /// bStepWheelRimUpdateFinished false is used from inside the rim loop and leaves m_step
        /// unchanged. True (the default) advances the step.
        /// </summary>
        bool PrivateStepWheelRimModuleUpdate(bool bStepWheelRimUpdateFinished = true)
        {
            UtilLogger.Log("PrivateStepWheelRimModuleUpdate >> bStepWheelRimUpdateFinished = " + bStepWheelRimUpdateFinished);
            if (false == WheelBaseConnectionCheck()) 
            { 
                UtilLogger.Log("PrivateStepWheelRimModuleUpdate failed! false == DeviceConnectionCheck");
                return false; 
            }

            // While the module reports 0xC0, detection is re-requested and settings changes are
            // polled up to 4 times at 500 ms, so the wait is at most about 2 s before the version
            // is trusted.
            if (0xC0 == m_Device.FirmwareVersionWheelButtonModule)
            {
                // Some BME don't report when not initialized
                m_Device.WheelButtonModuleDetectionRefresh();
                for (int i = 0; i < 4; i++)
                {
                    if (true == m_Device.HasWheelSettingsChanged())
                    {
                        UtilLogger.Log("PrivateStepWheelRimModuleUpdate true == HasRimSettingsChanged");
                        break;
                    }
                    UtilLogger.Log("PrivateStepWheelRimModuleUpdate HasRimSettingsChanged...waiting");
                    Thread.Sleep(500);
                }
            }
            BmeFirmwareVersionBugCheck();
            if (m_Device.IsWheelRimConnected && m_Device.IsWheelRimButtonModuleConnected && false == m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated)
            {
                if (m_Device.IsWheelBaseButtonModuleUpdateCapable)
                {
                    //Enabled OK button instead of OKCANCEL
                    MessageBox.Show(m_Device.WheelRimProductNameGet(true, false) + " firmware will be updated." + Environment.NewLine,
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.BUTTON_MODULE);
                }
                else
                {
                    //Enabled OK button instead of OKCANCEL
                    MessageBox.Show("Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive or CSW V2.5.",
                        "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            
            UtilLogger.Log("PrivateStepWheelRimModuleUpdate <<");
            if (false == bStepWheelRimUpdateFinished) 
            { 
                return true; 
            }
            m_step++;
            return true;
        }

        /// <summary>
        /// Flashes the pedals when their firmware is outdated; the same bStepWheelRimUpdateFinished
        /// rule as the module step decides whether m_step advances.
        /// </summary>
        bool PrivateStepUsbPedalsUpdate(bool bStepWheelRimUpdateFinished = true)
        {
            UtilLogger.Log("PrivateStepUsbPedalsUpdate >>");

            if (false == m_Device.IsFirmwareVersionPedalsUpdated)
            {
                //Enabled OK button instead of OKCANCEL
                MessageBox.Show(m_Device.PedalsProductNameGet() + " firmware will be updated." + Environment.NewLine,
                    "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                PrivatePedalsViaUsbUpdate();
            }
            UtilLogger.Log("PrivateStepUsbPedalsUpdate <<");

            if (false == bStepWheelRimUpdateFinished)
            {
                return true;
            }
            m_step++;
            return true;
        }

        /// <summary>
        /// Ends the automatic sequence. If the base was part of it, the base must come back first;
        /// otherwise the method returns and leaves m_step at its current value with the state not
        /// reset. Without the base it only re-enumerates. The success box appears only when every
        /// firmware is current. The reset at the end returns all sequence state to idle, which also
        /// resumes the timer's polling.
        /// </summary>
        void PrivateStepFinish()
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
                // Wheel base not included in updates
                RefreshFirmwareInfo();
            }

            if (m_Device.AllFirmwaresUpdated())
            {
                btnUpdateFirmware.IsEnabled = false;
                //Automatic process finish. If manual-finish, then update button is still active to update remaining in line
                //Enabled OK button instead of OKCANCEL
                MessageBox.Show("All JALNERIO device(s) are now up to date!" + Environment.NewLine + Environment.NewLine +
                                "RalvaTia can now be closed." + Environment.NewLine,
                          "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
            m_gear = -1;
            chkManualUpdateMode.IsEnabled = true;
            m_bWheelBaseGetsUpdated = false;
            m_IsWheelBaseIncludedInUpdates = false;
            UtilLogger.Log("PrivateStepFinish <<");
        }

        /// <summary>
        /// Shows the semi-transparent please-wait overlay with Next hidden, or hides it with Next
        /// visible again. Either way the current instruction becomes NONE, since the please-wait
        /// picture matches no mode-switch path.
        /// </summary>
        void WaitScreenDisplay(bool bShow)
        {
            Visibility visWaitScreen = bShow ? Visibility.Visible : Visibility.Collapsed;
            Visibility visTips = !bShow ? Visibility.Visible : Visibility.Collapsed;
            Uri uriTipPleaseWait = new Uri("Image/OTHERS/TIP_PLEASE_WAIT.jpg", UriKind.Relative);

            PrivateInstructionsPropertySet(visWaitScreen, uriTipPleaseWait, visTips);
            cnvInstruction.Opacity = bShow ? 0.9 : 1;
        }

        /// <summary>
        /// At the shifter step each click calibrates the next gear and stays on the step. From
        /// m_gear -1, nine clicks send gears 0 to 8, and the tenth (with m_gear 8) leaves. Every
        /// other path hides all calibration controls and advances. A manual rim update waiting at
        /// the console check is reset to idle instead. When the increment reaches MAX, no further
        /// step is run from here.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step)
            {
                if (m_gear < 8)
                {
                    // Pre-increment: the device gets the new gear, and the redraw below uses the
                    // same value for its picture and label.
                    m_Device.WheelBaseShifterCalibrate(++m_gear);
                    PrivateStepWheelBaseShifterCalibrate();
                    return;
                }
                else
                {
                    txtBtnNext.Text = "N E X T";
                }
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate &&
                     FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step)
            {
                txtBtnNext.Text = "N E X T";
            }
            PrivateInstructionsPropertySet(Visibility.Collapsed, null, Visibility.Collapsed);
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

            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate && 
                FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                m_ModeManualUpdate = -1;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
            }
            else
            {
                m_step++;
                if (m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX)
                {
                    PrivateFirmwareUpdateNextStep();
                }
            }
        }

        /// <summary>
        /// Returns true and resets the sequence once the manual part's own follow-up steps are
        /// past. For example, a manual base update ends when CurrentStep passes
        /// SHIFTER_CALIBRATION, and a manual motor update ends after motor calibration. A manual
        /// rim update ends at the first check. The base is re-checked before the reset so the
        /// display is current.
        /// </summary>
        bool IsManualUpdateModeFinished(int CurrentStep)
        {
            bool bIsFinished = false;
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION < CurrentStep)
            {
                bIsFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION < CurrentStep)
            {
                bIsFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION < CurrentStep)
            {
                bIsFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate)
            {
                bIsFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_ModeManualUpdate && 
                FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE < CurrentStep)
            {
                bIsFinished = true;
            }
            else if (FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS == m_ModeManualUpdate &&
                FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS < CurrentStep)
            {
                bIsFinished = true;
            }

            if (bIsFinished)
            {
                WheelBaseConnectionCheck();
                m_ModeManualUpdate = -1;
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
            }

            return bIsFinished;
        }

        /// <summary>
        /// Needs the rim removed: the user is asked to remove it, and if it is still detected
        /// afterwards the method returns with the button left enabled to try again.
        /// </summary>
        private void btnMotorSensorCalibrate_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnMotorSensorCalibrate_Click >>");
            if (false == WheelBaseConnectionCheck())
            {
                UtilLogger.Log("btnMotorSensorCalibrate_Click failed! false == DeviceConnectionCheck");
                return;
            }
            if (m_Device.IsWheelRimConnected)
            {
                MessageBox.Show("Click \"OK\" after removing the Steering Wheel to start Motor Sensor calibration." + Environment.NewLine,
                                "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                RefreshFirmwareInfo();
                if (m_Device.IsWheelRimConnected) 
                { 
                    return; 
                }
            }
            pbrMotorSensorCalibrate.Value = 0;
            Duration duration = new Duration(TimeSpan.FromSeconds(36));// more than FCR v2.5 Max Angle star calibration 30 sec
            // The value climbs linearly from 0 to 200 over 36 s, so it passes 100 after 18 s. The
            // value handler enables Next once the truncated value is at least 100.
            DoubleAnimation doubleanimation = new DoubleAnimation(100 * 2, duration);// 200% of 100 is 2 times duration as animation will stop when 100%        
            btnMotorSensorCalibrate.IsEnabled = false;
            m_Device.WheelBaseMotorCalibrationStart();
            pbrMotorSensorCalibrate.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
            UtilLogger.Log("btnMotorSensorCalibrate_Click <<");
        }

        /// <summary>
        /// Fires on each animation frame. At 100 or more Next is enabled and focused, so the user
        /// can continue after calibration.
        /// </summary>
        private void pbrMotorSensorCalibrate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int iPercentage = (int)pbrMotorSensorCalibrate.Value;
            txtMotorSensorCalibrateStatus.Text = "Status: " + iPercentage + "%";
            if (iPercentage >= 100)
            {
                btnNext.IsEnabled = true;
                btnNext.Focus();
            }
        }

        private void btnShifterCalibrateSkip_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you really want to skip the shifter calibration?" + Environment.NewLine + Environment.NewLine +
                                                      "NOTE: Shifter can also be calibrated later in Jalnerio Wheel Property Page \"Settings\" tab.",
                        "RalvaTia", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (MessageBoxResult.No == result) 
            { 
                return; 
            }
            // Setting m_gear to 8 makes the Next handler take its leave-step path instead of
            // calibrating another gear.
            m_gear = 8;
            btnNext_Click(null, null);
        }

        /// <summary>
        /// Sends a single center calibration and disables the button, so it runs once per showing;
        /// Next is enabled to continue. In manual WQR mode the label changes from skip back to
        /// next.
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

        /// <summary>
        /// Flashes the base with no note delay and parks at the console check. On success the timer
        /// resumes after the base reboots. If nothing was flashed, the chain runs at once, and the
        /// steps that need m_bWheelBaseGetsUpdated skip themselves. The manual mode ends after
        /// shifter calibration.
        /// </summary>
        private void btnManualBaseUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualBaseUpdateFirmware_Click");
            WheelBaseConnectionCheck();
            m_gear = -1;
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
            PrivateWheelBaseFirmwareUpdate(0);
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            m_bJalnerioDeviceDetected = false;
            if (true == m_bWheelBaseGetsUpdated)
            {
                WaitScreenDisplay(true);
                return;
            }
            PrivateFirmwareUpdateNextStep();
        }

        /// <summary>
        /// Flashes the motor, then starts the chain at motor calibration;
        /// IsManualUpdateModeFinished ends the mode once that step is passed.
        /// </summary>
        private void btnManualMotorUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualMotorUpdateFirmware_Click");
            WheelBaseConnectionCheck();
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR);
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION;
            PrivateFirmwareUpdateNextStep();
        }

        /// <summary>
        /// For Xbox-compatible rims the sequence parks at the console check, and the timer's next
        /// device arrival calls btnNext_Click, which resets the manual mode. Other rims are
        /// re-checked at once and the mode is cleared here.
        /// </summary>
        private void btnManualRimUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualRimUpdateFirmware_Click");
            WheelBaseConnectionCheck();
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE;
            m_bJalnerioDeviceDetected = false;
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL);
            if (m_Device.IsWheelRimXboxOneCompatible)
            {
                m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            }
            else
            {
                WheelBaseConnectionCheck();
                WaitScreenDisplay(false);
                m_ModeManualUpdate = -1;
            }
        }

        
        /// <summary>
        /// Refuses on bases that cannot update the button module. Otherwise it flashes, re-checks
        /// and clears the manual mode without going through the step machine.
        /// </summary>
        private void btnManualModuleUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualModuleUpdateFirmware_Click");
            WheelBaseConnectionCheck();
            if (false == m_Device.IsWheelBaseButtonModuleUpdateCapable)
            {
                MessageBox.Show("Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive.",
                    "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                WaitScreenDisplay(false);
                return;
            }
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE;
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.BUTTON_MODULE);
            WheelBaseConnectionCheck();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }
        /// <summary>
        /// No connection check runs first. The pedals are flashed, re-enumerated, and the mode is
        /// cleared at once.
        /// </summary>
        private void btnManualPedalsUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualPedalsUpdateFirmware_Click");            
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
            PrivatePedalsViaUsbUpdate();
            RefreshFirmwareInfo();
            WaitScreenDisplay(false);
            m_ModeManualUpdate = -1;
        }

        /// <summary>
        /// After the WQR flash, setting m_bWheelBaseGetsUpdated makes the chain from the console
        /// check run center calibration. The manual WQR mode then ends once center calibration is
        /// passed, and the Next button offers a skip meanwhile.
        /// </summary>
        private void btnManualWQRUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            UtilLogger.Log("btnManualWQRUpdateFirmware_Click");
            WheelBaseConnectionCheck();
            m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
            PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.WQR);
            WheelBaseConnectionCheck();
            WQRInfoRefresh();
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
            m_bWheelBaseGetsUpdated = true; //Automatically update WQR after center calibration. UCD V2.5 occurred to lose wheel rim even after 0xFF 0x12 but it turned out to be RTV fault according to HW.
            WaitScreenDisplay(false);
            PrivateFirmwareUpdateNextStep();
        }

        /// <summary>
        /// Does nothing unless the WQR can be updated. It re-requests the debug report and redraws
        /// with the base assumed present, since callers have just checked the connection.
        /// </summary>
        private void WQRInfoRefresh()
        {
            if (false == m_Device.IsWheelBaseWQRFirmwareUpdateCapable) return;
            m_Device.WheelDebugDataReportTrigger();
            DisplayInfoUpdate(true/*Handled prior to update*/, m_Device.IsPedalsConnected);
        }

        private void chkManualUpdateMode_Checked(object sender, RoutedEventArgs e)
        {
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(true);
            PrivateManualUpdateModeSettingSet((bool)chkManualUpdateMode.IsChecked);
        }

        /// <summary>
        /// Leaving manual mode also forgets any step in progress by returning m_step to START.
        /// </summary>
        private void chkManualUpdateMode_Unchecked(object sender, RoutedEventArgs e)
        {
            m_FirmwareManager.ManualFirmwareUpdateFlagSet(false);
            PrivateManualUpdateModeSettingSet((bool)chkManualUpdateMode.IsChecked);
            m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
        }

        /// <summary>
        /// Show manual update UI only if bShowManualUpdateUI=true
        /// </summary>
        /// <param name="bShowManualUpdateUI"></param>
        void PrivateManualUpdateModeSettingSet(bool bShowManualUpdateUI)
        {
            // Hidden, not Collapsed, keeps the buttons' layout space, so switching modes does not
            // move the other controls.
            Visibility visManualUpdateUI = bShowManualUpdateUI ? Visibility.Visible : Visibility.Hidden;
            btnUpdateFirmware.Visibility = false == bShowManualUpdateUI ? Visibility.Visible : Visibility.Hidden;
            btnManualBaseUpdateFirmware.Visibility = visManualUpdateUI;
            btnManualMotorUpdateFirmware.Visibility = visManualUpdateUI;
            btnManualRimUpdateFirmware.Visibility = visManualUpdateUI;
            btnManualModuleUpdateFirmware.Visibility = visManualUpdateUI;            
            btnManualPedalsUpdateFirmware.Visibility = visManualUpdateUI;

            // Disabled manual buttons stay visible but are dimmed to 0.6 opacity.
            btnManualBaseUpdateFirmware.IsEnabled = m_Device.IsWheelBaseConnected;
            btnManualBaseUpdateFirmware.Opacity = m_Device.IsWheelBaseConnected ? 1 : 0.6;
            btnManualMotorUpdateFirmware.IsEnabled = m_Device.IsWheelBaseMotorFirmwareUpdateCapable;
            btnManualMotorUpdateFirmware.Opacity = m_Device.IsWheelBaseMotorFirmwareUpdateCapable ? 1 : 0.6;
            btnManualRimUpdateFirmware.IsEnabled = m_Device.IsWheelRimFirmwareUpdateCapable;
            btnManualRimUpdateFirmware.Opacity = m_Device.IsWheelRimFirmwareUpdateCapable ? 1 : 0.6;
            btnManualModuleUpdateFirmware.IsEnabled = m_Device.IsWheelRimButtonModuleConnected;
            btnManualModuleUpdateFirmware.Opacity = m_Device.IsWheelRimButtonModuleConnected ? 1 : 0.6;
            btnManualPedalsUpdateFirmware.IsEnabled = m_Device.IsPedalsConnectedViaUsb;
            btnManualPedalsUpdateFirmware.Opacity = m_Device.IsPedalsConnectedViaUsb ? 1 : 0.6;
            btnManualWQRUpdateFirmware.IsEnabled = m_Device.IsWheelBaseWQRFirmwareUpdateCapable;
            btnManualWQRUpdateFirmware.Opacity = m_Device.IsWheelBaseWQRFirmwareUpdateCapable ? 1 : 0.6;
            //WQR not ready for the market yet, enabling only on customer request mode:
            object uManualFirmwareUpdateWQR = Util.RegistryValueGet("SOFTWARE\\WOW6432Node\\Jalnerio Welmenia AG\\JalnerioWheel", "ManualFirmwareUpdateWQR");
            // A missing registry value counts as 0, which keeps the WQR manual button hidden in
            // every mode. Any other value lets it follow the manual-mode visibility.
            int iManualWqr = null == uManualFirmwareUpdateWQR ? 0 : (int)uManualFirmwareUpdateWQR;
            btnManualWQRUpdateFirmware.Visibility = 0 == iManualWqr ? Visibility.Hidden : visManualUpdateUI;
        }

        /// <summary>
        /// Preview events run before Click, so the wait screen is up before the long base update
        /// starts in the click handler.
        /// </summary>
        private void btnManualBaseUpdateFirmware_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WaitScreenDisplay(true);
        }

        #region Rim change timer
        private void TimerRimChangeStart()
        {
            m_DispatcherTimer.Tick += new EventHandler(TimerRimChange_Tick);
            // Ticks every second. The handler subscribes before Start, so the first tick is
            // already handled.
            m_DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            m_DispatcherTimer.Start();
        }

        /// <summary>
        /// Closes the V1 update dialog once the updater window appears. At the console check it
        /// acts on a recorded device arrival unless a mode-switch picture is shown, and it
        /// auto-advances a PS-mode instruction once the hook reports PC mode. The rest only runs
        /// while idle: it requests missing WQR data, retries the button-module check, and redraws
        /// only when settings changed.
        /// </summary>
        private void TimerRimChange_Tick(object sender, EventArgs e)
        {
            if (null != m_CswV1dlg && m_CswV1dlg.IsVisible && m_FirmwareManager.IsUpdaterRunning("FwBaseUpdateWindow"))
            {
                m_CswV1dlg.Close();
            }
            //3800-2038 Add capability to detect Wheel Base and Jalnerio Devices if any device is off or on.
            if (FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step)
            {
                UtilLogger.Log("TimerRimChange_Tick waiting for device arrival...");
                if(m_bJalnerioDeviceDetected &&
                    FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS != m_CurrentDisplayInstruction &&
                    FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB != m_CurrentDisplayInstruction)
                {
                    UtilLogger.Log("TimerRimChange_Tick JalnerioDeviceDetected");
                    if (FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate)
                    {
                        // A manual rim update waiting here is finished through Next, which resets
                        // the manual mode and step.
                        btnNext_Click(null, null);
                    }
                    else if (FirmwareManager.MODE_PID.PC == PrivateStepWheelBaseConsoleCheck())
                    {
                        PrivateFirmwareUpdateNextStep();
                    }
                    // Consumed after handling, so one arrival resumes the sequence only once.
                    m_bJalnerioDeviceDetected = false;
                }
                else if(FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS == m_CurrentDisplayInstruction &&
                        m_DeviceMode == FirmwareManager.MODE_PID.PC)
                {
                    UtilLogger.Log("TimerRimChange_Tick auto mode switch of driver from PS to PC");
                    btnNext_Click(null, null);
                }
            }

            if (m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.START || -1 != m_ModeManualUpdate)
            {
                return;
            }

            UtilLogger.Log("TimerRimChange_Tick...");

            //Force request of 02/03 for flexible areas where it's missing.
            if (0 == m_Device.FirmwareVersionWheelBaseWQR && true == m_Device.IsWheelBaseWQRFirmwareUpdateCapable) 
            {
                UtilLogger.Log("TimerRimChange_Tick 0 == m_Device.FirmwareVersionWheelBaseWQR && m_Device.IsWheelBaseWQRFirmwareUpdateCapable");
                m_Device.WheelDebugDataReportTrigger();
            }
            BmeFirmwareVersionBugCheck();
            if (false == m_Device.HasWheelSettingsChanged()) 
            { 
                return; 
            }

            DisplayInfoUpdate(true, m_Device.IsPedalsConnected);
        }
        #endregion

        /// <summary>
        /// Makes one attempt while the module reports 0xC0; the timer repeats it on each tick.
        /// Each attempt re-requests detection and redraws the info when settings changed.
        /// </summary>
        void BmeFirmwareVersionBugCheck() 
        { 
            if (0xC0 == m_Device.FirmwareVersionWheelButtonModule)
            {
                // Sometimes BME does not return firmware version in 0x01 report, until reset 'manually' or 50% of the time on start, weird, may need to retry twice...
                UtilLogger.Log("BmeFirmwareVersionBugCheck 0xC0 == m_Device.FirmwareVersionWheelButtonModule");
                m_Device.WheelButtonModuleDetectionRefresh();
                // The info is redrawn only when the refresh produced a settings change, so
                // repeated ticks with no change cost no redraw.
                if (m_Device.HasWheelSettingsChanged())
                {
                    DisplayInfoUpdate(true, m_Device.IsPedalsConnected);
                }
            }
        }

        /// <summary>
        /// A call with both arguments null comes from the update button and gets a 10-second
        /// display delay; a user click gets none.
        /// </summary>
        private void lnkViewChangelog_Click(object sender, RoutedEventArgs e)
        {
            int iNoteDisplayDelay = 0;
            if (null == sender && null == e)
            {
                iNoteDisplayDelay = 10;
            }

            string strChangelog;
            Util.ChangelogTopGet(out strChangelog);
            m_FirmwareManager.CustomMessageBoxShow(this,
                                            "Highlights:",
                                            strChangelog,
                                            DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG,
                                            iNoteDisplayDelay);  
        }
        
        #region Steering wheel centre animation
        /// <summary>
        /// Rotates the rim picture from +60 degrees (direct-drive base) or -60 degrees (other
        /// bases) back to 0 over 1.5 s. A one-shot 1.6 s timer delays the start, and the picture is
        /// pre-rotated, so it first shows tilted and then turns to center.
        /// </summary>
        void SteeringWheelCentreAnimation()
        {
            Storyboard storyboard = new Storyboard();
            storyboard.Duration = new Duration(TimeSpan.FromMilliseconds(1500));

            int angle = m_Device.IsWheelBaseDD ? 60 : -60;
            DoubleAnimation rotationAnimation = new DoubleAnimation
            {
                From = angle,
                To = 0.0,
                Duration = storyboard.Duration
            };

            picRimWheelBaseCenterCalibrate.RenderTransformOrigin = new Point(0.5, 0.5);
            // The RotateTransform is set before the storyboard starts, because the property path
            // targets RenderTransform.Angle and needs that transform in place.
            picRimWheelBaseCenterCalibrate.RenderTransform = new RotateTransform(angle);

            Storyboard.SetTarget(rotationAnimation, picRimWheelBaseCenterCalibrate);
            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));

            storyboard.Children.Add(rotationAnimation);

            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(1600) };
            timer.Start();
            // The handler is attached after Start, but the first tick cannot fire before 1.6 s on
            // this thread, and the timer stops itself so the animation plays once.
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                storyboard.Begin();
            };
        }
        #endregion
    }
}
