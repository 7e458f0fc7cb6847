/*
 * Wraps an SDK for a wheel base, USB pedals and a USB adapter. Enumerate walks the SDK's device
 * instances three times, keeping one handle and one cached FS_DEVICE_INFO per device kind, and
 * opens command interfaces for the wheel, its tuning menu and the pedals. Nearly everything later
 * depends on that cached state: properties read types and firmware versions from the cached
 * structs and pass them to UtilFirmwareVersion, UtilDevice or SDK helper functions, while command
 * methods check the found flags or interface pointers and only log when these are absent.
 * Enumerate must run first, HasWheelSettingsChanged refreshes the wheel cache,
 * WheelTuningMenuDataSave must precede WheelTuningMenuDataReload, and Release frees every handle
 * and interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using WelmeniaJalnerioSdkDll;

namespace RalvaTia
{
    public class JalnerioDevice
    {
        /// <summary>
        /// Cached device descriptions filled by DeviceInfoGet during enumeration; every property
        /// reads from these, and Release resets them to default structs, so properties then answer
        /// from default values.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceWheelBaseInfo;
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DevicePedalsInfo;
        private JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceUsbAdapterInfo;
        /// <summary>
        /// Found flags set only by Enumerate; they gate commands and back the connection
        /// properties, and Release does not clear them.
        /// </summary>
        private bool m_IsDeviceWheelBaseFound = false;
        private bool m_IsDevicePedalsViaUsbFound = false;
        private bool m_IsDeviceUsbAdapterFound = false;

        /// <summary>
        /// SDK device handles. Each enumeration method leaves its handle at the matched instance,
        /// or at IntPtr.Zero when nothing matched, because its loop ends only when the enumeration
        /// call returns zero.
        /// </summary>
        private IntPtr m_hDeviceWheel = IntPtr.Zero;
        private IntPtr m_hDevicePedals = IntPtr.Zero;
        private IntPtr m_hDeviceUsbAdapter = IntPtr.Zero;
        /// <summary>
        /// Command interface pointers obtained through FSDeviceQueryInterface; IntPtr.Zero means
        /// not opened, and the command methods check the relevant pointer before calling the SDK.
        /// </summary>
        private IntPtr m_pCmdWheel = IntPtr.Zero;
        private IntPtr m_pCmdPedals = IntPtr.Zero;
        private IntPtr m_pCmdTuningMenu = IntPtr.Zero;

        /// <summary>
        /// Auto-setup availability captured by WheelTuningMenuDataSave and compared against the
        /// current availability by WheelTuningMenuDataReload.
        /// </summary>
        private bool m_IsPrevAutoSetupAvailable = false;
        /// <summary>
        /// Set by a save and cleared by a reload, so each save permits exactly one reload.
        /// </summary>
        private bool m_IsTuningMenuSaved = false;
        /// <summary>
        /// One tuning menu snapshot per user setup; index 0 holds setup 1 and index 4 holds setup
        /// 5.
        /// </summary>
        private JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[] m_TmData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[5];
        /// <summary>
        /// Defaults to 1, so the setup-mode toggle at the end of a reload fires only when a save
        /// read back 0.
        /// </summary>
        private int m_IsSimplifiedMode = 1;


        public JalnerioDevice()
        {

        }



        /// <summary>
        /// Mode byte values passed to CDCModeSet. They are static fields rather than constants, so
        /// they are read at run time.
        /// </summary>
        public struct CDC_MODE
        {
            public static byte MOTOR = 0;
            public static byte WQR = 1;
            public static byte STEERING_WHEEL = 2;
            public static byte BUTTON_MODULE = 3;
        }
        /// <summary>
        /// Raw HID report marshaled as an inline block of 64 bytes; the managed array is allocated
        /// with exactly 64 entries before marshaling, as WheelMotorSensorCalibrationErase does,
        /// because that is the declared marshaled length.
        /// </summary>
        public struct FW_HID_COMMAND
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Value;
        }


        /// <summary>
        /// Finds each device kind in turn and reports the results through the ref parameters; the
        /// return value is always true, so callers must read the flags. Wheel enumeration is not
        /// wrapped in a try, so its exceptions reach the caller, while an exception in the pedal or
        /// adapter step is logged and leaves that flag at its earlier value.
        /// </summary>
        public bool Enumerate(ref bool IsDeviceWheelBaseFound, ref bool IsDevicePedalsFound, ref bool IsDeviceUsbAdapterFound)
        {
            UtilLogger.Log("JalnerioDevice::Enumerate ");

            m_IsDeviceWheelBaseFound = WheelBaseEnumerate();
            if (m_IsDeviceWheelBaseFound)
            {
                // Interfaces are opened only for a found wheel, so m_pCmdWheel and
                // m_pCmdTuningMenu otherwise stay at their earlier value, IntPtr.Zero on a fresh
                // object.
                DeviceInterfaceQuery();
            }

            try
            {
                m_IsDevicePedalsViaUsbFound = PedalsEnumerate();
                if (m_IsDevicePedalsViaUsbFound)
                {
                    DevicePedalsInterfaceQuery();
                }
            }
            catch (Exception e1)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + e1.ToString());
            }


            try
            {
                m_IsDeviceUsbAdapterFound = UsbAdaptersEnumerate();
            }
            catch (Exception e2)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + e2.ToString());
            }
            // The fields keep these results for later gating; the ref parameters only copy them
            // out.
            IsDeviceWheelBaseFound = m_IsDeviceWheelBaseFound;
            IsDevicePedalsFound = m_IsDevicePedalsViaUsbFound;
            IsDeviceUsbAdapterFound = m_IsDeviceUsbAdapterFound;
            return true;
        }


        /// <summary>
        /// Walks instances from index 0 upward until the SDK returns IntPtr.Zero, reading each
        /// one's info into the cached wheel struct. The first WHEEL-type instance is kept open and
        /// every other instance is released before moving on. Example: if index 0 is pedals and
        /// index 1 is a wheel, index 0 is released and the loop stops at index 1 with
        /// m_hDeviceWheel holding it.
        /// </summary>
        private bool WheelBaseEnumerate()
        {
            int iVendorId = 0;
            int iEnumIndex = 0;
            bool bDeviceFound = false;

            // iEnumIndex++ passes the current index and then advances it, so the first call uses
            // index 0.
            while (IntPtr.Zero != (m_hDeviceWheel = JalnerioSdkLibAdapter.FSEnumerateInstance(iEnumIndex++, ref iVendorId)))
            {
                // Info of non-matching instances also lands in m_DeviceWheelBaseInfo, so after a
                // miss the cache holds the last instance read.
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);
                if (m_DeviceWheelBaseInfo.Type == (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
                {
                    bDeviceFound = true;
					break;
                }
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            }

            UtilLogger.Log("JalnerioDevice::WheelBaseEnumerate bDeviceFound=" + bDeviceFound.ToString());
            return bDeviceFound;
        }

        /// <summary>
        /// Same walk as WheelBaseEnumerate, restarting at index 0, but keeps the first PEDAL-type
        /// instance whose product ID is not 6805.
        /// </summary>
        private bool PedalsEnumerate()
        {
            int iVendorId = 0;
            int iEnumIndex = 0;
            bool bDeviceFound = false;

            while (IntPtr.Zero != (m_hDevicePedals = JalnerioSdkLibAdapter.FSEnumerateInstance(iEnumIndex++, ref iVendorId)))
            {
                DeviceInfoGet(m_hDevicePedals, ref m_DevicePedalsInfo);
                if (m_DevicePedalsInfo.Type == (long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL)
                {
                    // A PEDAL-type instance with product ID 6805 is released and skipped, and the
                    // walk continues with the next index; UsbAdaptersEnumerate accepts that same
                    // ID.
                    if (6805 == m_DevicePedalsInfo.ProductId)
                    {
                        //USB Adapters are not treated as Pedals
                        UtilLogger.Log("JalnerioDevice::PedalsEnumerate USB Adapter skipped.");
                        JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
                        continue;
                    }
                    bDeviceFound = true;
                    break;
                }
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            }

            UtilLogger.Log("JalnerioDevice::PedalsEnumerate bDeviceFound=" + bDeviceFound.ToString());
            return bDeviceFound;
        }

        /// <summary>
        /// Matches by product ID alone, 6802, 6803 or 6805, whatever type the device reports; the
        /// matched handle stays open and is used only by UsbAdapterBootloaderModeSet.
        /// </summary>
        private Boolean UsbAdaptersEnumerate()
        {
            int iVendorId = 0;
            int iEnumIndex = 0;
            bool bDeviceFound = false;

            while (IntPtr.Zero != (m_hDeviceUsbAdapter = JalnerioSdkLibAdapter.FSEnumerateInstance(iEnumIndex++, ref iVendorId)))
            {
                DeviceInfoGet(m_hDeviceUsbAdapter, ref m_DeviceUsbAdapterInfo);
                if ((6802 == m_DeviceUsbAdapterInfo.ProductId) || 
                    (6803 == m_DeviceUsbAdapterInfo.ProductId) ||
                    (6805 == m_DeviceUsbAdapterInfo.ProductId))
                {
                    bDeviceFound = true;
                    break;
                }
                JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceUsbAdapter);
            }

            UtilLogger.Log("JalnerioDevice::UsbAdaptersEnumerate bDeviceFound=" + bDeviceFound.ToString());
            return bDeviceFound;
        }



       /// <summary>
       /// Resets the cached infos, destroys the three command interfaces before releasing the three
       /// device handles, and zeroes every pointer so the guarded command methods return early
       /// afterwards. The found flags keep their values, so the connection properties report the
       /// last enumeration until Enumerate runs again.
       /// </summary>
       public void Release()
        {
			m_DeviceWheelBaseInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DevicePedalsInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();

            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheel);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdTuningMenu);
            JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdPedals);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceUsbAdapter);
			m_pCmdPedals = IntPtr.Zero;
			m_pCmdWheel = IntPtr.Zero;
			m_pCmdTuningMenu = IntPtr.Zero;
			m_hDeviceWheel = IntPtr.Zero;
			m_hDevicePedals = IntPtr.Zero;
            m_hDeviceUsbAdapter = IntPtr.Zero;
        }


        /// <summary>
        /// Opens the wheel and tuning menu interfaces on the wheel handle. The two queries are
        /// independent: a failed wheel query is only logged and the tuning menu query still runs.
        /// </summary>
        private void DeviceInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDeviceWheel");
                return;
            }

            int result;
            // Both queries use the handle kept by WheelBaseEnumerate.
            result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL, ref m_pCmdWheel);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! " + result.ToString());
            }

            result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.TUNING_MENU, ref m_pCmdTuningMenu);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("DeviceInterfaceQuery TUNING_MENU failed! " + result.ToString());
            }
        }

        /// <summary>
        /// Opens the pedals interface on the pedals handle; a failure is only logged, and the pedal
        /// bootloader command checks m_pCmdPedals before use.
        /// </summary>
        private void DevicePedalsInterfaceQuery()
        {
            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("DevicePedalsInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDevicePedals");
                return;
            }

            int result;
            result = JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)JalnerioSdkLibAdapter.FS_INTERFACETYPE.PEDALS, ref m_pCmdPedals);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("DevicePedalsInterfaceQuery PEDALS failed! " + result.ToString());
            }
        }

        /// <summary>
        /// Reads a device description through unmanaged memory: the struct is copied into a global
        /// buffer, the SDK fills it, and it is copied back into the ref argument. If the SDK call
        /// throws, the error is logged and the argument keeps its prior contents. The fields are
        /// then logged, and the wheel type is remapped last, so the stored value reflects the
        /// mapping while the log shows the reported type.
        /// </summary>
        private void DeviceInfoGet(IntPtr hDevice, ref JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            // The buffer is sized from the struct's marshaled size and freed at the end of the
            // method.
            IntPtr dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceInfo));
            Marshal.StructureToPtr(DeviceInfo, dataPtr, true);

            try
            {
                JalnerioSdkLibAdapter.FSDeviceInfoGet(hDevice, dataPtr);
                DeviceInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(dataPtr, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));

            }
            catch (Exception e)
            {
                UtilLogger.Log("JalnerioDevice::DeviceInfoGet failed! " + e.ToString());
            }
            UtilLogger.Log("JalnerioDevice::DeviceInfoGet");
            UtilLogger.Log("Device Product ID: " + DeviceInfo.ProductId.ToString());
            UtilLogger.Log("Device Name: " + DeviceInfo.Name);
            UtilLogger.Log("Device Type: " + DeviceInfo.Type.ToString());
            string sFirmwareVersion = string.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.FirmwareVersion.Major, DeviceInfo.FirmwareVersion.Minor, DeviceInfo.FirmwareVersion.Patch, DeviceInfo.FirmwareVersion.Revision, DeviceInfo.FirmwareVersion.Status);
            UtilLogger.Log("Firmware Version Wheel Base: " + sFirmwareVersion);

            // Wheel-specific union fields are logged only for WHEEL-type devices.
            if ((long)JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                UtilLogger.Log("Wheel Type: " + DeviceInfo.u.Wheel.WheelType.ToString());
                UtilLogger.Log("Base Type: " + DeviceInfo.u.Wheel.BaseType.ToString());
                UtilLogger.Log("Steering Wheel Type: " + DeviceInfo.u.Wheel.SteeringWheelType.ToString());
                UtilLogger.Log("Pedal Type: " + DeviceInfo.u.Wheel.WheelBasePedalsType.ToString());
                string sFirmwareVersionWheelSteeringWheel = string.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major, 
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Status);
                string sFirmwareVersionWheelBaseMotor = string.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Status);
                string sFirmwareVersionWQR = string.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Status);
                UtilLogger.Log("Firmware Version Rim: " + sFirmwareVersionWheelSteeringWheel);
                UtilLogger.Log("Firmware Version Motor Major: " + sFirmwareVersionWheelBaseMotor);
                UtilLogger.Log("Firmware Version WQR: " + sFirmwareVersionWQR);

                UtilLogger.Log("IsAPMConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected.ToString());
                UtilLogger.Log("IsPBMEConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.bSwButtonModuleConnected.ToString());
                string sFirmwareVersionWheelButtonModule = string.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision,
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Status);
                UtilLogger.Log("FirmwareVersionRimModule: " + sFirmwareVersionWheelButtonModule);
            }


            //direct drive bases reported as CSWV2.5 are mapped to their own wheel type by base type
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == DeviceInfo.u.Wheel.WheelType)
            {
                // Only these four base types are remapped; a CSWV25 report with any other base
                // type keeps CSWV25. Example: CSWV25 with base PDD2 is stored as DD20, which then
                // drives every wheel-type lookup such as LatestFirmwareVersionWheelBase and
                // HasSemanticVersioning.
                if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1 == DeviceInfo.u.Wheel.BaseType)
                {
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10;
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2 == DeviceInfo.u.Wheel.BaseType)
                {
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20;
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.GTDDPRO == DeviceInfo.u.Wheel.BaseType)//GT_DD_PRO
                {
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO;
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSLDD == DeviceInfo.u.Wheel.BaseType)
                {
                    DeviceInfo.u.Wheel.WheelType = JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL;
                }
            }


            // Reached on both the success path and the logged-exception path, so the buffer is
            // freed either way.
            if (IntPtr.Zero != dataPtr)
            {
                Marshal.FreeHGlobal(dataPtr);
                dataPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reads fresh info from the wheel and compares it with the cache: a different steering
        /// wheel type, or any differing Major, Minor, Patch or Revision of the rim, button module
        /// or WQR firmware counts as a change. Status fields and the motor firmware are not
        /// compared. Returns false without touching the device when no wheel was found.
        /// </summary>
        public bool HasWheelSettingsChanged()
        {
            if (false == m_IsDeviceWheelBaseFound)
			{
                return false;
			}

			// This fresh read skips DeviceInfoGet, so no remapping or logging is applied; the
			// compared fields are steering wheel type and firmware versions, none of which the
			// remap changes.
			JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceWheelBaseInfo = new JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            IntPtr dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceWheelBaseInfo));
            Marshal.StructureToPtr(DeviceWheelBaseInfo, dataPtr, true);

            JalnerioSdkLibAdapter.FSDeviceInfoGet(m_hDeviceWheel, dataPtr);
            DeviceWheelBaseInfo = (JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(dataPtr, typeof(JalnerioSdkLibAdapter.FS_DEVICE_INFO));

            bool bHasRimChange = m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == DeviceWheelBaseInfo.u.Wheel.SteeringWheelType ? false : true;

			bool bHasRimFirmwareVersionChange = false;
			if ((m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision))
			{
				bHasRimFirmwareVersionChange = true;
            }

			bool bHasButtonModuleFirmwareVersionChange = false;
			if ((m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision))
			{
				bHasButtonModuleFirmwareVersionChange = true;
            }


			bool bHasWheelBaseWQRFirmwareVersionChange = false;
			if ((m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch) ||
				(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision != DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision))
			{
				bHasWheelBaseWQRFirmwareVersionChange = true;
            }

            if (IntPtr.Zero != dataPtr)
            {
                Marshal.FreeHGlobal(dataPtr);
                dataPtr = IntPtr.Zero;
            }

            bool bSettingsChanged = bHasRimChange || bHasRimFirmwareVersionChange || bHasButtonModuleFirmwareVersionChange || bHasWheelBaseWQRFirmwareVersionChange;
            if (bSettingsChanged)
            {
                UtilLogger.Log("JalnerioDevice::HasRimSettingsChanged HasRimChange:" + bHasRimChange.ToString() + ", HasRimFirmwareVersionChange:" + bHasRimFirmwareVersionChange.ToString() + ", HasButtonModuleFirmwareVersionChange:" + bHasButtonModuleFirmwareVersionChange.ToString());
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);//update; currently used get firmware version after settings changed event occured
            }

            return bSettingsChanged;
        }


        public void WheelButtonModuleDetectionRefresh()
        {
            // Requires both a found wheel and an open wheel interface; if either is absent the
            // call is logged and no SDK call is made.
            if ((false == m_IsDeviceWheelBaseFound) || (m_pCmdWheel == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::WheelButtonModuleDetectionRefresh false == m_IsDeviceFound!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelButtonModuleDetectionRefresh(m_pCmdWheel);
        }

        public void WheelBaseBootloaderModeSet()
        {
            // Same double guard as the other wheel commands that check the found flag.
            if ((false == m_IsDeviceWheelBaseFound) || (m_pCmdWheel == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseBootloaderModeSet false == m_IsDeviceFound!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelBootloaderModeSet(m_pCmdWheel);
        }
        /// <summary>
        /// Mode is expected to be one of the CDC_MODE values; it is passed through without
        /// checking.
        /// </summary>
        public void CDCModeSet(byte Mode)
        {
            if ((false == m_IsDeviceWheelBaseFound) || (m_pCmdWheel == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::CDCModeSet false == m_IsDeviceFound || m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelCDCModeSet(m_pCmdWheel, Mode);
        }

        //updates pedals via usb
        public void PedalsUsbBootloaderModeSet()
        {
            // Besides the flag and the interface pointer this also checks the pedals handle,
            // though only the interface pointer reaches the SDK.
            if ((false == m_IsDevicePedalsViaUsbFound) || (m_hDevicePedals == IntPtr.Zero) || (m_pCmdPedals == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::PedalsUsbBootloaderModeSet false == m_IsDeviceFound || m_hDevicePedals == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSPedalsBootloaderModeSet(m_pCmdPedals);
        }
        //updates usb adapter bulk bootloader
        public void UsbAdapterBootloaderModeSet()
        {
            // Works on the device handle rather than on an interface, since no interface is opened
            // for the USB adapter.
            if ((false == m_IsDeviceUsbAdapterFound) || (m_hDeviceUsbAdapter == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::UsbAdapterBootloaderModeSet false == m_IsDeviceUsbAdapterFound || m_hDeviceUsbAdapter == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSDeviceBootloaderModeSet(m_hDeviceUsbAdapter);
        }

        /// <summary>
        /// Guards only on the interface pointer; the found flag is not consulted.
        /// </summary>
        public void WheelBaseMotorCalibrationStart()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseMotorCalibrationStart m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrate(m_pCmdWheel);
        }

        public void WheelBaseCenterCalibrate()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseCenterCalibration m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelCenterCalibrate(m_pCmdWheel);
        }

        /// <summary>
        /// Only whether the request is -1 reaches the SDK: -1 passes false and every other value up
        /// to 8, including 0 and other negatives, passes true, so the gear number itself only
        /// reaches the log. Example: gear 3 sends true, gear -1 sends false, gear 9 logs and sends
        /// nothing.
        /// </summary>
        public void WheelBaseShifterCalibrate(Int32 gear)
        {
            if ((gear > 8) || (m_pCmdWheel == IntPtr.Zero))
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseShifterCalibrate gear > 8 || m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            if (-1 == gear)
            {
                JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, false);
            }
            else
            {
                JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, true);
            }

            UtilLogger.Log("WheelBaseShifterCalibrate gear=" + gear.ToString());
        }

        /// <summary>
        /// Triggers a debug report on the wheel interface; nothing is read back here.
        /// </summary>
        public void WheelDebugDataReportTrigger()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelDebugDataReportTrigger m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            JalnerioSdkLibAdapter.FSWheelDebugDataReportTrigger(m_pCmdWheel);
        }



        /// <summary>
        /// Sends a fixed eight-byte command padded with zeros to 64 bytes. Returns false only when
        /// the wheel interface is absent; a failed send is logged by PrivateHidCommandSend but this
        /// method still returns true.
        /// </summary>
        public bool WheelMotorSensorCalibrationErase()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::MotorCalibrationErase m_pCmdWheel == IntPtr.Zero!");
                return false;
            }

            FW_HID_COMMAND hidCommand = new FW_HID_COMMAND();
            hidCommand.Value = new byte[64];

            hidCommand.Value[0] = 0x01;
            hidCommand.Value[1] = 0xF9;
            hidCommand.Value[2] = 0x04;
            hidCommand.Value[3] = 0xBB;
            hidCommand.Value[4] = 0xBB;
            hidCommand.Value[5] = 0xBB;
            hidCommand.Value[6] = 0xBB;
            hidCommand.Value[7] = 0xBB;

            PrivateHidCommandSend(hidCommand);

            return true;
        }

        /// <summary>
        /// Copies the 64-byte command into global memory, passes it to the wheel interface and
        /// frees the buffer; a non-success result is logged and not returned to the caller.
        /// </summary>
        private void PrivateHidCommandSend(FW_HID_COMMAND buffer)
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::PrivateHidCommandSend m_pCmdWheel == IntPtr.Zero!");
                return;
            }

            IntPtr dataPtr = IntPtr.Zero;

            dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FW_HID_COMMAND)));
            Marshal.StructureToPtr(buffer, dataPtr, true);

            int result = JalnerioSdkLibAdapter.FSWheelHidCommandSend(m_pCmdWheel, dataPtr);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("JalnerioDevice::PrivateHidCommandSend failed!");
            }

            if (dataPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(dataPtr);
                dataPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Snapshots all five user setups: records simplified mode and auto-setup availability,
        /// then for each setup 1 to 5 selects it with 10 ms pauses before and after, and reads the
        /// data report into m_TmData. A failed read is logged and skipped, leaving that slot with
        /// what it held before, a default struct if never filled. The saved flag is set even if
        /// every read failed.
        /// </summary>
        public void WheelTuningMenuDataSave()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningSave >>");

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningSave m_pCmdTuningMenu == IntPtr.Zero!");
                return;
            }

            int dummy = 0;
            m_IsSimplifiedMode = JalnerioSdkLibAdapter.FSTmIsSimplifiedMode(m_pCmdTuningMenu);
            // Any nonzero SDK result counts as available; the value written to the ref argument is
            // not used.
            m_IsPrevAutoSetupAvailable = (0 == JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(m_pCmdTuningMenu, ref dummy)) ? false : true;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave prev AutoSetupAvailable:" + m_IsPrevAutoSetupAvailable.ToString());

            IntPtr dataPtr = IntPtr.Zero;
            // One buffer serves all five reads and is overwritten with a fresh struct before each
            // read.
            dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));
            for (int iCount = 1; iCount <= 5; iCount++)
            {
                System.Threading.Thread.Sleep(10);
                JalnerioSdkLibAdapter.FSTmUserSetupSet(m_pCmdTuningMenu, iCount);
                System.Threading.Thread.Sleep(10);


                JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA hidBuffer = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();
                Marshal.StructureToPtr(hidBuffer, dataPtr, true);

                JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA returnedData = new JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();
                int result = JalnerioSdkLibAdapter.FSTmDataReportRead(m_pCmdTuningMenu, dataPtr);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataSave FSTmDataReportRead failed! " + result.ToString());
                    continue;
                }

                Marshal.PtrToStructure(dataPtr, returnedData);
                m_TmData[iCount - 1] = returnedData;
            }

            if (IntPtr.Zero != dataPtr)
            {
                Marshal.FreeHGlobal(dataPtr);
                dataPtr = IntPtr.Zero;
            }

            m_IsTuningMenuSaved = true;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave <<");
        }

        /// <summary>
        /// Writes the five saved snapshots back, setup 5 first and setup 1 last, pausing 10 ms
        /// after each write; a failed write is logged and the rest still proceed. Does nothing
        /// unless the tuning interface exists and a save happened since the last reload, and clears
        /// the saved flag at the end.
        /// </summary>
        public void WheelTuningMenuDataReload()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload >>");

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload m_pCmdTuningMenu == IntPtr.Zero!");
                return;
            }

            if (false == m_IsTuningMenuSaved)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload false == m_IsTuningMenuSaved!");
                return;
            }

            int dummy = 0;
            // Only availability is read again now; the simplified mode used after the writes comes
            // from the save.
            bool bCurrAvailable = (0 == JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(m_pCmdTuningMenu, ref dummy)) ? false : true;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave curr AutoSetupAvailable:" + bCurrAvailable.ToString());

            IntPtr dataPtr = IntPtr.Zero;
            dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));
            for (int iCount = 5; iCount >= 1; iCount--)
            {
                JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA dataToBeSent = m_TmData[iCount - 1];
                // When auto-setup availability differs between save and now, two fields are
                // translated before sending: FFS swaps 0 and 1, and MPS maps 0 to 3, 1 to 0 and 3
                // to 1; any other value of either field is sent unchanged. Example: a snapshot
                // with FFS 1 and MPS 3 is sent as FFS 0 and MPS 1.
                if (m_IsPrevAutoSetupAvailable != bCurrAvailable)
                {
                    if (1 == dataToBeSent.FFS)
                    {
                        dataToBeSent.FFS = 0;
                    }
                    else if (0 == dataToBeSent.FFS)
                    {
                        dataToBeSent.FFS = 1;
                    }

                    // The else-if chain remaps each value once: MPS 0 becomes 3 and is not then
                    // turned into 1 by the later branch.
                    if (0 == dataToBeSent.MPS)
                    {
                        dataToBeSent.MPS = 3;
                    }
                    else if (1 == dataToBeSent.MPS)
                    {
                        dataToBeSent.MPS = 0;
                    }
                    else if (3 == dataToBeSent.MPS)
                    {
                        dataToBeSent.MPS = 1;
                    }
                }
                Marshal.StructureToPtr(dataToBeSent, dataPtr, true);

                int result = JalnerioSdkLibAdapter.FSTmDataSet(m_pCmdTuningMenu, dataPtr);
                if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload FSTmDataSet failed! " + result.ToString());
                }
                System.Threading.Thread.Sleep(10);
            }

            if (IntPtr.Zero != dataPtr)
            {
                Marshal.FreeHGlobal(dataPtr);
                dataPtr = IntPtr.Zero;
            }

            // A saved simplified mode of 0 triggers one toggle after all writes; with the default
            // of 1 no toggle happens.
            if (0 == m_IsSimplifiedMode)
            {
                JalnerioSdkLibAdapter.FSTmSetupModeToggle(m_pCmdTuningMenu);
            }
            m_IsTuningMenuSaved = false;
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload <<");
        }

        /// <summary>
        /// Asks the tuning interface to persist the current settings; unlike the reload it needs no
        /// prior save, and failure shows only in the log.
        /// </summary>
        public void WheelTuningMenuSettingStore()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore");

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore m_pCmdTuningMenu == IntPtr.Zero!");
                return;
            }

            int result = JalnerioSdkLibAdapter.FSTmDataSave(m_pCmdTuningMenu);
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != result)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore FSTmDataSave failed! " + result.ToString());
            }
        }


        /// <summary>
        /// Checks that every firmware version relevant to the connected hardware has been read,
        /// treating a Major of 0 as not yet read. All checks run even after one fails, so each
        /// unread version is logged; the result is true only if none failed, and also true when
        /// nothing is connected.
        /// </summary>
        public bool AllFirmwareVersionsAcquired()
        {
            bool bAcquired = true;
            if (IsWheelBaseConnected)
            {
                if (0 == FirmwareVersionWheelBase.Major)
                {
                    bAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBase");
                }
            }

            // The motor check is skipped for the CSLE wheel type even when the motor is reported
            // as update capable.
            if ((IsWheelBaseMotorFirmwareUpdateCapable) && (0 == FirmwareVersionWheelBaseMotor.Major) && (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE != m_DeviceWheelBaseInfo.u.Wheel.WheelType))
            {
                bAcquired = false;
                UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseMotor");
            }

            if ((IsWheelBaseWQRFirmwareUpdateCapable) && (0 == FirmwareVersionWheelBaseWQR.Major))
            {
                bAcquired = false;
                UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseWQR");
            }

            if (IsWheelRimFirmwareUpdateCapable)
            {
                if (0 == FirmwareVersionWheelSteeringWheel.Major)//SteeringWheelType
                {
                    bAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelSteeringWheel");
                }
            }

            if (IsWheelBaseButtonModuleUpdateCapable)
            {
                // The button module is checked only when the wheel type supports module updates
                // and the module is reported connected; a Major of 0 or 0xC0 then counts as not
                // acquired.
                if (IsWheelRimButtonModuleConnected)
                {
                    //if wheel has rim module connected but it is not part of the initial enumeration wheel base firmware update should not proceed.
                    //otherwise consider as failure
                    if (0 == FirmwareVersionWheelButtonModule.Major || 0xC0 == FirmwareVersionWheelButtonModule.Major)
                    {
                        bAcquired = false;
                        UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelButtonModule");
                    }
                }
            }

            if (true == IsPedalsConnectedViaUsb)
            {
                float f;
                // FirmwareVersionPedals is built as Major.Minor, so it parses as a number such as
                // 3.5; the invariant culture keeps the dot as decimal separator whatever the
                // system locale.
                if (!float.TryParse(FirmwareVersionPedals, NumberStyles.Any, CultureInfo.InvariantCulture, out f))
                {
                    bAcquired = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! TryParse FirmwareVersionPedals");
                }
            }

            return bAcquired;
        }


        /// <summary>
        /// Uses the same gating as AllFirmwareVersionsAcquired but asks whether each relevant
        /// component already runs the latest firmware; components that are absent or not update
        /// capable do not affect the result, and the CSLE exception for the motor does not apply
        /// here.
        /// </summary>
        public bool AllFirmwaresUpdated()
        {
            bool bAllFirmwaresUpdated = true;

            if (IsWheelBaseConnected)
            {
                if (false == IsFirmwareVersionWheelBaseUpdated)
                {
                    bAllFirmwaresUpdated = false;
                }
            }

            if ((true == IsWheelBaseMotorFirmwareUpdateCapable) && (false == IsFirmwareVersionWheelBaseMotorUpdated))
            {
                bAllFirmwaresUpdated = false;
            } 

            if ((true == IsWheelBaseWQRFirmwareUpdateCapable) && (false == IsFirmwareVersionWheelBaseWQRUpdated))
            {
                bAllFirmwaresUpdated = false;
            }

            if ((true == IsWheelRimFirmwareUpdateCapable) && (false == IsFirmwareVersionWheelRimUpdated))
            {
                bAllFirmwaresUpdated = false;
            }
            if ((true == IsWheelBaseButtonModuleUpdateCapable) && (true == IsWheelRimButtonModuleConnected))
            {
                if (false == IsFirmwareVersionWheelRimButtonModuleUpdated)
                {
                    bAllFirmwaresUpdated = false;
                }
            }

            if (IsPedalsConnectedViaUsb)
            {
                if (false == IsFirmwareVersionPedalsUpdated)
                {
                    bAllFirmwaresUpdated = false;
                }
            }

            return bAllFirmwaresUpdated;
        }

    /// <summary>
    /// Raw steering wheel type from the cached wheel info; it keys the rim lookups below.
    /// </summary>
    public UInt32 SteeringWheelType
        {
            get { return m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType; }
        }

        /// <summary>
        /// Version of the wheel base itself, taken from the top-level info rather than the wheel
        /// extension block.
        /// </summary>
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBase
        {
            get
            {
                return m_DeviceWheelBaseInfo.FirmwareVersion;
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBaseMotor
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor;
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBaseWQR
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR;
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheel
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel;
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelButtonModule
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule;
            }
        }

        /// <summary>
        /// Returns Major.Minor, for example 2.7, or the literal 0.0 when no USB pedals were found.
        /// </summary>
        public String FirmwareVersionPedals
        {
            get
            {
                if (false == m_IsDevicePedalsViaUsbFound)
                {
                    return "0.0";
                }
                return m_DevicePedalsInfo.FirmwareVersion.Major.ToString() + "." + m_DevicePedalsInfo.FirmwareVersion.Minor.ToString();
            }
        }

        /// <summary>
        /// Same Major.Minor format as the pedals, with 0.0 when no adapter was found.
        /// </summary>
        public String FirmwareVersionUsbAdapter
        {
            get
            {
                if (false == m_IsDeviceUsbAdapterFound)
                {
                    return "0.0";
                }
                return m_DeviceUsbAdapterInfo.FirmwareVersion.Major.ToString() + "." + m_DeviceUsbAdapterInfo.FirmwareVersion.Minor.ToString();
            }
        }

        /// <summary>
        /// The Latest properties look up the newest firmware for the cached hardware type; wheel
        /// base lookups use the wheel type as remapped by DeviceInfoGet.
        /// </summary>
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBase(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseWQR(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRim(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        /// <summary>
        /// Takes no device argument, so the same version is returned for any connected button
        /// module.
        /// </summary>
        public JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRimButtonModule();
            }
        }


        /// <summary>
        /// Combines the USB found flag, the pedal type reported by the wheel base and the USB pedal
        /// type, so pedals attached either way are covered.
        /// </summary>
        public String LatestFirmwareVersionPedals
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionPedals(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }

        public String LatestFirmwareVersionUsbAdapter
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionUsbAdapter(m_DeviceUsbAdapterInfo.ProductId);
            }
        }

        /// <summary>
        /// The Updated properties compare a cached version with the newest one for that hardware;
        /// wheel base, motor and WQR checks also pass HasSemanticVersioning to the helper.
        /// </summary>
        public bool IsFirmwareVersionWheelBaseUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.FirmwareVersion, HasSemanticVersioning);
            }
        }

        public bool IsFirmwareVersionWheelBaseMotorUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor, HasSemanticVersioning);
            }
        }
        public bool IsFirmwareVersionWheelBaseWQRUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseWQRUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR, HasSemanticVersioning);
            }
        }

        public bool IsFirmwareVersionWheelRimUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel);
            }
        }

        public bool IsFirmwareVersionWheelRimButtonModuleUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);
            }
        }

        /// <summary>
        /// Compares against LatestFirmwareVersionPedals, so it depends on the same three pedal
        /// inputs.
        /// </summary>
        public bool IsFirmwareVersionPedalsUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(m_IsDevicePedalsViaUsbFound, LatestFirmwareVersionPedals, m_DevicePedalsInfo);
            }
        }

        public bool IsFirmwareVersionUsbAdapterUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionUsbAdapterUpdated(m_DeviceUsbAdapterInfo.ProductId, LatestFirmwareVersionUsbAdapter, m_DeviceUsbAdapterInfo);
            }
        }



        /// <summary>
        /// True only when the cached wheel type is exactly CSW.
        /// </summary>
        public bool IsWheelBaseCSWV1
        {
            get
            {
                if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW != m_DeviceWheelBaseInfo.u.Wheel.WheelType)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// The capability properties below delegate to SDK helper functions keyed on the cached
        /// wheel or steering wheel type.
        /// </summary>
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

        /// <summary>
        /// Reflects the last Enumerate result, not a live check of the device.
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

        /// <summary>
        /// Unlike the other capability checks, this one also passes the cached motor firmware
        /// Major, so the answer can depend on the version already read.
        /// </summary>
        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilIsWheelBaseMotorFirmwareUpdateCapable(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major);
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
                // Any nonzero module flag from the SDK converts to true.
                return Convert.ToBoolean(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwButtonModuleConnected);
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

        public bool IsWheelRimViaUsbUpdate
        {
            get
            {
                return UtilDevice.IsSteeringWheelUpdateViaUsb(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsShifterModeHConnected
        {
            get
            {
                return UtilDevice.IsShifterModeHConnected(m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
            }
        }

        /// <summary>
        /// Covers pedals found over USB as well as pedals reported through the wheel base.
        /// </summary>
        public bool IsPedalsConnected
        {
            get
            {
                return UtilDevice.IsPedalsConnected(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }

        public bool IsPedalsConnectedViaUsb
        {
            get
            {
                return m_IsDevicePedalsViaUsbFound;
            }
        }


        public bool IsUsbAdapterConnected
        {
            get
            {
                return m_IsDeviceUsbAdapterFound;
            }
        }

        public bool HasWheelBaseMultipleTopLevelCollection
        {
            get
            {
                return JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        /// <summary>
        /// True when the cached wheel type lies between DDCSL and GENERIC inclusive in the enum's
        /// numeric order, so inserting enum members inside or outside that span changes the answer.
        /// Example: DDCSL and GENERIC themselves both return true.
        /// </summary>
        public bool HasSemanticVersioning
        {
            get
            {
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType < JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC < m_DeviceWheelBaseInfo.u.Wheel.WheelType))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Decided from the newest available wheel base version only, not from the version
        /// installed on the device.
        /// </summary>
        public bool IsFirstUpdateToSemanticVersioning
        {
            get
            {
                return UtilFirmwareVersion.IsFirstSemanticVersionedFirmware(LatestFirmwareVersionWheelBase);
            }
        }


        /// <summary>
        /// True for wheel types from DD10 to DD10_PS4 inclusive in enum order, which relies on
        /// those variants being numbered consecutively.
        /// </summary>
        public bool IsWheelBaseMotorCalibrationRequired
        {
            get
            {
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType < JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) ||
                    (m_DeviceWheelBaseInfo.u.Wheel.WheelType > JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4))//DD10; both Xbox & PS4 module included
                {
                    return false;
                }

                return true;
            }
        }



        /// <summary>
        /// The name and picture getters pass cached types to UtilDevice and return its answer,
        /// including after Release when the cache holds default structs.
        /// </summary>
        public String WheelBaseProductNameGet()
        {
            return UtilDevice.WheelBaseProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        /// <summary>
        /// Both flags are passed through unchanged together with the cached button module flag.
        /// </summary>
        public String WheelRimProductNameGet(bool bModuleOnly = false, bool bSteeringWheelOnly = false)
        {
            return UtilDevice.WheelRimProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwButtonModuleConnected, bModuleOnly, bSteeringWheelOnly);
        }

        public String PedalsProductNameGet()
        {
            return UtilDevice.PedalsProductNameGet(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }

        public String UsbAdapterProductNameGet()
        {
            return UtilDevice.UsbAdapterProductNameGet(m_DeviceUsbAdapterInfo.ProductId);
        }
        public String PicWheelBaseGet()
        {
            return UtilDevice.PicWheelBaseGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public String PicWheelBaseMotorGet()
        {
            // Uses IsWheelBaseMotorFirmwareUpdateCapable, so the result also depends on the cached
            // motor firmware Major.
            return UtilDevice.PicWheelBaseMotorGet(IsWheelBaseMotorFirmwareUpdateCapable, m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public String PicWheelRimGet(bool bButtonModuleIgnore = false)
        {
            return UtilDevice.PicWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwButtonModuleConnected, bButtonModuleIgnore);
        }

        public String PicWheelRimModuleGet()
        {
            return UtilDevice.PicWheelRimModuleGet(m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.bSwButtonModuleConnected);
        }

        public String PicPedalsGet()
        {
            // Uses the same three pedal inputs as IsPedalsConnected.
            return UtilDevice.PicPedalsGet(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }
        public String PicUsbAdapterGet()
        {
            return UtilDevice.PicUsbAdapterGet(m_DeviceUsbAdapterInfo.ProductId);
        }

        public String PicWQRGet()
        {
            return UtilDevice.PicWQRGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public String PicPs4ToPcWheelRimGet()
        {
            return UtilDevice.PicPs4ToPcWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        /// <summary>
        /// Depends only on the gear argument, not on any device state.
        /// </summary>
        public String PicShifterCalGet(Int32 gear)
        {
            return UtilDevice.PicShifterCalGet(gear);
        }
    }
}
