// STAND-IN: this file stands in for the vendor's device SDK, a native DLL and its .NET adapter
// (JalnerioSdkLibAdapter), which are not in the repo and cannot be had. It keeps the adapter's
// shape as the built files of FendaTor and RalvaTia call it, and does the work in
// memory: the devices it reports are simulated ones (see SimulatedDevices.cs).
//
// Which devices are attached is set ONLY by
//   - a test's own call:  SimulatedDevices.Attach(params SimulatedDevice[])  or
//                         SimulatedDevices.Attach("Type=WHEEL,WheelType=DD10,...;Type=PEDAL,...")
//   - or, when no test call was made, the environment variable JALNERIO_SDK_DEVICES (same text
//     format, read once at the first SDK call). Unset or empty: nothing is attached.
// The text format is described at the top of SimulatedDevices.cs.
//
// Error codes: FS_ERROR.SUCCESS (0) on success; otherwise one of the private ERROR_* values below.
namespace WelmeniaJalnerioSdkDll
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Threading;

    public static class JalnerioSdkLibAdapter
    {
        #region Constant groups

        public static class FS_ERROR
        {
            public const int SUCCESS = 0;
        }

        public static class FS_DEVICE_TYPE
        {
            public const uint WHEEL = 1;
            public const uint PEDAL = 2;
            public const uint SHIFTER = 3;
            public const uint HANDBRAKE = 4;
        }

        public static class FS_INTERFACETYPE
        {
            public const int WHEEL = 0;
            public const int LED_REVS_WHEEL_BASE = 1;
            public const int LED_REVS_WHEEL_STEERING_WHEEL = 2;
            public const int LED_FLAG_WHEEL_STEERING_WHEEL = 3;
            public const int LED_BUTTONS = 4;
            public const int LED_DISPLAY_SEVEN_SEGMENT = 5;
            public const int RUMBLE_WHEEL = 6;
            public const int RUMBLE_PEDALS = 7;
            public const int WHEEL_PERIPHERAL = 8;
            public const int TUNING_MENU = 9;
            public const int FORCE_FEEDBACK = 10;
            public const int FULL_FORCE = 11;
        }

        /// <summary>
        /// PWC..CSR is the range of old bases FendaTor refuses, so nothing it supports lies in
        /// between; DD10..DD10_PS4 are the Podium direct-drive bases (DD20 among them), DD10..GENERIC the semantic-version ones.
        /// </summary>
        public static class FS_WHEEL_TYPE
        {
            public const uint UNINITIALIZED = 0;
            public const uint UNKNOWN = 1;
            public const uint PWC = 2;
            public const uint CSR = 3;
            public const uint CSW = 4;
            public const uint CSWV2 = 5;
            public const uint CSWV25 = 6;
            public const uint CSLE = 7;
            public const uint CSLEPS4 = 8;
            public const uint DD10 = 9;
            public const uint DD20 = 10;
            public const uint DD10_PS4 = 11;
            public const uint DDCSL = 12;
            public const uint GTDDPRO = 13;
            public const uint GENERIC = 14;
            public const uint MAX = 15;
        }

        /// <summary>
        /// Every type from CSDD up is an EUFE base.
        /// </summary>
        public static class FS_WHEEL_BASETYPE
        {
            public const uint UNINITIALIZED = 0;
            public const uint CSWV25 = 1;
            public const uint PDD1 = 2;
            public const uint PDD1_PS4 = 3;
            public const uint PDD2 = 4;
            public const uint CSLDD = 5;
            public const uint GTDDPRO = 6;
            public const uint CSDD = 7;
            public const uint CSDDPLUS = 8;
        }

        /// <summary>
        /// A rim is connected when UNKNOWN &lt; type &lt; MAX; PSWBENT and above are EUFE rims.
        /// </summary>
        public static class FS_WHEEL_SWTYPE
        {
            public const uint UNINITIALIZED = 0;
            public const uint UNKNOWN = 1;
            public const uint CSWRBMW = 2;
            public const uint CSWRFORM = 3;
            public const uint CSWRPORSCHE = 4;
            public const uint CSWRUH = 5;
            public const uint CSWRUHX = 6;
            public const uint CSLRP1X = 7;
            public const uint CSLRP1PS4 = 8;
            public const uint CSLRMCL = 9;
            public const uint CSWRFORMV2 = 10;
            public const uint CSLRMCLV1_1 = 11;
            public const uint PHUB = 12;
            public const uint CSLRUH = 13;
            public const uint CSLRWRC = 14;
            public const uint DDRGT = 15;
            public const uint CSSWBMWV2 = 16;
            public const uint CSSWRS = 17;
            public const uint CSUHV2 = 18;
            public const uint CSSWF1ESV2 = 19;
            public const uint PSWBMW = 20;
            public const uint PSWBENT = 21;
            public const uint GTSWX = 22;
            public const uint CSSWPVGT = 23;
            public const uint MAX = 24;
        }

        /// <summary>
        /// byte, like WheelExtInfo.SteeringWheelModuleType (RalvaTia passes both to byte
        /// parameters); 0 means no module.
        /// </summary>
        public static class FS_WHEEL_SW_MODULETYPE
        {
            public const byte UNINITIALIZED = 0;
            public const byte PBME = 1;
            public const byte PBMR = 2;
        }

        public static class FS_PEDALSTYPE
        {
            public const uint UNKNOWN = 0;
            public const uint ANALOG = 1;
            public const uint CSPV3 = 2;
            public const uint CSLEPLC = 3;
            public const uint CSLPLCK = 4;
            public const uint CSLEP = 5;
            public const uint CSLEPV2 = 6;
            public const uint MAX = 7;
        }

        public static class FS_WHEEL_SETTING
        {
            public const int COMBINED_PEDALS = 0;
            public const int SHIFTER_PADDLES_TO_SHIFTER_SQ = 1;
            public const int LED_STRIPE_STEERING_WHEEL = 2;
            public const int LED_REVS_WHEEL_BASE = 3;
            public const int CSWV2_COMPATIBILITY = 4;
            public const int PS_TO_PC_MODE_AUTO_SWITCH = 5;
        }

        public static class FS_SHIFTERSTATE
        {
            public const uint MODE_HPATTERN = 1;
        }

        public static class FS_MPS_FUNCTION
        {
            public const int MODE_AUTO = 0;
            public const int MODE_ENCODER = 1;
            public const int MODE_CONSTANT = 2;
            public const int MODE_PULSE = 3;
        }

        /// <summary>
        /// The same numbering pagePedalsNoTm passes raw: 0 throttle, 1 brake, 2 clutch, 3 handbrake.
        /// </summary>
        public static class FS_PEDALSAXIS
        {
            public const int AXIS_ACCELERATOR = 0;
            public const int AXIS_BRAKE = 1;
            public const int AXIS_CLUTCH = 2;
            public const int AXIS_HANDBRAKE = 3;
        }

        public static class FS_PEDALSPOINT
        {
            public const int POINT_MIN = 0;
            public const int POINT_MAX = 1;
        }

        public static class PEDAL_AXIS
        {
            public const int GAS = 0;
            public const int BRAKE = 1;
            public const int CLUTCH = 2;
            public const int HANDBRAKE = 3;
        }

        public static class PEDAL_AXIS_POSITION
        {
            public const int MIN = 0;
            public const int MAX = 1;
        }

        public static class SW_P1X_TYPE
        {
            public const uint ORIGINAL = 0;
            public const uint ALCANTARA = 1;
        }

        public static class SW_P1PS4_TYPE
        {
            public const uint P1V2 = 0;
            public const uint P1V2BFE = 1;
            public const uint BMW = 2;
            public const uint ORIGINAL = 3;
        }

        #endregion

        #region Structures and callbacks

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_FIRMWARE_VERSION
        {
            public ushort Major;
            public ushort Minor;
            public ushort Patch;
            public ushort Revision;
            public ushort Status;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_WHEEL_EXT_INFO
        {
            public FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheel;
            public FS_FIRMWARE_VERSION FirmwareVersionWheelButtonModule;
            public FS_FIRMWARE_VERSION FirmwareVersionWheelBaseMotor;
            public FS_FIRMWARE_VERSION FirmwareVersionWheelBaseWQR;
            public byte SteeringWheelModuleType;
            public byte bSwAdvancedPaddleConnected;
            public byte bWheelBaseBoostKitConnected;
            public uint WheelBaseTorqueLevel;
            public uint WheelConfigExt;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_WHEEL_INFO
        {
            public uint WheelType;
            public uint BaseType;
            public uint SteeringWheelType;
            public uint WheelBasePedalsType;
            public uint WheelBaseShifterState;
            public FS_WHEEL_EXT_INFO WheelExtInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FS_PEDALS_INFO
        {
            public int UsbPedalsType;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct FS_DEVICE_INFO_UNION
        {
            [FieldOffset(0)] public FS_WHEEL_INFO Wheel;
            [FieldOffset(0)] public FS_PEDALS_INFO Pedals;
        }

        /// <summary>
        /// Marshals inline (the name is a fixed-size in-place string), so callers can round-trip it
        /// through unmanaged memory with StructureToPtr / PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct FS_DEVICE_INFO
        {
            public int Type;
            public ushort ProductId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Name;
            public FS_FIRMWARE_VERSION FirmwareVersion;
            public FS_DEVICE_INFO_UNION u;
        }

        /// <summary>
        /// A class, because the callers fill existing instances with Marshal.PtrToStructure.
        /// SEN is in tens of degrees.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class FS_WHEEL_TUNING_MENU_DATA
        {
            public byte UserSetupIndex;
            public byte SEN;
            public byte FF;
            public byte SHO;
            public byte BLI;
            public byte FFS;
            public byte DEA;
            public sbyte DRI;
            public byte FOR;
            public byte SPR;
            public byte DPR;
            public byte NDP;
            public byte NFR;
            public byte BRF;
            public byte BRG;
            public byte FEI;
            public byte MPS;
            public byte ACP;
            public byte INT;
            public byte NIN;
            public byte FUL;
            public byte ROT;
            public byte BIL;
        }

        public delegate void CallbackTmDataChanged();

        #endregion

        #region Error codes of the simulation

        private const int ERROR_INVALID_HANDLE = 1;
        private const int ERROR_INVALID_PARAMETER = 2;
        private const int ERROR_NOT_SUPPORTED = 3;
        private const int ERROR_NO_MORE_DEVICES = 4;
        // Returned by an Update change that left the state as it was: success, nobody notified.
        private const int UNCHANGED = -1;

        #endregion

        #region Device and interface handles

        public static IntPtr FSEnumerateInstance(int Index, ref int Error)
        {
            lock (SimulatedDevices.m_Lock)
            {
                SimulatedDevice[] attached = SimulatedDevices.AttachedGet();
                Error = (Index >= 0 && Index < attached.Length) ? FS_ERROR.SUCCESS : ERROR_NO_MORE_DEVICES;
                return FS_ERROR.SUCCESS == Error ? SimulatedDevices.HandleCreate(attached[Index], -1) : IntPtr.Zero;
            }
        }

        /// <summary>
        /// Opens the first attached device whose product ID is the "pid_xxxx" of the HID path.
        /// </summary>
        public static IntPtr FSEnumerateInstance2(string SymbolicLinkName, ref int Error)
        {
            int iPos = (SymbolicLinkName ?? string.Empty).ToLowerInvariant().IndexOf("pid_");
            ushort productId;
            if (iPos < 0 || SymbolicLinkName.Length < iPos + 8 ||
                !ushort.TryParse(SymbolicLinkName.Substring(iPos + 4, 4), System.Globalization.NumberStyles.HexNumber, null, out productId))
            {
                Error = ERROR_INVALID_PARAMETER;
                return IntPtr.Zero;
            }

            lock (SimulatedDevices.m_Lock)
            {
                SimulatedDevice device = Array.Find(SimulatedDevices.AttachedGet(), attached => attached.ProductId == productId);
                Error = null != device ? FS_ERROR.SUCCESS : ERROR_NO_MORE_DEVICES;
                return null != device ? SimulatedDevices.HandleCreate(device, -1) : IntPtr.Zero;
            }
        }

        public static int FSDeviceInfoGet(IntPtr hDevice, IntPtr pInfo)
        {
            SimulatedDevice device = Device(hDevice, -1);
            if (null == device || IntPtr.Zero == pInfo)
                return ERROR_INVALID_HANDLE;

            FS_DEVICE_INFO info = new FS_DEVICE_INFO();
            lock (SimulatedDevices.m_Lock)
            {
                info.Type = (int)device.Type;
                info.ProductId = device.ProductId;
                info.Name = device.Name;
                info.FirmwareVersion = device.FirmwareVersion;
                if (FS_DEVICE_TYPE.WHEEL == device.Type)
                {
                    info.u.Wheel.WheelType = device.WheelType;
                    info.u.Wheel.BaseType = device.BaseType;
                    info.u.Wheel.SteeringWheelType = device.SteeringWheelType;
                    info.u.Wheel.WheelBasePedalsType = device.WheelBasePedalsType;
                    info.u.Wheel.WheelBaseShifterState = device.WheelBaseShifterState;
                    info.u.Wheel.WheelExtInfo.FirmwareVersionWheelSteeringWheel = device.FirmwareVersionWheelSteeringWheel;
                    info.u.Wheel.WheelExtInfo.FirmwareVersionWheelButtonModule = device.FirmwareVersionWheelButtonModule;
                    info.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseMotor = device.FirmwareVersionWheelBaseMotor;
                    info.u.Wheel.WheelExtInfo.FirmwareVersionWheelBaseWQR = device.FirmwareVersionWheelBaseWQR;
                    info.u.Wheel.WheelExtInfo.SteeringWheelModuleType = device.SteeringWheelModuleType;
                    info.u.Wheel.WheelExtInfo.bSwAdvancedPaddleConnected = device.bSwAdvancedPaddleConnected;
                    info.u.Wheel.WheelExtInfo.bWheelBaseBoostKitConnected = device.bWheelBaseBoostKitConnected;
                    info.u.Wheel.WheelExtInfo.WheelBaseTorqueLevel = device.WheelBaseTorqueLevel;
                    info.u.Wheel.WheelExtInfo.WheelConfigExt = device.WheelConfigExt;
                }
                else
                {
                    info.u.Pedals.UsbPedalsType = device.UsbPedalsType;
                }
            }

            Marshal.StructureToPtr(info, pInfo, false);
            return FS_ERROR.SUCCESS;
        }

        /// <summary>
        /// A wheel base offers every interface, but the tuning menu only with several top-level
        /// collections, full force only when direct drive, the rim interfaces only with a rim on it.
        /// USB pedals offer the peripheral and pedal-rumble interfaces, USB shifter and handbrake
        /// the peripheral one.
        /// </summary>
        public static int FSDeviceQueryInterface(IntPtr hDevice, int InterfaceType, ref IntPtr pInterface)
        {
            pInterface = IntPtr.Zero;
            SimulatedDevice device = Device(hDevice, -1);
            if (null == device)
                return ERROR_INVALID_HANDLE;

            bool bSupported;
            if (FS_DEVICE_TYPE.WHEEL != device.Type)
            {
                bSupported = FS_INTERFACETYPE.WHEEL_PERIPHERAL == InterfaceType ||
                    (FS_DEVICE_TYPE.PEDAL == device.Type && FS_INTERFACETYPE.RUMBLE_PEDALS == InterfaceType);
            }
            else if (FS_INTERFACETYPE.TUNING_MENU == InterfaceType)
            {
                bSupported = FSUtilHasWheelBaseMultipleTopLevelCollection(device.WheelType);
            }
            else if (FS_INTERFACETYPE.FULL_FORCE == InterfaceType)
            {
                bSupported = FSUtilIsWheelBaseDirectDrive(device.WheelType, device.BaseType);
            }
            else if (InterfaceType >= FS_INTERFACETYPE.LED_REVS_WHEEL_STEERING_WHEEL && InterfaceType <= FS_INTERFACETYPE.RUMBLE_WHEEL)
            {
                bSupported = IsRimConnected(device);
            }
            else
            {
                bSupported = InterfaceType >= FS_INTERFACETYPE.WHEEL && InterfaceType <= FS_INTERFACETYPE.FULL_FORCE;
            }
            if (!bSupported)
                return ERROR_NOT_SUPPORTED;

            lock (SimulatedDevices.m_Lock)
            {
                pInterface = SimulatedDevices.HandleCreate(device, InterfaceType);
            }
            return FS_ERROR.SUCCESS;
        }

        public static int FSDeviceRelease(IntPtr hDevice)
        {
            lock (SimulatedDevices.m_Lock)
            {
                return SimulatedDevices.HandleDestroy(hDevice, true) ? FS_ERROR.SUCCESS : ERROR_INVALID_HANDLE;
            }
        }

        /// <summary>
        /// hEvent is a raw event handle, signalled whenever the device's state changes. A new
        /// subscription on the same device handle replaces the old one.
        /// </summary>
        public static int FSDeviceSettingsChangedSubscribe(IntPtr hDevice, IntPtr hEvent)
        {
            if (IntPtr.Zero == hEvent)
                return ERROR_INVALID_PARAMETER;

            EventWaitHandle signal = new EventWaitHandle(false, EventResetMode.AutoReset);
            Microsoft.Win32.SafeHandles.SafeWaitHandle own = signal.SafeWaitHandle;
            signal.SafeWaitHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(hEvent, false);
            own.Dispose();
            lock (SimulatedDevices.m_Lock)
            {
                if (null == SimulatedDevices.DeviceGet(hDevice, -1))
                    return ERROR_INVALID_HANDLE;

                SimulatedDevices.m_Handles[hDevice].SettingsChangedEvent = signal;
                return FS_ERROR.SUCCESS;
            }
        }

        public static int FSInterfaceDestroy(IntPtr pInterface)
        {
            lock (SimulatedDevices.m_Lock)
            {
                return SimulatedDevices.HandleDestroy(pInterface, false) ? FS_ERROR.SUCCESS : ERROR_INVALID_HANDLE;
            }
        }

        #endregion

        #region Wheel interface

        /// <summary>
        /// The paddle mode is the ACP of the current tuning-menu setup; needs a rim.
        /// </summary>
        public static int FSWheelAnalogueClutchPaddleModeGet(IntPtr pCmdWheel, ref int Mode)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (!IsRimConnected(device))
                return ERROR_NOT_SUPPORTED;

            Mode = device.TuningMenu[device.UserSetupIndex].ACP;
            return FS_ERROR.SUCCESS;
        }

        public static int FSWheelAngleGet(IntPtr pCmdWheel, ref int Angle)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;

            Angle = device.Angle;
            return FS_ERROR.SUCCESS;
        }

        /// <summary>
        /// Accepts 90 degrees up to the base's maximum rotation.
        /// </summary>
        public static int FSWheelAngleSet(IntPtr pCmdWheel, int Angle)
        {
            return Update(pCmdWheel, FS_INTERFACETYPE.WHEEL, false, device =>
                (Angle < 90 || Angle > FSUtilWheelBaseMaxRotationGet(device.WheelType)) ? ERROR_INVALID_PARAMETER : Set(ref device.Angle, Angle));
        }

        public static int FSWheelBootloaderModeSet(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelButtonModuleDetectionRefresh(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelCDCModeSet(IntPtr pCmdWheel, byte Mode)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelCenterCalibrate(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelClutchBitePointGet(IntPtr pCmdWheel, ref int ClutchBitePoint)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;

            ClutchBitePoint = device.ClutchBitePoint;
            return FS_ERROR.SUCCESS;
        }

        /// <summary>
        /// Accepts 0 to 100.
        /// </summary>
        public static int FSWheelClutchBitePointSet(IntPtr pCmdWheel, int ClutchBitePoint)
        {
            return Update(pCmdWheel, FS_INTERFACETYPE.WHEEL, false, device =>
                (ClutchBitePoint < 0 || ClutchBitePoint > 100) ? ERROR_INVALID_PARAMETER : Set(ref device.ClutchBitePoint, ClutchBitePoint));
        }

        /// <summary>
        /// Returns the flags themselves (0 for a bad handle); bit 0x8 marks an EUFE rim.
        /// </summary>
        public static int FSWheelHardwareExtFlagsGet(IntPtr pCmdWheel)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            return null == device ? 0 : device.HardwareExtFlags;
        }

        /// <summary>
        /// Takes a 64-byte output report on any interface of the device (the LED, rumble, force
        /// feedback and peripheral interfaces send their commands this way too).
        /// </summary>
        public static int FSWheelHidCommandSend(IntPtr pCmdWheel, IntPtr pReport)
        {
            if (IntPtr.Zero == pReport)
                return ERROR_INVALID_PARAMETER;

            return Command(pCmdWheel, SimulatedDevices.AnyInterface, null);
        }

        public static int FSWheelIsSettingEnabled(IntPtr pCmdWheel, int Setting, ref int IsEnabled)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (Setting < 0 || Setting >= device.Settings.Length)
                return ERROR_INVALID_PARAMETER;

            IsEnabled = device.Settings[Setting] ? 1 : 0;
            return FS_ERROR.SUCCESS;
        }

        public static int FSWheelSettingEnable(IntPtr pCmdWheel, int Setting, bool Enable)
        {
            return Update(pCmdWheel, FS_INTERFACETYPE.WHEEL, false, device =>
                (Setting < 0 || Setting >= device.Settings.Length) ? ERROR_INVALID_PARAMETER : Set(ref device.Settings[Setting], Enable));
        }

        /// <summary>
        /// Only direct-drive bases report a maximum torque (Nm).
        /// </summary>
        public static int FSWheelMaxTorqueGet(IntPtr pCmdWheel, ref float MaxTorque)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (!FSUtilIsWheelBaseDirectDrive(device.WheelType, device.BaseType))
                return ERROR_NOT_SUPPORTED;

            MaxTorque = device.MaxTorque;
            return FS_ERROR.SUCCESS;
        }

        public static int FSWheelMotorSensorCalibrate(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelMotorSensorCalibrationErase(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        /// <summary>
        /// Copies Size bytes of the stored mouse settings (zeros where nothing was stored).
        /// </summary>
        public static int FSWheelMouseSettingsGet(IntPtr pCmdWheel, IntPtr pBuffer, int Size)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (IntPtr.Zero == pBuffer || Size <= 0)
                return ERROR_INVALID_PARAMETER;

            byte[] settings = new byte[Size];
            lock (SimulatedDevices.m_Lock)
            {
                Array.Copy(device.MouseSettings ?? settings, settings, Math.Min(Size, (device.MouseSettings ?? settings).Length));
            }
            Marshal.Copy(settings, 0, pBuffer, Size);
            return FS_ERROR.SUCCESS;
        }

        public static int FSWheelMouseSettingsSet(IntPtr pCmdWheel, IntPtr pBuffer, int Size)
        {
            if (IntPtr.Zero == pBuffer || Size <= 0)
                return ERROR_INVALID_PARAMETER;

            byte[] settings = new byte[Size];
            Marshal.Copy(pBuffer, settings, 0, Size);
            return Update(pCmdWheel, FS_INTERFACETYPE.WHEEL, false, device =>
                BytesEqual(device.MouseSettings, settings) ? UNCHANGED : Set(ref device.MouseSettings, settings));
        }

        /// <summary>
        /// The function is the MPS of the current tuning-menu setup; needs a rim (or module) with
        /// a multi-position switch.
        /// </summary>
        public static int FSWheelMpsFunctionGet(IntPtr pCmdWheel, ref int Mode)
        {
            SimulatedDevice device = Device(pCmdWheel, FS_INTERFACETYPE.WHEEL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (!FSUtilHasWheelRimMultiPositionSwitch(device.SteeringWheelType, device.SteeringWheelModuleType))
                return ERROR_NOT_SUPPORTED;

            Mode = device.TuningMenu[device.UserSetupIndex].MPS;
            return FS_ERROR.SUCCESS;
        }

        public static int FSWheelOperationHoursCounterReportEnable(IntPtr pCmdWheel, bool Enable)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelOperationHoursCounterReportTrigger(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelShifterCalibrate(IntPtr pCmdWheel, bool Store)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        public static int FSWheelSystemReportTrigger(IntPtr pCmdWheel)
        {
            return Command(pCmdWheel, FS_INTERFACETYPE.WHEEL, null);
        }

        /// <summary>
        /// Taken on any interface of the device, as FSWheelHidCommandSend.
        /// </summary>
        public static int FSWheelUsbReportTrigger(IntPtr pCmdWheel, int Report)
        {
            return Command(pCmdWheel, SimulatedDevices.AnyInterface, null);
        }

        #endregion

        #region Peripheral interface (pedals on the base, USB pedals, shifter and handbrake)

        /// <summary>
        /// Axis 0 to 3, point 0 (min) or 1 (max).
        /// </summary>
        public static int FSWheelPeripheralAxisCalibrate(IntPtr pCmdPeripheral, int Axis, int Position)
        {
            if (Axis < 0 || Axis > 3 || Position < 0 || Position > 1)
                return ERROR_INVALID_PARAMETER;

            return Command(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL, null);
        }

        public static int FSWheelPeripheralBootloaderModeSet(IntPtr pCmdPeripheral)
        {
            return Command(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL, null);
        }

        public static int FSWheelPeripheralCalibrationModeSet(IntPtr pCmdPeripheral, bool Enable)
        {
            return Update(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL, false, device => Set(ref device.AutoCalibrationMode, Enable));
        }

        /// <summary>
        /// USB shifter only. 0x80 + n records position n (0 neutral, 1 reverse, 2..8 gears 1..7);
        /// 0x00 ends the run, and once all nine were recorded no calibration is required.
        /// </summary>
        public static int FSWheelPeripheralGearCalibrate(IntPtr pCmdPeripheral, byte Gear)
        {
            return Update(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL, false, device =>
            {
                if (FS_DEVICE_TYPE.SHIFTER != device.Type)
                    return ERROR_NOT_SUPPORTED;
                if (0 != Gear && (Gear < 0x80 || Gear >= 0x80 + device.GearCalibrated.Length))
                    return ERROR_INVALID_PARAMETER;

                if (0 != Gear)
                {
                    device.GearCalibrated[Gear - 0x80] = true;
                    return UNCHANGED;
                }
                bool bComplete = Array.IndexOf(device.GearCalibrated, false) < 0;
                Array.Clear(device.GearCalibrated, 0, device.GearCalibrated.Length);
                return bComplete ? Set(ref device.ShifterCalibrationRequired, false) : UNCHANGED;
            });
        }

        public static int FSWheelPeripheralIsAutoCalibrationMode(IntPtr pCmdPeripheral, ref bool IsAutoCalibration)
        {
            SimulatedDevice device = Device(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL);
            if (null == device)
                return ERROR_INVALID_HANDLE;

            IsAutoCalibration = device.AutoCalibrationMode;
            return FS_ERROR.SUCCESS;
        }

        public static int FSWheelPeripheralIsShifterCalibrationRequired(IntPtr pCmdPeripheral, ref bool IsRequired)
        {
            SimulatedDevice device = Device(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (FS_DEVICE_TYPE.SHIFTER != device.Type)
                return ERROR_NOT_SUPPORTED;

            IsRequired = device.ShifterCalibrationRequired;
            return FS_ERROR.SUCCESS;
        }

        /// <summary>
        /// A USB shifter reports its own mode, a wheel base the shifter plugged into it.
        /// </summary>
        public static int FSWheelPeripheralIsShifterModeH(IntPtr pCmdPeripheral, ref bool IsModeH)
        {
            SimulatedDevice device = Device(pCmdPeripheral, FS_INTERFACETYPE.WHEEL_PERIPHERAL);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (FS_DEVICE_TYPE.SHIFTER != device.Type && FS_DEVICE_TYPE.WHEEL != device.Type)
                return ERROR_NOT_SUPPORTED;

            IsModeH = FS_DEVICE_TYPE.SHIFTER == device.Type ? device.ShifterModeH : FS_SHIFTERSTATE.MODE_HPATTERN == device.WheelBaseShifterState;
            return FS_ERROR.SUCCESS;
        }

        #endregion

        #region Full force interface (sample playback)

        public static int FSFfSetSampleBufferSize(IntPtr pCmdFullForce, int Size)
        {
            if (Size <= 0)
                return ERROR_INVALID_PARAMETER;

            return Command(pCmdFullForce, FS_INTERFACETYPE.FULL_FORCE, null);
        }

        /// <summary>
        /// Queues Count samples, which the wheel plays in real time at SampleRate.
        /// </summary>
        public static int FSFfSamplePlayStart2(IntPtr pCmdFullForce, int Count, int SampleRate, float[] Samples)
        {
            if (Count <= 0 || SampleRate <= 0 || null == Samples || Samples.Length < Count)
                return ERROR_INVALID_PARAMETER;

            return Command(pCmdFullForce, FS_INTERFACETYPE.FULL_FORCE, device =>
            {
                FfDrain(device);
                device.FfSampleRate = SampleRate;
                device.FfSamplesBuffered += Count;
                device.FfPlaying = true;
            });
        }

        /// <summary>
        /// Returns the samples not yet played (0 for a bad handle).
        /// </summary>
        public static int FSFfGetBufferedSampleCount(IntPtr pCmdFullForce)
        {
            long buffered = 0;
            Command(pCmdFullForce, FS_INTERFACETYPE.FULL_FORCE, device =>
            {
                FfDrain(device);
                buffered = device.FfSamplesBuffered;
            });
            return (int)buffered;
        }

        public static int FSFfSamplePlayStop(IntPtr pCmdFullForce, bool Flush)
        {
            return Command(pCmdFullForce, FS_INTERFACETYPE.FULL_FORCE, device =>
            {
                FfDrain(device);
                device.FfSamplesBuffered = Flush ? 0 : device.FfSamplesBuffered;
                device.FfPlaying = false;
            });
        }

        private static void FfDrain(SimulatedDevice device)
        {
            DateTime now = DateTime.UtcNow;
            if (device.FfPlaying)
            {
                long played = (long)((now - device.m_FfClock).TotalSeconds * device.FfSampleRate);
                device.FfSamplesBuffered = Math.Max(0, device.FfSamplesBuffered - played);
            }
            device.m_FfClock = now;
        }

        #endregion

        #region Tuning menu interface (user setups 0 to 5)

        /// <summary>
        /// The callback is called whenever the device's tuning-menu data changes, until the
        /// interface is destroyed.
        /// </summary>
        public static int FSTmDataChangeEventSubscribe(IntPtr pCmdTuningMenu, CallbackTmDataChanged Callback)
        {
            lock (SimulatedDevices.m_Lock)
            {
                if (null == SimulatedDevices.DeviceGet(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU))
                    return ERROR_INVALID_HANDLE;

                SimulatedDevices.m_Handles[pCmdTuningMenu].TmDataChanged = Callback;
                return FS_ERROR.SUCCESS;
            }
        }

        /// <summary>
        /// Writes the current user setup's data.
        /// </summary>
        public static int FSTmDataReportRead(IntPtr pCmdTuningMenu, IntPtr pData)
        {
            SimulatedDevice device = Device(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU);
            if (null == device)
                return ERROR_INVALID_HANDLE;
            if (IntPtr.Zero == pData)
                return ERROR_INVALID_PARAMETER;

            lock (SimulatedDevices.m_Lock)
            {
                Marshal.StructureToPtr(device.TuningMenu[device.UserSetupIndex], pData, false);
            }
            return FS_ERROR.SUCCESS;
        }

        /// <summary>
        /// Stores the data in the user setup its UserSetupIndex names, which becomes the current one.
        /// </summary>
        public static int FSTmDataSet(IntPtr pCmdTuningMenu, IntPtr pData)
        {
            if (IntPtr.Zero == pData)
                return ERROR_INVALID_PARAMETER;

            FS_WHEEL_TUNING_MENU_DATA data = new FS_WHEEL_TUNING_MENU_DATA();
            Marshal.PtrToStructure(pData, data);
            return Update(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU, true, device =>
            {
                if (data.UserSetupIndex >= device.TuningMenu.Length)
                    return ERROR_INVALID_PARAMETER;
                if (device.UserSetupIndex == data.UserSetupIndex && BytesEqual(TmDataBytes(device.TuningMenu[data.UserSetupIndex]), TmDataBytes(data)))
                    return UNCHANGED;

                device.TuningMenu[data.UserSetupIndex] = data;
                device.UserSetupIndex = data.UserSetupIndex;
                return FS_ERROR.SUCCESS;
            });
        }

        public static int FSTmDataSave(IntPtr pCmdTuningMenu)
        {
            return Command(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU, null);
        }

        /// <summary>
        /// Puts the current user setup back to its defaults.
        /// </summary>
        public static int FSTmDataReset(IntPtr pCmdTuningMenu)
        {
            return Update(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU, true, device =>
            {
                FS_WHEEL_TUNING_MENU_DATA data = SimulatedDevices.TuningMenuDefaultGet(device, device.UserSetupIndex);
                return BytesEqual(TmDataBytes(device.TuningMenu[device.UserSetupIndex]), TmDataBytes(data)) ? UNCHANGED : Set(ref device.TuningMenu[device.UserSetupIndex], data);
            });
        }

        /// <summary>
        /// Non-zero when the base supports auto setup with its current firmware.
        /// </summary>
        public static int FSTmIsAutoSetupAvailable(IntPtr pCmdTuningMenu, ref int LastError)
        {
            SimulatedDevice device = Device(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU);
            LastError = null == device ? ERROR_INVALID_HANDLE : FS_ERROR.SUCCESS;
            return null != device && FSUtilIsWheelBaseAutoSetupSupported(device.WheelType, device.BaseType, device.FirmwareVersion) ? 1 : 0;
        }

        public static int FSTmIsSetupModeStandard(IntPtr pCmdTuningMenu, ref bool IsStandard)
        {
            SimulatedDevice device = Device(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU);
            if (null == device)
                return ERROR_INVALID_HANDLE;

            IsStandard = device.SetupModeStandard;
            return FS_ERROR.SUCCESS;
        }

        public static int FSTmSetupModeToggle(IntPtr pCmdTuningMenu)
        {
            return Update(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU, true, device => Set(ref device.SetupModeStandard, !device.SetupModeStandard));
        }

        public static int FSTmUserSetupSet(IntPtr pCmdTuningMenu, int Index)
        {
            return Update(pCmdTuningMenu, FS_INTERFACETYPE.TUNING_MENU, true, device =>
                (Index < 0 || Index >= device.TuningMenu.Length) ? ERROR_INVALID_PARAMETER : Set(ref device.UserSetupIndex, Index));
        }

        private static byte[] TmDataBytes(FS_WHEEL_TUNING_MENU_DATA data)
        {
            byte[] bytes = new byte[Marshal.SizeOf(typeof(FS_WHEEL_TUNING_MENU_DATA))];
            GCHandle pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(data, pinned.AddrOfPinnedObject(), false);
            pinned.Free();
            return bytes;
        }

        #endregion

        #region Helpers without a device (answers from the tables below)

        public static bool FSUtilHasPedalBrakeRumbleMotors(uint PedalsType) => PedalsHas(PedalsType, 'B');
        public static bool FSUtilHasPedalThrottleRumbleMotors(uint PedalsType) => PedalsHas(PedalsType, 'T');
        public static bool FSUtilIsPedalBrakeForceSupported(uint PedalsType) => PedalsHas(PedalsType, 'F');

        public static bool FSUtilHasWheelBaseModeCompV25(uint WheelType) => WheelBaseHas(WheelType, 'C');
        public static bool FSUtilHasWheelBaseMultipleTopLevelCollection(uint WheelType) => WheelBaseHas(WheelType, 'T');
        public static bool FSUtilHasWheelBaseRevLeds(uint WheelType) => WheelBaseHas(WheelType, 'V');
        public static bool FSUtilIsWheelBaseAutoSetupSupported(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION FirmwareVersion) => (WheelBaseHas(WheelType, 'A') || IsBaseTypeDirectDrive(BaseType)) && FirmwareVersion.Major >= 1;
        public static bool FSUtilIsWheelBaseButtonModuleFirmwareUpdateCapable(uint WheelType) => WheelBaseHas(WheelType, 'B');
        // A direct-drive base that reports itself as a CSLEPS4 / CSWV25 base (compatibility mode).
        public static bool FSUtilIsWheelBaseCompCSLEPS4(uint WheelType, uint BaseType) => FS_WHEEL_TYPE.CSLEPS4 == WheelType && IsBaseTypeDirectDrive(BaseType);
        public static bool FSUtilIsWheelBaseCompCSWV25(uint WheelType, uint BaseType) => FS_WHEEL_TYPE.CSWV25 == WheelType && IsBaseTypeDirectDrive(BaseType);
        // RalvaTia's UtilDevice passes the wheel type alone.
        public static bool FSUtilIsWheelBaseDirectDrive(uint WheelType, uint BaseType = 0) => WheelBaseHas(WheelType, 'D') || IsBaseTypeDirectDrive(BaseType);
        public static bool FSUtilIsWheelBaseFirmwareUpdateCapable(uint WheelType) => WheelBaseHas(WheelType, 'W');
        public static bool FSUtilIsWheelBaseFirmwareVersionSemantic(uint WheelType, uint DeviceType) => FS_DEVICE_TYPE.WHEEL == DeviceType && WheelBaseHas(WheelType, 'N');
        public static bool FSUtilIsWheelBaseModePlayStation(ushort WheelType) => WheelBaseHas(WheelType, 'S');
        // Only a motor that reports a firmware major can be updated.
        public static bool FSUtilIsWheelBaseMotorFirmwareUpdateCapable(uint WheelType, uint MotorFirmwareVersionMajor) => WheelBaseHas(WheelType, 'M') && 0 != MotorFirmwareVersionMajor;
        public static bool FSUtilIsWheelBasePlayStationCompatible(uint WheelType) => WheelBaseHas(WheelType, 'P');
        public static bool FSUtilIsWheelBaseWQRFirmwareUpdateCapable(uint WheelType) => WheelBaseHas(WheelType, 'Q');
        public static bool FSUtilIsWheelRimTopLevelCollection2Used(uint WheelType) => WheelBaseHas(WheelType, '2');

        public static int FSUtilWheelBaseMaxRotationGet(uint WheelType)
        {
            Tuple<string, int> entry;
            return s_WheelBases.TryGetValue(WheelType, out entry) ? entry.Item2 : 0;
        }

        public static bool FSUtilHasWheelRimAnalogJoystick(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'J');
        public static bool FSUtilHasWheelRimBuiltInAnalogPaddle(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'P');
        public static bool FSUtilHasWheelRimLedDisplay(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'D');
        public static bool FSUtilHasWheelRimLedFlag(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'F');
        public static bool FSUtilHasWheelRimMultiPositionSwitch(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'M');
        public static bool FSUtilHasWheelRimMultipleDPads(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, '2');
        public static bool FSUtilHasWheelRimOLED(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'O');
        public static bool FSUtilHasWheelRimRGBLedButtons(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'B');
        public static bool FSUtilHasWheelRimRevLeds(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'L');
        public static bool FSUtilHasWheelRimRevStripe(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'S');
        public static bool FSUtilHasWheelRimRotaryEncoder(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'E');
        public static bool FSUtilHasWheelRimRumbleMotors(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'U');
        public static bool FSUtilHasWheelRimThumbEncoder(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'T');
        public static bool FSUtilHasWheelRimToggleSwitch(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'G');
        public static bool FSUtilIsWheelRimButtonModuleCompatible(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'C');
        public static bool FSUtilIsWheelRimFirmwareUpdateCapable(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'W');
        public static bool FSUtilIsWheelRimRGBLedsSupported(uint SteeringWheelType, uint SteeringWheelModuleType) => RimHas(SteeringWheelType, SteeringWheelModuleType, 'R');
        public static bool FSUtilIsWheelRimXboxCompatible(uint SteeringWheelType) => RimHas(SteeringWheelType, 0, 'X');

        // Names are made from the type's constant name ("Unknown" for a value in no group).
        public static void FSUtilPedalsProductNameGet(uint PedalsType, ref string Name) => Name = "Pedals " + ConstantNameGet(typeof(FS_PEDALSTYPE), PedalsType);
        public static void FSUtilWheelBaseProductNameGet(uint WheelType, ref string Name) => Name = "Wheel Base " + ConstantNameGet(typeof(FS_WHEEL_TYPE), WheelType);
        public static void FSUtilWheelRimProductNameGet(uint SteeringWheelType, ref string Name, bool IsButtonModuleConnected) => Name = "Steering Wheel " + ConstantNameGet(typeof(FS_WHEEL_SWTYPE), SteeringWheelType) + (IsButtonModuleConnected ? " with Button Module" : string.Empty);

        #endregion

        #region Tables of the simulated SDK

        // Wheel base features by wheel type: T several top-level collections (tuning menu),
        // V rev LEDs, D direct drive, W firmware update, B button-module firmware update,
        // P PlayStation compatible, S PlayStation mode, M motor firmware update, Q quick-release
        // firmware update, 2 rim uses collection 2, C CSWV25 compatibility mode, A auto setup,
        // N semantic firmware versions; and the maximum rotation in degrees.
        private static readonly Dictionary<uint, Tuple<string, int>> s_WheelBases = new Dictionary<uint, Tuple<string, int>>
        {
            { FS_WHEEL_TYPE.PWC, Tuple.Create("", 900) },
            { FS_WHEEL_TYPE.CSR, Tuple.Create("", 900) },
            { FS_WHEEL_TYPE.CSW, Tuple.Create("VW", 900) },
            { FS_WHEEL_TYPE.CSWV2, Tuple.Create("VW", 900) },
            { FS_WHEEL_TYPE.CSWV25, Tuple.Create("TVWM", 900) },
            { FS_WHEEL_TYPE.CSLE, Tuple.Create("TWM", 1080) },
            { FS_WHEEL_TYPE.CSLEPS4, Tuple.Create("TWPS", 1080) },
            { FS_WHEEL_TYPE.DD10, Tuple.Create("TDWBMQ2CAN", 2520) },
            { FS_WHEEL_TYPE.DD10_PS4, Tuple.Create("TDWBMQ2CANPS", 2520) },
            { FS_WHEEL_TYPE.DD20, Tuple.Create("TDWBMQ2CAN", 2520) },
            { FS_WHEEL_TYPE.DDCSL, Tuple.Create("TDWBQ2CAN", 2520) },
            { FS_WHEEL_TYPE.GTDDPRO, Tuple.Create("TDWBQ2CANP", 2520) },
            { FS_WHEEL_TYPE.GENERIC, Tuple.Create("TWBQ2AN", 2520) },
        };

        // Rim features by rim type: J analog joystick, P built-in analog paddles, D LED display,
        // F LED flag, M multi-position switch, 2 several D-pads, O OLED, B RGB LED buttons,
        // L rev LEDs, S rev stripe, E rotary encoders, U rumble motors, T thumb encoder,
        // G toggle switch, C button-module compatible, X Xbox compatible, W firmware update,
        // R RGB LEDs supported.
        private static readonly Dictionary<uint, string> s_Rims = new Dictionary<uint, string>
        {
            { FS_WHEEL_SWTYPE.CSWRBMW, "DLW" },
            { FS_WHEEL_SWTYPE.CSWRFORM, "DLSUW" },
            { FS_WHEEL_SWTYPE.CSWRPORSCHE, "DLW" },
            { FS_WHEEL_SWTYPE.CSWRUH, "CW" },
            { FS_WHEEL_SWTYPE.CSWRUHX, "CXW" },
            { FS_WHEEL_SWTYPE.CSLRP1X, "XW" },
            { FS_WHEEL_SWTYPE.CSLRP1PS4, "W" },
            { FS_WHEEL_SWTYPE.CSLRMCL, "DLMEPW" },
            { FS_WHEEL_SWTYPE.CSWRFORMV2, "DLSUMTPW" },
            { FS_WHEEL_SWTYPE.CSLRMCLV1_1, "DLMEPW" },
            { FS_WHEEL_SWTYPE.PHUB, "CW" },
            { FS_WHEEL_SWTYPE.CSLRUH, "CW" },
            { FS_WHEEL_SWTYPE.CSLRWRC, "DLMEW" },
            { FS_WHEEL_SWTYPE.DDRGT, "OLMEPBRW" },
            { FS_WHEEL_SWTYPE.CSSWBMWV2, "DLBRW" },
            { FS_WHEEL_SWTYPE.CSSWRS, "DLMEPW" },
            { FS_WHEEL_SWTYPE.CSUHV2, "CPW" },
            { FS_WHEEL_SWTYPE.CSSWF1ESV2, "DLMEPTW" },
            { FS_WHEEL_SWTYPE.PSWBMW, "OLBRMEPW" },
            { FS_WHEEL_SWTYPE.PSWBENT, "OLBRMEPW" },
            { FS_WHEEL_SWTYPE.GTSWX, "LXW" },
            { FS_WHEEL_SWTYPE.CSSWPVGT, "DLMEPJ2W" },
        };

        // What a button module adds to the rim it sits on (same letters).
        private static readonly Dictionary<uint, string> s_Modules = new Dictionary<uint, string>
        {
            { FS_WHEEL_SW_MODULETYPE.PBME, "DLMEG" },
            { FS_WHEEL_SW_MODULETYPE.PBMR, "OLMEGBR" },
        };

        // Pedal features by pedal type: B brake rumble motor, T throttle rumble motor, F brake
        // force (load cell).
        private static readonly Dictionary<uint, string> s_Pedals = new Dictionary<uint, string>
        {
            { FS_PEDALSTYPE.ANALOG, "" },
            { FS_PEDALSTYPE.CSPV3, "BTF" },
            { FS_PEDALSTYPE.CSLEPLC, "F" },
            { FS_PEDALSTYPE.CSLPLCK, "F" },
            { FS_PEDALSTYPE.CSLEP, "" },
            { FS_PEDALSTYPE.CSLEPV2, "BT" },
        };

        private static bool WheelBaseHas(uint WheelType, char Feature)
        {
            Tuple<string, int> entry;
            return s_WheelBases.TryGetValue(WheelType, out entry) && entry.Item1.IndexOf(Feature) >= 0;
        }

        private static bool IsBaseTypeDirectDrive(uint BaseType)
        {
            return BaseType >= FS_WHEEL_BASETYPE.PDD1 && BaseType <= FS_WHEEL_BASETYPE.CSDDPLUS;
        }

        private static bool RimHas(uint SteeringWheelType, uint SteeringWheelModuleType, char Feature)
        {
            string features;
            if (!s_Rims.TryGetValue(SteeringWheelType, out features))
            {
                return false;
            }
            if (features.IndexOf(Feature) >= 0)
            {
                return true;
            }
            return s_Modules.TryGetValue(SteeringWheelModuleType, out features) && features.IndexOf(Feature) >= 0;
        }

        private static bool PedalsHas(uint PedalsType, char Feature)
        {
            string features;
            return s_Pedals.TryGetValue(PedalsType, out features) && features.IndexOf(Feature) >= 0;
        }

        private static bool IsRimConnected(SimulatedDevice device)
        {
            return device.SteeringWheelType > FS_WHEEL_SWTYPE.UNKNOWN && device.SteeringWheelType < FS_WHEEL_SWTYPE.MAX;
        }

        internal static string ConstantNameGet(Type Group, uint Value)
        {
            foreach (System.Reflection.FieldInfo field in Group.GetFields())
            {
                if (Convert.ToUInt32(field.GetValue(null)) == Value)
                {
                    return field.Name;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// The attached device behind a handle of the given kind (-1: device handle), else null.
        /// </summary>
        private static SimulatedDevice Device(IntPtr Handle, int InterfaceType)
        {
            lock (SimulatedDevices.m_Lock)
            {
                return SimulatedDevices.DeviceGet(Handle, InterfaceType);
            }
        }

        /// <summary>
        /// Applies Change to the device behind the handle under the lock. Change returns
        /// FS_ERROR.SUCCESS when it changed the state, UNCHANGED, or an error code; a change
        /// signals the device's settings-changed events (and tuning-menu callbacks).
        /// </summary>
        private static int Update(IntPtr Handle, int InterfaceType, bool IsTuningMenu, Func<SimulatedDevice, int> Change)
        {
            SimulatedDevice device;
            int iRet;
            lock (SimulatedDevices.m_Lock)
            {
                device = SimulatedDevices.DeviceGet(Handle, InterfaceType);
                if (null == device)
                    return ERROR_INVALID_HANDLE;

                iRet = Change(device);
            }

            if (FS_ERROR.SUCCESS == iRet)
                SimulatedDevices.Notify(device, IsTuningMenu);
            return UNCHANGED == iRet ? FS_ERROR.SUCCESS : iRet;
        }

        /// <summary>
        /// A command: its effect (if any) applied; it notifies nobody.
        /// </summary>
        private static int Command(IntPtr Handle, int InterfaceType, Action<SimulatedDevice> Effect)
        {
            return Update(Handle, InterfaceType, false, device =>
            {
                Effect?.Invoke(device);
                return UNCHANGED;
            });
        }

        private static int Set<T>(ref T Field, T Value)
        {
            if (EqualityComparer<T>.Default.Equals(Field, Value))
                return UNCHANGED;

            Field = Value;
            return FS_ERROR.SUCCESS;
        }

        private static bool BytesEqual(byte[] First, byte[] Second)
        {
            return null != First && null != Second && ((IStructuralEquatable)First).Equals(Second, StructuralComparisons.StructuralEqualityComparer);
        }

        #endregion
    }
}
