/*
 * Wraps one connected HID device in an observable object that picks product pictures, display
 * margins and family names from what its SDK object reports, so WPF bindings can show the wheel
 * base, rim, pedals, shifter and handbrake. The constructor opens the SDK object, subscribes to
 * input reports and runs DeviceInfoRefresh. DeviceInfoRefresh calls the private image setters in a
 * fixed order and then raises one change notification for all properties. Input callbacks keep the
 * latest DEVICE_STATE in DeviceStateData for the pressed-input checks, and a changed raw USB
 * shifter report can start a fresh refresh. Variant lists with Load and Save methods map
 * user-chosen picture variants to application settings, which the image setters read back; Release
 * undoes the subscriptions and clears the SDK and main pictures.
 */
using WelmeniaJalnerioSdkDll;
using RaldeVex;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace FendaTor
{
    /// <summary>
    /// Setters with backing fields notify bindings one by one, while properties with private auto
    /// setters only reach bindings through the blanket notification at the end of
    /// DeviceInfoRefresh.
    /// </summary>
    public class FSDevice : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The CallerMemberName default would fill in the caller's name, but every setter here
        /// passes its property name as a literal, so renaming a property also means changing that
        /// string.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscriber nothing happens; a fresh args object is built on every call.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Filled by SteeringWheelVariantUpdate; an entry's position in this list is the index that
        /// LoadRimVariant returns, so the order of the Add calls there decides which stored setting
        /// selects which picture.
        /// </summary>
        public ObservableCollection<SteeringWheelVariant> ListSteeringWheelVariant = new ObservableCollection<SteeringWheelVariant>();
        /// <summary>
        /// Filled by PedalsVariantUpdate for pedals on the wheel base, on USB or on a USB adapter;
        /// ids run from 0 upward in list order and are the integers kept by SavePedalsVariant.
        /// </summary>
        public ObservableCollection<DeviceVariant> ListPedalsVariant = new ObservableCollection<DeviceVariant>();
        /// <summary>
        /// Filled by HandbrakeVariantUpdate with two entries, ids 0 and 1, the same values that
        /// LoadHandbrakeVariant and PrivateHandbrakeImageSet read from Variant_Handbrake.
        /// </summary>
        public ObservableCollection<DeviceVariant> ListHandbrakeVariant = new ObservableCollection<DeviceVariant>();
        //
        // the device
        public RaldeVex.FSHid Hid { get; set; }
        //
        // the device sdk
        public FSDeviceSdk Sdk { get; set; }
        //
        // some device data we want to store
        public RaldeVex.Win32.DEVICE_STATE DeviceStateData;
        /// <summary>
        /// Both state buffers are replaced with new DEVICE_STATE objects of the same size argument
        /// each time InputReportEventSubscribe runs.
        /// </summary>
        public RaldeVex.Win32.DEVICE_STATE DeviceStateDataPrev;
        //
        // some images we want to store
        private string m_LogoWheelRim;
        /// <summary>
        /// Backing fields for the notifying picture properties below; the image setters store a
        /// resource's ToString() result in them, and PrivateImagesRemove sets four of them back to
        /// null.
        /// </summary>
        private string m_PicWheelBase;
        private string m_PicWheelRim;
        private string m_PicWheelRimRot;
        private string m_LogoPedals;
        private string m_PicPedals;
        private string m_LogoShifter;
        private string m_PicShifter;
        private string m_PicHandbrake;
        private string m_PicPedalsUsb;
        /// <summary>
        /// Margin backing fields exposed to bindings; the image setters only ever fill the top
        /// component, with values from 0 to 110.
        /// </summary>
        private Thickness m_PicWheelRimReflectionMargin;
        private Thickness m_PicPedalReflectionMargin;
        private Thickness m_PicShifterReflectionMargin;
        private Thickness m_PicHandbrakeReflectionMargin;
        /// <summary>
        /// Written by the pedal image setters: true for the CSPV3, CSLEPLC and CSLEPV2 types, false
        /// for ANALOG, CSLPLCK and CSLEP.
        /// </summary>
        private bool m_HasClutchPedal;

        // specific properties
        public bool isPodiumWheelBase { get; private set;}
        /// <summary>
        /// These flags have private setters and raise no change event; each is written only by the
        /// matching SetDeviceFamily method, which reads the corresponding DeviceFamily string.
        /// </summary>
        public bool isClubSportWheelBase { get; private set;}
        public bool isCSLWheelBase { get; private set;}
        public bool isPodiumSteeringWheel { get; private set;}
        public bool isClubSportSteeringWheel { get; private set; }
        public bool isCSLSteeringWheel { get; private set; }
        public bool isPodiumPedals { get; private set; }
        public bool isClubSportPedals { get; private set; }
        public bool isCSLPedals { get; private set; }
        public bool isPodiumPedalsUsb { get; private set; }
        public bool isClubSportPedalsUsb { get; private set; }
        public bool isCSLPedalsUsb { get; private set; }
        public bool isPodiumShifter { get; private set; }
        public bool isClubSportShifter { get; private set; }
        public bool isCSLShifter { get; private set; }
        /// <summary>
        /// A null family returns before the reset, so flags from an earlier call stay. Otherwise
        /// all three flags are cleared and the first case-sensitive substring match wins, in the
        /// order Podium, ClubSport, CSL. Example: "CSL" sets only isCSLWheelBase, and a string
        /// matching none leaves all three false.
        /// </summary>
        public void SetDeviceFamilyWheelBase()
        {
            if (DeviceFamilyWheelBase == null)
            {
                return;
            }

            isPodiumWheelBase = false;
            isClubSportWheelBase = false;
            isCSLWheelBase = false;
            // Any exception in the checks is logged rather than thrown, leaving whichever flags
            // were set up to that point.
            try
            {
                if (DeviceFamilyWheelBase.Contains("Podium"))
                {
                    isPodiumWheelBase = true;
                }
                else if (DeviceFamilyWheelBase.Contains("ClubSport"))
                {
                    isClubSportWheelBase = true;
                }
                else if (DeviceFamilyWheelBase.Contains("CSL"))
                {
                    isCSLWheelBase = true;
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FSDevice::SetDeviceFamilyWheelBase failed! " + ex.ToString());
            }
        }
        /// <summary>
        /// Same scheme as SetDeviceFamilyWheelBase, driven by DeviceFamilySteeringWheel, which
        /// PrivateSteeringWheelImageSet fills with Podium, ClubSport or CSL.
        /// </summary>
        public void SetDeviceFamilySteeringWheel()
        {
            if (DeviceFamilySteeringWheel == null)
            {
                return;
            }

            isPodiumSteeringWheel = false;
            isClubSportSteeringWheel = false;
            isCSLSteeringWheel = false;
            try
            {
                if (DeviceFamilySteeringWheel.Contains("Podium"))
                {
                    isPodiumSteeringWheel = true;
                }
                else if (DeviceFamilySteeringWheel.Contains("ClubSport"))
                {
                    isClubSportSteeringWheel = true;
                }
                else if (DeviceFamilySteeringWheel.Contains("CSL"))
                {
                    isCSLSteeringWheel = true;
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FSDevice::SetDeviceFamilySteeringWheel failed! " + ex.ToString());
            }
        }
        /// <summary>
        /// Same scheme for DeviceFamilyPedals, which PedalsDeviceFamilySet fills with ClubSport or
        /// CSL.
        /// </summary>
        public void SetDeviceFamilyPedals()
        {
            if (DeviceFamilyPedals == null)
            {
                return;
            }
            
            isPodiumPedals = false;
            isClubSportPedals = false;
            isCSLPedals = false;
            try
            {
                if (DeviceFamilyPedals.Contains("Podium"))
                {
                    isPodiumPedals = true;
                }
                else if (DeviceFamilyPedals.Contains("ClubSport"))
                {
                    isClubSportPedals = true;
                }
                else if (DeviceFamilyPedals.Contains("CSL"))
                {
                    isCSLPedals = true;
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FSDevice::SetDeviceFamilyPedals failed! " + ex.ToString());
            }
        }
        /// <summary>
        /// Same scheme for DeviceFamilyUsbPedals, which PrivateUsbPedalsImageSet sets together with
        /// the USB pedals picture.
        /// </summary>
        public void SetDeviceFamilyUsbPedals()
        {
            if (DeviceFamilyUsbPedals == null)
            {
                return;
            }

            isPodiumPedalsUsb = false;
            isClubSportPedalsUsb = false;
            isCSLPedalsUsb = false;
            try
            {
                if (DeviceFamilyUsbPedals.Contains("Podium"))
                {
                    isPodiumPedalsUsb = true;
                }
                else if (DeviceFamilyUsbPedals.Contains("ClubSport"))
                {
                    isClubSportPedalsUsb = true;
                }
                else if (DeviceFamilyUsbPedals.Contains("CSL"))
                {
                    isCSLPedalsUsb = true;
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FSDevice::SetDeviceFamilyUsbPedals failed! " + ex.ToString());
            }
        }
        /// <summary>
        /// Same scheme for DeviceFamilyShifter; PrivateShifterImageSet only ever writes ClubSport
        /// into it.
        /// </summary>
        public void SetDeviceFamilyShifter()
        {
            if (DeviceFamilyShifter == null)
            {
                return;
            }

            isPodiumShifter = false;
            isClubSportShifter = false;
            isCSLShifter = false;
            try
            {
                if (DeviceFamilyShifter.Contains("Podium"))
                {
                    isPodiumShifter = true;
                }
                else if (DeviceFamilyShifter.Contains("ClubSport"))
                {
                    isClubSportShifter = true;
                }
                else if (DeviceFamilyShifter.Contains("CSL"))
                {
                    isCSLShifter = true;
                }
            }
            catch (Exception ex)
            {
                UtilLogger.Log("FSDevice::SetDeviceFamilyShifter failed! " + ex.ToString());
            }
        }

        public string IconName { get; private set;}       // used for the device description tooltip
        public string LogoWheelBase { get; private set;}  // not used right now!
        public string LogoWheelBaseWhite { get; private set;}  // not used right now!
        public string LogoWheelRim        // not used right now! e.g. a race number
        {
            get
            {
                return m_LogoWheelRim;
            }
            set
            {
                m_LogoWheelRim = value;
                NotifyPropertyChanged("LogoWheelRim");
            }
        }

        /// <summary>
        /// Assigning raises PropertyChanged even when the value is unchanged; the image setters
        /// avoid redundant events by comparing with the current value before they assign.
        /// </summary>
        public string PicWheelBase
        {
            get
            {
                return m_PicWheelBase;
            }
            set
            {
                m_PicWheelBase = value;
                NotifyPropertyChanged("PicWheelBase");
            }
        }
        /// <summary>
        /// The wheel base picture without a rim, chosen alongside PicWheelBase;
        /// PrivateSteeringWheelImageSet shows it as PicWheelRim when no known rim is fitted, which
        /// is why the wheel base pass must run first.
        /// </summary>
        public string PicWheelBaseNoRim { get; private set;}
        public string PicWheelRim
        {
            get
            {
                return m_PicWheelRim;
            }
            set
            {
                m_PicWheelRim = value;
                NotifyPropertyChanged("PicWheelRim");
            }
        }
        /// <summary>
        /// Rotatable rim picture. It equals PicWheelRim for every rim except UHX and UH V2 rims,
        /// which get separate _Rot resources; in the no-rim case it is set to the blank image.
        /// </summary>
        public string PicWheelRimRot
        {
            get
            {
                return m_PicWheelRimRot;
            }
            set
            {
                m_PicWheelRimRot = value;
                NotifyPropertyChanged("PicWheelRimRot");
            }
        }
        public string LogoPedals        // not used right now!
        {
            get
            {
                return m_LogoPedals;
            }
            set
            {
                m_LogoPedals = value;
                NotifyPropertyChanged("LogoPedals");
            }
        }
        public string PicPedals
        {
            get
            {
                return m_PicPedals;
            }
            set
            {
                m_PicPedals = value;
                NotifyPropertyChanged("PicPedals");
            }
        }
        public string LogoShifter        // not used right now!
        {
            get
            {
                return m_LogoShifter;
            }
            set
            {
                m_LogoShifter = value;
                NotifyPropertyChanged("LogoShifter");
            }
        }
        public string PicShifter
        {
            get
            {
                return m_PicShifter;
            }
            set
            {
                m_PicShifter = value;
                NotifyPropertyChanged("PicShifter");
            }
        }
        public string PicHandbrake
        {
            get
            {
                return m_PicHandbrake;
            }
            set
            {
                m_PicHandbrake = value;
                NotifyPropertyChanged("PicHandbrake");
            }
        }
        /// <summary>
        /// Kept apart from PicPedals so that pedals on the wheel base and pedals on USB each keep
        /// their own picture; only PrivateUsbPedalsImageSet writes it.
        /// </summary>
        public string PicPedalsUsb
        {
            get
            {
                return m_PicPedalsUsb;
            }
            set
            {
                m_PicPedalsUsb = value;
                NotifyPropertyChanged("PicPedalsUsb");
            }
        }
        public string DeviceFamilySteeringWheel { get; private set; }       // used for rule set decision whether or not to show SW paddles
        public string DeviceFamilyWheelBase { get; private set; }       // used for rule set decision whether or not to show WT PDD settings
        public string DeviceFamilyPedals { get; private set; }            // used for rule set decision whether or not to show WT ACP settings
        public string DeviceFamilyUsbPedals { get; private set; }         // used for rule set decision whether or not to show WT ACP settings
        public string DeviceFamilyShifter { get; private set; }         // used for rule set decision whether or not to show Shifter LED settings
        /// <summary>
        /// Written only by PrivateHandbrakeImageSet, and always as ClubSport.
        /// </summary>
        public string DeviceFamilyHandbrake { get; private set; }

        /// <summary>
        /// Shared by the wheel base and steering wheel passes. DeviceInfoRefresh runs the rim pass
        /// second, so the rim's value wins whenever the rim picture changes.
        /// </summary>
        public Thickness PicWheelRimReflectionMargin
        {
            get
            {
                return m_PicWheelRimReflectionMargin;
            }
            set
            {
                m_PicWheelRimReflectionMargin = value;
                NotifyPropertyChanged("PicWheelRimReflectionMargin");
            }
        }
        /// <summary>
        /// Shared by the wheel base and USB pedal passes. With both connected, the USB pass runs
        /// later and overrides this value when its own picture changes.
        /// </summary>
        public Thickness PicPedalReflectionMargin
        {
            get
            {
                return m_PicPedalReflectionMargin;
            }
            set
            {
                m_PicPedalReflectionMargin = value;
                NotifyPropertyChanged("PicPedalReflectionMargin");
            }
        }
        public Thickness PicShifterReflectionMargin
        {
            get
            {
                return m_PicShifterReflectionMargin;
            }
            set
            {
                m_PicShifterReflectionMargin = value;
                NotifyPropertyChanged("PicShifterReflectionMargin");
            }
        }
        public Thickness PicHandbrakeReflectionMargin
        {
            get
            {
                return m_PicHandbrakeReflectionMargin;
            }
            set
            {
                m_PicHandbrakeReflectionMargin = value;
                NotifyPropertyChanged("PicHandbrakeReflectionMargin");
            }
        }

        /// <summary>
        /// Written by both pedal passes, so the last pass whose picture changed decides the value.
        /// </summary>
        public bool HasClutchPedal
        {
            get
            {
                return m_HasClutchPedal;
            }
            set
            {
                m_HasClutchPedal = value;
                NotifyPropertyChanged("HasClutchPedal");
            }
        }

        /// <summary>
        /// Order matters here. Sdk must exist before InputReportEventSubscribe reads
        /// Sdk.DeviceType, and the subscriptions start before DeviceInfoRefresh. With a null device
        /// nothing is set, Hid and Sdk stay null, and a later Release call returns at once.
        /// </summary>
        public FSDevice(RaldeVex.FSHid device)
        {
            if (device != null)
            {
                Hid = device;
                // The SDK object is opened by the HID device's symbolic link name, which ties both
                // objects to the same physical device.
                Sdk = new FSDeviceSdk(device.SymbolicLinkName);
                InputReportEventSubscribe();
                DeviceInfoRefresh();
            }
        }
        /// <summary>
        /// Tears down in reverse order. It unsubscribes first, because InputReportEventUnsubscribe
        /// reads Sdk.DeviceType. It then releases the SDK and nulls it, so a second Release returns
        /// early. Last, it clears the main pictures.
        /// </summary>
        public void Release()
        {
            if (Sdk == null)
            {
                return;
            }
            InputReportEventUnsubscribe();
            UtilLogger.Log("FSDevice::Release SDK");
            Sdk.DeviceRelease();
            Sdk = null;
            PrivateImagesRemove();
        }
        /// <summary>
        /// Rebuilds pictures, margins and family names from the SDK flags. The wheel base pass runs
        /// before the steering wheel pass because the no-rim fallback reads PicWheelBaseNoRim. With
        /// a wheel base present, the shifter and pedal passes run too. USB pedals, shifter and
        /// handbrake have their own blocks, so the shifter pass can run twice; the second call
        /// returns early on an unchanged picture.
        /// </summary>
        public void DeviceInfoRefresh()
        {
            if (Sdk == null)
            {
                UtilLogger.Log("FSDevice::DeviceInfoRefresh null == Sdk");
                return;
            }
            if (Sdk.IsWheelBaseConnected)
            {
                PrivateWheelBaseImageSet();
                PrivateSteeringWheelImageSet();
                PrivateShifterImageSet();           // CRS button board for UHX
                PrivatePedalsImageSet();
                PedalsDeviceFamilySet();
            }

            if (Sdk.IsPedalsConnectedViaUsb)
            {
                PrivateUsbPedalsImageSet();
            }

            if (Sdk.IsShifterConnectedViaUsb)
            {
                PrivateShifterImageSet();
            }

            if (Sdk.IsHandbrakeConnectedViaUsb)
            {
                PrivateHandbrakeImageSet();
            }
            // The side panel call runs after the passes, whether or not any device flag was set.
            MainWindow.m_sidepanel.CopyProductPictures();
            // An empty property name tells WPF bindings that all properties changed. This is the
            // only notification for the private-set properties such as IconName, PicWheelBaseNoRim
            // and the DeviceFamily strings.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }
        /// <summary>
        /// Resets both state buffers, then wires handlers by device type. Wheels get a raw handler
        /// on ColFF, and its report loop starts if that collection exists. USB shifters get a raw
        /// handler on Col01. Every device then gets the parsed-state handler on Col01, and Col01's
        /// report loop starts last, so the raw shifter handler is already attached for the first
        /// report.
        /// </summary>
        private void InputReportEventSubscribe()
        {
            DeviceStateData = new RaldeVex.Win32.DEVICE_STATE(128);
            DeviceStateDataPrev = new RaldeVex.Win32.DEVICE_STATE(128);

            if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == Sdk.DeviceType)
            {
                if (Hid.ColFF != null)
                {
                    Hid.ColFF.ReceiveDataRaw += new DelegateGetDeviceStateRaw(GetDeviceStateColFFRaw);
                    Hid.ColFF.InputReportGetBegin();
                }
            }
            else if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER == Sdk.DeviceType)
            {
                Hid.Col01.ReceiveDataRaw += new DelegateGetDeviceStateRaw(UsbShifterDeviceStateGetRaw);
            }

            Hid.Col01.ReceiveData += new DelegateGetDeviceState(GetDeviceState);
            Hid.Col01.InputReportGetBegin();
        }
        /// <summary>
        /// Mirrors the subscribe step for the same device type. Removing a freshly built delegate
        /// works because delegate equality compares target and method.
        /// </summary>
        private void InputReportEventUnsubscribe()
        {
            if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == Sdk.DeviceType)
            {
                if (Hid.ColFF != null)
                {
                    Hid.ColFF.ReceiveDataRaw -= new DelegateGetDeviceStateRaw(GetDeviceStateColFFRaw);
                }
            }
            else if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER == Sdk.DeviceType)
            {
                Hid.Col01.ReceiveDataRaw -= new DelegateGetDeviceStateRaw(UsbShifterDeviceStateGetRaw);
            }
            Hid.Col01.ReceiveData -= new DelegateGetDeviceState(GetDeviceState);
        }
        /// <summary>
        /// Parsed-state callback from Col01; it replaces the whole buffer, so readers see the most
        /// recent report.
        /// </summary>
        private void GetDeviceState(RaldeVex.Win32.DEVICE_STATE deviceStateNew)
        {
            DeviceStateData = deviceStateNew;
        }
        /// <summary>
        /// Raw ColFF callback for wheels. When byte 1 of a report equals 0x07, the handler detaches
        /// itself, tells the SDK to stop triggering the operation hours counter report and logs
        /// that report, so the log happens once per subscription. Any other report is ignored. The
        /// report must hold at least two bytes.
        /// </summary>
        private void GetDeviceStateColFFRaw(ref byte[] InputReport)
        {
            if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == Sdk.DeviceType)
            {
                if (0x07 == InputReport[1])    //FormulaEvolution V2
                {
                    Hid.ColFF.ReceiveDataRaw -= new DelegateGetDeviceStateRaw(GetDeviceStateColFFRaw);
                    Sdk.OperationHoursCounterReportTriggerDisable();
                    UtilLogger.OperationHoursCounterLog(InputReport);
                }
            }
        }
        /// <summary>
        /// Raw Col01 callback for USB shifters. Byte 5 is the config byte cached in
        /// Sdk.ShifterViaUsbConfig; an unchanged value returns at once, so parsing and any refresh
        /// run only on a change. Example: a change to 0x10 has bit 0x20 clear, so H mode is
        /// detected, and bit 0x10 set, so no calibration is needed.
        /// </summary>
        private void UsbShifterDeviceStateGetRaw(ref byte[] deviceStateRaw)
        {
            if (deviceStateRaw[5] == Sdk.ShifterViaUsbConfig)
            {
                return;
            }
            Sdk.ShifterViaUsbConfig = deviceStateRaw[5];

            bool hDetected = ((Sdk.ShifterViaUsbConfig & 0x20) == 0);
            // A mode change starts a full DeviceInfoRefresh, which reruns PrivateShifterImageSet
            // with the new H flag and swaps the shifter picture.
            if (hDetected != Sdk.IsShifterModeHConnectedViaUSB)
            {
                Sdk.IsShifterModeHConnectedViaUSB = hDetected;
                DeviceInfoRefresh();
            }

            // The calibration need is only stored on the SDK object; it does not refresh any
            // picture.
            bool calibRequired = ((Sdk.ShifterViaUsbConfig & 0x10) == 0);
            if (calibRequired != Sdk.IsShifterViaUSBCalibrationRequired)
            {
                Sdk.IsShifterViaUSBCalibrationRequired = calibRequired;
            }
        }
        /// <summary>
        /// Pedals system config byte: bit 2 set = automatic calibration, bit 3 set = calibration
        /// in progress.
        /// </summary>
        public void SystemConfigParse(byte SystemConfig)
        {
            // Example: 0x0C sets manual mode false and busy true; 0x00 gives manual true and busy
            // false.
            Sdk.IsWbPedalsManualModeEnabled = (0 == (SystemConfig & 0x04));
            Sdk.IsWbPedalsBusy = (0 != (SystemConfig & 0x08));
        }
        //
        public bool IsShifterInputSet()
        {
            // Passes the SDK's paddles-as-sequential-shifter flag and the button bits of the
            // latest report in DeviceStateData to FSUtilCpl.
            return FSUtilCpl.IsShifterInputSet(Sdk.IsShifterPaddlesAsShifterSQEnabled, DeviceStateData.buttonState);
        }
        /// <summary>
        /// Tells whether any pedal or the handbrake looks pressed in the latest report. An axis
        /// counts as idle only at exactly 0xFFFF, and the handbrake slider only at exactly 0xFF;
        /// any other value counts as pressed. Combined pedals always yield false. With rim clutch
        /// paddles, the active control panel masks the inputs that are not in use.
        /// </summary>
        public bool IsPedalPressedHeurisitic()
        {
            bool brake = (DeviceStateData.lAxisZ != 0xFFFF) ? true : false;
            bool gas = (DeviceStateData.lAxisRz != 0xFFFF) ? true : false;
            bool clutch = (DeviceStateData.lAxisY != 0xFFFF) ? true : false;
            bool handbrake = false;
            bool hasWheelRimClutchPaddle = Sdk.HasWheelRimClutchPaddles;

            // The slider is only read when the SDK reports a handbrake on the wheel base;
            // otherwise the handbrake stays false.
            if (Sdk.IsWheelBaseHandbrakeConnected)
            {
                handbrake = (DeviceStateData.Slider != 0xFF) ? true : false;      // 0x12/0x17 Handbrake
            }

            // Checked after the axes are read but before masking, so combined pedals force the
            // whole result to false.
            if (Sdk.IsCombinedPedalsEnabled)
            {
                return false;
            }

            // Masking applies only when the SDK has a tuning menu and the rim has clutch paddles;
            // without paddles every axis counts. Example: ACP = PedalsAnalog, lAxisY = 0x1000, the
            // other axes at 0xFFFF and no handbrake, so clutch is masked to false and the result
            // is false.
            if (Sdk.WheelTuningMenu != null && hasWheelRimClutchPaddle)
            {
                switch (Sdk.WheelTuningMenu.ACP)
                {
                    case (int)FSDeviceSdk.Wheel.ActiveControlPanel.PedalsAdapter:
                    {
                        gas = false;
                        brake = false;
                        break;
                    }
                    case (int)FSDeviceSdk.Wheel.ActiveControlPanel.PedalsAnalog:
                    {
                        clutch = false;
                        break;
                    }
                    case (int)FSDeviceSdk.Wheel.ActiveControlPanel.PedalsUSB:
                    {
                        clutch = false;
                        handbrake = false;
                        break;
                    }
                    // Auto and any ACP value not listed leave all inputs as read.
                    case (int)FSDeviceSdk.Wheel.ActiveControlPanel.Auto:
                    default:
                    {
                        break;
                    }
                }
            }
            // Non-short-circuit OR on bools; the result is the same as a logical OR of the four
            // flags.
            return (gas | brake | clutch | handbrake);
        }

        // private stuff
        private void PrivateWheelBaseImageSet()
        {
            // Picks the wheel base picture from Sdk.WheelBaseType. The first matching type sets
            // PicWheelBase, IconName, PicWheelBaseNoRim and the family, then returns; outside the
            // CSW branches and the fallback it also sets the rim margin. If the picture equals the
            // current PicWheelBase, the method returns before touching anything, so repeated
            // refreshes raise no events. Images.xaml is loaded anew on every call.
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);
            string imgRim = string.Empty;

            //wheel type: GT500/CSW V1
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_CSW_V1"].ToString();
                // String Equals with a null PicWheelBase returns false, so the first call after
                // construction or Release always goes on to set the values.
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_CSW_V1_no_rim"].ToString();
                DeviceFamilyWheelBase = "ClubSport";
                return;
            }
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV2 == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_CSW_V2"].ToString();
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_CSW_V2_no_rim"].ToString();
                DeviceFamilyWheelBase = "ClubSport";
                return;
            }
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_CSW_V2_5"].ToString();
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_CSW_V2_5_no_rim"].ToString();
                DeviceFamilyWheelBase = "ClubSport";
                return;
            }

            //wheel type: CSL Elite (MCL_TYPE_CSLE = 0x6)
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == Sdk.WheelBaseType)
            {
                // CSL Elite: motor firmware update capability picks one of two base pictures, but
                // both share one no-rim picture and the CSL family.
                if (Sdk.IsWheelBaseMotorFirmwareUpdateCapable)
                {
                    imgRim = res["imgBase_CSL_E_V1_1"].ToString();
                }
                else
                {
                    imgRim = res["imgBase_CSL_E"].ToString();        // CSL Elite V1.0
                }

                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_CSL_E_no_rim"].ToString();
                PicWheelRimReflectionMargin = new Thickness(0, 25, 0, 0);
                DeviceFamilyWheelBase = "CSL";
                return;
            }
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_CSL_E_PS4"].ToString();       // CSL Elite PS4
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_CSL_E_PS4_no_rim"].ToString();
                PicWheelRimReflectionMargin = new Thickness(0, 25, 0, 0);
                DeviceFamilyWheelBase = "CSL";
                return;
            }

            //wheel type: PDD10 (MCL_TYPE_DD10  0x8)
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_DD1"].ToString();       // Podiumwheel DD1
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                // DD10: only the no-rim picture depends on the PS4 base type; the main picture and
                // icon are the same for both.
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1_PS4 == Sdk.BaseType)
                {
                    PicWheelBaseNoRim = res["imgBase_DD1_PS4_no_rim"].ToString();
                }
                else
                {
                    PicWheelBaseNoRim = res["imgBase_DD1_no_rim"].ToString();
                }
                PicWheelRimReflectionMargin = new Thickness(0, 30, 0, 0);
                DeviceFamilyWheelBase = "Podium";
                return;
            }

            //wheel type: PDD20 (MCL_TYPE_DD20 = 0x9)
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_DD2"].ToString();      // Podiumwheel DD2
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_DD2_no_rim"].ToString();
                PicWheelRimReflectionMargin = new Thickness(0, 30, 0, 0);
                DeviceFamilyWheelBase = "Podium";
                return;
            }

            //wheel type: GT DD Pro, CSL DD (MCL_TYPE_DD20 = 0xF)
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_DD_CSL"].ToString();      // CSL DD
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_DD_CSL_no_rim"].ToString();
                PicWheelRimReflectionMargin = new Thickness(0, 30, 0, 0);
                DeviceFamilyWheelBase = "CSL";
                return;
            }
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == Sdk.WheelBaseType)
            {
                imgRim = res["imgBase_DD_GT"].ToString();      // GT DD Pro
                if (imgRim.Equals(PicWheelBase)) return;
                PicWheelBase = imgRim;
                IconName = imgRim;
                PicWheelBaseNoRim = res["imgBase_DD_GT_no_rim"].ToString();
                PicWheelRimReflectionMargin = new Thickness(0, 30, 0, 0);
                DeviceFamilyWheelBase = "CSL";
                return;
            }

            //wheel type: GENERIC (MCL_TYPE_GENERIC = 0x19)
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == Sdk.WheelBaseType)
            {
                // A GENERIC wheel type is shown as CS DD only for the CSDD and CSDDPLUS base
                // types; any other base type falls through to the ClubSport V1 default below.
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == Sdk.BaseType || JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == Sdk.BaseType)
                {
                    imgRim = res["imgBase_CS_DD"].ToString();           //CS DD or CS DD+
                    if (imgRim.Equals(PicWheelBase)) return;
                    PicWheelBase = imgRim;
                    IconName = imgRim;
                    PicWheelBaseNoRim = res["imgBase_CS_DD_no_rim"].ToString();
                    PicWheelRimReflectionMargin = new Thickness(0, 30, 0, 0);
                    DeviceFamilyWheelBase = "ClubSport";
                    return;
                }
            }
            //default to ClubSport Wheel Base V1
            imgRim = res["imgBase_CSW_V1"].ToString();
            // Any wheel base type not matched above, including an unmatched GENERIC, is shown as
            // the ClubSport V1 base.
            if (imgRim.Equals(PicWheelBase)) return;
            PicWheelBase = imgRim;
            IconName = imgRim;
            PicWheelBaseNoRim = res["imgBase_CSW_V1_no_rim"].ToString();
            DeviceFamilyWheelBase = "ClubSport";
        }
        private void PrivateSteeringWheelImageSet()
        {
            // Picks the rim picture. Module types PBME and PBMR are checked before the steering
            // wheel type, so a hub module decides the picture whatever rim type is reported. For a
            // matched rim, the advance paddle module flag or a stored variant setting may choose
            // between images. The unchanged check then either returns early or lets the picture,
            // rotated picture, margin and family be set.
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);
            string imgRim = string.Empty;

            //SW type: PDD Universal Hub Extension (MCL_TYPE_PBME = 0xD)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == Sdk.SteeringWheelModuleType)
            {
                // Order of preference: the advance paddle module wins; next, a UHX or UH V2 rim on
                // the hub gets the UHX picture; otherwise the no-paddles picture is used.
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_PBME_APM"].ToString();
                }
                else if ((JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == Sdk.SteeringWheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == Sdk.SteeringWheelType))
                {
                    imgRim = res["imgRim_PBME_UHX"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_PBME_NO_PADDLES"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 40, 0, 0);
                DeviceFamilySteeringWheel = "Podium";
                return;
            }
            //SW type: PDD Universal Hub Rim Module (MCL_TYPE_PBMR = 0xE)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == Sdk.SteeringWheelModuleType)
            {
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_PBMR_APM"].ToString();
                }
                else if ((JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == Sdk.SteeringWheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == Sdk.SteeringWheelType))
                {
                    imgRim = res["imgRim_PBMR_UHX"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_PBMR_NO_PADDLES"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 40, 0, 0);
                DeviceFamilySteeringWheel = "Podium";
                return;
            }

            //SW type: CSWRBMW (MCL_TYPE_SW_CRW = 0xA)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_CSW_BMW"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 100, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }
            //SW type: CSSWBMWV2 (MCL_TYPE_SW_CRW = 0xA)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == Sdk.SteeringWheelType)
            {
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_CSW_BMW_V2_APM"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSW_BMW_V2"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 100, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }
            //SW type: CSWRFORM (MCL_TYPE_SW_CRW = 0xA)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_CSW_Formula_Carbon"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 15, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }
            //SW type: CSSWF1ESV2 (MCL_TYPE_SW_CRW_FORMULAESPORT_V2))
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == Sdk.SteeringWheelType)
            {
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_CSW_Formula_Esport_V2_APM"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSW_Formula_Esport_V2"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 15, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }
            //SW type: CSWRPORSCHE (MCL_TYPE_SW_CRW_PORSCHE_918RSR = 0x09)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_CSW_Porsche"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 110, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }
            //SW type: CSSWRS (MCL_TYPE_PBCON  0x12)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == Sdk.SteeringWheelType)
            {
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_CS_SW_RS_APM"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CS_SW_RS"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 110, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }

            //SW type: CSWRUH  (MCL_TYPE_UH = 0x0B)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_RUHX_ALT"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 0, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }
            //SW type: CSWRUHX (MCL_TYPE_UHX =0x0C)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == Sdk.SteeringWheelType)
            {
                // UHX: the rotated picture is set before the unchanged check, so it is refreshed
                // even when PicWheelRim stays the same. Both pictures depend on the advance paddle
                // module flag.
                imgRim = (Sdk.HasWheelRimAdvancePaddleModule == true) ? res["imgRim_RUHX_APM_ALT"].ToString() : res["imgRim_RUHX_ALT"].ToString();
                PicWheelRimRot = (Sdk.HasWheelRimAdvancePaddleModule == true) ? res["imgRim_RUHX_APM_ALT_Rot"].ToString() : res["imgRim_RUHX_ALT_Rot"].ToString();

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 70, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }

            //SW type: CSSWUH_V2 (MCL_TYPE_CSUHV2 = 0x0D)	
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == Sdk.SteeringWheelType)
            {
                // UH V2: the Xbox compatibility flag picks the picture set; with the advance
                // paddle module, both branches share the UHX APM rotated picture.
                if (Sdk.IsWheelRimXboxCompatible)
                {
                    imgRim = (Sdk.HasWheelRimAdvancePaddleModule == true) ? res["imgRim_CSUHxV2_APM"].ToString() : res["imgRim_CSUHxV2"].ToString();
                    PicWheelRimRot = (Sdk.HasWheelRimAdvancePaddleModule == true) ? res["imgRim_RUHX_APM_ALT_Rot"].ToString() : res["imgRim_CSUHxV2_Rot"].ToString();
                }
                else
                {
                    imgRim = (Sdk.HasWheelRimAdvancePaddleModule == true) ? res["imgRim_CSUHV2_APM"].ToString() : res["imgRim_CSUHV2"].ToString();
                    PicWheelRimRot = (Sdk.HasWheelRimAdvancePaddleModule == true) ? res["imgRim_RUHX_APM_ALT_Rot"].ToString() : res["imgRim_CSUHV2_Rot"].ToString();
                }
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 70, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }

            //SW type: CSWRP1X (MCL_TYPE_RACINGP1X = 0x22)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == Sdk.SteeringWheelType)
            {
                //Check for original or alcantara version
                if (Properties.Settings.Default.Variant_CSLRP1X == 0)
                {
                    // Variant_CSLRP1X 0 selects the original picture and any other value the
                    // alternate one; LoadRimVariant returns this same setting for this rim.
                    imgRim = res["imgRim_CSL_RP1X_original"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSL_RP1X"].ToString();
                }
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 110, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }
            //SW type: CSWRP1PS4 (MCL_TYPE_SW_RIM_P1 = 0x24)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == Sdk.SteeringWheelType)
            {
                //Check for P1V2 or P1V2 Black Friday Edition version
                if (Properties.Settings.Default.Variant_CSLRP1 == 0)
                {
                    // Variant_CSLRP1 maps 0, 1 and 2 to three pictures and any other value to the
                    // PS4 P1 picture; SaveRimVariant writes this same setting for this rim type.
                    imgRim = res["imgRim_CSLP1V2"].ToString();
                }
                else if (Properties.Settings.Default.Variant_CSLRP1 == 1)
                {
                    imgRim = res["imgRim_CSLP1V2BlackFridayEdition"].ToString();
                }
                else if (Properties.Settings.Default.Variant_CSLRP1 == 2)
                {
                    imgRim = res["imgRim_CSLBMW"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSL_E_RP1_PS4"].ToString();
                }
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 110, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }

            //SW type: CSWRMCL (MCL_TYPE_RACINGMCL = 0x25)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == Sdk.SteeringWheelType)
            {
                //Check for 'Racing style caps' or 'Original style caps' version
                if (Properties.Settings.Default.Variant_CSLRMCL == 1)
                {
                    // Variant_CSLRMCL 1 shows the original-caps picture and any other value the
                    // racing-caps one, matching positions 1 and 0 of the list that
                    // SteeringWheelVariantUpdate builds.
                    imgRim = res["imgRim_CSLRMCL"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSLRMCL_ALT"].ToString();
                }
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 10, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }
            
            //SW type: CSWRFORMV2 (MCL_TYPE_SW_CRW_FORMULA_V2 = 0x26)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == Sdk.SteeringWheelType)
            {
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_CSWRFORMV2LE21"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSWRFORMV2"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 20, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }

            //SW type: CSLRMCLV1_1 (MCL_TYPE_RACING_MCL_V1_1 = 0x27)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == Sdk.SteeringWheelType)
            {
                //Check for 'Racing style caps' or 'Original style caps' version
                if (Properties.Settings.Default.Variant_CSLRMCLV1_1 == 1)
                {
                    // Same mapping as the first MCL rim, through its own setting: 1 gives the
                    // original-caps picture, matching position 1 of its variant list.
                    imgRim = res["imgRim_CSLRMCL_V2"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSLRMCL_V2_ALT"].ToString();
                }
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 10, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }
            
            //SW type: PHUB (MCL_TYPE_PHUB = 0xC)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == Sdk.SteeringWheelType)
            {
                // PHUB: the margin is set before the unchanged check, so it follows the paddle
                // flag even when the picture stays the same.
                if (Sdk.HasWheelRimAdvancePaddleModule)
                {
                    imgRim = res["imgRim_PHUB_APM"].ToString();
                    PicWheelRimReflectionMargin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    PicWheelRimReflectionMargin = new Thickness(0, 55, 0, 0);
                    imgRim = res["imgRim_PHUB"].ToString();
                }

                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                DeviceFamilySteeringWheel = "Podium";
                return;
            }

            //SW type: CSLRUH (MCL_TYPE_SW_RIM_UH = 0x13)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == Sdk.SteeringWheelType)
            {
                // Variant_CSLRUH 0 shows the V2 picture, matching position 0 of the variant list;
                // any other value shows the first version.
                if (Properties.Settings.Default.Variant_CSLRUH == 0)
                {
                    imgRim = res["imgRim_CSLRUHV2"].ToString();
                }
                else
                {
                    imgRim = res["imgRim_CSLRUH"].ToString();
                }
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 15, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }

            //SW type: CSLRWRC (MCL_TYPE_RACING_WRC = 0x1A)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_CSLRWRC"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 100, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }

            //SW type: SW_GT
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_GT"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 90, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }

            //SW type: SW_PVBENT (0x15)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_PBENT"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 90, 0, 0);
                DeviceFamilySteeringWheel = "Podium";
                return;
            }
            
            //SW type: SW_PVBMW (MCL_TYPE_BMW_V2 = 0x21)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_PBMW"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 90, 0, 0);
                DeviceFamilySteeringWheel = "Podium";
                return;
            }
            
            //SW type: SW_GT500 (MCL_TYPE_RIM_GT500 = 0x85)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_SW_RESERVED_1"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 50, 0, 0);
                DeviceFamilySteeringWheel = "ClubSport";
                return;
            }

            //SW type: SW_PVGT (MCL_TYPE_RIM_PVGT = 0xc3)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT == Sdk.SteeringWheelType)
            {
                imgRim = res["imgRim_SW_PVGT"].ToString();
                if (imgRim.Equals(PicWheelRim)) return;
                PicWheelRim = imgRim;
                PicWheelRimRot = imgRim;
                PicWheelRimReflectionMargin = new Thickness(0, 50, 0, 0);
                DeviceFamilySteeringWheel = "CSL";
                return;
            }

            //no SW type connected
            {
                // No recognised rim. If PicWheelRim is not the blank image, PicWheelRim is set to
                // the wheel base's no-rim picture and the rotated picture to blank.
                // DeviceFamilySteeringWheel and the margin keep their previous values.
                imgRim = res["imgRim_BLANK"].ToString();
                if (!imgRim.Equals(PicWheelRim))
                {
                    PicWheelRim = PicWheelBaseNoRim;       // unlifted wheel base, e.g. ClubSport V2
                    PicWheelRimRot = imgRim;           // blank
                }
            }
        }
        private void PrivatePedalsImageSet()
        {
            // Pedals on the wheel base: picture, margin and clutch flag come from Sdk.PedalsType.
            // A type not listed leaves all three unchanged, and an unchanged picture returns
            // before the margin and flag are written.
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);
            string imgRim = string.Empty;

            //pedals type: ANALOG
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == Sdk.PedalsType)
            {
                // For analog pedals the stored Variant_AnalogPedals picks the picture, compared
                // against the PedalsInUse values; any value not matched falls back to the CSL P
                // with clutch kit picture.
                if (Properties.Settings.Default.Variant_AnalogPedals == (int)FSDeviceSdk.PedalsAdapter.PedalsInUse.CSP_V1_V2)
                {
                    imgRim = res["pedals_CSPV1V2"].ToString();
                }
                else if (Properties.Settings.Default.Variant_AnalogPedals == (int)FSDeviceSdk.PedalsAdapter.PedalsInUse.CSP_V2)
                {
                    imgRim = res["pedals_CSPV2"].ToString();
                }
                else if (Properties.Settings.Default.Variant_AnalogPedals == (int)FSDeviceSdk.PedalsAdapter.PedalsInUse.CSL_ELITE)
                {
                    imgRim = res["pedals_CSLEP"].ToString();
                }
                else if (Properties.Settings.Default.Variant_AnalogPedals == (int)FSDeviceSdk.PedalsAdapter.PedalsInUse.CSL_PEDALS)
                {
                    imgRim = res["pedals_CSLP"].ToString();
                }
                else
                {
                    imgRim = res["pedals_CSLPCK"].ToString();
                }

                if (imgRim.Equals(PicPedals)) return;
                PicPedals = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                // HasClutchPedal is false for every analog variant, including the clutch kit
                // picture.
                HasClutchPedal = false;
                return;
            }
            //pedals: CSPV3      (0x24)
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == Sdk.PedalsType)
            {
                // Variant_CSPV3 1 shows the inverted picture, matching entry 1 of the CSPV3 list
                // in PedalsVariantUpdate.
                if (Properties.Settings.Default.Variant_CSPV3 == 1)
                {
                    imgRim = res["pedals_CSPV3I"].ToString();
                }
                else
                {
                    imgRim = res["pedals_CSPV3"].ToString();
                }

                if (imgRim.Equals(PicPedals)) return;
                PicPedals = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 90, 0, 0);
                HasClutchPedal = true;
                return;
            }

            //pedals: CSL_ELITE with clutch      (0xE1)
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLEPLC"].ToString();
                if (imgRim.Equals(PicPedals)) return;
                PicPedals = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                HasClutchPedal = true;
                return;
            }

            //pedals: CSL_PEDAL with clutch      (0xE2)
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLPLCK"].ToString();
                if (imgRim.Equals(PicPedals)) return;
                PicPedals = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                HasClutchPedal = false;
                return;
            }

            //pedals: CSL_ELITE       (0xE3)
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLEP"].ToString();
                if (imgRim.Equals(PicPedals)) return;
                PicPedals = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                HasClutchPedal = false;
                return;
            }

            //pedals: CSL_ELITE_v2             (0xE4)
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLEPLCv2"].ToString();
                if (imgRim.Equals(PicPedals)) return;
                PicPedals = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                HasClutchPedal = true;
                return;
            }
        }
        /// <summary>
        /// Sets DeviceFamilyPedals from the same type checks as PrivatePedalsImageSet, but runs
        /// even when the picture did not change. Analog pedals count as ClubSport only for the
        /// CSP_V1_V2 and CSP_V2 variants. CSPV3 is ClubSport, every other listed type is CSL, and
        /// an unlisted type leaves the value as it was.
        /// </summary>
        public void PedalsDeviceFamilySet()
        {
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == Sdk.PedalsType)
            {
                if((Properties.Settings.Default.Variant_AnalogPedals == (int)FSDeviceSdk.PedalsAdapter.PedalsInUse.CSP_V1_V2) || (Properties.Settings.Default.Variant_AnalogPedals == (int)FSDeviceSdk.PedalsAdapter.PedalsInUse.CSP_V2))
                {
                    DeviceFamilyPedals = "ClubSport";
                }
                else
                {
                    DeviceFamilyPedals = "CSL";
                }
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == Sdk.PedalsType)
            {
                DeviceFamilyPedals = "ClubSport";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == Sdk.PedalsType)
            {
               DeviceFamilyPedals = "CSL";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == Sdk.PedalsType)
            {
               DeviceFamilyPedals = "CSL";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == Sdk.PedalsType)
            {
               DeviceFamilyPedals = "CSL";
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == Sdk.PedalsType)
            {
                DeviceFamilyPedals = "CSL";
            }
        }
        /// <summary>
        /// USB pedals: works like the wheel base pedal pass, but writes PicPedalsUsb and sets
        /// DeviceFamilyUsbPedals itself. An unchanged picture returns before the margin, family and
        /// clutch flag are written; an unlisted type changes nothing.
        /// </summary>
        private void PrivateUsbPedalsImageSet()
        {
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);
            string imgRim = string.Empty;

            //pedals type: ANALOG
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == Sdk.PedalsType)
            {
                // For analog-type USB pedals, the legacy flag separates ClubSport pedals, whose V1
                // or V2 picture comes from Variant_AnalogPedalsUsb, from CSL pedals, which have
                // one fixed picture.
                if (Sdk.IsUsbPedalsLegacy)
                {
                    //Check for V1 / V2 variant
                    if (Properties.Settings.Default.Variant_AnalogPedalsUsb == 0)
                    {
                        // 0 shows the V2 picture and anything else the V1/V2 one, in the same
                        // order as the CSP entries of PedalsVariantUpdate.
                        imgRim = res["pedals_CSPV2"].ToString();
                    }
                    else
                    {
                        imgRim = res["pedals_CSPV1V2"].ToString();
                    }
                    if (imgRim.Equals(PicPedalsUsb)) return;
                    PicPedalsUsb = imgRim;
                    PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                    DeviceFamilyUsbPedals = "ClubSport";
                    HasClutchPedal = false;
                    return;
                }
                else
                {
                    imgRim = res["pedals_CSLP"].ToString();
                    if (imgRim.Equals(PicPedalsUsb)) return;
                    PicPedalsUsb = imgRim;
                    PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                    DeviceFamilyUsbPedals = "CSL";
                    HasClutchPedal = false;
                    return;
                }
            }
            //pedals: CSPV3      (0x24)
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == Sdk.PedalsType)
            {
                //Check for V3 / V3 inverted variant
                if (Properties.Settings.Default.Variant_CSPV3 == 1)
                {
                    imgRim = res["pedals_CSPV3I"].ToString();
                }
                else
                {
                    imgRim = res["pedals_CSPV3"].ToString();
                }
                if (imgRim.Equals(PicPedalsUsb)) return;
                PicPedalsUsb = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 90, 0, 0);
                DeviceFamilyUsbPedals = "ClubSport";
                HasClutchPedal = true;
                return;
            }
            //pedals: CSL_ELITE with clutch      (0xE1)
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLEPLC"].ToString();
                if (imgRim.Equals(PicPedalsUsb)) return;
                PicPedalsUsb = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                DeviceFamilyUsbPedals = "CSL";
                HasClutchPedal = true;
                return;
            }
            //pedals: CSL_PEDAL with clutch      (0xE2)
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLPLCK"].ToString();
                if (imgRim.Equals(PicPedalsUsb)) return;
                PicPedalsUsb = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                DeviceFamilyUsbPedals = "CSL";
                HasClutchPedal = false;
                return;
            }
            //pedals: CSL_ELITE       (0xE3)
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLEP"].ToString();
                if (imgRim.Equals(PicPedalsUsb)) return;
                PicPedalsUsb = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                DeviceFamilyUsbPedals = "CSL";
                HasClutchPedal = false;
                return;
            }
            //pedals: CSL_ELITE_v2             (0xE4)
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == Sdk.PedalsType)
            {
                imgRim = res["pedals_CSLEPLCv2"].ToString();
                if (imgRim.Equals(PicPedalsUsb)) return;
                PicPedalsUsb = imgRim;
                PicPedalReflectionMargin = new Thickness(0, 60, 0, 0);
                DeviceFamilyUsbPedals = "CSL";
                HasClutchPedal = true;
                return;
            }
        }
        /// <summary>
        /// Chooses the H-pattern or sequential picture. A USB shifter uses the H-mode flag that
        /// UsbShifterDeviceStateGetRaw keeps current; otherwise the wheel base's flag is read.
        /// </summary>
        private void PrivateShifterImageSet()
        {
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);
            string imgRim;

            if ((Sdk.IsShifterConnectedViaUsb) ? Sdk.IsShifterModeHConnectedViaUSB : Sdk.IsShifterModeHConnected)
            {
                imgRim = res["shifter_CSSHIFTER"].ToString();
            }
            else
            {
                imgRim = res["shifter_CSSHIFTERSQ"].ToString();
            }

            // The margin and family are only written when the picture actually changes.
            if (imgRim.Equals(PicShifter)) return;
            PicShifter = imgRim;
            PicShifterReflectionMargin = new Thickness(0, 80, 0, 0);
            DeviceFamilyShifter = "ClubSport";
        }
        /// <summary>
        /// The handbrake picture defaults to V1.5; only Variant_Handbrake 1 selects V2, matching
        /// entries 0 and 1 of HandbrakeVariantUpdate.
        /// </summary>
        private void PrivateHandbrakeImageSet()
        {
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);
            string imgRim;

            imgRim = res["handbrake_V15"].ToString();
            if (Properties.Settings.Default.Variant_Handbrake == 1)
            {
                imgRim = res["handbrake_V2"].ToString();
            }

            if (imgRim.Equals(PicHandbrake)) return;
            PicHandbrake = imgRim;
            PicHandbrakeReflectionMargin = new Thickness(0, 80, 0, 0);
            DeviceFamilyHandbrake = "ClubSport";
        }
        /// <summary>
        /// Clears only these four pictures, each raising its change event; the USB pedals,
        /// handbrake and rotated rim pictures and the margins keep their values.
        /// </summary>
        private void PrivateImagesRemove()
        {
            PicWheelBase = null;
            PicWheelRim = null;
            PicShifter = null;
            PicPedals = null;
        }

        //Steering Wheel and Wheel Rim Variants
        public void SteeringWheelVariantUpdate()
        {
            // Returns without clearing the list when the SDK reports no variants, so any previous
            // list stays.
            if (!Sdk.HasSteeringWheelVariant)
            {
                return;
            }

            // Rebuilt from scratch on each call; for a rim type not handled below, the list ends
            // empty and no picture is applied.
            ListSteeringWheelVariant.Clear();
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);

            //SW is CSLRMCL (Wheel Rim ClubSport MultiFunction Plus 6 Rotate and AxisMode)
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == Sdk.SteeringWheelType)
            {
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = 0,
                    PicWheelRimVariant = res["imgRim_CSLRMCL_ALT"].ToString(),
                    NameWheelRimVariant = "Product picture with racing style button caps"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = 1,
                    PicWheelRimVariant = res["imgRim_CSLRMCL"].ToString(),
                    NameWheelRimVariant = "Product picture with original style button caps"
                });
            }
            //SW is CSLRMCLV1_1 (Wheel Rim ClubSport MultiFunction Plus Mark II Rotate and AxisMode)
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == Sdk.SteeringWheelType)
            {
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = 0,
                    PicWheelRimVariant = res["imgRim_CSLRMCL_V2_ALT"].ToString(),
                    NameWheelRimVariant = "Product picture with racing style button caps"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = 1,
                    PicWheelRimVariant = res["imgRim_CSLRMCL_V2"].ToString(),
                    NameWheelRimVariant = "Product picture with original style button caps"
                });
            }
            //SW is CSLRP1X (MCL_TYPE_RACINGP1X = 0x22)
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == Sdk.SteeringWheelType)
            {
                // P1X ids come from the SDK enum, but the selection below uses the list position,
                // not the id.
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = (uint)JalnerioSdkLibAdapter.SW_P1X_TYPE.ORIGINAL,
                    PicWheelRimVariant = res["imgRim_CSL_RP1X_original"].ToString(),
                    NameWheelRimVariant = UtilDevice.WheelRimP1TypeProductNameGet(JalnerioSdkLibAdapter.SW_P1X_TYPE.ORIGINAL) + " (Original)"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = (uint)JalnerioSdkLibAdapter.SW_P1X_TYPE.ALCANTARA,
                    PicWheelRimVariant = res["imgRim_CSL_RP1X"].ToString(),
                    NameWheelRimVariant = UtilDevice.WheelRimP1TypeProductNameGet(JalnerioSdkLibAdapter.SW_P1X_TYPE.ALCANTARA) + " (Alcantara)"
                });
            }
            //SW is CSWRP1PS4 (MCL_TYPE_RACINGMCL = 0x24)
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == Sdk.SteeringWheelType)
            {
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = (uint)JalnerioSdkLibAdapter.SW_P1PS4_TYPE.P1V2,
                    PicWheelRimVariant = res["imgRim_CSLP1V2"].ToString(),
                    NameWheelRimVariant = "CSL Steering Wheel P1 V2"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = (uint)JalnerioSdkLibAdapter.SW_P1PS4_TYPE.P1V2BFE,
                    PicWheelRimVariant = res["imgRim_CSLP1V2BlackFridayEdition"].ToString(),
                    NameWheelRimVariant = "CSL Steering Wheel P1 V2 Black Friday Edition"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = (uint)JalnerioSdkLibAdapter.SW_P1PS4_TYPE.BMW,
                    PicWheelRimVariant = res["imgRim_CSLBMW"].ToString(),
                    NameWheelRimVariant = "CSL Steering Wheel BMW"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = (uint)JalnerioSdkLibAdapter.SW_P1PS4_TYPE.ORIGINAL,
                    PicWheelRimVariant = res["imgRim_CSL_E_RP1_PS4"].ToString(),
                    NameWheelRimVariant = "CSL Elite Steering Wheel P1 for PS4"
                });
            }
            //SW is CSLRUH (MCL_TYPE_SW_RIM_UH = 0x13)
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == Sdk.SteeringWheelType)
            {
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = 0,
                    PicWheelRimVariant = res["imgRim_CSLRUHV2"].ToString(),
                    NameWheelRimVariant = UtilDevice.WheelRimProductNameGet(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH, 0, false) + " V2"
                });
                ListSteeringWheelVariant.Add(new SteeringWheelVariant
                {
                    IdRimVariant = 1,
                    PicWheelRimVariant = res["imgRim_CSLRUH"].ToString(),
                    NameWheelRimVariant = UtilDevice.WheelRimProductNameGet(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH, 0, false)
                });
            }

            // The stored setting from LoadRimVariant is used as a list index, so it must lie
            // between 0 and Count - 1. Example: Variant_CSLRMCL 1 picks the original-caps entry.
            // The chosen picture goes to PicWheelRim, PicWheelRimRot and the main window's side
            // panel.
            if (ListSteeringWheelVariant.Count > 0)
            {
                var variant = ListSteeringWheelVariant[LoadRimVariant()];
                PicWheelRim = variant.PicWheelRimVariant;
                PicWheelRimRot = variant.PicWheelRimVariant;
                MainWindow.m_sidepanel.PicWheelRim = variant.PicWheelRimVariant;
            }
        }
        /// <summary>
        /// Reads the stored variant setting for the current rim type, or 0 for any type without
        /// one. It covers more rim types than SteeringWheelVariantUpdate builds lists for.
        /// </summary>
        public int LoadRimVariant()
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSWRFORM;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSWRFORMV2;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSLRMCL;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSLRMCLV1_1;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSLRP1X;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSWRUHX;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSLRWRC;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSLRP1;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == Sdk.SteeringWheelType)
            {
                return Properties.Settings.Default.Variant_CSLRUH;
            }
            return 0;
        }
        /// <summary>
        /// Writes and saves the setting that LoadRimVariant reads for the same rim type; for any
        /// other type nothing is stored or saved. The new value shows on the next
        /// SteeringWheelVariantUpdate, or on the next DeviceInfoRefresh, whose image setter reads
        /// it.
        /// </summary>
        public void SaveRimVariant(int variant)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSWRFORM = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSWRFORMV2 = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSLRMCL = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSLRMCLV1_1 = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSLRP1X = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSWRUHX = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSLRWRC = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSLRP1 = variant;
                Properties.Settings.Default.Save();
                return;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == Sdk.SteeringWheelType)
            {
                Properties.Settings.Default.Variant_CSLRUH = variant;
                Properties.Settings.Default.Save();
                return;
            }
        }

        //PedalsAdapter and USB Pedals Variants
        public void PedalsVariantUpdate(bool IsViaUsb = true, bool IsUsingUsbAdapter = false)
        {
            // Via USB, only legacy pedals, use of the USB adapter or CSPV3 pedals get a list; not
            // via USB, only analog or CSPV3 pedals do. In the cases that return, ListPedalsVariant
            // keeps its old contents.
            if (IsViaUsb && !Sdk.IsUsbPedalsLegacy && !IsUsingUsbAdapter && Sdk.PedalsType != JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3)
            {
                return;
            }
            if (!IsViaUsb && (Sdk.PedalsType != JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG && Sdk.PedalsType != JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3))
            {
                return;
            }

            ListPedalsVariant.Clear();
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);

            //Pedals is CSPV3 (CSPV3Pedals_Variant)
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == Sdk.PedalsType)
            {
                // CSPV3 is checked first, so its two-entry list is used whatever the connection
                // flags say.
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 0,
                    PicDeviceVariant = res["pedals_CSPV3"].ToString(),
                    NameDeviceVariant = "ClubSport Pedals V3"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 1,
                    PicDeviceVariant = res["pedals_CSPV3I"].ToString(),
                    NameDeviceVariant = "ClubSport Pedals V3 inverted"
                });
            }
            //Pedals is CSPV2
            else if (IsViaUsb && !IsUsingUsbAdapter)
            {
                // Legacy USB ClubSport pedals: entry 0 is CSP V2 and entry 1 is CSP V1, matching
                // how PrivateUsbPedalsImageSet reads Variant_AnalogPedalsUsb.
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 0,
                    PicDeviceVariant = res["pedals_CSPV2"].ToString(),
                    NameDeviceVariant = "CSP V2"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 1,
                    PicDeviceVariant = res["pedals_CSPV1V2"].ToString(),
                    NameDeviceVariant = "CSP V1"
                });
            }
            //Pedals is a combination of CSL-Elite P with Clutch Kit and CSL-Elite P, CSL-Elite P and Clutch Kit or CSL Elite P
            else if (IsViaUsb && IsUsingUsbAdapter)
            {
                // USB adapter: three CSL entries whose ids 0 to 2 are stored as
                // Variant_PedalsUsbAdapter.
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 0,
                    PicDeviceVariant = res["pedals_CSLEP"].ToString(),
                    NameDeviceVariant = "CSL Elite Pedals"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 1,
                    PicDeviceVariant = res["pedals_CSLP"].ToString(),
                    NameDeviceVariant = "CSL P (no clutch)"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 2,
                    PicDeviceVariant = res["pedals_CSLPCK"].ToString(),
                    NameDeviceVariant = "CSL P (with clutch)"
                });
            }
            else //Analog Pedals
            {
                // Analog pedals on the wheel base: five entries with ids 0 to 4, stored as
                // Variant_AnalogPedals, which PrivatePedalsImageSet compares against the
                // PedalsInUse values.
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 0,
                    PicDeviceVariant = res["pedals_CSLPCK"].ToString(),
                    NameDeviceVariant = "CSL P with Clutch Kit"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 1,
                    PicDeviceVariant = res["pedals_CSLP"].ToString(),
                    NameDeviceVariant = "CSL P"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 2,
                    PicDeviceVariant = res["pedals_CSLEP"].ToString(),
                    NameDeviceVariant = "CSL Elite P"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 3,
                    PicDeviceVariant = res["pedals_CSPV2"].ToString(),
                    NameDeviceVariant = "CSP V2"
                });
                ListPedalsVariant.Add(new DeviceVariant
                {
                    IdDeviceVariant = 4,
                    PicDeviceVariant = res["pedals_CSPV1V2"].ToString(),
                    NameDeviceVariant = "CSP V1"
                });
            }
        }
        /// <summary>
        /// Picks the setting with the same precedence as PedalsVariantUpdate: CSPV3 first, then USB
        /// without adapter, then USB with adapter, else analog. Example: an ANALOG type with
        /// IsViaUsb true and no adapter returns Variant_AnalogPedalsUsb.
        /// </summary>
        public int LoadPedalsVariant(bool IsViaUsb, bool IsUsingUsbAdapter)
        {
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == Sdk.PedalsType)
            {
                return Properties.Settings.Default.Variant_CSPV3;
            }
            else if (IsViaUsb && !IsUsingUsbAdapter)
            {
                return Properties.Settings.Default.Variant_AnalogPedalsUsb;
            }
            else if (IsViaUsb && IsUsingUsbAdapter)
            {
                return Properties.Settings.Default.Variant_PedalsUsbAdapter;
            }
            return Properties.Settings.Default.Variant_AnalogPedals;
        }
        /// <summary>
        /// Stores into the same setting that LoadPedalsVariant would read for these arguments and
        /// this pedal type, then saves the settings in every case.
        /// </summary>
        public void SavePedalsVariant(int variant, bool IsViaUsb, bool IsUsingUsbAdapter)
        {
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == Sdk.PedalsType)
            {
                Properties.Settings.Default.Variant_CSPV3 = variant;
            }
            else if (IsViaUsb && !IsUsingUsbAdapter)
            {
                Properties.Settings.Default.Variant_AnalogPedalsUsb = variant;
            }
            else if (IsViaUsb && IsUsingUsbAdapter)
            {
                Properties.Settings.Default.Variant_PedalsUsbAdapter = variant;
            }
            else
            {
                Properties.Settings.Default.Variant_AnalogPedals = variant;
            }
            Properties.Settings.Default.Save();
        }

        //Handbrake Variants
        public void HandbrakeVariantUpdate()
        {
            // Only a USB handbrake gets a list; otherwise the list is left untouched.
            if (!Sdk.IsHandbrakeConnectedViaUsb)
            {
                return;
            }

            ListHandbrakeVariant.Clear();
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new System.Uri("/FendaTor;component/Themes/Images.xaml", System.UriKind.RelativeOrAbsolute);

            ListHandbrakeVariant.Add(new DeviceVariant
            {
                IdDeviceVariant = 0,
                PicDeviceVariant = res["handbrake_V15"].ToString(),
                NameDeviceVariant = "ClubSport Handbrake V1.5"
            });
            ListHandbrakeVariant.Add(new DeviceVariant
            {
                IdDeviceVariant = 1,
                PicDeviceVariant = res["handbrake_V2"].ToString(),
                NameDeviceVariant = "ClubSport Handbrake V2"
            });
        }
        /// <summary>
        /// The stored value is returned as is; PrivateHandbrakeImageSet treats 1 as V2 and any
        /// other value as V1.5.
        /// </summary>
        public int LoadHandbrakeVariant()
        {
            return Properties.Settings.Default.Variant_Handbrake;
        }
        /// <summary>
        /// Saves at once; the picture changes on the next DeviceInfoRefresh while a USB handbrake
        /// is connected.
        /// </summary>
        public void SaveHandbrakeVariant(int variant)
        {
            Properties.Settings.Default.Variant_Handbrake = variant;
            Properties.Settings.Default.Save();
        }
    }
}
