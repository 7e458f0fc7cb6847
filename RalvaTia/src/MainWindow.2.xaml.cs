/*
 * Runs the firmware update window for a wheel base and its motor, WQR, steering wheel rim, rim
 * button module, USB pedals and USB adapter. It enumerates through m_Device, shows current and
 * latest versions, and runs either an automatic update or single manual ones. The automatic update
 * is a step machine in m_step that PrivateFirmwareUpdateNextStep walks. Steps that need the user
 * leave m_step unchanged, and btnNext_Click, a one-second timer and a page event resume it. A
 * static window hook records device mode and detection for the timer, so device reboots resume the
 * chain. Waits and retries block the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.ComponentModel;
using WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;


namespace RalvaTia
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Helper for the single-instance check, custom message boxes, starting and waiting for
		/// external updater processes, and the manual-update flag. It is created with the window,
		/// so it exists before the constructor's instance check.
		/// </summary>
		FirmwareManager	m_FirmwareManager = new FirmwareManager();
		/// <summary>
		/// Assigned only after the single-instance check passes. It stays null when the constructor
		/// returns early, and Window_Closing checks for that.
		/// </summary>
		public	JalnerioDevice	m_Device;
		/// <summary>
		/// Current step of the automatic update, holding FIRMWARE_UPDATE_STEP values. These are
		/// compared with &lt; and &gt; and advanced with ++, so their numeric order is the order
		/// the steps run in. START means idle and MAX means the chain reached its end.
		/// </summary>
		int                     m_step	= FirmwareManager.FIRMWARE_UPDATE_STEP.START;
		/// <summary>
		/// Set true only after a wheel base flash completes. It gates center calibration, shifter
		/// calibration, the tuning-menu store and the wait screen after the flash, and
		/// PrivateStepFinish clears it.
		/// </summary>
		bool					m_bWheelBaseGetsUpdated;
		/// <summary>
		/// Set when motor firmware was flashed in this run. Motor sensor calibration is offered
		/// only while it is true, and it is cleared once the calibration progress reaches 100.
		/// </summary>
		bool					m_bWheelBaseMotorGetsUpdated;
		/// <summary>
		/// Marks that the wheel base took part in the automatic run, so PrivateStepFinish waits for
		/// it to reconnect instead of only re-enumerating.
		/// </summary>
		bool					m_IsWheelBaseIncludedInUpdates;
		/// <summary>
		/// Shifter gear being calibrated. It is -1 before the first gear, then btnNext_Click
		/// increments it up to 8, which ends the shifter step; the skip button jumps straight to 8.
		/// </summary>
		int                     m_gear	= -1; 
		/// <summary>
		/// -1 when no manual update runs. Otherwise it holds the FIRMWARE_UPDATE_STEP value of the
		/// manual button used, which decides where IsManualUpdateModeFinished stops the chain. The
		/// USB adapter button reuses USB_PEDALS.
		/// </summary>
		int						m_ModeManualUpdate	= -1;
		/// <summary>
		/// Kept as a field so the timer tick can close this modal dialog once the updater window
		/// process appears.
		/// </summary>
		DlgWheelBaseV1				m_CswV1dlg;
		/// <summary>
		/// One-second timer started by the constructor. It drives resumption after reboots,
		/// tracking of the USB steering-wheel updater and the idle refresh of the panel.
		/// </summary>
		System.Windows.Threading.DispatcherTimer m_DispatcherTimer = new System.Windows.Threading.DispatcherTimer();
		/// <summary>
		/// Set by btnNext_Click after the WQR-first pass, so btnUpdateFirmware_Click does not take
		/// that pass again; PrivateStepFinish resets it.
		/// </summary>
		bool					m_IsWqrAndMotorUpdatedToSemanticVersion	= false;	// used for update from non-semantic to semantic version (1st time update)
		bool					m_IsCurrentlyUpdatingToSemanticVersion	= false;	// used for update from non-semantic to semantic version (1st time update)
		/// <summary>
		/// Static because the static WndProc hook must reach it. It is created in
		/// OnSourceInitialized, once the window handle exists.
		/// </summary>
		static FSContainerDevice m_DeviceList = null;
		/// <summary>
		/// Written by reference from WndProc on device-change messages. The console check and the
		/// timer compare it with MODE_PID values such as PS, XBO, PC and PC_USB_SW_UPDATER.
		/// </summary>
		static int				m_DeviceMode = 0;
		/// <summary>
		/// Set through WndProc's ref argument on device-change messages. Update steps clear it
		/// before a reboot so the timer reacts only to what follows, and the timer clears it after
		/// handling.
		/// </summary>
		static bool				m_bJalnerioDeviceDetected = false;
		/// <summary>
		/// Filled by WndProc and used only to pick the XBO mode-switch instruction picture.
		/// </summary>
		static uint				m_XboModeSwType = 0;
		/// <summary>
		/// Records which instruction picture is on screen, derived from its URI. The timer does not
		/// auto-advance while a PS or XB mode-switch picture is up, except PS once the mode reads
		/// PC.
		/// </summary>
		int						m_CurrentDisplayInstruction	= FirmwareManager.DISPLAY_INSTRUCTION.NONE;
		/// <summary>
		/// Button-module presence captured before a wheel base flash. It is used once for the XBO
		/// instruction picture and then cleared.
		/// </summary>
		bool					m_IsBMEPreviouslyConnected	= false;
		/// <summary>
		/// Output of the update prompt. When true, tuning menu data is saved before the base flash
		/// and reloaded afterwards.
		/// </summary>
		bool					m_bTuningMenuSaveAndReload	= true;

		/// <summary>
		/// Set when the changelog box returns false; btnUpdateFirmware_Click checks it, clears it
		/// and aborts.
		/// </summary>
		bool					m_CancelUpdate		= false;
		/// <summary>
		/// Edge flag: the timer disables the instruction frame once when the USB steering-wheel
		/// updater starts, and restores it once when the updater exits.
		/// </summary>
		bool					m_IsRunningFwUsbSteeringWheelUpdater    = false;
		/// <summary>
		/// Instruction page for rims updated over USB. The timer tells it to show its next page
		/// after the USB updater exits.
		/// </summary>
		pagePBMWFirmwareUpdate	m_pagePBMWFirmwareUpdate    = null;
		/// <summary>
		/// Filled by reference by the custom message boxes. True means the box was closed with its
		/// X button, which the update steps treat as ending the whole run.
		/// </summary>
		private			bool	IsXCancelButtonPressed		= false;


		/// <summary>
		///  For Device Change Event
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			// The base call comes first so the presentation source and its window handle exist
			// before they are read.
			base.OnSourceInitialized(e);

			// A WPF Window is hosted in an HwndSource, so its handle is available here but not yet
			// in the constructor.
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			m_DeviceList = new FSContainerDevice( hwndSource.Handle );

			// From now on every window message of this window passes through WndProc.
			hwndSource.AddHook( WndProc );
		}
		/// <summary>
		/// This hook is static, so it can only touch static state. It hands device-change data to
		/// m_DeviceList, which writes mode, detection and switch type back through the ref
		/// arguments.
		/// </summary>
		static IntPtr WndProc ( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled )
		{
			// Only this message number is forwarded; every other message passes through untouched.
			if ( msg == 0x219 )
			{
				m_DeviceList.OnDeviceChange( msg, wParam, lParam, ref m_DeviceMode, ref m_bJalnerioDeviceDetected , ref m_XboModeSwType);
			}
			// handled is never set, so every message still reaches the window's normal processing.
			return IntPtr.Zero;
		}


		public MainWindow()
		{
			// A second copy brings the running one forward and shuts itself down. Returning here
			// skips InitializeComponent, so in that case no controls and no device object exist.
			if ( m_FirmwareManager.IsCurrentInstanceRunning() )
			{
				Util.UtilExistingInstanceShow();
				Application.Current.Shutdown();
				return;
			}

			// The logger is initialized with the driver version before anything else logs.
			int iDriverVersion = Util.DriverVersionGet();
			UtilLogger.Initialize( iDriverVersion );
			// The latest available firmware versions are loaded before the device is enumerated
			// and displayed.
			UtilFirmwareVersion.LatestFirmwareVersionRead();

			// Controls must exist before Initialize, which writes version texts and images into
			// them.
			InitializeComponent();

			Util.AppDataFolderInitialize();

			this.m_Device = new JalnerioDevice();
			Initialize();

			this.txtDriverVersion.Text = iDriverVersion.ToString();
			// Cleared at startup; Window_Closing sets it again and the manual-mode checkbox
			// toggles it.
			m_FirmwareManager.ManualFirmwareUpdateFlagSet( false );

			// The timer starts last, so its first tick sees a fully initialized device and UI.
			TimerRimChangeStart();
		}

		/// <summary>
		/// Enumerates the device, polls until all firmware versions are known, then redraws the
		/// version panel. It returns whether a wheel base was found, which callers use as their
		/// connection test.
		/// </summary>
		private bool Initialize()
		{
			bool IsDeviceWheelBaseFound = false;
			bool IsDevicePedalsFound = false;
			bool IsDeviceUsbAdapterFouund = false;
			m_Device.Enumerate( ref IsDeviceWheelBaseFound, ref IsDevicePedalsFound, ref IsDeviceUsbAdapterFouund );
			// There are at most 11 polls 100 ms apart: counter 0 through 10 runs the body and 11
			// breaks. That is about 1.1 s on the calling thread if the versions never all arrive.
			int iRepeatCounter = 0;
			while ( !m_Device.AllFirmwareVersionsAcquired() )
			{
				if ( iRepeatCounter > 10 )
					break;
				m_Device.WheelDebugDataReportTrigger();
				m_Device.WheelButtonModuleDetectionRefresh();
				m_Device.HasWheelSettingsChanged();
				Thread.Sleep( 100 );
				iRepeatCounter++;
			}
			BmeFirmwareVersionBugCheck();
			// The pedals flag comes from m_Device.IsPedalsConnected after polling, not from the
			// enumeration flag.
			DisplayInfoUpdate( IsDeviceWheelBaseFound, m_Device.IsPedalsConnected, IsDeviceUsbAdapterFouund );
			return (IsDeviceWheelBaseFound);
		}
		/// <summary>
		/// The order matters. ControlInitialize sets labels and placeholders, FirmwareVersionShow
		/// fills in the current versions, and FirmwareVersionSet overwrites the info texts and
		/// decides last whether the update button is enabled.
		/// </summary>
		private void DisplayInfoUpdate( bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound, bool IsDeviceUsbAdapterFound )
		{
			ControlInitialize( IsDeviceWheelBaseFound );
			FirmwareVersionShow( IsDeviceWheelBaseFound, IsDevicePedalsFound, IsDeviceUsbAdapterFound );
			FirmwareVersionSet( IsDeviceWheelBaseFound, IsDevicePedalsFound, IsDeviceUsbAdapterFound );
		}

		private void Window_Closing( object sender, CancelEventArgs e )
		{
			// m_Device is null only after the constructor's early return for a second instance, so
			// only logging is ended.
			if ( m_Device == null )
			{
				UtilLogger.Log( "Window_Closing null == m_Device!" );
				UtilLogger.Exit();
				return;
			}
			// In manual mode the user is never held back. Otherwise PrivatePrematureExitCheck
			// returning true keeps the window open.
			if ( false == chkManualUpdateMode.IsChecked && PrivatePrematureExitCheck() )
			{
				e.Cancel = true;
				return;
			}

			// The timer is stopped before Release so no tick touches the released device. The
			// control panel is launched after the device is released.
			m_FirmwareManager.ManualFirmwareUpdateFlagSet( true );
			m_DispatcherTimer.Stop();

			m_Device.Release();
			m_FirmwareManager.CplV2Launch();

			UtilLogger.Exit();
		}
		/// <summary>
		/// Returns true to block closing. Without a wheel base it always allows exit. While m_step
		/// lies strictly between START and MAX, it shows a red OK-only warning and always blocks.
		/// Otherwise, if some firmware is outdated, a Yes/No box asks, and a false result blocks.
		/// </summary>
		private bool PrivatePrematureExitCheck()
		{
			UtilLogger.Log( "PrivatePrematureExitCheck m_step=" + m_step.ToString() );
			if ( !m_Device.IsWheelBaseConnected )
			{
				UtilLogger.Log( "PrivatePrematureExitCheck m_step=" + m_step.ToString() + ", m_Device.IsWheelBaseConnected=false!" );
				return false;
			}
			if ( m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.START && m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX )
			{
				m_FirmwareManager.CustomMessageBoxShow( this, "Premature exit warning:", "Exiting in the middle of automatic update procedure is not recommended!\n\n", DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0, DlgCustom.CUSTOM_MESSAGEBOX_LEVEL.WARNING_RED ,ref IsXCancelButtonPressed);

				return true;
			}
			if ( !m_Device.AllFirmwaresUpdated() )
			{
				if ( m_Device.IsWheelBaseConnected || m_Device.IsPedalsConnectedViaUsb )
				{
					if ( !m_FirmwareManager.CustomMessageBoxShow( this, "Not all firmwares are up to date.", "Are you sure you want to exit now?\n\n", DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.YES_NO ,0 ,0,ref IsXCancelButtonPressed ) )
					{
						return true;
					}
				}

			}
			return false;
		}

		/// <summary>
		/// Re-enumerates from scratch: it releases the device, waits 50 ms and runs Initialize. One
		/// call can therefore take over 1 s and redraws the whole panel. It returns whether a wheel
		/// base was found.
		/// </summary>
		private bool	RefreshFirmwareInfo()
		{
			m_Device.Release();
			Thread.Sleep( 50 );
			return Initialize();
		}

		#region MainWindow UI

		/// <summary>
		/// Sets pictures, panel visibility, names and placeholder texts from the current device
		/// flags. Grid rows 3, 6 and 8 hold motor, WQR and USB adapter, and get zero or one star
		/// height so absent parts take no space.
		/// </summary>
		private void ControlInitialize( bool IsDeviceWheelBaseConnected )
		{
			btnUpdateFirmware.IsEnabled = IsDeviceWheelBaseConnected;
			imgWheelBase.Source			= new BitmapImage( new Uri( m_Device.PicWheelBaseGet(), UriKind.Relative ) );
			imgWheelBaseMotor.Source	= new BitmapImage( new Uri( m_Device.PicWheelBaseMotorGet(), UriKind.Relative ) );
			imgWheelBaseWQR.Source		= new BitmapImage( new Uri( m_Device.PicWQRGet(), UriKind.Relative ) );
			// The true and false arguments select two variants of the rim picture; the center
			// calibration screen uses the false variant.
			imgWheelRim.Source			= new BitmapImage( new Uri( m_Device.PicWheelRimGet( true ), UriKind.Relative ) );
			imgWheelRimModule.Source	= new BitmapImage( new Uri( m_Device.PicWheelRimModuleGet(), UriKind.Relative ) );
			imgPedals.Source			= new BitmapImage( new Uri( m_Device.PicPedalsGet(), UriKind.Relative ) );
			imgUsbAdapter.Source		= new BitmapImage( new Uri( m_Device.PicUsbAdapterGet(), UriKind.Relative ) );
			pnlWheelBase.Visibility		= ( IsDeviceWheelBaseConnected )? Visibility.Visible : Visibility.Collapsed;
			pnlWheelBaseMotor.Visibility = ( m_Device.IsWheelBaseMotorFirmwareUpdateCapable )? Visibility.Visible : Visibility.Collapsed;
			pnlWheelRimModule.Visibility = ( m_Device.IsWheelRimButtonModuleConnected )? Visibility.Visible : Visibility.Collapsed;

			// The manual-mode button layout is reapplied because device capabilities may have
			// changed since the last enumeration.
			PrivateManualUpdateModeSettingSet( (bool)chkManualUpdateMode.IsChecked );

			if ( !IsDeviceWheelBaseConnected )
			{
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelBase, "[not connected]", Brushes.Black, FontWeights.SemiBold, 16 );
			}
			else
			{
				txtNameWheelBase.Text		= m_Device.WheelBaseProductNameGet() + " Firmware: ";
			}
			if ( !m_Device.IsWheelBaseMotorFirmwareUpdateCapable )
			{
					PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelBaseMotor, "[not applicable]", Brushes.Black, FontWeights.SemiBold, 16 );
				gridMain.RowDefinitions[3].Height = new GridLength( 0, GridUnitType.Star );
			}
			else
			{
				txtNameWheelBaseMotor.Text	= m_Device.WheelBaseProductNameGet() + " Motor Firmware: ";
				gridMain.RowDefinitions[3].Height = new GridLength( 1, GridUnitType.Star );
			}
			if ( !m_Device.IsWheelBaseWQRFirmwareUpdateCapable )
			{
				string pText = "[Only available for Jalnerio Direct Drive Wheel Bases]";
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelBaseWQR, pText, Brushes.Black, FontWeights.Regular, 12 );
				gridMain.RowDefinitions[6].Height = new GridLength( 0, GridUnitType.Star );
			}
			else
			{
				gridMain.RowDefinitions[6].Height = new GridLength( 1, GridUnitType.Star );
			}
			this.txtNameWheelRim.Visibility = ( m_Device.IsWheelRimConnected )? Visibility.Visible : Visibility.Collapsed;
			this.txtFirmwareVersionWheelRim.Visibility = ( m_Device.IsWheelRimFirmwareUpdateCapable )? Visibility.Visible : Visibility.Collapsed;
			if ( !m_Device.IsWheelRimFirmwareUpdateCapable )
			{
				txtNameWheelRim.Text	= m_Device.WheelRimProductNameGet(false, true) + " : No update required";
				string pText = "[Formula V2, McLaren GT3 V1/V2, WRC, Podium Hub and CSL UH can be updated when connected to the Wheel Base]";
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelRim, pText, Brushes.Black, FontWeights.Regular, 12 );
			}
			else
			{
				txtNameWheelRim.Text	= m_Device.WheelRimProductNameGet(false, true) + " Firmware: ";
				// Null text keeps whatever text is already there and only restyles it;
				// FirmwareVersionSet writes the actual status later.
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelRim, null, Brushes.Black, FontWeights.SemiBold, 16 );
			}
			if ( !m_Device.IsWheelRimButtonModuleConnected )
			{
				string pText = "[Button Module Endurance can be updated when connected to the Wheel base via ClubSport Universal Hub or Podium Hub]";
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelRimButtonModule, pText, Brushes.Black, FontWeights.Regular, 12 );
			}
			else
			{
				this.txtNameWheelRimModule.Text = m_Device.WheelRimProductNameGet(true, false) + " Firmware: ";
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionWheelRimButtonModule, null, Brushes.Black, FontWeights.SemiBold, 16 );
			}

			txtNamePedals.Text	= m_Device.PedalsProductNameGet() + " Firmware: ";
			{
				string pText = "[ClubSport Pedals V3 and CSL Elite Pedals LC can only be updated when connected to the PC directly via USB]";
				PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionPedals, pText, Brushes.Black, FontWeights.Regular, 12 );

				if ( m_Device.IsUsbAdapterConnected )
				{
					txtNameUsbAdapter.Text	= m_Device.UsbAdapterProductNameGet() + " Firmware: ";
					PrivateTextBlockPropertySet( this.txtInfoFirmwareVersionUsbAdapter, null, Brushes.Black, FontWeights.Regular, 12 );
					gridMain.RowDefinitions[8].Height = new GridLength( 1, GridUnitType.Star );
				}
				else
				{
					gridMain.RowDefinitions[8].Height = new GridLength( 0, GridUnitType.Star );
				}
			}
		}
		private void FirmwareVersionShow( bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound, bool IsDeviceUsbAdapterFound )
		{
			if ( IsDeviceWheelBaseFound )
			{
				string strFirmwareVersionWheelBase = m_Device.FirmwareVersionWheelBase.Major.ToString();
				string strFirmwareVersionWheelBaseMotor = m_Device.FirmwareVersionWheelBaseMotor.Major.ToString();
				// WQR shows n/a when it is not updatable, but the semantic branch below replaces
				// the text whatever it holds.
				string strFirmwareVersionWheelBaseWQR = (!m_Device.IsWheelBaseWQRFirmwareUpdateCapable ) ? "n/a" : m_Device.FirmwareVersionWheelBaseWQR.Major.ToString();
				string strFirmwareVersionWheelRim = m_Device.FirmwareVersionWheelSteeringWheel.Major.ToString();
				string strFirmwareVersionWheelRimButtonModule = m_Device.FirmwareVersionWheelButtonModule.Major.ToString();
				if ( m_Device.HasSemanticVersioning )
				{
					strFirmwareVersionWheelBase			= m_Device.FirmwareVersionWheelBase.Major.ToString() + "." + m_Device.FirmwareVersionWheelBase.Minor.ToString() + "." + m_Device.FirmwareVersionWheelBase.Patch.ToString() + "." + m_Device.FirmwareVersionWheelBase.Revision.ToString();
					strFirmwareVersionWheelBaseMotor	= m_Device.FirmwareVersionWheelBaseMotor.Major.ToString() + "." + m_Device.FirmwareVersionWheelBaseMotor.Minor.ToString() + "." + m_Device.FirmwareVersionWheelBaseMotor.Patch.ToString() + "." + m_Device.FirmwareVersionWheelBaseMotor.Revision.ToString();
					strFirmwareVersionWheelBaseWQR		= m_Device.FirmwareVersionWheelBaseWQR.Major.ToString() + "." + m_Device.FirmwareVersionWheelBaseWQR.Minor.ToString() + "." + m_Device.FirmwareVersionWheelBaseWQR.Patch.ToString() + "." + m_Device.FirmwareVersionWheelBaseWQR.Revision.ToString();
				}

				this.txtFirmwareVersionWheelBase.Text			= strFirmwareVersionWheelBase;
				this.txtFirmwareVersionWheelBaseMotor.Text		= strFirmwareVersionWheelBaseMotor;
				this.txtFirmwareVersionWheelBaseWQR.Text		= strFirmwareVersionWheelBaseWQR;
				this.txtFirmwareVersionWheelRim.Text			= strFirmwareVersionWheelRim;
				this.txtFirmwareVersionWheelRimButtonModule.Text= strFirmwareVersionWheelRimButtonModule;
			}
			if ( IsDevicePedalsFound )
			{
				// Pedals connected through the base show n/a; only USB-connected pedals report a
				// version here.
				string strFirmwareVersionPedalsViaUsb = (m_Device.IsPedalsConnectedViaUsb)? m_Device.FirmwareVersionPedals : "n/a";
				this.txtFirmwareVersionPedals.Text		= strFirmwareVersionPedalsViaUsb;
			}
			if ( IsDeviceUsbAdapterFound )
			{
				this.txtFirmwareVersionUsbAdapter.Text	= m_Device.FirmwareVersionUsbAdapter;
			}
		}
		/// <summary>
		/// Uses the same formatting as FirmwareVersionShow, but for the latest versions, turned
		/// into up-to-date or available texts. Parts that are not updatable keep the hints written
		/// by ControlInitialize.
		/// </summary>
		private void FirmwareVersionSet( bool IsDeviceWheelBaseFound, bool IsDevicePedalsFound, bool IsDeviceUsbAdapterFound )
		{
			if ( IsDeviceWheelBaseFound )
			{
				string strLatestFirmwareVersionWheelBase		= m_Device.LatestFirmwareVersionWheelBase.Major.ToString();
				string strLatestFirmwareVersionWheelBaseMotor	= m_Device.LatestFirmwareVersionWheelBaseMotor.Major.ToString();
				string strLatestFirmwareVersionWheelBaseWQR		= m_Device.LatestFirmwareVersionWheelBaseWQR.Major.ToString();
				string strLatestFirmwareVersionWheelRim			= m_Device.LatestFirmwareVersionWheelRim.Major.ToString();
				string strLatestFirmwareVersionWheelRimButtonModule = m_Device.LatestFirmwareVersionWheelRimButtonModule.Major.ToString();
				if ( m_Device.HasSemanticVersioning )
				{
					strLatestFirmwareVersionWheelBase			= m_Device.LatestFirmwareVersionWheelBase.Major.ToString() + "." + m_Device.LatestFirmwareVersionWheelBase.Minor.ToString() + "." + m_Device.LatestFirmwareVersionWheelBase.Patch.ToString() + "." + m_Device.LatestFirmwareVersionWheelBase.Revision.ToString();
					strLatestFirmwareVersionWheelBaseMotor		= m_Device.LatestFirmwareVersionWheelBaseMotor.Major.ToString() + "." + m_Device.LatestFirmwareVersionWheelBaseMotor.Minor.ToString() + "." + m_Device.LatestFirmwareVersionWheelBaseMotor.Patch.ToString() + "." + m_Device.LatestFirmwareVersionWheelBaseMotor.Revision.ToString();
					strLatestFirmwareVersionWheelBaseWQR		= m_Device.LatestFirmwareVersionWheelBaseWQR.Major.ToString() + "." + m_Device.LatestFirmwareVersionWheelBaseWQR.Minor.ToString() + "." + m_Device.LatestFirmwareVersionWheelBaseWQR.Patch.ToString() + "." + m_Device.LatestFirmwareVersionWheelBaseWQR.Revision.ToString();
				}

				FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionWheelBase, m_Device.IsFirmwareVersionWheelBaseUpdated, strLatestFirmwareVersionWheelBase );
				if ( m_Device.IsWheelBaseMotorFirmwareUpdateCapable )
				{
					FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionWheelBaseMotor, m_Device.IsFirmwareVersionWheelBaseMotorUpdated, strLatestFirmwareVersionWheelBaseMotor );
				}
				if ( m_Device.IsWheelBaseWQRFirmwareUpdateCapable )
				{
					FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionWheelBaseWQR, m_Device.IsFirmwareVersionWheelBaseWQRUpdated, strLatestFirmwareVersionWheelBaseWQR );
				}
				if ( m_Device.IsWheelRimFirmwareUpdateCapable )
				{
					FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionWheelRim, m_Device.IsFirmwareVersionWheelRimUpdated, strLatestFirmwareVersionWheelRim );
				}
				if ( m_Device.IsWheelRimButtonModuleConnected )
				{
					FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionWheelRimButtonModule, m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated, strLatestFirmwareVersionWheelRimButtonModule );
				}
			}
			if ( IsDevicePedalsFound && m_Device.IsPedalsConnectedViaUsb )
			{
				FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionPedals, m_Device.IsFirmwareVersionPedalsUpdated, m_Device.LatestFirmwareVersionPedals );
			}
			if ( IsDeviceUsbAdapterFound )
			{
				FirmwareVersionInfoUpdate( this.txtInfoFirmwareVersionUsbAdapter, m_Device.IsFirmwareVersionUsbAdapterUpdated, m_Device.LatestFirmwareVersionUsbAdapter );
			}
			// This overrides ControlInitialize's wheel-base-only rule: the update button is
			// enabled while anything is outdated.
			btnUpdateFirmware.IsEnabled = !m_Device.AllFirmwaresUpdated();
		}
		private void FirmwareVersionInfoUpdate( TextBlock txtInfo, bool IsUpdated, string LatestFirmware )
		{
			if ( IsUpdated )
			{
				string strText = "Firmware is up to date!";
				PrivateTextBlockPropertySet( txtInfo, strText, Brushes.Green, FontWeights.SemiBold, 16 );
			}
			else
			{
				string strText = "Firmware V" + LatestFirmware + " is available!";
				PrivateTextBlockPropertySet( txtInfo, strText, Brushes.Red, FontWeights.SemiBold, 16 );
			}
		}
		/// <summary>
		/// Style is always applied; text is applied only when non-empty, so null or empty keeps the
		/// current text.
		/// </summary>
		private void PrivateTextBlockPropertySet( TextBlock txtInfo, string text, SolidColorBrush Foreground, FontWeight FontWeight, int FontSize )
		{
			if ( !string.IsNullOrEmpty( text ) )
				txtInfo.Text	= text;
			txtInfo.Foreground	= Foreground;
			txtInfo.FontWeight	= FontWeight;
			txtInfo.FontSize	= FontSize;
		}
		#endregion

		/// <summary>
		/// Retries RefreshFirmwareInfo up to iWaitInSec times with 1 s pauses. With the default 20,
		/// this can block the UI thread for well over 20 s, since each refresh adds its own
		/// polling. A value of 0 makes no attempt and returns false. On failure an optional error
		/// box is shown, then logs are collected. Several callers ignore the result and use the
		/// call only to refresh device state.
		/// </summary>
		private bool WheelBaseConnectionCheck( int iWaitInSec = 20, bool bErrorMessageShow = true )
		{
			bool bDeviceConnected = false;
			for ( int i = 0; i < iWaitInSec; ++i )
			{
				if ( RefreshFirmwareInfo() )
				{
					bDeviceConnected = true;
					UtilLogger.Log( "DeviceConnectionCheck true == bDeviceConnected" );
					break;
				}
				UtilLogger.Log( "DeviceConnectionCheck...waiting" );
				Thread.Sleep( 1000 );
			}
			if ( !bDeviceConnected )
			{
				if ( bErrorMessageShow )
				{
					UtilLogger.Log( "ERROR: WheelBaseConnectionCheck DeviceConnectionCheck false == bDeviceConnected <---", true );
					MessageBox.Show( 
				"Failed to detect Jalnerio Wheel Base or has been disconnected from PC!" + Environment.NewLine + Environment.NewLine + "Please note of the following details:" + Environment.NewLine +
				" - Is the Tuning Menu still working properly?" + Environment.NewLine +
				" - What is the color of the LED power indicator? Is it flashing?" + Environment.NewLine +
				" - Is the Wheel Base listed in the Game Controllers Panel?" + Environment.NewLine + Environment.NewLine +
				"Please close the Firmware Manager, restart the Wheel Base and retry the update." + Environment.NewLine + Environment.NewLine +
				"If the problem persists, please contact JALNERIO support and send the latest \"JalnerioDiag_<date>_<time>.zip\" for analysis." + Environment.NewLine + Environment.NewLine +
				"Click \"OK\" to show folder with \"JalnerioDiag_<date>_<time>.zip\"",
					"RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand );
					UtilLogger.LogsCollect();
				} 
			}
			return bDeviceConnected;
		}
		/// <summary>
		/// Builds the pre-flash notes. The PS and XBO notes exclude each other, and the fan note is
		/// added for DD bases whose motor is still outdated. The note may be empty.
		/// </summary>
		private bool PrivateWheelBaseNoteShow( int iNoteDisplayDelay = 5 )
		{
			string strNote = string.Empty;
			if ( m_Device.IsWheelBasePS4Compatible )
			{
				strNote = strNote + "- [PlayStation Version only] Wheel Base will reboot into PlayStation Mode after firmware update." + Environment.NewLine + Environment.NewLine;
			}
			else if ( m_Device.IsWheelRimXboxOneCompatible )
			{
				strNote = strNote + "- [Xbox Version only] Wheel Base will reboot into Xbox One Mode after firmware update." + Environment.NewLine + Environment.NewLine;
			}
			if ( !m_Device.IsFirmwareVersionWheelBaseMotorUpdated && m_Device.IsWheelBaseDD )
			{
				strNote = strNote + "- Fan may run at full speed after Wheel Base firmware update. Fan will return to normal speed after the Motor firmware update." + Environment.NewLine + Environment.NewLine;
			}
			// The wait screen goes up before the prompt and stays up on OK, so the caller hides it
			// later. On cancel it is hidden here.
			WaitScreenDisplay( true );
			// Besides OK or cancel, this returns the user's save-and-reload choice into
			// m_bTuningMenuSaveAndReload.
			if ( !m_FirmwareManager.UpdatePromptShow( this, "Please Note:", strNote, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL, iNoteDisplayDelay, out m_bTuningMenuSaveAndReload, m_Device.HasWheelBaseMultipleTopLevelCollection ) )
			{
				WaitScreenDisplay( false );
				return false;
			}
			return true;
		}
		/// <summary>
		/// Entry of the automatic run: shows the changelog, chooses the starting step, then starts
		/// the chain.
		/// </summary>
		private void btnUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnUpdateFirmware_Click >> " );
			// Null sender and args make the changelog box use a 10 s delay. A false result sets
			// m_CancelUpdate, which is checked and cleared just below.
			this.lnkViewChangelog_Click(null, null);
			if ( this.m_CancelUpdate != false )
			{
				this.m_CancelUpdate = false;
				UtilLogger.Log("lnkViewChangelog_Click = false. Update Cancelled. ");
				return;
			}
			if ( m_Device.IsWheelBaseConnected )
			{
				// The result is ignored; this call refreshes device state before the starting step
				// is chosen.
				WheelBaseConnectionCheck();
				// The run starts with the motor if it is updatable and outdated; otherwise the
				// else branch below starts with the wheel base.
				m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
				if ( m_Device.IsWheelBaseMotorFirmwareUpdateCapable && !m_Device.IsFirmwareVersionWheelBaseMotorUpdated )
				{
					// On the first move to semantic versions, the WQR step runs ahead of the
					// motor. It advances m_step by one from WHEEL_BASE_MOTOR_UPDATE and the chain
					// continues from there. When the user later presses Next, btnNext_Click sets
					// m_IsWqrAndMotorUpdatedToSemanticVersion and calls this handler again, which
					// then skips this branch.
					if ( !m_IsWqrAndMotorUpdatedToSemanticVersion && m_Device.HasSemanticVersioning && m_Device.IsFirstUpdateToSemanticVersioning )
					{
						m_IsCurrentlyUpdatingToSemanticVersion = true;
						PrivateStepWheelBaseWQRUpdate();
						PrivateFirmwareUpdateNextStep();
						return;
					}
				}
				else
				{
					m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
				}
			}
			else if ( m_Device.IsPedalsConnectedViaUsb )
			{
				// Without a wheel base, only USB pedals start a run; otherwise m_step keeps its
				// value.
				m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
			}

			// The mode toggle and the button are locked for the run. PrivateStepFinish and the
			// base-flash failure path re-enable the toggle.
			chkManualUpdateMode.IsEnabled = false;
			btnUpdateFirmware.IsEnabled = false;
			PrivateFirmwareUpdateNextStep();
		}

		/// <summary>
		/// Runs consecutive steps in one call. Each block tests m_step after the previous block may
		/// have incremented it, so the blocks must stay in step order. A step waiting for the user
		/// (instruction picture, calibration, dialog) leaves m_step unchanged, so no later block
		/// matches and the call ends. btnNext_Click, the timer or the page event then call back in.
		/// </summary>
		private void PrivateFirmwareUpdateNextStep()
		{
			UtilLogger.Log( "PrivateFirmwareUpdateNextStep >> " + m_step.ToString() );
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_step )
			{
				if ( !PrivateStepWheelBaseMotorUpdate() )
					return;
			}
			// The wheel base step always ends this call. PrivateStepWheelBaseUpdate either calls
			// back into this method itself, or leaves the wait screen up for the timer to resume
			// when the device is detected again.
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_step )
			{
				PrivateStepWheelBaseUpdate();
				return;
			}
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step )
				PrivateStepWheelBaseConsoleCheck();
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION == m_step )
				PrivateStepWheelBaseMotorCalibrate();

			// Manual runs stop after their last relevant step. These checks sit between step
			// groups so a manual run does not fall into later steps.
			if ( IsManualUpdateModeFinished( m_step ) )
				return;
				
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step )
				PrivateStepWheelBaseCenterCalibrate();
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.TUNING_MENU_RELOAD == m_step )
				PrivateStepTuningMenuReload();
			if ( IsManualUpdateModeFinished( m_step ) )
				return;

			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step )
			{
				// True means the calibration picture for m_gear is shown. The gear is sent at
				// once, and it is -1 on the first pass.
				if ( PrivateStepWheelBaseShifterCalibrate() )
				{
					m_Device.WheelBaseShifterCalibrate(m_gear);
				}
			}
			if ( IsManualUpdateModeFinished( m_step ) )
				return;

			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_step )
			{
				if ( !PrivateStepWheelBaseWQRUpdate() )
					return;
			}
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_step )
			{
				if ( !PrivateStepWheelRimUpdate() )
					return ;
			}
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_step )
			{
				if ( !PrivateStepWheelRimModuleUpdate() )
					return;
			}
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS == m_step )
			{
				if ( !PrivateStepUsbPedalsUpdate() )
					return;
			}
			// MAX is reached here only when every earlier step advanced within this same call.
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.MAX == m_step )
				PrivateStepFinish();
		}

		/// <summary>
		/// Flashes the wheel base: note prompt, optional tuning-menu save, switch to update mode,
		/// then a wait of up to 180 s for the FwClubSportBaseUpdater process. It returns false on
		/// cancel or timeout. iNoteDisplayDelay is passed to the prompt: 5 in the automatic run, 0
		/// from the manual button.
		/// </summary>
		public bool PrivateWheelBaseFirmwareUpdate( int iNoteDisplayDelay = 5 )
		{
			UtilLogger.Log( "--------------------------------->> WheelBaseFirmwareUpdate initiated" );

			// Cleared first, so a cancelled or failed flash leaves the post-flash calibration
			// steps skipped.
			m_bWheelBaseGetsUpdated = false;
			if ( !PrivateWheelBaseNoteShow( iNoteDisplayDelay ) )
				return false;
			if ( m_bTuningMenuSaveAndReload )
				m_Device.WheelTuningMenuDataSave();
			// Captured before the reboot, while the module is still detected, for the XBO
			// instruction picture.
			m_IsBMEPreviouslyConnected = m_Device.IsWheelRimButtonModuleConnected;
			// The CSW V1 base is put into update mode through a dialog; other bases through the
			// bootloader command.
			if ( m_Device.IsWheelBaseCSWV1 )
			{
				if ( !CSWV1UpdateModeSet() )
				{
					WaitScreenDisplay( false );
					return false;
				}
			}
			else
			{
				m_Device.WheelBaseBootloaderModeSet();
			}
			if ( !m_FirmwareManager.UpdaterWait( "FwClubSportBaseUpdater", 180 ) )
			{
				WheelBaseConnectionCheck();
				WaitScreenDisplay( false );
				UtilLogger.Log( "PrivateWheelBaseFirmwareUpdate UpdaterWait for FwClubSportBaseUpdater failed!" );
				return false;
			}
			WaitScreenDisplay( false );
			// Cleared so the timer reacts only to device messages that follow this reboot.
			m_bJalnerioDeviceDetected = false;
			m_bWheelBaseGetsUpdated = true;
			UtilLogger.Log( "<<--------------------------------- WheelBaseFirmwareUpdate ended" );
			return true;
		}
		/// <summary>
		/// Shows a modal dialog. While it is open the dispatcher timer keeps ticking and closes it
		/// when the FwBaseUpdateWindow process appears. Afterwards, whoever closed the dialog, it
		/// returns whether that process is running.
		/// </summary>
		private bool CSWV1UpdateModeSet()
		{
			UtilLogger.Log( "CSWV1UpdateModeSet" );
			m_CswV1dlg = new DlgWheelBaseV1();
			m_CswV1dlg.Owner = this;
			m_CswV1dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			m_CswV1dlg.ShowDialog();
			bool bUpdateMode = m_FirmwareManager.IsUpdaterRunning( "FwBaseUpdateWindow" );
			UtilLogger.Log( "CSWV1UpdateModeSet IsCSWV1InUpdateMode = " + bUpdateMode.ToString() );
			return bUpdateMode;
		}
		/// <summary>
		/// Shared by the motor, rim, button module and WQR updates: mode picks the CDC target, then
		/// the method waits up to 180 s for the FwBaseMotorUpdater process. On timeout it shows an
		/// error, collects logs and returns false. The callers here carry on either way.
		/// </summary>
		private bool PrivateWheelBaseMotorOrRimUpdate( byte mode )
		{
			UtilLogger.Log( "--------------------------------->> WheelBaseMotorOrRimUpdate initiated > MODE: " + mode.ToString() );
			m_Device.CDCModeSet( mode );
			if ( !m_FirmwareManager.UpdaterWait( "FwBaseMotorUpdater", 180 ) )
			{
				UtilLogger.Log( "ERROR: PrivateWheelBaseMotorOrRimUpdate failed! A problem has been encountered while starting Update Mode", true );
				MessageBox.Show(
				"A problem has been encountered while starting Update Mode (" + Util.UpdateModeStringNameGet( mode ) + ")." + Environment.NewLine + Environment.NewLine + "Please note of the following details:" + Environment.NewLine +
				" - Is the Tuning Menu still working properly?" + Environment.NewLine +
				" - What is the color of the LED power indicator? Is it flashing?" + Environment.NewLine +
				" - Is the Wheel Base listed in the Game Controllers Panel?" + Environment.NewLine + Environment.NewLine +
				"Please close the Firmware Manager, restart the Wheel Base and retry the update." + Environment.NewLine + Environment.NewLine +
				"If the problem persists, please contact JALNERIO support and send the latest \"JalnerioDiag_<date>_<time>.zip\" for analysis." + Environment.NewLine + Environment.NewLine +
				"Click \"OK\" to show folder with \"JalnerioDiag_<date>_<time>.zip\"",
					"RalvaTia", MessageBoxButton.OK, MessageBoxImage.Hand );
				UtilLogger.LogsCollect();
				return false;
			}

			UtilLogger.Log( "<<--------------------------------- WheelBaseMotorOrRimUpdate ended" );
			return true;
		}
		/// <summary>
		/// Sets the pedals bootloader, then waits up to 10 s for FwPedalsUpdater. On timeout the
		/// device is re-enumerated so the panel matches the actual state.
		/// </summary>
		private bool PrivatePedalsViaUsbUpdate()
		{
			UtilLogger.Log( "PrivatePedalsViaUsbUpdate >>" );
			m_Device.PedalsUsbBootloaderModeSet();
			if ( !m_FirmwareManager.UpdaterWait( "FwPedalsUpdater", 10 ) )
			{
				RefreshFirmwareInfo();
				UtilLogger.Log( "PrivateStepUsbPedalsUpdate UpdaterWait for FwPedalsUpdater failed!" );
				return false;
			}

			UtilLogger.Log( "PrivatePedalsViaUsbUpdate <<" );
			return true;
		}

		/// <summary>
		/// Same pattern as the pedals, with FwClubSportUsbUpdater and a 10 s wait.
		/// </summary>
		private bool PrivateUsbAdapterUpdate()
		{
			UtilLogger.Log( "PrivateUsbAdapterUpdate >>" );
			m_Device.UsbAdapterBootloaderModeSet();
			if ( !m_FirmwareManager.UpdaterWait( "FwClubSportUsbUpdater", 10 ) )
			{
				RefreshFirmwareInfo();
				UtilLogger.Log( "PrivateStepUsbPedalsUpdate UpdaterWait for FwClubSportUsbUpdater failed!" );
				return false;
			}

			UtilLogger.Log( "PrivateUsbAdapterUpdate <<" );
			return true;
		}
		/// <summary>
		/// Shows or hides the instruction canvas and picture together and sets up the Next button.
		/// A null URI keeps the old picture but records NONE as the current instruction. Focus only
		/// moves to Next when it is enabled.
		/// </summary>
		private void PrivateInstructionsPropertySet( Visibility visInstruction, Uri uriPicInstruction, Visibility visBtnNext, bool bBtnNextEnabled = true )
		{
			cnvInstruction.Visibility		= visInstruction;
			picInstruction.Visibility		= visInstruction;
			btnNext.Visibility				= visBtnNext;
			btnNext.IsEnabled				= bBtnNextEnabled;
			if ( bBtnNextEnabled )
				btnNext.Focus();
			if ( null != uriPicInstruction )
				picInstruction.Source = new BitmapImage( uriPicInstruction );
			m_CurrentDisplayInstruction		= PrivateCurrentDisplayInstructionSet( uriPicInstruction );
		}
		/// <summary>
		/// Classifies the picture path by substring. A path containing XBO is an XB mode switch,
		/// one containing TIP_PS4_TO_PC_MODE_CSL is a PS mode switch, and everything else is NONE.
		/// XBO is tested first, so it wins if both appear. The please-wait picture, for example,
		/// gives NONE.
		/// </summary>
		private int PrivateCurrentDisplayInstructionSet( Uri uriPicInstruction )
		{
			if ( null == uriPicInstruction ) return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
			if ( uriPicInstruction.OriginalString.Contains( "XBO" ) )
				return  FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB;
			if ( uriPicInstruction.OriginalString.Contains( "TIP_PS4_TO_PC_MODE_CSL" ) )
				return FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS;
			return FirmwareManager.DISPLAY_INSTRUCTION.NONE;
		}
/// <summary>
/// Reads the mode WndProc last recorded. PS shows the PS-to-PC picture, XBO the switch-stick
/// picture, and any other mode re-enumerates and advances m_step. It returns the mode, so the timer
/// continues the chain only when it is PC.
/// </summary>
private int		PrivateStepWheelBaseConsoleCheck( int iWaitDeviceConnectionCheck = 2 )
{
	UtilLogger.Log( "PrivateStepWheelBaseConsoleCheck >>" );
	UtilLogger.Log( "PrivateStepWheelBaseConsoleCheck m_DeviceMode:" + m_DeviceMode.ToString() );
	// Hides the wait screen shown while the base rebooted.
	WaitScreenDisplay( false );
	if ( FirmwareManager.MODE_PID.PS == m_DeviceMode )
	{
		UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing PS mode instruction");
		Uri uriPicInstruction = new Uri( m_Device.PicPs4ToPcWheelRimGet(), UriKind.Relative );
			PrivateInstructionsPropertySet( Visibility.Visible, uriPicInstruction, Visibility.Visible );
	}
	else if ( FirmwareManager.MODE_PID.XBO == m_DeviceMode )
	{
		UtilLogger.Log("PrivateStepWheelBaseConsoleCheck showing XBO mode instruction");
		PrivateStepSWXboxModeChangePrompt();
	}
	else
	{
		RefreshFirmwareInfo();
			UtilLogger.Log("PrivateStepWheelBaseConsoleCheck proceeding to next step");
		++m_step;
	}
	UtilLogger.Log( "PrivateStepWheelBaseConsoleCheck <<" );
	return m_DeviceMode;
}

/// <summary>
/// The picture depends on the recorded switch type and on whether a button module was attached
/// before the flash. The flag is cleared, so only the first prompt after a flash takes it into
/// account.
/// </summary>
private void PrivateStepSWXboxModeChangePrompt()
{
	string	picHowToUseThisStickInstallGet	= UtilDevice.PicXboxToPcWheelRimGet( m_XboModeSwType, m_IsBMEPreviouslyConnected );
	m_IsBMEPreviouslyConnected = false;
	Uri uriPicInstruction		= new Uri( picHowToUseThisStickInstallGet , UriKind.Relative );
	PrivateInstructionsPropertySet( Visibility.Visible, uriPicInstruction, Visibility.Visible );
}

		/// <summary>
		/// Returns false without advancing when the base does not reconnect. Center calibration is
		/// offered only after a base flash. If no rim is attached, the user is asked to attach one
		/// and the base is rechecked. With a rim, the calibration screen is shown with Next
		/// disabled until btnWheelBaseCenterCalibrate_Click; otherwise m_step advances.
		/// </summary>
		private bool PrivateStepWheelBaseCenterCalibrate()
		{
			UtilLogger.Log( "PrivateStepWheelBaseCenterCalibrate >>" );
			if ( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log( "PrivateStepWheelBaseCenterCalibrate failed! false == DeviceConnectionCheck" );
				return false;
			}
			if ( !m_Device.IsWheelRimConnected && m_bWheelBaseGetsUpdated )
			{
				m_FirmwareManager.CustomMessageBoxShow( this, "Steering wheel is not attached.", "Please attach a steering wheel now to perform center calibration. \n\nClick 'OK' after a steering wheel has been attached.\n\n",
					DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK ,0 ,0,ref IsXCancelButtonPressed );
				WheelBaseConnectionCheck();
			}
			if ( m_Device.IsWheelRimConnected && m_bWheelBaseGetsUpdated )
			{
				// A blank background keeps the instruction canvas up behind the calibration
				// controls. Its path matches no mode-switch substring, so the timer is not held
				// back.
				Uri uriPicInstruction = new Uri( "Image/OTHERS/BLANK.jpg" , UriKind.Relative );
					PrivateInstructionsPropertySet( Visibility.Visible, uriPicInstruction, Visibility.Visible, false );
				pnlTextWheelBaseCenterCalibrate.Visibility	= Visibility.Visible;
				picRimWheelBaseCenterCalibrate.Visibility	= Visibility.Visible;
				picRimWheelBaseCenterCalibrate.Source		= new BitmapImage( new Uri( m_Device.PicWheelRimGet( false ), UriKind.Relative ) );
				btnWheelBaseCenterCalibrate.Visibility		= Visibility.Visible;
				btnWheelBaseCenterCalibrate.IsEnabled		= true;
				SteeringWheelCentreAnimation();
				// In a manual WQR run Next is enabled at once and labelled as a skip.
				// btnNext_Click and the calibrate handler restore the label.
				if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate )
				{
					btnNext.IsEnabled = true;
					txtBtnNext.Text		= "S K I P";
				}
			}
			else
			{
				++m_step;
			}
			UtilLogger.Log( "PrivateStepWheelBaseCenterCalibrate <<" );
			return true;
		}
		/// <summary>
		/// Always advances. Reloads the saved tuning menu when the user chose that, and stores
		/// settings after a base flash.
		/// </summary>
		private void PrivateStepTuningMenuReload()
		{
			UtilLogger.Log( "PrivateStepTuningMenuReload >>" );
			if ( m_bTuningMenuSaveAndReload )
				m_Device.WheelTuningMenuDataReload();
			if ( m_bWheelBaseGetsUpdated )
				m_Device.WheelTuningMenuSettingStore();
			++m_step;
			UtilLogger.Log( "PrivateStepTuningMenuReload <<" );
		}

		/// <summary>
		/// Shows the picture for m_gear only for an H-pattern shifter after a base flash, and then
		/// returns true. Otherwise it advances and returns false. Once m_gear exceeds 7 the Next
		/// label becomes FINISH, so gear 8 is the last one shown.
		/// </summary>
		private bool PrivateStepWheelBaseShifterCalibrate()
		{
			UtilLogger.Log( "PrivateStepWheelBaseShifterCalibrate >>" );
			bool bShow = false;
			if ( m_Device.IsShifterModeHConnected && m_bWheelBaseGetsUpdated )
			{ 
				Uri uriPicInstruction = new Uri( m_Device.PicShifterCalGet( m_gear), UriKind.Relative );
					PrivateInstructionsPropertySet( Visibility.Visible, uriPicInstruction, Visibility.Visible );
				btnShifterCalibrateSkip.Visibility = Visibility.Visible;
				bShow = true;
				if ( m_gear > 7 ) {
					txtBtnNext.Text		= "F I N I S H";
				}
			}
			else
			{
				++m_step;
			}
			UtilLogger.Log( "PrivateStepWheelBaseShifterCalibrate <<" );
			return bShow;
		}
		/// <summary>
		/// On connection failure it hides the wait screen and leaves m_step as is. A successful or
		/// unneeded flash advances m_step; a failed flash re-enables the manual toggle and stops.
		/// After a real flash the wait screen stays up and the timer resumes on detection.
		/// Otherwise the chain continues directly through a recursive call.
		/// </summary>
		private void PrivateStepWheelBaseUpdate()
		{
			UtilLogger.Log( "PrivateStepWheelBaseUpdate >>" );
			if ( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log( "PrivateStepWheelBaseUpdate failed! false == DeviceConnectionCheck" );
				WaitScreenDisplay( false );
				return ;
			}
			if ( m_Device.IsWheelBaseConnected )
			{
				m_IsWheelBaseIncludedInUpdates = true;
				// Short-circuit: an up-to-date base is not flashed, and m_bWheelBaseGetsUpdated
				// keeps its prior value.
				if ( !this.m_Device.IsFirmwareVersionWheelBaseUpdated && !PrivateWheelBaseFirmwareUpdate( 5 ) )
				{
					UtilLogger.Log( "PrivateStepWheelBaseUpdate PrivateWheelBaseFirmwareUpdate failed!" );
					chkManualUpdateMode.IsEnabled = true;
					return;
				}
				++m_step;
			}
			if ( m_bWheelBaseGetsUpdated )
			{
				WaitScreenDisplay( true );
			}
			else
			{
				PrivateFirmwareUpdateNextStep();
			}
			UtilLogger.Log( "PrivateStepWheelBaseUpdate <<" );
		}
		/// <summary>
		/// Returns false to stop the chain on connection loss, or when the info box is closed with
		/// X, which also ends the run. If the motor is not updatable or already current, m_step
		/// jumps straight to WHEEL_BASE_WQR, past every step in between. Otherwise the motor is
		/// flashed, m_bWheelBaseMotorGetsUpdated is set for the calibration step, and m_step
		/// advances so the next block in the chain can run.
		/// </summary>
		private bool PrivateStepWheelBaseMotorUpdate()
		{
		UtilLogger.Log("PrivateStepWheelBaseMotorUpdate >>");
			if( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log("PrivateStepWheelBaseMotorUpdate failed! false == DeviceConnectionCheck");
				WaitScreenDisplay(false);
				return false;
			}
			if(!m_Device.IsWheelBaseMotorFirmwareUpdateCapable || m_Device.IsFirmwareVersionWheelBaseMotorUpdated) {
					m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
			}
			else
			{
				WaitScreenDisplay( true );
				string strMessage = m_Device.WheelBaseProductNameGet() + " Motor firmware will be updated." + Environment.NewLine;
				m_FirmwareManager.CustomMessageBoxShow( this, "Info:", strMessage, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0 ,0,ref IsXCancelButtonPressed );
				if ( IsXCancelButtonPressed ) 
				{
					UtilLogger.Log( "PrivateStepWheelBaseMotorUpdate true == IsXCancelButtonPressed" );
					PrivateStepFinish();
					WaitScreenDisplay( false );
					return false;
				}
				UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.MOTOR" );
				PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.MOTOR);
				m_bWheelBaseMotorGetsUpdated = true;
				++m_step;
			}
			
			UtilLogger.Log("PrivateStepWheelBaseMotorUpdate m_step=" + m_step.ToString());
			UtilLogger.Log("PrivateStepWheelBaseMotorUpdate <<");
			return true;
		}
		/// <summary>
		/// Only checks that the base answers and advances m_step; no flashing happens in this step.
		/// False stops the chain.
		/// </summary>
		private bool PrivateStepWheelBaseWQRUpdate()
		{
			UtilLogger.Log( "PrivateStepWheelBaseWQRUpdate >>" );
			if ( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log( "PrivateStepWheelBaseWQRUpdate failed! false == DeviceConnectionCheck" );
				WaitScreenDisplay( false );
				return false;
			}
			++m_step;
			UtilLogger.Log( "PrivateStepWheelBaseWQRUpdate m_step=" + m_step.ToString() );
			UtilLogger.Log( "PrivateStepWheelBaseWQRUpdate <<" );
			return true;
		}
		
		/// <summary>
		/// Shows the calibration screen only for an updatable DD motor that needs calibration and
		/// was flashed in this run. Otherwise it advances, first erasing the motor sensor
		/// calibration on semantic-versioned devices.
		/// </summary>
		private bool PrivateStepWheelBaseMotorCalibrate()
		{
			UtilLogger.Log( "PrivateStepWheelBaseMotorCalibrate >>" );
			if ( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log( "PrivateStepWheelBaseMotorCalibrate failed! false == DeviceConnectionCheck" );
				WaitScreenDisplay( false );
				return false;
			}
			WaitScreenDisplay( false );
			if ( !m_Device.IsWheelBaseMotorFirmwareUpdateCapable || !m_Device.IsWheelBaseDD || !m_Device.IsWheelBaseMotorCalibrationRequired || !m_bWheelBaseMotorGetsUpdated )
			{
				if ( m_Device.HasSemanticVersioning )
				{
					m_Device.WheelMotorSensorCalibrationErase();	// erase sensor calibration
				}
				UtilLogger.Log( "PrivateStepWheelBaseMotorCalibrate false == m_Device.CanFirmwareUpdateWheelMotor" );
				++m_step;
			}
			else
			{
				// The null picture keeps the previous one until it is set below, and records NONE.
				// Next stays disabled until the progress bar reaches 100.
				PrivateInstructionsPropertySet( Visibility.Visible, null, Visibility.Visible, false );
				this.txtMotorSensorCalibrateStatus.Visibility = Visibility.Visible;
				this.txtMotorSensorCalibrateStatus.Text		= "";
				this.btnMotorSensorCalibrate.Visibility		= Visibility.Visible;
				this.btnMotorSensorCalibrate.IsEnabled		= true;
				DoubleAnimation anim = new DoubleAnimation();
				anim = null;
				// Beginning a null animation removes any animation left on Value from an earlier
				// calibration, so the reset to 0 below takes effect.
				this.pbrMotorSensorCalibrate.BeginAnimation( ProgressBar.ValueProperty, anim );
				this.pbrMotorSensorCalibrate.Visibility		= Visibility.Visible;
				this.pbrMotorSensorCalibrate.Value = 0;
				picInstruction.Source = new BitmapImage( new Uri( "Image/CAL/MOTOR_SENSOR_CAL.jpg", UriKind.Relative ) );
				picMotorSensorCalibrate.Source = new BitmapImage( new Uri( m_Device.PicWheelBaseGet(), UriKind.Relative ) );
				picMotorSensorCalibrate.Visibility = Visibility.Visible;
				UtilLogger.Log( "PrivateStepWheelBaseMotorCalibrate true == m_Device.CanFirmwareUpdateWheelMotor" );
			}
			UtilLogger.Log( "PrivateStepWheelBaseMotorCalibrate <<" );
			return true;
		}
		/// <summary>
		/// Loops until the steering wheel dialog confirms.
		/// </summary>
		private bool PrivateStepWheelRimUpdate()
		{
			UtilLogger.Log( "PrivateStepWheelRimUpdate >>" );
			WaitScreenDisplay( true );
			// Each pass rechecks the base, taking up to 20 s. If the rim is already current, an
			// outdated button module or outdated pedals are updated first without advancing
			// m_step, and the pass repeats. When the rim needs nothing, the dialog asks to go on.
			// Otherwise the device is re-enumerated and a message explains the state before the
			// next pass, so after a rim flash a later pass sees it current.
			while ( true )
			{
				if ( !WheelBaseConnectionCheck() )
				{
					UtilLogger.Log( "PrivateStepWheelRimUpdate failed! false == DeviceConnectionCheck" );
					return false;
				}
				if ( m_Device.IsWheelRimConnected && m_Device.IsFirmwareVersionWheelRimUpdated )
				{
					if ( m_Device.IsWheelRimButtonModuleConnected && !m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated )
					{
						UtilLogger.Log( "PrivateStepWheelRimUpdate updating BME first..." );
						PrivateStepWheelRimModuleUpdate( false );
						continue;
					}
					if ( !m_Device.IsFirmwareVersionPedalsUpdated )
					{
						UtilLogger.Log( "PrivateStepWheelRimUpdate updating Pedals first..." );
						PrivateStepUsbPedalsUpdate( false );
						continue;
					}
				}
				if ( !m_Device.IsWheelRimConnected || !m_Device.IsWheelRimFirmwareUpdateCapable || m_Device.IsFirmwareVersionWheelRimUpdated )
				{
					DlgSteeringWheel dlg = new DlgSteeringWheel();
						dlg.Owner = this;
						dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
						if ( true == dlg.ShowDialog())
						{
							WaitScreenDisplay( false );
							break;
						}
					RefreshFirmwareInfo();
				}
				if ( !m_Device.IsWheelRimConnected )
				{
					System.Windows.MessageBox.Show( "Steering wheel is not connected." + Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation );
				}
				else if ( m_Device.IsWheelRimConnected && !m_Device.IsWheelRimFirmwareUpdateCapable )
				{
					System.Windows.MessageBox.Show( "Connected " + m_Device.WheelRimProductNameGet( false, true ) + " does not need firmware update." + Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk );
				}
				else if ( m_Device.IsWheelRimConnected && m_Device.IsWheelRimFirmwareUpdateCapable && m_Device.IsFirmwareVersionWheelRimUpdated )
				{
					System.Windows.MessageBox.Show( "Connected " + m_Device.WheelRimProductNameGet( false, true ) + " firmware is already up to date." + Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk );
				}
				else if ( m_Device.IsWheelRimConnected && m_Device.IsWheelRimFirmwareUpdateCapable && !m_Device.IsFirmwareVersionWheelRimUpdated )
				{
					// Rims updated over USB leave the loop with false. The instruction page or the
					// custom box drives the rest, and in automatic mode the page's finished event
					// resumes the chain.
					if ( m_Device.IsWheelRimViaUsbUpdate )
					{
						UtilLogger.Log( "PrivateStepWheelRimUpdate IsWheelRimViaUsbUpdate" );
						this.SteeringWheelViaUsbInstructionShow( DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL );
						WaitScreenDisplay( false );
						return false;
					}
					string strMessage = m_Device.WheelRimProductNameGet( false, true ) + " firmware will be updated." + Environment.NewLine;
					if ( m_Device.IsWheelRimRumbleMotorsActive )
					{
						strMessage = strMessage + Environment.NewLine + "PLEASE NOTE:" + Environment.NewLine;
						strMessage = strMessage + "- For ClubSport Steering Wheel Formula V2 Xbox Version only, the rumble motors will be active during the steering wheel firmware update process." + Environment.NewLine + Environment.NewLine;
					}
					m_FirmwareManager.CustomMessageBoxShow( this, "Info:", strMessage, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0 ,0,ref IsXCancelButtonPressed );
					if ( IsXCancelButtonPressed ) 
					{
						UtilLogger.Log( "PrivateStepWheelRimUpdate true == IsXCancelButtonPressed" );
						PrivateStepFinish();
						WaitScreenDisplay( false );
						return false;
					}
					// Cleared before the rim flash, so the timer waits for messages that follow
					// it.
					m_bJalnerioDeviceDetected = false;
					UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL" );
					PrivateWheelBaseMotorOrRimUpdate( JalnerioDevice.CDC_MODE.STEERING_WHEEL );
					// XBO-compatible rims may come back in another mode. If the base does not
					// answer within 7 tries (with no error box), the run moves to the console
					// check and the timer takes over.
					if ( m_Device.IsWheelRimXboxOneCompatible )
					{
						if ( !WheelBaseConnectionCheck( 7, false ) )
						{
							m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
							return false;
						}
					}
				}
			}
			
			++m_step;
			UtilLogger.Log( "PrivateStepWheelRimUpdate <<" );
			return true;
		}
		/// <summary>
		/// When called from the rim step, bStepWheelRimUpdateFinished is false, so the module is
		/// updated without advancing m_step. The method returns false only on connection loss or an
		/// X cancel.
		/// </summary>
		private bool PrivateStepWheelRimModuleUpdate( bool bStepWheelRimUpdateFinished = true )
		{
			UtilLogger.Log( "PrivateStepWheelRimModuleUpdate >> bStepWheelRimUpdateFinished = " + bStepWheelRimUpdateFinished.ToString() );
			if ( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log( "PrivateStepWheelRimModuleUpdate failed! false == DeviceConnectionCheck" );
				return false;
			}
			// For this reported module major version, detection is refreshed and settings are
			// polled up to 4 times, 500 ms apart, so for at most about 2 s, before the update
			// decision.
			if ( (192/*0xC0*/ == m_Device.FirmwareVersionWheelButtonModule.Major) )
			{
				m_Device.WheelButtonModuleDetectionRefresh();
				for ( int i = 0; i < 4; ++i )
				{
					if ( m_Device.HasWheelSettingsChanged() )
					{
						UtilLogger.Log( "PrivateStepWheelRimModuleUpdate true == HasRimSettingsChanged" );
						break;
					}
					UtilLogger.Log( "PrivateStepWheelRimModuleUpdate HasRimSettingsChanged...waiting" );
					Thread.Sleep( 500 );
				}
			}
			BmeFirmwareVersionBugCheck();
			if ( m_Device.IsWheelRimConnected && m_Device.IsWheelRimButtonModuleConnected && !m_Device.IsFirmwareVersionWheelRimButtonModuleUpdated )
			{
				// Bases that cannot flash the module only show an explanation, and the step still
				// advances.
				if ( m_Device.IsWheelBaseButtonModuleUpdateCapable )
				{
					string strMessage = m_Device.WheelRimProductNameGet( true, false ) + " firmware will be updated." + Environment.NewLine;
					m_FirmwareManager.CustomMessageBoxShow( this, "Info:", strMessage, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0 ,0,ref IsXCancelButtonPressed );
					if ( IsXCancelButtonPressed ) 
					{
						UtilLogger.Log( "PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed" );
						PrivateStepFinish();
						WaitScreenDisplay( false );
						return false;
					}
					UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.BUTTON_MODULE" );
					PrivateWheelBaseMotorOrRimUpdate( JalnerioDevice.CDC_MODE.BUTTON_MODULE );
				}
				else
				{
					System.Windows.MessageBox.Show( "Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive or CSW V2.5." , "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation );
				}
			}
			UtilLogger.Log( "PrivateStepWheelRimModuleUpdate <<" );
			if ( !bStepWheelRimUpdateFinished )
			{
				return true;
			}
			++m_step;
			return true;
		}
		/// <summary>
		/// Same shape as the module step. It offers and runs the USB pedals flash when they are
		/// outdated, ignoring the flash result, and advances m_step only when
		/// bStepWheelRimUpdateFinished is true.
		/// </summary>
		private bool PrivateStepUsbPedalsUpdate( bool bStepWheelRimUpdateFinished = true )
		{
			UtilLogger.Log( "PrivateStepUsbPedalsUpdate >>" );
			if ( !m_Device.IsFirmwareVersionPedalsUpdated )
			{
				string strMessage = m_Device.PedalsProductNameGet() + " firmware will be updated." + Environment.NewLine;
				m_FirmwareManager.CustomMessageBoxShow( this, "Info:", strMessage, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.OK, 0 ,0,ref IsXCancelButtonPressed );
				if ( IsXCancelButtonPressed ) 
				{
					UtilLogger.Log( "PrivateStepWheelRimModuleUpdate true == IsXCancelButtonPressed" );
					PrivateStepFinish();
					WaitScreenDisplay( false );
					return false;
				}
				PrivatePedalsViaUsbUpdate();
			}
			UtilLogger.Log( "PrivateStepUsbPedalsUpdate <<" );
			if ( !bStepWheelRimUpdateFinished )
			{
				return true;
			}
			++m_step;
			return true;
		}
		/// <summary>
		/// Ends a run, including a cancelled one. If the base took part it must reconnect first; on
		/// failure the method returns before the reset, so m_step and the run flags keep their
		/// values. Otherwise it re-enumerates. It shows a success box when all firmware is current,
		/// then resets every run field so the next run starts at START with gear -1.
		/// </summary>
		private void PrivateStepFinish()
		{
			UtilLogger.Log( "PrivateStepFinish >>" );
			if ( m_IsWheelBaseIncludedInUpdates )
			{
				if ( !WheelBaseConnectionCheck() )
				{
					UtilLogger.Log( "PrivateStepFinish failed! false == DeviceConnectionCheck" );
					return ;
				}
			}
			else
			{
				RefreshFirmwareInfo();
			}
			if ( m_Device.AllFirmwaresUpdated() )
			{
				btnUpdateFirmware.IsEnabled = false;
				string strMessage = "All JALNERIO device(s) are now up to date!" + Environment.NewLine + Environment.NewLine + "RalvaTia can now be closed." + Environment.NewLine;
				System.Windows.MessageBox.Show( strMessage, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Information );
			}
			m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
			m_gear = -1;
			chkManualUpdateMode.IsEnabled = true;
			m_bWheelBaseGetsUpdated = false;
			m_bWheelBaseMotorGetsUpdated = false;
			m_IsWheelBaseIncludedInUpdates = false;
			m_IsWqrAndMotorUpdatedToSemanticVersion = false;
			m_IsCurrentlyUpdatingToSemanticVersion = false;
			UtilLogger.Log( "PrivateStepFinish <<" );
		}
		/// <summary>
		/// Reuses the instruction canvas with a please-wait picture. Showing it hides Next; hiding
		/// it collapses the canvas but makes Next visible and enabled. The picture matches no
		/// mode-switch substring, so the current instruction becomes NONE either way.
		/// </summary>
		private void WaitScreenDisplay( bool bShow )
		{
			Visibility		PleaseWait				= (bShow) ? Visibility.Visible : Visibility.Collapsed;
			Visibility		PleaseWaitInv			= (bShow) ? Visibility.Collapsed : Visibility.Visible;
			Uri				uriPicInstructionWait	= new Uri( "Image/OTHERS/TIP_PLEASE_WAIT.jpg", UriKind.Relative );
				PrivateInstructionsPropertySet( PleaseWait , uriPicInstructionWait, PleaseWaitInv, true );
			cnvInstruction.Opacity					= (bShow) ? 0.9 : 1.0;
		}
		/// <summary>
		/// Advances the run after a user-driven step. In the shifter step it walks the gears: each
		/// press below 8 increments m_gear, sends it and shows its picture, so after the first pass
		/// at -1 the presses cover 0 through 8. At 8 it restores the label and falls through. It
		/// then hides the step-specific controls, handles the manual rim and semantic cases, and
		/// otherwise increments m_step and continues the chain while below MAX.
		/// </summary>
		private void btnNext_Click( object sender, RoutedEventArgs e )
		{
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION == m_step )
			{
				if ( m_gear < 8 )
				{
					this.m_Device.WheelBaseShifterCalibrate( ++m_gear );
					PrivateStepWheelBaseShifterCalibrate();
					return;
				}
				this.txtBtnNext.Text		= "N E X T";
			}
			else if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION == m_step )
			{
				this.txtBtnNext.Text		= "N E X T";
			}

			// With a null picture the canvas and Next disappear, and the current instruction
			// becomes NONE.
			PrivateInstructionsPropertySet( Visibility.Collapsed, null, Visibility.Collapsed );
			if ( btnWheelBaseCenterCalibrate.Visibility == Visibility.Visible )
			{
				btnWheelBaseCenterCalibrate.Visibility	= Visibility.Hidden;
				picRimWheelBaseCenterCalibrate.Visibility = Visibility.Hidden;
				pnlTextWheelBaseCenterCalibrate.Visibility = Visibility.Hidden;
			}
			if ( btnShifterCalibrateSkip.Visibility == Visibility.Visible )
			{
				btnShifterCalibrateSkip.Visibility	= Visibility.Hidden;
			}
			if ( btnMotorSensorCalibrate.Visibility == Visibility.Visible )
			{
				btnMotorSensorCalibrate.Visibility	= Visibility.Hidden;
			}
			if ( pbrMotorSensorCalibrate.Visibility == Visibility.Visible )
			{
				pbrMotorSensorCalibrate.Visibility	= Visibility.Hidden;
			}
			if ( txtMotorSensorCalibrateStatus.Visibility == Visibility.Visible )
			{
				this.txtMotorSensorCalibrateStatus.Visibility		= Visibility.Hidden;
			}
			if ( picMotorSensorCalibrate.Visibility == Visibility.Visible )
			{
				this.picMotorSensorCalibrate.Visibility		= Visibility.Hidden;
			}
			// A manual rim flash that was waiting at the console check ends here by resetting both
			// run fields.
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step )
			{
				m_ModeManualUpdate = -1;
				m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
				return;
			}
			// update to semantic started
			if ( !m_IsWqrAndMotorUpdatedToSemanticVersion && m_IsCurrentlyUpdatingToSemanticVersion && m_Device.HasSemanticVersioning && m_Device.IsFirstUpdateToSemanticVersioning )
			{
				// After the WQR-first pass, mark it done and restart the automatic run, which now
				// takes the normal motor path.
				m_IsWqrAndMotorUpdatedToSemanticVersion	= true;
				m_IsCurrentlyUpdatingToSemanticVersion	= false;
				this.btnUpdateFirmware_Click( null, null );
				return;
			}
			// If the increment reaches MAX the chain is not called, so PrivateStepFinish does not
			// run from here.
			++m_step;
			if ( m_step < FirmwareManager.FIRMWARE_UPDATE_STEP.MAX )
			{
				PrivateFirmwareUpdateNextStep();
			}
		}
		/// <summary>
		/// Decides whether a manual run has passed its last step: base after SHIFTER_CALIBRATION,
		/// WQR after CENTER_CALIBRATION, motor after WHEEL_BASE_MOTOR_CALIBRATION, module and
		/// pedals after their own step, and rim at the first check. When done, it resets
		/// m_ModeManualUpdate to -1 and m_step to START, and returns true so the chain stops.
		/// </summary>
		private bool	IsManualUpdateModeFinished( int CurrentStep )
		{
			bool bDone = false;
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.SHIFTER_CALIBRATION < CurrentStep )
				bDone = true;
			else if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.CENTER_CALIBRATION < CurrentStep )
				bDone = true;
			else if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION < CurrentStep )
				bDone = true;
			else if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate )
				bDone = true;
			else if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE < CurrentStep )
				bDone = true;
			else if ( FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS == m_ModeManualUpdate && FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS < CurrentStep )
				bDone = true;
			if ( bDone )
			{
				// The result is ignored; this call refreshes the displayed versions after the
				// manual run.
				WheelBaseConnectionCheck();
				m_ModeManualUpdate	= -1;
				m_step				= FirmwareManager.FIRMWARE_UPDATE_STEP.START;
			}
			return bDone;
		}
		#region Wheel Base calibration

		/// <summary>
		/// Starts motor sensor calibration with the rim removed. After the OK box the device is
		/// re-enumerated; if a rim is still seen, nothing starts and the button stays enabled for
		/// another try.
		/// </summary>
		private void btnMotorSensorCalibrate_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log("btnMotorSensorCalibrate_Click >>");
			if ( !WheelBaseConnectionCheck() )
			{
				UtilLogger.Log( "btnMotorSensorCalibrate_Click failed! false == DeviceConnectionCheck" );
				return;
			}
			if ( m_Device.IsWheelRimConnected )
			{
				System.Windows.MessageBox.Show( "Click \"OK\" after removing the Steering Wheel to start Motor Sensor calibration." + Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk );
				RefreshFirmwareInfo();
				if ( m_Device.IsWheelRimConnected )
					return;
			}
			pbrMotorSensorCalibrate.Value = 0;
			// The bar is animated toward 200 over 36 s. If its Maximum is 100, Value is clamped
			// there and reaches 100 after about 18 s, which enables Next in the ValueChanged
			// handler.
			Duration duration = new Duration( TimeSpan.FromSeconds( 36 ) );
			DoubleAnimation doubleanimation = new DoubleAnimation( 200, duration );
			btnMotorSensorCalibrate.IsEnabled = false;
			m_Device.WheelBaseMotorCalibrationStart();
			// The animation starts after the calibration command; it only measures time and reads
			// no progress from the device.
			this.pbrMotorSensorCalibrate.BeginAnimation( ProgressBar.ValueProperty, doubleanimation );
			UtilLogger.Log("btnMotorSensorCalibrate_Click <<");
		}

		/// <summary>
		/// Shows the truncated percentage, for example Status: 42%. At 100, Next is enabled and the
		/// motor flag is cleared, so calibration is not offered again for this flash.
		/// </summary>
		private void pbrMotorSensorCalibrate_ValueChanged( object sender, RoutedPropertyChangedEventArgs<double> e )
		{
			int value = (int)this.pbrMotorSensorCalibrate.Value;
			txtMotorSensorCalibrateStatus.Text	= "Status: " + value.ToString() + "%";
			if ( value >= 100 )
			{
				btnNext.IsEnabled = true;
				btnNext.Focus();
				m_bWheelBaseMotorGetsUpdated = false;
			}
		}
		#endregion
		#region Wheel Base Shifter Calibration
		/// <summary>
		/// After confirmation, setting m_gear to 8 lets btnNext_Click skip the remaining gears and
		/// leave the shifter step.
		/// </summary>
		private void btnShifterCalibrateSkip_Click( object sender, RoutedEventArgs e )
		{
			MessageBoxResult result	= System.Windows.MessageBox.Show( "Do you really want to skip the shifter calibration?" + Environment.NewLine + Environment.NewLine + "NOTE: Shifter can also be calibrated later in Jalnerio Wheel Property Page \"Settings\" tab.", "RalvaTia", MessageBoxButton.YesNo, MessageBoxImage.Exclamation );
			if ( result == MessageBoxResult.No )
				return;
			m_gear = 8;
			btnNext_Click( null,null);
		}
		#endregion
		#region Wheel Base Center Calibration
		/// <summary>
		/// Sends the calibration once, disables the button so it cannot be repeated, and enables
		/// Next. In a manual WQR run the SKIP label goes back to NEXT.
		/// </summary>
		private void btnWheelBaseCenterCalibrate_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnWheelBaseCenterCalibrate_Click" );
			m_Device.WheelBaseCenterCalibrate();
			btnNext.IsEnabled = true;
			btnNext.Focus();
			btnWheelBaseCenterCalibrate.IsEnabled = false;
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR == m_ModeManualUpdate)
			{
				this.txtBtnNext.Text		= "N E X T";
			}
		}

		#endregion
		#region ManualUpdateButtons

		/// <summary>
		/// Manual base flash with no note delay. m_step is set to the console check whatever the
		/// flash result. After a real flash the wait screen stays and the timer continues on
		/// detection; otherwise the chain runs at once. IsManualUpdateModeFinished ends the run
		/// after shifter calibration.
		/// </summary>
		private void	btnManualBaseUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualBaseUpdateFirmware_Click" );
			WheelBaseConnectionCheck();

			// Reset so shifter calibration starts from -1.
			m_gear = -1;
			m_ModeManualUpdate	= FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_UPDATE;
			PrivateWheelBaseFirmwareUpdate(0);

			m_step				= FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
			m_bJalnerioDeviceDetected = false;
			if ( m_bWheelBaseGetsUpdated )
			{
				WaitScreenDisplay( true );
			}
			else
			{
				PrivateFirmwareUpdateNextStep();
			}
		}
		/// <summary>
		/// Flashes the motor directly, then jumps to motor calibration; the manual run ends after
		/// that step.
		/// </summary>
		private void btnManualMotorUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualMotorUpdateFirmware_Click" );
			WheelBaseConnectionCheck();
			m_ModeManualUpdate	= FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_UPDATE;
			UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.MOTOR" );
			PrivateWheelBaseMotorOrRimUpdate( JalnerioDevice.CDC_MODE.MOTOR );
			m_bWheelBaseMotorGetsUpdated = true;
			m_step	= FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_MOTOR_CALIBRATION;
			PrivateFirmwareUpdateNextStep();
		}

		/// <summary>
		/// Rims updated over USB only get the instructions; in manual mode the page's finished
		/// event is not hooked. Other rims are flashed through the base. XBO-compatible rims move
		/// to the console check, where the timer calls btnNext_Click to end the manual run; the
		/// rest end here after a connection check.
		/// </summary>
		private void	btnManualRimUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualRimUpdateFirmware_Click" );
			if ( m_Device.IsWheelRimViaUsbUpdate )
			{
				UtilLogger.Log( "btnManualRimUpdateFirmware_Click m_Device.IsWheelRimViaUsbUpdate" );
				this.SteeringWheelViaUsbInstructionShow( 0 );
				this.WaitScreenDisplay( false );
				return ;
			}
			WheelBaseConnectionCheck();
			this.m_ModeManualUpdate	= FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE;
			m_bJalnerioDeviceDetected = false;
			UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.STEERING_WHEEL" );
			PrivateWheelBaseMotorOrRimUpdate(JalnerioDevice.CDC_MODE.STEERING_WHEEL);
			if ( m_Device.IsWheelRimXboxOneCompatible )
			{
				m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
			}
			else
			{
				this.WheelBaseConnectionCheck();
				this.WaitScreenDisplay( false );
				this.m_ModeManualUpdate	= -1;
			}
		}


		/// <summary>
		/// Button module flash through the base; the manual mode is set and cleared within this
		/// handler.
		/// </summary>
		private void	btnManualModuleUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualModuleUpdateFirmware_Click" );
			WheelBaseConnectionCheck();
			if ( !m_Device.IsWheelBaseButtonModuleUpdateCapable )
			{
				System.Windows.MessageBox.Show( "Podium Button Module Endurance (BME) firmware can only be updated when using a Podium Wheel Base Direct Drive." , "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Exclamation );
				WaitScreenDisplay( false );
				return;
			}
			UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.BUTTON_MODULE" );
			m_ModeManualUpdate	= FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_MODULE_UPDATE;
			PrivateWheelBaseMotorOrRimUpdate( JalnerioDevice.CDC_MODE.BUTTON_MODULE );
			WheelBaseConnectionCheck();
			WaitScreenDisplay( false );
			m_ModeManualUpdate = -1;
		}

		/// <summary>
		/// USB pedals flash; the manual mode value is set only for the duration of this handler.
		/// </summary>
		private void	btnManualPedalsUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualPedalsUpdateFirmware_Click" );
			m_ModeManualUpdate	= FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
			PrivatePedalsViaUsbUpdate();
			RefreshFirmwareInfo();
			WaitScreenDisplay( false );
			m_ModeManualUpdate = -1;
		}
		/// <summary>
		/// Requires semantic versioning. Flashes WQR, then marks the base as updated so the chain
		/// from the console check offers center calibration. IsManualUpdateModeFinished ends the
		/// run after CENTER_CALIBRATION.
		/// </summary>
		private void	btnManualWQRUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualWQRUpdateFirmware_Click" );
			WheelBaseConnectionCheck();
			m_ModeManualUpdate	= FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_BASE_WQR;
			if ( !m_Device.HasSemanticVersioning )
				return;
			if ( m_Device.IsWheelRimConnected )
			{
				// The box only waits for OK; the rim state is not checked again before flashing.
				System.Windows.MessageBox.Show( "Please remove the Steering Wheel before WQR firmware update." + Environment.NewLine + Environment.NewLine + "Click \"OK\" after removing the Steering Wheel to start WQR firmware update." + Environment.NewLine, "RalvaTia", MessageBoxButton.OK, MessageBoxImage.Asterisk );
			}
			UtilLogger.Log( "--------------------------------->> JalnerioDevice.CDC_MODE.WQR" );
			PrivateWheelBaseMotorOrRimUpdate( JalnerioDevice.CDC_MODE.WQR );
			WheelBaseConnectionCheck();
			m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK;
			m_bWheelBaseGetsUpdated	= true;
			WaitScreenDisplay( false );
			PrivateFirmwareUpdateNextStep();
		}
		/// <summary>
		/// Reuses the USB_PEDALS value as the manual marker while the adapter is flashed.
		/// </summary>
		private void	btnManualUsbAdapterUpdateFirmware_Click( object sender, RoutedEventArgs e )
		{
			UtilLogger.Log( "btnManualUsbAdapterUpdateFirmware" );
			m_ModeManualUpdate = FirmwareManager.FIRMWARE_UPDATE_STEP.USB_PEDALS;
			PrivateUsbAdapterUpdate();
			RefreshFirmwareInfo();
			WaitScreenDisplay( false );
			m_ModeManualUpdate = -1;
		}


		/// <summary>
		/// For WQR-capable bases only: requests a debug data report and redraws the panel, with the
		/// wheel base and adapter flags forced true.
		/// </summary>
		private void WQRInfoRefresh()
		{
			if ( !this.m_Device.IsWheelBaseWQRFirmwareUpdateCapable )
				return;
			m_Device.WheelDebugDataReportTrigger();
			DisplayInfoUpdate( true, m_Device.IsPedalsConnected, true );
		}
		private void chkManualUpdateMode_Checked( object sender, RoutedEventArgs e )
		{
			m_FirmwareManager.ManualFirmwareUpdateFlagSet( true );
			PrivateManualUpdateModeSettingSet( true );
		}
		/// <summary>
		/// Leaving manual mode also resets m_step to START.
		/// </summary>
		private void chkManualUpdateMode_Unchecked( object sender, RoutedEventArgs e )
		{
			m_FirmwareManager.ManualFirmwareUpdateFlagSet( false );
			PrivateManualUpdateModeSettingSet( false );
			m_step = FirmwareManager.FIRMWARE_UPDATE_STEP.START;
		}

		/// <summary>
		/// Swaps the automatic button for the manual ones. Each manual button is enabled and fully
		/// opaque only when its part is present, and dimmed to 0.6 otherwise. The WQR button is
		/// transparent without semantic versioning, and is made visible only when the registry
		/// value ManualFirmwareUpdateWQR is non-zero; otherwise this method leaves its visibility
		/// unchanged.
		/// </summary>
		private void PrivateManualUpdateModeSettingSet( bool IsVisible )
		{
			Visibility vis = ( IsVisible )? Visibility.Visible : Visibility.Hidden;
			this.btnUpdateFirmware.Visibility					= (!IsVisible)? Visibility.Visible : Visibility.Hidden;
			this.btnManualBaseUpdateFirmware.Visibility			= vis;
			this.btnManualMotorUpdateFirmware.Visibility		= vis;
			this.btnManualRimUpdateFirmware.Visibility			= vis;
			this.btnManualModuleUpdateFirmware.Visibility		= vis;
			this.btnManualPedalsUpdateFirmware.Visibility		= vis;
			this.btnManualUsbAdapterUpdateFirmware.Visibility	= vis;
			this.btnManualBaseUpdateFirmware.IsEnabled			= m_Device.IsWheelBaseConnected;
			this.btnManualBaseUpdateFirmware.Opacity			= (m_Device.IsWheelBaseConnected)? 1.0 : 0.6;
			this.btnManualMotorUpdateFirmware.IsEnabled			= m_Device.IsWheelBaseMotorFirmwareUpdateCapable;
			this.btnManualMotorUpdateFirmware.Opacity			= (m_Device.IsWheelBaseMotorFirmwareUpdateCapable)? 1.0 : 0.6;
			this.btnManualRimUpdateFirmware.IsEnabled			= m_Device.IsWheelRimFirmwareUpdateCapable;
			this.btnManualRimUpdateFirmware.Opacity				= (m_Device.IsWheelRimFirmwareUpdateCapable)? 1.0 : 0.6;
			this.btnManualModuleUpdateFirmware.IsEnabled		= m_Device.IsWheelRimButtonModuleConnected;
			this.btnManualModuleUpdateFirmware.Opacity			= (m_Device.IsWheelRimButtonModuleConnected)? 1.0 : 0.6;
			this.btnManualPedalsUpdateFirmware.IsEnabled		= m_Device.IsPedalsConnectedViaUsb;
			this.btnManualPedalsUpdateFirmware.Opacity			= (m_Device.IsPedalsConnectedViaUsb)? 1.0 : 0.6;
			this.btnManualUsbAdapterUpdateFirmware.IsEnabled	= m_Device.IsUsbAdapterConnected;
			this.btnManualUsbAdapterUpdateFirmware.Opacity		= (m_Device.IsUsbAdapterConnected)? 1.0 : 0.6;
			this.btnManualWQRUpdateFirmware.IsEnabled			= m_Device.HasSemanticVersioning;
			this.btnManualWQRUpdateFirmware.Opacity				= (m_Device.HasSemanticVersioning)? 1.0 : 0.0;

			object value = Util.RegistryValueGet( @"SOFTWARE\WOW6432Node\Jalnerio Welmenia AG\JalnerioWheel", "ManualFirmwareUpdateWQR" );
			// A missing value counts as 0; a present value must be a boxed int, or the cast
			// throws.
			int regValueManualFirmwareUpdateWQR = ( null == value )? 0 : (int)value;
			if ( m_Device.HasSemanticVersioning && ( 0 != regValueManualFirmwareUpdateWQR ) )
			{
				this.btnManualWQRUpdateFirmware.Visibility = vis;
			}
		}

		/// <summary>
		/// This is raised on press, before the Click that follows, so the wait overlay can render
		/// before the click handler blocks the UI thread.
		/// </summary>
		private void	btnManualBaseUpdateFirmware_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			WaitScreenDisplay( true );
		}

		#endregion


		#region Timer Rim change for auto PS mode switch
		/// <summary>
		/// Each call adds another tick handler; the constructor is the only caller here.
		/// </summary>
		private void TimerRimChangeStart()
		{
			m_DispatcherTimer.Tick			+= new EventHandler( TimerRimChange_Tick );
			m_DispatcherTimer.Interval		= new TimeSpan( 0, 0, 1 );
			m_DispatcherTimer.Start();
		}

		/// <summary>
		/// Runs every second on the UI thread. It closes the CSW V1 dialog once the updater window
		/// exists, resumes the run after a reboot during the console check, and tracks the USB
		/// steering-wheel updater. When idle (START and no manual mode), it redraws the panel if
		/// the wheel settings changed.
		/// </summary>
		private void TimerRimChange_Tick( object sender, EventArgs e )
		{
			if ( m_CswV1dlg != null && m_CswV1dlg.IsVisible && m_FirmwareManager.IsUpdaterRunning( "FwBaseUpdateWindow" ) )
			{
				m_CswV1dlg.Close();
			}
			if ( FirmwareManager.FIRMWARE_UPDATE_STEP.CONSOLE_COMPATIBILITY_CHECK == m_step )
			{
				UtilLogger.Log( "TimerRimChange_Tick waiting for device arrival..." );
				// A new detection is acted on only while no mode-switch picture is up. Manual rim
				// runs end through btnNext_Click; automatic runs continue only if the console
				// check reports PC mode.
				if ( m_bJalnerioDeviceDetected && FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS != m_CurrentDisplayInstruction && FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_XB != m_CurrentDisplayInstruction)
				{
					UtilLogger.Log( "TimerRimChange_Tick JalnerioDeviceDetected" );
					if ( FirmwareManager.FIRMWARE_UPDATE_STEP.WHEEL_RIM_UPDATE == m_ModeManualUpdate )
					{
						btnNext_Click( null, null );
					}
					else
					{
						if ( FirmwareManager.MODE_PID.PC == PrivateStepWheelBaseConsoleCheck() )
							PrivateFirmwareUpdateNextStep();
					}
					// Cleared so the same detection is not handled twice.
					m_bJalnerioDeviceDetected = false;
				}
				else if ( FirmwareManager.DISPLAY_INSTRUCTION.MODE_SWITCH_PS == m_CurrentDisplayInstruction && m_DeviceMode == FirmwareManager.MODE_PID.PC )
				{
					// While the PS picture is up, the run moves on by itself once WndProc reports
					// PC mode.
					UtilLogger.Log( "TimerRimChange_Tick auto mode switch of driver from PS to PC" );
					this.btnNext_Click( null, null );
				}
			}
			if ( FirmwareManager.MODE_PID.PC_USB_SW_UPDATER == m_DeviceMode && m_bJalnerioDeviceDetected )
			{
				// Edge detection: the instruction frame is disabled once when the updater process
				// appears, then re-enabled, with the page moved on, once the process disappears.
				if ( m_FirmwareManager.IsUpdaterRunning( "FwUsbSteeringWheelUpdater" ) && false == m_IsRunningFwUsbSteeringWheelUpdater )
				{
					UtilLogger.Log( "TimerRimChange_Tick FwUsbSteeringWheelUpdater running..." );
					m_IsRunningFwUsbSteeringWheelUpdater = true;
					if ( frameInstructions.IsEnabled )
						frameInstructions.IsEnabled = false;
				}
				if ( !m_FirmwareManager.IsUpdaterRunning( "FwUsbSteeringWheelUpdater" ) && true == m_IsRunningFwUsbSteeringWheelUpdater )
				{
					UtilLogger.Log( "TimerRimChange_Tick FwUsbSteeringWheelUpdater NOT running..." );
					m_IsRunningFwUsbSteeringWheelUpdater = false;
					m_bJalnerioDeviceDetected = false;
					frameInstructions.IsEnabled = true;
					if ( null != m_pagePBMWFirmwareUpdate )
						m_pagePBMWFirmwareUpdate.NextPageShow( true );
				}
			}
			// Everything below runs only when idle, so redraws never interrupt a run.
			if ( m_step > FirmwareManager.FIRMWARE_UPDATE_STEP.START || -1 != m_ModeManualUpdate )
				return;
			UtilLogger.Log( "TimerRimChange_Tick..." );
			BmeFirmwareVersionBugCheck();
			if ( !m_Device.HasWheelSettingsChanged() )
			{
				return;
			}
			DisplayInfoUpdate( true, m_Device.IsPedalsConnected, true );
		}

		private void BmeFirmwareVersionBugCheck()
		{
		}

		#endregion
		/// <summary>
		/// Shows the changelog highlights. Null sender and args mean the call came from
		/// btnUpdateFirmware_Click, which uses a 10 s delay; a link click uses 0. A false result
		/// from the box sets m_CancelUpdate.
		/// </summary>
		private void lnkViewChangelog_Click(object sender, RoutedEventArgs e)
		{
			int iDelayTimeoutInSec = 0;
			if( (sender==null) && (e==null) ) {
				iDelayTimeoutInSec = 10;
			}
			string message;
			Util.ChangelogTopGet(out message);
			if(!m_FirmwareManager.TopChangelogMessageBoxShow(this, "Highlights:", message, DlgCustom.CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG, iDelayTimeoutInSec )) {
				m_CancelUpdate = true;
			}
		}

		#region animation
		/// <summary>
		/// Rotates the rim picture to 0 over 1.5 s to illustrate centering, starting from 60
		/// degrees on DD bases and -60 otherwise. A one-shot timer delays the start by 1.6 s.
		/// </summary>
		private void SteeringWheelCentreAnimation()
		{
			Storyboard storyboard = new Storyboard();
				storyboard.Duration = new Duration( TimeSpan.FromMilliseconds( 1500 ) );
			double fromAngle = (m_Device.IsWheelBaseDD) ? 60 : -60;
			DoubleAnimation da = new DoubleAnimation()
			{
				From		= fromAngle,
				To			= 0,
				Duration	= storyboard.Duration
			};

			picRimWheelBaseCenterCalibrate.RenderTransformOrigin = new Point( 0.5, 0.5 );
			// The picture gets a RotateTransform at the start angle. This gives the property path
			// below a RotateTransform to animate, and the rim appears turned during the delay.
			picRimWheelBaseCenterCalibrate.RenderTransform = new RotateTransform( fromAngle );
			Storyboard.SetTarget( da, picRimWheelBaseCenterCalibrate );
			Storyboard.SetTargetProperty( da, new PropertyPath( "(UIElement.RenderTransform).(RotateTransform.Angle)" ) );
			storyboard.Children.Add( da );
			System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
				timer.Interval = TimeSpan.FromMilliseconds( 1600);
				timer.Start();
				// Adding the handler after Start is still in time, because ticks run later on this
				// thread. The handler stops the timer, so the animation plays once.
				timer.Tick += delegate {
					timer.Stop();
					storyboard.Begin();
				};
		}
		#endregion

		/// <summary>
		/// For PSWBENT rims, shows numbered USB instructions in a custom box and returns its
		/// result. Other rims get the instruction page in the frame and a true result; in automatic
		/// mode the page's finished event resumes the chain.
		/// </summary>
		private bool SteeringWheelViaUsbInstructionShow( int iMessageBoxButton = 0 )
		{
			string strInfo = string.Empty;
			
			if ( FS_WHEEL_SWTYPE.PSWBENT == m_Device.SteeringWheelType )
			{
				strInfo = "1. Disconnect the steering wheel from the Wheel Base." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "2. Connect the USB Type-C cable to the PC and at the back of " + this.m_Device.WheelRimProductNameGet( false, false ) + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "3. Hold the left funky switch to the left direction." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "4. Connect the steering wheel to the wheel base while still holding the left funky switch." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "5. If the previous steps are done properly, steering wheel Firmware Updater will automatically open." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "6. In the Firmware Updater, click the \"...\" browse button and select the firmware file (.hex)." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "7. Click \"Flash Firmware\" and wait for update to finish." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "8. When the update has finished successfully, Firmware Updater will closed automatically." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "9. Unplug the USB Type-C cable both from the PC and from the steering wheel." + Environment.NewLine + Environment.NewLine;
				strInfo = strInfo + "10. Connect again the steering wheel to the Wheel Base. FINISH." + Environment.NewLine + Environment.NewLine;

				return m_FirmwareManager.CustomMessageBoxShow( this, "How to update the firmware of "+ this.m_Device.WheelRimProductNameGet( false, false ) +":", strInfo, iMessageBoxButton ,0 ,0,ref IsXCancelButtonPressed);
			}
			m_pagePBMWFirmwareUpdate = new pagePBMWFirmwareUpdate( this.frameInstructions );
			// Not subscribed in manual mode, so a manual USB rim update never moves m_step.
			if ( false == chkManualUpdateMode.IsChecked )
			this.m_pagePBMWFirmwareUpdate.EvtPBMWFirmwareUpdateFinished += new DelegatePBMWFirmwareUpdateFinished( this.pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished );
			this.frameInstructions.Visibility	= Visibility.Visible;
			this.frameInstructions.Content		= this.m_pagePBMWFirmwareUpdate ;
			return true;
		}
		/// <summary>
		/// Unsubscribes first, so each page triggers the chain at most once; a new delegate for the
		/// same method and target matches the one added. It then resumes the automatic chain.
		/// </summary>
		void pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished()
		{
			this.m_pagePBMWFirmwareUpdate.EvtPBMWFirmwareUpdateFinished -= new DelegatePBMWFirmwareUpdateFinished( this.pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished );

			UtilLogger.Log( "pagePBMWFirmwareUpdate_EvtPBMWFirmwareUpdateFinished" );
			PrivateFirmwareUpdateNextStep();
		}
}
}
