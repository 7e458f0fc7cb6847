/*
 * Runs the main window of a desktop tool for wheel, pedal, shifter and handbrake devices. It hooks
 * the window's message loop so device-change messages reach the HID container, and it rebuilds the
 * four static device objects whenever the container's device list changes. Each list change runs
 * an arrival pass and then a removal pass. The arrival pass creates one device object per
 * recognised product ID and flags duplicates, and the removal pass releases objects whose symbolic
 * link name is no longer listed. The resulting flags decide which page fills MainContent and which
 * side-panel highlight is set, and the DataContext is rebuilt so bindings see the new objects. A
 * wheel device also owns a settings-change event object and a two-second dispatcher timer; both
 * start when the wheel is created and stop when it is released.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Specialized;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.Win32;
using RaldeVex;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Input;

namespace FendaTor
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Source of the HID device list. It is created in Window_Activated, so it stays null until
		/// the first activation, which is why WndProc checks it.
		/// </summary>
		private FSHidContainer m_JalnerioHidContainer;
		/// <summary>
		/// Exists only while a wheel device exists. It is created in
		/// PrivateThreadDeviceSettingsEventBegin and set back to null in
		/// PrivateThreadDeviceSettingsEventExit.
		/// </summary>
		private FSThreadDeviceSettingsChangedEvent m_ThreadDeviceSettingsChangedEvent = null;
		/// <summary>
		/// Public and static, so it is shared across instances and reachable from outside the
		/// window. It is null while no wheel HID is stored.
		/// </summary>
		public static FSDevice m_device = null;
		/// <summary>
		/// Each USB device slot holds the first matching HID seen. A later HID of the same kind
		/// with a different symbolic link name is only flagged as a duplicate and is never stored.
		/// </summary>
		public static FSDevice m_deviceUsbPedals = null;
		public static FSDevice m_deviceUsbShifter = null;
		public static FSDevice m_deviceUsbHandbrake = null;
		/// <summary>
		/// Holds the highlight and visibility flags that every page switch in this window sets. It
		/// is created in the constructor with this window passed in.
		/// </summary>
		public static FSSidePanel m_sidepanel;
		/// <summary>
		/// Raises DriverUpdateDetected, which is subscribed in the constructor and unsubscribed in
		/// Window_Closed.
		/// </summary>
		public static FSWebUpdate m_WebUpdate;
		/// <summary>
		/// A single timer reused across wheel arrivals: each start adds the Tick handler and each
		/// stop removes it.
		/// </summary>
		private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
		/// <summary>
		/// Set after the first activation so that later activations skip all setup.
		/// </summary>
		private bool m_bWindowInitialized = false;
		/// <summary>
		/// Pages are stored as object and cast back to their page class wherever a page-specific
		/// member is used. All of them stay null until PagesObjectCreate runs on first activation.
		/// </summary>
		private object m_pageWheelBase = null;
		private object m_pageRim = null;
		private object m_pageRimNoTm = null;
		private object m_pagePedals = null;
		private object m_pagePedalsUsb = null;
		private object m_pageShifter = null;
		private object m_pageShifterUsb = null;
		private object m_pageHandbrakeUsb = null;
		private object m_pageTuningMenu = null;
		private object m_pageUpdate = null;
		private object m_pageLinks = null;
		private object m_pageSettings = null;
		private object m_pageHelp = null;
		private object m_pageNoDevice = null;
		/// <summary>
		/// Bound command that ignores its parameter and opens the help page through btnHelp_Click
		/// with null arguments.
		/// </summary>
		public ICommand CmdPageHelpShow { get; private set; }

		//
		// Constructor and Destructor
		//

		public MainWindow()
		{
            // Every running process with the same name is counted, including this one.
            string thisprocessname = Process.GetCurrentProcess().ProcessName;

            // A count above one means another copy of this executable is running, so this process
            // exits before any component or device setup.
            if (Process.GetProcesses().Count(p => p.ProcessName == thisprocessname) > 1)

            {
                Environment.Exit(0);

                return;
            }
            

			// Builds the XAML-declared controls, which the rest of the window code uses.
			InitializeComponent();

			// The side panel and web update objects are created before activation, so the version
			// check below can already raise DriverUpdateDetected.
			m_sidepanel = new FSSidePanel(this);
			m_WebUpdate = new FSWebUpdate();
			// The help command reuses the click handler, so it highlights and navigates exactly
			// like the help button.
			CmdPageHelpShow = new FSUiCommandRelay((param) => { btnHelp_Click(null, null); });

			// Installer detection and delegation
			m_WebUpdate.DriverUpdateDetected += WebUpdate_DriverUpdateDetected;
			// The check starts only after the handler is attached, so a detected update is not
			// missed; the handler itself moves its work onto the GUI thread.
			m_WebUpdate.NewVersionCheck();
		}

		/// <summary>
		/// A native window handle exists only from this point, so the message hook is added here
		/// and not in the constructor.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			// From here on, WndProc sees every message sent to this window.
			source.AddHook(WndProc);
		}

		/// <summary>
		/// Acts only on WM_DEVICECHANGE and never sets handled, so every message, device changes
		/// included, still reaches default processing. It returns zero in every case.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == FSHidContainer.WM_DEVICECHANGE)
			{
				// Device messages can arrive before Window_Activated has created the container;
				// such messages are logged and dropped.
				if (null == m_JalnerioHidContainer)
				{
					UtilLogger.Log("MainWindow::WndProc null == m_JalnerioHidContainer!");
					return IntPtr.Zero;
				}
				bool err = false;
				// The container reports failure through err. When err is set, the user is offered
				// a driver repair, which may end the process.
				m_JalnerioHidContainer.OnDeviceChange(msg, wParam, lParam, ref err);
                if (err == true)
                {
                    SetupRepairSuggest();
                }
			}

			return IntPtr.Zero;
		}

		private void Window_Activated(object sender, EventArgs e)
		{
			// Activation fires many times, initialize only once
			if (m_bWindowInitialized)
				return;

			// The saved window position is restored and repaired before strings, pages and devices
			// are set up.
			InitialWindowPropertiesSet();
			m_bWindowInitialized = true;

			// English label strings are merged into the application resources once, so the pages
			// created below can resolve them.
			Application.Current.Resources.MergedDictionaries.Add(
				new ResourceDictionary
				{
					Source = new Uri(@"/FendaTor;component/Strings/LabelsEnglish.xaml", UriKind.RelativeOrAbsolute)
				});

			//
			// Start logging...
			UtilLogger.Initialize();

			// Shows the installed driver version in the window header text box.
			txtDriverVersion.Text = Util.DriverVersionGet().ToString();

			//
			// Instantiate pages
			PagesObjectCreate();

			//
			// Display page accordingly
			PrivateNoDeviceContentShow(true);

			// The HID container receives this window's native handle and reports setup errors
			// through bErr. bErr is checked only at the end, so the rest of the window is set up
			// first.
			IntPtr hwndMain = new WindowInteropHelper(this).Handle;

			bool bErr = false;
			m_JalnerioHidContainer = new FSHidContainer(hwndMain, ref bErr);
            
            // The handler is subscribed before Count is checked. Devices already listed at
            // creation raise no change event, so the handler is then called directly; it never
            // reads its sender or event arguments, so nulls are accepted.
            m_JalnerioHidContainer.ListDevice.CollectionChanged += ListDevice_CollectionChanged;
            if (m_JalnerioHidContainer.ListDevice.Count > 0)
            {
                ListDevice_CollectionChanged(null, null);
            }

			// Runs after the first list pass, so USB pedals of an unsupported type created there
			// are released and reported. DeviceDisplayCheckAndSet then sees the final device set.
			OldOrUnsupportedPedalsViaUSBCheck();
			DeviceDisplayCheckAndSet();

			// Links the help links on the rim, rim-without-tuning-menu and no-device pages to the
			// help page; these are removed again in Window_Closed.
			PageHelpClickDelegateCreate();

			// Rebuilt after the device objects exist, so bindings refer to the current wheel and
			// USB pedals.
			DataContextManage();
			if(bErr == true)
            {
                SetupRepairSuggest();
            }
			
		}

		/// <summary>
		/// Unsubscribes from events and releases the wheel and USB pedals; releasing the wheel also
		/// stops its settings event object and timer. Only after that are the container cleaned up
		/// and logging ended.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
            UtilLogger.Log("MainWindow::Window_Closed");

			m_WebUpdate.DriverUpdateDetected -= WebUpdate_DriverUpdateDetected;
			m_JalnerioHidContainer.ListDevice.CollectionChanged -= ListDevice_CollectionChanged;

			PrivateDeviceWheelRelease();
			PrivateDeviceUsbPedalsRelease();

			PageHelpClickDelegateRemove();

			if (null != m_JalnerioHidContainer)
				m_JalnerioHidContainer.CleanUp();

			//
			// Stop logging...
			UtilLogger.Exit();
		}

		//
		// Support routines
		//

		private void DataContextManage()
		{
			// The context object receives the wheel, USB pedals and side panel references current
			// at the time of the call, so it is rebuilt after every device change.
			this.DataContext = new c<FSDevice, FSDevice, FSSidePanel>(m_device, m_deviceUsbPedals, m_sidepanel);
		}

		/// <summary>
		/// Each page is created once and kept, so page state survives switching between side-panel
		/// entries.
		/// </summary>
		private void PagesObjectCreate()
		{
			m_pageWheelBase	= new pageWheelBase();
			m_pageRim		= new pageRim();
			m_pageRimNoTm	= new pageRimNoTm();
			m_pagePedals	= new pagePedals();
			m_pagePedalsUsb = new pagePedalsUsb();
			m_pageShifter	= new pageShifter();
			m_pageShifterUsb = new pageShifterUSB();
			m_pageHandbrakeUsb = new pageHandbrakeUSB();
			m_pageTuningMenu = new pageTuningMenu();
			m_pageUpdate	= new pageUpdate();
			m_pageLinks		= new pageLinks();
			m_pageSettings	= new pageSettings();
			m_pageHelp		= new pageHelp();
			m_pageNoDevice	= new pageNoDevice();
		}

		/// <summary>
		/// Example: the window is 1080 high and the work area is 1040 high, so the height becomes
		/// 0.85 of the primary screen height, which is 918 on a 1080 screen. Only the top-left
		/// corner is checked against the work area.
		/// </summary>
		private void InitialWindowPropertiesSet()
		{
			// Display mode positions...
			double scrWidth = SystemParameters.WorkArea.Width;
			double scrHeight = SystemParameters.WorkArea.Height;

			// Taskbar may be high
			if (Height >= scrHeight)
				Height = SystemParameters.PrimaryScreenHeight * 0.85;

			// Restores the last position saved by stpHeader_MouseLeftButtonDown.
			Top = Properties.Settings.Default.StartPosTop;
			Left = Properties.Settings.Default.StartPosLeft;

			// Verify/repair position...
			if ((Top < 0) || (Top > scrHeight))
			{
				// A saved Top below zero or beyond the work area height is replaced by 64 and
				// saved, so the next start uses the repaired value; Left is treated the same way
				// below.
				Top = 64;
				Properties.Settings.Default.StartPosTop = Top;
				Properties.Settings.Default.Save();
			}
			if ((Left < 0) || (Left > scrWidth))
			{
				Left = 64;
				Properties.Settings.Default.StartPosLeft = Left;
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Disables the side buttons and shows the no-device page only when all four device slots
		/// are empty. Passing false leaves the driver update prompt unchanged. The side panel
		/// visibility and firmware hint checks run in every case.
		/// </summary>
		private void DeviceDisplayCheckAndSet()
		{
			if (m_device == null && m_deviceUsbPedals == null && m_deviceUsbShifter == null && m_deviceUsbHandbrake == null)
				PrivateNoDeviceContentShow(false);

			m_sidepanel.SetVisibilities();
			m_sidepanel.ShowFWUpdateHintCheck();
		}

		/// <summary>
		/// Reports at most one duplicate kind per call, checking in the order wheel, USB pedals,
		/// then USB shifter or handbrake. The wheel case is only a notice; the other cases offer to
		/// hand over to the firmware manager.
		/// </summary>
		private void DeviceDuplicateCheck(FS_FLAGS_DEVICE_ARRIVAL flags)
		{
			if (flags.IsDeviceWheelDuplicate)
            {
				MessageBox.Show("Multiple Wheel Base have been detected. \n\n" +
					"NOTE: Only a single Wheel Base at a time will be displayed.\n",
					"FendaTor", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			else if (flags.IsDeviceUsbPedalsDuplicate)
			{
				string msg = "Multiple Pedals via USB have been detected.\n\n";
				msg += "▪ To update and change the mode of a single USB Adapter only, please unplug now the USB Adapter that you do NOT intend to update and continue with the Firmware Manager.\n\n";
				msg += "▪ To update and change the mode of multiple USB Adapters, you can continue now in the Firmware Manager.\n\n";
				msg += "Open Firmware Manager now?\n";
				if (MessageBoxResult.Yes == MessageBox.Show(msg, "FendaTor", MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
				{
					// On Yes, a registry flag is set and the firmware manager is launched, and
					// then this process ends at once through Environment.Exit.
					Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "IsManualUpdateEnableOnStartup", 1, RegistryValueKind.DWord);
					Util.FirmwareManagerLaunch();
					Environment.Exit(0);
				}
			}
			else if(flags.IsDeviceUsbShifterDuplicate || flags.IsDeviceUsbHandbrakeDuplicate)
			{
				// When both the shifter and the handbrake are flagged as duplicates, the message
				// names the shifter.
				string deviceTypeName = flags.IsDeviceUsbShifterDuplicate ? "Shifter" : "Handbrake";
				string msg = "Multiple USB Adapters have been detected in " + deviceTypeName + " Mode\n\n";
				msg += "▪ To update and change the mode of a single USB Adapter only, please unplug now the USB Adapter that you do NOT intend to update and continue with the Firmware Manager.\n\n";
				msg += "▪ To update and change the mode of multiple USB Adapters, you can continue now in the Firmware Manager.\n\n";
				msg += "Open Firmware Manager now?\n";
				if (MessageBoxResult.Yes == MessageBox.Show(msg, "FendaTor", MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
				{
					Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "IsManualUpdateEnableOnStartup", 1, RegistryValueKind.DWord);
					Util.FirmwareManagerLaunch();
					Environment.Exit(0);
				}
			}
		}

		/// <summary>
		/// Arrival runs before removal. If one HID of a kind replaces another within the same
		/// change, the new HID is only flagged as a duplicate in this pass, and the old object is
		/// then released by the removal pass.
		/// </summary>
		private void ListDevice_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A fresh flags value is created on each change, so the flags describe this pass only.
			FS_FLAGS_DEVICE_ARRIVAL flags = new FS_FLAGS_DEVICE_ARRIVAL();

			PrivateDeviceArrivalHandler(ref flags);
			PrivateDeviceRemovalHandler();

			if(flags.IsDeviceWheelCreated)// typical boot up order but beware of substates!
            {
                // True means the wheel base type is uninitialized or unknown. The created flag is
                // cleared and the arrival pass is rerun; because m_device is still set, that rerun
                // stores nothing for HIDs already held and only records mode and duplicate flags
                // again.
                if (FilterDriverSanityCheck() == true)
                {
                    flags.IsDeviceWheelCreated = false;
                    PrivateDeviceArrivalHandler(ref flags);
                }

                // Discontinued wheel types are released inside OldWheelsCheck. Clearing the flag
                // keeps the wheel firmware and variant setup below from running against a null
                // m_device.
                if (OldWheelsCheck() == true)
                {
                    flags.IsDeviceWheelCreated = false;
                }
                else if (flags.IsDeviceWheelCreated)// its a false repair recursion so check again...
				{
					// Reached only for a wheel that passed both checks: its firmware information
					// is copied to the side panel, and its rim and pedal variants are refreshed.
					m_sidepanel.CopyWheelBaseFirmwareInformation();
					m_device.SteeringWheelVariantUpdate();
					m_device.PedalsVariantUpdate(false, false);
				}
            }
			if(flags.IsDeviceUsbPedalsCreated) 
			{
				// For USB pedals, the second argument tells whether they are attached through an
				// adapter.
				m_deviceUsbPedals.PedalsVariantUpdate(true, m_deviceUsbPedals.Sdk.IsUsbPedalsViaAdapter);
				m_sidepanel.CopyUsbPedalsFirmwareInformation();
			}
			if(flags.IsDeviceUsbShifterCreated)
            {
				m_sidepanel.CopyUsbShifterFirmwareInformation();
            }
			if(flags.IsDeviceUsbHandbrakeCreated)
            {
				m_sidepanel.CopyUsbHandbrakeFirmwareInformation();
            }

			// A console mode takes precedence: the wheel base is highlighted and the no-device
			// page shows a mode warning. Otherwise the no-device warning is reset.
			if (flags.IsDeviceWheelModePlayStation)
			{
				ReSetHighlights();
				m_sidepanel.IsWheelBaseHighlight = true;
				MainContent.Content = m_pageNoDevice;
				((pageNoDevice)m_pageNoDevice).ModePsDeviceWarningSet();
			}
			else if (flags.IsDeviceWheelModeXbox)
			{
				ReSetHighlights();
				m_sidepanel.IsWheelBaseHighlight = true;
				MainContent.Content = m_pageNoDevice;
				((pageNoDevice)m_pageNoDevice).ModeXboDeviceWarningSet();
			}
			else ((pageNoDevice)m_pageNoDevice).NoDeviceWarningSet("");

			// Wheel content is shown on every change outside console modes, even without a wheel;
			// with m_device null it falls back to the top available device.
			if (!flags.IsDeviceWheelModeXbox && !flags.IsDeviceWheelModePlayStation)
				PrivateDeviceWheelContentShow();

			// A USB page replaces the wheel page only when no wheel was created in this pass,
			// checked in the order pedals, shifter, handbrake. Example: a wheel is already present
			// and USB pedals are plugged in, so the USB pedals page is shown.
			if (flags.IsDeviceUsbPedalsCreated && !flags.IsDeviceWheelCreated)
				PrivateDevicePedalUsbContentShow();
			else if (flags.IsDeviceUsbShifterCreated && !flags.IsDeviceWheelCreated)
				PrivateDeviceShifterUsbContentShow();
			else if (flags.IsDeviceUsbHandbrakeCreated && !flags.IsDeviceWheelCreated)
				PrivateDeviceHandbrakeUsbContentShow();

			// if only USB connected... finalize GUI....
			DeviceDisplayCheckAndSet();

			// for bindings recreation when the devices are created and available
			DataContextManage();
            // Duplicate dialogs come last, after the page and bindings are settled, because
            // answering Yes ends the process.
            DeviceDuplicateCheck(flags);
        }

		/// <summary>
		/// Walks every listed HID and fills flags. The first HID of each kind becomes the stored
		/// device; later HIDs with a different symbolic link name only set that kind's duplicate
		/// flag. The stored HID itself matches by name and changes nothing. Returns true in every
		/// case.
		/// </summary>
		private bool PrivateDeviceArrivalHandler(ref FS_FLAGS_DEVICE_ARRIVAL flags)
		{
			((pageNoDevice)m_pageNoDevice).IsPCMode = true;
			foreach (var hid in m_JalnerioHidContainer.ListDevice)
			{
				// Avoid the panel to be shown simply because XBOX or PS
				// game is running

				if (hid.IsModePlayStation || hid.IsModeXbox)
				{
					if (hid.IsModePlayStation)
					{
						((pageNoDevice)m_pageNoDevice).IsPCMode = false;
						// Switches the no-device page out of PC mode for this pass; the pass
						// resets it to PC mode at its start.
						flags.IsDeviceWheelModePlayStation = true;
					}
					else if (hid.IsModeXbox)
					{
						((pageNoDevice)m_pageNoDevice).IsPCMode = false;
						flags.IsDeviceWheelModeXbox = true;
					}

					UtilLogger.Log("*** ListDevice_CollectionChanged IsModePlayStation OR IsModeXbox skipped!");
					continue;
				}
				else if (UtilDevice.ProductIdSkip(hid.ProductId))
				{
					// Logged as four lowercase hex digits: a product ID of 0x1A2B appears as
					// PID_1a2b.
					string s = "PID_" + hid.ProductId.ToString("x4");
					UtilLogger.Log("*** ListDevice_CollectionChanged ProductIdSkip " + s);
					continue;
				}
				else if (UtilDevice.IsProductIdUsbPedals(hid.ProductId))
				{
					UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler DeviceUsbPedals hid:" + hid.SymbolicLinkName);
					if (null == m_deviceUsbPedals)
					{
						PrivateDeviceUsbPedalsCreate(hid);
						flags.IsDeviceUsbPedalsCreated = true;
					}
					else if (string.Equals(m_deviceUsbPedals.Hid.SymbolicLinkName, hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase) == false)
					{
						UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler DeviceUsbPedals duplicate!");
						flags.IsDeviceUsbPedalsDuplicate = true;
					}

				}
				else if (UtilDevice.IsProductIdUsbShifter(hid.ProductId))
				{
					UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbShifter hid:" + hid.SymbolicLinkName);
					if (null == m_deviceUsbShifter)
					{
						PrivateDeviceUsbShifterCreate(hid);
						flags.IsDeviceUsbShifterCreated = true;
					}
					else if (string.Equals(m_deviceUsbShifter.Hid.SymbolicLinkName, hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase)==false)
					{
						UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbShifter duplicate!");
						flags.IsDeviceUsbShifterDuplicate = true;
					}
				}
				else if (UtilDevice.IsProductIdUsbHandbrake(hid.ProductId))
				{
					UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbHanbrake hid:" + hid.SymbolicLinkName);
					if (null == m_deviceUsbHandbrake)
					{
						PrivateDeviceUsbHandbrakeCreate(hid);
						flags.IsDeviceUsbHandbrakeCreated = true;
					}
					else if (string.Equals(m_deviceUsbHandbrake.Hid.SymbolicLinkName, hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase) == false)
					{
						UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbHanbrake duplicate!");
						flags.IsDeviceUsbHandbrakeDuplicate = true;
					}
				}
				else if (UtilDevice.IsProductIdWheel(hid.ProductId))
				{
					UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler DeviceWheel hid:" + hid.SymbolicLinkName);
					if (null == m_device)
					{
						PrivateDeviceWheelCreate(hid);
						flags.IsDeviceWheelCreated = true;
					}
					else if (string.Equals(m_device.Hid.SymbolicLinkName, hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase) == false)
					{
						UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceWheel duplicate!");
						flags.IsDeviceWheelDuplicate = true;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// First marks each stored device that is still listed, matching by symbolic link name
		/// while ignoring case, and then releases every stored device that was not found. Example:
		/// the list holds only the USB pedals, so any existing wheel, shifter and handbrake objects
		/// are released and the pedals are kept. Returns true in every case.
		/// </summary>
		private bool PrivateDeviceRemovalHandler()
		{
			bool bFound = false;
			bool bFoundUsbPedal = false;
			bool bFoundUsbShifter = false;
			bool bFoundUsbHandbrake = false;
			foreach (var hid in m_JalnerioHidContainer.ListDevice)
			{
				if (null != m_device && string.Equals(hid.SymbolicLinkName, m_device.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase)) bFound = true;
				if (null != m_deviceUsbPedals && string.Equals(hid.SymbolicLinkName, m_deviceUsbPedals.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase)) bFoundUsbPedal = true;
				if (null != m_deviceUsbShifter && string.Equals(hid.SymbolicLinkName, m_deviceUsbShifter.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase)) bFoundUsbShifter = true;
				if (null != m_deviceUsbHandbrake && string.Equals(hid.SymbolicLinkName, m_deviceUsbHandbrake.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase)) bFoundUsbHandbrake = true;
			}

			// Releasing the wheel also moves the page and highlight away from it through
			// TopAvailableDeviceHighlightSet.
			if (null != m_device && bFound == false)
			{
				UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceWheel hid:" + m_device.Hid.SymbolicLinkName); 
				PrivateDeviceWheelRelease();
			}
			if (null != m_deviceUsbPedals && bFoundUsbPedal == false)
			{
				UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceUsbPedals hid:" + m_deviceUsbPedals.Hid.SymbolicLinkName);
				PrivateDeviceUsbPedalsRelease();
			}
			if (null != m_deviceUsbShifter && bFoundUsbShifter == false)
			{
				UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceUsbShifter hid:" + m_deviceUsbShifter.Hid.SymbolicLinkName);
				PrivateDeviceUsbShifterRelease();
			}
			if (null != m_deviceUsbHandbrake && bFoundUsbHandbrake == false)
			{
				UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceUsbHandbrake hid:" + m_deviceUsbHandbrake.Hid.SymbolicLinkName);
				PrivateDeviceUsbHandbrakeRelease();
			}

			return true;
		}

		/// <summary>
		/// Any previous wheel is released first, so its event object, timer and state handler are
		/// not left attached. The new wheel must be stored in m_device before the settings event
		/// object starts, because PrivateThreadDeviceSettingsEventBegin reads m_device.
		/// </summary>
		private void PrivateDeviceWheelCreate(FSHid hid)
		{
			if (null != m_device)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceWheelCreate null != m_device");
				PrivateDeviceWheelRelease();
			}

			// DeviceInfoRefresh is embedded within SDK constructor and we need to instantiate for (first) GUI refresh...
			m_device = new FSDevice(hid);

			// State changes reported by Col01 drive UpdateGuiMainContent, which shows the pedal or
			// shifter pages automatically.
			m_device.Hid.Col01.DeviceStateChanged += UpdateGuiMainContent;

			// Thread for Settings Changed events
			PrivateThreadDeviceSettingsEventBegin();

			// TIMER to detect internal settings changes
			TimerDeviceSettingsChangeStart();
		}

		/// <summary>
		/// Order matters here. The event object is stopped first because its exit code reads
		/// m_device. The highlight is moved while m_device is still set; passing the WHEEL type
		/// keeps TopAvailableDeviceHighlightSet from choosing the wheel page.
		/// </summary>
		private void PrivateDeviceWheelRelease()
		{
			if (null == m_device)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceWheelRelease null == m_device");
				return;
			}

			PrivateThreadDeviceSettingsEventExit();

			//TIMER STOP
			TimerDeviceSettingsChangeStop();

			TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL);

			m_device.Hid.Col01.DeviceStateChanged -= UpdateGuiMainContent;

			// The object is released and then dropped, so later null checks treat the wheel as
			// absent.
			m_device.Release();
			m_device = null;
		}

		/// <summary>
		/// Follows the same pattern as the wheel, but with no event object, timer or state handler.
		/// </summary>
		private void PrivateDeviceUsbPedalsCreate(FSHid hid)
		{
			if (null != m_deviceUsbPedals)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceUsbPedalsCreate null != m_deviceUsbPedals");
				PrivateDeviceUsbPedalsRelease();
			}

			// DeviceInfoRefresh is embedded within SDK constructor and we need to instantiate for (first) GUI refresh...
			m_deviceUsbPedals = new FSDevice(hid);
		}

		/// <summary>
		/// The highlight is moved before the object is dropped. The PEDAL type only has an effect
		/// when the USB pedals page is the highlighted one.
		/// </summary>
		private void PrivateDeviceUsbPedalsRelease()
		{
			if (null == m_deviceUsbPedals)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceUsbPedalsRelease null == m_deviceUsbPedals");
				return;
			}

			TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL);
			m_deviceUsbPedals.Release();
			m_deviceUsbPedals = null;
		}

		/// <summary>
		/// USB shifter counterpart of the USB pedals creation, with no event object or timer.
		/// </summary>
		private void PrivateDeviceUsbShifterCreate(FSHid hid)
		{
			if (null != m_deviceUsbShifter)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceUsbShifterCreate null != m_deviceUsbShifter");
				PrivateDeviceUsbShifterRelease();
			}

			// DeviceInfoRefresh is embedded within SDK constructor and we need to instantiate for (first) GUI refresh...
			m_deviceUsbShifter = new FSDevice(hid);
		}

		/// <summary>
		/// The SHIFTER type moves the page only if the USB shifter page is highlighted.
		/// </summary>
		private void PrivateDeviceUsbShifterRelease()
		{
			if (null == m_deviceUsbShifter)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceUsbShifterRelease null == m_deviceUsbShifter");
				return;
			}

			TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER);
			m_deviceUsbShifter.Release();
			m_deviceUsbShifter = null;
		}
		/// <summary>
		/// USB handbrake counterpart of the USB pedals creation, with no event object or timer.
		/// </summary>
		private void PrivateDeviceUsbHandbrakeCreate(FSHid hid)
		{
			if (null != m_deviceUsbHandbrake)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceUsbHandbrakeCreate null != m_deviceUsbHandbrake");
				PrivateDeviceUsbHandbrakeRelease();
			}

			// DeviceInfoRefresh is embedded within SDK constructor and we need to instantiate for (first) GUI refresh...
			m_deviceUsbHandbrake = new FSDevice(hid);
		}

		/// <summary>
		/// The HANDBRAKE type moves the page only if the USB handbrake page is highlighted.
		/// </summary>
		private void PrivateDeviceUsbHandbrakeRelease()
		{
			if (null == m_deviceUsbHandbrake)
			{
				UtilLogger.Log("MainWindow::PrivateDeviceUsbHandbrakeRelease null == m_deviceUsbHandbrake");
				return;
			}

			TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE);
			m_deviceUsbHandbrake.Release();
			m_deviceUsbHandbrake = null;
		}

		/// <summary>
		/// Subscribes this window and the pedals page to the settings event. It then subscribes
		/// either the rim and tuning menu pages or the rim page without tuning menu, depending on
		/// whether the wheel has a tuning menu. PrivateThreadDeviceSettingsEventExit repeats the
		/// same test so that it removes the same handlers.
		/// </summary>
		private void PrivateThreadDeviceSettingsEventBegin()
		{
			// event thread
			m_ThreadDeviceSettingsChangedEvent = new FSThreadDeviceSettingsChangedEvent();
			m_ThreadDeviceSettingsChangedEvent.DeviceWheelSet(m_device);
			m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged		+= PrivateDeviceSettingsChangedEventHandler;
			m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged		+= ((pagePedals)m_pagePedals).DeviceSettingsChangedEventhandler;
			if (m_device.Sdk.WheelTuningMenu != null)
			{
				m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged	+= ((pageRim)m_pageRim).DeviceSettingsChangedEventhandler;
				m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged	+= ((pageTuningMenu)m_pageTuningMenu).DeviceSettingsChangedEventhandler;
			}
			else
			{
				m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged
					+= ((pageRimNoTm)m_pageRimNoTm).DeviceSettingsChangedEventhandler;
			}
		}

		/// <summary>
		/// Returns quietly when no event object exists. Otherwise the handlers are removed first,
		/// then the object is told to exit and waited on, and only then are its device reference
		/// and the field cleared.
		/// </summary>
		private void PrivateThreadDeviceSettingsEventExit()
		{
			if (null == m_ThreadDeviceSettingsChangedEvent) return;

			m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged	-= PrivateDeviceSettingsChangedEventHandler;
			m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged	-= ((pagePedals)m_pagePedals).DeviceSettingsChangedEventhandler;
			if (m_device.Sdk.WheelTuningMenu != null)
			{
				m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pageRim)m_pageRim).DeviceSettingsChangedEventhandler;
				m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pageTuningMenu)m_pageTuningMenu).DeviceSettingsChangedEventhandler;
			}
			else
			{
				m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged
					-= ((pageRimNoTm)m_pageRimNoTm).DeviceSettingsChangedEventhandler;
			}
			m_ThreadDeviceSettingsChangedEvent.ExitNow();
			m_ThreadDeviceSettingsChangedEvent.Wait(-1);
			m_ThreadDeviceSettingsChangedEvent.DeviceWheelSet(null);
			m_ThreadDeviceSettingsChangedEvent = null;
		}

		/// <summary>
		/// Raised by the settings event object. The SDK and refresh calls run where the event is
		/// raised, and only the page switch is posted to the GUI thread.
		/// </summary>
		private void PrivateDeviceSettingsChangedEventHandler()
		{
			UtilLogger.Log("PrivateDeviceSettingsChangedEventhandler >> ");
			m_device.Sdk.HasWheelSettingsChanged();

			m_device.DeviceInfoRefresh();

			// The update page is requested only while no driver update hint is shown;
			// FirmwareUpdateDetected repeats that test and also checks whether the notification
			// was already seen.
			if (m_device.Sdk.IsAnyFirmwareVersionUpdated)
			{
				this.Dispatcher.BeginInvoke(
					(ThreadStart)(() =>
					{
						if (!m_sidepanel.ShowDriverUpdateHint)
						{
							FirmwareUpdateDetected(false);
						}
					}),
				DispatcherPriority.Normal);
			}
		}

		/// <summary>
		/// Subscribed to the wheel's Col01 state changes. m_device is tested before posting and
		/// again inside the posted delegate, because the wheel can be released in between.
		/// </summary>
		public void UpdateGuiMainContent()
		{
			// Warning BeginInvoke or Invoke = either to background thread or to main thread
			if (m_device != null)
			{
				this.Dispatcher.BeginInvoke((ThreadStart)(() =>
				{
					if (m_device == null)
					{
						return;
					}

					// Magic does not work for USB pedals because they have no pressed state and no oob intput...
					if (!m_sidepanel.WbPedalsVisibility && m_device.IsPedalPressedHeurisitic())
					{
						// Permanent option only since no way to revert that and user can come back by clicking
						// the Wheel Base menu directly
						m_sidepanel.SavePedalsVisibilityDefault(true);

						// Saving the default beforehand means that this automatic switch to the
						// pedals page follows only the first detected press.
						PrivateDevicePedalContentShow();
					}

					// Magic for shifter
					if (!m_sidepanel.WbShifterVisibility && m_device.IsShifterInputSet())
					{
						// Permanent option only since no way to revert that and user can come back by clicking
						// the shifter menu directly
						m_sidepanel.SaveShifterVisibilityDefault(true);

						// As with the pedals, the shifter page opens automatically once and the
						// visibility is saved as the default.
						MainContentShifterSet();
					}

					// Revert Shifter to base in highlight
					if (m_sidepanel.IsShifterHighlight && !m_sidepanel.WbShifterVisibility)
					{
						// revert from shifter page
						m_sidepanel.IsShifterHighlight = false;
						// Falling back to the wheel base page also refreshes device information
						// and tuning menu data.
						PrivateDeviceWheelContentShow();
					}

					// Revert Pedals to base in highlight
					if (m_sidepanel.IsPedalsHighlight && !m_sidepanel.WbPedalsVisibility)
					{
						// revert from pedals page
						m_sidepanel.IsPedalsHighlight = false;
						PrivateDeviceWheelContentShow();
					}

					// Forces a layout pass so the page switches made above are applied at once.
					this.UpdateLayout();
				}),
				System.Windows.Threading.DispatcherPriority.Normal);
			}
		}
		/// <summary>
		/// Only the first call, from Window_Activated, passes true and disables the driver update
		/// prompt. Later calls pass false and leave the prompt as WebUpdate_DriverUpdateDetected
		/// may have set it.
		/// </summary>
		private void PrivateNoDeviceContentShow(bool checkForUpdate)
		{
			if (checkForUpdate)
			{
				btnDriverUpdatePrompt.IsEnabled = false;
			}
			pnlSideButtons.IsEnabled = false;
			pnlSideButtons.Opacity = 0.3;

			MainContent.Content = m_pageNoDevice;
		}

		/// <summary>
		/// Enables the side buttons and highlights the wheel base even when there is no wheel; with
		/// no wheel it then defers to TopAvailableDeviceHighlightSet. With a wheel, it refreshes
		/// device information, sets all four device families, may open the update page and loads
		/// tuning menu data.
		/// </summary>
		private void PrivateDeviceWheelContentShow()
		{
			ReSetHighlights();
			pnlSideButtons.IsEnabled = true;
			pnlSideButtons.Opacity = 1.0;
			m_sidepanel.IsWheelBaseHighlight = true;

			if (null == m_device)
			{
				TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL);
				return;
			}

			MainContent.Content = m_pageWheelBase;
			m_device.Sdk.IsControlsEnabled = true;
			m_device.DeviceInfoRefresh();
			m_device.SetDeviceFamilyWheelBase();
			m_device.SetDeviceFamilySteeringWheel();
			m_device.SetDeviceFamilyPedals();
			m_device.SetDeviceFamilyShifter();
			
			// Note: Handbrake USB has no connectivity with Wheel and therefore updated on its own GUI.
			if (m_device.Sdk.IsAnyFirmwareVersionUpdated)
			{
				FirmwareUpdateDetected(false);
			}

			// flagDone limits TMDataGet to one call. The three tests cover a connected rim in high
			// torque mode, a connected rim otherwise, and no rim, and each of them needs a tuning
			// menu. TorqueModePreUpdate runs before the tests read the rim and torque flags.
			bool flagDone = false;

			m_device.Sdk.TorqueModePreUpdate();
			if (true == m_device.Sdk.IsWheelRimConnected
				&& m_device.Sdk.IsOnHighTorqueMode
				&& m_device.Sdk.WheelTuningMenu != null)
			{
				m_device.Sdk.WheelTuningMenu.TMDataGet();
				flagDone = true;
			}
			if (true == m_device.Sdk.IsWheelRimConnected && flagDone == false && m_device.Sdk.WheelTuningMenu != null)
			{
				m_device.Sdk.WheelTuningMenu.TMDataGet();
				flagDone = true;
			}
			if (false == m_device.Sdk.IsWheelRimConnected && flagDone == false && m_device.Sdk.WheelTuningMenu != null)
			{
				m_device.Sdk.WheelTuningMenu.TMDataGet();
				flagDone = true;
			}
		}

		/// <summary>
		/// Assumes m_deviceUsbPedals is set, since it refreshes the pedals before checking their
		/// firmware versions.
		/// </summary>
		private void PrivateDevicePedalUsbContentShow()
		{
			ReSetHighlights();
			MainContent.Content = m_pagePedalsUsb;
			m_sidepanel.IsUsbPedalsHighlight = true;

			pnlSideButtons.IsEnabled = true;
			pnlSideButtons.Opacity = 1.0;
			m_deviceUsbPedals.DeviceInfoRefresh();
			m_deviceUsbPedals.SetDeviceFamilyUsbPedals();

			if (m_deviceUsbPedals.Sdk.IsAnyFirmwareVersionUpdated)
				FirmwareUpdateDetected(true);
		}

		/// <summary>
		/// Unlike the USB variants, this refreshes no device and only switches the page and
		/// highlight.
		/// </summary>
		private void PrivateDevicePedalContentShow()
		{
			ReSetHighlights();
			MainContent.Content = m_pagePedals;
			m_sidepanel.IsPedalsHighlight = true;

			pnlSideButtons.IsEnabled = true;
			pnlSideButtons.Opacity = 1.0;
		}

		/// <summary>
		/// Assumes m_deviceUsbShifter is set; the shifter is refreshed and its family is set on
		/// every visit.
		/// </summary>
		private void PrivateDeviceShifterUsbContentShow()
		{
			ReSetHighlights();
			MainContent.Content = m_pageShifterUsb;
			m_sidepanel.IsUsbShifterHighlight = true;

			pnlSideButtons.IsEnabled = true;
			pnlSideButtons.Opacity = 1.0;
			m_deviceUsbShifter.DeviceInfoRefresh();
			m_deviceUsbShifter.SetDeviceFamilyShifter();
		}

		/// <summary>
		/// Assumes m_deviceUsbHandbrake is set; only its device information is refreshed.
		/// </summary>
		private void PrivateDeviceHandbrakeUsbContentShow()
		{
			ReSetHighlights();
			MainContent.Content = m_pageHandbrakeUsb;
			m_sidepanel.IsUsbHandbrakeHighlight = true;

			pnlSideButtons.IsEnabled = true;
			pnlSideButtons.Opacity = 1.0;
			m_deviceUsbHandbrake.DeviceInfoRefresh();
		}

		/// <summary>
		/// Sets isFWNotificationSeen before switching, so later calls leave the current page alone
		/// for as long as that flag stays set.
		/// </summary>
		private void FirmwareUpdateDetected(bool isUsbPedals)
		{
			// Don't cover the driver update prompt!
			if (!m_sidepanel.ShowDriverUpdateHint && !m_sidepanel.isFWNotificationSeen)
			{
				m_sidepanel.isFWNotificationSeen = true;
				ReSetHighlights();
				MainContent.Content = m_pageUpdate;
				m_sidepanel.IsFirmwareUpdatHighlight = true;
			}
		}

		//
		// Timer to refresh data that are not within the hid IO report
		//
		private void TimerDeviceSettingsChangeStart()
		{
			// Each start adds one Tick handler. Stop removes an equal delegate, because delegates
			// for the same method and target compare equal, so starts and stops must stay paired
			// or ticks will double.
			m_DispatcherTimer.Tick += new EventHandler(TimerDeviceSettingsChange_Tick); // Every 2 Seconds you call the method
			m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(2000);                 //Timer will tick every 2 seconds
			m_DispatcherTimer.Start();
		}

		private void TimerDeviceSettingsChangeStop()
		{
			m_DispatcherTimer.Tick -= new EventHandler(TimerDeviceSettingsChange_Tick);
			m_DispatcherTimer.Stop();
		}

		/// <summary>
		/// Runs on the GUI thread as a dispatcher timer tick. Device information is refreshed only
		/// when SystemReportRecheck returns true, and the firmware check runs on every tick while a
		/// wheel exists.
		/// </summary>
		private void TimerDeviceSettingsChange_Tick(object sender, EventArgs e)
		{
			// Re-configurations
			if (m_device == null) return;
			if (m_device.Sdk.SystemReportRecheck())	m_device.DeviceInfoRefresh();

			m_device.Sdk.BmeFirmwareVersionBugCheck();
		}

		/// <summary>
		/// Clears all twelve highlight flags. Every page switch calls this first, so only the flag
		/// set afterwards stays on.
		/// </summary>
		private void ReSetHighlights()
		{
			m_sidepanel.IsWheelBaseHighlight = false;
			m_sidepanel.IsSteeringWheelHighlight = false;
			m_sidepanel.IsPedalsHighlight = false;
			m_sidepanel.IsShifterHighlight = false;
			m_sidepanel.IsUsbPedalsHighlight = false;
			m_sidepanel.IsUsbShifterHighlight = false;
			m_sidepanel.IsUsbHandbrakeHighlight = false;
			m_sidepanel.IsTuningMenuHighlight = false;
			m_sidepanel.IsFirmwareUpdatHighlight = false;
			m_sidepanel.IsLinksHighlight = false;
			m_sidepanel.IsSettingsHighlight = false;
			m_sidepanel.IsHelpHighlight = false;
		}

		/// <summary>
		/// Enhance main page page reveal and eventually position
		/// </summary>
		public void TopAvailableDeviceHighlightSet(uint DeviceTypeRemoved)
		{
			// For the USB shifter, handbrake or pedals, nothing happens unless that kind's page is
			// the highlighted one, so removing a device in the background keeps the user's page.
			// Otherwise the first remaining device other than the removed kind, in the order
			// wheel, USB pedals, USB shifter, USB handbrake, gets the highlight and its page.
			if(DeviceTypeRemoved == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER
				&& !m_sidepanel.IsUsbShifterHighlight)
			// currently not in shifter (USB) area...
			{
				return;
			}

			if (DeviceTypeRemoved == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE
				&& !m_sidepanel.IsUsbHandbrakeHighlight)
			// currently not in handbrake (USB) area...
			{
				return;
			}

			if (DeviceTypeRemoved == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL
				&& !m_sidepanel.IsUsbPedalsHighlight)
			// currently not in pedals (USB) area...
			{
				return;
			}

			// Example: the USB pedals are removed while their page is shown and a wheel is
			// present, so the wheel base page is shown. If no other device remains, the current
			// content stays.
			if (null != m_device && DeviceTypeRemoved != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
			{
				ReSetHighlights();
				m_sidepanel.IsWheelBaseHighlight = true;
				MainContent.Content = m_pageWheelBase;
			}
			else if (null != m_deviceUsbPedals && DeviceTypeRemoved != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL)
			{
				ReSetHighlights();
				m_sidepanel.IsUsbPedalsHighlight = true;
				MainContent.Content = m_pagePedalsUsb;
			}
			else if (null != m_deviceUsbShifter && DeviceTypeRemoved != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER)
			{
				ReSetHighlights();
				m_sidepanel.IsUsbShifterHighlight = true;
				MainContent.Content = m_pageShifterUsb;
			}
			else if (null != m_deviceUsbHandbrake && DeviceTypeRemoved != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE)
			{
				ReSetHighlights();
				m_sidepanel.IsUsbHandbrakeHighlight = true;
				MainContent.Content = m_pageHandbrakeUsb;
			}
		}

		//
		// sidepanel
		//
		private void btnWheelBase_Click(object sender, RoutedEventArgs e)
		{
			// Shows the no-device page when there is no wheel; the no-wheel-base warning is set
			// only if some USB device is present.
			ReSetHighlights();
			m_sidepanel.IsWheelBaseHighlight = true;

			if (null != m_deviceUsbPedals
				|| null != m_deviceUsbShifter
				|| null != m_deviceUsbHandbrake)
			{
				if (null == m_device)
				{
					((pageNoDevice)m_pageNoDevice).WarningNoWbSet();
				}
			}
			MainContent.Content = (null != m_device) ? m_pageWheelBase : m_pageNoDevice;
		}


		/// <summary>
		/// With no wheel the highlight still moves, but the main content stays as it was.
		/// </summary>
		private void btnSteeringWheelMouse_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsSteeringWheelHighlight = true;
			if (null == m_device) return;

			// Different page for steering wheel with or without tuning menu
			if (m_device.Sdk.WheelTuningMenu != null)
            {
				MainContent.Content = m_pageRim;
			}
			else
			{
				MainContent.Content = m_pageRimNoTm;
			}	
		}

		private void btnPedals_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsPedalsHighlight = true;
			MainContent.Content = m_pagePedals;
		}

		public void MainContentShifterSet()
		{
			ReSetHighlights();
			m_sidepanel.IsShifterHighlight = true;
			MainContent.Content = m_pageShifter;
		}

		private void btnShifter_Click(object sender, RoutedEventArgs e)
		{
			MainContentShifterSet();
		}

		private void btnPedalsUsb_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsUsbPedalsHighlight = true;
			// Besides switching the page, this also refreshes the USB pedals, so it needs
			// m_deviceUsbPedals to be set.
			PrivateDevicePedalUsbContentShow();
			MainContent.Content = m_pagePedalsUsb;
		}

		private void btnShifterUsb_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsUsbShifterHighlight = true;
			// Also refreshes the USB shifter, so it needs m_deviceUsbShifter to be set.
			PrivateDeviceShifterUsbContentShow();
			MainContent.Content = m_pageShifterUsb;
		}

		private void btnHandbrakeUsb_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsUsbHandbrakeHighlight = true;
			// Also refreshes the USB handbrake, so it needs m_deviceUsbHandbrake to be set.
			PrivateDeviceHandbrakeUsbContentShow();
			MainContent.Content = m_pageHandbrakeUsb;
		}

		private void btnTuning_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsTuningMenuHighlight = true;
			MainContent.Content = m_pageTuningMenu;
		}

		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsFirmwareUpdatHighlight = true;
			MainContent.Content = m_pageUpdate;
		}

		private void btnUpdatePrompt_Click(object sender, RoutedEventArgs e)
		{
			// The header prompt leads to the same page and highlight as the side-panel update
			// button.
			btnUpdate_Click(btnUpdate, null);
		}

		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsLinksHighlight = true;
			MainContent.Content = m_pageLinks;
		}

		private void btnSettings_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsSettingsHighlight = true;
			MainContent.Content = m_pageSettings;
		}

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			ReSetHighlights();
			m_sidepanel.IsHelpHighlight = true;
			MainContent.Content = m_pageHelp;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void stpHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove returns only after the mouse button is released, so the position saved
			// below is where the drag ended.
			base.OnMouseLeftButtonDown(e);
			this.DragMove();
			Properties.Settings.Default.StartPosLeft = Left;
			Properties.Settings.Default.StartPosTop = Top;
			Properties.Settings.Default.Save();
		}

		private void btnDriverUpdatePrompt_Click(object sender, RoutedEventArgs e)
		{
			// Hands the update link to the shell, which opens it with its default handler.
			Process.Start(m_WebUpdate.LinkToZip);
		}

		/// <summary>
		/// Called when a driver update was detected; shows the settings page
		/// if a device is present and enables the driver update prompt
		/// </summary>
		private void WebUpdate_DriverUpdateDetected()
		{
			// The notification may arrive from another thread, so dispatch to the GUI thread.

			UtilLogger.Log("!!! WebUpdate_DriverUpdateDetected !!!");

			// Invoke blocks the raising thread until the delegate has run at Background priority.
			// The settings page is shown only if a wheel or USB pedals exist, while the prompt is
			// enabled in every case.
			Application.Current.Dispatcher.Invoke(
				DispatcherPriority.Background, new ThreadStart(delegate
				{
					if (m_device != null || m_deviceUsbPedals != null)
					{
						ReSetHighlights();
						MainContent.Content = m_pageSettings;
						m_sidepanel.IsSettingsHighlight = true;
					}
					btnDriverUpdatePrompt.IsEnabled = true;
				}));
		}

		//
		// Support routines
		//

		private void PageHelpClickDelegateCreate()
		{
			((pageRim)m_pageRim).PageHelpLinkClick += btnHelp_Click;
			((pageRimNoTm)m_pageRimNoTm).PageHelpLinkClick += btnHelp_Click;
			((pageNoDevice)m_pageNoDevice).PageHelpLinkClick += btnHelp_Click;
		}

		/// <summary>
		/// Mirrors PageHelpClickDelegateCreate for the same three pages.
		/// </summary>
		private void PageHelpClickDelegateRemove()
		{
			((pageRim)m_pageRim).PageHelpLinkClick -= btnHelp_Click;
			((pageRimNoTm)m_pageRimNoTm).PageHelpLinkClick -= btnHelp_Click;
			((pageNoDevice)m_pageNoDevice).PageHelpLinkClick -= btnHelp_Click;
		}

		/// <summary>
		/// Returns true when the wheel base type is UNINITIALIZED or UNKNOWN, which is taken to
		/// mean the filter driver cannot be reached. In that case the first-install routine runs
		/// for the product ID, and if it fails a repair is offered. Returns false with no wheel or
		/// with a known type.
		/// </summary>
		private bool FilterDriverSanityCheck()
        {
			if (m_device == null)
            {
				return false;
            }

			if (m_device.Sdk.WheelBaseType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.UNINITIALIZED
				|| m_device.Sdk.WheelBaseType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.UNKNOWN)
			{
				UtilLogger.Log("MainWindow::FilterDriverSanityCheck cannot connect to filter driver...SoftwareFirstInstallExecute...");
				if (!FSHid.SoftwareFirstInstallExecute((int) m_device.Sdk.ProductId))
                {
					// Unable to update
					SetupRepairSuggest();
				}					
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Treats types from PWC to CSR inclusive, and any type above MAX, as discontinued. It
		/// releases the wheel, posts a notice to run after the current handler finishes and returns
		/// true; the caller then skips the wheel setup.
		/// </summary>
		private bool OldWheelsCheck()
		{
			if (m_device == null)
			{
				return false;
			}
			if ((m_device.Sdk.WheelBaseType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.PWC
				&& m_device.Sdk.WheelBaseType <= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSR)
				|| m_device.Sdk.WheelBaseType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.MAX)
			{
                PrivateDeviceWheelRelease();
				UtilLogger.Log("MainWindow::Window_Activated old Wheel Base connected");
				Dispatcher.BeginInvoke((ThreadStart)(() =>
				{
					MessageBox.Show("NOTE: For discontinued wheels such as Porsche Wheel Base (Turbo, GT3 RS, Turbo S, GT3 V2, GT2) and CSR Base (Forza Motorsport CSR Wheel, Forza Motorsport CSR Elite Wheel), please use Driver Package V443 or older.",
						"FendaTor",
						MessageBoxButton.OK,
						MessageBoxImage.Asterisk);
				}),
				DispatcherPriority.Normal);
				return true; 
            }
            else
            {
				return false;
			}
		}

		/// <summary>
		/// Called once from Window_Activated. It releases USB pedals whose type is UNKNOWN or MAX,
		/// posts a notice and returns true; otherwise it returns false.
		/// </summary>
		private bool OldOrUnsupportedPedalsViaUSBCheck()
		{
			if (m_deviceUsbPedals != null)
			{
				if (m_deviceUsbPedals.Sdk.PedalsType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.UNKNOWN ||
					m_deviceUsbPedals.Sdk.PedalsType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.MAX)
				{
					PrivateDeviceUsbPedalsRelease();
					UtilLogger.Log("MainWindow::Window_Activated FS_PEDALSTYPE.UNKNOWN || FS_PEDALSTYPE.MAX");
					Dispatcher.BeginInvoke((ThreadStart)(() =>
					{
						MessageBox.Show(
							"Unknown or unsupported pedals via USB is connected. Please contact JALNERIO customer support for information.",
							"FendaTor",
							MessageBoxButton.OK,
							MessageBoxImage.Exclamation);
					}),
					DispatcherPriority.Normal);
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// Cancel leaves everything unchanged. On OK the repair runs, and the process ends only if
        /// the repair reports success. Reached from WndProc, activation and the filter driver
        /// check.
        /// </summary>
        private void SetupRepairSuggest()
        {
            UtilLogger.Log("MainWindow::SetupRepairSuggest...");
            string msg = "An error has been encountered which prevents the Wheel Base from working properly. When clicking \"OK\" the driver will attempt to repair itself and solve the problem.";
            msg += "\n\nPlease close now FanaLab or any game which is using the Jalnerio Wheel before clicking \"OK\".";
            if (MessageBoxResult.Cancel == MessageBox.Show(msg, "FendaTor", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation))
			{
				return;
			}
            if (Util.DriverPackageRepairViaMsiExecute())
            {
                Environment.Exit(0);
			}
        }

	}
}
