/*
 * Wraps one device opened through the JalnerioSdkLibAdapter SDK and exposes its state to WPF
 * bindings; the device is a wheel base, USB pedals, USB shifter or USB handbrake, chosen by the
 * product ID in its symbolic link. Enumeration opens a handle, copies the SDK info struct into a
 * managed snapshot, queries command interfaces and flattens the snapshot into properties through
 * PrivatePropertySet. Wheel bases also get helper objects and firmware versions from EUFE helpers,
 * cached in the FSFirmwareVersionEufe properties, where all zero means not fetched.
 * HasWheelSettingsChanged is polled to compare a fresh snapshot and refresh on change.
 * DeviceRelease destroys interfaces and releases handles before re-enumeration.
 */
using WelmeniaJalnerioSdkDll;
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace FendaTor
{
    /// <summary>
    /// Implements INotifyPropertyChanged, but most properties are plain auto-properties that raise
    /// nothing themselves. Bindings see them when PrivatePropertySet ends by raising
    /// PropertyChanged with an empty name, which WPF treats as every property having changed. Only
    /// the properties with backing fields near the end of the class raise their own notification on
    /// each assignment.
    /// </summary>
    public class FSDeviceSdk : INotifyPropertyChanged
    {
        /// <summary>
        /// Managed snapshots of the SDK device-info struct, one per device kind; only the one
        /// matching the enumerated kind is filled and the others stay default. DeviceRelease resets
        /// all four, and HasWheelSettingsChanged compares a fresh read against the wheel-base
        /// snapshot before replacing it.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceWheelBaseInfo;
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DevicePedalsInfo;
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceShifterInfo;
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceHandbrakeInfo;
        /// <summary>
        /// EUFE firmware version caches. An all-zero Major, Minor, Patch and Revision counts as not
        /// fetched: DeviceInfoGet and SteeringWheelEufeFirmwareVersionsGet query the EUFE helpers
        /// only then and otherwise reuse the cached value. DeviceRelease resets all three, and a
        /// rim disconnect in SteeringWheelInterfaceUpdate resets the rim and module ones.
        /// </summary>
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeSteeringWheel { get; private set; }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeSWModule { get; private set; }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeQR { get; private set; }
        /// <summary>
        /// Set by the matching branch of DeviceEnumerate; PrivatePropertySet also sets the pedal
        /// flag when it applies a pedal snapshot. DeviceRelease leaves all four as they are.
        /// </summary>
        private bool m_IsDeviceWheelBaseFound;
        private bool m_IsDevicePedalsViaUsbFound;
        private bool m_IsDeviceShifterViaUsbFound;
        private bool m_IsDeviceHandbrakeViaUsbFound;

        /// <summary>
        /// SDK device handles from FSEnumerateInstance2, one per device kind. IntPtr.Zero means not
        /// open; a failed type check in the Enumerate methods and DeviceRelease both put a handle
        /// back to IntPtr.Zero.
        /// </summary>
        private IntPtr m_hDeviceWheel = IntPtr.Zero;
        private IntPtr m_hDevicePedals = IntPtr.Zero;
        private IntPtr m_hDeviceShifter = IntPtr.Zero;
        private IntPtr m_hDeviceHandbrake = IntPtr.Zero;
        /// <summary>
        /// SDK command interfaces obtained with FSDeviceQueryInterface from the handles above.
        /// IntPtr.Zero means the interface is not available, and the guarded command methods return
        /// early on it. The interface Destroy methods reset them to IntPtr.Zero, which
        /// DeviceUsbAdapterInterfaceQuery relies on to query each adapter interface only once.
        /// </summary>
        private IntPtr m_pCmdWheel = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedRevsRim = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedRevsBase = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedFlags = IntPtr.Zero;
        private IntPtr m_pCmdWheelLedButtons = IntPtr.Zero;
        private IntPtr m_pCmdWheelSevenSegmentLedDisplay = IntPtr.Zero;
        private IntPtr m_pCmdWheelMotor = IntPtr.Zero;
        private IntPtr m_pCmdWheelCspMotor = IntPtr.Zero;
        private IntPtr m_pCmdWheelTuningMenu = IntPtr.Zero;
        private IntPtr m_pCmdWheelFFB = IntPtr.Zero;
        private IntPtr m_pCmdWheelFullForce = IntPtr.Zero;
        /// <summary>
        /// Queried from the wheel-base handle as WHEEL_PERIPHERAL; the calibration-mode and
        /// axis-calibration calls for pedals attached to the base go through it.
        /// </summary>
        private IntPtr m_pCmdPedalsViaWheelBase = IntPtr.Zero;
        private IntPtr m_pCmdUsbPedals = IntPtr.Zero;
        private IntPtr m_pCmdUsbPedalsMotor = IntPtr.Zero;
        /// <summary>
        /// All three adapter interfaces are queried as WHEEL_PERIPHERAL from the shifter, pedal or
        /// handbrake handle; the pedal one only when IsUsbPedalsViaAdapter is true.
        /// </summary>
        private IntPtr m_pCmdUsbAdapterShifter = IntPtr.Zero;
        private IntPtr m_pCmdUsbAdapterPedals = IntPtr.Zero;
        private IntPtr m_pCmdUsbAdapterHandbrake = IntPtr.Zero;
        /// <summary>
        /// Created only on the USB pedals path of DeviceEnumerate and null for every other device
        /// kind, which PrivateUsbPedalsConfigPropertySet checks before use.
        /// </summary>
        public FSCplCommandUsbPedalsConfig CommandUsbPedalsConfig;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name when it is omitted, but the property setters below pass
        /// their names explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Defaults used until PrivatePropertySet, for a wheel or pedal snapshot, replaces the BRF
        /// and BRG tick frequencies for the current PedalsType and TuningMenuSenInitialize sets the
        /// steering angle values.
        /// </summary>
        public int BRFTickFrequency { get; private set; } = 1;
        public int BRGTickFrequency { get; private set; } = 5;
        public int SteeringWheelSenAuto { get; set; } = 1090;
        public int SteeringWheelNoTmMaxWheelRotation { get; private set; } = 1090;
        public int SENMin { get; private set; } = 90;
        /// <summary>
        /// Backing fields for the notifying properties near the end of the class. Writing a field
        /// directly, as TuningMenuSenInitialize and PrivateSetSenNoTM do with m_SEN, skips that
        /// property's own notification.
        /// </summary>
        private bool m_IsWbPedalsManualModeEnabled;
        private bool m_IsUsbPedalsManualModeEnabled;
        private int m_UsbBrf;
        private int m_SEN;
        private int m_CBP;
        private int m_MPS;
        private int m_ACP;
        private bool m_IsOnHighTorqueMode;
        private float m_CurrentMaxTorque;
        private bool m_IsShifterModeHConnected;
        private bool m_IsShifterModeHConnectedViaUSB;
        private bool m_IsShifterViaUSBCalibrationRequired;
        private bool m_IsControlsEnabled;

        /// <summary>
        /// Helper objects built only on the wheel-base path of DeviceEnumerate, so they stay null
        /// on pedal, shifter and handbrake instances. WheelTuningMenu also needs the TUNING_MENU
        /// interface, and WheelMouseEmulation is created only when the rim has an analog joystick.
        /// </summary>
        public FSForceFeedbackTest ForceFeedbackTest { get; private set; }
        public FSUIElementsProperties UIElementsProperties { get; private set; }
        public FSWheelTuningMenu WheelTuningMenu { get; private set; }
        public FSWheelMouseEmulation WheelMouseEmulation { get; private set; }

        /// <summary>
        /// Commands are created before enumeration, so the bound ICommand properties exist even
        /// when enumeration fails. All device work runs synchronously inside the constructor.
        /// </summary>
        public FSDeviceSdk(string SymbolicLinkName)
        {
            UtilLogger.Log("FSDeviceSdk SymbolicLinkName:" + SymbolicLinkName);
            CommandRelaySet();
            DeviceEnumerate(SymbolicLinkName);
        }
        /// <summary>
        /// Chooses the device kind from the product ID in the symbolic link: USB pedals, shifter
        /// and handbrake are tested in that order, and every other product ID is treated as a wheel
        /// base. Each branch enumerates a handle, queries interfaces and fills properties; when
        /// enumeration fails the branch does nothing more, except that the wheel-base branch still
        /// runs ShowFWUpdateHintCheck.
        /// </summary>
        private void DeviceEnumerate(string SymbolicLinkName)
        {
            if(UtilDevice.IsProductIdUsbPedals(UtilDevice.ProductIdGet(SymbolicLinkName)))
            {
                m_IsDevicePedalsViaUsbFound = PedalsEnumerate(SymbolicLinkName);
                if (m_IsDevicePedalsViaUsbFound)
                {
                    // PrivatePropertySet runs before the interface query because it sets
                    // ProductId, and IsUsbPedalsViaAdapter reads ProductId to choose between the
                    // adapter interface and the direct pedal interfaces.
                    PrivatePropertySet(m_DevicePedalsInfo);

                    if (IsUsbPedalsViaAdapter) DeviceUsbAdapterInterfaceQuery();
                    else DeviceUsbPedalsInterfaceQuery();

                    // Receives m_pCmdUsbPedals, which only DeviceUsbPedalsInterfaceQuery sets, so
                    // on the adapter path it is IntPtr.Zero at this point.
                    CommandUsbPedalsConfig = new FSCplCommandUsbPedalsConfig(m_pCmdUsbPedals, m_DevicePedalsInfo);
                    // Reads calibration mode and brake gain through the config object, so it must
                    // follow the object's creation on the line above.
                    PrivateUsbPedalsConfigPropertySet();
                }
            }
            else if (UtilDevice.IsProductIdUsbShifter(UtilDevice.ProductIdGet(SymbolicLinkName)))
            {
                m_IsDeviceShifterViaUsbFound = ShifterEnumerate(SymbolicLinkName);
                if (m_IsDeviceShifterViaUsbFound)
                {
                    // Here the adapter query runs before PrivatePropertySet; the shifter part of
                    // that query depends on the open handle only, not on ProductId.
                    DeviceUsbAdapterInterfaceQuery();
                    PrivatePropertySet(m_DeviceShifterInfo);
                }
            }
            else if (UtilDevice.IsProductIdUsbHandbrake(UtilDevice.ProductIdGet(SymbolicLinkName)))
            {
                m_IsDeviceHandbrakeViaUsbFound = HandbrakeEnumerate(SymbolicLinkName);
                if (m_IsDeviceHandbrakeViaUsbFound)
                {
                    // The pedal part of the adapter query is skipped here because no pedal handle
                    // is open on a handbrake instance.
                    DeviceUsbAdapterInterfaceQuery();
                    PrivatePropertySet(m_DeviceHandbrakeInfo);
                }
            }
            else
            {
                m_IsDeviceWheelBaseFound = WheelBaseEnumerate(SymbolicLinkName);
                if (m_IsDeviceWheelBaseFound)
                {
					// The mode string is computed from the reported WheelType before
					// CompCSWV25RealHardwareCheckAndShow may overwrite it in the snapshot;
					// swapping these two lines would change the mode shown in the side panel.
					MainWindow.m_sidepanel.WheelBaseModeStringSet(WheelBaseModeGet());
                    // Runs before the interface query and PrivatePropertySet, so every later
                    // WheelType-based decision, HasWheelBaseMultipleTopLevelCollection included,
                    // sees the substituted type.
                    CompCSWV25RealHardwareCheckAndShow();
					DeviceWheelBaseInterfaceQuery();
					PrivatePropertySet(m_DeviceWheelBaseInfo);

					// Needs m_pCmdWheel from the query above to read the current wheel angle, and
					// the snapshot's WheelType for the maximum rotation.
					TuningMenuSenInitialize();

					// UIElementsProperties must exist before ForceFeedbackTest, WheelTuningMenu
					// and the SetPropertiesWheelBase call below use it.
					UIElementsProperties = new FSUIElementsProperties(this);
					ForceFeedbackTest = new FSForceFeedbackTest(this);

					// The null test keeps an existing tuning menu and its event listener from
					// being replaced; without the TUNING_MENU interface no tuning menu is created.
					if (IntPtr.Zero != m_pCmdWheelTuningMenu && WheelTuningMenu == null)
					{
						WheelTuningMenu = new FSWheelTuningMenu(m_pCmdWheelTuningMenu, m_DeviceWheelBaseInfo, UIElementsProperties);
						WheelTuningMenu.TuningMenuEventListenerStart();
					}

					// Runs after the tuning menu exists so it can hand the snapshot to it. It may
					// also write EUFE rim and module versions into the snapshot.
					SteeringWheelInterfaceUpdate();
					// Second pass, so the flattened properties pick up the EUFE versions
					// SteeringWheelInterfaceUpdate wrote into the snapshot.
					PrivatePropertySet(m_DeviceWheelBaseInfo);
					if (IntPtr.Zero != m_pCmdWheel)
					{
						// Enables and immediately triggers the operation-hours report, then
						// triggers a USB report with argument 0;
						// OperationHoursCounterReportTriggerDisable turns the operation-hours
						// report off again.
						JalnerioSdkLibAdapter.FSWheelOperationHoursCounterReportEnable(m_pCmdWheel, true);
						JalnerioSdkLibAdapter.FSWheelOperationHoursCounterReportTrigger(m_pCmdWheel);
						PrivateWheelConfigPropertySet();
						JalnerioSdkLibAdapter.FSWheelUsbReportTrigger(m_pCmdWheel, 0);

						// The change flags are discarded here; the calls run for their side effect
						// of loading MPS, ACP and CBP from the device.
						bool hasMpsChanged = false;
						bool hasAcpModeChanged = false;

						PrivateGetMultiPositionSwitchMode(ref hasMpsChanged);
						PrivateGetAnalogueClutchPaddleMode(ref hasAcpModeChanged);
						PrivateGetCBP();
						// Leaves CurrentMaxTorque at its default 0 if the SDK call fails.
						CurrentMaxTorqueGet();
					}

					// Runs for every found wheel base, including one whose m_pCmdWheel could not
					// be obtained.
					UIElementsProperties.SetPropertiesWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType,
						m_DeviceWheelBaseInfo.u.Wheel.BaseType);
				}

				// Sits outside the found test, so it runs after every wheel-base enumeration
				// attempt, including a failed one.
				MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
            }
        }
        /// <summary>
        /// Undoes DeviceEnumerate so the instance can be enumerated again. The tuning menu listener
        /// is stopped first, while its interface still exists. Interfaces are destroyed before the
        /// handles they came from are released, and every pointer ends as IntPtr.Zero.
        /// FSDeviceRelease is called for all four handles, including those never opened. Found
        /// flags, helper objects and bindable properties are left unchanged.
        /// </summary>
        public void DeviceRelease()
        {
            if (WheelTuningMenu != null)
            {
                WheelTuningMenu.TuningMenuEventListenerEnd();
            }

            // Because we are about to re-enumerate.
            FSFirmwareVersionEufeQR = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
            FSFirmwareVersionEufeSteeringWheel = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
            FSFirmwareVersionEufeSWModule = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

            // Clearing the snapshots also drops the EUFE versions that were copied into them,
            // matching the cache reset above.
            m_DeviceWheelBaseInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DevicePedalsInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceShifterInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceHandbrakeInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();

            DeviceWheelBaseInterfaceDestroy();
            DeviceSteeringWheelInterfaceDestroy();
            DeviceUsbPedalsInterfaceDestroy();
            DeviceUsbAdapterInterfaceDestroy();

            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceShifter);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceHandbrake);
            m_hDeviceWheel = IntPtr.Zero;
            m_hDevicePedals = IntPtr.Zero;
            m_hDeviceShifter = IntPtr.Zero;
            m_hDeviceHandbrake = IntPtr.Zero;
        }
        #region SDK functions
        /// <summary>
        /// Opens a handle for the symbolic link, reads its info into m_DeviceWheelBaseInfo and
        /// keeps the handle only if the SDK reports a WHEEL type. On a type mismatch the handle is
        /// released and zeroed, so no caller sees a half-open device. The SDK error code lands in a
        /// local and is not read.
        /// </summary>
        private bool WheelBaseEnumerate(string SymbolicLinkName)
        {
            int error = 0;

            m_hDeviceWheel = JalnerioSdkLibAdapter.FSEnumerateInstance2(SymbolicLinkName, ref error);
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("FSDeviceSdk::WheelBaseEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDeviceWheel");
                return false;
            }

            // DeviceInfoGet also logs the info and applies the EUFE version substitutions before
            // the type test below.
            DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);

            if (m_DeviceWheelBaseInfo.Type != (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
            {
                UtilLogger.Log("FSDeviceSdk::WheelBaseEnumerate m_DeviceWheelBaseInfo.Type != FS_DEVICE_TYPE.WHEEL");
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
                m_hDeviceWheel = IntPtr.Zero;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same open, read, type-check steps as WheelBaseEnumerate, accepting only a PEDAL device
        /// into m_DevicePedalsInfo and releasing the handle on any other type.
        /// </summary>
        private bool PedalsEnumerate(string SymbolicLinkName)
        {
            int error = 0;

            m_hDevicePedals = JalnerioSdkLibAdapter.FSEnumerateInstance2(SymbolicLinkName, ref error);
            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDevicePedals");
                return false;
            }

            DeviceInfoGet(m_hDevicePedals, ref m_DevicePedalsInfo);

            if (m_DevicePedalsInfo.Type != (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsEnumerate m_DevicePedalsInfo.Type != FS_DEVICE_TYPE.PEDAL");
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
                m_hDevicePedals = IntPtr.Zero;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Public, unlike the wheel and pedal versions, but follows the same open, read and
        /// type-check steps, accepting only a SHIFTER device.
        /// </summary>
        public bool ShifterEnumerate(string SymbolicLinkName)
        {
            int error = 0;

            m_hDeviceShifter = JalnerioSdkLibAdapter.FSEnumerateInstance2(SymbolicLinkName, ref error);
            if (IntPtr.Zero == m_hDeviceShifter)
            {
                UtilLogger.Log("FSDeviceSdk::ShifterEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDeviceShifter");
                return false;
            }

            DeviceInfoGet(m_hDeviceShifter, ref m_DeviceShifterInfo);

            if (m_DeviceShifterInfo.Type != (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsEnumerate ShifterEnumerate.Type != FS_DEVICE_TYPE.SHIFTER");
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceShifter);
                m_hDeviceShifter = IntPtr.Zero;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same steps for a HANDBRAKE device; any other type releases the handle and returns false.
        /// </summary>
        public bool HandbrakeEnumerate(string SymbolicLinkName)
        {
            int error = 0;

            m_hDeviceHandbrake = JalnerioSdkLibAdapter.FSEnumerateInstance2(SymbolicLinkName, ref error);
            if (IntPtr.Zero == m_hDeviceHandbrake)
            {
                UtilLogger.Log("FSDeviceSdk::HandbrakeEnumerate FSEnumerateInstance2 failed! IntPtr.Zero == m_hDeviceHandbrake");
                return false;
            }

            DeviceInfoGet(m_hDeviceHandbrake, ref m_DeviceHandbrakeInfo);

            if (m_DeviceHandbrakeInfo.Type != (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE)
            {
                UtilLogger.Log("FSDeviceSdk::HandbrakeEnumerate ShifterEnumerate.Type != FS_DEVICE_TYPE.HANDBRAKE");
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceHandbrake);
                m_hDeviceHandbrake = IntPtr.Zero;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Queries the seven base-side interfaces from the wheel handle. A failed query is only
        /// logged and the remaining queries still run, so a base can end up with some interfaces
        /// and not others. Rim-side interfaces are queried separately by DeviceSteeringWheelQuery
        /// so they can follow rim changes.
        /// </summary>
        private void DeviceWheelBaseInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery failed! IntPtr.Zero == hDevice");
                return;
            }

            int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL, ref m_pCmdWheel);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.LED_REVS_WHEEL_BASE, ref m_pCmdWheelLedRevsBase);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_REVS_WHEEL_BASE failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.RUMBLE_PEDALS, ref m_pCmdWheelCspMotor);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery RUMBLE_PEDALS failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdPedalsViaWheelBase);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery PEDALS via WB failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.TUNING_MENU, ref m_pCmdWheelTuningMenu);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery TUNING_MENU failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.FORCE_FEEDBACK, ref m_pCmdWheelFFB);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery FORCE_FEEDBACK failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.FULL_FORCE, ref m_pCmdWheelFullForce);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery FULL_FORCE failed! " + error.ToString());
            }
        }
        /// <summary>
        /// Queries the five rim-side interfaces: rim rev LEDs, flag LEDs, button LEDs, the
        /// seven-segment display and rim rumble. SteeringWheelInterfaceUpdate calls it only while a
        /// rim is connected and destroys these interfaces when none is.
        /// </summary>
        private void DeviceSteeringWheelQuery()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery failed! IntPtr.Zero == hDevice");
                return;
            }

            int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.LED_REVS_WHEEL_STEERING_WHEEL, ref m_pCmdWheelLedRevsRim);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_REVS_WHEEL_RIM failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.LED_FLAG_WHEEL_STEERING_WHEEL, ref m_pCmdWheelLedFlags);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_FLAG_WHEEL_RIM failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.LED_BUTTONS, ref m_pCmdWheelLedButtons);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_BUTTONS failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.LED_DISPLAY_SEVEN_SEGMENT, ref m_pCmdWheelSevenSegmentLedDisplay);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery LED_DISPLAY_SEVEN_SEGMENT failed! " + error.ToString());
            }

            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.RUMBLE_WHEEL, ref m_pCmdWheelMotor);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery RUMBLE_WHEEL failed! " + error.ToString());
            }
        }
        /// <summary>
        /// Direct USB pedals: WHEEL_PERIPHERAL becomes m_pCmdUsbPedals, which
        /// FSCplCommandUsbPedalsConfig receives, and RUMBLE_PEDALS becomes the pedal motor
        /// interface. A missing pedal handle stops before either query.
        /// </summary>
        private void DeviceUsbPedalsInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("DeviceUsbPedalsInterfaceQuery failed! IntPtr.Zero == m_hDevicePedals");
                return;
            }

            int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbPedals);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceUsbPedalsInterfaceQuery PEDALS failed! " + error.ToString());
            }
            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.RUMBLE_PEDALS, ref m_pCmdUsbPedalsMotor);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceUsbPedalsInterfaceQuery RUMBLE_PEDALS failed! " + error.ToString());
            }
        }
        /// <summary>
        /// Queries WHEEL_PERIPHERAL for each adapter device whose handle is open and whose
        /// interface is still IntPtr.Zero, so repeated calls do not query again. The three checks
        /// are independent; the pedal one also needs IsUsbPedalsViaAdapter, which depends on
        /// ProductId being set first.
        /// </summary>
        private void DeviceUsbAdapterInterfaceQuery()
        {
            if (IntPtr.Zero != m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("DeviceUsbAdapterInterfaceQuery failed! IntPtr.Zero == m_hDeviceShifter");
                int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceShifter, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapterShifter);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery m_hDeviceShifter failed! " + error.ToString());
                }
            }
            if (IntPtr.Zero != m_hDeviceHandbrake && IntPtr.Zero == m_pCmdUsbAdapterHandbrake)
            {
                UtilLogger.Log("DeviceUsbAdapterInterfaceQuery failed! IntPtr.Zero == m_hDeviceHandbrake");
                int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceHandbrake, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapterHandbrake);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery m_hDeviceHandbrake failed! " + error.ToString());
                }
            }
            if (IsUsbPedalsViaAdapter && IntPtr.Zero != m_hDevicePedals && IntPtr.Zero == m_pCmdUsbAdapterPedals)
            {
                UtilLogger.Log("DeviceUsbAdapterInterfaceQuery failed! IntPtr.Zero == m_hDevicePedals");
                int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapterPedals);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery m_hDevicePedals failed! " + error.ToString());
                }
            }
        }
        /// <summary>
        /// Destroys the base-side interfaces and zeroes their fields, so the IntPtr.Zero guards
        /// elsewhere treat them as gone. FSInterfaceDestroy is called for every field, including
        /// ones never obtained.
        /// </summary>
        private void DeviceWheelBaseInterfaceDestroy()
        {
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheel);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelLedRevsBase);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelCspMotor);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelTuningMenu);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelFFB);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdPedalsViaWheelBase);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelFullForce);

            m_pCmdWheel = IntPtr.Zero;
            m_pCmdWheelFullForce = IntPtr.Zero;
            m_pCmdWheelLedRevsBase = IntPtr.Zero;
            m_pCmdWheelCspMotor = IntPtr.Zero;
            m_pCmdWheelTuningMenu = IntPtr.Zero;
            m_pCmdWheelFFB = IntPtr.Zero;
            m_pCmdPedalsViaWheelBase = IntPtr.Zero;
        }
        /// <summary>
        /// Rim-side counterpart; SteeringWheelInterfaceUpdate calls it when no rim is connected,
        /// and before re-querying after a button-module change.
        /// </summary>
        private void DeviceSteeringWheelInterfaceDestroy()
        {
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelLedRevsRim);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelLedFlags);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelLedButtons);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelSevenSegmentLedDisplay);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheelMotor);

            m_pCmdWheelLedRevsRim = IntPtr.Zero;
            m_pCmdWheelLedFlags = IntPtr.Zero;
            m_pCmdWheelLedButtons = IntPtr.Zero;
            m_pCmdWheelSevenSegmentLedDisplay = IntPtr.Zero;
            m_pCmdWheelMotor = IntPtr.Zero;
        }
        /// <summary>
        /// Zeroing after destroy keeps CommandUsbPedalsConfig creation and the pedal guards from
        /// seeing a destroyed interface as live.
        /// </summary>
        private void DeviceUsbPedalsInterfaceDestroy()
        {
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbPedals);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbPedalsMotor);
            m_pCmdUsbPedals = IntPtr.Zero;
            m_pCmdUsbPedalsMotor = IntPtr.Zero;
        }
        /// <summary>
        /// Zeroing lets the next DeviceUsbAdapterInterfaceQuery query each adapter interface again,
        /// since it only queries fields that are IntPtr.Zero.
        /// </summary>
        private void DeviceUsbAdapterInterfaceDestroy()
        {
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbAdapterShifter);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbAdapterHandbrake);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbAdapterPedals);
            m_pCmdUsbAdapterShifter = IntPtr.Zero;
            m_pCmdUsbAdapterHandbrake = IntPtr.Zero;
            m_pCmdUsbAdapterPedals = IntPtr.Zero;
        }
        /// <summary>
        /// Marshals the SDK device-info struct through an unmanaged buffer of the struct's size:
        /// the incoming value is copied out, FSDeviceInfoGet fills the buffer and the result is
        /// copied back into DeviceInfo. If either step throws, the exception is logged and
        /// DeviceInfo keeps its incoming value. The method then logs the fields, frees the buffer
        /// and, for CSDD and CSDDPLUS bases, replaces rim, button-module and WQR versions with EUFE
        /// values.
        /// </summary>
        private void DeviceInfoGet(IntPtr hDevice, ref JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            IntPtr InfoPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(DeviceInfo));
            System.Runtime.InteropServices.Marshal.StructureToPtr(DeviceInfo, InfoPtr, true);

            try
            {
                JalnerioSdkLibAdapter.FSDeviceInfoGet(hDevice, InfoPtr);
                // PtrToStructure returns a boxed copy, so the cast unboxes it into the ref
                // parameter, replacing whatever the caller passed in.
                DeviceInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(InfoPtr, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));
            }
            catch (Exception e)
            {
                UtilLogger.Log("JalnerioDevice::DeviceInfoGet failed! " + e.ToString());
            }

            UtilLogger.Log("JalnerioDevice::DeviceInfoGet");
            UtilLogger.Log("Device Product ID: " + DeviceInfo.ProductId.ToString());
            UtilLogger.Log("Device Name: " + DeviceInfo.Name?.ToString());
            UtilLogger.Log("Device Type: " + DeviceInfo.Type.ToString());
            string strFirmwareVersionMajor = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                DeviceInfo.FirmwareVersion.Major,
                DeviceInfo.FirmwareVersion.Minor,
                DeviceInfo.FirmwareVersion.Patch,
                DeviceInfo.FirmwareVersion.Revision,
                DeviceInfo.FirmwareVersion.Status);
            UtilLogger.Log("Firmware Version Wheel Base: " + strFirmwareVersionMajor);

            // The wheel sub-fields are logged only for WHEEL devices, while the EUFE block below
            // reads the base type without testing the device type.
            if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                UtilLogger.Log("Wheel Type: " + DeviceInfo.u.Wheel.WheelType.ToString());
                UtilLogger.Log("Base Type: " + DeviceInfo.u.Wheel.BaseType.ToString());
                UtilLogger.Log("Steering Wheel Type: " + DeviceInfo.u.Wheel.SteeringWheelType.ToString());
                UtilLogger.Log("Pedal Type: " + DeviceInfo.u.Wheel.WheelBasePedalsType.ToString());

                string strFirmwareVersionRimMajor = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Status);
                string strFirmwareVersionWheelBaseMotorMajor = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Status);
                string strFirmwareVersionWQRMajor = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Status);
                UtilLogger.Log("Firmware Version Rim: " + strFirmwareVersionRimMajor);
                UtilLogger.Log("Firmware Version Motor Major: " + strFirmwareVersionWheelBaseMotorMajor);
                UtilLogger.Log("Firmware Version WQR: " + strFirmwareVersionWQRMajor);
                UtilLogger.Log("IsAPMConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected.ToString());
                UtilLogger.Log("SteeringWheelModuleType: " + DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType.ToString());
                string strFirmwareVersionButtonModule = string.Format("{0}.{1}.{2}.{3} Status:{4}",
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Status);
                UtilLogger.Log("FirmwareVersionRimModule: " + strFirmwareVersionButtonModule);
            }

            // The buffer is freed after logging; nothing reads it once PtrToStructure has copied
            // its contents.
            if (IntPtr.Zero != InfoPtr)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(InfoPtr);
                InfoPtr = IntPtr.Zero;
            }

            // Use EUFE versions if any
            if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == DeviceInfo.u.Wheel.BaseType ||
                JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == DeviceInfo.u.Wheel.BaseType)
            {
                // We might get it from the device via new DD and CSL serial number EUFE enhancements.
                if (0 == FSFirmwareVersionEufeQR.Major &&
                    0 == FSFirmwareVersionEufeQR.Minor &&
                    0 == FSFirmwareVersionEufeQR.Patch &&
                    0 == FSFirmwareVersionEufeQR.Revision)
                {
                    // The QR version is fetched through Util.EufeQrFirmwareVersionGet only while
                    // the cache is all zero. On success both the cache and the snapshot get it; on
                    // failure the device-reported WQR version stays in the snapshot and the next
                    // call tries again.
                    JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempEufeQR = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                    if (Util.EufeQrFirmwareVersionGet(ref tempEufeQR))
                    {
                        FSFirmwareVersionEufeQR = tempEufeQR;
                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = FSFirmwareVersionEufeQR;
                    }
                }
                else
                {
                    // Reuses the cached QR version, so every later read reports the same value
                    // until DeviceRelease clears the cache.
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = FSFirmwareVersionEufeQR;
                }

                // Always clear and use only EUFE for semantic versioning.
                DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                // The field was cleared on the line above, so the zero tests always pass here and
                // the cached rim version is copied whenever the rim type is above UNKNOWN. With an
                // empty cache that copy is all zero as well.
                if (DeviceInfo.u.Wheel.SteeringWheelType > JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN &&
                    0 == DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major &&
                    0 == DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor &&
                    0 == DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch &&
                    0 == DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision)
                {
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = FSFirmwareVersionEufeSteeringWheel;
                }

                // Always clear and use only EUFE for semantic versioning.
                DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                // Only PBME and PBMR modules get the cached module version; every other module
                // type keeps the all-zero value set just above.
                if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType)
                {
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = FSFirmwareVersionEufeSWModule;
                }
            }

            // Outside the base-type test: a CSSWPVGT rim on any base reports no advanced paddle
            // module, which makes HasWheelRimAdvancePaddleModule false in PrivatePropertySet.
            if(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT == DeviceInfo.u.Wheel.SteeringWheelType)
            {
                DeviceInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected = 0;
            }
        }
        /// <summary>
        /// Passes the caller's event handle to the SDK for the wheel handle. Returns false when no
        /// wheel handle is open or the SDK returns a nonzero code, and true otherwise.
        /// </summary>
        public bool DeviceSettingsChangedEventSubscribe(IntPtr hEvent)
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("FSDeviceSdk::DeviceSettingsChangedEventSubscribe IntPtr.Zero == m_hDeviceWheel!");
                return false;
            }

            int error = JalnerioSdkLibAdapter.FSDeviceSettingsChangedSubscribe(m_hDeviceWheel, hEvent);
            if (0 != error)
            {
                UtilLogger.Log("FSDeviceSdk::DeviceSettingsChangedEventSubscribe FSDeviceSettingsChangedSubscribe failed!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Polls for wheel configuration changes. It reads a fresh snapshot, compares ten fields
        /// with the stored one, and polls the MPS and ACP modes, whose change flags also count, and
        /// the clutch bite point. On any change the fresh snapshot replaces the stored one and
        /// properties, rim interfaces, helpers and side panel are refreshed. Hot keys, the
        /// pedals-busy flag, UI element properties and the side-panel copy update on every call.
        /// Returns false without polling when no wheel handle is open.
        /// </summary>
        public bool HasWheelSettingsChanged()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("FSDeviceSdk::IsRimChangeDetected IntPtr.Zero == m_hDeviceWheel!");
                return false;
            }

            JalnerioSdkLibAdapter.FS_DEVICE_INFO m_deviceTemp;
            m_deviceTemp = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();

            // The fresh read passes through the same EUFE substitutions as the stored snapshot, so
            // both sides of the firmware version comparisons carry the cached EUFE values.
            DeviceInfoGet(m_hDeviceWheel, ref m_deviceTemp);

            // WheelType and BaseType are not compared, so the WheelType rewrite that
            // CompCSWV25RealHardwareCheckAndShow applies to the stored snapshot is not seen as a
            // change.
            bool HasRimChange = !(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == m_deviceTemp.u.Wheel.SteeringWheelType);
            bool HasPedalsViaWbChange = !(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType == m_deviceTemp.u.Wheel.WheelBasePedalsType);
            bool HasShifterModeViaWbChange = !(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState == m_deviceTemp.u.Wheel.WheelBaseShifterState);
            bool HasApmChange = !(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected == m_deviceTemp.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected);
            bool HasButtonModuleChange = !(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType == m_deviceTemp.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
            bool HasRimFirmwareVersionChange = !UtilFirmwareVersion.IsVersionEqual(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel, m_deviceTemp.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
            bool HasButtonModuleFirmwareVersionChange = !UtilFirmwareVersion.IsVersionEqual(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule, m_deviceTemp.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);
            bool HasWQRFirmwareVersionChange = !UtilFirmwareVersion.IsVersionEqual(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR, m_deviceTemp.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR);
            bool HasTorqueModeChange = !(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel == m_deviceTemp.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel);
            bool HasConfigExtChange = !(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt == m_deviceTemp.u.Wheel.WheelExtInfo.WheelConfigExt);
            bool hasMpsChanged = false;
            bool hasAcpModeChanged = false;

            // These polls run before hasChanged is computed because their flags feed it; they also
            // update MPS, ACP and CBP on every call.
            PrivateGetMultiPositionSwitchMode(ref hasMpsChanged);
            PrivateGetAnalogueClutchPaddleMode(ref hasAcpModeChanged);
            PrivateGetCBP();

            // Example: swapping the rim changes SteeringWheelType, so HasRimChange and hasChanged
            // are true and the block below re-queries the rim interfaces and fetches its EUFE
            // versions.
            bool hasChanged = HasRimChange || HasButtonModuleFirmwareVersionChange || HasRimFirmwareVersionChange || HasWQRFirmwareVersionChange || HasPedalsViaWbChange || HasShifterModeViaWbChange || HasApmChange || HasButtonModuleChange || HasTorqueModeChange || HasConfigExtChange || hasMpsChanged || hasAcpModeChanged;
            if (hasChanged)
            {
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasRimChange: " + HasRimChange.ToString());
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasPedalsViaWbChange: " + HasPedalsViaWbChange.ToString());
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasShifterModeViaWbChange: " + HasShifterModeViaWbChange.ToString());
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasRimFirmwareVersionChange: " + HasRimFirmwareVersionChange.ToString());
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasButtonModuleFirmwareVersionChange: " + HasButtonModuleFirmwareVersionChange.ToString());
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasWQRFirmwareVersionChange: " + HasWQRFirmwareVersionChange.ToString());
				UtilLogger.Log("FSDeviceSdk::HasWheelSettingsChanged HasApmChange: " + HasApmChange.ToString());

                UtilLogger.Log("************************* FSDeviceSdk::HasWheelSettingsChanged *************************");

				// The snapshot is replaced before PrivatePropertySet because that method reads
				// most wheel fields from m_DeviceWheelBaseInfo rather than from its argument; the
				// comp-mode check then rewrites WheelType in the new snapshot.
				m_DeviceWheelBaseInfo = m_deviceTemp;
                PrivatePropertySet(m_deviceTemp);
                CompCSWV25RealHardwareCheckAndShow();

                if (HasRimChange)
				{
                    // Re-queries or destroys the rim interfaces and fetches EUFE rim and module
                    // versions, writing them into the snapshot.
                    SteeringWheelInterfaceUpdate();
				}

                // This runs again so the properties reflect interfaces and EUFE versions fetched
                // just above, which the update wrote into the snapshot.
                PrivatePropertySet(m_DeviceWheelBaseInfo);

				// A button-module change rebuilds mouse emulation and passes true when a module is
				// now present, so SteeringWheelInterfaceUpdate destroys the rim interfaces before
				// re-querying them; with no module the flag is false and nothing is destroyed
				// first. Either change then asks the main window device to refresh its info.
				if (HasApmChange || HasButtonModuleChange)
				{
					if (HasButtonModuleChange)
					{
						SteeringWheelMouseSettingsSet();
						SteeringWheelInterfaceUpdate(0 != m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
					}

					MainWindow.m_device.DeviceInfoRefresh();
				}
				// TorqueModeUpdate reads the torque level from the fresh snapshot, and
				// CurrentMaxTorqueGet reloads the torque limit from the device.
				if (HasTorqueModeChange)
				{
                    TorqueModeUpdate(m_deviceTemp);
                    CurrentMaxTorqueGet();
				}

                // Only a firmware version change re-runs the update hint check; the other changes
                // leave it to the side-panel copy below.
                if (HasRimFirmwareVersionChange || HasButtonModuleFirmwareVersionChange || HasWQRFirmwareVersionChange)
                {
                    MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
                }
			}

			// Runs on every poll, changed or not, whenever mouse emulation exists.
			if (WheelMouseEmulation != null)
			{
				WheelMouseEmulation.HotKeyStateUpdate();
			}

            // Bit 0x10 of WheelConfigExt is read into IsWbPedalsBusy on every poll. It is a plain
            // auto-property, so bindings see it only at the next all-properties notification from
            // PrivatePropertySet.
            IsWbPedalsBusy = (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 0x10) != 0;

            UIElementsProperties.SetPropertiesWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                m_DeviceWheelBaseInfo.u.Wheel.BaseType);

			MainWindow.m_sidepanel.CopyWheelBaseFirmwareInformation();

			return hasChanged;
        }
        #endregion
        /// <summary>
        /// Wraps each handler in an FSUiCommandRelay. Only the gain, steering angle and clutch bite
        /// point handlers receive the command parameter, which they parse as an integer; the others
        /// ignore it. CmdDisableRevStripe calls PrivateEnableRevStripe with its default argument,
        /// so it reads the device state before toggling.
        /// </summary>
        private void CommandRelaySet()
        {
            CmdPedalsManualMode = new FSUiCommandRelay((param) =>
            {
                PrivatePedalsManualMode();
            });
            CmdPedalsCombined = new FSUiCommandRelay((param) =>
            {
                PrivatePedalsCombined();
            });
            CmdSQShifterMapped = new FSUiCommandRelay((param) =>
            {
                PrivateSQShifterMapped();
            });
            CmdDisableRevStripe = new FSUiCommandRelay((param) =>
            {
                PrivateEnableRevStripe();
            });
            CmdDisableRevStripeBase = new FSUiCommandRelay((param) =>
            {
                PrivateDisableRevStripeBase();
            });
            CmdCswV2CompatEnable = new FSUiCommandRelay((param) => 
            {
                PrivateCswV2CompatEnable();
            });
            CmdUsbGainChange = new FSUiCommandRelay((param) =>
            {
                PrivateUsbGainChange(param);
            });
            CmdSetSenNoTM = new FSUiCommandRelay((param) =>
            {
                PrivateSetSenNoTM(param);
            });
            CmdCBPSet = new FSUiCommandRelay((param) =>
            {
                PrivateSetCBP(param);
            });
        }
        /// <summary>
        /// Sets the steering angle values for a wheel base. SteeringWheelSenAuto is the base's
        /// maximum rotation plus 10, e.g. 900 gives 910. Bases without multiple top-level
        /// collections drop the extra 10 and read the current angle from the device, falling back
        /// to SteeringWheelSenAuto on an error; bases with them take the angle from the saved
        /// SenNoTM setting. Non-wheel snapshots leave everything unchanged.
        /// </summary>
        private void TuningMenuSenInitialize()
        {
            if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == m_DeviceWheelBaseInfo.Type)
            {
                SteeringWheelSenAuto = JalnerioSdkLibAdapter.FSUtilWheelBaseMaxRotationGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType) + 10;

                if (!HasWheelBaseMultipleTopLevelCollection)
                {
                    SteeringWheelSenAuto -= 10;
                    int getSEN = 0;
                    int error = 0;
                    // Without a wheel interface the read is skipped, so error and getSEN both stay
                    // 0 and the rotation becomes 0 rather than the fallback.
                    if (IntPtr.Zero != m_pCmdWheel)
                        error = JalnerioSdkLibAdapter.FSWheelAngleGet(m_pCmdWheel, ref getSEN);
                    SteeringWheelNoTmMaxWheelRotation = 0 == error ? getSEN : SteeringWheelSenAuto;
                    // Writes the backing field, so no SEN notification is raised here; the
                    // PrivatePropertySet that follows in DeviceEnumerate refreshes every binding.
                    m_SEN = SteeringWheelNoTmMaxWheelRotation;
                }
                else
                {
                    // Here SteeringWheelNoTmMaxWheelRotation keeps its default and only SEN comes
                    // from the saved setting.
                    m_SEN = Properties.Settings.Default.SenNoTM;
                }

                SENMin = 90;
                SENTickFrequency = UtilDevice.SENTickFrequencyGet();
            }
        }
        /// <summary>
        /// Brings rim-side state in line with the stored snapshot. With a connected rim it queries
        /// rim interfaces, re-reads the rim-only wheel settings, rebuilds mouse emulation and
        /// fetches EUFE versions. Without one it clears the rim and module EUFE caches, so the next
        /// rim's versions are fetched fresh, and destroys the rim interfaces. True, passed after a
        /// button-module change, destroys the rim interfaces first. It always returns true.
        /// </summary>
        private bool SteeringWheelInterfaceUpdate(bool HasButtonModuleChange = false)
        {
			if(HasButtonModuleChange)
			{
                DeviceSteeringWheelInterfaceDestroy();
			}

			if (WheelTuningMenu != null)
            {
                WheelTuningMenu.UpdateDeviceInfo(m_DeviceWheelBaseInfo);
            }

            // IsWheelRimConnected comes from the last PrivatePropertySet, so the snapshot and
            // properties must be current before this runs.
            if(true == IsWheelRimConnected)
            {
				DeviceSteeringWheelQuery();
				PrivateWheelConfigPropertySet(true);
				SteeringWheelMouseSettingsSet();
                SteeringWheelEufeFirmwareVersionsGet();
			}
            else
            {
                FSFirmwareVersionEufeSteeringWheel = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                FSFirmwareVersionEufeSWModule = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

                DeviceSteeringWheelInterfaceDestroy();
            }

            return true;
        }
        /// <summary>
        /// Replaces WheelMouseEmulation with a new object built from the current rim and module
        /// types. Without a wheel interface, or when the rim has no analog joystick, it returns
        /// early and leaves any existing emulation object in place.
        /// </summary>
        private void SteeringWheelMouseSettingsSet()
        {
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("FSDeviceSdk::SteeringWheelMouseSettingsSet IntPtr.Zero == m_pCmdWheel");
                return;
            }

            if (false == HasWheelRimAnalogJoystick)
            {
                UtilLogger.Log("FSDeviceSdk::SteeringWheelMouseSettingsSet false == HasWheelRimAnalogJoystick");
                return;
            }

            WheelMouseEmulation = new FSWheelMouseEmulation(
                m_pCmdWheel,
                m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType,
                HasWheelBaseMultipleTopLevelCollection);
        }
        /// <summary>
        /// For EUFE bases it fetches the rim version and, for PBMR or PBME modules, the
        /// button-module version through Util.EufeSwFirmwareVersionGet, whose second argument
        /// selects the module. Each fetch runs only while its cache is empty; a success updates the
        /// cache, the snapshot field and the display properties, while a failure changes nothing so
        /// the next call tries again.
        /// </summary>
        private void SteeringWheelEufeFirmwareVersionsGet()
        {
            // RIM FW
            if (IsWheelBaseEufe)
            {
                if (0 == FSFirmwareVersionEufeSteeringWheel.Major &&
                    0 == FSFirmwareVersionEufeSteeringWheel.Minor &&
                    0 == FSFirmwareVersionEufeSteeringWheel.Patch &&
                    0 == FSFirmwareVersionEufeSteeringWheel.Revision)
                {
                    JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempEufeVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                    if (Util.EufeSwFirmwareVersionGet(ref tempEufeVersion, false, false))
                    {
                        UtilLogger.Log("EUFE::SteeringWheelEufeFirmwareVersionsGet: " + 
                            string.Format("{0}.{1}.{2}.{3} Status:{4}", 
                            tempEufeVersion.Major, tempEufeVersion.Minor, tempEufeVersion.Patch, tempEufeVersion.Revision, tempEufeVersion.Status));

                        FSFirmwareVersionEufeSteeringWheel = tempEufeVersion;
                        m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = FSFirmwareVersionEufeSteeringWheel;

                        if (
                            (!IsWheelRimEufe) &&
                            (FSFirmwareVersionEufeSteeringWheel.Minor <= 0) &&
                            (FSFirmwareVersionEufeSteeringWheel.Patch <= 0) &&
                            (FSFirmwareVersionEufeSteeringWheel.Revision <= 0))
                        {
                            FirmwareVersionWheelRim = FSFirmwareVersionEufeSteeringWheel.Major.ToString();
                        }
                        else
                        {
                            FirmwareVersionWheelRim = UtilFirmwareVersion.SemanticVerStringFormatGet(FSFirmwareVersionEufeSteeringWheel);
                        }

                        // The update check passes true as its last argument here, independent of
                        // IsWheelRimEufe.
                        IsFirmwareVersionWheelRimUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(
                            m_DeviceWheelBaseInfo.u.Wheel.BaseType,
                            m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                            FSFirmwareVersionEufeSteeringWheel,
                            true);

						MainWindow.m_sidepanel.CopyWheelBaseFirmwareInformation();

						// The latest rim version is always formatted semantically here, whichever
						// format was chosen for the current version above.
						JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFSVersionWheelRim = UtilFirmwareVersion.LatestFirmwareVersionWheelRim(
						    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                            FSFirmwareVersionEufeSteeringWheel,
                            true);

                        LatestFirmwareVersionWheelRim = UtilFirmwareVersion.SemanticVerStringFormatGet(LatestFSVersionWheelRim);
                    }
                }

                if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType)
                {
                    // PBMR tests all four parts for an empty cache; the PBME branch below tests
                    // only Major.
                    if(0 == FSFirmwareVersionEufeSWModule.Major &&
                        0 == FSFirmwareVersionEufeSWModule.Minor &&
                        0 == FSFirmwareVersionEufeSWModule.Patch &&
                        0 == FSFirmwareVersionEufeSWModule.Revision)
                    {
                        JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempEufeVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                        if (Util.EufeSwFirmwareVersionGet(ref tempEufeVersion, true, false))
                        {
                            FSFirmwareVersionEufeSWModule = tempEufeVersion;
                            m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = FSFirmwareVersionEufeSWModule;

                            FirmwareVersionWheelRimButtonModule = UtilFirmwareVersion.SemanticVerStringFormatGet(FSFirmwareVersionEufeSWModule);
                            IsFirmwareVersionWheelRimButtonModuleUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, FSFirmwareVersionEufeSWModule);
                            IsFirmwareUpdateAvailable = IsFirmwareUpdateAvailableCheck();
                            MainWindow.m_sidepanel.CopyWheelBaseFirmwareInformation();
                            MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
                        }
                    }
                }
                else if(JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType)
                {
                    // A PBME cache counts as empty whenever Major is 0, and its version is
                    // displayed by major only.
                    if (0 == FSFirmwareVersionEufeSWModule.Major)
                    {
                        JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION tempEufeVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                        if (Util.EufeSwFirmwareVersionGet(ref tempEufeVersion, true, false))
                        {
                            FSFirmwareVersionEufeSWModule = tempEufeVersion;
                            m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = FSFirmwareVersionEufeSWModule;

                            FirmwareVersionWheelRimButtonModule = FSFirmwareVersionEufeSWModule.Major.ToString();
                            IsFirmwareVersionWheelRimButtonModuleUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, FSFirmwareVersionEufeSWModule);
                            IsFirmwareUpdateAvailable = IsFirmwareUpdateAvailableCheck();
                            MainWindow.m_sidepanel.CopyWheelBaseFirmwareInformation();
                            MainWindow.m_sidepanel.ShowFWUpdateHintCheck();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Toggles pedal calibration mode for whichever pedals are present. For base-attached
        /// pedals with tuning-menu BRF, the new manual flag equals the current auto-calibration
        /// state, so auto true gives manual true, and calibration mode is then set to the negation
        /// of that flag. For USB pedals the property is reassigned its own value, which raises a
        /// notification, and its negation goes to the config object. Otherwise the base manual flag
        /// is cleared.
        /// </summary>
        private void PrivatePedalsManualMode()
        {
            if (HasTuningMenuBrf)
            {
                bool m_IsAutoCalibration = false;
                JalnerioSdkLibAdapter.FSWheelPeripheralIsAutoCalibrationMode(m_pCmdPedalsViaWheelBase, ref m_IsAutoCalibration);
                IsWbPedalsManualModeEnabled = m_IsAutoCalibration;
                JalnerioSdkLibAdapter.FSWheelPeripheralCalibrationModeSet(m_pCmdPedalsViaWheelBase, !IsWbPedalsManualModeEnabled);
            }
            else if (IsPedalsConnectedViaUsb)
            {
                bool isEnabled = !IsUsbPedalsManualModeEnabled;
                IsUsbPedalsManualModeEnabled = !isEnabled;
                CommandUsbPedalsConfig.CalibrationModeSet(isEnabled);
            }
            else
            {
                IsWbPedalsManualModeEnabled = false;
            }
        }
        /// <summary>
        /// Toggles combined pedals by reading the device state, setting the property to its
        /// opposite and writing that back; e.g. the device reports 1, so IsCombinedPedalsEnabled
        /// becomes false and the setting is disabled. The shifter, stripe and compatibility toggles
        /// below use the same read, invert, write steps.
        /// </summary>
        private void PrivatePedalsCombined()
        {
            UtilLogger.Log("FSDeviceSdk::PrivatePedalsCombined");
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivatePedalsCombined failed! null");
                return;
            }

            int isEnabled = 0;
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.COMBINED_PEDALS, ref isEnabled);
            IsCombinedPedalsEnabled = (0 != isEnabled) ? false : true;
            JalnerioSdkLibAdapter.FSWheelSettingEnable(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.COMBINED_PEDALS, IsCombinedPedalsEnabled);
        }
        /// <summary>
        /// Same read, invert, write toggle for mapping the shifter paddles to the sequential
        /// shifter.
        /// </summary>
        private void PrivateSQShifterMapped()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateSQShifterMapped");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateSQShifterMapped failed! IntPtr.Zero");
                return;
            }

            int isEnabled = 0;
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.SHIFTER_PADDLES_TO_SHIFTER_SQ, ref isEnabled);

            IsShifterPaddlesAsShifterSQEnabled = (0 != isEnabled) ? false : true;
            JalnerioSdkLibAdapter.FSWheelSettingEnable(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.SHIFTER_PADDLES_TO_SHIFTER_SQ, IsShifterPaddlesAsShifterSQEnabled);
        }
        /// <summary>
        /// Toggles the rim rev stripe and saves the result to user settings. With true as the
        /// argument the device read is skipped and the current IsSteeringWheelRevStripeEnabled,
        /// already set by the caller from settings, is written to the device unchanged.
        /// </summary>
        private void PrivateEnableRevStripe(bool bSyncSettingOnNewDriverInstall = false)
        {
            UtilLogger.Log("FSDeviceSdk::PrivateEnableRevStripe");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateEnableRevStripe failed! IntPtr.Zero");
                return;
            }

            if (!bSyncSettingOnNewDriverInstall)
            {
                int isEnabled = 0;
                JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.LED_STRIPE_STEERING_WHEEL, ref isEnabled);

                IsSteeringWheelRevStripeEnabled = (0 != isEnabled) ? false : true;
            }

            JalnerioSdkLibAdapter.FSWheelSettingEnable(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.LED_STRIPE_STEERING_WHEEL, IsSteeringWheelRevStripeEnabled);
            // Saved on every call, so the setting holds what PrivateWheelConfigPropertySet pushes
            // back when the device later disagrees.
            Properties.Settings.Default.IsSteeringWheelRevStripeEnabled = IsSteeringWheelRevStripeEnabled;
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Toggles the base rev LED setting; the value written is IsBaseRevStripeDisabled, the
        /// opposite of the state just read. Unlike the rim stripe it is not saved to settings.
        /// </summary>
        private void PrivateDisableRevStripeBase()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateDisableRevStripeBase");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateDisableRevStripeBase failed! IntPtr.Zero");
                return;
            }

            int isEnabled = 0;
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.LED_REVS_WHEEL_BASE, ref isEnabled);
            IsBaseRevStripeDisabled = (0 != isEnabled) ? false : true;
            JalnerioSdkLibAdapter.FSWheelSettingEnable(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.LED_REVS_WHEEL_BASE, IsBaseRevStripeDisabled);
        }

        /// <summary>
        /// Toggles CSW V2 compatibility with the same read, invert, write steps; the result is not
        /// saved to settings.
        /// </summary>
        private void PrivateCswV2CompatEnable()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateCswV2CompatEnable");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateCswV2CompatEnable failed! IntPtr.Zero");
                return;
            }

            int isEnabled = 0;
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.CSWV2_COMPATIBILITY, ref isEnabled);

            IsCswV2CompatEnabled = (0 != isEnabled) ? false : true;
            JalnerioSdkLibAdapter.FSWheelSettingEnable(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.CSWV2_COMPATIBILITY, IsCswV2CompatEnabled);
        }
        /// <summary>
        /// Toggles automatic PS-to-PC mode switching with the same read, invert, write steps.
        /// </summary>
        private void PrivateSwitchPSModeToPCEnabled()
        {
            UtilLogger.Log("FSDeviceSdk::PrivateSwitchPSModeToPCEnabled");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateSwitchPSModeToPCEnabled failed! IntPtr.Zero");
                return;
            }

            int isEnabled = 0;
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.PS_TO_PC_MODE_AUTO_SWITCH, ref isEnabled);

            IsPStoPCModeAutoModeSwitchEnabled = (0 != isEnabled) ? false : true;
            JalnerioSdkLibAdapter.FSWheelSettingEnable(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.PS_TO_PC_MODE_AUTO_SWITCH, IsPStoPCModeAutoModeSwitchEnabled);
        }
        /// <summary>
        /// Parses the command parameter as an integer; a parameter that does not parse leaves iGain
        /// at 0, which is still sent. Acts only while the main window holds a USB pedals device,
        /// and CSPV3 pedals use their own brake gain setter.
        /// </summary>
        private void PrivateUsbGainChange(object param)
        {
            Int32 iGain;
            Int32.TryParse(param.ToString(), out iGain);
            if(null != MainWindow.m_deviceUsbPedals)
            {
                if(m_DevicePedalsInfo.u.Pedals.UsbPedalsType == (long)JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3)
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
        /// Sends the parsed steering angle to the device and, only on SDK success, stores it in
        /// m_SEN, SteeringWheelNoTmMaxWheelRotation and the saved SenNoTM setting. A failed set
        /// leaves all three unchanged; an unparsable parameter sends 0.
        /// </summary>
        private void PrivateSetSenNoTM(object param)
        {
            if(IntPtr.Zero == InterfaceCmdWheel)
            {
                return;
            }

            Int32 iSEN;
            Int32.TryParse(param.ToString(), out iSEN);
            if(JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != JalnerioSdkLibAdapter.FSWheelAngleSet(InterfaceCmdWheel, iSEN))
            {
                return;
            }

            m_SEN = iSEN;
            SteeringWheelNoTmMaxWheelRotation = iSEN;
            Properties.Settings.Default.SenNoTM = m_SEN;
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Needs a wheel interface and clutch paddles. CBP is updated and notified before the
        /// device call, and the SDK result is not checked.
        /// </summary>
        private void PrivateSetCBP(object param)
        {
            if (IntPtr.Zero == InterfaceCmdWheel || false == HasWheelRimClutchPaddles)
            {
                return;
            }

            Int32 iCBP;
            Int32.TryParse(param.ToString(), out iCBP);

            CBP = iCBP;

            JalnerioSdkLibAdapter.FSWheelClutchBitePointSet(m_pCmdWheel, iCBP);
        }
        /// <summary>
        /// Reads the bite point only when a wheel interface and clutch paddles exist. The SDK
        /// result is not checked, so CBP takes whatever localCBP holds after the call, starting
        /// from 0.
        /// </summary>
        private void PrivateGetCBP()
        {
            if (IntPtr.Zero == InterfaceCmdWheel || false == HasWheelRimClutchPaddles)
            {
                return;
            }

            int localCBP = 0;
            JalnerioSdkLibAdapter.FSWheelClutchBitePointGet(m_pCmdWheel, ref localCBP);
            CBP = localCBP;
        }
        /// <summary>
        /// Returns -1 and leaves ACP alone when there is no wheel interface, no clutch paddles or
        /// the read fails. A reported mode of 0 returns the current ACP unchanged. Any other value
        /// differing from ACP replaces it and sets the flag, e.g. ACP 1 and a reported 3 give ACP 3
        /// and true. The flag is only ever set, so callers start it at false.
        /// </summary>
        private int PrivateGetAnalogueClutchPaddleMode(ref bool hasAcpModeChanged)
        {
            if (IntPtr.Zero == InterfaceCmdWheel || false == HasWheelRimClutchPaddles)
            {
                return -1;
            }

            int localAcpMode = 0;
            int error_code = JalnerioSdkLibAdapter.FSWheelAnalogueClutchPaddleModeGet(m_pCmdWheel, ref localAcpMode);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error_code)
            {
                return -1;
            }

            if(0 == localAcpMode)
            {
                return ACP;
            }

            if(ACP != localAcpMode)
            {
                ACP = localAcpMode;
                hasAcpModeChanged = true;
            }

            // Runs on every successful nonzero read, not only on a change, for rims with a fixed
            // ACP knob and for PSWBENT rims, as long as a tuning menu exists.
            if(UtilDevice.HasFixedAcpHardwareKnob(SteeringWheelType) || JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == SteeringWheelType)
            {
                if(null != WheelTuningMenu)
                {
                    WheelTuningMenu.AcpCorrectionSet();
                }
            }

            return ACP;
        }
        /// <summary>
        /// Same pattern as the ACP read, gated on a multi-position switch, except that a reported 0
        /// is a normal value and can change MPS. Returns the read mode, or -1 when unsupported or
        /// failed.
        /// </summary>
        private int PrivateGetMultiPositionSwitchMode(ref bool hasMpsChanged)
        {
            if (IntPtr.Zero == InterfaceCmdWheel || false == HasWheelRimMultiPositionSwitch)
            {
                return -1;
            }   

            int localMpsMode = 0;
            int error_code = JalnerioSdkLibAdapter.FSWheelMpsFunctionGet(m_pCmdWheel, ref localMpsMode);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error_code)
            {
                return -1;
            }

            if(MPS != localMpsMode)
            {
                MPS = localMpsMode;
                hasMpsChanged = true;
            }

            return localMpsMode;
        }
        /// <summary>
        /// Returns false for a Podium DD base in low torque mode whose base firmware revision is
        /// above 0, provided the main window device exists, and true otherwise. In the false case
        /// it also resets FFSUI on the tuning menu reached through MainWindow.m_device.Sdk, not
        /// through this instance.
        /// </summary>
        private bool PrivateIsTuningMenuFFSEnabled(JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            if (UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType, 0) &&
                !UtilDevice.IsHighTorqueMode(DeviceInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel) &&
                DeviceInfo.FirmwareVersion.Revision > 0 &&
                null != MainWindow.m_device)
            {
                MainWindow.m_device.Sdk.WheelTuningMenu.FFSUI = 0;

                return false;
            }

            return true;
        }
        /// <summary>
        /// When the SDK reports comp mode CSW V2.5 for the WheelType and BaseType pair, the
        /// snapshot's WheelType is overwritten with the value UtilDevice.CompModeBaseTypeGet
        /// derives from BaseType. All later WheelType-based queries on this instance then use that
        /// value; HasWheelSettingsChanged calls this again after each snapshot replacement.
        /// </summary>
        private void CompCSWV25RealHardwareCheckAndShow()
        {
            if(JalnerioSdkLibAdapter.FSUtilIsWheelBaseCompCSWV25(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType))
            {
                uint compModeBaseType = UtilDevice.CompModeBaseTypeGet(m_DeviceWheelBaseInfo.u.Wheel.BaseType);
                m_DeviceWheelBaseInfo.u.Wheel.WheelType = compModeBaseType;
            }
        }
        /// <summary>
        /// Returns the display string for the reported mode; comp CSW V2.5 is tested before comp
        /// CSLE PS4, and anything else is PC mode. HasWheelBaseCompCSWV25 is set on every call,
        /// while IsWheelBaseCompCSWV25 is only ever set to true here, so once true it stays true
        /// for this instance.
        /// </summary>
        public string WheelBaseModeGet()
        {
            HasWheelBaseCompCSWV25 = JalnerioSdkLibAdapter.FSUtilHasWheelBaseModeCompV25(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            if (JalnerioSdkLibAdapter.FSUtilIsWheelBaseCompCSWV25(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType))
            {
                IsWheelBaseCompCSWV25 = true;
                return "Comp Mode CSW V2.5";
            }
            else if (JalnerioSdkLibAdapter.FSUtilIsWheelBaseCompCSLEPS4(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType))
            {
                return "Comp Mode CSLE PS4";
            }
            else
            {
                return "PC Mode";
            }
        }
        /// <summary>
        /// Flattens a snapshot into the bindable properties. The argument's Type selects the wheel,
        /// pedal, shifter or handbrake branch, but most wheel fields and several pedal ones are
        /// read from the stored m_DeviceWheelBaseInfo and m_DevicePedalsInfo, so those must already
        /// hold the data. It ends with a PropertyChanged for the empty name, which refreshes every
        /// binding, including the plain auto-properties set here.
        /// </summary>
        private void PrivatePropertySet(JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            // Runs before any latest-version value below is read.
            UtilFirmwareVersion.LatestFirmwareVersionRead();

            ProductId = DeviceInfo.ProductId;
            DeviceType = DeviceInfo.Type;

            if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                if (IsFirmwareVersionWheelBaseSemantic)
                {
                    if (m_DeviceWheelBaseInfo.FirmwareVersion.Minor == 0 &&
                        m_DeviceWheelBaseInfo.FirmwareVersion.Patch == 0 &&
                        m_DeviceWheelBaseInfo.FirmwareVersion.Revision == 0)
                    {
                        FirmwareVersionWheelBase = m_DeviceWheelBaseInfo.FirmwareVersion.Major.ToString();
                    }
                    else
                    {
                        FirmwareVersionWheelBase = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.FirmwareVersion);
                    }

                    if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision == 0)
                    {
                        FirmwareVersionWheelBaseMotor = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major.ToString();
                    }
                    else
                    {
                        FirmwareVersionWheelBaseMotor = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor);
                    }

                    if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major != 0 &&
                        m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor == 0 &&
                        m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch == 0 &&
                        m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision == 0)
                    {
                        FirmwareVersionWheelBaseWQR = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major.ToString();
                    }
                    else
                    {
                        FirmwareVersionWheelBaseWQR = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR);
                    }

                    LatestFirmwareVersionWheelBase = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelBase);
                    LatestFirmwareVersionWheelBaseMotor = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelBaseMotor);

                    // Podium is last to have the DRV9 separated from the main base and it is not supported EUFE.
                    if (UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType, 0))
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
                    // Non-semantic bases show every current and latest base, motor and WQR version
                    // by major only.
                    FirmwareVersionWheelBase = m_DeviceWheelBaseInfo.FirmwareVersion.Major.ToString();
                    FirmwareVersionWheelBaseMotor = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major.ToString();
                    FirmwareVersionWheelBaseWQR = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major.ToString();
                    LatestFirmwareVersionWheelBase = FS_LatestFirmwareVersionWheelBase.Major.ToString();
                    LatestFirmwareVersionWheelBaseMotor = FS_LatestFirmwareVersionWheelBaseMotor.Major.ToString();
                    LatestFirmwareVersionWheelBaseWQR = FS_LatestFirmwareVersionWheelBaseWQR.Major.ToString();
                }

                // HardwareExtFlags is 0 without a wheel interface. Bit 0x8 marks the rim as EUFE,
                // and the two checks below can also set the flag but never clear it.
                HardwareExtFlags = HardwareExtFlagsGet();
                IsWheelRimEufe = (HardwareExtFlags & 0x8) != 0;

                // Yet another backup mechanism because HardwareExtFlagsGet may fail on some hidden feature case!
                if (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType >= JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
                {
                    IsWheelRimEufe = true;
                }

                // Yet another backup mechanism, if any of the semantic versioning values of are available then we are EUFE already.
                if(DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor > 0 ||
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch > 0 ||
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision > 0)
                {
                    IsWheelRimEufe = true;
                }

                // Semantic rim strings need both an EUFE rim and a base with multiple top-level
                // collections; otherwise current and latest rim versions show by major only.
                if (IsWheelRimEufe && HasWheelBaseMultipleTopLevelCollection)
                {
                    FirmwareVersionWheelRim = UtilFirmwareVersion.SemanticVerStringFormatGet(DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
                    LatestFirmwareVersionWheelRim = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelRim);
                }
                else
                {
                    FirmwareVersionWheelRim = DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major.ToString();
                    LatestFirmwareVersionWheelRim = FS_LatestFirmwareVersionWheelRim.Major.ToString();
                }


                // The module format follows the module type alone, independent of whether the rim
                // or base is EUFE.
                if (UtilDevice.IsWheelModuleEufe(DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType))
                {
                    FirmwareVersionWheelRimButtonModule = UtilFirmwareVersion.SemanticVerStringFormatGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);
                    LatestFirmwareVersionWheelRimButtonModule = UtilFirmwareVersion.SemanticVerStringFormatGet(FS_LatestFirmwareVersionWheelRimButtonModule);
                }
                else
                {
                    FirmwareVersionWheelRimButtonModule = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major.ToString();
                    LatestFirmwareVersionWheelRimButtonModule = FS_LatestFirmwareVersionWheelRimButtonModule.Major.ToString();
                }

                IsFirmwareVersionWheelBaseUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelBaseUpdated(
                    m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.BaseType,
                    m_DeviceWheelBaseInfo.FirmwareVersion,
                    IsFirmwareVersionWheelBaseSemantic);
            
                IsFirmwareVersionWheelBaseMotorUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated(
                    m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.BaseType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor,
                    IsFirmwareVersionWheelBaseSemantic);
            
                // Podium DD bases always get the non-semantic WQR comparison, matching their
                // major-only latest WQR string above.
                IsFirmwareVersionWheelBaseWQRUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelBaseWQRUpdated(
                    m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.BaseType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR,
                    IsFirmwareVersionWheelBaseSemantic && false == UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType, 0));

                IsFirmwareVersionWheelRimUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(
                    m_DeviceWheelBaseInfo.u.Wheel.BaseType,
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel,
                    IsWheelRimEufe);
            
                IsFirmwareVersionWheelRimButtonModuleUpdated = UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);

                // Any nonzero module type counts as a connected button module.
                IsWheelRimButtonModuleConnected = (0 != m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                IsWheelRimFirmwareUpdateCapable = JalnerioSdkLibAdapter.FSUtilIsWheelRimFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                IsWheelRimConnected = UtilDevice.IsWheelRimConnected(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                IsWheelRimRumbleMotorsActive = UtilDevice.IsWheelRimRumbleMotorsActive(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                IsShifterModeHConnected = UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
                IsBoostKitConnected = UtilDevice.IsBoostKitConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bWheelBaseBoostKitConnected);
                // Can also reset FFSUI on the main window device's tuning menu as a side effect.
                IsTuningMenuFFSEnabled = PrivateIsTuningMenuFFSEnabled(m_DeviceWheelBaseInfo);
                IsWheelRimTopLevelCollection2Used = JalnerioSdkLibAdapter.FSUtilIsWheelRimTopLevelCollection2Used(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                IsWheelRimUHX = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType;
                
                HasWheelBaseRevLeds = JalnerioSdkLibAdapter.FSUtilHasWheelBaseRevLeds(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                HasWheelRimAnalogJoystick = JalnerioSdkLibAdapter.FSUtilHasWheelRimAnalogJoystick(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, 
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                HasWheelRimMultiPositionSwitch = JalnerioSdkLibAdapter.FSUtilHasWheelRimMultiPositionSwitch(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                IsWheelRimMPSEncMissing = UtilDevice.IsMPSEncMissing(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType)
                {
                    // We need to block it access to the Multi Positioch Switch configuration option.
                    HasWheelRimMultiPositionSwitch = false;
                }

                HasWheelRimToggleSwitch = JalnerioSdkLibAdapter.FSUtilHasWheelRimToggleSwitch(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, 
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                HasWheelRimRotaryEncoder = JalnerioSdkLibAdapter.FSUtilHasWheelRimRotaryEncoder(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, 0);
                HasWheelRimMultipleDPads = JalnerioSdkLibAdapter.FSUtilHasWheelRimMultipleDPads(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                HasWheelRimLedFlag = JalnerioSdkLibAdapter.FSUtilHasWheelRimLedFlag(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                HasWheelRimRevLeds = JalnerioSdkLibAdapter.FSUtilHasWheelRimRevLeds(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                IsWheelRimRGBLedsSupported = JalnerioSdkLibAdapter.FSUtilIsWheelRimRGBLedsSupported(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                HasWheelRimRevStripe = JalnerioSdkLibAdapter.FSUtilHasWheelRimRevStripe(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                // Bitwise OR on bools evaluates both operands and gives the same result as the
                // logical operator.
                HasWheelRimRevLedsOrStripe = HasWheelRimRevStripe | HasWheelRimRevLeds;
                HasWheelRimButtonLed = JalnerioSdkLibAdapter.FSUtilHasWheelRimRGBLedButtons(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
                
                HasWheelRimLedDisplay = JalnerioSdkLibAdapter.FSUtilHasWheelRimLedDisplay(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                HasWheelRimOLED = JalnerioSdkLibAdapter.FSUtilHasWheelRimOLED(
                    m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);

                HasWheelRimVideo = (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);

				// Both display checks read HasWheelRimLedDisplay, HasWheelRimOLED and
				// IsWheelRimButtonModuleConnected, so they must follow those assignments.
				IsWheelDisplayOLED = IsWheelDisplayOLEDCheck();
                IsWheelDisplay7Segment = IsWheelDisplay7SegmentCheck();

                HasWheelRimRumbleMotors = JalnerioSdkLibAdapter.FSUtilHasWheelRimRumbleMotors(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                HasWheelRimBuiltInAnalogPaddle = JalnerioSdkLibAdapter.FSUtilHasWheelRimBuiltInAnalogPaddle(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
                HasWheelRimAdvancePaddleModule = System.Convert.ToBoolean(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected);

                // Same test as HasWheelBaseMultipleTopLevelCollection, captured into a stored
                // property at this point.
                HasWheelBaseTuningMenu = HasWheelBaseMultipleTopLevelCollection;

                // An advanced paddle module implies clutch paddles; without one the rim type
                // decides.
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

                // Only the DD10_PS4 wheel type is marked CSW V2 compatible; every other type
                // clears the flag.
                if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelBaseType)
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

                HasWbPedalThrottleRumbleMotors = JalnerioSdkLibAdapter.FSUtilHasPedalThrottleRumbleMotors(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                HasWbPedalBrakeRumbleMotors = JalnerioSdkLibAdapter.FSUtilHasPedalBrakeRumbleMotors(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);

                PedalsViaWbProductNameGet = UtilDevice.PedalsProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                PedalsType = m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType;
                HasClutchPedal = UtilDevice.HasClutchPedal(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                IsBrakeMaxVisible = !UtilDevice.HasTuningMenuBRF(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                HasTuningMenuBrf = UtilDevice.HasTuningMenuBRF(m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType);
                HasTuningMenuApmOrMps = HasWheelRimMultiPositionSwitch | HasWheelRimAdvancePaddleModule;
                HasWbTestCommands = IsWheelRimConnected | HasWheelBaseRevLeds | HasWbPedalThrottleRumbleMotors | HasWbPedalBrakeRumbleMotors;
                HasWheelRimThumbEncoders = JalnerioSdkLibAdapter.FSUtilHasWheelRimThumbEncoder(SteeringWheelType);
                HasWheelRim3Rotaries = UtilDevice.HasWheelRim3RotariesCheck(SteeringWheelType, SteeringWheelModuleType);
                HasWheelRim4Rotaries = UtilDevice.HasWheelRim4RotariesCheck(SteeringWheelType);
                // Bit 0x1 of WheelConfigExt chooses metal or plastic quick release; the plastic
                // flag is then cleared for rims that are not plastic-QR compatible, so both flags
                // can be false but never both true.
                HasMetalQuickReleaseAdapter = (0 != (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 0x1));
                HasPlasticQuickReleaseAdapter = !(0 != (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 0x1));

                if (false == UtilDevice.IsSteeringWheelPlasticQrCompatible(SteeringWheelType))
                {
                    HasPlasticQuickReleaseAdapter = false;
                }
            }
            else if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL == DeviceInfo.Type)
            {
                // Applying a pedal snapshot marks USB pedals as found, whichever caller supplied
                // it.
                m_IsDevicePedalsViaUsbFound = true;
                IsPedalsConnectedViaUsb = true;
                PedalsType = (uint)DeviceInfo.u.Pedals.UsbPedalsType;

                // Old-format versions show by major, or n/a for the legacy product ID; newer ones
                // use the USB peripheral format. The major and minor stored below come from the
                // stored pedal snapshot, not from the argument.
                if (UtilFirmwareVersion.IsOldVersioningFormat(DeviceInfo.FirmwareVersion))
                {
                    FirmwareVersionUsbPedals = IsUsbPedalsLegacy ? "n/a" : m_DevicePedalsInfo.FirmwareVersion.Major.ToString();
                }
                else
                {
                    FirmwareVersionUsbPedals = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(DeviceInfo.FirmwareVersion);
                }

                FirmwareVersionUsbPedalsMajor = m_DevicePedalsInfo.FirmwareVersion.Major;
                FirmwareVersionUsbPedalsMinor = m_DevicePedalsInfo.FirmwareVersion.Minor;
                LatestFirmwareVersionPedals = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(FS_LatestFirmwareVersionPedals);

                if (IsUsbPedalsViaAdapter)
                {
                    // No firmware version update via PC needed or available on custom adapters.
                    IsFirmwareVersionUsbPedalsUpdated = true;
                }
                else
                {
                    IsFirmwareVersionUsbPedalsUpdated = UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(m_IsDevicePedalsViaUsbFound, PedalsType, DeviceInfo.FirmwareVersion, true);
                }

                HasPedalThrottleRumbleMotors = JalnerioSdkLibAdapter.FSUtilHasPedalThrottleRumbleMotors(PedalsType);

                // The legacy product ID always counts as having brake rumble motors, whatever its
                // pedal type reports.
                HasPedalBrakeRumbleMotors = IsUsbPedalsLegacy ? true : JalnerioSdkLibAdapter.FSUtilHasPedalBrakeRumbleMotors(PedalsType);

                HasPedalTestCommnds = HasPedalThrottleRumbleMotors | HasPedalBrakeRumbleMotors;
                HasUsbPedalsManualCalibration = JalnerioSdkLibAdapter.FSUtilIsPedalBrakeForceSupported(PedalsType);
                PedalsViaUsbProductNameGet = UtilDevice.PedalsProductNameGet((uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
                // On a pedal-only instance the product name property shared with the wheel base
                // shows the pedal name.
                WheelBaseProductName = PedalsViaUsbProductNameGet;
                HasClutchPedal = UtilDevice.HasClutchPedal(PedalsType);
                IsBrakeMaxVisible = IsUsbPedalsBrakeMaxVisibleCheck(PedalsType);
                HandbrakeViaUsbPedalsVisibility = IsUsbPedalsViaAdapter || IsUsbPedalsLegacy;
            }
            else if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER == DeviceInfo.Type)
            {
                // Shifter snapshots only set the connection flag and firmware string; no update
                // check is made for them here.
                IsShifterConnectedViaUsb = true;
                FirmwareVersionUsbShifter = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(DeviceInfo.FirmwareVersion);
            }
            else if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE == DeviceInfo.Type)
            {
                IsHandbrakeConnectedViaUsb = true;
                FirmwareVersionUsbHandbrake = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(DeviceInfo.FirmwareVersion);

                // Uses the handbrake found flag that DeviceEnumerate sets before calling this
                // method.
                IsFirmwareVersionUsbHandbrakeUpdated = UtilFirmwareVersion.IsFirmwareVersionUsbAdapterUpdated(m_IsDeviceHandbrakeViaUsbFound, DeviceInfo);
                LatestFirmwareVersionUsbHandbrake = UtilFirmwareVersion.UsbPeripheralVerStringFormatGet(FS_LatestFirmwareVersionUsbHandbrake);
            }

            // Used by both Wheel and Pedals
            if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type || 
                (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL == DeviceInfo.Type)
            {
                // Runs for both wheel and pedal snapshots. PedalsType is the base-attached pedal
                // type on a wheel instance and the USB pedal type on a pedal instance;
                // IsPedalsConnected combines the pedal found flag with both stored snapshots.
                HasPedalBrakeLoadCell = JalnerioSdkLibAdapter.FSUtilIsPedalBrakeForceSupported(PedalsType);
                HasPedalsManualCalibration = JalnerioSdkLibAdapter.FSUtilIsPedalBrakeForceSupported(PedalsType);
                IsPedalsConnected = UtilDevice.IsPedalsConnected(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
                IsBRFUsed = PedalsType == (long)JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3;

                // Reads the update flags set earlier in this call, so it must come after them.
                IsFirmwareUpdateAvailable = IsFirmwareUpdateAvailableCheck();

                IsShifterModeHConnected = UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
                // Set true whenever this shared block runs, for wheel and pedal snapshots alike.
                IsWheelBaseHandbrakeConnected = true;
                HasWheelBaseAdvancedTM = JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
                IsOnHighTorqueMode = UtilDevice.IsHighTorqueMode(DeviceInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel);
                IsWheelBasePodiumDD = UtilDevice.IsWheelBasePodiumDD(DeviceInfo.u.Wheel.BaseType, 0);
                IsWheelBaseCSDD = UtilDevice.IsWheelBaseCSDD(DeviceInfo.u.Wheel.BaseType);

                // Only Podium DD has the LOW / HIGH torque mode. Not supported on PC HW.
                if (!IsOnHighTorqueMode && IsWheelBasePodiumDD)
                {
                    // Repeats the Podium low-torque rule of PrivateIsTuningMenuFFSEnabled without
                    // its firmware revision test, so a Podium in low torque mode always ends with
                    // FFS disabled.
                    IsTuningMenuFFSEnabled = false;
                }

                BRFTickFrequency = UtilDevice.BRFTickFrequencyGet(PedalsType);
                BRGTickFrequency = UtilDevice.BRGTickFrequencyGet(PedalsType);
            }

            // Runs for every device type, so a shifter or handbrake instance evaluates it with the
            // default PedalsType of 0.
            IsPedalsToggleEnabled = UtilDevice.IsPedalsToggleVisibleCheck(PedalsType);

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
        /// <summary>
        /// Reads wheel settings from the device into the toggle properties. With true it stops
        /// after the rim-only settings, the rev stripe and Xbox flag, which is how
        /// SteeringWheelInterfaceUpdate uses it after a rim change. It returns early without a
        /// wheel interface and skips the pedal calibration read when the base-attached pedal
        /// interface is missing.
        /// </summary>
        private void PrivateWheelConfigPropertySet(bool bSteeringWheelConfigOnly = false)
        {
            UtilLogger.Log("FSDeviceSdk::PrivateWheelConfigPropertySet");
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateWheelConfigPropertySet failed! IntPtr.Zero == m_pCmdWheel");
                return;
            }

            int isEnabled = 0;
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.LED_STRIPE_STEERING_WHEEL, ref isEnabled);

            IsSteeringWheelRevStripeEnabled = (0 != isEnabled) ? true : false;
            // The saved user setting wins over the device: if the device reports the stripe on but
            // the setting says off, the property becomes false and PrivateEnableRevStripe(true)
            // writes off to the device.
            if(Properties.Settings.Default.IsSteeringWheelRevStripeEnabled != IsSteeringWheelRevStripeEnabled)
            {
                IsSteeringWheelRevStripeEnabled = Properties.Settings.Default.IsSteeringWheelRevStripeEnabled;
                PrivateEnableRevStripe(true);
            }

            // Read from bit 0x2 of WheelConfigExt in the stored snapshot, not from the device.
            IsWheelRimXboxCompatible = (0 != (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.WheelConfigExt & 0x2));

            if (bSteeringWheelConfigOnly)
            {
                return;
            }

            // isEnabled is reused for each read, and each result is mapped directly, unlike the
            // toggles, which invert it.
            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.COMBINED_PEDALS, ref isEnabled);
            IsCombinedPedalsEnabled = (0 != isEnabled) ? true : false;

            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.SHIFTER_PADDLES_TO_SHIFTER_SQ, ref isEnabled);
            IsShifterPaddlesAsShifterSQEnabled = (0 != isEnabled) ? true : false;

            JalnerioSdkLibAdapter.FSWheelIsSettingEnabled(m_pCmdWheel, JalnerioSdkLibAdapter.FS_WHEEL_SETTING.PS_TO_PC_MODE_AUTO_SWITCH, ref isEnabled);
            IsPStoPCModeAutoModeSwitchEnabled = (0 != isEnabled) ? true : false;

            if (m_pCmdPedalsViaWheelBase == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PrivateWheelConfigPropertySet failed! IntPtr.Zero == m_pCmdPedalsViaWheelBase");
                return;
            }

            bool m_IsAutoCalibration = false;
            JalnerioSdkLibAdapter.FSWheelPeripheralIsAutoCalibrationMode(m_pCmdPedalsViaWheelBase, ref m_IsAutoCalibration);

            // Convert from Auto Calibration value into UI value.
            IsWbPedalsManualModeEnabled = !m_IsAutoCalibration;
        }
        /// <summary>
        /// Does nothing unless CommandUsbPedalsConfig exists, which only the USB pedals path
        /// creates. Manual mode is the inverse of auto-calibration, and CSPV3 pedals read their
        /// brake gain through their own getter.
        /// </summary>
        private void PrivateUsbPedalsConfigPropertySet()
        {
            if (null != CommandUsbPedalsConfig)
            {
                IsUsbPedalsManualModeEnabled = !CommandUsbPedalsConfig.IsAutoCalibrationMode();

                if ((long)JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == m_DevicePedalsInfo.u.Pedals.UsbPedalsType)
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
        /// Only CSLPLCK and CSLEPV2 hide the brake maximum; CSPV3 and every other type show it.
        /// </summary>
        public bool IsUsbPedalsBrakeMaxVisibleCheck(uint PedalsType)
        {
            if (((uint)JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3) == PedalsType)
            {
                return true;
            }
            else if (((uint)JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK) == PedalsType ||
                     ((uint)JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2) == PedalsType)
            {
                return false;
            }
            else
            {
                // LC 1st and 2nd Gen and XBOX One PC versions
				return true;
            }
        }
        /// <summary>
        /// Asks the firmware to detect the button module again; needs a found wheel base with a
        /// wheel interface.
        /// </summary>
        private void WheelButtonModuleDetectionRefresh()
        {
            if (false == m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::WheelButtonModuleDetectionRefresh false == m_IsDeviceFound!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelButtonModuleDetectionRefresh(m_pCmdWheel);
        }
        /// <summary>
        /// Re-polls through HasWheelSettingsChanged when a version that should be known is still
        /// all zero on a non-EUFE base: first the WQR version on WQR-update-capable bases, else the
        /// rim version on rim-update-capable ones. When the WQR condition holds on an EUFE base,
        /// the rim test is not reached and the method returns false. Returns false whenever no
        /// re-poll runs.
        /// </summary>
        public bool FirmwareVersionsRecheck()
        {
            if(0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major &&
                0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor &&
                0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch &&
                0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision &&
                IsWheelBaseWQRFirmwareUpdateCapable)
            {
                if (false == IsWheelBaseEufe)
                {
                    UtilLogger.Log("FirmwareVersionsRecheck 0 == m_Device.FirmwareVersionWheelBaseWQR && m_Device.IsWheelBaseWQRFirmwareUpdateCapable");
                    return HasWheelSettingsChanged();
                }
            }
            else if (0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major &&
                0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor &&
                0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch &&
                0 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision &&
                IsWheelRimFirmwareUpdateCapable && false == IsWheelBaseEufe)
            {
                UtilLogger.Log("FirmwareVersionsRecheck 0 == m_device.Sdk.FirmwareVersionWheelRimMajor && true == m_device.Sdk.IsWheelRimFirmwareUpdateCapable");
                return HasWheelSettingsChanged();
            }

            return false;
        }
        /// <summary>
        /// When the snapshot's button-module major equals 192, it triggers module redetection and
        /// re-polls; the poll result is only logged.
        /// </summary>
        public void BmeFirmwareVersionBugCheck()
        {
            if (192 == m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major)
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
        /// Checks base, motor, WQR, rim and button module in that order and returns true at the
        /// first out-of-date one. A base, motor or module whose major is 0 is not counted, and the
        /// WQR counts only with some nonzero part; the rim counts whenever one is connected and not
        /// up to date.
        /// </summary>
        public bool IsFirmwareUpdateAvailableCheck()
        {
            if ((false == IsFirmwareVersionWheelBaseUpdated) && m_DeviceWheelBaseInfo.FirmwareVersion.Major != 0)
            {
                return true;
            }

            if ((false == IsFirmwareVersionWheelBaseMotorUpdated) && m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major != 0)
            {
                return true;
            }

            if ((false == IsFirmwareVersionWheelBaseWQRUpdated) && 
                (
                (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major != 0) ||
                (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor != 0) ||
                (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch != 0) ||
                (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision != 0)
                ))
            {
                return true;
            }

            if (IsWheelRimConnected && (false == IsFirmwareVersionWheelRimUpdated))
            {
                return true;
            }

            if (IsWheelRimButtonModuleConnected && (false == IsFirmwareVersionWheelRimButtonModuleUpdated) && m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major != 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Checks run in order, so the first match wins: PSWBENT or any button module means OLED; a
        /// rim without an LED display is not OLED; then the OLED flag decides. CSLRMCL and
        /// CSLRMCLV1_1 rims count as OLED only with an LED display, because the display test comes
        /// first.
        /// </summary>
        public bool IsWheelDisplayOLEDCheck()
        {
            if(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType)
            {
                return true;
            }

            if(true == IsWheelRimButtonModuleConnected)
            {
                return true;
            }

			if(false == HasWheelRimLedDisplay)
			{
				return false;
			}

            if(true == HasWheelRimOLED)
            {
                return true;
            }

            if(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// CSLRMCL rims and button modules are never seven-segment; otherwise an LED display
        /// without OLED is. A rim can be neither, e.g. one with no LED display.
        /// </summary>
        public bool IsWheelDisplay7SegmentCheck()
        {
            if(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType)
            {
                return false;
            }

            if(true == IsWheelRimButtonModuleConnected)
            {
                return false;
            }

            if(true == HasWheelRimLedDisplay && false == HasWheelRimOLED)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Applies the torque mode from the stored snapshot rather than from a fresh read.
        /// </summary>
        public void TorqueModePreUpdate()
        {
            TorqueModeUpdate(m_DeviceWheelBaseInfo);
        }
        /// <summary>
        /// Only Podium DD bases act. Low torque clears the tuning menu's high-torque flag and
        /// FFSUI. A switch to high torque while the tuning menu still holds low sets its flag and
        /// reloads tuning data with TMDataGet. High torque the menu already knows does nothing.
        /// IsOnHighTorqueMode notifies on every assignment.
        /// </summary>
        public void TorqueModeUpdate(JalnerioSdkLibAdapter.FS_DEVICE_INFO TempDeviceInfo)
        {
			if (IsWheelBasePodiumDD)
			{
				IsOnHighTorqueMode = UtilDevice.IsHighTorqueMode(TempDeviceInfo.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel);

				if (false == IsOnHighTorqueMode)
				{
					WheelTuningMenu.IsOnHighTorqueMode = false;
					WheelTuningMenu.FFSUI = 0;
                    return;
                }

				if (IsOnHighTorqueMode && (false == WheelTuningMenu.IsOnHighTorqueMode))
				{
					WheelTuningMenu.IsOnHighTorqueMode = true;
					WheelTuningMenu.TMDataGet();
                }
            }
        }
        /// <summary>
        /// Without a wheel interface, or when the SDK call fails, CurrentMaxTorque keeps its
        /// previous value.
        /// </summary>
        public void CurrentMaxTorqueGet()
        {
            if(IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("FSDeviceSdk::CurrentMaxTorqueGet failed! m_pCmdWheel == IntPtr.Zero");
                return;
            }

            float maxTorque = 0;
            if(JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != JalnerioSdkLibAdapter.FSWheelMaxTorqueGet(m_pCmdWheel, ref maxTorque))
            {
                UtilLogger.Log("FSDeviceSdk::CurrentMaxTorqueGet FSWheelMaxTorqueGet failed!");
                return;
            }

            CurrentMaxTorque = maxTorque;
        }
        /// <summary>
        /// deviceType is compared with the SDK device-type constants; the three tests are
        /// independent, but only one can match. Each also needs both the device handle and its
        /// adapter interface.
        /// </summary>
        public void UsbAdapterBootloaderModeSet(uint deviceType)
        {
            if(JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE == deviceType && 
                IntPtr.Zero != m_hDeviceHandbrake && IntPtr.Zero != m_pCmdUsbAdapterHandbrake)
            {
                JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapterHandbrake);
            }

            if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER == deviceType && 
                IntPtr.Zero != m_hDeviceShifter && IntPtr.Zero != m_pCmdUsbAdapterShifter)
            {
                JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapterShifter);
            }

            if (JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL == deviceType && 
                IntPtr.Zero != m_hDevicePedals && IntPtr.Zero != m_pCmdUsbAdapterPedals)
            {
                JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapterPedals);
            }
        }
        /// <summary>
        /// Turns off the operation-hours report that DeviceEnumerate enables for a wheel base.
        /// </summary>
        public void OperationHoursCounterReportTriggerDisable()
        {
            UtilLogger.Log("FSDeviceSdk::OperationHoursCounterReportTriggerDisable");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::OperationHoursCounterReportTriggerDisable failed! IntPtr.Zero");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelOperationHoursCounterReportEnable(m_pCmdWheel, false);
        }
        /// <summary>
        /// Returns 0 without a wheel interface, which PrivatePropertySet reads as no flags set.
        /// </summary>
        public uint HardwareExtFlagsGet()
        {
            UtilLogger.Log("FSDeviceSdk::HardwareExtFlagsGet");

            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::HardwareExtFlagsGet failed! IntPtr.Zero");
                return 0;
            }

            return (uint)JalnerioSdkLibAdapter.FSWheelHardwareExtFlagsGet(m_pCmdWheel);
        }
        /// <summary>
        /// Checks MainWindow.m_device rather than this instance, plus the base-attached pedal
        /// interface, before calibrating.
        /// </summary>
        public void PedalsViaWbSingleAxisCalibration(int axis, int position)
        {
            UtilLogger.Log("FSDeviceSdk::PedalsViaWbSingleAxisCalibration");

            if (MainWindow.m_device == null || m_pCmdPedalsViaWheelBase == IntPtr.Zero)
            {
                UtilLogger.Log("FSDeviceSdk::PedalsViaWbSingleAxisCalibration failed! null");
                return;
            }

            // 1 to 3, 1 Clutch, 2 Brake, 3 Throttle 
            JalnerioSdkLibAdapter.FSWheelPeripheralAxisCalibrate(m_pCmdPedalsViaWheelBase, axis, position);   
        }
        public void CSPV3ViaWbCalibrationDataSet(bool bStore)
        {
            if (m_pCmdPedalsViaWheelBase == IntPtr.Zero)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::CSPV3CalibrationDataSet m_pCmdPedalsViaWheelBase == IntPtr.Zero!");
                return;
            }

            // bStore true = Stores CSPV3 calibration data to resistive pedal and disables Calibration Mode.
            // bStore false = Enables Calibration Mode on CSPV3 and writes Endstop calibration data to WB.
            if (true == bStore)
            {
                JalnerioSdkLibAdapter.FSWheelPeripheralCalibrationModeSet(m_pCmdPedalsViaWheelBase, false);
            }
            else
            {
                JalnerioSdkLibAdapter.FSWheelPeripheralCalibrationModeSet(m_pCmdPedalsViaWheelBase, true);
            }
        }
        public void UsbShifterCalibrate(byte value)
        {
            if (IntPtr.Zero == m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::UsbShifterCalibrate failed! IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelPeripheralGearCalibrate(m_pCmdUsbAdapterShifter, value);
        }
        /// <summary>
        /// False means either not in H mode or that the read could not be made; only the log tells
        /// the two apart.
        /// </summary>
        public bool IsUsbShifterModeH()
        {
            if (IntPtr.Zero == m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterModeH failed! IntPtr.Zero!");
                return false;
            }

            bool m_IsUsbShifterModeH = false;
            int error = JalnerioSdkLibAdapter.FSWheelPeripheralIsShifterModeH(m_pCmdUsbAdapterShifter, ref m_IsUsbShifterModeH);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterModeH FSWheelPeripheralIsShifterModeH failed!");
                return false;
            }

            return m_IsUsbShifterModeH;
        }
        /// <summary>
        /// False means either that no calibration is needed or that the read could not be made;
        /// only the log tells the two apart.
        /// </summary>
        public bool IsUsbShifterCalibrationRequired()
        {
            if (IntPtr.Zero == m_hDeviceShifter && IntPtr.Zero == m_pCmdUsbAdapterShifter)
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterCalibrationRequired failed! IntPtr.Zero!");
                return false;
            }

            bool m_IsUsbShifterCalibrationRequired = false;
            int error = JalnerioSdkLibAdapter.FSWheelPeripheralIsShifterCalibrationRequired(m_pCmdUsbAdapterShifter, ref m_IsUsbShifterCalibrationRequired);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("FSDeviceSdk::IsUsbShifterCalibrationRequired FSWheelPeripheralIsShifterCalibrationRequired failed!");
                return false;
            }

            return m_IsUsbShifterCalibrationRequired;
        }
        public ICommand CmdPedalsManualMode { get; private set; }
        public ICommand CmdPedalsCombined { get; private set; }
        public ICommand CmdSQShifterMapped { get; private set; }
        public ICommand CmdDisableRevStripe { get; private set; }
        public ICommand CmdDisableRevStripeBase { get; private set; }
        public ICommand CmdCswV2CompatEnable { get; private set; }
        public ICommand CmdSwitchPSModeToPCEnabled { get; private set; }
        /// <summary>
        /// These three pass their command parameter on to handlers that parse it as an integer.
        /// </summary>
        public ICommand CmdUsbGainChange { get; private set; }
        public ICommand CmdSetSenNoTM { get; private set; }
        public ICommand CmdCBPSet { get; private set; } 

        /// <summary>
        /// Read-only views of the interface pointers for helper classes. IntPtr.Zero means the
        /// interface is not available, and the values change after a rim change or DeviceRelease,
        /// so a copy taken earlier can be stale.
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
        public IntPtr InterfaceCmdWheelFullForce { get { return m_pCmdWheelFullForce; } }
        public IntPtr InterfaceCmdUsbPedals { get { return m_pCmdUsbPedals; } }
        public IntPtr InterfaceCmdUsbPedalsMotor { get { return m_pCmdUsbPedalsMotor; } }
        public IntPtr InterfaceCmdUsbAdapterHandbrake { get { return m_pCmdUsbAdapterHandbrake; } }

        // WheelBase
        public string FirmwareVersionWheelBase { get; private set; }
        public string FirmwareVersionWheelBaseMotor { get; private set; }
        public string FirmwareVersionWheelBaseWQR { get; private set; }

        // WheelRim
        public string FirmwareVersionWheelRim { get; private set; }
        public string FirmwareVersionWheelRimButtonModule { get; private set; }

        public bool IsWheelBaseEufe
        {
            // True for BaseType at or above CSDD in the enum's ordering, read live from the
            // snapshot.
            get { return m_DeviceWheelBaseInfo.u.Wheel.BaseType >= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD; }
        }

        public bool IsWheelRimEufe { get; set; }

        public string LatestFirmwareVersionWheelBase { get; private set; }
        public string LatestFirmwareVersionWheelBaseMotor { get; private set; }
        public string LatestFirmwareVersionWheelBaseWQR { get; private set; }
        public string LatestFirmwareVersionWheelRim { get; private set; }
        public string LatestFirmwareVersionWheelRimButtonModule { get; private set; }

        // UsbPedals
        public string LatestFirmwareVersionPedals { get; private set; }

        // Usb Handbrake
        public string LatestFirmwareVersionUsbHandbrake { get; private set; }

        public bool IsFirmwareVersionWheelBaseSemantic
        {
            // Asks the SDK on every access using the snapshot's WheelType and device type.
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseFirmwareVersionSemantic(m_DeviceWheelBaseInfo.u.Wheel.WheelType, (uint)m_DeviceWheelBaseInfo.Type); }
        }

        // Usb Device Pedals
        public string FirmwareVersionPedals { get; private set; }

        // Same
        public string FirmwareVersionUsbPedals { get; private set; }
        public uint FirmwareVersionUsbPedalsMajor { get; private set; }
        public uint FirmwareVersionUsbPedalsMinor { get; private set; }

        // Usb Device Shifter
        public string FirmwareVersionUsbShifter { get; private set; }

        // Usb Device Handbrake
        public string FirmwareVersionUsbHandbrake { get; private set; }

        // Wheel Base
        public bool IsFirmwareVersionWheelBaseUpdated { get; private set; }

        // Wheel Base Motor
        public bool IsFirmwareVersionWheelBaseMotorUpdated { get; private set; }

        // Wheel Base WQR
        public bool IsFirmwareVersionWheelBaseWQRUpdated { get; private set; }

        // Wheel Base Rim
        public bool IsFirmwareVersionWheelRimUpdated { get; private set; }

        // Wheel Base Rim Button Module
        public bool IsFirmwareVersionWheelRimButtonModuleUpdated { get; private set; }

        // Usb Device Pedals
        public bool IsFirmwareVersionUsbPedalsUpdated { get; private set; }

        // Usb Device AdP
        public bool IsFirmwareVersionUsbHandbrakeUpdated { get; private set; }

        // Wheel Base Connected Any
        public bool IsFirmwareUpdateAvailable { get; private set; }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelBase
        {
            // The FS_Latest getters compute the latest known version on every access from the
            // current snapshot, so their values follow each snapshot replacement.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelBase(
                m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                m_DeviceWheelBaseInfo.u.Wheel.BaseType); }
        }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelBaseMotor
        {
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(
                m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                m_DeviceWheelBaseInfo.u.Wheel.BaseType); }
        }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelBaseWQR
        {
            get { 
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseWQR(
                m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                m_DeviceWheelBaseInfo.u.Wheel.BaseType); }
        }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelRim
        {
            // Depends on IsWheelRimEufe, so it gives the intended result only after
            // PrivatePropertySet has set that flag.
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelRim(
                m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel,
                IsWheelRimEufe); }
        }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionWheelRimButtonModule
        {
            get { return UtilFirmwareVersion.LatestFirmwareVersionWheelRimButtonModule(
                m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType); }
        }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionPedals
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionPedals(
                    m_IsDevicePedalsViaUsbFound,
                    m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType,
                    (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FS_LatestFirmwareVersionUsbHandbrake
        {
            get
            {
                // Keyed on the handbrake snapshot's product ID, which is default on non-handbrake
                // instances.
                return UtilFirmwareVersion.LatestFirmwareVersionUsbAdapter(m_DeviceHandbrakeInfo.ProductId);
            }
        }

        public bool IsWheelBaseCSWV1
        {
            get { return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == m_DeviceWheelBaseInfo.u.Wheel.WheelType; }
        }

        public bool IsWheelBaseCSWV2Compatible { get; private set; }

        public bool IsWheelBaseDD
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType); }
        }

        public bool IsWheelBasePodiumDD { get; private set; }
        public bool IsWheelBaseCSDD { get; private set; }

        public bool IsWheelBaseButtonModuleUpdateCapable
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool IsWheelBaseConnected
        {
            get { return m_IsDeviceWheelBaseFound; }
        }
        public bool IsWheelBasePS4Compatible
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBasePlayStationCompatible(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool IsWheelBaseFirmwareUpdateCapable
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            // Motor updates are offered only for base types below CSDD, and only when the SDK
            // accepts the WheelType and motor major.
            get { return m_DeviceWheelBaseInfo.u.Wheel.BaseType < JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD && JalnerioSdkLibAdapter.FSUtilIsWheelBaseMotorFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major); }
        }
        public bool IsWheelBaseWQRFirmwareUpdateCapable
        {
			get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseWQRFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool HasWheelBaseMultipleTopLevelCollection
        {
            get { return JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool IsWheelBaseSingleTopLevelCollection
        {
            // Exact negation of HasWheelBaseMultipleTopLevelCollection, both read live from the
            // snapshot.
            get { return !JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public int WheelBaseMaxRotation
        {
            get { return JalnerioSdkLibAdapter.FSUtilWheelBaseMaxRotationGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool IsWheelBaseInPlaystationMode
        {
            get { return JalnerioSdkLibAdapter.FSUtilIsWheelBaseModePlayStation((ushort)m_DeviceWheelBaseInfo.u.Wheel.WheelType); }
        }
        public bool IsWheelBaseCompCSWV25 { get; private set; }
        public bool HasWheelBaseCompCSWV25 { get; private set; }
        public bool HasWheelBaseTuningMenu { get; private set; }
        public bool HasWheelBaseAdvancedTM { get; set; }
        public bool HasWheelBaseFullForce
        {
            get
            {
                // True only for base types from CSDD to CSDDPLUS inclusive; BaseType is the
                // property set by PrivatePropertySet and stays 0 until then.
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD > BaseType || JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS < BaseType)
                {
                    return false;
                }

                return true;
            }
        }
        public bool HasMetalQuickReleaseAdapter { get; private set; }
        public bool HasPlasticQuickReleaseAdapter { get; private set; }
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
        public bool HasWheelRimVideo { get; private set; }
        public bool HasWheelRimRumbleMotors { get; private set; }
        public bool HasWheelRimThumbEncoders { get; private set; }
        public bool HasWheelRim3Rotaries { get; private set; }
        public bool HasWheelRim4Rotaries { get; private set; }
        public bool IsWheelRimMPSEncMissing { get; private set; }
        /// <summary>
        /// Which MPS codes show the rotary position bars. A rim with encoder mode counts MPS as
        /// MpsEnum (constant 2, pulse 3); a rim without it as MpsEnumAS (constant 1, pulse 2), on
        /// the rim itself (1) or on its button module (2).
        /// </summary>
        public bool MPSVisibility0
        {
            // The three MPSVisibility getters split the cases so exactly one is true: a rim with
            // the encoder gives 0, a rim without it gives 1 without a button module and 2 with
            // one.
            get { return !IsWheelRimMPSEncMissing; }
        }
        public bool MPSVisibility1
        {
            get { return IsWheelRimMPSEncMissing && !IsWheelRimButtonModuleConnected; }
        }
        public bool MPSVisibility2
        {
            get { return IsWheelRimMPSEncMissing && IsWheelRimButtonModuleConnected; }
        }
        public bool HasWheelRimClutchPaddles { get; private set; }
        public bool HasWbPedalThrottleRumbleMotors { get; private set; }
        public bool HasWbPedalBrakeRumbleMotors { get; private set; }
        public string PedalsViaWbProductNameGet { get; private set; }
        public bool HasPedalsManualCalibration { get; private set; }
        public bool HasUsbPedalsManualCalibration { get; private set; }
        public bool IsUsbPedalsLegacy
        {
            // ProductId is 0 until PrivatePropertySet runs, so both product-ID tests are false
            // before enumeration.
            get { return 0x1839 == ProductId; }
        }
        public bool IsUsbPedalsViaAdapter
        {
            get { return 0x1A95 == ProductId; }
        }
        public bool IsUsbPedalsVariantListVisible
        {
            get { return IsUsbPedalsLegacy | IsUsbPedalsViaAdapter | JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType; }
        }
        public int DeviceType { get; private set; }
        public uint WheelBaseType { get; private set; }
        public uint BaseType { get; private set; }
        public string WheelBaseProductName { get; private set; }
        public uint SteeringWheelType { get; private set; }
        public uint SteeringWheelModuleType { get; private set; }
        public string SteeringWheelProductName { get; private set; }
        public string SteeringWheelModuleProductName { get; private set; }
        public bool HasSteeringWheelVariant { get; private set; }
        public string PedalsViaUsbProductNameGet { get; private set; }
        public uint PedalsType { get; private set; }
        public bool HasClutchPedal { get; private set; }
        public bool HasPedalsVariant { get; private set; }
        public bool HasPedalBrakeLoadCell { get; private set; }
        /// <summary>
        /// BLI drives the brake rumble motors, so it is shown when the pedals have them.
        /// </summary>
        public bool IsBLIVisible
        {
            get { return HasPedalBrakeRumbleMotors || HasWbPedalBrakeRumbleMotors; }
        }
        public bool IsBrakeMaxVisible { get; private set; }
        public bool HandbrakeViaUsbPedalsVisibility { get; private set; }
        public uint HardwareExtFlags { get; private set; }
        public uint ProductId { get; private set; }
        public bool HasWbTestCommands { get; private set; }
        public bool HasPedalTestCommnds { get; private set; }
        public bool IsWheelDisplay7Segment { get; private set; }
        public bool IsWheelDisplayOLED { get; private set; }
        public bool IsBRFUsed { get; private set; }
        public bool IsWheelBaseHandbrakeConnected { get; private set; }
        public bool IsUsbHandbrakeVariantListVisible
        {
            get { return IsHandbrakeConnectedViaUsb; }
        }
        /// <summary>
        /// Plain settable properties: the toggle methods set them and write them to the device, but
        /// they raise no notification of their own.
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
        /// The notifying properties below raise PropertyChanged on every assignment, even when the
        /// value is unchanged.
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
        /// Set by PrivatePropertySet and TorqueModeUpdate; the latter keeps the tuning menu's own
        /// high-torque flag in step with it.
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

        public static class Wheel
        {
            /// <summary>
            /// Tuning menu ACP codes (ApmEnum): the clutch paddles stand in for the clutch (1),
            /// clutch and handbrake (2) or brake and throttle (3); other codes mask no pedal.
            /// </summary>
            public enum ActiveControlPanel
            {
                Auto          = 0,
                PedalsAnalog  = 1,
                PedalsUSB     = 2,
                PedalsAdapter = 3,
            }
        }

        public static class PedalsAdapter
        {
            /// <summary>
            /// Analog pedals on the wheel base, as indexed in FSDevice.ListPedalsVariant
            /// (0 is the CSL P with clutch kit).
            /// </summary>
            public enum PedalsInUse
            {
                CSL_PEDALS    = 1,
                CSL_ELITE     = 2,
                CSP_V2        = 3,
                CSP_V1_V2     = 4,
            }
        }
    }
}
