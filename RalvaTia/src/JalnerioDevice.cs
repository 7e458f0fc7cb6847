/*
 * Drives a native wheel SDK for one wheel base, USB pedals and up to three USB adapters, caching
 * each device's info struct, handle and command-interface pointers in fields. Enumerate walks the
 * SDK's instance list once per device kind, keeps the matching handles, opens interfaces on them
 * and hands back found flags; Release tears all of that down. DeviceInfoGet fills the cached info,
 * remaps some wheel types and merges in separately read firmware versions that stay cached until a
 * Recheck method zeroes them. Nearly every property reads the cached info, so it reflects the last
 * read. Tuning-menu data is captured by WheelTuningMenuDataSave and written back by
 * WheelTuningMenuDataReload.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RalvaTia
{
    /// <summary>
    /// Holds the state of one enumeration: a handle, an info struct and interface pointers per
    /// device, plus cached firmware versions and saved tuning data. The adapter arrays are parallel
    /// and share slot numbers 0 to 2. The index-taking public methods don't check the index, so a
    /// value outside that range throws IndexOutOfRangeException on the first array read.
    /// </summary>
    public class JalnerioDevice
    {
        /// <summary>
        /// Value is marshalled as a fixed inline block of 64 bytes, not as a pointer, so the native
        /// form of the struct is that byte block.
        /// </summary>
        public struct FW_HID_COMMAND
        {   // compatible with USB-hub data buffer size
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] 
            public byte[] Value;
        };

        /// <summary>
        /// Mode codes 0 to 5 for the byte argument of CDCModeSet. They are static fields rather
        /// than const, so they can't serve as switch case labels and can be reassigned at runtime.
        /// </summary>
        public struct CDC_MODE
        {
            public static byte MOTOR = 0;
            public static byte WQR = 1;
            public static byte STEERING_WHEEL = 2;
            public static byte BUTTON_MODULE = 3;
            public static byte STEERING_WHEEL_USB = 4;
            public static byte STEERING_WHEEL_VIDEO_USB = 5;
        };

        /// <summary>
        /// Cached wheel-base info that nearly every property reads. DeviceInfoGet fills it during
        /// enumeration and again when HasWheelSettingsChanged sees a change. EufeUsbSwVersionGet
        /// and the button-module read inside DeviceInfoGet update parts of it, and Release resets
        /// it to default.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceWheelBaseInfo;
        /// <summary>
        /// Cached USB pedal info, filled by PedalsEnumerate and read by the pedal version, name and
        /// picture members.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DevicePedalsInfo;
        
        /// <summary>
        /// A handle whose device matches its search stays open until Release. Each instance that is
        /// probed but doesn't match is released inside the enumeration loop. IntPtr.Zero means no
        /// device is held.
        /// </summary>
        private IntPtr m_hDeviceWheel = IntPtr.Zero;
        private IntPtr m_hDevicePedals = IntPtr.Zero;
        /// <summary>
        /// Adapter handles by slot, filled by UsbAdaptersEnumerate in the order the adapters are
        /// found.
        /// </summary>
        private IntPtr[] m_hDeviceUsbAdapter = new IntPtr[3];
        /// <summary>
        /// Interface pointers come from FSDeviceQueryInterface. The command methods test their
        /// pointer for IntPtr.Zero and log and return instead of calling the SDK, so a failed or
        /// skipped query turns those calls into no-ops.
        /// </summary>
        private IntPtr m_pCmdWheel = IntPtr.Zero;
        private IntPtr m_pCmdPedals = IntPtr.Zero;
        private IntPtr[] m_pCmdUsbAdapter = new IntPtr[3];
        /// <summary>
        /// Tuning-menu interface, opened from the wheel handle alongside m_pCmdWheel; the three
        /// tuning-menu methods need it.
        /// </summary>
        private IntPtr m_pCmdTuningMenu = IntPtr.Zero;

        /// <summary>
        /// Set by Enumerate and read by the Is...Connected properties and the command guards;
        /// Release doesn't clear it.
        /// </summary>
        private bool m_IsDeviceWheelBaseFound;
        private bool m_IsDevicePedalsViaUsbFound;
        /// <summary>
        /// Info per adapter slot. A slot whose found flag is false can still hold the info of the
        /// last non-adapter device probed into it, so slot info only describes an adapter where
        /// m_IsDeviceUsbAdapterFound is true.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO[] m_DeviceUsbAdapterInfo = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO[3];
        /// <summary>
        /// One found flag per adapter slot; Enumerate hands this same array object to its caller.
        /// </summary>
        private bool[] m_IsDeviceUsbAdapterFound = new bool[3];

        /// <summary>
        /// Auto-setup availability recorded by WheelTuningMenuDataSave. WheelTuningMenuDataReload
        /// compares it with the current value to decide whether the FFS and MPS values get
        /// remapped.
        /// </summary>
        private bool m_IsPrevAutoSetupAvailable;
        /// <summary>
        /// Tuning data for user setups 1 to 5, stored at index setup minus one. The element type is
        /// a class, so entries start null. An entry stays null until a read of that setup succeeds,
        /// and a later failed read leaves the earlier entry in place.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[] m_TmData = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA[5];
        /// <summary>
        /// 1 when the tuning menu reported standard setup mode at save time, 0 otherwise. Reload
        /// sends a mode toggle when it is 0.
        /// </summary>
        private int m_IsSimplifiedMode = 1;
        /// <summary>
        /// Gates WheelTuningMenuDataReload. It is set at the end of Save and cleared at the end of
        /// a completed Reload, so one Save allows one completed Reload.
        /// </summary>
        private bool m_IsTuningMenuSaved;

        /// <summary>
        /// Firmware versions read outside the device-info call. An all-zero Major, Minor, Patch and
        /// Revision means not read yet. Only then does DeviceInfoGet ask the device; otherwise it
        /// reuses the cached value. The Recheck methods zero a cache to force a new read.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeSteeringWheel;
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeSWModule;
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeQR;
        /// <summary>
        /// Set only by EufeUsbSwVersionGet and compared against LatestFirmwareVersionWheelRimVideo;
        /// no Recheck method clears it.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION m_FSFirmwareVersionEufeSWVideo;

        /// <summary>
        /// Does nothing: no device is held and all found flags are false until Enumerate runs.
        /// </summary>
        public JalnerioDevice()
        {
        }

        /// <summary>
        /// Finds the wheel base, then USB pedals, then USB adapters, each by its own walk of the
        /// SDK instance list, and opens command interfaces on what it finds. The wheel search has
        /// no try/catch, so an exception there propagates. Pedal and adapter exceptions are logged
        /// and enumeration goes on. The three ref arguments receive the found flags.
        /// </summary>
        public bool Enumerate(ref bool IsDeviceWheelBaseFound, ref bool IsDevicePedalsFound, ref bool[] IsDeviceUsbAdapterFound)
        {
            UtilLogger.Log("JalnerioDevice::Enumerate ", false);

            // The wheel interfaces must be open before HardwareExtFlagsGet runs. That method
            // returns 0 while m_pCmdWheel is IntPtr.Zero, which would make the flag test below
            // yield false.
            m_IsDeviceWheelBaseFound = WheelBaseEnumerate();
            if (m_IsDeviceWheelBaseFound)
            {
                DeviceInterfaceQuery();

                // Bit 3 (value 8) of the extension flags decides the rim flag. Example: flags 0x0C
                // give 0x0C & 8 = 8, so true; flags 0x04 give 0, so false.
                uint HardexFlags = HardwareExtFlagsGet();
                if ((HardexFlags & 8u) > 0)
                    IsSteeringWheelEufe = true;
                else
                    IsSteeringWheelEufe = false;

                // A second test that can only set the flag: a steering-wheel type at or above
                // PSWBENT in the enum's order makes it true even with bit 3 clear. When no wheel
                // is found neither test runs, and IsSteeringWheelEufe keeps its previous value.
                if (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
                    IsSteeringWheelEufe = true;
            }

            // Pedal failures are caught here so the wheel result is still reported. If
            // PedalsEnumerate itself throws, the pedal flag keeps its previous value.
            try
            {
                m_IsDevicePedalsViaUsbFound = PedalsEnumerate();
                if (m_IsDevicePedalsViaUsbFound)
                    DevicePedalsInterfaceQuery();
            }
            catch (Exception exception)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + exception.ToString(), false);
            }

            try
            {
                // The field itself is passed by ref, so the adapter search writes the class's own
                // flag array.
                UsbAdaptersEnumerate(ref m_IsDeviceUsbAdapterFound);
                DeviceUsbAdapterInterfaceQuery();
            }
            catch (Exception exception)
            {
                UtilLogger.Log("JalnerioDevice::Enumerate PedalsEnumerate failed! " + exception.ToString(), false);
            }

            // Arrays are reference types, so the caller's IsDeviceUsbAdapterFound ends up pointing
            // at this instance's own flag array. Changing its elements changes what
            // IsUsbAdapterConnected returns.
            IsDeviceWheelBaseFound = m_IsDeviceWheelBaseFound;
            IsDevicePedalsFound = m_IsDevicePedalsViaUsbFound;
            IsDeviceUsbAdapterFound = m_IsDeviceUsbAdapterFound;

            // The return value carries no result; what was found is reported only through the ref
            // flags.
            return true;
        }

        /// <summary>
        /// Walks instance indices from 0 until the SDK returns IntPtr.Zero, reading each instance's
        /// info into m_DeviceWheelBaseInfo. The first WHEEL-type instance is kept in m_hDeviceWheel
        /// and ends the walk; each non-wheel instance visited is released. With no match the handle
        /// ends as IntPtr.Zero and the info holds the last probed device, so wheel properties are
        /// meaningful only when the found flag is true.
        /// </summary>
        private bool WheelBaseEnumerate()
        {
            int iLastError = 0;
            int iIndex = 0;
            bool bRetWheel = false;
            
            // The handle is stored in the field before the test. When no wheel exists, the zero
            // that ends the loop is therefore what m_hDeviceWheel holds. iIndex++ advances on
            // every pass, including passes whose instance is released.
            while ((m_hDeviceWheel = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSEnumerateInstance(iIndex++, ref iLastError)) != IntPtr.Zero)
            {
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);

                // By the time this test runs, DeviceInfoGet has already logged, remapped and
                // merged Eufe versions for the probed instance. That includes instances that are
                // then released.
                if (m_DeviceWheelBaseInfo.Type == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL)
                {
                    bRetWheel = true;
                    break;
                }
                else
                    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            }

            UtilLogger.Log("JalnerioDevice::WheelBaseEnumerate bDeviceFound=" + bRetWheel.ToString(), false);

            return bRetWheel;
        }

        /// <summary>
        /// The same walk as WheelBaseEnumerate, but the kept instance must be of type PEDAL and
        /// must not have product ID 6805, an ID UsbAdaptersEnumerate accepts. Example: instances
        /// [wheel, pedal 6805, pedal with another ID] release indices 0 and 1 and keep index 2.
        /// With no match m_hDevicePedals ends as IntPtr.Zero.
        /// </summary>
        private bool PedalsEnumerate()
        {
            int iLastError = 0;
            int iIndex = 0;
            bool bRetPedals = false;

            while ((m_hDevicePedals = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSEnumerateInstance(iIndex++, ref iLastError)) != IntPtr.Zero)
            {
                DeviceInfoGet(m_hDevicePedals, ref m_DevicePedalsInfo);

                if (m_DevicePedalsInfo.Type == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL)
                {
                    // The ID is checked only for PEDAL-type instances; a 6805 device of another
                    // type is released by the outer else branch.
                    if (m_DevicePedalsInfo.ProductId == 6805)
                    {
                        UtilLogger.Log("JalnerioDevice::PedalsEnumerate USB Adapter skipped.", false);
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
                    }
                    else
                    {
                        bRetPedals = true;
                        break;
                    }
                }
                else
                    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            }

            UtilLogger.Log("JalnerioDevice::PedalsEnumerate bDeviceFound=" + bRetPedals.ToString(), false);

            return bRetPedals;
        }

        /// <summary>
        /// Fills up to three slots with instances whose product ID is 6802, 6803 or 6805, in the
        /// order found and whatever their device type. Example: instances [wheel, 6803, pedal,
        /// 6802] give slot 0 = 6803 and slot 1 = 6802, with slot 2's flag false. Called from
        /// Enumerate, the ref parameter is m_IsDeviceUsbAdapterFound itself.
        /// </summary>
        private void UsbAdaptersEnumerate(ref bool[] IsDeviceUsbAdapterFound)
        {
            int iLastError = 0;
            int iIndex = 0;
            int iCompc = 0;

            // All three flags are cleared first, so slots from an earlier run don't read as found.
            for (int cnt = 0; cnt < 3; cnt++) IsDeviceUsbAdapterFound[cnt] = false;

            // Each probe goes into the current slot. A non-match is released and then overwritten
            // by the next probe, and the zero that ends the walk is stored in that same slot.
            while ((m_hDeviceUsbAdapter[iCompc] = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSEnumerateInstance(iIndex++, ref iLastError)) != IntPtr.Zero)
            {
                DeviceInfoGet(m_hDeviceUsbAdapter[iCompc], ref m_DeviceUsbAdapterInfo[iCompc]);
                if ((m_DeviceUsbAdapterInfo[iCompc].ProductId == 6802) || (m_DeviceUsbAdapterInfo[iCompc].ProductId == 6803) || (m_DeviceUsbAdapterInfo[iCompc].ProductId == 6805))
                {
                    IsDeviceUsbAdapterFound[iCompc] = true;
                    iCompc ++;
                    // After three matches the walk stops, so later instances aren't enumerated at
                    // all.
                    if (iCompc >= 3)
                               break;
                }
                else
                    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceUsbAdapter[iCompc]);
            }

            UtilLogger.Log("JalnerioDevice::UsbAdaptersEnumerate >>", false);
        }


        /// <summary>
        /// Resets all cached info to defaults and destroys the interfaces before releasing the
        /// device handles they were opened from. It then zeroes every pointer so the command
        /// methods' zero checks take effect. The found flags, cached Eufe versions and saved tuning
        /// data are left as they are; Enumerate recomputes the flags.
        /// </summary>
        public void Release()
        {
            m_DeviceWheelBaseInfo = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DevicePedalsInfo = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo[0] = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo[1] = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            m_DeviceUsbAdapterInfo[2] = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO();

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdWheel);
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdTuningMenu);
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdPedals);
            for (int cnt = 0; cnt < 3; cnt ++) WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSInterfaceDestroy(m_pCmdUsbAdapter[cnt]);
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceWheel);
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDevicePedals);
            for (int cnt = 0; cnt < 3; cnt++) WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceRelease(m_hDeviceUsbAdapter[cnt]);
            for (int cnt = 0; cnt < 3; cnt++) m_pCmdUsbAdapter[cnt] = IntPtr.Zero;

            m_pCmdPedals = IntPtr.Zero;
            m_pCmdWheel = IntPtr.Zero;
            m_pCmdTuningMenu = IntPtr.Zero;
            m_hDeviceWheel = IntPtr.Zero;
            m_hDevicePedals = IntPtr.Zero;
            for (int cnt = 0; cnt < 3; cnt++) m_hDeviceUsbAdapter[cnt] = IntPtr.Zero;
        }

        /// <summary>
        /// Opens the WHEEL and TUNING_MENU interfaces from m_hDeviceWheel. A failing query is only
        /// logged, and the tuning-menu query still runs after a failed wheel query.
        /// </summary>
        private void DeviceInterfaceQuery()
        {

            if (IntPtr.Zero == m_hDeviceWheel)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDeviceWheel", false);
                return;
            }

            int iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL, ref m_pCmdWheel);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
            {
                UtilLogger.Log("DeviceInterfaceQuery WHEEL failed! " + iRet.ToString(), false);
            }

            iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceWheel, (int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_INTERFACETYPE.TUNING_MENU, ref m_pCmdTuningMenu);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
            {
                UtilLogger.Log("DeviceInterfaceQuery TUNING_MENU failed! " + iRet.ToString(), false);
            }
        }

        /// <summary>
        /// Opens the WHEEL_PERIPHERAL interface on the pedal handle into m_pCmdPedals; a failure is
        /// only logged.
        /// </summary>
        private void DevicePedalsInterfaceQuery()
        {

            if (IntPtr.Zero == m_hDevicePedals)
            {
                UtilLogger.Log("DevicePedalsInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDevicePedals", false);
                return;
            }

            int iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDevicePedals, (int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdPedals);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
            {
                UtilLogger.Log("DevicePedalsInterfaceQuery PEDALS failed! " + iRet.ToString(), false);
            }
        }

        /// <summary>
        /// Opens a WHEEL_PERIPHERAL interface for each non-zero adapter handle into the matching
        /// m_pCmdUsbAdapter slot. Zero slots are logged and skipped, so the loop visits all three.
        /// </summary>
        private void DeviceUsbAdapterInterfaceQuery()
        {
            for (int cnt = 0; cnt < 3; cnt++)
            {
                if (IntPtr.Zero == m_hDeviceUsbAdapter[cnt])
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery WHEEL failed! IntPtr.Zero == m_hDeviceUsbAdapter[" + cnt.ToString() + "]", false);
                    continue;
                }

                int iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceQueryInterface(m_hDeviceUsbAdapter[cnt], (int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL, ref m_pCmdUsbAdapter[cnt]);
                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
                {
                    UtilLogger.Log("DeviceUsbAdapterInterfaceQuery PEDALS failed! " + iRet.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Reads a device's info from the SDK through native memory into the ref struct and logs
        /// it. It also remaps some wheel types, and on bases at or above CSDD replaces firmware
        /// versions with separately read values. Each of those reads retries up to three times with
        /// 50 ms pauses, so one call can block roughly 150 ms per uncached version. The caller's
        /// struct is updated in place, so passing m_DeviceWheelBaseInfo updates the cache directly.
        /// </summary>
        private void DeviceInfoGet(IntPtr hDevice, ref WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            IntPtr DeviceInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceInfo));
            // The struct's current value is copied into the native buffer first, so the SDK call
            // starts from the caller's contents rather than from uninitialised memory.
            Marshal.StructureToPtr(DeviceInfo, DeviceInfoPtr, true);
            try
            {
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceInfoGet(hDevice, DeviceInfoPtr);
                // If the SDK call or the copy-back throws, the exception is logged and DeviceInfo
                // keeps the value it came in with. The logging and remapping below still run on
                // that value.
                DeviceInfo = (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(DeviceInfoPtr, typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO));
            }
            catch (Exception exception)
            {
                UtilLogger.Log("JalnerioDevice::DeviceInfoGet failed! " + exception.ToString(), false);
            }

            String strFirmwareVersion;
            UtilLogger.Log("JalnerioDevice::DeviceInfoGet", false);
            UtilLogger.Log("Device Product ID: " + DeviceInfo.ProductId.ToString(), false);
            UtilLogger.Log("Device Name: " + DeviceInfo.Name?.ToString(), false);
            UtilLogger.Log("Device Type: " + DeviceInfo.Type.ToString(), false);
            strFirmwareVersion = String.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.FirmwareVersion.Major, DeviceInfo.FirmwareVersion.Minor, DeviceInfo.FirmwareVersion.Patch, DeviceInfo.FirmwareVersion.Revision, DeviceInfo.FirmwareVersion.Status);
            UtilLogger.Log("Firmware Version Wheel Base: " + strFirmwareVersion, false);

            // The wheel-specific fields are logged only for WHEEL-type devices.
            if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == DeviceInfo.Type)
            {
                UtilLogger.Log("Wheel Type: " + DeviceInfo.u.Wheel.WheelType.ToString(), false);
                UtilLogger.Log("Base Type: " + DeviceInfo.u.Wheel.BaseType.ToString(), false);
                UtilLogger.Log("Steering Wheel Type: " + DeviceInfo.u.Wheel.SteeringWheelType.ToString(), false);
                UtilLogger.Log("Pedal Type: " + DeviceInfo.u.Wheel.WheelBasePedalsType.ToString(), false);
                UtilLogger.Log("Shifter State: " + DeviceInfo.u.Wheel.WheelBaseShifterState.ToString(), false);

                String strFirmwareVersionWheelRim;
                String strFirmwareVersionWheelMotor;
                String strFirmwareVersionWheelWQR;
                strFirmwareVersionWheelRim = String.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Status);
                strFirmwareVersionWheelMotor = String.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Revision, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Status);
                strFirmwareVersionWheelWQR = String.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Status);
                UtilLogger.Log("Firmware Version Rim: " + strFirmwareVersionWheelRim, false);
                UtilLogger.Log("Firmware Version Motor Major: " + strFirmwareVersionWheelMotor, false);
                UtilLogger.Log("Firmware Version WQR: " + strFirmwareVersionWheelWQR, false);
                UtilLogger.Log("IsAPMConnected: " + DeviceInfo.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected.ToString(), false);
                UtilLogger.Log("ModuleType: " + DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType.ToString(), false);

                string strmodulefwversion;
                strmodulefwversion = String.Format("{0}.{1}.{2}.{3} Status:{4}", DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision, DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Status);
                UtilLogger.Log("FirmwareVersionRimModule: " + strmodulefwversion, false);               
            }

            // When the wheel type reads CSWV25 but the base type is something else, the wheel type
            // is rebuilt from the base type: PDD1 gives DD10, PDD2 gives DD20, GTDDPRO gives
            // GTDDPRO, CSLDD gives DDCSL, and any other base gives GENERIC. The properties that
            // test WheelType, such as HasSemanticVersioning and IsWheelBasePodiumDD, see the
            // remapped value. This test doesn't check the device type.
            if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == DeviceInfo.u.Wheel.WheelType)
            {
                if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSWV25 != DeviceInfo.u.Wheel.BaseType)
                {
                    if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1 == DeviceInfo.u.Wheel.BaseType)
                    {
                        DeviceInfo.u.Wheel.WheelType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10;
                    }
                    else if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2 == DeviceInfo.u.Wheel.BaseType)
                    {
                        DeviceInfo.u.Wheel.WheelType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20;
                    }
                    else if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.GTDDPRO == DeviceInfo.u.Wheel.BaseType)
                    {
                        DeviceInfo.u.Wheel.WheelType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO;
                    }
                    else if ((int)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSLDD == DeviceInfo.u.Wheel.BaseType)
                    {
                        DeviceInfo.u.Wheel.WheelType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL;
                    }
                    else
                    {
                        DeviceInfo.u.Wheel.WheelType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC;
                    }
                }
            }

            // The buffer is freed once the logging and remapping are done; nothing past this point
            // reads it.
            if (IntPtr.Zero != DeviceInfoPtr)
            {
                Marshal.FreeHGlobal(DeviceInfoPtr);
                DeviceInfoPtr = IntPtr.Zero;
            }

            // Eufe merging runs only when the base type is at or above CSDD in the enum's order,
            // the same test IsWheelBaseEufe makes.
            if (DeviceInfo.u.Wheel.BaseType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD)
            {
                // An all-zero cached QR version means it hasn't been read, so the device is asked.
                // Otherwise the cached value replaces the version the SDK reported.
                if ((0 == m_FSFirmwareVersionEufeQR.Major) && (0 == m_FSFirmwareVersionEufeQR.Minor) && (0 == m_FSFirmwareVersionEufeQR.Patch) && (0 == m_FSFirmwareVersionEufeQR.Revision))
                {
                    // Up to three attempts, sleeping 50 ms after each failure. If all three fail,
                    // the SDK-reported WQR version stays in DeviceInfo and the cache stays zero,
                    // so the next call tries again.
                    for (var i = 0; i < 3; i ++)
                    {
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeQR = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                        if (Util.EufeQrFirmwareVersionGet(ref FSFirmwareVersionEufeQR))
                        {
                            m_FSFirmwareVersionEufeQR = FSFirmwareVersionEufeQR;
                            DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = m_FSFirmwareVersionEufeQR;
                            UtilLogger.Log("Firmware Version Eufe WQR > " + String.Format("{0}.{1}.{2}.{3} Status:{4}", FSFirmwareVersionEufeQR.Major, FSFirmwareVersionEufeQR.Minor, FSFirmwareVersionEufeQR.Patch, FSFirmwareVersionEufeQR.Revision, FSFirmwareVersionEufeQR.Status), false);
                            break;
                        }
                        else
                        {
                            UtilLogger.Log("Firmware Version Eufe WQR retrying... ", false);
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                }
                else
                {
                    DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = m_FSFirmwareVersionEufeQR;
                    UtilLogger.Log("Firmware Version Eufe WQR >> " + String.Format("{0}.{1}.{2}.{3} Status:{4}", m_FSFirmwareVersionEufeQR.Major, m_FSFirmwareVersionEufeQR.Minor, m_FSFirmwareVersionEufeQR.Patch, m_FSFirmwareVersionEufeQR.Revision, m_FSFirmwareVersionEufeQR.Status), false);
                }

                bool bIgnoreSW = false;
                if ((DeviceInfo.u.Wheel.SteeringWheelType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major > 0) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor == 0) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch == 0) && (DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision == 0))
                    bIgnoreSW = true;

                if (!bIgnoreSW)
                {
                    // The device is asked only for a known rim type with nothing cached. The else
                    // branch runs when a version is cached, and also when the rim type is UNKNOWN
                    // or below. In that second case, with an empty cache, it writes an all-zero
                    // version into DeviceInfo.
                    if ((DeviceInfo.u.Wheel.SteeringWheelType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN) && (0 == m_FSFirmwareVersionEufeSteeringWheel.Major) && (0 == m_FSFirmwareVersionEufeSteeringWheel.Minor) && (0 == m_FSFirmwareVersionEufeSteeringWheel.Patch) && (0 == m_FSFirmwareVersionEufeSteeringWheel.Revision))
                    {
                        for (var i = 0; i < 3; i ++)
                        {
                            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeSteeringWheel = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                            if (Util.EufeSwFirmwareVersionGet(ref FSFirmwareVersionEufeSteeringWheel, false, false, false))
                            {
                                m_FSFirmwareVersionEufeSteeringWheel = FSFirmwareVersionEufeSteeringWheel;
                                DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = m_FSFirmwareVersionEufeSteeringWheel;
                                UtilLogger.Log("Firmware Version Eufe SW > " + String.Format("{0}.{1}.{2}.{3} Status:{4}", FSFirmwareVersionEufeSteeringWheel.Major, FSFirmwareVersionEufeSteeringWheel.Minor, FSFirmwareVersionEufeSteeringWheel.Patch, FSFirmwareVersionEufeSteeringWheel.Revision, FSFirmwareVersionEufeSteeringWheel.Status), false);
                                break;
                            }
                            else
                            {
                                UtilLogger.Log("Firmware Version Eufe SW retrying... ", false);
                                System.Threading.Thread.Sleep(50);
                            }
                        }
                    }
                    else
                    {
                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = m_FSFirmwareVersionEufeSteeringWheel;
                        UtilLogger.Log("Firmware Version Eufe SW >> " + String.Format("{0}.{1}.{2}.{3} Status:{4}", m_FSFirmwareVersionEufeSteeringWheel.Major, m_FSFirmwareVersionEufeSteeringWheel.Minor, m_FSFirmwareVersionEufeSteeringWheel.Patch, m_FSFirmwareVersionEufeSteeringWheel.Revision, m_FSFirmwareVersionEufeSteeringWheel.Status), false);
                    }
                }

                // The button-module version is merged only for PBMR and PBME modules, using the
                // same cache check and three-try loop as the versions above.
                if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType) || (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == DeviceInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType))
                {
                    if ((0 == m_FSFirmwareVersionEufeSWModule.Major) && (0 == m_FSFirmwareVersionEufeSWModule.Minor) && (0 == m_FSFirmwareVersionEufeSWModule.Patch) && (0 == m_FSFirmwareVersionEufeSWModule.Revision))
                    {
                        for (var i = 0; i < 3; i ++)
                        {
                            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeSWModule = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                            if (Util.EufeSwFirmwareVersionGet(ref FSFirmwareVersionEufeSWModule, true, false, false))
                            {
                                m_FSFirmwareVersionEufeSWModule = FSFirmwareVersionEufeSWModule;
                                m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = m_FSFirmwareVersionEufeSWModule;
                                UtilLogger.Log("Firmware Version Eufe SW EXT > " + String.Format("{0}.{1}.{2}.{3} Status:{4}", FSFirmwareVersionEufeSWModule.Major, FSFirmwareVersionEufeSWModule.Minor, FSFirmwareVersionEufeSWModule.Patch, FSFirmwareVersionEufeSWModule.Revision, FSFirmwareVersionEufeSWModule.Status), false);
                                return;
                            }
                            else
                            {
                                UtilLogger.Log("Firmware Version Eufe SW EXT retrying... ", false);
                                System.Threading.Thread.Sleep(50);
                            }
                        }
                    }
                    else
                    {
                        DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = m_FSFirmwareVersionEufeSWModule;
                        UtilLogger.Log("Firmware Version Eufe SW EXT > " + String.Format("{0}.{1}.{2}.{3} Status:{4}", m_FSFirmwareVersionEufeSWModule.Major, m_FSFirmwareVersionEufeSWModule.Minor, m_FSFirmwareVersionEufeSWModule.Patch, m_FSFirmwareVersionEufeSWModule.Revision, m_FSFirmwareVersionEufeSWModule.Status), false);
                    }
                }
            }
        }


        /// <summary>
        /// Reports whether the rim type or shifter state differs between the cached wheel info and
        /// a fresh read. On non-Eufe bases it also compares the rim, button-module and WQR firmware
        /// versions. On any change it re-reads the cache through DeviceInfoGet, so the next call
        /// compares against the new state. Returns false without touching the device when no wheel
        /// base was found.
        /// </summary>
        public bool HasWheelSettingsChanged()
        {
            bool bHasRimChange = false;
            bool bHasRimFirmwareVersionChange = false;
            bool bHasButtonModuleFirmwareVersionChange = false;
            bool bHasWqrFirmwareVersionChange = false;
            bool bHasChanged = false;
            
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO();
            
            if (!m_IsDeviceWheelBaseFound)
            {
                return false;
            }

            // A USB report is requested before reading when the wheel interface is open; the info
            // read below happens even when it isn't.
            if (IntPtr.Zero != m_pCmdWheel)
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelUsbReportTrigger(m_pCmdWheel, 0);

            // The fresh read goes into a local struct through its own native buffer and bypasses
            // DeviceInfoGet. It therefore carries the SDK's raw values, without remapping or
            // merged Eufe versions.
            IntPtr DeviceInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceInfo));
            Marshal.StructureToPtr(DeviceInfo, DeviceInfoPtr, true);

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSDeviceInfoGet(m_hDeviceWheel, DeviceInfoPtr);
            DeviceInfo = (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO)Marshal.PtrToStructure(DeviceInfoPtr, typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO));

            // The rim-type comparison runs for every base type.
            if (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType != DeviceInfo.u.Wheel.SteeringWheelType)
                bHasRimChange = true;

            // On Eufe bases DeviceInfoGet can replace the cached rim, module and WQR versions with
            // separately read values, so these aren't compared against this raw read.
            if (!IsWheelBaseEufe)
            {
                if (DeviceInfo.u.Wheel.SteeringWheelType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNINITIALIZED)
                {
                    if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Major
                      || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Minor
                      || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Patch
                      || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel.Revision)
                        bHasRimFirmwareVersionChange = true;
                }

                if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Major
                  || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Minor
                  || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Patch
                  || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule.Revision)
                    bHasButtonModuleFirmwareVersionChange = true;

                if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Major
                  || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Minor
                  || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Patch
                  || m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision != DeviceInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR.Revision)
                    bHasWqrFirmwareVersionChange = true;
            }

            bool bHasShifterModeChanged = false;


            // The shifter state is compared on every base type and logged when it changes.
            if (m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState != DeviceInfo.u.Wheel.WheelBaseShifterState)
            {
                UtilLogger.Log("Shifter State changed!", false);
                bHasShifterModeChanged = true;
            }
            

            if (IntPtr.Zero != DeviceInfoPtr)
            {
                Marshal.FreeHGlobal(DeviceInfoPtr);
                DeviceInfoPtr = IntPtr.Zero;
            }

            // Any single change is enough; for example a new rim type alone returns true and
            // triggers the cache re-read.
            bHasChanged = bHasRimChange || bHasRimFirmwareVersionChange || bHasButtonModuleFirmwareVersionChange || bHasWqrFirmwareVersionChange || bHasShifterModeChanged;
            if (bHasChanged)
            {
                UtilLogger.Log("JalnerioDevice::HasRimSettingsChanged HasRimChange:" + bHasRimChange.ToString() + ", HasRimFirmwareVersionChange:" + bHasRimFirmwareVersionChange.ToString() + ", HasButtonModuleFirmwareVersionChange:" + bHasButtonModuleFirmwareVersionChange.ToString(), false);

                // Re-reading through DeviceInfoGet reapplies remapping and Eufe merging to the
                // cache, which can involve retries and sleeps on Eufe bases.
                DeviceInfoGet(m_hDeviceWheel, ref m_DeviceWheelBaseInfo);
            }

            return bHasChanged;
        }

        /// <summary>
        /// Forwards a button-module detection refresh to the wheel interface. It needs a found
        /// wheel and an open interface; otherwise it only logs.
        /// </summary>
        public void WheelButtonModuleDetectionRefresh()
        {
            if (!m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelButtonModuleDetectionRefresh false == m_IsDeviceFound!", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelButtonModuleDetectionRefresh(m_pCmdWheel);
        }

        /// <summary>
        /// Puts the wheel base into bootloader mode through the wheel interface, under the same
        /// guard as WheelButtonModuleDetectionRefresh.
        /// </summary>
        public void WheelBaseBootloaderModeSet()
        {
            if (!m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseBootloaderModeSet false == m_IsDeviceFound!", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelBootloaderModeSet(m_pCmdWheel);
        }

        /// <summary>
        /// Mode is forwarded unchanged to the SDK. The CDC_MODE fields list codes 0 to 5, but no
        /// range check is made here.
        /// </summary>
        public void CDCModeSet(byte Mode)
        {
            if (!m_IsDeviceWheelBaseFound || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::CDCModeSet false == m_IsDeviceFound || m_pCmdWheel == IntPtr.Zero!", false);
                return;
            }
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelCDCModeSet(m_pCmdWheel, Mode);
        }

        /// <summary>
        /// Requests bootloader mode on the USB pedals through their peripheral interface; the found
        /// flag, handle and interface must all be set.
        /// </summary>
        public void PedalsUsbBootloaderModeSet()
        {
            if (!m_IsDevicePedalsViaUsbFound || m_hDevicePedals == IntPtr.Zero || m_pCmdPedals == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::PedalsUsbBootloaderModeSet false == m_IsDeviceFound || m_hDevicePedals == IntPtr.Zero!", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdPedals);
        }

        /// <summary>
        /// The same request for the adapter in slot index. The index isn't range-checked, so a
        /// value outside 0 to 2 throws IndexOutOfRangeException on the first array read.
        /// </summary>
        public void UsbAdapterBootloaderModeSet(int index)
        {
            if (!m_IsDeviceUsbAdapterFound[index] || m_hDeviceUsbAdapter[index] == IntPtr.Zero || m_pCmdUsbAdapter[index] == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::UsbAdapterBootloaderModeSet false == m_IsDeviceUsbAdapterFound || m_hDeviceUsbAdapter == IntPtr.Zero! || m_pCmdUsbAdapter == IntPtr.Zero [" + index.ToString() + "]", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelPeripheralBootloaderModeSet(m_pCmdUsbAdapter[index]);
        }

        /// <summary>
        /// Starts motor sensor calibration. Unlike the methods above, it checks only the interface
        /// pointer, not the found flag.
        /// </summary>
        public void WheelBaseMotorCalibrationStart()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseMotorCalibrationStart m_pCmdWheel == IntPtr.Zero!", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrate(m_pCmdWheel);
        }

        public void WheelBaseCenterCalibrate()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseCenterCalibration m_pCmdWheel == IntPtr.Zero!", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelCenterCalibrate(m_pCmdWheel);
        }

        /// <summary>
        /// Only two outcomes reach the SDK: gear -1 sends false, and any other gear up to 8 sends
        /// true. The gear number itself is only logged. Examples: -1 sends false, 3 sends true, and
        /// 9 is rejected by the guard.
        /// </summary>
        public void WheelBaseShifterCalibrate(int gear)
        {
            if (gear > 8 || m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelBaseShifterCalibrate gear > 8 || m_pCmdWheel == IntPtr.Zero!", false);
                return;
            }

            if(-1 == gear)
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, false);
            else
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelShifterCalibrate(m_pCmdWheel, true);
            UtilLogger.Log("WheelBaseShifterCalibrate gear=" + gear.ToString(), false);
        }

        /// <summary>
        /// Triggers a system report on the wheel interface; nothing is read back here.
        /// </summary>
        public void WheelDebugDataReportTrigger()
        {
            if (m_pCmdWheel == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelDebugDataReportTrigger m_pCmdWheel == IntPtr.Zero!", false);
                return;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelSystemReportTrigger(m_pCmdWheel);
        }

        /// <summary>
        /// Returns true whenever the interface is open, without examining the SDK call's result;
        /// false only means the interface was missing.
        /// </summary>
        public bool WheelMotorSensorCalibrationErase()
        {
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("FSCplCommandWheelConfig::MotorCalibrationErase m_pCmdWheel == IntPtr.Zero!", false);
                return false;
            }

            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrationErase(m_pCmdWheel);

            return true;
        }

        /// <summary>
        /// Captures the tuning menu so it can be restored later. It records whether setup mode is
        /// standard and whether auto setup is available, then selects user setups 1 to 5 in turn
        /// and reads each into m_TmData. Failed reads are logged and skipped, and
        /// m_IsTuningMenuSaved is set at the end even if every read failed.
        /// </summary>
        public void WheelTuningMenuDataSave()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningSave >>", false);

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningSave m_pCmdTuningMenu == IntPtr.Zero!", false);
                return;
            }

            int iValue = 0;
            bool bIsSetupModeStandard = true;
            // If the query fails, bIsSetupModeStandard keeps its true default, so
            // m_IsSimplifiedMode becomes 1 and Reload won't toggle the mode.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmIsSetupModeStandard(m_pCmdTuningMenu, ref bIsSetupModeStandard))
                UtilLogger.Log("JalnerioDevice::WheelTuningSave FSTmIsSetupModeStandard failed!", false);

            m_IsSimplifiedMode = bIsSetupModeStandard ? 1 : 0;
            // Any non-zero return counts as available; the value written into iValue isn't used.
            m_IsPrevAutoSetupAvailable = (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(m_pCmdTuningMenu, ref iValue) != 0);
            UtilLogger.Log("JalnerioDevice::WheelTuningSave prev AutoSetupAvailable:" + m_IsPrevAutoSetupAvailable.ToString(), false);
            IntPtr pWheelTuningMenuData = IntPtr.Zero;
            // One native buffer is reused for all five setups and freed after the loop.
            pWheelTuningMenuData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));

            for (var cnt = 1; cnt <= 5; cnt++)
            {
                // Each setup is selected with 10 ms pauses on both sides before its data is read,
                // so the loop takes at least 100 ms.
                System.Threading.Thread.Sleep(10);
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmUserSetupSet(m_pCmdTuningMenu, cnt);
                System.Threading.Thread.Sleep(10);
                // The buffer is reset to a default struct before each read, so a setup's read
                // doesn't start from the previous setup's bytes.
                Marshal.StructureToPtr(new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA(), pWheelTuningMenuData, true);

                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA tmd = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();
                var iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataReportRead(m_pCmdTuningMenu, pWheelTuningMenuData);
                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataSave FSTmDataReportRead failed! " + iRet.ToString(), false);
                    // A failed read keeps whatever m_TmData held for that setup: null on a first
                    // save, an older entry otherwise.
                    continue;
                }
                // This overload fills the existing tmd object in place; the object is then stored
                // at index cnt - 1, so setup 1 lands at index 0.
                Marshal.PtrToStructure(pWheelTuningMenuData, tmd);
                m_TmData[cnt - 1] = tmd;
            }

            if (IntPtr.Zero != pWheelTuningMenuData)
            {
                Marshal.FreeHGlobal(pWheelTuningMenuData);
                pWheelTuningMenuData = IntPtr.Zero;
            }
            m_IsTuningMenuSaved = true;
            UtilLogger.Log("JalnerioDevice::WheelTuningSave <<", false);
        }

        /// <summary>
        /// Writes the saved setups back to the wheel after a Save, and does nothing without a prior
        /// Save or an open tuning interface. When auto-setup availability has changed since the
        /// save, each setup's FFS and MPS values are remapped before writing. A non-standard saved
        /// setup mode gets one toggle at the end.
        /// </summary>
        public void WheelTuningMenuDataReload()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload >>", false);

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload m_pCmdTuningMenu == IntPtr.Zero!", false);
                return;
            }

            if (false == m_IsTuningMenuSaved)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload false == m_IsTuningMenuSaved!", false);
                return;
            }

            int iValue = 0;
            // Compared with m_IsPrevAutoSetupAvailable below; only a change between save and
            // reload matters, not the current value itself.
            bool bCurrAutoSetupAvailable = (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(m_pCmdTuningMenu, ref iValue) != 0);
            UtilLogger.Log("JalnerioDevice::WheelTuningSave curr AutoSetupAvailable:" + bCurrAutoSetupAvailable.ToString(), false);


            IntPtr pWheelTuningMenuData = IntPtr.Zero;
            pWheelTuningMenuData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA)));

            // Runs from setup 5 down to 1, so setup 1's data is written last; each write is
            // followed by a 10 ms pause.
            for (var cnt = 5; cnt >= 1; cnt--)
            {
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA tmd = m_TmData[cnt - 1];
                // A setup that was never read has no data to write.
                if (null == tmd)
                    continue;
                // The remap changes the object held in m_TmData, not a copy. Example: FFS 1
                // becomes 0 and 0 becomes 1; MPS 0 becomes 3, 1 becomes 0 and 3 becomes 1. Any
                // other value, such as MPS 2, is written unchanged.
                if (m_IsPrevAutoSetupAvailable != bCurrAutoSetupAvailable)
                {
                    // the motor sensor and position factor is relevant when auto setup switched between available/not available

                    // Ensure Flexible Force Setting System(FFS) value is persistent
                    if (1 == tmd.FFS)  // on flexible force setting system
                        tmd.FFS = 0; // disable effect
                    else if (0 == tmd.FFS) // off flexible force setting system
                        tmd.FFS = 1; // enable effect

                    // Ensure Motor Position Sensor value is persistent
                    if (0 == tmd.MPS)  // With magnet on center of motor shaft
                        tmd.MPS = 3; // Without magnet on center of motor shaft
                    else if (1 == tmd.MPS) // With magnet on edge of motor shaft
                        tmd.MPS = 0; // With magnet on center of motor shaft
                    else if (3 == tmd.MPS) // Without magnet on center of motor shaft
                        tmd.MPS = 1; // With magnet on edge of motor shaft
                }

                Marshal.StructureToPtr(tmd, pWheelTuningMenuData, true);

                // A failed write is logged and the remaining setups are still written.
                int iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataSet(m_pCmdTuningMenu, pWheelTuningMenuData);
                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
                {
                    UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload FSTmDataSet failed! " + iRet.ToString(), false);
                }
                System.Threading.Thread.Sleep(10);
            }

            if (IntPtr.Zero != pWheelTuningMenuData)
            {
                Marshal.FreeHGlobal(pWheelTuningMenuData);
                pWheelTuningMenuData = IntPtr.Zero;
            }

            // When m_IsSimplifiedMode is 0, one toggle is sent; the current mode isn't queried
            // first.
            if (0 == m_IsSimplifiedMode)
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmSetupModeToggle(m_pCmdTuningMenu);

            // With the flag cleared, a second Reload without a new Save logs and returns.
            m_IsTuningMenuSaved = false;
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuDataReload <<", false);
        }

        /// <summary>
        /// Asks the SDK to persist the current tuning-menu data, and only logs a failure. It
        /// doesn't depend on the saved flag or on the m_TmData contents.
        /// </summary>
        public void WheelTuningMenuSettingStore()
        {
            UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore", false);

            if (m_pCmdTuningMenu == IntPtr.Zero)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore m_pCmdTuningMenu == IntPtr.Zero!", false);
                return;
            }

            var iRet = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataSave(m_pCmdTuningMenu);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != iRet)
            {
                UtilLogger.Log("JalnerioDevice::WheelTuningMenuSettingStore FSTmDataSave failed! " + iRet.ToString(), false);
            }

            return;
        }

        /// <summary>
        /// Returns false when any firmware version that applies to the connected hardware still
        /// looks unread. It checks the base, motor, WQR, rim, button module and USB pedals in turn.
        /// The checks continue after a failure, so the log lists every missing version.
        /// </summary>
        public bool AllFirmwareVersionsAcquired()
        {
            bool bRet = true;

            if (IsWheelBaseConnected)
                if(FirmwareVersionWheelBase.Major == 0)
                { 
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBase", false);
                }

            // The motor check is skipped for the CSLE wheel type. Because
            // IsWheelBaseMotorFirmwareUpdateCapable is false at or above CSDD, Eufe bases never
            // reach it either.
            if (IsWheelBaseMotorFirmwareUpdateCapable)
                if (FirmwareVersionWheelBaseMotor.Major == 0 && m_DeviceWheelBaseInfo.u.Wheel.WheelType != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE)
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseMotor", false);
                }

            if (IsWheelBaseWQRFirmwareUpdateCapable)
                if(FirmwareVersionWheelBaseWQR.Major == 0 && FirmwareVersionWheelBaseWQR.Minor == 0 && FirmwareVersionWheelBaseWQR.Patch == 0 && FirmwareVersionWheelBaseWQR.Revision == 0)
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelBaseWQR", false);
                }

            if (IsWheelRimFirmwareUpdateCapable)
                if(FirmwareVersionWheelSteeringWheel.Major == 0 && FirmwareVersionWheelSteeringWheel.Minor == 0 && FirmwareVersionWheelSteeringWheel.Patch == 0 && FirmwareVersionWheelSteeringWheel.Revision == 0)
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelSteeringWheel", false);
                }

            if (IsWheelBaseButtonModuleUpdateCapable && IsWheelRimButtonModuleConnected)
            {
                if (FirmwareVersionWheelButtonModule.Major == 0 || 192 == FirmwareVersionWheelButtonModule.Major)
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! 0 == FirmwareVersionWheelButtonModule", false);
                }
            }

            // FirmwareVersionPedals yields a Major.Minor string such as 2.5. It is parsed with the
            // invariant culture so the dot reads as the decimal separator on any locale.
            if (IsPedalsConnectedViaUsb)
            {
                float f;
                if (!float.TryParse(FirmwareVersionPedals, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out f))
                {
                    bRet = false;
                    UtilLogger.Log("JalnerioDevice::AllFirmwareVersionsAcquired failed! TryParse FirmwareVersionPedals", false);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns true only if each component the connected hardware can update reports a current
        /// version. That includes the video rim when IsWheelRimVideoConnected is set, and each
        /// connected adapter slot. The checks go through the Is...Updated members, which read the
        /// cached info.
        /// </summary>
        public bool AllFirmwaresUpdated()
        {
            bool bRet = true;

            if (IsWheelBaseConnected)
                if (!IsFirmwareVersionWheelBaseUpdated)
                    bRet = false;

            if (IsWheelBaseMotorFirmwareUpdateCapable)
                if (!IsFirmwareVersionWheelBaseMotorUpdated)
                    bRet = false;

            if (IsWheelBaseWQRFirmwareUpdateCapable)
                if (!IsFirmwareVersionWheelBaseWQRUpdated)
                    bRet = false;

            if (IsWheelRimFirmwareUpdateCapable)
                if (!IsFirmwareVersionWheelRimUpdated)
                    bRet = false;

            if (IsWheelRimVideoConnected)
            {
                // For a video rim, the USB steering-wheel version from
                // m_FSFirmwareVersionEufeSteeringWheel must be current too. This call passes an
                // UNINITIALIZED base type and the PSWBENT rim type instead of the cached types.
                if (!UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.UNINITIALIZED, WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT, FirmwareVersionWheelSteeringWheelUsb, true))
                    bRet = false;
                if (!IsFirmwareVersionWheelRimVideoUpdated)
                    bRet = false;
            }

            if (IsWheelBaseButtonModuleUpdateCapable && IsWheelRimButtonModuleConnected)
                if (!IsFirmwareVersionWheelRimButtonModuleUpdated)
                    bRet = false;

            if (IsPedalsConnectedViaUsb)
                if (!IsFirmwareVersionPedalsUpdated)
                    bRet = false;

            // Stops at the first connected adapter that isn't updated, since one is enough to
            // return false.
            for (var i = 0; i < m_IsDeviceUsbAdapterFound.Length; i ++)
            {
                if (IsUsbAdapterConnected(i) && !IsFirmwareVersionUsbAdapterUpdated(i))
                {
                    bRet = false;
                    break;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns true when the wheel base or its motor is out of date and the SDK reports that
        /// auto setup isn't supported for the current wheel type, base type and base firmware.
        /// Returns false when both are current, when no wheel is found, or when auto setup is
        /// supported.
        /// </summary>
        public bool IsUpgradingFirmwareWithTMV2()
        {
            if (IsWheelBaseConnected)
            {
               if( ( !IsFirmwareVersionWheelBaseUpdated || !IsFirmwareVersionWheelBaseMotorUpdated ) )
               {
                    // Any value decrement firmware version processing must
                    // be identified by FSUtilIsWheelBaseAutoSetupSupported();
                    // the type and firmware version passed here must be the 
                    // connected device.
                    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseAutoSetupSupported(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.FirmwareVersion))
                    {
                        return false;
                    }
                    return true;
               }
            }
            return false;
        }

        /// <summary>
        /// Returns true for a connected PDD base with outdated base or motor firmware, where at
        /// least one of the two versions has a zero Revision.
        /// </summary>
        public bool IsPddUpgradingToSemanticVersioning()
        {
            // Currently PDD is using the only complex version processing comparison method.
            // So PDD is the important one to identify here.
            if (IsWheelBaseConnected && IsWheelBasePodiumDD)
            {
                if (!IsFirmwareVersionWheelBaseUpdated || !IsFirmwareVersionWheelBaseMotorUpdated)
                {
                    // In the TM Menu the Main MCU and the Motor MCU are the complex
                    // versioning when ALL revision are non-zero (e.g. 0002.002.035.1343).
                    // Simple versioning has a zero in the revision (e.g. 0002.002.014.0).
                    if ((FirmwareVersionWheelBase.Revision != 0) && (FirmwareVersionWheelBaseMotor.Revision != 0))
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the wheel's hardware extension flags. It returns 0 both when the wheel interface
        /// isn't open and when no flag is set.
        /// </summary>
        public uint HardwareExtFlagsGet()
        {
            UtilLogger.Log("FSDeviceSdk::HardwareExtFlagsGet", false);
            if (IntPtr.Zero == m_pCmdWheel)
            {
                UtilLogger.Log("FSDeviceSdk::HardwareExtFlagsGet failed! IntPtr.Zero", false);
                return 0;
            }

            return (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSWheelHardwareExtFlagsGet(m_pCmdWheel);
        }

        /// <summary>
        /// A target that matches neither update step reads nothing. A successful rim read updates
        /// both the cache and m_DeviceWheelBaseInfo, so FirmwareVersionWheelSteeringWheel reflects
        /// it; the video version goes only to m_FSFirmwareVersionEufeSWVideo. A failed read leaves
        /// the old values in place, and unlike DeviceInfoGet nothing is retried.
        /// </summary>
        public void EufeUsbSwVersionGet(int target = 0)
        {
            //Read SW data for selected target or all targets if target == 0
            if (target == 0 || (int)FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_UPDATE == target)
            {
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeSteeringWheel = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                if (Util.EufeSwFirmwareVersionGet(ref FSFirmwareVersionEufeSteeringWheel, false, false, true))
                {
                    m_FSFirmwareVersionEufeSteeringWheel = FSFirmwareVersionEufeSteeringWheel;
                    m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = FSFirmwareVersionEufeSteeringWheel;
                    UtilLogger.Log("Firmware Version Eufe SW > " + String.Format("{0}.{1}.{2}.{3} Status:{4}", FSFirmwareVersionEufeSteeringWheel.Major, FSFirmwareVersionEufeSteeringWheel.Minor, FSFirmwareVersionEufeSteeringWheel.Patch, FSFirmwareVersionEufeSteeringWheel.Revision, FSFirmwareVersionEufeSteeringWheel.Status), false);
                }
            }
            if (target == 0 || (int)FirmwareManager.FIRMWARE_UPDATE_STEP.USB_WHEEL_RIM_VIDEO_UPDATE == target)
            {
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FSFirmwareVersionEufeSW = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                if (Util.EufeSwFirmwareVersionGet(ref FSFirmwareVersionEufeSW, false, true, false))
                {
                    m_FSFirmwareVersionEufeSWVideo = FSFirmwareVersionEufeSW;
                    UtilLogger.Log("Firmware Version Eufe SW Video > " + String.Format("{0}.{1}.{2}.{3} Status:{4}", FSFirmwareVersionEufeSW.Major, FSFirmwareVersionEufeSW.Minor, FSFirmwareVersionEufeSW.Patch, FSFirmwareVersionEufeSW.Revision, FSFirmwareVersionEufeSW.Status), false);
                }
            }
        }



        public bool IsBrokenBMRFw()
        {
            if (IsWheelBaseConnected && (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.WHEEL == m_DeviceWheelBaseInfo.Type)
            {
                if (m_DeviceWheelBaseInfo.u.Wheel.BaseType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSLDD || m_DeviceWheelBaseInfo.u.Wheel.BaseType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.GTDDPRO)
                {
                    if (m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR)
                    {
                       if(FirmwareVersionWheelButtonModule.Major == 1 && FirmwareVersionWheelButtonModule.Minor == 0 &&
                           FirmwareVersionWheelButtonModule.Patch == 0 && FirmwareVersionWheelButtonModule.Revision == 6)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Zeroing the cache marks it unread, so the next DeviceInfoGet on an Eufe base asks the
        /// device again, with retries.
        /// </summary>
        public void EufeQrVersionRecheck()
        {
            m_FSFirmwareVersionEufeQR = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        }

        /// <summary>
        /// Same for the steering-wheel version cache, which EufeUsbSwVersionGet can also refill.
        /// </summary>
        public void EufeSwVersionRecheck()
        {
            m_FSFirmwareVersionEufeSteeringWheel = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        }

        /// <summary>
        /// Same for the button-module version cache.
        /// </summary>
        public void EufeSwExtVersionRecheck()
        {
            m_FSFirmwareVersionEufeSWModule = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        }

        public UInt32 SteeringWheelType
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType;
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBase
        {
            get
            {
                return m_DeviceWheelBaseInfo.FirmwareVersion;
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBaseMotor
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor;
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelBaseWQR
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR;
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheel
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel;
            }
        }

        /// <summary>
        /// Returns the separately read USB rim version rather than the one in the cached info; it
        /// is all zeros until read.
        /// </summary>
        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheelUsb
        {
            get
            {
                return m_FSFirmwareVersionEufeSteeringWheel;
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelSwVideo
        {
            get
            {
                return m_FSFirmwareVersionEufeSWVideo;
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelButtonModule
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule;
            }
        }

        /// <summary>
        /// Builds Major.Minor text, so Major 2 and Minor 5 give 2.5. Patch and Revision are
        /// dropped, and 0.0 is returned when no USB pedals were found.
        /// </summary>
        public String FirmwareVersionPedals
        {
            get
            {
                if (m_IsDevicePedalsViaUsbFound)
                {
                    return m_DevicePedalsInfo.FirmwareVersion.Major.ToString() + "." + m_DevicePedalsInfo.FirmwareVersion.Minor.ToString();
                }
                return "0.0";
            }
        }

        /// <summary>
        /// Major.Minor text for the adapter slot, or 0.0 when that slot holds no adapter.
        /// </summary>
        public String FirmwareVersionUsbAdapter(int index)
        {
            if (m_IsDeviceUsbAdapterFound[index])
            {
                return m_DeviceUsbAdapterInfo[index].FirmwareVersion.Major.ToString() + "." + m_DeviceUsbAdapterInfo[index].FirmwareVersion.Minor.ToString();
            }
            return "0.0";
        }

        /// <summary>
        /// Looks up the newest known version for the cached wheel and base types, so the remap in
        /// DeviceInfoGet decides which wheel type is looked up.
        /// </summary>
        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBase( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelBaseWQR(m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
            }
        }

        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRim(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel, IsSteeringWheelEufe);
            }
        }

        /// <summary>
        /// Has a public setter and nothing in this class assigns it, so it stays default until set
        /// from outside.
        /// </summary>
        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimVideo { get; set; }
        
        public WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionWheelRimButtonModule( m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
            }
        }

        public String LatestFirmwareVersionPedals
        {
            get
            {
                return UtilFirmwareVersion.LatestFirmwareVersionPedals( m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }

        /// <summary>
        /// Reads the slot's product ID without checking its found flag.
        /// </summary>
        public String LatestFirmwareVersionUsbAdapter(int index)
        {
            return UtilFirmwareVersion.LatestFirmwareVersionUsbAdapter( m_DeviceUsbAdapterInfo[index].ProductId);
        }

        /// <summary>
        /// Passes HasSemanticVersioning, so the wheel type's range decides how the versions are
        /// compared.
        /// </summary>
        public bool IsFirmwareVersionWheelBaseUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseUpdated( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.FirmwareVersion, HasSemanticVersioning);
            }
        }

        public bool IsFirmwareVersionWheelBaseMotorUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseMotorUpdated( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor, m_DeviceWheelBaseInfo.FirmwareVersion, HasSemanticVersioning);
            }
        }

        public bool IsFirmwareVersionWheelBaseWQRUpdated
        {
            get
            {
                // WQR is always semantic versioning except for PDD.
                // With PDD the WQR version is always displayed with all revisions as zero
                // which means the Fake Simple Version method is used to compare PDD.
                return UtilFirmwareVersion.IsFirmwareVersionWheelBaseWQRUpdated( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR, HasSemanticVersioning && !IsWheelBasePodiumDD);
            }
        }

        public bool IsFirmwareVersionWheelRimUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsFirmwareVersionWheelRimUpdated( m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel, IsSteeringWheelEufe);
            }
        }

        /// <summary>
        /// Compares the video version read by EufeUsbSwVersionGet with
        /// LatestFirmwareVersionWheelRimVideo, which stays default until it is set from outside.
        /// </summary>
        public bool IsFirmwareVersionWheelRimVideoUpdated
        {
            get
            {
                return UtilFirmwareVersion.IsLatestFirmwareVersion(m_FSFirmwareVersionEufeSWVideo, LatestFirmwareVersionWheelRimVideo, true, false);
            }
        }

        public bool IsFirmwareVersionWheelRimButtonModuleUpdated
        {
            get
            {
                // button module is not semantic version
                return UtilFirmwareVersion.IsFirmwareVersionWheelRimButtonModuleUpdated( m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule);
            }
        }

        public bool IsFirmwareVersionPedalsUpdated
        {
            get
            {
                // Pedals are not semantic version
                return UtilFirmwareVersion.IsFirmwareVersionPedalsUpdated(m_IsDevicePedalsViaUsbFound, LatestFirmwareVersionPedals, m_DevicePedalsInfo);
            }
        }

        public bool IsFirmwareVersionUsbAdapterUpdated(int index)
        {
            return UtilFirmwareVersion.IsFirmwareVersionUsbAdapterUpdated( m_DeviceUsbAdapterInfo[index].ProductId, LatestFirmwareVersionUsbAdapter(index), m_DeviceUsbAdapterInfo[index]);
        }

        /// <summary>
        /// Relies on the value order of FS_WHEEL_BASETYPE: CSDD and every base type with a higher
        /// value count as Eufe.
        /// </summary>
        public bool IsWheelBaseEufe
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.BaseType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD;
            }
        }

        public bool IsWheelBaseCSWV1
        {
            get
            {
                return ( (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == this.m_DeviceWheelBaseInfo.u.Wheel.WheelType) );
            }
        }

        /// <summary>
        /// Inclusive range test on the enum values, so any wheel type from DD10 up to DD10_PS4
        /// counts.
        /// </summary>
        public bool IsWheelBasePodiumDD
        {
            get
            {
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType < WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) || (m_DeviceWheelBaseInfo.u.Wheel.WheelType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4))
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsWheelBaseDD
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive( m_DeviceWheelBaseInfo.u.Wheel.WheelType, 0u);
            }
        }

        public bool IsWheelBaseButtonModuleUpdateCapable
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable( m_DeviceWheelBaseInfo.u.Wheel.WheelType);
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
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBasePlayStationCompatible( m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseFirmwareUpdateCapable
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseFirmwareUpdateCapable( m_DeviceWheelBaseInfo.u.Wheel.WheelType );
            }
        }

        /// <summary>
        /// Eufe bases return false before the SDK is asked. That drops the motor from
        /// AllFirmwareVersionsAcquired and AllFirmwaresUpdated and changes what
        /// PicWheelBaseMotorGet passes on.
        /// </summary>
        public bool IsWheelBaseMotorFirmwareUpdateCapable
        {
            get
            {
                // no lower motor FW than CSDD and GTDDPRO needed for EUFE
                if (m_DeviceWheelBaseInfo.u.Wheel.BaseType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD)
                    return false;

                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseMotorFirmwareUpdateCapable( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor.Major);
            }
        }

        public bool IsWheelBaseWQRFirmwareUpdateCapable
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseWQRFirmwareUpdateCapable( m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        public bool IsWheelBaseQRFirmwareUpdateAllowed
        {
            get
            {
                return UtilFirmwareVersion.IsQRUpdateAllowed( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType, m_DeviceWheelBaseInfo.FirmwareVersion);
            }
        }

        /// <summary>
        /// Any non-zero module type counts as connected.
        /// </summary>
        public bool IsWheelRimButtonModuleConnected
        {
            get
            {
                return 0 != m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType;
            }
        }

        public bool IsWheelRimButtonModuleCompatible
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelRimButtonModuleCompatible( m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsWheelRimFirmwareUpdateCapable
        {
            get
            {
                return (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelRimFirmwareUpdateCapable( m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType) );
            }
        }

        public bool IsWheelRimConnected
        {
            get
            {
                return UtilDevice.IsWheelRimConnected( m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsWheelRimVideoUpdateCapable
        {
            get
            {
                return (m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT);
            }
        }

        /// <summary>
        /// Has a public setter and is read by AllFirmwaresUpdated and PicWheelRimVideoGet; it is
        /// false until assigned.
        /// </summary>
        public bool IsWheelRimVideoConnected { get; set; }


        public bool IsWheelRimRumbleMotorsActive
        {
            get
            {
                return UtilDevice.IsWheelRimRumbleMotorsActive( m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsWheelRimXboxOneCompatible
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelRimXboxCompatible( m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        public bool IsWheelRimViaUsbUpdate
        {
            get
            {
                return UtilDevice.IsSteeringWheelUpdateViaUsb( m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType);
            }
        }

        /// <summary>
        /// Set only by Enumerate, from extension flag bit 3 and the rim type.
        /// </summary>
        public bool IsSteeringWheelEufe { get; private set; }

        /// <summary>
        /// Enum-order test: PBMR and every module type with a higher value count.
        /// </summary>
        public bool IsWheelModuleEufe
        {
            get
            {
                return m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR;
            }
        }

        public bool IsShifterModeHConnected
        {
            get
            {
                return UtilDevice.IsShifterModeHConnected( m_DeviceWheelBaseInfo.u.Wheel.WheelBaseShifterState);
            }
        }

        public bool IsPedalsConnected
        {
            get
            {
                return UtilDevice.IsPedalsConnected( m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
            }
        }

        public bool IsPedalsConnectedViaUsb
        {
            get
            {
                return m_IsDevicePedalsViaUsbFound;
            }
        }

        public bool IsUsbAdapterConnected(int index)
        {
            return m_IsDeviceUsbAdapterFound[index];
        }


        public bool HasWheelBaseMultipleTopLevelCollection
        {
            get
            {
                return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilHasWheelBaseMultipleTopLevelCollection( m_DeviceWheelBaseInfo.u.Wheel.WheelType);
            }
        }

        /// <summary>
        /// Inclusive range test on the cached, possibly remapped, wheel type; a type outside DD10
        /// to GENERIC returns false.
        /// </summary>
        public bool HasSemanticVersioning
        {
            get
            {
                if( (m_DeviceWheelBaseInfo.u.Wheel.WheelType < WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) ||
                    (m_DeviceWheelBaseInfo.u.Wheel.WheelType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC) )
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Tests the newest known base firmware for this wheel, not the installed version.
        /// </summary>
        public bool IsFirstUpdateToSemanticVersioning
        {
            get
            {
                return UtilFirmwareVersion.IsFirstSemanticVersionedFirmware(LatestFirmwareVersionWheelBase);
            }
        }

        /// <summary>
        /// Uses the same DD10 to DD10_PS4 range as IsWheelBasePodiumDD.
        /// </summary>
        public bool IsWheelBaseMotorCalibrationRequired
        {
            get
            {
                if ((m_DeviceWheelBaseInfo.u.Wheel.WheelType < WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) || (m_DeviceWheelBaseInfo.u.Wheel.WheelType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4))
                {
                    return false;
                }
                return true;
            }
        }

        public String WheelBaseProductNameGet()
        { 
            return UtilDevice.WheelBaseProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        /// <summary>
        /// Both flags go straight to UtilDevice along with the cached rim and module types.
        /// </summary>
        public String WheelRimProductNameGet(bool bModuleOnly = false, bool bSteeringWheelOnly = false)
        {
            return UtilDevice.WheelRimProductNameGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, bModuleOnly, bSteeringWheelOnly);
        }

        public String PedalsProductNameGet()
        {
            return UtilDevice.PedalsProductNameGet(m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }

        public String UsbAdapterProductNameGet(int index)
        {
            return UtilDevice.UsbAdapterProductNameGet(m_DeviceUsbAdapterInfo[index].ProductId);
        }

        /// <summary>
        /// Returns the slot's product ID without checking its found flag.
        /// </summary>
        public int UsbAdapterProductIdGet(int index)
        {
            return m_DeviceUsbAdapterInfo[index].ProductId;
        }

        public String PicWheelBaseGet()
        {
            return UtilDevice.PicWheelBaseGet( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
        }

        public String PicWheelBaseMotorGet()
        {
            // Passes IsWheelBaseMotorFirmwareUpdateCapable, which is false on Eufe bases.
            return UtilDevice.PicWheelBaseMotorGet( IsWheelBaseMotorFirmwareUpdateCapable, m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public String PicWheelRimGet(bool bButtonModuleIgnore = false)
        {
            // Passes the SDK's button-module compatibility for the cached rim type along with the
            // caller's ignore flag.
            return UtilDevice.PicWheelRimGet(m_DeviceWheelBaseInfo.u.Wheel.SteeringWheelType, m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType, IsWheelRimButtonModuleCompatible, bButtonModuleIgnore);
        }

        public String PicWheelRimModuleGet()
        {
            return UtilDevice.PicWheelRimModuleGet( m_DeviceWheelBaseInfo.u.Wheel.WheelExtInfo.SteeringWheelModuleType);
        }

        public String PicPedalsGet()
        {
            return UtilDevice.PicPedalsGet( m_IsDevicePedalsViaUsbFound, m_DeviceWheelBaseInfo.u.Wheel.WheelBasePedalsType, (uint)m_DevicePedalsInfo.u.Pedals.UsbPedalsType);
        }
        
        /// <summary>
        /// Goes through UsbAdapterProductIdGet, so the slot index isn't range-checked here either.
        /// </summary>
        public String PicUsbAdapterGet(int index)
        {
            return UtilDevice.PicUsbAdapterGet(UsbAdapterProductIdGet(index));
        }

        public String PicWQRGet()
        {
            return UtilDevice.PicWQRGet( m_DeviceWheelBaseInfo.u.Wheel.WheelType);
        }

        public String PicPs4ToPcWheelRimGet()
        { 
            return UtilDevice.PicPs4ToPcWheelRimGet( m_DeviceWheelBaseInfo.u.Wheel.WheelType, m_DeviceWheelBaseInfo.u.Wheel.BaseType);
        }

        /// <summary>
        /// gear is passed straight through, without the range check WheelBaseShifterCalibrate
        /// applies.
        /// </summary>
        public String PicShifterCalGet(int gear)
        {
            return UtilDevice.PicShifterCalGet(gear);
        }

        public String PicWheelRimVideoGet()
        {
            // Depends on IsWheelRimVideoConnected, which only changes when set from outside.
            return UtilDevice.PicWheelRimVideoGet(IsWheelRimVideoConnected);
        }
    }
}
