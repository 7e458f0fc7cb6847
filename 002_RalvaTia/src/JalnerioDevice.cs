/*
 * Wraps a native wheel SDK to find one wheel base and one set of USB pedals, open command
 * interfaces on the wheel, and report on attached components and their firmware. Enumerate must
 * run first, because it fills the cached device-info structs, handles and found flags that nearly
 * every property and command reads. Release destroys the interfaces and then releases the device
 * handles. Command methods forward to SDK calls only when their handle or interface pointer is
 * non-zero, and otherwise log and return. Tuning menu setups are copied into a five-slot array by
 * one method and written back by another, and a flag enforces that order.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using WelmeniaJalnerioSdkDll;
using System.Threading;

namespace RalvaTia
{
    /// <summary>
    /// Instances hold unmanaged SDK handles and interface pointers, and Release is the only member
    /// that gives them back.
    /// </summary>
    public class JalnerioDevice
    {
        /// <summary>
        /// Byte values for CDCModeSet. They are static fields rather than constants, so any code
        /// can reassign them at run time.
        /// </summary>
        public struct CDC_MODE
        {
            public static byte MOTOR = 0;
            public static byte WQR = 0x1;
            public static byte STEERING_WHEEL = 0x2;
            public static byte BUTTON_MODULE = 0x3;
        }

        /// <summary>
        /// Cached info for the wheel base. It is filled by WheelBaseEnumerate and refreshed by
        /// HasWheelSettingsChanged, and almost every getter reads from it, so before Enumerate they
        /// all see a zeroed default struct.
        /// </summary>
        JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceWheelBaseInfo;
        /// <summary>
        /// Cached info for the USB pedals, filled by PedalsEnumerate. Pedal getters check
        /// m_IsDevicePedalsViaUsbFound before relying on it.
        /// </summary>
        JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DevicePedalsInfo;

        /// <summary>
        /// Found flags are set only in Enumerate. The IsWheelBaseConnected and
        /// IsPedalsConnectedViaUsb properties report these snapshots and do not query the device
        /// again.
        /// </summary>
        bool m_IsDeviceWheelBaseFound;
        bool m_IsDevicePedalsViaUsbFound;
        /// <summary>
        /// Device handles from FSEnumerateInstance. IntPtr.Zero means no device, and the command
        /// methods test for it before calling the SDK.
        /// </summary>
        IntPtr m_hDeviceWheel = IntPtr.Zero;
        IntPtr m_hDevicePedals = IntPtr.Zero;
        /// <summary>
        /// Interface pointers obtained from the wheel handle in DeviceInterfaceQuery. They stay
        /// IntPtr.Zero until that succeeds and are reset to zero by Release.
        /// </summary>
        IntPtr m_pCmdWheel = IntPtr.Zero;       
        IntPtr m_pCmdTuningMenu = IntPtr.Zero;

        /// <summary>
        /// Set by WheelTuningMenuDataSave and cleared by WheelTuningMenuDataReload, so a reload
        /// only runs once per save.
        /// </summary>
        bool m_IsTuningMenuSaved;
        /// <summary>
        /// One slot per tuning menu user setup: setup 1 goes to index 0 and setup 5 to index 4.
        /// </summary>
        JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[] m_TmData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[5];
         
        #region Public interface
        public JalnerioDevice()
        {
        }

        /// <summary>
        /// Always returns true, so callers learn what was found only through the two ref flags. An
        /// exception from wheel enumeration propagates to the caller. An exception from pedal
        /// enumeration is logged, and the pedal flag keeps its earlier value.
        /// </summary>
        public bool Enumerate(ref bool IsDeviceWheelBaseFound,ref bool IsDevicePedalsFound)
        {
            UtilLogger.Log("JalnerioDevice::Enumerate ");

            m_IsDeviceWheelBaseFound = WheelBaseEnumerate();
            if (m_IsDeviceWheelBaseFound)
            {
                // The wheel and tuning menu interfaces need a valid wheel handle, so they are
                // queried only when a wheel was found.
                DeviceInterfaceQuery();
            }

            try
            {
                m_IsDevicePedalsViaUsbFound = PedalsEnumerate();
            }
            catch(Exception e)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + e.ToString());
            }

            IsDeviceWheelBaseFound = m_IsDeviceWheelBaseFound;
            IsDevicePedalsFound = m_IsDevicePedalsViaUsbFound;
            return true;
        }

        /// <summary>
        /// Resetting both info structs makes the getters report default values after release. The
        /// found flags are left as they are.
        /// </summary>
        public void Release()
        {          
            m_DeviceWheelBaseInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DevicePedalsInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();


            // Interfaces come from the wheel handle, so they are destroyed before the device
            // handles are released.
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheel);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdTuningMenu);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);

            // Zeroing every pointer makes later command calls hit their IntPtr.Zero guards and
            // return early instead of reaching the SDK.
            m_pCmdWheel = IntPtr.Zero;
            m_pCmdTuningMenu = IntPtr.Zero;
            m_hDeviceWheel = IntPtr.Zero;
            m_hDevicePedals = IntPtr.Zero;
        }

        /// <summary>
        /// Opens the wheel command interface and the tuning menu interface on m_hDeviceWheel. A
        /// failure is only logged, and methods that need a pointer check it against zero before
        /// use.
        /// </summary>
        void DeviceInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDeviceWheel");
                return;
            }
            int error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL, ref m_pCmdWheel);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! " + error);
             }

            // The tuning menu query runs even if the wheel query failed, so one interface can be
            // available without the other.
            error = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.TUNING_MENU, ref m_pCmdTuningMenu);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("DeviceInterfaceQuery TUNING_MENU failed! " + error);
            }
        }

        /// <summary>
        /// Fills DeviceInfo from the SDK through an unmanaged buffer, logs its fields, and writes
        /// the result back through the ref parameter. If an exception occurs, DeviceInfo keeps the
        /// value it had on entry.
        /// </summary>
        void DeviceInfoGet(IntPtr hDevice,ref JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            IntPtr pInfo = IntPtr.Zero;
            // The buffer is sized from the managed struct layout, and the incoming struct is
            // copied in before the SDK call.
            pInfo = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceInfo));
            Marshal.StructureToPtr(DeviceInfo, pInfo, true);

            try
            {
                JalnerioSdkLibAdapter.FSDeviceInfoGet(hDevice, pInfo);
                // Copies the SDK's output back from the buffer into the caller's struct.
                DeviceInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(pInfo, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));
            }
            catch (Exception ex)
            {
                UtilLogger.Log("JalnerioDevice::DeviceInfoGet failed! " + ex.ToString());
            }

            UtilLogger.Log("JalnerioDevice::DeviceInfoGet");
            UtilLogger.Log("Device Product ID: " + DeviceInfo.ProductId);
            UtilLogger.Log("Device Name: " + DeviceInfo.Name);
            UtilLogger.Log("Device Type: " + DeviceInfo.Type);
            UtilLogger.Log("Firmware Version: " + DeviceInfo.FirmwareVersionMajor);
            // The wheel-specific fields are logged only when the reported type is WHEEL, because
            // only then does the code treat the u.Wheel part as meaningful.
            if((uint)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                UtilLogger.Log("Wheel Type: "           + DeviceInfo.u.Wheel.WheelType);
                UtilLogger.Log("Rim Type: "             + DeviceInfo.u.Wheel.SteeringWheelType);
                UtilLogger.Log("Pedal Type: "           + DeviceInfo.u.Wheel.WheelBasePedalsType);
                UtilLogger.Log("Firmware Version Rim: " + DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
                UtilLogger.Log("Firmware Version Motor: " + DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor);
                UtilLogger.Log("Firmware Version WQR: " + DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR);
                UtilLogger.Log("IsAPMConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.IsSwAdvancedPaddleConnected);
                UtilLogger.Log("IsPBMEConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.IsSwButtonModuleConnected);
                UtilLogger.Log("FirmwareVersionRimModule: " + DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);                
            }

            // The buffer is freed after the try/catch, so it is released whether or not
            // FSDeviceInfoGet threw.
            if (IntPtr.Zero != pInfo)
            {
                Marshal.FreeHGlobal(pInfo);
                pInfo = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads fresh device info and compares four fields with the cached copy: rim type, rim
        /// firmware, button module firmware and WQR firmware. It returns false without touching the
        /// SDK when no wheel was found.
        /// </summary>
        public bool HasWheelSettingsChanged()
        {
            if (!m_IsDeviceWheelBaseFound)
            {
                return false;
            }

            JalnerioSdkLibAdapter.FS_DEVICE_INFO DevInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            IntPtr pInfo = IntPtr.Zero;
            pInfo = Marshal.AllocHGlobal(Marshal.SizeOf(DevInfo));
            Marshal.StructureToPtr(DevInfo, pInfo, true);

            // The fresh info goes into a local struct, so the cache stays unchanged while the
            // comparisons run.
            JalnerioSdkLibAdapter.FSDeviceInfoGet(m_hDeviceWheel, pInfo);
            DevInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(pInfo, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));

            bool bHasRimChange = m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == DevInfo.u.Wheel.SteeringWheelType ? false : true;

            bool bHasRimFirmwareVersionChange = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel == DevInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel ? 
                false: true;

            bool bHasRimButtonModuleFirmwareVersionChange = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule == 
                                                              DevInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule ? 
                                                              false : true;

            bool bHasWheelBaseWQRFirmwareVersionChange = m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR ==
                                                            DevInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR ?
                                                            false : true;

            if (IntPtr.Zero != pInfo)
            {
                Marshal.FreeHGlobal(pInfo);
                pInfo = IntPtr.Zero;
            }

            // Any single difference is enough. For example, with a cached rim firmware of 10 and a
            // fresh value of 11, the method returns true, and the next call with 11 on both sides
            // returns false.
            bool bIsChanged = bHasRimChange || bHasRimFirmwareVersionChange || bHasRimButtonModuleFirmwareVersionChange || bHasWheelBaseWQRFirmwareVersionChange;
            if (bIsChanged)
            {
                UtilLogger.Log("JalnerioDevice::HasRimSettingsChanged HasRimChange:" + bHasRimChange + 
                    ", HasRimFirmwareVersionChange:" + bHasRimFirmwareVersionChange +
                    ", HasButtonModuleFirmwareVersionChange:" + bHasRimButtonModuleFirmwareVersionChange);

                // Re-reads into the cache so the next call compares against the new values and
                // reports each change only once.
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);
            }
            return bIsChanged;
        }

        public void WheelButtonModuleDetectionRefresh()
        {
            // Needs both a found wheel and the wheel command interface, otherwise the call is only
            // logged.
            if (false == m_IsDeviceWheelBaseFound || IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::WheelButtonModuleDetectionRefresh false == m_IsDeviceFound!");
                return;
            }
            
            JalnerioSdkLibAdapter.FSWheelButtonModuleDetectionRefresh(m_pCmdWheel);
        }

        public void WheelBaseBootloaderModeSet()
        {
            // Uses the same guard as the other wheel commands: a found wheel and a non-zero
            // command interface.
            if (false == m_IsDeviceWheelBaseFound || IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseBootloaderModeSet false == m_IsDeviceFound!");
                return;
            }          

            JalnerioSdkLibAdapter.FSWheelBootloaderModeSet(m_pCmdWheel);
        }

        public void CDCModeSet(byte Mode)
        {
            // Mode is passed to the SDK unchanged. The CDC_MODE fields hold the values 0 to 3.
            if (false == m_IsDeviceWheelBaseFound || IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::CDCModeSet false == m_IsDeviceFound || m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelCDCModeSet(m_pCmdWheel, Mode);
        }

        public void PedalsUsbBootloaderModeSet()
        {
            // Pedals are addressed through their device handle instead of an interface pointer, so
            // that handle is what gets checked here.
            if (false == m_IsDevicePedalsViaUsbFound || IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("JalnerioDevice::PedalsUsbBootloaderModeSet false == m_IsDeviceFound || m_hDevicePedals == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSDeviceBootloaderModeSet(m_hDevicePedals);
        }

        public void WheelBaseMotorCalibrationStart()
        {    
            // Unlike the earlier wheel commands, this checks only the interface pointer and not
            // m_IsDeviceWheelBaseFound.
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseMotorCalibrationStart m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrate(m_pCmdWheel);
        }

        public void WheelBaseCenterCalibrate()
        {
            // Checks only the interface pointer, like WheelBaseMotorCalibrationStart.
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseCenterCalibration m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelCenterCalibrate(m_pCmdWheel);
        }

        public void WheelBaseShifterCalibrate(int gear)
        {
            // Rejects any gear above 8. Values at or below 8, including negative ones, go through.
            if (gear > 8 || IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseShifterCalibrate gear > 8 || m_pCmdWheel == IntPtr.Zero!");
                return;
            }
            // Only the boolean reaches the SDK: -1 sends false and any other accepted gear sends
            // true. For example, gear 3 sends true, gear -1 sends false and gear 9 is rejected.
            // The gear number itself is only logged.
            if (-1 == gear)
            {
                JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, false);
            }
            else
            {
                JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, true);
            }

            UtilLogger.Log("WheelBaseShifterCalibrate gear=" + gear);
        }

        public void WheelDebugDataReportTrigger()
        {
            // Checks only the interface pointer before triggering the debug data report.
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("JalnerioDevice::WheelDebugDataReportTrigger m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelDebugDataReportTrigger(m_pCmdWheel);
        }
       
        /// <summary>
        /// Copies the five tuning menu user setups from the device into m_TmData. Each setup is
        /// selected in turn and its data report is read.
        /// </summary>
        public void WheelTuningMenuDataSave()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningSave >>");
            
            if (IntPtr.Zero == m_pCmdTuningMenu)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningSave m_pCmdTuningMenu == IntPtr.Zero!");
                return;
            }

            IntPtr pTmData = IntPtr.Zero;
            // One unmanaged buffer sized for a single setup is reused for all five reads and freed
            // after the loop.
            pTmData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));

            // Setups are numbered 1 to 5 for the SDK and stored at index i - 1. After the loop the
            // device is left with setup 5 selected.
            for (int i = 1; i <= 5; i++)
            {
                // Fixed 10 ms pauses separate the selection from the read. Five iterations
                // therefore add at least 100 ms.
                Thread.Sleep(10);
                JalnerioSdkLibAdapter.FSTmUserSetupSet(m_pCmdTuningMenu, i);
                Thread.Sleep(10);
                // Writes a default struct into the buffer before each read, so no data from the
                // previous iteration stays in it.
                JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA DummyData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();
                Marshal.StructureToPtr(DummyData, pTmData, true);
                JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA TmData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();                

                int error = JalnerioSdkLibAdapter.FSTmDataReportRead(m_pCmdTuningMenu, pTmData);
                // A failed read is logged and its slot keeps whatever it held before, which is the
                // array's default entry if no earlier save filled it.
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataSave FSTmDataReportRead failed! " + error);
                }
                else
                {
                    // On success the buffer is marshalled into TmData, and that value is stored in
                    // the slot for setup i.
                    Marshal.PtrToStructure(pTmData, TmData);
                    m_TmData[i - 1] = TmData;
                }
            }

            if (IntPtr.Zero != pTmData)
            {
                Marshal.FreeHGlobal(pTmData);
                pTmData = IntPtr.Zero;
            }
            // The flag is set even when some reads failed, so a later reload writes back whatever
            // each slot contains.
            m_IsTuningMenuSaved = true;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave <<");
        }

        /// <summary>
        /// Writes the five setups saved by WheelTuningMenuDataSave back to the device. It does
        /// nothing unless the tuning menu interface exists and a save has happened since the last
        /// reload.
        /// </summary>
        public void WheelTuningMenuDataReload()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload >>");

            if (IntPtr.Zero == m_pCmdTuningMenu)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload m_pCmdTuningMenu == IntPtr.Zero!");
                return;
            }

            if (false == m_IsTuningMenuSaved)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload false == m_IsTuningMenuSaved!");
                return;
            }

            IntPtr pTmDataSend = IntPtr.Zero;
            pTmDataSend = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));

            // Sends the slots in reverse order, from setup 5 down to setup 1, reusing one buffer
            // and pausing 10 ms after each send.
            for (int i = 5; i >= 1; i--)
            {
                Marshal.StructureToPtr(m_TmData[i - 1], pTmDataSend, true);
                int error = JalnerioSdkLibAdapter.FSTmDataSet(m_pCmdTuningMenu, pTmDataSend);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
                {
                    // A failed send is logged and the loop continues with the remaining setups.
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload FSTmDataSet failed! " + error);
                }
                Thread.Sleep(10);
            }

            if (IntPtr.Zero != pTmDataSend)
            {
                Marshal.FreeHGlobal(pTmDataSend);
                pTmDataSend = IntPtr.Zero;
            }

            // Clearing the flag means a second reload is refused until WheelTuningMenuDataSave
            // runs again.
            m_IsTuningMenuSaved = false;
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload <<");
        }

        /// <summary>
        /// Calls FSTmDataSave on the tuning menu interface. Unlike WheelTuningMenuDataSave, which
        /// only copies data into m_TmData, it needs no earlier snapshot and does not read or change
        /// m_TmData.
        /// </summary>
        public void WheelTuningMenuSettingStore()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore");

            if (IntPtr.Zero == m_pCmdTuningMenu)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore m_pCmdTuningMenu == IntPtr.Zero!");
                return;
            }

            int error = JalnerioSdkLibAdapter.FSTmDataSave(m_pCmdTuningMenu);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != error)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore FSTmDataSave failed! " + error);
            }

        }

        /// <summary>
        /// Returns false when any applicable component still reports a zero firmware version. Each
        /// check applies only if that component is connected or update-capable. Every check runs,
        /// so each failing component gets its own log line.
        /// </summary>
        public bool AllFirmwareVersionsAcquired()
        {
            bool bRet = true;

            if (IsWheelBaseConnected && 0 == FirmwareVersionWheelBase)
            {
                bRet = false;
                UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBase");
            }

            // Wheel bases of type CSLE are exempt from the motor version check, so a zero motor
            // version never fails this method for them.
            if (IsWheelBaseMotorFirmwareUpdateCapable && 0 == FirmwareVersionWheelBaseMotor &&
                 (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE != m_DeviceWheelBaseInfo.u.Wheel.WheelType))
            {
                bRet = false;
                UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBase");
            }

            if (IsWheelBaseWQRFirmwareUpdateCapable && 0 == FirmwareVersionWheelBaseWQR)
            {
                bRet = false;
                UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseWQR");
            }

            if (IsWheelRimFirmwareUpdateCapable && 0 == FirmwareVersionWheelSteeringWheel)
            {
                bRet = false;
                UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelSteeringWheel");
            }

            if (IsWheelBaseButtonModuleUpdateCapable && IsWheelRimButtonModuleConnected)
            {
                // For the button module, a version of either 0 or 192 counts as not yet acquired.
                if (0 == FirmwareVersionWheelButtonModule || 192 == FirmwareVersionWheelButtonModule)
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelButtonModule");
                }
            }

            if (IsPedalsConnectedViaUsb)
            {
                float f = 1.0f;
                // For USB pedals the check passes when the "major.minor" string parses as a number
                // under the invariant culture. For example, major 2 and minor 7 give "2.7".
                if (!float.TryParse(FirmwareVersionPedals,
                              System.Globalization.NumberStyles.Any,
                              System.Globalization.CultureInfo.InvariantCulture,
                              out f))
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! TryParse FirmwareVersionPedals");
                }
            }

            return bRet;
        }

        /// <summary>
        /// Returns true only when every applicable component reports being up to date. It uses the
        /// same gating as AllFirmwareVersionsAcquired, but without the CSLE exemption and without
        /// logging.
        /// </summary>
        public bool AllFirmwaresUpdated()
        {
            bool bRet = true;

            if (IsWheelBaseConnected && (false == IsFirmwareVersionWheelBaseUpdated))
            {
                bRet = false;
            }
            if (IsWheelBaseMotorFirmwareUpdateCapable && (false == IsFirmwareVersionWheelBaseMotorUpdated))
            {
                bRet = false;
            }
            if (IsWheelBaseWQRFirmwareUpdateCapable && (false == IsFirmwareVersionWheelBaseWQRUpdated))
            {
                bRet = false;
            }
            if (IsWheelRimFirmwareUpdateCapable && (false == IsFirmwareVersionWheelRimUpdated))
            {
                bRet = false;
            }
            if (IsWheelBaseButtonModuleUpdateCapable && IsWheelRimButtonModuleConnected && 
               (false == IsFirmwareVersionWheelRimButtonModuleUpdated))
            {
                bRet = false;
            }
            if (IsPedalsConnectedViaUsb && (false == IsFirmwareVersionPedalsUpdated))
            {
                bRet = false;
            }

            return bRet;
        }
        #endregion

        #region InfoGetters
        /// <summary>
        /// The wheel base version is the FirmwareVersionMajor field of the cached info. The other
        /// version getters read the extended wheel info.
        /// </summary>
        public UInt32 FirmwareVersionWheelBase
        {
            get
            {
                return m_DeviceWheelBaseInfo.FirmwareVersionMajor;
            }
        }
        public UInt32 FirmwareVersionWheelBaseMotor
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor;
            }
        } 
        public UInt32 FirmwareVersionWheelBaseWQR
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR;
            }
        }
        public UInt32 FirmwareVersionWheelSteeringWheel
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel;
            }
        }
        public UInt32 FirmwareVersionWheelButtonModule
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule;
            }
        }
        /// <summary>
        /// Builds "major.minor" from the pedal info. It returns "0.0" when no USB pedals were
        /// found, so it never reads the pedal struct in that case.
        /// </summary>
        public string FirmwareVersionPedals
        {
            get
            {
                if (m_IsDevicePedalsViaUsbFound)
                {
                    return m_DevicePedalsInfo.FirmwareVersionMajor.ToString() + "." + m_DevicePedalsInfo.FirmwareVersionMinor.ToString();
                }
                else
                {
                    return "0.0";
                }
            }
        }               
        #endregion

        #region FirmwareVersionGetters       
        /// <summary>
        /// The latest-version getters pass cached wheel or rim types to UtilFirmwareVersion, so
        /// their answers are only as current as the last Enumerate or HasWheelSettingsChanged
        /// refresh.
        /// </summary>
        public UInt32 LatestFirmwareVersionWheelBase
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public UInt32 LatestFirmwareVersionWheelBaseMotor
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public UInt32 LatestFirmwareVersionWheelBaseWQR
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseWQR();
            }
        }

        public UInt32 LatestFirmwareVersionWheelRim
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRim(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public UInt32 LatestFirmwareVersionWheelRimButtonModule
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRimButtonModule();
            }
        }

        /// <summary>
        /// Pedal firmware can depend on pedals attached through the wheel base or over USB, so both
        /// the base pedal type and the USB pedal type are passed along with the USB found flag.
        /// </summary>
        public string LatestFirmwareVersionPedals
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionPedals(m_IsDevicePedalsViaUsbFound,
                                                   m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType,
                                                   (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }
        #endregion

        #region FirmawareSettingsGetters
        /// <summary>
        /// Each Updated getter hands the cached type and version to UtilFirmwareVersion and returns
        /// its verdict unchanged.
        /// </summary>
        public bool IsFirmwareVersionWheelBaseUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.FirmwareVersionMajor);             
            }
        }

        public bool IsFirmwareVersionWheelBaseMotorUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor);             
            }
        }

        public bool IsFirmwareVersionWheelBaseWQRUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseWQRUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR);
            }
        }

        public bool IsFirmwareVersionWheelRimUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                                                         m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
            }
            
        }

        public bool IsFirmwareVersionWheelRimButtonModuleUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);
                
            }
            
        }

        public bool IsFirmwareVersionPedalsUpdated
        {
            get
            {
                // Compares against the LatestFirmwareVersionPedals string and passes the whole
                // pedal info struct.
                return UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(m_IsDevicePedalsViaUsbFound, LatestFirmwareVersionPedals, m_DevicePedalsInfo);
            }
        }
        #endregion
        
        #region DeviceConnected
        public bool IsWheelBaseCSWV1
        {
            get
            {
                // The double negation reduces to a plain equality: the result is true exactly when
                // WheelType is CSW.
                return !(JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW != m_DeviceWheelBaseInfo.u.Wheel.WheelType);            
            }
        }

        public bool IsWheelBaseDD
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseButtonModuleUpdateCapable
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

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
                return JalnerioSdkLibAdapter.FSUtilIsWheelBasePlayStationCompatible(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseFirmwareUpdateCapable
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelBaseFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            get
            {
                // Motor update capability depends on the current motor firmware version as well as
                // the wheel type, so it can change after a motor update.
                return JalnerioSdkLibAdapter.FSUtilIsWheelBaseMotorFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType,
                                                                                        m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor);
            }
        }

        public bool IsWheelBaseWQRFirmwareUpdateCapable
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelBaseWQRFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelRimButtonModuleConnected
        {
            get
            {
                // Convert.ToBoolean maps any non-zero value of the field to true.
                return Convert.ToBoolean(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.IsSwButtonModuleConnected);
            }            
        }

        public bool IsWheelRimFirmwareUpdateCapable
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelRimFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsWheelRimConnected
        {
            get
            {
                return UtilDevice.IsWheelRimConnected(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);                
            }
        }

        public bool IsWheelRimRumbleMotorsActive
        {
            get
            {
                return UtilDevice.IsWheelRimRumbleMotorsActive(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);                
            }
        }

        public bool IsWheelRimXboxOneCompatible
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelRimXboxCompatible(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsShifterModeHConnected
        {
            get
            {
                return UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
            }
        }

        public bool IsPedalsConnected
        {
            get
            {
                // Pedals count as connected either through USB enumeration or through the type the
                // wheel base reports, so both sources are passed.
                return UtilDevice.IsPedalsConnected(m_IsDevicePedalsViaUsbFound,
                                                   m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType,
                                                   (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }

        public bool IsPedalsConnectedViaUsb
        {
            get
            {
                return m_IsDevicePedalsViaUsbFound;
            }
        }

        public bool HasWheelBaseMultipleTopLevelCollection
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }
        #endregion

        #region ProductNames
        /// <summary>
        /// The name getters map cached type fields to strings through UtilDevice and read no live
        /// device state.
        /// </summary>
        public string WheelBaseProductNameGet()
        {
            return UtilDevice.WheelBaseProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string WheelRimProductNameGet(bool bModuleOnly = false, bool bSteeringWheelOnly = false)
        {
            // The two flags are passed straight to UtilDevice together with the rim type and the
            // button module field.
            return UtilDevice.WheelRimProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                                     m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.IsSwButtonModuleConnected,
                                     bModuleOnly, bSteeringWheelOnly);
        }

        public string PedalsProductNameGet()
        {
            return UtilDevice.PedalsProductNameGet(m_IsDevicePedalsViaUsbFound, 
                                m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType,
                                m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }
        #endregion

        #region DeviceImageGetters
        public string PicWheelBaseGet()
        {
            // The picture getters likewise select paths from cached types and flags through
            // UtilDevice.
            return UtilDevice.PicWheelBaseGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string PicWheelBaseMotorGet()
        {
            // Passes the motor capability result, so the chosen picture can change when the motor
            // firmware version changes.
            return UtilDevice.PicWheelBaseMotorGet(IsWheelBaseMotorFirmwareUpdateCapable,
                               m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string PicWheelRimGet(bool bButtonModuleIgnore = false)
        {
            return UtilDevice.PicWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType,
                              m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.IsSwButtonModuleConnected,
                              bButtonModuleIgnore);
        }

        public string PicWheelRimModuleGet()
        {
            return UtilDevice.PicWheelRimModuleGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.IsSwButtonModuleConnected);
        }

        public string PicPedalsGet()
        {
            return UtilDevice.PicPedalsGet(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType,
                                         (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }

        public string PicWQRGet()
        {
            return UtilDevice.PicWQRGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string PicPs4ToPcWheelRimGet()
        {
            return UtilDevice.PicPs4ToPcWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public string PicShifterCalGet(int gear)
        {
            // Depends only on the gear argument and reads no device state.
            return UtilDevice.PicShifterCalGet(gear);
        }

        #endregion

        #region Local_UTIL
        /// <summary>
        /// Walks instance indices 0, 1, 2 and so on until FSEnumerateInstance returns IntPtr.Zero,
        /// and stops at the first WHEEL-type device. If none matches, m_hDeviceWheel ends at zero
        /// and m_DeviceWheelBaseInfo holds the info of the last device examined.
        /// </summary>
        bool WheelBaseEnumerate()
        {
            int ppError = 0;
            int i = 0;
            bool bDeviceFound = false;

            // The handle is stored in the field before it is tested, which is why a complete scan
            // leaves the field at IntPtr.Zero.
            while (IntPtr.Zero != (m_hDeviceWheel = JalnerioSdkLibAdapter.FSEnumerateInstance(i++, ref ppError)))
            {
                // Info is read straight into the cached field, so the matching device's info is
                // already in place when the loop breaks.
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);
                if (m_DeviceWheelBaseInfo.Type == (uint)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
                {                    
                    bDeviceFound = true;
                    break;
                }
                // Handles for non-wheel devices are released at once. For example, with a pedal at
                // index 0 and a wheel at index 1, the first handle is released and the second is
                // kept.
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);                
            }

            UtilLogger.Log("JalnerioDevice::WheelBaseEnumerate bDeviceFound=" + bDeviceFound);

            return bDeviceFound;
        }

        /// <summary>
        /// Works like WheelBaseEnumerate but looks for PEDAL type. It restarts at index 0, so it
        /// does not depend on where the wheel was found.
        /// </summary>
        bool PedalsEnumerate()
        {
            int ppError = 0;
            int i = 0;
            bool bDeviceFound = false;

            // Every handle this loop gets for a non-pedal device is released before the next index
            // is tried, and a complete scan leaves m_hDevicePedals at IntPtr.Zero.
            while (IntPtr.Zero != (m_hDevicePedals = JalnerioSdkLibAdapter.FSEnumerateInstance(i++, ref ppError)))
            {
                DeviceInfoGet(m_hDevicePedals, ref m_DevicePedalsInfo);
                if (m_DevicePedalsInfo.Type == (uint)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL)
                {                    
                    bDeviceFound = true;
                    break;
                }
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            }

            UtilLogger.Log("JalnerioDevice::PedalsEnumerate bDeviceFound=" + bDeviceFound);

            return bDeviceFound;
        }
        #endregion
    }
}
