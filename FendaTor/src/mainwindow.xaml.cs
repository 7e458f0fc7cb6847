using FendaTor.Properties;
using RaldeVex;
using Microsoft.Win32;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace FendaTor
{
    public partial class MainWindow : Window
    {
        #region Members

        private FSHidContainer m_FanatecHidContainer;
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so the tick handler may change MainContent
        /// directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_DispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// One device per kind is held. A null field means none is attached. The fields are static
        /// so other classes can read them through MainWindow.
        /// </summary>
        public static FSDevice m_device;
        public static FSDevice m_deviceUsbPedals;
        public static FSDevice m_deviceUsbShifter;
        public static FSDevice m_deviceUsbHandbrake;
        public static bool m_deviceUsbSteeringWheelConnected;
        public static FSSidePanel m_sidepanel;
        public static FSWebUpdate m_WebUpdate;
        /// <summary>
        /// Pedals system config byte that pagePedalsNoTm parses through FSDevice.SystemConfigParse;
        /// nothing in this program reads it from the device, so it stays 0.
        /// </summary>
        public static int m_SystemConfig;
        /// <summary>
        /// Exists only while a wheel is attached. It is created in PrivateDeviceWheelCreate and set
        /// to null on release.
        /// </summary>
        private FSThreadDeviceSettingsChangedEvent m_ThreadDeviceSettingsChangedEvent;
        private bool m_bWindowInitialized;
        private Object m_pageWheelBase;
        private Object m_pageRim;
        private Object m_pageRimNoTm;
        private Object m_pagePedals;
        private Object m_pagePedalsUsb;
        private Object m_pageShifter;
        private Object m_pageShifterUsb;
        private Object m_pageHandbrakeUsb;
        private Object m_pageFullForceTest;
        private Object m_pageTuningMenu;
        private Object m_pageUpdate;
        private Object m_pageLinks;
        private Object m_pageSettings;
        private Object m_pageHelp;
        private Object m_pageNoDevice;

        #endregion Members

        #region Contructors
        public MainWindow()
        {
            // The single-instance check runs in App before this window is created.
            InitializeComponent();

            m_sidepanel = new FSSidePanel(this);
            m_WebUpdate = new FSWebUpdate();

            CmdPageHelpShow = new FSUiCommandRelay(param => { btnHelp_Click(null, null); } );

            m_WebUpdate.DriverUpdateDetected += WebUpdate_DriverUpdateDetected;
            m_WebUpdate.DriverUpdateCheckFailed += WebUpdate_DriverUpdateCheckFailed;
            // Started only after both handlers are subscribed, so an early result is not missed.
            m_WebUpdate.NewVersionCheck();
        }

        public System.Windows.Input.ICommand CmdPageHelpShow {get; private set;}

        #endregion Contructors

        #region Base Window functions

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HWND exists from OnSourceInitialized on, so this is the earliest point at which
            // the hook can be added.
            var hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            hwndSource.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // WM_DEVICECHANGE is forwarded only once the container exists, which happens on
                // the first Activated. Messages that arrive earlier are dropped, and devices that
                // are already present are picked up by the direct handler call in
                // Window_Activated.
                case 0x219: /* WM_DEVICECHANGE = 0x219*/

                    /* 0x219 WM_DEVICECHANGE received - only inform FSHidClass of changes if already setup */
                    if (null == m_FanatecHidContainer)
                    {
                        UtilLogger.Log("MainWindow::WndProc null == m_FanatecHidContainer!");
                        break;
                    }

                    Boolean bDriverSetupError = false;
                    m_FanatecHidContainer.OnDeviceChange(msg, wParam, lParam, ref bDriverSetupError);
                    if (bDriverSetupError)
                    {
                        SetupRepairSuggest();
                    }
                    break;
            }

            // Returning zero without setting handled lets WPF carry on with its own processing of
            // the message.
            return IntPtr.Zero; // If successful, the return value is NULL (or nullptr in C++)
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            /* Only perform this on first call */
            if (m_bWindowInitialized)
            {
                return;
            }

            InitialWindowPropertiesSet();

            // Set before the device handling below, which can show message boxes and activate the
            // window again. A second Activated then returns early instead of creating a second HID
            // container.
            m_bWindowInitialized = true;
            // Added before PagesObjectCreate, so the pages built afterwards can find the label
            // strings when they load.
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new System.Uri("/FendaTor;component/Strings/LabelsEnglish.xaml", UriKind.RelativeOrAbsolute) });
            
            UtilLogger.Initialize();
            txtDriverVersion.Text = (Util.DriverVersionGet()).ToString();

            // Pages must exist before the HID container is built, because the arrival and removal
            // handlers cast and use them.
            PagesObjectCreate();
            PrivateNoDeviceContentShow(true);

            var hWnd = new WindowInteropHelper(this).Handle;
            Boolean bDriverSetupError = false;
            m_FanatecHidContainer = new FSHidContainer(hWnd, ref bDriverSetupError);
            m_FanatecHidContainer.ListDevice.CollectionChanged += ListDevice_CollectionChanged;

            /* Device(s) already connected on start */
            if (m_FanatecHidContainer.ListDevice.Count > 0)
            {
                // CollectionChanged only reports later changes. Devices that are already in the
                // list when the container is built are handled by calling the handler directly,
                // which ignores its null sender and arguments.
                ListDevice_CollectionChanged(null, null);
            }

            /* Check for connected but unsupported pedals via USB. */
            OldOrUnsupportedPedalsViaUSBCheck();

            DeviceDisplayCheckAndSet();
            PageHelpClickDelegateCreate();

            // The DataContext is an anonymous object holding the device references as they are
            // now. Its properties are read-only and raise no change notification, so bindings only
            // see a new or removed device when this object is built again after each arrival or
            // removal.
            SetDataContext();

            // Runs last, after the pages and devices are set up, because a successful repair ends
            // the process.
            if (bDriverSetupError)
            {
                SetupRepairSuggest();
            }
        }

        private void PagesObjectCreate()
        {
            // Each page is built once and reused, so it keeps its state across switches. Casts
            // elsewhere rely on these concrete types.
            m_pageWheelBase = new pageWheelBase();
            m_pageRim = new pageRim();
            m_pageRimNoTm = new pageRimNoTm();
            m_pagePedals = new pagePedals();
            m_pagePedalsUsb = new pagePedalsUsb();
            m_pageShifter = new pageShifter();
            m_pageShifterUsb = new pageShifterUSB();
            m_pageHandbrakeUsb = new pageHandbrakeUSB();
            m_pageFullForceTest = new pageForceFeedbackTest();
            m_pageTuningMenu = new pageTuningMenu();
            m_pageUpdate = new pageUpdate();
            m_pageLinks = new pageLinks();
            m_pageSettings = new pageSettings();
            m_pageHelp = new pageHelp();
            m_pageNoDevice = new pageNoDevice();
        }

        private void InitialWindowPropertiesSet()
        {
            /* Adjusting of main window size when it is bigger than screen or work area */
            double ScrW = SystemParameters.WorkArea.Width;
            double ScrH = SystemParameters.WorkArea.Height;
            if (this.Height >= ScrH)
            {
                // Only the height is reduced. For example, with a primary screen height of 1080 it
                // becomes 918.
                this.Height = (SystemParameters.PrimaryScreenHeight * 0.85);
            }

            /* Restore last windows positions including some sanity checks */
            this.Top = Settings.Default.StartPosTop;
            this.Left = Settings.Default.StartPosLeft;
            // Only the top-left corner is checked. An out-of-range value is reset to 64 and saved
            // so the bad value is not read again.
            if ((this.Top < 0) || (this.Top > ScrH))
            {
                this.Top = 64;
                Settings.Default.StartPosTop = this.Top;
                Settings.Default.Save();
            }
            if ((this.Left < 0) || (this.Left > ScrW))
            {
                this.Left = 64;
                Settings.Default.StartPosLeft = this.Left;
                Settings.Default.Save();
            }
        }

        private void TimerDeviceSettingsChangeStart()
        {
            // Each Start adds a Tick handler and each Stop removes one. They must stay paired, or
            // a second Start would run the tick twice per second. Create and Release of the wheel
            // keep them paired.
            m_DispatcherTimer.Tick += new EventHandler(TimerDeviceSettingsChange_Tick);
            m_DispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);
            m_DispatcherTimer.Start();
        }

        private void TimerDeviceSettingsChangeStop()
        {
            m_DispatcherTimer.Tick -= new EventHandler(TimerDeviceSettingsChange_Tick);
            m_DispatcherTimer.Stop();
        }

        /* Check every second for device settings change and display active tab if available (e.g. previous Shifter has been disconnected) */
        private void TimerDeviceSettingsChange_Tick(object sender, EventArgs e)
        {
            // Every check below needs the wheel, so the tick does nothing while no wheel is
            // attached.
            if (null == m_device)
            {
                return;
            }

            /* No device content shall be deployed */
            if (this.MainContent.Content == m_pageNoDevice)
            {
                if (null != m_device)
                {
                    btnWheelBase_Click(null, null);
                }      
            }

            /* Firmware versions recheck */
            if (m_device.Sdk.FirmwareVersionsRecheck())
            {
                m_device.DeviceInfoRefresh();
            }
            m_device.Sdk.BmeFirmwareVersionBugCheck();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            /* Note: We *must* remove the relevant numerous callbacks, otherwise we will most certainly have 'race conditions' during destruction (clean up) and crash FCP! */

            UtilLogger.Log("MainWindow::Window_Closed");
            // Force feedback playback is stopped before the devices it drives are released below.
            FSUtilCplFFBTests.StopPlayForceFeedback();
            FSUtilCplFFBTests.StopPlayFullForce();

			m_sidepanel.StopTrayAppThread();

            m_WebUpdate.DriverUpdateDetected -= WebUpdate_DriverUpdateDetected;
            m_WebUpdate.DriverUpdateCheckFailed -= WebUpdate_DriverUpdateCheckFailed;

            // Unsubscribed before the devices are released, so a late list change cannot create
            // devices again during shutdown.
            m_FanatecHidContainer.ListDevice.CollectionChanged -= ListDevice_CollectionChanged;
            this.PrivateDeviceWheelRelease();
            this.PrivateDeviceUsbPedalsRelease();
            PageHelpClickDelegateRemove();

            if (null != m_FanatecHidContainer)
            {
                m_FanatecHidContainer.CleanUp();
            }
            UtilLogger.Exit();
        }

        private void SetDataContext()
        {
            this.DataContext = new { 
                MyDevice          = m_device, 
                MyDeviceUsbPedals = m_deviceUsbPedals, 
                MySidePanel       = m_sidepanel 
            };
        }

        #endregion BaseWindow

        /****************************************************************/
        /*          PRIVATE helper functions                            */
        /****************************************************************/

        #region PRIVATE helper functions

        /* Check if the last (recent) visible main content can be accessed after device removal or device arrival.*/
        private void DeviceDisplayCheckAndSet()
        {
            if ((null == m_device) && (null == m_deviceUsbPedals) && (null == m_deviceUsbShifter) && (null == m_deviceUsbHandbrake))
            {
                /* Display "no device connected" content if no device found and
                   there shall be no generic (MAC) usb WiiU Steering Wheel connected in parallel. */
                if (false == m_deviceUsbSteeringWheelConnected)
                {
                    PrivateNoDeviceContentShow(false);
                }
                else
                {
                    /* Generic (MAC) usb WiiU Steering Wheel detected >> display content of common settings (update page) */
                    btnUpdate_Click(btnUpdate, null);
                }
            }
            m_sidepanel.SetVisibilities();
            m_sidepanel.ShowFWUpdateHintCheck();            
        }

        /* Instructions for several connected devices (depending on device type: Wheel Base, USB Pedals, USB Shifter, USB Handbrake) */
        private void DeviceDuplicateCheck(FS_FLAGS_DEVICE_ARRIVAL flags)
        {
            /* Multile wheels connected */
            if (flags.IsDeviceWheelDuplicate)
            {
                // The else-if chain shows at most one warning per event, and a duplicate wheel
                // takes precedence. Every change event rescans the whole list, so the warning
                // appears again on each change for as long as both devices stay connected.
                MessageBox.Show("Multiple Wheel Base have been detected. \n\n" +
                                "NOTE: Only a single Wheel Base at a time will be displayed.\n",
                                "FendaTor", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            /* Multiple pedals via USB adapter connected */
            else
            if (flags.IsDeviceUsbPedalsDuplicate)
            {
                string strMsg;
                strMsg  = ("Multiple Pedals via USB have been detected.\n\n");
                strMsg += ("▪ To update and change the mode of a single USB Adapter only, please unplug now the USB Adapter that you do NOT intend to update and continue with the Firmware Manager.\n\n");
                strMsg += ("▪ To update and change the mode of multiple USB Adapters, you can continue now in the Firmware Manager.\n\n");
                strMsg += ("Open Firmware Manager now?\n");
                var messageBoxResult = MessageBox.Show(strMsg, "FendaTor", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (MessageBoxResult.Yes == messageBoxResult)
                {
                    Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "IsManualUpdateEnableOnStartup", 1, RegistryValueKind.DWord);
                    Util.FirmwareManagerLaunch();
                    // This ends the process at once rather than closing the window. The registry
                    // value is written first so the firmware manager can read it on its start.
                    Environment.Exit(0);
                }
            }
            /* Multiple shifter/handbrake USB adapter connected */
            else
            if (flags.IsDeviceUsbShifterDuplicate || flags.IsDeviceUsbHandbrakeDuplicate)
            {
                string strDeviceName = flags.IsDeviceUsbShifterDuplicate ? "Shifter" : "Handbrake";
                string strMsg;
                strMsg  = ("Multiple USB Adapters have been detected in " + strDeviceName + " Mode\n\n");
                strMsg += ("▪ To update and change the mode of a single USB Adapter only, please unplug now the USB Adapter that you do NOT intend to update and continue with the Firmware Manager.\n\n");
                strMsg += ("▪ To update and change the mode of multiple USB Adapters, you can continue now in the Firmware Manager.\n\n");
                strMsg += ("Open Firmware Manager now?\n");
                var messageBoxResult = MessageBox.Show(strMsg, "FendaTor", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (MessageBoxResult.Yes == messageBoxResult)
                {
                    Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "IsManualUpdateEnableOnStartup", 1, RegistryValueKind.DWord);
                    Util.FirmwareManagerLaunch();
                    Environment.Exit(0);
                }
            }
        }

        /* Attempt unstick the Wheel Base from its stuck in update mode problem */
        private void StuckUpdateModeCheck(FS_FLAGS_DEVICE_ARRIVAL flags)
        {
            /* Already running */
            if (Util.UtilProcessFind("FirmwareUpdaterEufe"))
            {
                UtilLogger.Log("MainWindow::StuckUpdateModeCheck FirmwareUpdaterEufe already running...");
                return;
            }           

            // Reached only when no updater process is running, so this path never starts the
            // updater twice.
            if (flags.IsDeviceWheelModeUpdate)
            {
                MessageBox.Show("Wheel Base is currently in UPDATE MODE.\n\n" +
                                "Firmware update will now be made in order for the Wheel Base to work properly.\n",
                                "FendaTor", MessageBoxButton.OK, MessageBoxImage.Warning);

                /* This will bring wheelbase back to normal operation mode */
                Util.EufeUpdaterStart(1, true);
            }
        }

        /* Callback for obtaining device arrival/removal. */
        private void ListDevice_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FS_FLAGS_DEVICE_ARRIVAL flags = new FS_FLAGS_DEVICE_ARRIVAL();

            /* Check device arrival */
            PrivateDeviceArrivalHandler(ref flags);

            /* Check device removal */
            PrivateDeviceRemovalHandler();

            /* Additional specific device initializings (such as device has been created). */
            if (true == flags.IsDeviceWheelCreated)
            {
                // If the filter driver is not ready, the created flag is cleared so the variant
                // updates below do not run on an uninitialised wheel. The arrival scan runs again
                // but does not recreate the wheel, because m_device is still set. Flags it already
                // set stay true.
                if (FilterDriverSanityCheck())
                {
                    /* Filter driver error state, device is still not available for CPL usage. */
                    flags.IsDeviceWheelCreated = false;

                    /* Re-do device arrival checks. */
                    PrivateDeviceArrivalHandler(ref flags);
                }

                if (OldWheelsCheck())
                {
                    /* Connected Wheel cannot be controlled by FCP, device will not be created */
                    flags.IsDeviceWheelCreated = false;
                }
                else
                {
                    if (flags.IsDeviceWheelCreated)
                    {
                        m_sidepanel.CopyWheelBaseFirmwareInformation();
                        m_device.SteeringWheelVariantUpdate();
                        m_device.PedalsVariantUpdate(false, false);
                    }
                }
            }

            if (true == flags.IsDeviceUsbPedalsCreated)
            {
                /* USB pedals adapter connected. */
                m_deviceUsbPedals.PedalsVariantUpdate(true, m_deviceUsbPedals.Sdk.IsUsbPedalsViaAdapter);
                m_sidepanel.CopyUsbPedalsFirmwareInformation();
            }

            if (true == flags.IsDeviceUsbShifterCreated)
            {
                /* USB shifter adapter connected. */
                m_sidepanel.CopyUsbShifterFirmwareInformation();
            }

            if (true == flags.IsDeviceUsbHandbrakeCreated)
            {
                /* USB handbrake adapter connected. */
                m_deviceUsbHandbrake.HandbrakeVariantUpdate();
                m_sidepanel.CopyUsbHandbrakeFirmwareInformation();
            }

            // Also check wheel is in usb mode - if in xbox or playstation mode, then we want to show the warning message.
            if (true == flags.IsDeviceWheelModePlayStation)
            {
                ReSetHighlights();
                m_sidepanel.IsWheelBaseHighlight = true;
                // Call function in base window to replace main content.
                this.MainContent.Content = m_pageNoDevice;
                ((pageNoDevice)m_pageNoDevice).ModePsDeviceWarningSet();
            }
            else
            if (true == flags.IsDeviceWheelModeXbox)
            {
                ReSetHighlights();
                m_sidepanel.IsWheelBaseHighlight = true;
                // Call function in base window to replace main content.
                this.MainContent.Content = m_pageNoDevice;
                ((pageNoDevice)m_pageNoDevice).ModeXboDeviceWarningSet();
            }
            else
            {
                ((pageNoDevice)m_pageNoDevice).NoDeviceWarningSet("");
            }

            /* Determine, which main content page to set up if applicable. */
            if ((false == flags.IsDeviceWheelModeXbox) && (false == flags.IsDeviceWheelModePlayStation))
            {
                PrivateDeviceWheelContentShow();
            }

            // USB device pages replace the wheel page only when no wheel was created in this
            // event. When several are present the order is pedals, then shifter, then handbrake,
            // because of the else-if chain.
            if ((true == flags.IsDeviceUsbPedalsCreated) && (false == flags.IsDeviceWheelCreated))
            {
                PrivateDevicePedalUsbContentShow();
            }
            else
            if ((true == flags.IsDeviceUsbShifterCreated) && (false == flags.IsDeviceWheelCreated))
            {
                PrivateDeviceShifterUsbContentShow();
            }
            else
            if ((true == flags.IsDeviceUsbHandbrakeCreated) && (false == flags.IsDeviceWheelCreated))
            {
                PrivateDeviceHandbrakeUsbContentShow();
            }

            // Recomputed on every full scan, so it becomes false again once the USB steering wheel
            // is unplugged.
            m_deviceUsbSteeringWheelConnected = flags.IsUsbSteeringWheelConnected;

            /* Check for correct content page */
            DeviceDisplayCheckAndSet();

            // Rebuilt here because the device fields may have been replaced or set to null above.
            // The old DataContext would still point at released devices.
            SetDataContext();

            /* Instructions for several connected devices (depending on device type: Wheel Base, USB Pedals, USB Shifter, USB Handbrake) */
            this.DeviceDuplicateCheck(flags);

            /* Attempt unstick the Wheel Base from its stuck in update mode problem */
            this.StuckUpdateModeCheck(flags);
        }

        /// <summary>
        /// IsPCMode is reset to true on every scan and becomes false if any interface is in
        /// PlayStation or Xbox mode. The branch order matters. Console mode and update mode are
        /// tested before any product id, so such interfaces never fill a device slot. Only one
        /// device of each kind is held. Always returns true.
        /// </summary>
        private bool PrivateDeviceArrivalHandler(ref FS_FLAGS_DEVICE_ARRIVAL flags)
        {
            ((pageNoDevice)m_pageNoDevice).IsPCMode = true;

            /* Iterate all available FCP HID interfaces. */
            foreach(FSHid myFSHid in m_FanatecHidContainer.ListDevice)
            {
                /* Skip Playstation/Xbox mode wheels */
                if ((true == myFSHid.IsModePlayStation) || (true == myFSHid.IsModeXbox))
                {
                    if (true ==  myFSHid.IsModePlayStation)
                    {
                        ((pageNoDevice)m_pageNoDevice).IsPCMode = false;
                        flags.IsDeviceWheelModePlayStation = true;
                    }
                    else
                    if (true == myFSHid.IsModeXbox)
                    {
                        ((pageNoDevice)m_pageNoDevice).IsPCMode = false;
                        flags.IsDeviceWheelModeXbox = true;
                    }
                    UtilLogger.Log("*** ListDevice_CollectionChanged IsModePlayStation OR IsModeXbox skipped!");
                }
                /* FW Update mode */
                else
                if (true == myFSHid.IsUpdateMode)
                {
                    flags.IsDeviceWheelModeUpdate = true;
                    UtilLogger.Log("*** ListDevice_CollectionChanged IsUpdateMode skipped!");
                }
                else 
                if (UtilDevice.ProductIdSkip(myFSHid.ProductId))
                {
                    /* Specifically skipped product ids, such as previous R1 driver packages. */
                    string strPid = "PID_" + (myFSHid.ProductId.ToString("x4"));
                    // The product id is formatted as four lowercase hex digits, for example 4660
                    // becomes "PID_1234".
                    UtilLogger.Log("*** ListDevice_CollectionChanged ProductIdSkip " + strPid);
                }
                /* USB Pedals */
                else
                if (true == UtilDevice.IsProductIdUsbPedals(myFSHid.ProductId))
                {
                    // A second interface counts as a duplicate only if its symbolic link name
                    // differs, compared without regard to case. The same name seen again is the
                    // device already held.
                    UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler DeviceUsbPedals hid:" + myFSHid.SymbolicLinkName);
                    /* Create USB Pedals only if not done so already, otherwise this indicates n+1 device wrong arrival message. */
                    if (null == m_deviceUsbPedals)
                    {
                        PrivateDeviceUsbPedalsCreate(myFSHid);
                        flags.IsDeviceUsbPedalsCreated = true;
                    }
                    else
                    {
                        /* Additional USB Pedals device found, may be a 2 port adapter, but we can at the moment handle only one device. */
                        if (!String.Equals(m_deviceUsbPedals.Hid.SymbolicLinkName, myFSHid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                        {
                            UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler DeviceUsbPedals duplicate!");
                            flags.IsDeviceUsbPedalsDuplicate = true;
                        }
                    }
 
                }
                else
                /* USB Shifter */
                if (true == UtilDevice.IsProductIdUsbShifter(myFSHid.ProductId))
                {
                    UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbShifter hid:" + myFSHid.SymbolicLinkName);
                    /* Create USB shifter only if not done so already, otherwise this indicates n+1 device wrong arrival message. */
                    if (null == m_deviceUsbShifter)
                    {
                        PrivateDeviceUsbShifterCreate(myFSHid);
                        flags.IsDeviceUsbShifterCreated = true;
                    }
                    else
                    {
                        /* Additional USB shifter device found. */
                        if (!String.Equals(m_deviceUsbShifter.Hid.SymbolicLinkName, myFSHid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                        {
                            UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbShifter duplicate!");
                            flags.IsDeviceUsbShifterDuplicate = true;
                        }
                    }
                }
                else
                /* USB Handbrake */
                if (true == UtilDevice.IsProductIdUsbHandbrake(myFSHid.ProductId))
                {
                    UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbHanbrake hid:" + myFSHid.SymbolicLinkName);
                    /* Create USB handbrake only if not done so already, otherwise this indicates n+1 device wrong arrival message. */
                    if (null == m_deviceUsbHandbrake)
                    {
                        PrivateDeviceUsbHandbrakeCreate(myFSHid);
                        flags.IsDeviceUsbHandbrakeCreated = true;
                    }
                    else
                    {
                        /* Additional Handbrake device found. */
                        if (!String.Equals(m_deviceUsbHandbrake.Hid.SymbolicLinkName, myFSHid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                        {
                            UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceUsbHanbrake duplicate!");
                            flags.IsDeviceUsbHandbrakeDuplicate = true;
                        }
                    }
                }
                else 
                /* Wheel Base */
                if (true == UtilDevice.IsProductIdWheel(myFSHid.ProductId))
                {
                    UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler DeviceWheel hid:" + myFSHid.SymbolicLinkName);
                    /* Create wheel only if not done so already, otherwise this indicates n+1 device wrong arrival message. */
                    if (null == m_device)
                    {
                        PrivateDeviceWheelCreate(myFSHid);
                        flags.IsDeviceWheelCreated = true;
                    }
                    else
                    {
                        /* Additional Wheel Base device found. */
                        if (!String.Equals(m_device.Hid.SymbolicLinkName, myFSHid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                        {
                            UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler m_deviceWheel duplicate!");
                            flags.IsDeviceWheelDuplicate = true;
                        }
                    }
                }
                else
                /* USB Steering Wheel (Wii U compatibility mode) */
                if (true == UtilDevice.IsProductIdUsbSteeringWheel(myFSHid.ProductId))
                {
                    UtilLogger.Log("++++++++++++++++++ PrivateDeviceArrivalHandler UsbSteeringWheel hid:" + myFSHid.SymbolicLinkName);
                    flags.IsUsbSteeringWheelConnected = true;
                }
            }

            return true;
        }

        /* Check if any devices are removed */
        private bool PrivateDeviceRemovalHandler()
        {
            Boolean wheelFound = false;
            Boolean usbpedalsFound = false;
            Boolean usbShifterFound = false;
            Boolean usbHandbrakeFound = false;

            foreach (var hidinfo in m_FanatecHidContainer.ListDevice)
            {
                if ((null != m_device) && String.Equals(hidinfo.SymbolicLinkName, m_device.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                {
                    wheelFound = true;
                }

                if ((null != m_deviceUsbPedals) && String.Equals(hidinfo.SymbolicLinkName, m_deviceUsbPedals.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                {
                    usbpedalsFound = true;
                }

                if ((null != m_deviceUsbShifter) && String.Equals(hidinfo.SymbolicLinkName, m_deviceUsbShifter.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                {
                    usbShifterFound = true;
                }

                if ((null != m_deviceUsbHandbrake) && String.Equals(hidinfo.SymbolicLinkName, m_deviceUsbHandbrake.Hid.SymbolicLinkName, StringComparison.OrdinalIgnoreCase))
                {
                    usbHandbrakeFound = true;
                }
            }

            // A slot is released when its link name is no longer in the list. An empty list
            // releases every slot.
            if ((null != m_device) && (false == wheelFound))
            {
                UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceWheel hid:" + m_device.Hid.SymbolicLinkName);
                ((pageRim)m_pageRim).PageRimDeleteButtonHighlights();

                // This device is not available anymore.
                this.PrivateDeviceWheelRelease();
            }

            if ((null != m_deviceUsbPedals) && (false == usbpedalsFound))
            {
                UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceUsbPedals hid:" + m_deviceUsbPedals.Hid.SymbolicLinkName);

                // This device is not available anymore.
                this.PrivateDeviceUsbPedalsRelease();
            }

            if ((null != m_deviceUsbShifter) && (false == usbShifterFound))
            {
                UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceUsbShifter hid:" + m_deviceUsbShifter.Hid.SymbolicLinkName);

                // This device is not available anymore.
                this.PrivateDeviceUsbShifterRelease();
            }

            if ((null != m_deviceUsbHandbrake) && (false == usbHandbrakeFound))
            {
                UtilLogger.Log("---------------------- PrivateDeviceRemovalHandler DeviceUsbHandbrake hid:" + m_deviceUsbHandbrake.Hid.SymbolicLinkName);

                // This device is not available anymore.
                this.PrivateDeviceUsbHandbrakeRelease();
            }

            return true;
        }

        /* Wheel Base device has been found, create and initialize object. */
        private void PrivateDeviceWheelCreate(FSHid hid)
        {
            if (null != m_device)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceWheelCreate null != m_device");
                this.PrivateDeviceWheelRelease();
            }

            m_device = new FSDevice(hid);
            m_device.Hid.Col01.DeviceStateChanged += UpdateGuiMainContent;
            // The SDK's first refresh of the flags ran before m_device was set. With a tuning menu
            // its reads refresh them; a base without one is refreshed here once.
            if (null == m_device.Sdk.WheelTuningMenu && null != m_device.Sdk.UIElementsProperties)
            {
                m_device.Sdk.UIElementsProperties.SetPropertiesWheelBase(m_device.Sdk.WheelBaseType, m_device.Sdk.BaseType);
            }

            this.PrivateThreadDeviceSettingsEventBegin();
            this.TimerDeviceSettingsChangeStart();
        }

        /* Wheel Base device removed, clean up object */
        private void PrivateDeviceWheelRelease()
        {
            if (null == m_device)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceWheelRelease null == m_device");
                return;
            }

            /* Stop timer and device settings change thread */
            this.TimerDeviceSettingsChangeStop();
            // Must run while m_device is still set. The exit method reads
            // m_device.Sdk.WheelTuningMenu to remove the same page handlers that the begin method
            // chose to add.
            this.PrivateThreadDeviceSettingsEventExit();

            /* Show next available device */
            TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL);

            m_device.Hid.Col01.DeviceStateChanged -= UpdateGuiMainContent;
            m_device.Release();
            m_device = null;
        }

        /* USB Pedals device has been found, create and initialize object. */
        private void PrivateDeviceUsbPedalsCreate(FSHid hid)
        {
            if (null != m_deviceUsbPedals)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceUsbPedalsCreate null != m_deviceUsbPedals");
                this.PrivateDeviceUsbPedalsRelease();
            }

            m_deviceUsbPedals = new FSDevice(hid);
        }

        /* USB Pedals device removed, clean up object */
        private void PrivateDeviceUsbPedalsRelease()
        {
            if (null == m_deviceUsbPedals)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceUsbPedalsRelease null == m_deviceUsbPedals");
                return;
            }

            /* Show next available device */
            TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL);

            m_deviceUsbPedals.Release();
            m_deviceUsbPedals = null;
        }

        /* USB Shifter device has been found, create and initialize object. */
        private void PrivateDeviceUsbShifterCreate(FSHid hid)
        {
            if (null != m_deviceUsbShifter)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceUsbShifterCreate null != m_deviceUsbShifter");
                this.PrivateDeviceUsbShifterRelease();
            }

            m_deviceUsbShifter = new FSDevice(hid);
        }

        /* USB Shifter device removed, clean up object */
        private void PrivateDeviceUsbShifterRelease()
        {
            if (null == m_deviceUsbShifter)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceUsbShifterRelease null == m_deviceUsbShifter");
                return;
            }

            /* Show next available device */
            TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER);

            m_deviceUsbShifter.Release();
            m_deviceUsbShifter = null;
        }

        /* USB Handbrake device has been found, create and initialize object. */
        private void PrivateDeviceUsbHandbrakeCreate(FSHid hid)
        {
            if (null != m_deviceUsbHandbrake)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceUsbHandbrakeCreate null != m_deviceUsbHandbrake");
                this.PrivateDeviceUsbHandbrakeRelease();
            }

            m_deviceUsbHandbrake = new FSDevice(hid);
        }
        
        /* USB Handbrake device removed, clean up object */
        private void PrivateDeviceUsbHandbrakeRelease()
        {
            if (null == m_deviceUsbHandbrake)
            {
                UtilLogger.Log("MainWindow::PrivateDeviceUsbHandbrakeRelease null == m_deviceUsbHandbrake");
                return;
            }

            /* Show next available device */
            TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE);

            m_deviceUsbHandbrake.Release();
            m_deviceUsbHandbrake = null;
        }

        /* Thread for monitoring device settings state change. */
        private void PrivateThreadDeviceSettingsEventBegin()
        {
            m_ThreadDeviceSettingsChangedEvent = new FSThreadDeviceSettingsChangedEvent();
            m_ThreadDeviceSettingsChangedEvent.DeviceWheelSet(m_device);
            m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged += PrivateDeviceSettingsChangedEventHandler;
            m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged += ((pagePedals)m_pagePedals).DeviceSettingsChangedEventhandler;
            m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged += ((pageForceFeedbackTest)m_pageFullForceTest).DeviceSettingsChangedEventhandler;
            /* Devices with Tuning Menu use Rim and Tuning Menu pages, all others the Rim page without Tuning Menu */
            if (null != m_device.Sdk.WheelTuningMenu)
            {
                m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged += ((pageRim)m_pageRim).DeviceSettingsChangedEventhandler;
                m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged += ((pageTuningMenu)m_pageTuningMenu).DeviceSettingsChangedEventhandler;
            }
            else
            {
                m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged += ((pageRimNoTm)m_pageRimNoTm).DeviceSettingsChangedEventhandler;
            }
        }

        private void PrivateThreadDeviceSettingsEventExit()
        {
            if (null == m_ThreadDeviceSettingsChangedEvent)
            {
                return;
            }

            m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= PrivateDeviceSettingsChangedEventHandler;
            m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pagePedals)m_pagePedals).DeviceSettingsChangedEventhandler;
            m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pageForceFeedbackTest)m_pageFullForceTest).DeviceSettingsChangedEventhandler;
            /* Devices with Tuning Menu use Rim and Tuning Menu pages, all others the Rim page without Tuning Menu */
            if (null != m_device.Sdk.WheelTuningMenu)
            {
                m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pageRim)m_pageRim).DeviceSettingsChangedEventhandler;
                m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pageTuningMenu)m_pageTuningMenu).DeviceSettingsChangedEventhandler;
            }
            else
            {
                m_ThreadDeviceSettingsChangedEvent.DeviceSettingsChanged -= ((pageRimNoTm)m_pageRimNoTm).DeviceSettingsChangedEventhandler;
            }

            m_ThreadDeviceSettingsChangedEvent.ExitNow();
            m_ThreadDeviceSettingsChangedEvent.Wait(-1);
            m_ThreadDeviceSettingsChangedEvent.DeviceWheelSet(null);
            m_ThreadDeviceSettingsChangedEvent = null;
        }

        /* Callback for monitoring device settings state change (from base window's wheel base)  */
        private void PrivateDeviceSettingsChangedEventHandler()
        {
            UtilLogger.Log("PrivateDeviceSettingsChangedEventhandler >> ");

            // This runs on the monitoring thread, so only device calls happen here. Page changes
            // are queued to the dispatcher below.
            m_device.Sdk.HasWheelSettingsChanged();
            m_device.DeviceInfoRefresh();

            /* Check for firmware update triggered by current settings */
            if (m_device.Sdk.IsFirmwareUpdateAvailable)
            {
                /* Invoke request to main display thread which does own the main content. All other device types (USB Pedals, USB Shifter,
                   USB handbrake) cannot be switched, thus update notification is solely for the Wheel Base. */
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        if(!m_sidepanel.ShowDriverUpdateHint)
                        {
                            FirmwareUpdateDetected(false);
                        }
                    }));
            }
        }

        /* GUI update main content 
           Note: MainContent.Content = ... is not allowed to be called by separate thread (MyFSThread), error occurs: 
                 "System.InvalidOperationException: The calling thread cannot access this object because a different 
                 thread owns it.". Therefore, we do enforce in MainWindow::UpdateGuiMainContent that the thread 
                 executing the GUI code (MainWindow) is the currently owning thread to set up MainContent.Content page */
        public void UpdateGuiMainContent()
        {
            if (null != m_device)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    // Checked again inside the queued action. The wheel may be released between
                    // the queueing and the run on the dispatcher.
                    if (null == m_device)
                    {
                        return;
                    }
                    
                    // A hidden pedals or shifter entry is revealed and saved as visible the first
                    // time input is seen. After that the visibility flag is true, so this check
                    // does not fire again.
                    if (false == m_sidepanel.WbPedalsVisibility)
                    {
                        if (true == m_device.IsPedalPressedHeurisitic())
                        {
                            m_sidepanel.SavePedalsVisibilityDefault(true);
                            PrivateDevicePedalContentShow();
                        }
                    }

                    if (false == m_sidepanel.WbShifterVisibility)
                    {
                        if (true == m_device.IsShifterInputSet())
                        {
                            m_sidepanel.SaveShifterVisibilityDefault(true);
                            MainContentShifterSet();
                        }
                    }

                    // If the shifter or pedals entry becomes hidden while its page is shown, the
                    // view falls back to the wheel base page.
                    if (true == m_sidepanel.IsShifterHighlight)
                    {
                        if (false == m_sidepanel.WbShifterVisibility)
                        {
                            m_sidepanel.IsShifterHighlight = false;
                            PrivateDeviceWheelContentShow();
                        }
                    }
                    
                    if (true == m_sidepanel.IsPedalsHighlight)
                    {
                        if (false == m_sidepanel.WbPedalsVisibility)
                        {
                            m_sidepanel.IsPedalsHighlight = false;
                            PrivateDeviceWheelContentShow();
                        }
                    }
                    
                    this.UpdateLayout();

                }));
            }
        }

        private void PrivateNoDeviceContentShow(Boolean checkForUpdate)
        {
            // Only the startup call passes true. Later calls from DeviceDisplayCheckAndSet pass
            // false, so a driver update button that the update check has enabled stays enabled.
            if(checkForUpdate)
            {
                this.btnDriverUpdatePrompt.IsEnabled = false;
            }
            this.pnlSideButtons.IsEnabled = false;
            this.pnlSideButtons.Opacity = 0.3;  /* We do this to make it "clear" the buttons are disabled */
            MainContent.Content = m_pageNoDevice;
        }

        private void PrivateDeviceWheelContentShow()
        {
            this.ReSetHighlights();

            this.pnlSideButtons.IsEnabled = true;
            this.pnlSideButtons.Opacity = 1.0; 

            m_sidepanel.IsWheelBaseHighlight = true;

            if (null == m_device)
            {
                this.TopAvailableDeviceHighlightSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL);
                return;
            }

            ((pageNoDevice)m_pageNoDevice).IsDeviceInit = false;
            MainContent.Content = m_pageWheelBase;

            // Opening the wheel page enables the device controls before its information is
            // refreshed.
            m_device.Sdk.IsControlsEnabled = true;

            /* Update certain device information */
            m_device.DeviceInfoRefresh();
            m_device.SetDeviceFamilyWheelBase();
            m_device.SetDeviceFamilySteeringWheel();
            m_device.SetDeviceFamilyPedals();
            m_device.SetDeviceFamilyShifter();
            if (m_device.Sdk.IsFirmwareUpdateAvailable)
            {
                FirmwareUpdateDetected(false);
            }

            /* Request tuning menu data for devices with Tuning Menu */
            Boolean bTorqueMenuInit = false;

            /* First check for TM mode (e.g. if user set mode via wheel base display) */
            m_device.Sdk.TorqueModePreUpdate();

            /* Check for connected rim and High Torque Mode */
            if ((true == m_device.Sdk.IsWheelRimConnected) && (true == m_device.Sdk.IsOnHighTorqueMode) && (null != m_device.Sdk.WheelTuningMenu))
            {
                // Taken together, the three branches call TMDataGet at most once, and they do so
                // whenever a tuning menu exists; bTorqueMenuInit blocks any later branch.
                // TorqueModePreUpdate must come before them so that IsOnHighTorqueMode reflects a
                // mode set on the base itself.
                m_device.Sdk.WheelTuningMenu.TMDataGet();
                bTorqueMenuInit = true;
            }

            /* Check for connected rim and normal mode */
            if ((true == m_device.Sdk.IsWheelRimConnected) && (false == bTorqueMenuInit) && (null != m_device.Sdk.WheelTuningMenu))
            {
                m_device.Sdk.WheelTuningMenu.TMDataGet();
                bTorqueMenuInit = true;
            }
        
            /* No rim and normal mode */
            if ((false == m_device.Sdk.IsWheelRimConnected) && (false == bTorqueMenuInit) && (null != m_device.Sdk.WheelTuningMenu))
            {
                m_device.Sdk.WheelTuningMenu.TMDataGet();
                bTorqueMenuInit = true;
            }
        }

        private void PrivateDevicePedalUsbContentShow()
        {
            this.ReSetHighlights();
            MainContent.Content = m_pagePedalsUsb;
            m_sidepanel.IsUsbPedalsHighlight = true;

            this.pnlSideButtons.IsEnabled = true;
            this.pnlSideButtons.Opacity = 1.0;

            m_deviceUsbPedals.DeviceInfoRefresh();

            /* Fill in family type pedals */
            m_deviceUsbPedals.SetDeviceFamilyUsbPedals();

            /* Update information label with firmware update information */
            if (m_deviceUsbPedals.Sdk.IsFirmwareUpdateAvailable)
            {
                FirmwareUpdateDetected(true);
            }
        }

        private void PrivateDevicePedalContentShow()
        {
            this.ReSetHighlights();
            MainContent.Content = m_pagePedals;
            m_sidepanel.IsPedalsHighlight = true;

            this.pnlSideButtons.IsEnabled = true;
            this.pnlSideButtons.Opacity = 1.0;
        }

        private void PrivateDeviceShifterUsbContentShow()
        {
            this.ReSetHighlights();
            MainContent.Content = m_pageShifterUsb;
            m_sidepanel.IsUsbShifterHighlight = true;

            this.pnlSideButtons.IsEnabled = true;
            this.pnlSideButtons.Opacity = 1.0;

            m_deviceUsbShifter.DeviceInfoRefresh();

            /* Fill in family type Shifter */
            m_deviceUsbShifter.SetDeviceFamilyShifter();
        }

        private void PrivateDeviceHandbrakeUsbContentShow()
        {
            this.ReSetHighlights();
            MainContent.Content = m_pageHandbrakeUsb;
            m_sidepanel.IsUsbHandbrakeHighlight = true;

            this.pnlSideButtons.IsEnabled = true;
            this.pnlSideButtons.Opacity = 1.0;

            m_deviceUsbHandbrake.DeviceInfoRefresh();
        }

        /* Device firmware pending update, show update content - only if driver update hint has NOT been displayed and notification not yet seen */
        private void FirmwareUpdateDetected(Boolean isUsbPedals)
        {
            // The redirect to the update page happens at most once, while isFWNotificationSeen
            // stays true on the side panel. Later detections only leave the hint in place.
            if (!m_sidepanel.ShowDriverUpdateHint)
            {
                if(!m_sidepanel.isFWNotificationSeen)
                {
                    m_sidepanel.isFWNotificationSeen = true;
                    this.ReSetHighlights();
                    MainContent.Content = m_pageUpdate;
                    m_sidepanel.IsFirmwareUpdatHighlight = true;
                }
            }
        }

        /* Re-set certain visibilities and highlights, invoked when device arrives/removed, device settings changed event (for certain devices on each changed). */
        private void ReSetHighlights()
        {
            // Every page switch clears all highlights and then sets one, so at most one side entry
            // is highlighted.
            m_sidepanel.IsWheelBaseHighlight = false;
            m_sidepanel.IsSteeringWheelHighlight = false;
            m_sidepanel.IsPedalsHighlight = false;
            m_sidepanel.IsShifterHighlight = false;
            m_sidepanel.IsUsbPedalsHighlight = false;
            m_sidepanel.IsUsbShifterHighlight = false;
            m_sidepanel.IsUsbHandbrakeHighlight = false;
            m_sidepanel.IsForceFeedbackTestHighlight = false;
            m_sidepanel.IsTuningMenuHighlight = false;
            m_sidepanel.IsFirmwareUpdatHighlight = false;
            m_sidepanel.IsLinksHighlight = false;
            m_sidepanel.IsSettingsHighlight = false;
            m_sidepanel.IsHelpHighlight = false;
        }

        /* If a device has been removed:

              shifter/handbrake/pedals removal:
              - Check if active view is currently device which shall be removed.
              - If active view is not the device which shall be removed, stop (do nothing)

            - Otherwise highlight and display the next available device in order Wheel Base, USB Pedals, USB Shifter, USB Handbrake.
            - If all devices have been exhausted, do nothing.
            */
        public void TopAvailableDeviceHighlightSet(UInt32 DeviceTypeRemoved)
        {
            if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER == DeviceTypeRemoved) && (false == m_sidepanel.IsUsbShifterHighlight))
            {
                return; /* Not the active device, keep nothing changes. */
	        }
            if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE == DeviceTypeRemoved) && (false == m_sidepanel.IsUsbHandbrakeHighlight))
            {
                return; /* Not the active device, keep nothing changes. */
            }
            if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL == DeviceTypeRemoved) && (false == m_sidepanel.IsUsbPedalsHighlight))
            {
                return; /* Not the active device, keep nothing changes. */
            }

            // The slot of the removed device is still filled when this runs, because each Release
            // method calls here before setting its field to null. The type checks skip that device
            // so it is never chosen as the next page.
            if ((null != m_device) && (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL != DeviceTypeRemoved))
            {
                this.ReSetHighlights();
                m_sidepanel.IsWheelBaseHighlight = true;
                MainContent.Content = m_pageWheelBase;
                return;
            }

            /* Wheelbase not there, bring UsbPedals to focus */
            if ((null != m_deviceUsbPedals) && (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL != DeviceTypeRemoved))
            {
                this.ReSetHighlights();
                m_sidepanel.IsUsbPedalsHighlight = true;
                MainContent.Content = m_pagePedalsUsb;
                return;
            }

            /* Wheelbase and UsbPedals not there, bring UsbShifter to focus */
            if ((null != m_deviceUsbShifter) && (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER != DeviceTypeRemoved))
            {
                this.ReSetHighlights();
                m_sidepanel.IsUsbShifterHighlight = true;
                MainContent.Content = m_pageShifterUsb;
                return;
            }

            /* All the rest is not there, UsbHandbrake - if available. */
            if ((null != m_deviceUsbHandbrake) && (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE != DeviceTypeRemoved))
            {
                this.ReSetHighlights();
                m_sidepanel.IsUsbHandbrakeHighlight = true;
                MainContent.Content = m_pageHandbrakeUsb;
            }
        }

        #endregion PRIVATE helper functions

        /******************************************************************/
        /*            PUBLIC sidepanel buttons Click handler              */
        /******************************************************************/

        #region PUBLIC sidepanel buttons Click handler

        private void btnWheelBase_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsWheelBaseHighlight = true;

            // The missing-wheel hint is set only when some USB device is attached. Otherwise the
            // page shows its plain no-device state.
            if ((null != m_deviceUsbPedals) || (null != m_deviceUsbShifter) || (null != m_deviceUsbHandbrake))
            {
                if (null == m_device)
                {
                    /* Hint to remind that Wheelbase is disconnected */
                    ((pageNoDevice)m_pageNoDevice).WarningNoWbSet();
                }
            }

            MainContent.Content = (null == m_device) ? m_pageNoDevice : m_pageWheelBase;
        }

        private void btnSteeringWheelMouse_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsSteeringWheelHighlight = true;

            // Without a wheel, the highlight moves but the shown page stays as it is.
            if (null == m_device)
            {
				return;
			}

            /* Devices with Tuning Menu need special page */
            if (null != m_device.Sdk.WheelTuningMenu)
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
            this.ReSetHighlights();
            m_sidepanel.IsPedalsHighlight = true;
            MainContent.Content = m_pagePedals;
        }

        public void MainContentShifterSet()
        {
            this.ReSetHighlights();
            m_sidepanel.IsShifterHighlight = true;
            MainContent.Content = m_pageShifter;
        }

        private void btnShifter_Click(object sender, RoutedEventArgs e)
        {
            MainContentShifterSet();
        }

        private void btnPedalsUsb_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsUsbPedalsHighlight = true;
            PrivateDevicePedalUsbContentShow();
            MainContent.Content = m_pagePedalsUsb;
        }

        private void btnShifterUsb_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsUsbShifterHighlight = true;
            PrivateDeviceShifterUsbContentShow();
            MainContent.Content = m_pageShifterUsb;
        }

        private void btnHandbrakeUsb_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsUsbHandbrakeHighlight = true;
            PrivateDeviceHandbrakeUsbContentShow();
            MainContent.Content = m_pageHandbrakeUsb;
        }

        private void btnFullForceTest_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsForceFeedbackTestHighlight = true;
            MainContent.Content = m_pageFullForceTest;
        }

        private void btnTuning_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsTuningMenuHighlight = true;
            MainContent.Content = m_pageTuningMenu;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsFirmwareUpdatHighlight = true;
            MainContent.Content = m_pageUpdate;
        }

        private void btnUpdatePrompt_Click(object sender, RoutedEventArgs e)
        {
            btnUpdate_Click(btnUpdate, null);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsLinksHighlight = true;
            MainContent.Content = m_pageLinks;
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsSettingsHighlight = true;
            MainContent.Content = m_pageSettings;
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            this.ReSetHighlights();
            m_sidepanel.IsHelpHighlight = true;
            MainContent.Content = m_pageHelp;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion PUBLIC sidepanel buttons Click handler

        /******************************************************************/
        /*           PUBLIC Other button Click handler                    */
        /******************************************************************/

        #region PUBLIC Other button Click handler

        private void stpHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove returns only after the mouse button is released, so the position saved
            // below is the final one after the drag.
            DragMove();

            Settings.Default.StartPosLeft = this.Left;
            Settings.Default.StartPosTop = this.Top;
            Settings.Default.Save();
        }

        private void btnDriverUpdatePrompt_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(MainWindow.m_WebUpdate.LinkToZip);
        }

        private void btnUpdateCheckFailed_Click(object sender, RoutedEventArgs e)
        {
            if (true == this.chkDoNotShowUpdateFailedAgain.IsChecked)
            {
                Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "DoNotShowUpdateFailedAgain", 1, RegistryValueKind.DWord);
            }
            else
            {
                Util.RegistryValueSet(@"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel", "DoNotShowUpdateFailedAgain", 0, RegistryValueKind.DWord);
            }

            this.ppuUpdateCheckFailed.Visibility = Visibility.Collapsed;

            // Controls are enabled again in the same variant that the failure handler chose, based
            // on which devices are present at the time of the click.
            if ((null != MainWindow.m_device) || (null != MainWindow.m_deviceUsbPedals))
            {
                m_sidepanel.EnableControls();
            }
            else
            {
                m_sidepanel.EnableControlsNoDevice();
            }
        }

        private void btnLaunchBrowser_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.UseShellExecute = true;
            // The URL comes from the button's CommandParameter. Shell execution opens it with the
            // default handler, and a failure to start is ignored.
            process.StartInfo.FileName = (sender as Button).CommandParameter.ToString();

            try
            {
                process.Start();
            }
            catch (Exception)
            {
            }
        }

        #endregion PUBLIC Other button Click handler

        /******************************************************************/
        /*              PUBLIC Driver version checks Callbacks            */
        /******************************************************************/

        #region PUBLIC Driver version checks Callbacks

        /* Newer driver version found. */
        void WebUpdate_DriverUpdateDetected()
        {
            // Invoke blocks the calling thread until the dispatcher has run the delegate at
            // Background priority.
            UtilLogger.Log("!!! WebUpdate_DriverUpdateDetected !!!");

            /* Own GUI thread to focus settings tab and warning sign */
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate
            {
                /* If device is connected then focus Settings tab */
                if ((null != MainWindow.m_device) || (null != MainWindow.m_deviceUsbPedals))
                {
                    this.ReSetHighlights();
                    MainContent.Content = m_pageSettings;
                    m_sidepanel.IsSettingsHighlight = true;
                }

                /* Make driver update prompt button clickable */
                this.btnDriverUpdatePrompt.IsEnabled = true;
            }));
        }

        /* Check failed indicator */
        void WebUpdate_DriverUpdateCheckFailed()
        {
            /* Own GUI thread to disable sidebuttons and access thread */
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate
            {
                /* If device is connected then disable device specific GUI things, then display warning */
                if ((null != MainWindow.m_device) || (null != MainWindow.m_deviceUsbPedals))
                {
                    m_sidepanel.DisableControls();
                }
                else
                {
                    m_sidepanel.DisableControlsNoDevice();
                }

                this.ppuUpdateCheckFailed.Visibility = Visibility.Visible;
            }));
        }

        #endregion PUBLIC Driver version checks Callbacks

        /******************************************************************/
        /*                   PRIVATE help functions                       */
        /******************************************************************/

        #region PRIVATE help functions

        private void PageHelpClickDelegateCreate()
        {
            /* Help link callback setup */
            ((pageRim)m_pageRim).PageHelpLinkClick += new DelegatePageHelpEventLinkClick(btnHelp_Click);
            ((pageRimNoTm)m_pageRimNoTm).PageHelpLinkClick += new DelegatePageHelpEventLinkClick(btnHelp_Click);
            ((pageNoDevice)m_pageNoDevice).PageHelpLinkClick += new DelegatePageHelpEventLinkClick(btnHelp_Click);
            ((pageForceFeedbackTest)m_pageFullForceTest).PageHelpLinkClick += new DelegatePageHelpEventLinkClick(btnHelp_Click);
        }

        /// <summary>
        /// A new delegate instance can be removed because delegates compare equal by target and
        /// method.
        /// </summary>
        private void PageHelpClickDelegateRemove()
        {
            ((pageRim)m_pageRim).PageHelpLinkClick -= new DelegatePageHelpEventLinkClick(btnHelp_Click);
            ((pageRimNoTm)m_pageRimNoTm).PageHelpLinkClick -= new DelegatePageHelpEventLinkClick(btnHelp_Click);
            ((pageNoDevice)m_pageNoDevice).PageHelpLinkClick -= new DelegatePageHelpEventLinkClick(btnHelp_Click);
            ((pageForceFeedbackTest)m_pageFullForceTest).PageHelpLinkClick -= new DelegatePageHelpEventLinkClick(btnHelp_Click);
        }

        /* Check for device which has not been initialized within the FSHidClass, e.g. when no suitable/driver filter is installed. */
        private bool FilterDriverSanityCheck()
        {
            /* Default state - no device created or found. */
            if (null == m_device)
            {
                return false;
            }

            /* Device may have flags which are not available/cannot be set (WheelBaseType.UNINITIALIZED and ProductId=0) */
            if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.UNINITIALIZED == m_device.Sdk.WheelBaseType) ||
                (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.UNKNOWN == m_device.Sdk.WheelBaseType) )
            {
                // The install attempt needs a nonzero product id. With a product id of 0 nothing
                // is tried, but the method still returns true so the wheel is treated as
                // unavailable.
                if (0 != m_device.Sdk.ProductId)
                {       
                    ((pageNoDevice)m_pageNoDevice).IsDeviceInit = true;  /* Tell the CPL "no device" display page that this is an init error. */
                    ((pageNoDevice)m_pageNoDevice).NoDeviceWarningSet("");

                    /* Cannot connect to filter driver, try SoftwareFirstInstall() first (maybe or likely in case of driver de-install problems
                       it did not create the required GUID key. */
                    UtilLogger.Log("MainWindow::FilterDriverSanityCheck cannot connect to filter driver...SoftwareFirstInstallExecute...");
                    if (false == FSHid.SoftwareFirstInstallExecute((int)m_device.Sdk.ProductId))
                    {                        
                        SetupRepairSuggest();
                    }
                }
                return true;
            }

            return false;
        }

        /* Check for unsupported Wheel Bases. */
        private bool OldWheelsCheck()
        {
            /* Default state - no device created or found. */
            if (null == m_device)
            {
                return false;
            }

            // && binds tighter than ||, so this reads as (PWC <= type <= CSR) or (type > MAX).
            // Both ranges count as unsupported wheel bases.
            if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.PWC <= m_device.Sdk.WheelBaseType)  && 
                (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSR >= m_device.Sdk.WheelBaseType)  ||
                 WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.MAX  < m_device.Sdk.WheelBaseType)
            {
                /* Connected Wheel cannot be controlled by FCP, device will not be created */
                this.PrivateDeviceWheelRelease();
                UtilLogger.Log("MainWindow::Window_Activated old Wheel Base connected");
                // The dialog is queued rather than shown here, so the arrival handler finishes
                // first. It returns true, and the caller then clears IsDeviceWheelCreated before
                // the modal dialog opens.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        winUnsupportedWheelBase winUnsupportedWheelBase = new winUnsupportedWheelBase();
                        winUnsupportedWheelBase.Owner = this;
                        winUnsupportedWheelBase.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        System.Media.SystemSounds.Exclamation.Play();
                        winUnsupportedWheelBase.ShowDialog();
                    })
                );
                return true;
            }

            return false;
        }

        /* Check for unsupported Pedals via USB and do user prompt */
        private bool OldOrUnsupportedPedalsViaUSBCheck()
        {
            if (null != m_deviceUsbPedals)
            {
                if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.UNKNOWN == m_deviceUsbPedals.Sdk.PedalsType) ||
                    (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.MAX     == m_deviceUsbPedals.Sdk.PedalsType))
                {
                    /* Connected Pedals via USB, cannot be controlled by FCP, device will not be created */
                    this.PrivateDeviceUsbPedalsRelease();
                    UtilLogger.Log("MainWindow::Window_Activated FS_PEDALSTYPE.UNKNOWN || FS_PEDALSTYPE.MAX");
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {
                            MessageBox.Show("Unknown or unsupported pedals via USB is connected. Please contact FANATEC customer support for information.", "FendaTor", MessageBoxButton.OK, MessageBoxImage.Warning);
                        })
                    );
                    return true;
                }
            }

            return false;
        }
        /* Attempt to repair driver by forced de-install and install, then program may close. */
        private void SetupRepairSuggest()
        {
            UtilLogger.Log("MainWindow::SetupRepairSuggest...");

            string strMsg = ("An error has been encountered which prevents the Wheel Base from working properly. When clicking \"OK\" the driver will attempt to repair itself and solve the problem.");
            strMsg += ("\n\nPlease close now FanaLab or any game which is using the Fanatec Wheel before clicking \"OK\".");
            // Cancel leaves the program running. A successful repair ends the process, and a
            // failed one returns and the program continues.
            if (MessageBoxResult.Cancel == MessageBox.Show(strMsg, "FendaTor", MessageBoxButton.OKCancel, MessageBoxImage.Warning))
            {
                return;
            }

            if (Util.DriverPackageRepairViaMsiExecute())
            {
                Environment.Exit(0);
            }
        }

        #endregion PRIVATE help functions
    }
}
