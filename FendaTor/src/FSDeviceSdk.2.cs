/*
 * Wraps one device reached through the native SDK adapter: a wheel base, USB pedals, a USB shifter
 * or a USB handbrake, chosen from the product id inside the symbolic link name given to the
 * constructor. Construction builds the UI command relays and then enumerates the device.
 * Enumeration opens a handle, reads an FS_DEVICE_INFO, checks its type, queries command interfaces
 * into IntPtr fields and fills many bindable properties from the info. For a wheel base,
 * HasWheelSettingsChanged later re-reads the info, compares chosen fields with the stored copy and
 * refreshes interfaces and properties when they differ. DeviceRelease destroys every interface
 * before releasing every handle and leaves all IntPtr fields at zero.
 */
using System;
using System.Windows;

using System.Windows.Input;
using System.Windows.Media;


using static EndorFanatecSdkDll.FanatecSdkLibAdapter;
using FendaTor.Properties;

namespace FendaTor
{
    /// <summary>
    /// Holds the native handles, interface pointers, device info copies and UI-facing state for one
    /// enumerated device. Only the properties with explicit setters raise PropertyChanged one at a
    /// time. The many auto-properties reach bindings only through the single empty-name
    /// notification at the end of PrivatePropertySet.
    /// </summary>
    public class FSDeviceSdk : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raised per property by the notifying setters near the end of the class, and once with an
        /// empty name after each bulk property refresh.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would supply the calling member's name if the argument were left out,
        /// but every setter here passes its name explicitly. The null-conditional invoke makes the
        /// call do nothing while no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// One native device handle per device kind, from FSEnumerateInstance2. An instance built
        /// for one symbolic link fills at most one of them. IntPtr.Zero means no such device, and
        /// most methods test for it before calling into the SDK.
        /// </summary>
        private IntPtr m_hDeviceWheel = IntPtr.Zero;
        private IntPtr m_hDevicePedals = IntPtr.Zero;
        private IntPtr m_hDeviceShifter = IntPtr.Zero;
        private IntPtr m_hDeviceHandbrake = IntPtr.Zero;
        /// <summary>
        /// Command interface pointers obtained with FSDeviceQueryInterface from the handles above.
        /// Zero means not queried, failed or destroyed. Each group is passed to FSInterfaceDestroy
        /// and reset to zero by its matching Destroy method, so a zero test is how the rest of the
        /// class tells whether an interface is usable.
        /// </summary>
        private IntPtr m_pCmdWheel = IntPtr.Zero;
        /// <summary>
        /// This pointer and the four after it belong to the steering wheel rim.
        /// DeviceSteeringWheelQuery fills them only while IsWheelRimConnected is true, and
        /// SteeringWheelInterfaceUpdate destroys them when the rim goes away.
        /// </summary>
        private IntPtr m_pCmdWheelLedRevsRim = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedRevsBase = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedFlags = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedButtons = IntPtr.Zero;
        private IntPtr m_pCmdWheelSevenSegmentLedDisplay = IntPtr.Zero;
        private IntPtr m_pCmdWheelMotor = IntPtr.Zero;
        private IntPtr m_pCmdWheelCspMotor = IntPtr.Zero;
        private IntPtr m_pCmdWheelTuningMenu = IntPtr.Zero;
        private IntPtr m_pCmdWheelFFB = IntPtr.Zero;
        /// <summary>
        /// Queried from the wheel handle as WHEEL_PERIPHERAL. It carries the pedal calibration
        /// calls for pedals plugged into the wheel base, as opposed to the USB pedal pointers
        /// below.
        /// </summary>
        private IntPtr m_pCmdPedalsViaWheelBase = IntPtr.Zero;
        private IntPtr m_pCmdUsbPedals = IntPtr.Zero;
        private IntPtr m_pCmdUsbPedalsMotor = IntPtr.Zero;
        /// <summary>
        /// Adapter pointers, each queried as WHEEL_PERIPHERAL from the shifter, pedals or handbrake
        /// handle. DeviceUsbAdapterInterfaceQuery fills only those whose handle is open and whose
        /// pointer is still zero.
        /// </summary>
        private IntPtr m_pCmdUsbAdapterShifter = IntPtr.Zero;
        private IntPtr m_pCmdUsbAdapterPedals = IntPtr.Zero;
        private IntPtr m_pCmdUsbAdapterHandbrake = IntPtr.Zero;

        /// <summary>
        /// Managed copies of the info read by DeviceInfoGet, one per device kind. The wheel copy is
        /// the baseline that HasWheelSettingsChanged compares against and replaces. DeviceRelease
        /// resets all four to default values.
        /// </summary>
        private FS_DEVICE_INFO m_DeviceWheelBaseInfo;
        private FS_DEVICE_INFO m_DevicePedalsInfo;
        private FS_DEVICE_INFO m_DeviceShifterInfo;
        private FS_DEVICE_INFO m_DeviceHandbrakeInfo;

        /// <summary>
        /// Set from the return values of the Enumerate methods in DeviceEnumerate.
        /// PrivatePropertySet also sets the pedals flag for a PEDAL device. DeviceRelease does not
        /// clear these flags.
        /// </summary>
        private bool m_IsDeviceWheelBaseFound = false;
        private bool m_IsDevicePedalsViaUsbFound = false;
        private bool m_IsDeviceShifterViaUsbFound = false;
        private bool m_IsDeviceHandbrakeViaUsbFound = false;

        /// <summary>
        /// Created in DeviceEnumerate only after USB pedals were enumerated and their interfaces
        /// queried, so it stays null for wheel, shifter and handbrake instances.
        /// PrivateUsbPedalsConfigPropertySet checks it for null before use.
        /// </summary>
        public FSCplCommandUsbPedalsConfig CommandUsbPedalsConfig = null;

        /// <summary>
        /// Defaults to 1 and is replaced by UtilDevice.BRFTickFrequencyGet(PedalsType) whenever
        /// PrivatePropertySet handles a wheel or pedal device.
        /// </summary>
        public int BRFTickFrequency
        {
            get;
            private set;
        } = 1;

        /// <summary>
        /// Defaults to 5 and is replaced by UtilDevice.BRGTickFrequencyGet(PedalsType) in the same
        /// shared wheel/pedal branch of PrivatePropertySet.
        /// </summary>
        public int BRGTickFrequency
        {
            get;
            private set;
        } = 5;

        /// <summary>
        /// Recomputed by TuningMenuSenInitialize from the base's maximum rotation plus 10, and the
        /// 10 is removed again for bases without multiple top-level collections. Example: a
        /// reported maximum of 1080 gives 1090 on a multi-collection base and 1080 on any other
        /// base.
        /// </summary>
        public int SteeringWheelSenAuto
        {
            get;
            set;
        } = 1090;

        /// <summary>
        /// Filled from FSWheelAngleGet when that call returns 0, or else set to
        /// SteeringWheelSenAuto. PrivateSetSenNoTM overwrites it after a successful angle write.
        /// </summary>
        public int SteeringWheelNoTmMaxWheelRotation
        {
            get;
            private set;
        } = 1090;

        /// <summary>
        /// TuningMenuSenInitialize assigns 90 again for every wheel device, so the initializer
        /// matters only for instances that are not a wheel.
        /// </summary>
        public int SENMin
        {
            get;
            private set;
        } = 90;

        /// <summary>
        /// Backing fields of the notifying properties at the end of the class. Writing a field
        /// directly, as TuningMenuSenInitialize and PrivateSetSenNoTM do with m_SEN, changes the
        /// value without raising PropertyChanged.
        /// </summary>
        private bool m_IsWbPedalsManualModeEnabled = false;
        private bool m_IsUsbPedalsManualModeEnabled = false;
        private int m_UsbBrf;
        private int m_SEN = 0;
        private int m_CBP = 0;
        private int m_MPS = 0;
        private int m_ACP = 0;
        private bool m_IsOnHighTorqueMode = false;
        private float m_CurrentMaxTorque = 0;
        private bool m_IsShifterModeHConnected = false;
        private bool m_IsShifterModeHConnectedViaUSB = false;
        private bool m_IsShifterViaUSBCalibrationRequired = false;
        private bool m_IsControlsEnabled = false;

        /// <summary>
        /// Constructed only in the wheel branch of DeviceEnumerate, right after a successful
        /// WheelBaseEnumerate. HasWheelSettingsChanged returns early without an open wheel handle,
        /// so whenever it reaches its final lines this object already exists.
        /// </summary>
        public FSUIElementsProperties UIElementsProperties { get; private set; }

        /// <summary>
        /// Created only when the TUNING_MENU interface was obtained, and guarded so that at most
        /// one instance is built per object. It stays null on bases where that query fails.
        /// </summary>
        public FSWheelTuningMenu WheelTuningMenu { get; private set; }

        /// <summary>
        /// Replaced by a new instance on every SteeringWheelMouseSettingsSet call, so it always
        /// reflects the rim and module types stored at that moment.
        /// </summary>
        public FSWheelMouseEmulation WheelMouseEmulation { get; private set; }



        /// <summary>
        /// The relays are built before enumeration, so every command bound by CommandRelaySet
        /// exists even when enumeration fails. A failed enumeration does not throw; it only leaves
        /// the found flags false and the pointers zero.
        /// </summary>
        public FSDeviceSdk(string SymbolicLinkName)
        {
            UtilLogger.Log("FSDeviceSdk SymbolicLinkName:" + SymbolicLinkName);

            CommandRelaySet();
            DeviceEnumerate(SymbolicLinkName);
        }

        /// <summary>
        /// The product id parsed from the link picks exactly one branch. Any id not recognised as
        /// USB pedals, shifter or handbrake is treated as a wheel base. Within each branch,
        /// properties are set before interfaces are queried because later steps read those
        /// properties.
        /// </summary>
        private void DeviceEnumerate(string SymbolicLinkName)
        {
            if (UtilDevice.IsProductIdUsbPedals(UtilDevice.ProductIdGet(SymbolicLinkName)))
            {
                m_IsDevicePedalsViaUsbFound = PedalsEnumerate(SymbolicLinkName);
                if (m_IsDevicePedalsViaUsbFound)
                {
                    // Must run before the adapter test below, because IsUsbPedalsViaAdapter reads
                    // ProductId, which PrivatePropertySet assigns from this device's info.
                    PrivatePropertySet(m_DevicePedalsInfo);
                    if (IsUsbPedalsViaAdapter)
                    {
                        // The adapter path fills only m_pCmdUsbAdapterPedals. The direct path
                        // fills m_pCmdUsbPedals and m_pCmdUsbPedalsMotor.
                        DeviceUsbAdapterInterfaceQuery();
                    }
                    else
                    {
                        DeviceUsbPedalsInterfaceQuery();
                    }

                    // Built after the interface query so it receives whatever m_pCmdUsbPedals
                    // holds at this point. The next call then reads the calibration mode and brake
                    // gain through it.
                    CommandUsbPedalsConfig = new FSCplCommandUsbPedalsConfig(m_pCmdUsbPedals, m_DevicePedalsInfo);
                    PrivateUsbPedalsConfigPropertySet();
                }
            }
            else if (UtilDevice.IsProductIdUsbShifter(UtilDevice.ProductIdGet(SymbolicLinkName)))
            {
                m_IsDeviceShifterViaUsbFound = ShifterEnumerate(SymbolicLinkName);
                if (m_IsDeviceShifterViaUsbFound)
                {
                    PrivatePropertySet(m_DeviceShifterInfo);
                    // Only the shifter handle is open on this instance, so of the three adapter
                    // blocks only the shifter one can run.
                    DeviceUsbAdapterInterfaceQuery();
                }
            }
            else if (UtilDevice.IsProductIdUsbHandbrake(UtilDevice.ProductIdGet(SymbolicLinkName)))
            {
                m_IsDeviceHandbrakeViaUsbFound = HandbrakeEnumerate(SymbolicLinkName);
                if (m_IsDeviceHandbrakeViaUsbFound)
                {
                    PrivatePropertySet(m_DeviceHandbrakeInfo);
                    DeviceUsbAdapterInterfaceQuery();
                }
            }
            else
            {
                // Fallback for all other product ids. Each step below depends on state set by the
                // step before it, so the order must be kept.
                m_IsDeviceWheelBaseFound = WheelBaseEnumerate(SymbolicLinkName);
                if (m_IsDeviceWheelBaseFound)
                {
                    // Reads WheelType as the device reported it.
                    // CompCSWV25RealHardwareCheckAndShow, called next, may overwrite WheelType in
                    // the stored copy, which would change what the mode checks see.
                    MainWindow.m_sidepanel.WheelBaseModeStringSet(WheelBaseModeGet());

                    CompCSWV25RealHardwareCheckAndShow();
                    // Sets IsWheelRimConnected, the capability flags and the firmware strings.
                    // SteeringWheelInterfaceUpdate and the MPS, ACP and CBP reads further down
                    // rely on these values.
                    PrivatePropertySet(m_DeviceWheelBaseInfo);
                    DeviceWheelBaseInterfaceQuery();

                    // Runs after the interface query because it reads the current wheel angle
                    // through m_pCmdWheel.
                    TuningMenuSenInitialize();

                    // Must exist before the tuning menu is built, because it is passed into the
                    // FSWheelTuningMenu constructor.
                    UIElementsProperties = new FSUIElementsProperties(this);

                    // The null test keeps a second tuning menu, and with it a second event
                    // listener, from being created for this object.
                    if (IntPtr.Zero != m_pCmdWheelTuningMenu && WheelTuningMenu == null)
                    {
                        WheelTuningMenu = new FSWheelTuningMenu(m_pCmdWheelTuningMenu, m_DeviceWheelBaseInfo, UIElementsProperties);

                        WheelTuningMenu.TuningMenuEventListenerStart();
                    }

                    // Called with its default argument, so existing rim interfaces are not
                    // destroyed first. It queries rim interfaces and builds the mouse emulation
                    // only when a rim is connected.
                    SteeringWheelInterfaceUpdate();

                    // Every call in this block goes through the wheel command interface, so the
                    // block is skipped when that query failed.
                    if (IntPtr.Zero != m_pCmdWheel)
                    {
                        // Enables the operation-hours report before triggering one.
                        // OperationHoursCounterReportTriggerDisable later turns the enable off
                        // again.
                        FSWheelOperationHoursCounterReportEnable(m_pCmdWheel, true);
                        FSWheelOperationHoursCounterReportTrigger(m_pCmdWheel);

                        // Full read with the default false argument, so the combined pedals,
                        // paddle shifter, PS-to-PC and pedal calibration states are loaded as well
                        // as the rev stripe state.
                        PrivateWheelConfigPropertySet();

                        FSWheelUsbReportTrigger(m_pCmdWheel, 0);

                        // The change flags are thrown away here. The calls are made for their side
                        // effect of storing the current MPS and ACP values.
                        bool hasMpsChanged = false;
                        bool hasAcpModeChanged = false;
                        PrivateGetMultiPositionSwitchMode(ref hasMpsChanged);
                        PrivateGetAnalogueClutchPaddleMode(ref hasAcpModeChanged);
                        PrivateGetCBP();

                        // Loads CurrentMaxTorque once at start. HasWheelSettingsChanged calls it
                        // again only when the torque level changes.
                        CurrentMaxTorqueGet();
                    }

                    // Uses WheelType after any replacement by CompCSWV25RealHardwareCheckAndShow.
                    UIElementsProperties.SetPropertiesWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                }

                // Runs in the wheel branch even when WheelBaseEnumerate failed.
                MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
            }
        }

        /// <summary>
        /// Order matters. The tuning menu listener is stopped before its interface is destroyed,
        /// and interfaces are destroyed before the handles they were queried from are released.
        /// Every handle and pointer ends at zero. The found flags, the bindable properties and the
        /// WheelTuningMenu, UIElementsProperties and CommandUsbPedalsConfig references are left
        /// unchanged.
        /// </summary>
        public void DeviceRelease()
        {
            if (WheelTuningMenu != null)
            {
                WheelTuningMenu.TuningMenuEventListenerEnd();
            }

            m_DeviceWheelBaseInfo = new FS_DEVICE_INFO();
            m_DevicePedalsInfo = new FS_DEVICE_INFO();
            m_DeviceShifterInfo = new FS_DEVICE_INFO();
            m_DeviceHandbrakeInfo = new FS_DEVICE_INFO();

            DeviceWheelBaseInterfaceDestroy();
            DeviceSteeringWheelInterfaceDestroy();
            DeviceUsbPedalsInterfaceDestroy();
            DeviceUsbAdapterInterfaceDestroy();

            // FSDeviceRelease is called for all four handles, including those that were never
            // opened and are still zero.
            FSDeviceRelease(m_hDeviceWheel);
            FSDeviceRelease(m_hDevicePedals);
            FSDeviceRelease(m_hDeviceShifter);
            FSDeviceRelease(m_hDeviceHandbrake);

            m_hDeviceWheel = IntPtr.Zero;
            m_hDevicePedals = IntPtr.Zero;
            m_hDeviceShifter = IntPtr.Zero;
            m_hDeviceHandbrake = IntPtr.Zero;
        }

        /// <summary>
        /// Opens the device behind the link and accepts it only if its info reports type WHEEL. The
        /// error code from FSEnumerateInstance2 is not used. When false is returned the handle is
        /// always zero again, but m_DeviceWheelBaseInfo keeps whatever DeviceInfoGet read.
        /// </summary>
        private bool WheelBaseEnumerate(string SymbolicLinkName)
        {
            Int32 errorCode = 0;
            m_hDeviceWheel = FSEnumerateInstance2(SymbolicLinkName, ref errorCode);
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("FSDeviceSdk::WheelBaseEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDeviceWheel");
                return false;
            }

            DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);

            if (m_DeviceWheelBaseInfo.Type != (UInt32)FS_DEVICE_TYPE.WHEEL)
            {
                UtilLogger.Log("FSDeviceSdk::WheelBaseEnumerate m_DeviceWheelBaseInfo.Type != FS_DEVICE_TYPE.WHEEL");
                FSDeviceRelease(m_hDeviceWheel);
                m_hDeviceWheel = IntPtr.Zero;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as WheelBaseEnumerate, but it expects type PEDAL and uses the pedals handle
        /// and info.
        /// </summary>
        private bool PedalsEnumerate(string SymbolicLinkName)
        {
            Int32 errorCode = 0;
            m_hDevicePedals = FSEnumerateInstance2(SymbolicLinkName, ref errorCode);
            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDevicePedals");
                return false;
            }

            DeviceInfoGet(m_hDevicePedals, ref m_DevicePedalsInfo);
            if (m_DevicePedalsInfo.Type != (UInt32)FS_DEVICE_TYPE.PEDAL)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsEnumerate m_DevicePedalsInfo.Type != FS_DEVICE_TYPE.PEDAL");
                FSDeviceRelease(m_hDevicePedals);
                m_hDevicePedals = IntPtr.Zero;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern, expecting type SHIFTER. It is public, unlike the wheel and pedal versions,
        /// and it overwrites any shifter handle already held.
        /// </summary>
        public bool ShifterEnumerate(string SymbolicLinkName)
        {
            Int32 errorCode = 0;
            m_hDeviceShifter = FSEnumerateInstance2(SymbolicLinkName, ref errorCode);
            if (IntPtr.Zero == m_hDeviceShifter)
            {
                UtilLogger.Log("FSDeviceSdk::ShifterEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDeviceShifter");
                return false;
            }

            DeviceInfoGet(m_hDeviceShifter, ref m_DeviceShifterInfo);
            if (m_DeviceShifterInfo.Type != (UInt32)FS_DEVICE_TYPE.SHIFTER)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsEnumerate ShifterEnumerate.Type != FS_DEVICE_TYPE.SHIFTER");
                FSDeviceRelease(m_hDeviceShifter);
                m_hDeviceShifter = IntPtr.Zero;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern, expecting type HANDBRAKE, using the handbrake handle and info.
        /// </summary>
        public bool HandbrakeEnumerate(string SymbolicLinkName)
        {
            Int32 errorCode = 0;
            m_hDeviceHandbrake = FSEnumerateInstance2(SymbolicLinkName, ref errorCode);
            if (IntPtr.Zero == m_hDeviceHandbrake)
            {
                UtilLogger.Log("FSDeviceSdk::HandbrakeEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDeviceHandbrake");
                return false;
            }

            DeviceInfoGet(m_hDeviceHandbrake, ref m_DeviceHandbrakeInfo);
            if (m_DeviceHandbrakeInfo.Type != (UInt32)FS_DEVICE_TYPE.HANDBRAKE)
            {
                UtilLogger.Log("FSDeviceSdk::HandbrakeEnumerate ShifterEnumerate.Type != FS_DEVICE_TYPE.HANDBRAKE");
                FSDeviceRelease(m_hDeviceHandbrake);
                m_hDeviceHandbrake = IntPtr.Zero;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Queries six interfaces from the wheel handle in turn. A failure is only logged and does
        /// not stop the remaining queries, so any subset of the pointers may end up usable. Callers
        /// test each pointer for zero themselves.
        /// </summary>
        private void DeviceWheelBaseInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery failed! IntPtr.Zero == hDevice");
                return;
            }

            int errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.WHEEL, ref m_pCmdWheel);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.LED_REVS_WHEEL_BASE, ref m_pCmdWheelLedRevsBase);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_REVS_WHEEL_BASE failed! " + errorCode);
            }

            // Rumble for pedals attached to the base is reached through the wheel handle and kept
            // in m_pCmdWheelCspMotor.
            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.RUMBLE_PEDALS, ref m_pCmdWheelCspMotor);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery RUMBLE_PEDALS failed! " + errorCode);
            }

            // WHEEL_PERIPHERAL on the wheel handle gives the pedals-via-base interface. The same
            // interface type on a USB handle gives that device's own peripheral interface.
            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdPedalsViaWheelBase);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery PEDALS via WB failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.TUNING_MENU, ref m_pCmdWheelTuningMenu);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery TUNING_MENU failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.FORCE_FEEDBACK, ref m_pCmdWheelFFB);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery FORCE_FEEDBACK failed! " + errorCode);
            }
        }

        /// <summary>
        /// Queries the five rim-specific interfaces from the wheel handle. It is reached through
        /// SteeringWheelInterfaceUpdate only while IsWheelRimConnected is true, so it runs again
        /// after a rim change.
        /// </summary>
        private void DeviceSteeringWheelQuery()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery failed! IntPtr.Zero == hDevice");
                return;
            }

            int errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.LED_REVS_WHEEL_STEERING_WHEEL, ref m_pCmdWheelLedRevsRim);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_REVS_WHEEL_RIM failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.LED_FLAG_WHEEL_STEERING_WHEEL, ref m_pCmdWheelLedFlags);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_FLAG_WHEEL_RIM failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.LED_BUTTONS, ref m_pCmdWheelLedButtons);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_BUTTONS failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.LED_DISPLAY_SEVEN_SEGMENT, ref m_pCmdWheelSevenSegmentLedDisplay);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_DISPLAY_SEVEN_SEGMENT failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDeviceWheel, (int)FS_INTERFACETYPE.RUMBLE_WHEEL, ref m_pCmdWheelMotor);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceInterfaceQuery RUMBLE_WHEEL failed! " + errorCode);
            }
        }

        /// <summary>
        /// Direct USB pedals get two interfaces from their own handle: the peripheral interface
        /// used by FSCplCommandUsbPedalsConfig and the pedal rumble interface.
        /// </summary>
        private void DeviceUsbPedalsInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("DeviceUsbPedalsInterfaceQuery failed! IntPtr.Zero == m_hDevicePedals");
                return;
            }

            int errorCode = FSDeviceQueryInterface(m_hDevicePedals, (int)FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbPedals);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceUsbPedalsInterfaceQuery PEDALS failed! " + errorCode);
            }

            errorCode = FSDeviceQueryInterface(m_hDevicePedals, (int)FS_INTERFACETYPE.RUMBLE_PEDALS, ref m_pCmdUsbPedalsMotor);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                UtilLogger.Log("DeviceUsbPedalsInterfaceQuery RUMBLE_PEDALS failed! " + errorCode);
            }
        }

        /// <summary>
        /// Each block runs only when its handle is open and its pointer is still zero, so a repeat
        /// call does not query an interface twice. The pedals block also requires
        /// IsUsbPedalsViaAdapter, which depends on ProductId having been set.
        /// </summary>
        private void DeviceUsbAdapterInterfaceQuery()
        {
            if (IntPtr.Zero != m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("DeviceUsbAdapterInterfaceQuery failed! IntPtr.Zero == m_hDeviceShifter");
                int errorCode = FSDeviceQueryInterface(m_hDeviceShifter, (int)FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapterShifter);
                if (FS_ERROR.SUCCESS != errorCode)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery m_hDeviceShifter failed! " + errorCode);
                }
            }

            if (IntPtr.Zero != m_hDeviceHandbrake && IntPtr.Zero == m_pCmdUsbAdapterHandbrake)
            {
                UtilLogger.Log("DeviceUsbAdapterInterfaceQuery failed! IntPtr.Zero == m_hDeviceHandbrake");
                int errorCode = FSDeviceQueryInterface(m_hDeviceHandbrake, (int)FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapterHandbrake);
                if (FS_ERROR.SUCCESS != errorCode)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery m_hDeviceHandbrake failed! " + errorCode);
                }
            }

            if (IsUsbPedalsViaAdapter && IntPtr.Zero != m_hDevicePedals && IntPtr.Zero == m_pCmdUsbAdapterPedals)
            {
                UtilLogger.Log("DeviceUsbAdapterInterfaceQuery failed! IntPtr.Zero == m_hDevicePedals");
                int errorCode = FSDeviceQueryInterface(m_hDevicePedals, (int)FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapterPedals);
                if (FS_ERROR.SUCCESS != errorCode)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery m_hDevicePedals failed! " + errorCode);
                }
            }
        }

        /// <summary>
        /// Zeroing every pointer after destroying it lets the zero tests elsewhere treat the
        /// interface as gone and lets a later query fill it again. FSInterfaceDestroy is called for
        /// zero pointers too.
        /// </summary>
        private void DeviceWheelBaseInterfaceDestroy()
        {
            FSInterfaceDestroy(m_pCmdWheel);
            FSInterfaceDestroy(m_pCmdWheelLedRevsBase);
            FSInterfaceDestroy(m_pCmdWheelCspMotor);
            FSInterfaceDestroy(m_pCmdWheelTuningMenu);
            FSInterfaceDestroy(m_pCmdWheelFFB);
            FSInterfaceDestroy(m_pCmdPedalsViaWheelBase);

            m_pCmdWheel = IntPtr.Zero;
            m_pCmdWheelLedRevsBase = IntPtr.Zero;
            m_pCmdWheelCspMotor = IntPtr.Zero;
            m_pCmdWheelTuningMenu = IntPtr.Zero;
            m_pCmdWheelFFB = IntPtr.Zero;
            m_pCmdPedalsViaWheelBase = IntPtr.Zero;
        }

        /// <summary>
        /// Also called from SteeringWheelInterfaceUpdate, either before a re-query when the button
        /// module changed or when no rim is connected. The base interfaces stay intact in both
        /// cases.
        /// </summary>
        private void DeviceSteeringWheelInterfaceDestroy()
        {
            FSInterfaceDestroy(m_pCmdWheelLedRevsRim);
            FSInterfaceDestroy(m_pCmdWheelLedFlags);
            FSInterfaceDestroy(m_pCmdWheelLedButtons);
            FSInterfaceDestroy(m_pCmdWheelSevenSegmentLedDisplay);
            FSInterfaceDestroy(m_pCmdWheelMotor);

            m_pCmdWheelLedRevsRim = IntPtr.Zero;
            m_pCmdWheelLedFlags = IntPtr.Zero;
            m_pCmdWheelLedButtons = IntPtr.Zero;
            m_pCmdWheelSevenSegmentLedDisplay = IntPtr.Zero;
            m_pCmdWheelMotor = IntPtr.Zero;
        }

        /// <summary>
        /// Releases the two direct USB pedal interfaces. The adapter pedal pointer is handled by
        /// DeviceUsbAdapterInterfaceDestroy.
        /// </summary>
        private void DeviceUsbPedalsInterfaceDestroy()
        {
            FSInterfaceDestroy(m_pCmdUsbPedals);
            FSInterfaceDestroy(m_pCmdUsbPedalsMotor);

            m_pCmdUsbPedals = IntPtr.Zero;
            m_pCmdUsbPedalsMotor = IntPtr.Zero;
        }

        /// <summary>
        /// Releases all three adapter pointers, whichever of them were actually queried.
        /// </summary>
        private void DeviceUsbAdapterInterfaceDestroy()
        {
            FSInterfaceDestroy(m_pCmdUsbAdapterShifter);
            FSInterfaceDestroy(m_pCmdUsbAdapterHandbrake);
            FSInterfaceDestroy(m_pCmdUsbAdapterPedals);

            m_pCmdUsbAdapterShifter = IntPtr.Zero;
            m_pCmdUsbAdapterHandbrake = IntPtr.Zero;
            m_pCmdUsbAdapterPedals = IntPtr.Zero;
        }

        /// <summary>
        /// Marshals the struct into an unmanaged buffer sized from its managed layout and lets
        /// FSDeviceInfoGet fill the buffer. The result is copied back into the caller's struct. The
        /// return value of FSDeviceInfoGet is not checked. If the call or the copy throws, the
        /// exception is only logged and DeviceInfo keeps the value it came in with, which the
        /// logging below then prints.
        /// </summary>
        private void DeviceInfoGet(IntPtr hDevice, ref FS_DEVICE_INFO DeviceInfo)
        {
            int ibuffsize = System.Runtime.InteropServices.Marshal.SizeOf(DeviceInfo);

            IntPtr lpBuffInfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(ibuffsize);
            // Copies the incoming struct into the buffer first, so the native call starts from the
            // caller's current values rather than from uninitialised memory.
            System.Runtime.InteropServices.Marshal.StructureToPtr(DeviceInfo, lpBuffInfo, true);
            try
            {
                FSDeviceInfoGet(hDevice, lpBuffInfo);
                // DeviceInfo is replaced only when this line completes, and the caller sees the
                // result through the ref parameter.
                DeviceInfo = (FS_DEVICE_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lpBuffInfo, typeof(FS_DEVICE_INFO));
            }
            catch (Exception Ex)
            {
                UtilLogger.Log("FanatecDevice::DeviceInfoGet failed! " + Ex);
            }

            // Logging runs whether or not the read succeeded.
            UtilLogger.Log("FanatecDevice::DeviceInfoGet");
            UtilLogger.Log("Device Product ID: " + DeviceInfo.ProductId);
            UtilLogger.Log("Device Name: " + DeviceInfo.Name);
            UtilLogger.Log("Device Type: " + DeviceInfo.Type);
            string FirmwareVersionWheelBase = String.Format("{0}.{1}.{2}.{3} Status:{4}",
                DeviceInfo.FirmwareVersion.Major,
                DeviceInfo.FirmwareVersion.Minor,
                DeviceInfo.FirmwareVersion.Patch,
                DeviceInfo.FirmwareVersion.Revision,
                DeviceInfo.FirmwareVersion.Status);

            UtilLogger.Log("Firmware Version Wheel Base: " + FirmwareVersionWheelBase);
            // Fields reached through the Wheel part of the info are logged only when Type is
            // WHEEL.
            if ((UInt32)FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                UtilLogger.Log("Wheel Type: " + DeviceInfo.u.Wheel.WheelType);
                UtilLogger.Log("Base Type: " + DeviceInfo.u.Wheel.BaseType);
                UtilLogger.Log("Steering Wheel Type: " + DeviceInfo.u.Wheel.SteeringWheelType);
                UtilLogger.Log("Pedal Type: " + DeviceInfo.u.Wheel.WheelBasePedalsType);

                string FirmwareVersionWheelRim = String.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Status);

                string FirmwareVersionWheelBaseMotor = String.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Status);

                string FirmwareVersionWheelBaseWQR = String.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Status);

                UtilLogger.Log("Firmware Version Rim: " + FirmwareVersionWheelRim);
                UtilLogger.Log("Firmware Version Motor Major: " + FirmwareVersionWheelBaseMotor);
                UtilLogger.Log("Firmware Version WQR: " + FirmwareVersionWheelBaseWQR);

                UtilLogger.Log("IsAPMConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected);
                UtilLogger.Log("SteeringWheelModuleType: " + DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                string FirmwareVersionWheelRimButtonModule = String.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Status);

                UtilLogger.Log("FirmwareVersionRimModule: " + FirmwareVersionWheelRimButtonModule);
            }

            // The buffer is freed after logging, on both the success path and the caught-exception
            // path.
            if (IntPtr.Zero != lpBuffInfo)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(lpBuffInfo);
                lpBuffInfo = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Passes the event handle unchanged to the SDK for the wheel handle only. It returns false
        /// when no wheel is open or when the SDK returns any nonzero code.
        /// </summary>
        public bool DeviceSettingsChangedEventSubscribe(IntPtr hEvent)
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("FSDeviceSdk::DeviceSettingsChangedEventSubscribe IntPtr.Zero == m_hDeviceWheel!");
                return false;
            }

            int errorCode = FSDeviceSettingsChangedSubscribe(m_hDeviceWheel, hEvent);
            if (0 != errorCode)
            {
                UtilLogger.Log("FSDeviceSdk::DeviceSettingsChangedEventSubscribe FSDeviceSettingsChangedSubscribe failed!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads fresh wheel info into a temporary struct and compares ten fields with the stored
        /// copy. It also re-reads MPS, ACP and CBP from the device. On any difference it adopts the
        /// new info, reapplies the comp-mode replacement, refreshes all properties and rebuilds
        /// what depends on the changed parts. The hotkey state, the busy flag, the UI base
        /// properties and the side panel firmware copy are updated on every call. The return value
        /// says whether anything changed.
        /// </summary>
        public bool HasWheelSettingsChanged()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("FSDeviceSdk::IsRimChangeDetected IntPtr.Zero == m_hDeviceWheel!");
                return false;
            }

            // A separate struct keeps m_DeviceWheelBaseInfo as the comparison baseline until a
            // change is confirmed.
            FS_DEVICE_INFO DeviceWheelBaseInfoTemp = new FS_DEVICE_INFO();
            DeviceInfoGet(m_hDeviceWheel, ref DeviceWheelBaseInfoTemp);

            // The firmware comparisons below look only at Major. A rim going from 3.1 to 3.2
            // reports no change, while 3.x to 4.0 does. WheelType is not compared, so the
            // WheelType replacement made on the stored copy does not cause every call to report a
            // change.
            bool HasRimChange = (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == DeviceWheelBaseInfoTemp.u.Wheel.SteeringWheelType) ? false : true;
            bool HasPedalsViaWbChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType == DeviceWheelBaseInfoTemp.u.Wheel.WheelBasePedalsType) ? false : true;
            bool HasShifterModeViaWbChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState == DeviceWheelBaseInfoTemp.u.Wheel.WheelBaseShifterState) ? false : true;
            bool HasApmChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected) ? false : true;
            bool HasButtonModuleChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.SteeringWheelModuleType) ? false : true;
            bool HasRimFirmwareVersionChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major) ? false : true;
            bool HasButtonModuleFirmwareVersionChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major) ? false : true;
            bool HasWQRFirmwareVersionChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major) ? false : true;
            bool HasWheelBaseTorqueLevelChange = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel) ? false : true;
            bool HasWheelConfigExtChanged = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt == DeviceWheelBaseInfoTemp.u.Wheel.WheelExtInfo.WheelConfigExt) ? false : true;

            // These reads run before PrivatePropertySet, so they use
            // HasWheelRimMultiPositionSwitch and HasWheelRimClutchPaddles from the previous
            // refresh. A rim attached since then is still gated by the capabilities of the rim
            // that was there before.
            bool hasMpsChanged = false;
            bool hasAcpModeChanged = false;
            PrivateGetMultiPositionSwitchMode(ref hasMpsChanged);
            PrivateGetAnalogueClutchPaddleMode(ref hasAcpModeChanged);
            PrivateGetCBP();

            // Bitwise OR on values that are all computed already. It gives the same result as ||
            // here.
            bool hasSettingsChanged = HasRimChange
                | HasRimFirmwareVersionChange
                | HasButtonModuleFirmwareVersionChange
                | HasWQRFirmwareVersionChange
                | HasPedalsViaWbChange
                | HasShifterModeViaWbChange
                | HasApmChange
                | HasButtonModuleChange
                | HasWheelBaseTorqueLevelChange
                | HasWheelConfigExtChanged
                | hasMpsChanged
                | hasAcpModeChanged;

            // Only some of the flags are logged. Torque level, button module, config bits, MPS and
            // ACP changes are not written out individually.
            if (hasSettingsChanged)
            {
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasRimChange: " + HasRimChange);
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasPedalsViaWbChange: " + HasPedalsViaWbChange);
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasShifterModeViaWbChange: " + HasShifterModeViaWbChange);
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasRimFirmwareVersionChange: " + HasRimFirmwareVersionChange);
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasButtonModuleFirmwareVersionChange: " + HasButtonModuleFirmwareVersionChange);
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasWQRFirmwareVersionChange: " + HasWQRFirmwareVersionChange);
                UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasApmChange: " + HasApmChange);
                UtilLogger.Log("************************* FSDeviceSdk::HasWheelSettingsChanged *************************");

                // The temp copy becomes the new baseline, and the comp-mode replacement then
                // rewrites WheelType in the stored copy. PrivatePropertySet receives the temp
                // copy, but it reads most wheel fields from m_DeviceWheelBaseInfo, which now holds
                // the replaced WheelType.
                m_DeviceWheelBaseInfo = DeviceWheelBaseInfoTemp;
                CompCSWV25RealHardwareCheckAndShow();
                PrivatePropertySet(DeviceWheelBaseInfoTemp);

                // A new or removed rim re-queries or destroys the rim interfaces and rebuilds the
                // mouse emulation through SteeringWheelInterfaceUpdate.
                if (HasRimChange)
                {
                    SteeringWheelInterfaceUpdate();
                }

                // With a module change the mouse emulation is rebuilt, and the rim interfaces are
                // destroyed before re-querying only when the new module type is nonzero. Example:
                // module type 0 becoming 5 passes true, while 5 becoming 0 passes false.
                // MainWindow.m_device.DeviceInfoRefresh runs for either kind of change.
                if (HasApmChange || HasButtonModuleChange)
                {
                    if (HasButtonModuleChange)
                    {
                        SteeringWheelMouseSettingsSet();
                        SteeringWheelInterfaceUpdate(0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType ? false : true);
                    }

                    MainWindow.m_device.DeviceInfoRefresh();
                }

                // Uses the new torque level from the temp info, then reloads CurrentMaxTorque from
                // the device.
                if (HasWheelBaseTorqueLevelChange)
                {
                    TorqueModeUpdate(DeviceWheelBaseInfoTemp);
                    CurrentMaxTorqueGet();
                }
            }

            // Runs on every call, changed or not, whenever a mouse emulation exists.
            if (WheelMouseEmulation != null)
            {
                WheelMouseEmulation.HotKeyStateUpdate();
            }

            // Bit value 16 of WheelConfigExt drives IsWbPedalsBusy. Example: WheelConfigExt 19
            // gives 19 & 16 = 16, so the flag is true; 15 gives 0, so it is false.
            IsWbPedalsBusy = 0 == (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 16) ? false : true;
            UIElementsProperties.SetPropertiesWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            MainWindow.m_sidepanel.CopyWheelBaseFirmwareInformation();

            return hasSettingsChanged;
        }


        /// <summary>
        /// Wires each command to its private handler. Only the gain, SEN and CBP commands pass
        /// their command parameter on; the others ignore it.
        /// </summary>
        private void CommandRelaySet()
        {
            CmdPedalsManualMode = new FSUiCommandRelay(
                (param) =>
                {
                    PrivatePedalsManualMode();
                }
            );
            CmdPedalsCombined = new FSUiCommandRelay(
                (param) =>
                {
                    PrivatePedalsCombined();
                }
            );
            CmdSQShifterMapped = new FSUiCommandRelay(
                (param) =>
                {
                    PrivateSQShifterMapped();
                }
            );
            CmdDisableRevStripe = new FSUiCommandRelay(
                (param) =>
                {
                    // Passing false makes PrivateEnableRevStripe read the device state and store
                    // its inverse, so each use of this command flips the rim rev stripe.
                    PrivateEnableRevStripe(false);
                }
            );
            CmdDisableRevStripeBase = new FSUiCommandRelay(
                (param) =>
                {
                    PrivateDisableRevStripeBase();
                }
            );
            CmdCswV2CompatEnable = new FSUiCommandRelay(
                (param) =>
                {
                    PrivateCswV2CompatEnable();
                }
            );
            CmdUsbGainChange = new FSUiCommandRelay(
                (param) =>
                {
                    PrivateUsbGainChange(param);
                }
            );
            CmdSetSenNoTM = new FSUiCommandRelay(
                (param) =>
                {
                    PrivateSetSenNoTM(param);
                }
            );
            CmdCBPSet = new FSUiCommandRelay(
                (param) =>
                {
                    PrivateSetCBP(param);
                }
            );
        }

        /// <summary>
        /// Does nothing unless the stored info is of type WHEEL. On single-collection bases m_SEN
        /// comes from the device's current angle. On multi-collection bases it comes from the saved
        /// SenNoTM setting. m_SEN is written directly, so no SEN notification is raised here.
        /// </summary>
        private void TuningMenuSenInitialize()
        {
            if ((UInt32)FS_DEVICE_TYPE.WHEEL == m_DeviceWheelBaseInfo.Type)
            {
                // Example: a maximum rotation of 1080 gives 1090. The next branch subtracts the 10
                // again.
                SteeringWheelSenAuto = (int)FSUtilWheelBaseMaxRotationGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType) + 10;

                if (!HasWheelBaseMultipleTopLevelCollection)
                {
                    SteeringWheelSenAuto -= 10;

                    int maxWheelRotation = 0;

                    int ret = 0;
                    if (IntPtr.Zero != m_pCmdWheel)
                    {
                        ret = FSWheelAngleGet(m_pCmdWheel, ref maxWheelRotation);
                    }

                    // A return value of 0 from FSWheelAngleGet counts as success. Any other value,
                    // or a missing wheel interface (which leaves ret at 0 and the angle at 0),
                    // decides what is used here.
                    SteeringWheelNoTmMaxWheelRotation = ret == 0 ? maxWheelRotation : SteeringWheelSenAuto;
                    m_SEN = SteeringWheelNoTmMaxWheelRotation;
                }
                else
                {
                    m_SEN = Settings.Default.SenNoTM;
                }
                SENMin = 90;
                SENTickFrequency = UtilDevice.SENTickFrequencyGet();
            }
        }

        /// <summary>
        /// Pushes the current info to the tuning menu, then queries or destroys the rim interfaces
        /// according to IsWheelRimConnected. The caller must refresh that property first. The
        /// method always returns true.
        /// </summary>
        private bool SteeringWheelInterfaceUpdate(bool HasButtonModuleChange = false)
        {
            if (HasButtonModuleChange)
            {
                DeviceSteeringWheelInterfaceDestroy();
            }

            if (WheelTuningMenu != null)
            {
                WheelTuningMenu.UpdateDeviceInfo(m_DeviceWheelBaseInfo);
            }

            if (IsWheelRimConnected)
            {
                // After the query, only the rim-related configuration is re-read, and the mouse
                // emulation is rebuilt for the current rim.
                DeviceSteeringWheelQuery();
                PrivateWheelConfigPropertySet(true);
                SteeringWheelMouseSettingsSet();
                MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
            }
            else
            {
                DeviceSteeringWheelInterfaceDestroy();
            }

            return true;
        }

        /// <summary>
        /// Needs the wheel command interface. It builds a new emulation from the stored rim and
        /// module types and from the base's collection layout, replacing any earlier instance.
        /// </summary>
        private void SteeringWheelMouseSettingsSet()
        {
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("FSDeviceSdk::SteeringWheelMouseSettingsSet IntPtr.Zero == m_pCmdWheel");
                return;
            }

            WheelMouseEmulation = new FSWheelMouseEmulation(
                m_pCmdWheel,
                m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType,
                HasWheelBaseMultipleTopLevelCollection);
        }

        /// <summary>
        /// Three cases. Pedals with BRF on the base flip manual mode from the device's current auto
        /// state; for example, auto true makes the manual flag true and writes calibration mode
        /// false. USB pedals apply the current IsUsbPedalsManualModeEnabled value, which itself
        /// stays the same; for example, true writes CalibrationModeSet(false). With neither, the
        /// base manual flag is cleared.
        /// </summary>
        private void PrivatePedalsManualMode()
        {
            if (HasTuningMenuBrf)
            {
                bool isAutoMode = false;
                FSWheelPeripheralIsAutoCalibrationMode(m_pCmdPedalsViaWheelBase, ref isAutoMode);
                IsWbPedalsManualModeEnabled = isAutoMode;
                FSWheelPeripheralCalibrationModeSet(m_pCmdPedalsViaWheelBase, IsWbPedalsManualModeEnabled ? false : true);
            }
            else if (IsPedalsConnectedViaUsb)
            {
                bool isAutoMode = !IsUsbPedalsManualModeEnabled;
                IsUsbPedalsManualModeEnabled = !isAutoMode;
                CommandUsbPedalsConfig.CalibrationModeSet(isAutoMode);
            }
            else
            {
                IsWbPedalsManualModeEnabled = false;
            }
        }

        /// <summary>
        /// The toggles below share one pattern: read the setting, store its inverse and write that
        /// inverse back. Return codes are ignored, so a failed read leaves tempState at 0 and the
        /// setting is written as enabled.
        /// </summary>
        private void PrivatePedalsCombined()
        {
            UtilLogger.Log("FSDeviceSdk::PrivatePedalsCombined");

            int tempState = 0;
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.COMBINED_PEDALS, ref tempState);
            IsCombinedPedalsEnabled = 0 == tempState ? true : false;

            FSWheelSettingEnable(m_pCmdWheel, FS_WHEEL_SETTING.COMBINED_PEDALS, IsCombinedPedalsEnabled);
        }

        private void PrivateSQShifterMapped()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateSQShifterMapped");

            int tempState = 0;
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.SHIFTER_PADDLES_TO_SHIFTER_SQ, ref tempState);
            IsShifterPaddlesAsShifterSQEnabled = 0 == tempState ? true : false;

            FSWheelSettingEnable(m_pCmdWheel, FS_WHEEL_SETTING.SHIFTER_PADDLES_TO_SHIFTER_SQ, IsShifterPaddlesAsShifterSQEnabled);
        }

        /// <summary>
        /// With the default false the state is flipped from the device. With true, the current
        /// IsSteeringWheelRevStripeEnabled value is written as it stands. Both paths persist the
        /// value in the user settings.
        /// </summary>
        private void PrivateEnableRevStripe(bool bSyncSettingOnNewDriverInstall = false)
        {
            UtilLogger.Log("FSDeviceSdk::PrivateEnableRevStripe");

            if (false == bSyncSettingOnNewDriverInstall)
            {
                int tempState = 0;
                FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.LED_STRIPE_STEERING_WHEEL, ref tempState);
                IsSteeringWheelRevStripeEnabled = 0 == tempState ? true : false;
            }

            FSWheelSettingEnable(m_pCmdWheel, FS_WHEEL_SETTING.LED_STRIPE_STEERING_WHEEL, IsSteeringWheelRevStripeEnabled);
            Settings.Default.IsSteeringWheelRevStripeEnabled = IsSteeringWheelRevStripeEnabled;
            Settings.Default.Save();
        }

        /// <summary>
        /// Reads LED_REVS_WHEEL_BASE and stores the inverse in IsBaseRevStripeDisabled. That same
        /// value is then written as the setting's enable flag. Example: the device reports 0, so
        /// the property becomes true and the setting is written as enabled.
        /// </summary>
        private void PrivateDisableRevStripeBase()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateDisableRevStripeBase");

            int tempState = 0;
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.LED_REVS_WHEEL_BASE, ref tempState);
            IsBaseRevStripeDisabled = 0 == tempState ? true : false;

            FSWheelSettingEnable(m_pCmdWheel, FS_WHEEL_SETTING.LED_REVS_WHEEL_BASE, IsBaseRevStripeDisabled);
        }

        /// <summary>
        /// Flips the CSWV2_COMPATIBILITY setting with the same read, invert and write pattern.
        /// </summary>
        private void PrivateCswV2CompatEnable()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateCswV2CompatEnable");

            int tempState = 0;
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.CSWV2_COMPATIBILITY, ref tempState);
            IsCswV2CompatEnabled = (0 == tempState) ? true : false;

            FSWheelSettingEnable(m_pCmdWheel, FS_WHEEL_SETTING.CSWV2_COMPATIBILITY, IsCswV2CompatEnabled);
        }

        /// <summary>
        /// Flips PS_TO_PC_MODE_AUTO_SWITCH with the same pattern and stores the result in
        /// IsPStoPCModeAutoModeSwitchEnabled.
        /// </summary>
        private void PrivateSwitchPSModeToPCEnabled()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateSwitchPSModeToPCEnabled");

            int tempState = 0;
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.PS_TO_PC_MODE_AUTO_SWITCH, ref tempState);
            IsPStoPCModeAutoModeSwitchEnabled = (0 == tempState) ? true : false;

            FSWheelSettingEnable(m_pCmdWheel, FS_WHEEL_SETTING.PS_TO_PC_MODE_AUTO_SWITCH, IsPStoPCModeAutoModeSwitchEnabled);
        }

        /// <summary>
        /// A parameter that does not parse leaves iGain at 0, and 0 is then written as the gain.
        /// Nothing is written unless MainWindow.m_deviceUsbPedals is set. CSPV3 pedals use their
        /// own gain setter.
        /// </summary>
        private void PrivateUsbGainChange(object param)
        {
            int iGain;
            Int32.TryParse(param.ToString(), out iGain);

            if (MainWindow.m_deviceUsbPedals != null)
            {
                if (m_DevicePedalsInfo.u.Pedals.UsbPedalsType == (long)FS_PEDALSTYPE.CSPV3)
                {
                    CommandUsbPedalsConfig.CSPv3BrakeGainSet(iGain);
                }
                else
                {
                    CommandUsbPedalsConfig.BrakeGainSet(iGain);
                }
            }
        }

        /// <summary>
        /// The angle is stored only after FSWheelAngleSet succeeds. On failure m_SEN, the rotation
        /// property and the saved setting keep their old values. Example: "900" is written as 900,
        /// and then m_SEN, SteeringWheelNoTmMaxWheelRotation and SenNoTM all become 900.
        /// </summary>
        private void PrivateSetSenNoTM(object param)
        {
            int iSEN;
            Int32.TryParse(param.ToString(), out iSEN);
            if (FS_ERROR.SUCCESS != FSWheelAngleSet(InterfaceCmdWheel, iSEN))
            {
                return;
            }

            m_SEN = iSEN;
            SteeringWheelNoTmMaxWheelRotation = iSEN;
            Settings.Default.SenNoTM = m_SEN;
            Settings.Default.Save();
        }

        /// <summary>
        /// Rims without clutch paddles ignore the command. CBP is set, and notifies, before the
        /// device write, and the result of FSWheelClutchBitePointSet is not checked.
        /// </summary>
        private void PrivateSetCBP(object param)
        {
            if (!HasWheelRimClutchPaddles)
                return;

            int iCBP;
            Int32.TryParse(param.ToString(), out iCBP);

            CBP = iCBP;

            FSWheelClutchBitePointSet(m_pCmdWheel, iCBP);
        }

        /// <summary>
        /// iCBP starts at 0 and the return code is ignored, so a failed read sets CBP to 0.
        /// </summary>
        private void PrivateGetCBP()
        {
            if (!HasWheelRimClutchPaddles)
                return;

            int iCBP = 0;

            FSWheelClutchBitePointGet(m_pCmdWheel, ref iCBP);
            CBP = iCBP;
        }

        /// <summary>
        /// Returns -1 when the rim has no clutch paddles or the read fails. A device value of 0
        /// leaves ACP unchanged and does not set the flag. Otherwise a new value is stored and
        /// flagged; for example, ACP 2 with device value 3 gives ACP 3 and a flag of true. On rims
        /// with a fixed knob the tuning menu correction runs on every nonzero read, not only when
        /// the value changes.
        /// </summary>
        private int PrivateGetAnalogueClutchPaddleMode(ref bool hasAcpModeChanged)
        {
            if (!HasWheelRimClutchPaddles)
                return -1;

            int iAcpMode = 0;
            if (FS_ERROR.SUCCESS != FSWheelAnalogueClutchPaddleModeGet(m_pCmdWheel, ref iAcpMode))
            {
                return -1;
            }

            if (0 == iAcpMode)
            {
                return ACP;
            }

            if (ACP != iAcpMode)
            {
                ACP = iAcpMode;
                hasAcpModeChanged = true;
            }

            if (UtilDevice.HasFixedAcpHardwareKnob(SteeringWheelType))
            {
                if (WheelTuningMenu != null)
                {
                    WheelTuningMenu.AcpCorrectionSet();
                }
            }

            return ACP;
        }

        /// <summary>
        /// Returns -1 without a multi-position switch or when the read fails. Unlike the ACP read,
        /// a device value of 0 is stored like any other value. The flag is set only when the value
        /// differs from MPS.
        /// </summary>
        private int PrivateGetMultiPositionSwitchMode(ref bool hasMpsChanged)
        {
            if (!HasWheelRimMultiPositionSwitch)
                return -1;

            int iMode = 0;
            int errorCode = FSWheelMpsFunctionGet(m_pCmdWheel, ref iMode);
            if (FS_ERROR.SUCCESS != errorCode)
            {
                return -1;
            }

            if (MPS != iMode)
            {
                MPS = iMode;
                hasMpsChanged = true;
            }

            return iMode;
        }

        /// <summary>
        /// Returns false only for a podium DD base outside high torque mode whose firmware revision
        /// is above 0, and only while MainWindow.m_device exists. In that case it also zeroes FFSUI
        /// on the tuning menu of MainWindow.m_device. All other cases return true.
        /// </summary>
        private bool PrivateIsTuningMenuFFSEnabled(FS_DEVICE_INFO DeviceInfo)
        {
            if (UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType) && UtilDevice.IsHighTorqueMode(DeviceInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel) == false)
            {
                if (0 < DeviceInfo.FirmwareVersion.Revision && MainWindow.m_device != null)
                {
                    MainWindow.m_device.Sdk.WheelTuningMenu.FFSUI = 0;
                    return false;
                }
            }

            return true;
        }

        // In comp mode CSW V2.5 use the wheel type of the real hardware base
        private void CompCSWV25RealHardwareCheckAndShow()
        {
            // The stored WheelType is replaced with the type returned by CompModeBaseTypeGet for
            // BaseType. Every later check that reads WheelType from the stored copy sees the
            // replaced value.
            if (FSUtilIsWheelBaseCompCSWV25(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType))
            {
                uint modeRealHardwareType = UtilDevice.CompModeBaseTypeGet(m_DeviceWheelBaseInfo.u.Wheel.BaseType);
                m_DeviceWheelBaseInfo.u.Wheel.WheelType = modeRealHardwareType;
            }
        }

        /// <summary>
        /// HasWheelBaseCompCSWV25 is refreshed on every call. IsWheelBaseCompCSWV25 is only ever
        /// set to true here, never back to false. The returned text is one of three fixed strings
        /// and is passed to the side panel by DeviceEnumerate.
        /// </summary>
        public string WheelBaseModeGet()
        {
            HasWheelBaseCompCSWV25 = FSUtilHasWheelBaseModeCompV25(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            if (FSUtilIsWheelBaseCompCSWV25(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType))
            {
                IsWheelBaseCompCSWV25 = true;
                return "Comp Mode CSW V2.5";
            }
            else if (FSUtilIsWheelBaseCompCSLEPS4(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType))
            {
                return "Comp Mode CSLE PS4";
            }

            return "PC Mode";
        }

        /// <summary>
        /// Refreshes the properties for the given device type. Wheel devices get firmware strings,
        /// update flags, rim and base capabilities and pedals-via-base data. Pedal, shifter and
        /// handbrake devices get their USB firmware data. Wheel and pedal devices then share a
        /// block of pedal, torque and tick settings. One empty-name PropertyChanged at the end
        /// publishes all of it.
        /// </summary>
        private void PrivatePropertySet(FS_DEVICE_INFO DeviceInfo)
        {
            // Loads the latest-version data before the FS_Latest getters below read it.
            UtilFirmwareVersion.LatestFirmwareVersionRead();

            // ProductId is set first, so IsUsbPedalsLegacy and IsUsbPedalsViaAdapter, used further
            // down, see this device's id.
            ProductId = DeviceInfo.ProductId;
            DeviceType = DeviceInfo.Type;

            // Wheel Base
            if ((UInt32)FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                // For semantic firmware, a revision of 0 shows only the major number and any other
                // revision shows the full semantic string. Example: major 5 with revision 0 shows
                // "5", and with revision 2 it shows the semantic format.
                if (IsFirmwareVersionWheelBaseSemantic)
                {
                    if (0 == m_DeviceWheelBaseInfo.FirmwareVersion.Revision)
                    {
                        FirmwareVersionWheelBase = m_DeviceWheelBaseInfo.FirmwareVersion.Major.ToString();
                    }
                    else
                    {
                        FirmwareVersionWheelBase = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.FirmwareVersion);
                    }

                    if (0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision)
                    {
                        FirmwareVersionWheelBaseMotor = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major.ToString();
                    }
                    else
                    {
                        FirmwareVersionWheelBaseMotor = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor);
                    }

                    if (0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision)
                    {
                        FirmwareVersionWheelBaseWQR = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major.ToString();
                    }
                    else
                    {
                        FirmwareVersionWheelBaseWQR = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR);
                    }

                    LatestFirmwareVersionWheelBase = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelBase);
                    LatestFirmwareVersionWheelBaseMotor = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelBaseMotor);
                    // Podium DD bases show the latest WQR version as the major number only. This
                    // matches the update check below, which passes false for semantic WQR on these
                    // bases.
                    if (UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType))
                    {
                        LatestFirmwareVersionWheelBaseWQR = FS_LatestFirmwareVersionWheelBaseWQR.Major.ToString();
                    }
                    else
                    {
                        LatestFirmwareVersionWheelBaseWQR = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelBaseWQR);
                    }
                }
                else
                {
                    FirmwareVersionWheelBase = m_DeviceWheelBaseInfo.FirmwareVersion.Major.ToString();
                    FirmwareVersionWheelBaseMotor = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major.ToString();
                    FirmwareVersionWheelBaseWQR = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major.ToString();

                    LatestFirmwareVersionWheelBase = FS_LatestFirmwareVersionWheelBase.Major.ToString();
                    LatestFirmwareVersionWheelBaseMotor = FS_LatestFirmwareVersionWheelBaseMotor.Major.ToString();
                    LatestFirmwareVersionWheelBaseWQR = FS_LatestFirmwareVersionWheelBaseWQR.Major.ToString();
                }

                // Rim and button module strings follow each component's own versioning format
                // rather than the base's semantic flag.
                if (UtilFirmwareVersion.IsOldVersioningFormat(DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel))
                {
                    FirmwareVersionWheelRim = DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major.ToString();
                    LatestFirmwareVersionWheelRim = FS_LatestFirmwareVersionWheelRim.Major.ToString();
                }
                else
                {
                    FirmwareVersionWheelRim = UtilFirmwareVersion.SemanticVerStringFormatGet(DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
                    LatestFirmwareVersionWheelRim = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelRim);
                }

                if (UtilFirmwareVersion.IsOldVersioningFormat(DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule))
                {
                    FirmwareVersionWheelRimButtonModule = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major.ToString();
                    LatestFirmwareVersionWheelRimButtonModule = FS_LatestFirmwareVersionWheelRimButtonModule.Major.ToString();
                }
                else
                {
                    FirmwareVersionWheelRimButtonModule = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);
                    LatestFirmwareVersionWheelRimButtonModule = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelRimButtonModule);
                }

                // Each component gets its own update flag. IsAnyFirmwareVersionUpdatedCheck, run
                // in the shared block below, combines them.
                IsFirmwareVersionWheelBaseUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelBaseUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.FirmwareVersion, IsFirmwareVersionWheelBaseSemantic);
                IsFirmwareVersionWheelBaseMotorUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor, IsFirmwareVersionWheelBaseSemantic);
                IsFirmwareVersionWheelBaseWQRUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelBaseWQRUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR, IsFirmwareVersionWheelBaseSemantic&!UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType));
                IsFirmwareVersionWheelRimUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
                IsFirmwareVersionWheelRimButtonModuleUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);

                // Wheel Base
                IsWheelRimButtonModuleConnected = (0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType) ? false : true;
                // The rim and boost kit flags below are derived from the stored type codes through
                // UtilDevice and SDK helpers. SteeringWheelInterfaceUpdate depends on
                // IsWheelRimConnected.
                IsWheelRimFirmwareUpdateCapable = FSUtilIsWheelRimFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                IsWheelRimConnected = UtilDevice.IsWheelRimConnected(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                IsWheelRimRumbleMotorsActive = UtilDevice.IsWheelRimRumbleMotorsActive(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                IsShifterModeHConnected = UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
                IsBoostKitConnected = UtilDevice.IsBoostKitConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bWheelBaseBoostKitConnected);
                // Can be forced to false again in the shared wheel/pedal block below for podium DD
                // bases outside high torque mode.
                IsTuningMenuFFSEnabled = PrivateIsTuningMenuFFSEnabled(m_DeviceWheelBaseInfo);

                // Features
                IsWheelRimTopLevelCollection2Used = FSUtilIsWheelRimTopLevelCollection2Used(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                // Capability flags from here on come from the rim type and, for many of them, the
                // module type. Several later lines depend on flags set earlier in this list.
                IsWheelRimUHX = (FS_WHEEL_SWTYPE.CSWRUHX == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType) ? true : false;
                HasWheelBaseRevLeds = FSUtilHasWheelBaseRevLeds(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                HasWheelRimAnalogJoystick = FSUtilHasWheelRimAnalogJoystick(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                HasWheelRimMultiPositionSwitch = FSUtilHasWheelRimMultiPositionSwitch(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                IsWheelRimMPSEncMissing = UtilDevice.IsMPSEncMissing(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                // PSWBENT rims never report a multi-position switch, whatever the helper returned.
                // This also makes PrivateGetMultiPositionSwitchMode return -1 for them.
                if (FS_WHEEL_SWTYPE.PSWBENT == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType)
                {
                    HasWheelRimMultiPositionSwitch = false;
                }
                HasWheelRimToggleSwitch = FSUtilHasWheelRimToggleSwitch(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                HasWheelRimRotaryEncoder = FSUtilHasWheelRimRotaryEncoder(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, 0);
                HasWheelRimMultipleDPads = FSUtilHasWheelRimMultipleDPads(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                HasWheelRimLedFlag = FSUtilHasWheelRimLedFlag(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                HasWheelRimRevLeds = FSUtilHasWheelRimRevLeds(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                IsWheelRimRGBLedsSupported = FSUtilIsWheelRimRGBLedsSupported(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                HasWheelRimRevStripe = FSUtilHasWheelRimRevStripe(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                HasWheelRimRevLedsOrStripe = HasWheelRimRevStripe || HasWheelRimRevLeds;
                HasWheelRimButtonLed = FSUtilHasWheelRimRGBLedButtons(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                HasWheelRimLedDisplay = FSUtilHasWheelRimLedDisplay(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                HasWheelRimOLED = FSUtilHasWheelRimOLED(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                // These two checks must follow the lines that set HasWheelRimLedDisplay,
                // HasWheelRimOLED and IsWheelRimButtonModuleConnected, because they read those
                // properties.
                IsWheelDisplayOLED = IsWheelDisplayOLEDCheck();
                IsWheelDisplay7Segment = IsWheelDisplay7SegmentCheck();
                HasWheelRimRumbleMotors = FSUtilHasWheelRimRumbleMotors(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                HasWheelRimBuiltInAnalogPaddle = FSUtilHasWheelRimBuiltInAnalogPaddle(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                // Any nonzero value of the connected flag counts as true.
                HasWheelRimAdvancePaddleModule = Convert.ToBoolean(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected);
                HasWheelBaseTuningMenu = HasWheelBaseMultipleTopLevelCollection;
                // An attached advanced paddle module always counts as clutch paddles. Without one,
                // the rim type decides.
                if (HasWheelRimAdvancePaddleModule)
                {
                    HasWheelRimClutchPaddles = true;
                }
                else
                {
                    HasWheelRimClutchPaddles = UtilDevice.HasClutchPaddles(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                }

                WheelBaseType = m_DeviceWheelBaseInfo.u.Wheel.WheelType;
                BaseType = m_DeviceWheelBaseInfo.u.Wheel.BaseType;
                // Only DD10_PS4 marks the base as CSWV2 compatible. Every other type resets the
                // flag to false.
                if (FS_WHEEL_TYPE.DD10_PS4 == WheelBaseType)
                {
                    IsWheelBaseCSWV2Compatible = true;
                }
                else
                {
                    IsWheelBaseCSWV2Compatible = false;
                }
                SteeringWheelType = m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType;
                SteeringWheelModuleType = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType;
                HasSteeringWheelVariant = UtilDevice.HasSteeringWheelVariant(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                WheelBaseProductName = UtilDevice.WheelBaseProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                SteeringWheelProductName = UtilDevice.WheelRimProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, false);
                SteeringWheelModuleProductName = UtilDevice.WheelRimProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, true);

                // Pedals via Wb
                HasWbPedalThrottleRumbleMotors = FSUtilHasPedalThrottleRumbleMotors(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                HasWbPedalBrakeRumbleMotors = FSUtilHasPedalBrakeRumbleMotors(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                PedalsViaWbProductNameGet = UtilDevice.PedalsProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                PedalsType = m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType;
                HasClutchPedal = UtilDevice.HasClutchPedal(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                // The brake-max control is visible exactly when the base pedals have no BRF in the
                // tuning menu, so these two flags are always opposite.
                IsBrakeMaxVisible = UtilDevice.HasTuningMenuBRF(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType) ? false : true;
                HasTuningMenuBrf = UtilDevice.HasTuningMenuBRF(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);

                // Base Tuning Menu
                HasTuningMenuApmOrMps = HasWheelRimMultiPositionSwitch | HasWheelRimAdvancePaddleModule;

                // Bitwise OR of the flags: any one of them being true enables the base test
                // commands.
                HasWbTestCommands = IsWheelRimConnected | HasWheelBaseRevLeds | HasWbPedalThrottleRumbleMotors | HasWbPedalBrakeRumbleMotors;

                HasWheelRimThumbEncoders = FSUtilHasWheelRimThumbEncoder(SteeringWheelType);
                HasWheelRim3Rotaries = UtilDevice.HasWheelRim3RotariesCheck(SteeringWheelType, SteeringWheelModuleType);
                HasWheelRim4Rotaries = UtilDevice.HasWheelRim4RotariesCheck(SteeringWheelType);

                // Bit value 1 of WheelConfigExt drives this flag. Example: WheelConfigExt 19 has
                // bit 1 set, so the flag is true.
                HasMetalQuickReleaseAdapter = 0 == (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 1) ? false : true;
            }
            // Pedals / Shifter / Handbrake via Usb
            else if ((UInt32)FS_DEVICE_TYPE.PEDAL == DeviceInfo.Type)
            {
                // Direct USB pedals. Setting the found flag here as well lets the shared block
                // below see it even when this method runs before the flag is assigned from
                // PedalsEnumerate.
                m_IsDevicePedalsViaUsbFound = true;

                IsPedalsConnectedViaUsb = true;
                PedalsType = (uint)DeviceInfo.u.Pedals.UsbPedalsType;
                if (UtilFirmwareVersion.IsOldVersioningFormat(DeviceInfo.FirmwareVersion))
                {
                    // Legacy pedals, recognised by product id, show "n/a" in place of an
                    // old-format version.
                    FirmwareVersionUsbPedals = (IsUsbPedalsLegacy) ? "n/a" : m_DevicePedalsInfo.FirmwareVersion.Major.ToString();
                }
                else
                {
                    FirmwareVersionUsbPedals = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(DeviceInfo.FirmwareVersion);
                }


                FirmwareVersionUsbPedalsMajor = m_DevicePedalsInfo.FirmwareVersion.Major;
                FirmwareVersionUsbPedalsMinor = m_DevicePedalsInfo.FirmwareVersion.Minor;

                LatestFirmwareVersionPedals = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(FS_LatestFirmwareVersionPedals);
                // Pedals reached through the adapter are always treated as up to date.
                if (IsUsbPedalsViaAdapter)
                {
                    IsFirmwareVersionUsbPedalsUpdated = true;
                }
                else
                {
                    IsFirmwareVersionUsbPedalsUpdated = UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(m_IsDevicePedalsViaUsbFound, PedalsType, DeviceInfo.FirmwareVersion, true);
                }

                HasPedalThrottleRumbleMotors = FSUtilHasPedalThrottleRumbleMotors(PedalsType);
                // Legacy pedals are treated as having brake rumble motors regardless of the pedal
                // type helper.
                HasPedalBrakeRumbleMotors = IsUsbPedalsLegacy || FSUtilHasPedalBrakeRumbleMotors(PedalsType);
                HasPedalTestCommnds = HasPedalThrottleRumbleMotors | HasPedalBrakeRumbleMotors;
                HasUsbPedalsManualCalibration = FSUtilIsPedalBrakeForceSupported(PedalsType);
                PedalsViaUsbProductNameGet = UtilDevice.PedalsProductNameGet((uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
                // For a USB pedals instance, the pedal name is also shown in the field that
                // normally holds the wheel base name.
                WheelBaseProductName = PedalsViaUsbProductNameGet;
                HasClutchPedal = UtilDevice.HasClutchPedal(PedalsType);
                IsBrakeMaxVisible = IsUsbPedalsBrakeMaxVisibleCheck(PedalsType);
                HandbrakeViaUsbPedalsVisibility = (IsUsbPedalsViaAdapter || IsUsbPedalsLegacy);
            }
            else if ((UInt32)FS_DEVICE_TYPE.SHIFTER == DeviceInfo.Type)
            {
                IsShifterConnectedViaUsb = true;
                FirmwareVersionUsbShifter = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(DeviceInfo.FirmwareVersion);
            }
            else if ((UInt32)FS_DEVICE_TYPE.HANDBRAKE == DeviceInfo.Type)
            {
                IsHandbrakeConnectedViaUsb = true;
                FirmwareVersionUsbHandbrake = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(DeviceInfo.FirmwareVersion);
                IsFirmwareVersionUsbHandbrakeUpdated = UtilFirmwareVersion.IsFirmwareVersionUsbAdapterUpdated(m_IsDeviceHandbrakeViaUsbFound, DeviceInfo);
                LatestFirmwareVersionUsbHandbrake = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(FS_LatestFirmwareVersionUsbHandbrake);
            }

            // Shared by wheel and pedal devices. It reads both stored info copies, so on a
            // pedal-only instance the wheel copy holds its default values.
            if ((UInt32)FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type || (UInt32)FS_DEVICE_TYPE.PEDAL == DeviceInfo.Type)
            {
                HasPedalBrakeLoadCell = FSUtilIsPedalBrakeForceSupported(PedalsType);
                HasPedalsManualCalibration = FSUtilIsPedalBrakeForceSupported(PedalsType);
                IsPedalsConnected = UtilDevice.IsPedalsConnected(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
                // BRF is used only with CSPV3 pedals.
                IsBRFUsed = PedalsType == FS_PEDALSTYPE.CSPV3 ? true : false;

                IsAnyFirmwareVersionUpdated = IsAnyFirmwareVersionUpdatedCheck();

                IsShifterModeHConnected = UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
                IsWheelBaseHandbrakeConnected = UtilDevice.IsWheelBaseHandbrakeConnected(m_DeviceWheelBaseInfo.u.Wheel.IsWheelBaseHandbrakeConnected);

                HasWheelBaseAdvancedTM = FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType);

                IsOnHighTorqueMode = UtilDevice.IsHighTorqueMode(DeviceInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel);
                IsWheelBasePodiumDD = UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType);
                // Same rule as in PrivateIsTuningMenuFFSEnabled: podium DD bases outside high
                // torque mode lose FFS in the tuning menu.
                if (!IsOnHighTorqueMode && IsWheelBasePodiumDD)
                {
                    IsTuningMenuFFSEnabled = false;
                }

                BRFTickFrequency = UtilDevice.BRFTickFrequencyGet(PedalsType);
                BRGTickFrequency = UtilDevice.BRGTickFrequencyGet(PedalsType);
            }

            // Runs for every device type, using whatever PedalsType holds at this point.
            IsPedalsToggleEnabled = UtilDevice.IsPedalsToggleVisibleCheck(PedalsType);
            // An empty property name tells WPF bindings that all properties of this object may
            // have changed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Reads the rim rev stripe state, and if it differs from the saved user setting, writes
        /// the saved value back to the device. Example: device 0 with saved true sets the property
        /// to true and writes it as enabled. With the steering-only flag it stops after the Xbox
        /// bit; otherwise it also reads the base toggles and the pedal calibration mode.
        /// </summary>
        private void PrivateWheelConfigPropertySet(bool bSteeringWheelConfigOnly = false)
        {
            UtilLogger.Log("FSDeviceSdk::PrivateWheelConfigPropertySet");

            int tempState = 0;
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.LED_STRIPE_STEERING_WHEEL, ref tempState);
            IsSteeringWheelRevStripeEnabled = 0 == tempState ? false : true;
            if (Settings.Default.IsSteeringWheelRevStripeEnabled != IsSteeringWheelRevStripeEnabled)
            {
                IsSteeringWheelRevStripeEnabled = Settings.Default.IsSteeringWheelRevStripeEnabled;
                PrivateEnableRevStripe(true);
            }
            // Bit value 2 of WheelConfigExt drives the Xbox flag. Example: WheelConfigExt 19
            // includes 2, so the flag is true.
            IsWheelRimXboxCompatible = 0 == (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 2) ? false : true;

            if (bSteeringWheelConfigOnly)
            {
                return;
            }

            // tempState is reused across the reads below, so a read that fails leaves the previous
            // setting's value in it.
            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.COMBINED_PEDALS, ref tempState);
            IsCombinedPedalsEnabled = 0 == tempState ? false : true;

            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.SHIFTER_PADDLES_TO_SHIFTER_SQ, ref tempState);
            IsShifterPaddlesAsShifterSQEnabled = 0 == tempState ? false : true;

            FSWheelIsSettingEnabled(m_pCmdWheel, FS_WHEEL_SETTING.PS_TO_PC_MODE_AUTO_SWITCH, ref tempState);
            IsPStoPCModeAutoModeSwitchEnabled = 0 == tempState ? false : true;

            bool bIsAutoMode = false;
            // Read through the pedals-via-base interface. Manual mode is stored as the opposite of
            // the reported auto mode.
            FSWheelPeripheralIsAutoCalibrationMode(m_pCmdPedalsViaWheelBase, ref bIsAutoMode);

            IsWbPedalsManualModeEnabled = !bIsAutoMode;
        }

        /// <summary>
        /// Loads manual mode and brake gain for USB pedals. CSPV3 pedals use their own gain getter,
        /// in the same way as PrivateUsbGainChange uses their own setter.
        /// </summary>
        private void PrivateUsbPedalsConfigPropertySet()
        {
            if (CommandUsbPedalsConfig != null)
            {
                IsUsbPedalsManualModeEnabled = !CommandUsbPedalsConfig.IsAutoCalibrationMode();

                if (m_DevicePedalsInfo.u.Pedals.UsbPedalsType == (long)FS_PEDALSTYPE.CSPV3)
                {
                    UsbBrf = CommandUsbPedalsConfig.CSPv3BrakeGainGet();
                }
                else
                {
                    UsbBrf = CommandUsbPedalsConfig.BrakeGainGet();
                }
            }
        }

        /// <summary>
        /// Returns false only for CSLPLCK and CSLEPV2. CSPV3 and every other type return true.
        /// </summary>
        public bool IsUsbPedalsBrakeMaxVisibleCheck(uint PedalsType)
        {
            if (PedalsType == FS_PEDALSTYPE.CSPV3)
            {
                return true;
            }
            else if (PedalsType == FS_PEDALSTYPE.CSLPLCK || PedalsType == FS_PEDALSTYPE.CSLEPV2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs a found wheel base and its command interface. Otherwise the refresh is skipped and
        /// only logged.
        /// </summary>
        private void WheelButtonModuleDetectionRefresh()
        {
            if (!m_IsDeviceWheelBaseFound || IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("FSDeviceSdk::WheelButtonModuleDetectionRefresh false == m_IsDeviceFound!");
                return;
            }

            FSWheelButtonModuleDetectionRefresh(m_pCmdWheel);
        }

        /// <summary>
        /// Returns true and re-reads the wheel info when the WQR or rim firmware major is 0 while
        /// that component supports updates. The return value says that a re-read was made, not that
        /// anything changed.
        /// </summary>
        public bool SystemReportRecheck()
        {
            if (0 == FSFirmwareVersionWheelBaseWQR.Major && IsWheelBaseWQRFirmwareUpdateCapable)
            {
                UtilLogger.Log("SystemReportManualTriggerCheck 0 == m_Device.FirmwareVersionWheelBaseWQR && m_Device.IsWheelBaseWQRFirmwareUpdateCapable");
                HasWheelSettingsChanged();
                return true;
            }
            else if (0 == FSFirmwareVersionWheelSteeringWheel.Major && IsWheelRimFirmwareUpdateCapable)
            {
                UtilLogger.Log("SystemReportManualTriggerCheck 0 == m_device.Sdk.FirmwareVersionWheelRimMajor && true == m_device.Sdk.IsWheelRimFirmwareUpdateCapable");
                HasWheelSettingsChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Repeats while the stored button module firmware major equals 0xC0. Each pass asks the
        /// device to re-detect the module and re-reads the info. The stored value, and with it the
        /// loop condition, changes only when HasWheelSettingsChanged sees a different major and
        /// adopts the new info, so the calling thread stays here until then.
        /// </summary>
        public void BmeFirmwareVersionBugCheck()
        {
            while (0xC0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major)
            {
                UtilLogger.Log("BmeFirmwareVersionBugCheck 0xC0 == FirmwareVersionWheelRimButtonModule");

                WheelButtonModuleDetectionRefresh();
                if (HasWheelSettingsChanged())
                {
                    UtilLogger.Log("BmeFirmwareVersionBugCheck true == HasWheelSettingsChanged");
                }
            }
        }

        /// <summary>
        /// Returns true for the first component that is present, shown by a nonzero major, and
        /// whose update flag is false. Rim and button module also have to be connected. Example: a
        /// base major of 0 is skipped even if its update flag is false.
        /// </summary>
        public bool IsAnyFirmwareVersionUpdatedCheck()
        {
            if (!IsFirmwareVersionWheelBaseUpdated && 0 != m_DeviceWheelBaseInfo.FirmwareVersion.Major) return true;
            if (!IsFirmwareVersionWheelBaseMotorUpdated && 0 != m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major) return true;
            if (!IsFirmwareVersionWheelBaseWQRUpdated && 0 != FSFirmwareVersionWheelBaseWQR.Major) return true;
            if (IsWheelRimConnected && !IsFirmwareVersionWheelRimUpdated && 0 != FSFirmwareVersionWheelSteeringWheel.Major) return true;
            if (IsWheelRimButtonModuleConnected && !IsFirmwareVersionWheelRimButtonModuleUpdated && 0 != m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major) return true;

            return false;
        }

        /// <summary>
        /// Checked in order: PSWBENT is never OLED, any button module counts as OLED, a rim without
        /// an LED display is not OLED, a rim with OLED is, and the two CSLRMCL rim types fall back
        /// to OLED.
        /// </summary>
        public bool IsWheelDisplayOLEDCheck()
        {
            if (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == FS_WHEEL_SWTYPE.PSWBENT)
            {
                return false;
            }

            if (IsWheelRimButtonModuleConnected)
            {
                return true;
            }

            if (!HasWheelRimLedDisplay)
            {
                return false;
            }

            if (HasWheelRimOLED)
            {
                return true;
            }

            // Fallback
            if (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == FS_WHEEL_SWTYPE.CSLRMCL
                || m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == FS_WHEEL_SWTYPE.CSLRMCLV1_1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the rim has an LED display that is not OLED, it is not one of the
        /// two CSLRMCL types and no button module is attached. This keeps it from overlapping with
        /// IsWheelDisplayOLEDCheck on those cases.
        /// </summary>
        public bool IsWheelDisplay7SegmentCheck()
        {
            if (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == FS_WHEEL_SWTYPE.CSLRMCL
                || m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == FS_WHEEL_SWTYPE.CSLRMCLV1_1)
            {
                return false;
            }

            if (IsWheelRimButtonModuleConnected)
            {
                return false;
            }

            if (HasWheelRimLedDisplay && !HasWheelRimOLED)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs TorqueModeUpdate against the stored info rather than a freshly read one.
        /// </summary>
        public void TorqueModePreUpdate()
        {
            TorqueModeUpdate(m_DeviceWheelBaseInfo);
        }

        /// <summary>
        /// Acts only on podium DD bases and expects WheelTuningMenu to exist for them. Low torque
        /// zeroes FFSUI and clears the menu's high torque flag. A switch into high torque sets that
        /// flag and reloads the menu data. Staying in high torque does nothing.
        /// </summary>
        public void TorqueModeUpdate(FS_DEVICE_INFO TempDeviceInfo)
        {
            if (IsWheelBasePodiumDD)
            {
                IsOnHighTorqueMode = UtilDevice.IsHighTorqueMode(TempDeviceInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel);
                if (!IsOnHighTorqueMode)
                {
                    WheelTuningMenu.IsOnHighTorqueMode = false;
                    WheelTuningMenu.FFSUI = 0;
                }
                else if (IsOnHighTorqueMode && !WheelTuningMenu.IsOnHighTorqueMode)
                {
                    WheelTuningMenu.IsOnHighTorqueMode = true;
                    WheelTuningMenu.TMDataGet();
                }
            }
        }

        /// <summary>
        /// On failure CurrentMaxTorque keeps its previous value and no change is raised.
        /// </summary>
        public void CurrentMaxTorqueGet()
        {
            float maxTorque = 0;
            if (FS_ERROR.SUCCESS != FSWheelMaxTorqueGet(m_pCmdWheel, ref maxTorque))
            {
                UtilLogger.Log("FSDeviceSdk::CurrentMaxTorqueGet FSWheelMaxTorqueGet failed!");
                return;
            }

            CurrentMaxTorque = maxTorque;
        }

        /// <summary>
        /// Acts only when the requested type matches a device whose handle and adapter interface
        /// are both open. Any other type value does nothing.
        /// </summary>
        public void UsbAdapterBootloaderModeSet(UInt32 deviceType)
        {
            if ((UInt32)FS_DEVICE_TYPE.HANDBRAKE == deviceType && IntPtr.Zero != m_hDeviceHandbrake && IntPtr.Zero != m_pCmdUsbAdapterHandbrake)
            {
                FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapterHandbrake);
            }
            if ((UInt32)FS_DEVICE_TYPE.SHIFTER == deviceType && IntPtr.Zero != m_hDeviceShifter && IntPtr.Zero != m_pCmdUsbAdapterShifter)
            {
                FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapterShifter);
            }
            if ((UInt32)FS_DEVICE_TYPE.PEDAL == deviceType && IntPtr.Zero != m_hDevicePedals && IntPtr.Zero != m_pCmdUsbAdapterPedals)
            {
                FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapterPedals);
            }
        }

        /// <summary>
        /// Reverses the report enable that DeviceEnumerate turned on.
        /// </summary>
        public void OperationHoursCounterReportTriggerDisable()
        {
            UtilLogger.Log("FSDeviceSdk::OperationHoursCounterReportTriggerDisable");

            FSWheelOperationHoursCounterReportEnable(m_pCmdWheel, false);
        }

        /// <summary>
        /// Needs MainWindow.m_device to be set. The axis and position values are passed on
        /// unchanged.
        /// </summary>
        public void PedalsViaWbSingleAxisCalibration(int axis, int position)
        {
            UtilLogger.Log("FSDeviceSdk::PedalsViaWbSingleAxisCalibration");

            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsViaWbSingleAxisCalibration failed! null");
                return;
            }

            FSWheelPeripheralAxisCalibrate(m_pCmdPedalsViaWheelBase, axis, position);
        }

        /// <summary>
        /// bStore true writes calibration mode false, the same value PrivatePedalsManualMode writes
        /// when it turns manual mode on. bStore false writes true.
        /// </summary>
        public void CSPV3ViaWbCalibrationDataSet(bool bStore)
        {
            if (m_pCmdPedalsViaWheelBase == IntPtr.Zero)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::CSPV3CalibrationDataSet m_pCmdPedalsViaWheelBase == IntPtr.Zero!");
                return;
            }

            if (bStore)
            {
                FSWheelPeripheralCalibrationModeSet(m_pCmdPedalsViaWheelBase, false);
            }
            else
            {
                FSWheelPeripheralCalibrationModeSet(m_pCmdPedalsViaWheelBase, true);
            }
        }

        /// <summary>
        /// Passes the byte unchanged to FSWheelPeripheralGearCalibrate through the adapter shifter
        /// interface.
        /// </summary>
        public void UsbShifterCalibrate(byte value)
        {
            if (IntPtr.Zero == m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::UsbShifterCalibrate failed! IntPtr.Zero!");
                return;
            }

            FSWheelPeripheralGearCalibrate(m_pCmdUsbAdapterShifter, value);
        }

        /// <summary>
        /// A failed SDK call also returns false, so false alone does not distinguish a non-H
        /// shifter from an error.
        /// </summary>
        public bool IsUsbShifterModeH()
        {
            if (IntPtr.Zero == m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterModeH failed! IntPtr.Zero!");
                return false;
            }

            bool bModeH = false;
            if (FS_ERROR.SUCCESS != FSWheelPeripheralIsShifterModeH(m_pCmdUsbAdapterShifter, ref bModeH))
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterModeH FSWheelPeripheralIsShifterModeH failed!");
                return false;
            }

            return bModeH;
        }

        /// <summary>
        /// As with IsUsbShifterModeH, false is returned both for no calibration needed and for a
        /// failed query.
        /// </summary>
        public bool IsUsbShifterCalibrationRequired()
        {
            if (IntPtr.Zero == m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterCalibrationRequired failed! IntPtr.Zero!");
                return false;
            }

            bool bCalibrationRequired = false;
            if (FS_ERROR.SUCCESS != FSWheelPeripheralIsShifterCalibrationRequired(m_pCmdUsbAdapterShifter, ref bCalibrationRequired))
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterCalibrationRequired FSWheelPeripheralIsShifterCalibrationRequired failed!");
                return false;
            }

            return bCalibrationRequired;
        }

        // Buttons
        public ICommand CmdPedalsManualMode { get; private set; }
        /// <summary>
        /// These command properties are assigned by CommandRelaySet in the constructor. Their
        /// private setters keep outside code from replacing them.
        /// </summary>
        public ICommand CmdPedalsCombined { get; private set; }
        public ICommand CmdSQShifterMapped { get; private set; }
        public ICommand CmdDisableRevStripe { get; private set; }
        public ICommand CmdDisableRevStripeBase { get; private set; }
        public ICommand CmdCswV2CompatEnable { get; private set; }
        public ICommand CmdSwitchPSModeToPCEnabled { get; private set; }
        public ICommand CmdUsbGainChange { get; private set; }
        public ICommand CmdSetSenNoTM { get; private set; }
        public ICommand CmdCBPSet { get; private set; }

        /// <summary>
        /// These getters return the raw pointers this class owns. Each may be zero, and all become
        /// zero in DeviceRelease. The class destroys them itself, so a copy held elsewhere must not
        /// be used after a release or a rim interface refresh.
        /// </summary>
        public IntPtr InterfaceCmdWheel { get { return m_pCmdWheel; } }
        public IntPtr InterfaceCmdWheelLedRevsRim { get { return m_pCmdWheelLedRevsRim; } }
        public IntPtr InterfaceCmdWheelLedRevsBase { get { return m_pCmdWheelLedRevsBase; } }
        public IntPtr InterfaceCmdWheelLedFlags { get { return m_pCmdWheelLedFlags; } }
        public IntPtr InterfaceCmdWheelLedButtons { get { return m_pCmdWheelLedButtons; } }
        public IntPtr InterfaceCmdWheelSevenSegmentLedDisplay { get { return m_pCmdWheelSevenSegmentLedDisplay; } }
        public IntPtr InterfaceCmdWheelMotor { get { return m_pCmdWheelMotor; } }
        public IntPtr InterfaceCmdWheelCspMotor { get { return m_pCmdWheelCspMotor; } }
        public IntPtr InterfaceCmdPedalsViaWheelBase { get { return m_pCmdPedalsViaWheelBase; } }
        public IntPtr InterfaceCmdWheelTuningMenu { get { return m_pCmdWheelTuningMenu; } }
        public IntPtr InterfaceCmdWheelForceFeedback { get { return m_pCmdWheelFFB; } }
        public IntPtr InterfaceCmdUsbPedals { get { return m_pCmdUsbPedals; } }
        public IntPtr InterfaceCmdUsbPedalsMotor { get { return m_pCmdUsbPedalsMotor; } }
        public IntPtr InterfaceCmdUsbAdapterHandbrake { get { return m_pCmdUsbAdapterHandbrake; } }

        /// <summary>
        /// The firmware strings are null until PrivatePropertySet fills them, and only the wheel
        /// branch sets the wheel and rim ones.
        /// </summary>
        public string FirmwareVersionWheelBase { get; private set; }
        public string FirmwareVersionWheelBaseMotor { get; private set; }
        public string FirmwareVersionWheelBaseWQR { get; private set; }
        public string FirmwareVersionWheelRim { get; private set; }
        public string FirmwareVersionWheelRimButtonModule { get; private set; }
        public string LatestFirmwareVersionWheelBase { get; private set; }
        public string LatestFirmwareVersionWheelBaseMotor { get; private set; }
        public string LatestFirmwareVersionWheelBaseWQR { get; private set; }
        public string LatestFirmwareVersionWheelRim { get; private set; }
        public string LatestFirmwareVersionWheelRimButtonModule { get; private set; }
        public string LatestFirmwareVersionPedals { get; private set; }
        public string LatestFirmwareVersionUsbHandbrake { get; private set; }



        /// <summary>
        /// Re-evaluated on every read from the stored WheelType and Type, so it follows any
        /// comp-mode replacement of WheelType.
        /// </summary>
        public bool IsFirmwareVersionWheelBaseSemantic
        {
            get
            {
                return FSUtilIsWheelBaseFirmwareVersionSemantic(m_DeviceWheelBaseInfo.u.Wheel.WheelType, (UInt32)m_DeviceWheelBaseInfo.Type);
            }
        }

        public string FirmwareVersionPedals { get; private set; }
        public string FirmwareVersionUsbPedals { get; private set; }
        public UInt32 FirmwareVersionUsbPedalsMajor { get; private set; }
        public UInt32 FirmwareVersionUsbPedalsMinor { get; private set; }
        public string FirmwareVersionUsbShifter { get; private set; }
        public string FirmwareVersionUsbHandbrake { get; private set; }
        /// <summary>
        /// The update flags are set in PrivatePropertySet. The pedal and handbrake flags are set
        /// only in their own USB branches.
        /// </summary>
        public bool IsFirmwareVersionWheelBaseUpdated { get; private set; }
        public bool IsFirmwareVersionWheelBaseMotorUpdated { get; private set; }
        public bool IsFirmwareVersionWheelBaseWQRUpdated { get; private set; }
        public bool IsFirmwareVersionWheelRimUpdated { get; private set; }
        public bool IsFirmwareVersionWheelRimButtonModuleUpdated { get; private set; }
        public bool IsFirmwareVersionUsbPedalsUpdated { get; private set; }
        public bool IsFirmwareVersionUsbHandbrakeUpdated { get; private set; }
        /// <summary>
        /// Refreshed only for wheel and pedal devices, through IsAnyFirmwareVersionUpdatedCheck.
        /// </summary>
        public bool IsAnyFirmwareVersionUpdated { get; private set; }

        /// <summary>
        /// Read straight from the stored wheel info. SystemReportRecheck and
        /// IsAnyFirmwareVersionUpdatedCheck test its major number for 0.
        /// </summary>
        public FS_FIRMWARE_VERSION FSFirmwareVersionWheelSteeringWheel
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel;
            }
        }

        public FS_FIRMWARE_VERSION FSFirmwareVersionWheelBaseWQR
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR;
            }
        }

        /// <summary>
        /// These latest-version getters ask UtilFirmwareVersion on every read, using the type codes
        /// stored at that moment.
        /// </summary>
        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelBase
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelBaseMotor
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelBaseWQR
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseWQR(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelRim
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRim(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelRimButtonModule
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRimButtonModule();
            }
        }

        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionPedals
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionPedals(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }

        /// <summary>
        /// Chosen by the stored handbrake product id, which is 0 after DeviceRelease.
        /// </summary>
        public FS_FIRMWARE_VERSION FS_LatestFirmwareVersionUsbHandbrake
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionUsbAdapter(m_DeviceHandbrakeInfo.ProductId);
            }
        }

        /// <summary>
        /// True only when the stored WheelType is exactly CSW.
        /// </summary>
        public bool IsWheelBaseCSWV1
        {
            get
            {
                if ((UInt32)FS_WHEEL_TYPE.CSW != m_DeviceWheelBaseInfo.u.Wheel.WheelType)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsWheelBaseCSWV2Compatible { get; private set; }


        public bool IsWheelBaseDD
        {
            get
            {
                return FSUtilIsWheelBaseDirectDrive(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
            }
        }

        public bool IsWheelBasePodiumDD { get; private set; }

        public bool IsWheelBaseButtonModuleUpdateCapable
        {
            get
            {
                return FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        /// <summary>
        /// Follows the found flag, which DeviceRelease does not clear.
        /// </summary>
        public bool IsWheelBaseConnected
        {
            get
            {
                return m_IsDeviceWheelBaseFound;
            }
        }

        public bool IsWheelBasePS4Compatible
        {
            get
            {
                return FSUtilIsWheelBasePlayStationCompatible(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseFirmwareUpdateCapable
        {
            get
            {
                return FSUtilIsWheelBaseFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            get
            {
                return FSUtilIsWheelBaseMotorFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major);
            }
        }

        public bool IsWheelBaseWQRFirmwareUpdateCapable
        {
            get
            {
                return FSUtilIsWheelBaseWQRFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool HasWheelBaseMultipleTopLevelCollection
        {
            get
            {
                return FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        /// <summary>
        /// The negation of HasWheelBaseMultipleTopLevelCollection, computed on each read.
        /// </summary>
        public bool IsWheelBaseSingleTopLevelCollection
        {
            get
            {
                return !FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public int WheelBaseMaxRotation
        {
            get
            {
                return FSUtilWheelBaseMaxRotationGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        /// <summary>
        /// The stored type is narrowed to ushort for this helper.
        /// </summary>
        public bool IsWheelBaseInPlaystationMode
        {
            get
            {
                return FSUtilIsWheelBaseModePlayStation((ushort)m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseCompCSWV25 { get; private set; }

        public bool HasWheelBaseCompCSWV25 { get; private set; }

        public bool HasWheelBaseTuningMenu { get; private set; }

        /// <summary>
        /// Set in the shared wheel/pedal block of PrivatePropertySet. It also has a public setter.
        /// </summary>
        public bool HasWheelBaseAdvancedTM { get; set; }

        public bool HasMetalQuickReleaseAdapter { get; private set; }

        public bool IsWheelRimButtonModuleConnected { get; private set; }

        public bool IsWheelRimFirmwareUpdateCapable { get; private set; }

        public bool IsWheelRimConnected { get; private set; }

        public bool IsWheelRimRumbleMotorsActive { get; private set; }

        public bool IsWheelRimXboxCompatible { get; private set; }

        public bool IsBoostKitConnected { get; private set; }

        public bool IsSwitchPSModeToPCEnabled { get; set; }

        public bool IsWheelRimTopLevelCollection2Used { get; private set; }

        public bool IsWheelRimUHX { get; private set; }

        public bool IsPedalsConnectedViaUsb { get; private set; }

        public bool IsShifterConnectedViaUsb { get; private set; }

        public bool IsHandbrakeConnectedViaUsb { get; private set; }

        public bool HasPedalThrottleRumbleMotors { get; private set; }

        public bool HasPedalBrakeRumbleMotors { get; private set; }

        public bool HasTuningMenuBrf { get; private set; }

        public bool HasTuningMenuApmOrMps { get; private set; }

        public bool IsTuningMenuFFSEnabled { get; private set; }

        public bool IsPedalsConnected { get; private set; }

        public bool HasWheelBaseRevLeds { get; private set; }

        public bool HasWheelRimAnalogJoystick { get; private set; }

        public bool HasWheelRimAdvancePaddleModule { get; set; }

        public bool HasWheelRimBuiltInAnalogPaddle { get; set; }

        public bool HasWheelRimMultiPositionSwitch { get; private set; }

        public bool HasWheelRimToggleSwitch { get; private set; }

        public bool HasWheelRimRotaryEncoder { get; private set; }

        public bool HasWheelRimMultipleDPads { get; private set; }

        public bool HasWheelRimLedFlag { get; private set; }

        public bool HasWheelRimRevLeds { get; private set; }

        public bool IsWheelRimRGBLedsSupported { get; private set; }

        public bool HasWheelRimRevStripe { get; private set; }

        public bool HasWheelRimRevLedsOrStripe { get; private set; }

        public bool HasWheelRimButtonLed { get; private set; }

        public bool HasWheelRimLedDisplay { get; private set; }

        public bool HasWheelRimOLED { get; private set; }

        public bool HasWheelRimRumbleMotors { get; private set; }

        public bool HasWheelRimThumbEncoders { get; private set; }

        public bool HasWheelRim3Rotaries { get; private set; }

        public bool HasWheelRim4Rotaries { get; private set; }

        public bool IsWheelRimMPSEncMissing { get; private set; }

        public bool HasWheelRimClutchPaddles { get; private set; }

        public bool HasWbPedalThrottleRumbleMotors { get; private set; }

        public bool HasWbPedalBrakeRumbleMotors { get; private set; }

        public string PedalsViaWbProductNameGet { get; private set; }

        public bool HasPedalsManualCalibration { get; private set; }

        public bool HasUsbPedalsManualCalibration { get; private set; }

        /// <summary>
        /// True only when ProductId equals 6201. ProductId is assigned in PrivatePropertySet, so
        /// before that it is 0 and this returns false.
        /// </summary>
        public bool IsUsbPedalsLegacy
        {
            get
            {
                if (6201u != ProductId)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True only when ProductId equals 6805. DeviceEnumerate and DeviceUsbAdapterInterfaceQuery
        /// use it to choose the adapter path for pedals.
        /// </summary>
        public bool IsUsbPedalsViaAdapter
        {
            get
            {
                if (6805u != ProductId)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True for legacy pedals, adapter pedals or CSPV3 pedals.
        /// </summary>
        public bool IsUsbPedalsVariantListVisible
        {
            get
            {
                return (IsUsbPedalsLegacy || IsUsbPedalsViaAdapter || (UInt32)PedalsType == (UInt32)FS_PEDALSTYPE.CSPV3);
            }
        }

        public int DeviceType { get; private set; }

        public uint WheelBaseType { get; private set; }
        public uint BaseType { get; private set; }

        public string WheelBaseProductName { get; private set; }

        public uint SteeringWheelType { get; private set; }

        public UInt32 SteeringWheelModuleType { get; private set; }

        public string SteeringWheelProductName { get; private set; }

        public string SteeringWheelModuleProductName { get; private set; }

        public bool HasSteeringWheelVariant { get; private set; }

        public string PedalsViaUsbProductNameGet { get; private set; }

        public uint PedalsType { get; private set; }

        public bool HasClutchPedal { get; private set; }

        public bool HasPedalsVariant { get; private set; }

        public bool HasPedalBrakeLoadCell { get; private set; }

        public bool IsBrakeMaxVisible { get; private set; }

        public bool HandbrakeViaUsbPedalsVisibility { get; private set; }

        public UInt32 ProductId { get; private set; }

        public bool HasWbTestCommands { get; private set; }

        public bool HasPedalTestCommnds { get; private set; }

        public bool IsWheelDisplay7Segment { get; private set; }

        public bool IsWheelDisplayOLED { get; private set; }

        public bool IsBRFUsed { get; private set; }

        public bool IsWheelBaseHandbrakeConnected { get; private set; }

        /// <summary>
        /// These toggle states are set by the Private toggle handlers and by
        /// PrivateWheelConfigPropertySet. They raise no change notification of their own.
        /// </summary>
        public bool IsSteeringWheelRevStripeEnabled { get; set; }

        public bool IsBaseRevStripeDisabled { get; set; }

        public bool IsCswV2CompatEnabled { get; set; }

        public bool IsPStoPCModeAutoModeSwitchEnabled { get; set; }

        public bool IsShifterPaddlesAsShifterSQEnabled { get; set; }

        public bool IsCombinedPedalsEnabled { get; set; }

        public int ShifterViaUsbConfig { get; set; }

        public bool IsWbPedalsBusy { get; set; }

        /// <summary>
        /// The notifying properties below store the value and raise PropertyChanged on every set,
        /// even when the value is unchanged.
        /// </summary>
        public bool IsWbPedalsManualModeEnabled
        {
            get
            {
                return m_IsWbPedalsManualModeEnabled;
            }

            set
            {
                m_IsWbPedalsManualModeEnabled = value;
                NotifyPropertyChanged("IsWbPedalsManualModeEnabled");
            }
        }

        public bool IsUsbPedalsManualModeEnabled
        {
            get
            {
                return m_IsUsbPedalsManualModeEnabled;
            }

            set
            {
                m_IsUsbPedalsManualModeEnabled = value;
                NotifyPropertyChanged("IsUsbPedalsManualModeEnabled");
            }
        }

        /// <summary>
        /// Filled from the USB pedal brake gain by PrivateUsbPedalsConfigPropertySet.
        /// </summary>
        public int UsbBrf
        {
            get
            {
                return m_UsbBrf;
            }

            set
            {
                m_UsbBrf = value;
                NotifyPropertyChanged("UsbBrf");
            }
        }

        public bool IsPedalsToggleEnabled { get; private set; }

        public DoubleCollection SENTickFrequency { get; private set; }

        /// <summary>
        /// Code inside the class often writes m_SEN directly. Only assignments through this setter
        /// notify bindings.
        /// </summary>
        public int SEN
        {
            get
            {
                return m_SEN;
            }

            set
            {
                m_SEN = value;
                NotifyPropertyChanged("SEN");
            }
        }

        /// <summary>
        /// Set by PrivateSetCBP before the device write, and by PrivateGetCBP after each read.
        /// </summary>
        public int CBP
        {
            get
            {
                return m_CBP;
            }

            set
            {
                m_CBP = value;
                NotifyPropertyChanged("CBP");
            }
        }

        /// <summary>
        /// Updated by PrivateGetMultiPositionSwitchMode only when the device value differs.
        /// </summary>
        public int MPS
        {
            get
            {
                return m_MPS;
            }
            set
            {
                m_MPS = value;
                NotifyPropertyChanged("MPS");
            }
        }

        /// <summary>
        /// Updated by PrivateGetAnalogueClutchPaddleMode only for nonzero device values that differ
        /// from the current one.
        /// </summary>
        public int ACP
        {
            get
            {
                return m_ACP;
            }
            set
            {
                m_ACP = value;
                NotifyPropertyChanged("ACP");
            }
        }

        /// <summary>
        /// Set in PrivatePropertySet and in TorqueModeUpdate. TorqueModeUpdate compares it with the
        /// tuning menu's own flag to detect a switch into high torque.
        /// </summary>
        public bool IsOnHighTorqueMode
        {
            get
            {
                return m_IsOnHighTorqueMode;
            }
            set
            {
                m_IsOnHighTorqueMode = value;
                NotifyPropertyChanged("IsOnHighTorqueMode");
            }
        }

        /// <summary>
        /// Written only after a successful FSWheelMaxTorqueGet.
        /// </summary>
        public float CurrentMaxTorque
        {
            get
            {
                return m_CurrentMaxTorque;
            }
            set
            {
                m_CurrentMaxTorque = value;
                NotifyPropertyChanged("CurrentMaxTorque");
            }
        }

        /// <summary>
        /// Derived from the base shifter state. PrivatePropertySet assigns it in both the wheel
        /// branch and the shared wheel/pedal block.
        /// </summary>
        public bool IsShifterModeHConnected
        {
            get
            {
                return m_IsShifterModeHConnected;
            }
            set
            {
                m_IsShifterModeHConnected = value;
                NotifyPropertyChanged("IsShifterModeHConnected");
            }
        }

        public bool IsShifterModeHConnectedViaUSB
        {
            get
            {
                return m_IsShifterModeHConnectedViaUSB;
            }
            set
            {
                m_IsShifterModeHConnectedViaUSB = value;
                NotifyPropertyChanged("IsShifterModeHConnectedViaUSB");
            }
        }

        public bool IsShifterViaUSBCalibrationRequired
        {
            get
            {
                return m_IsShifterViaUSBCalibrationRequired;
            }
            set
            {
                m_IsShifterViaUSBCalibrationRequired = value;
                NotifyPropertyChanged("IsShifterViaUSBCalibrationRequired");
            }
        }

        public bool IsControlsEnabled
        {
            get
            {
                return m_IsControlsEnabled;
            }
            set
            {
                m_IsControlsEnabled = value;
                NotifyPropertyChanged("IsControlsEnabled");
            }
        }
    }
}
