// STAND-IN: part of the stand-in for the vendor's device SDK (native DLL plus .NET adapter, not to
// be had; see JalnerioSdkLibAdapter.cs). This file holds the simulated devices the SDK reports.
//
// Choosing the attached devices (nothing else changes the set):
//   1. A test's own call:
//        SimulatedDevices.Attach(new SimulatedDevice { Type = FS_DEVICE_TYPE.WHEEL, ... }, ...);
//        SimulatedDevices.Attach("Type=WHEEL,WheelType=DD10,...;Type=PEDAL,...");
//        SimulatedDevices.Attach();   // nothing attached
//      Each call replaces the whole set; handles of devices no longer attached stop working.
//   2. Without such a call: the environment variable JALNERIO_SDK_DEVICES, read once at the first
//      SDK call, in the same text format. Unset or empty: nothing is attached.
//
// Text format: devices separated by ';', each a list of Field=Value separated by ','. Field is a
// public field of SimulatedDevice of a simple type (name case-insensitive). Values:
//   - Type, WheelType, BaseType, SteeringWheelType, SteeringWheelModuleType, WheelBasePedalsType,
//     UsbPedalsType, WheelBaseShifterState: the constant name from the matching
//     JalnerioSdkLibAdapter group (FS_DEVICE_TYPE, FS_WHEEL_TYPE, FS_WHEEL_BASETYPE,
//     FS_WHEEL_SWTYPE, FS_WHEEL_SW_MODULETYPE, FS_PEDALSTYPE, FS_SHIFTERSTATE) or a number;
//   - numbers: decimal, or hexadecimal with 0x; firmware versions: Major.Minor.Patch.Revision
//     with an optional .Status; bools: true/false.
//   Example:
//     Type=WHEEL,ProductId=0x0020,WheelType=DDCSL,BaseType=CSLDD,FirmwareVersion=1.2.3.4,
//     SteeringWheelType=CSLRMCL,FirmwareVersionWheelSteeringWheel=1.0.0.0,WheelBasePedalsType=CSLEPV2,
//     WheelBaseShifterState=MODE_HPATTERN,MaxTorque=5;Type=PEDAL,UsbPedalsType=CSPV3,
//     FirmwareVersion=1.5.0.0;Type=SHIFTER,ShifterCalibrationRequired=true;Type=HANDBRAKE
// Defaults for fields left out: ProductId by Type (WHEEL 0x0020, PEDAL 0x1A95, SHIFTER 0x1A92,
// HANDBRAKE 0x1A93); Name from the SDK's product-name helpers; Angle = the base's maximum
// rotation; tuning-menu user setups 0..5 with SEN = maximum rotation / 10, FF = 100, the rest 0.
//
// FSEnumerateInstance(i) opens the i-th attached device; FSEnumerateInstance2(path) the first one
// whose ProductId is the path's "pid_xxxx". The fields below the identity part hold the state the
// SDK calls write and read.
namespace WelmeniaJalnerioSdkDll
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

    public sealed class SimulatedDevice
    {
        #region What the device reports (FS_DEVICE_INFO and the getters)

        public uint Type;
        public ushort ProductId;
        public string Name;
        public FS_FIRMWARE_VERSION FirmwareVersion;
        public uint WheelType;
        public uint BaseType;
        public uint SteeringWheelType;
        public uint WheelBasePedalsType;
        public uint WheelBaseShifterState;
        public byte SteeringWheelModuleType;
        public FS_FIRMWARE_VERSION FirmwareVersionWheelSteeringWheel;
        public FS_FIRMWARE_VERSION FirmwareVersionWheelButtonModule;
        public FS_FIRMWARE_VERSION FirmwareVersionWheelBaseMotor;
        public FS_FIRMWARE_VERSION FirmwareVersionWheelBaseWQR;
        public byte bSwAdvancedPaddleConnected;
        public byte bWheelBaseBoostKitConnected;
        public uint WheelBaseTorqueLevel;
        public uint WheelConfigExt;
        public int HardwareExtFlags;
        public float MaxTorque;
        public int UsbPedalsType;
        public bool ShifterModeH = true;
        public bool ShifterCalibrationRequired;

        #endregion

        #region State the SDK calls write

        public int Angle;
        public int ClutchBitePoint;
        /// <summary>Indexed by FS_WHEEL_SETTING.</summary>
        public bool[] Settings = new bool[6];
        public bool AutoCalibrationMode = true;
        /// <summary>Positions recorded by FSWheelPeripheralGearCalibrate in the current run.</summary>
        public bool[] GearCalibrated = new bool[9];
        public byte[] MouseSettings;
        public bool SetupModeStandard = true;
        public int UserSetupIndex = 1;
        public FS_WHEEL_TUNING_MENU_DATA[] TuningMenu = new FS_WHEEL_TUNING_MENU_DATA[6];
        public int FfSampleRate;
        public long FfSamplesBuffered;
        public bool FfPlaying;
        internal DateTime m_FfClock;

        #endregion
    }

    public static class SimulatedDevices
    {
        public const string EnvironmentVariable = "JALNERIO_SDK_DEVICES";

        internal static readonly object m_Lock = new object();
        internal static readonly Dictionary<IntPtr, SdkHandle> m_Handles = new Dictionary<IntPtr, SdkHandle>();
        private static SimulatedDevice[] m_Attached;
        private static long m_NextHandle = 0x1000;

        private static readonly Dictionary<string, Type> m_FieldGroups = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "Type", typeof(FS_DEVICE_TYPE) },
            { "WheelType", typeof(FS_WHEEL_TYPE) },
            { "BaseType", typeof(FS_WHEEL_BASETYPE) },
            { "SteeringWheelType", typeof(FS_WHEEL_SWTYPE) },
            { "SteeringWheelModuleType", typeof(FS_WHEEL_SW_MODULETYPE) },
            { "WheelBasePedalsType", typeof(FS_PEDALSTYPE) },
            { "UsbPedalsType", typeof(FS_PEDALSTYPE) },
            { "WheelBaseShifterState", typeof(FS_SHIFTERSTATE) },
        };

        internal sealed class SdkHandle
        {
            public SimulatedDevice Device;
            public int InterfaceType;   // -1: a device handle
            public EventWaitHandle SettingsChangedEvent;
            public CallbackTmDataChanged TmDataChanged;
        }

        #region Public interface for tests

        /// <summary>
        /// Replaces the attached devices by these (none: nothing attached). Fields left at their
        /// defaults get the defaults described at the top of this file.
        /// </summary>
        public static void Attach(params SimulatedDevice[] Devices)
        {
            lock (m_Lock)
            {
                foreach (SimulatedDevice device in Devices)
                {
                    DefaultsSet(device);
                }
                m_Attached = (SimulatedDevice[])Devices.Clone();
            }
        }

        /// <summary>
        /// Replaces the attached devices by the ones the text describes (format at the top).
        /// </summary>
        public static void Attach(string Spec)
        {
            Attach(Parse(Spec));
        }

        #endregion

        #region Used by the adapter (callers hold m_Lock, except for Notify)

        internal static SimulatedDevice[] AttachedGet()
        {
            if (null == m_Attached)
            {
                SimulatedDevice[] devices = Parse(Environment.GetEnvironmentVariable(EnvironmentVariable));
                foreach (SimulatedDevice device in devices)
                {
                    DefaultsSet(device);
                }
                m_Attached = devices;
            }
            return m_Attached;
        }

        internal static IntPtr HandleCreate(SimulatedDevice Device, int InterfaceType)
        {
            IntPtr handle = new IntPtr(m_NextHandle++);
            m_Handles.Add(handle, new SdkHandle { Device = Device, InterfaceType = InterfaceType });
            return handle;
        }

        internal static bool HandleDestroy(IntPtr Handle, bool IsDeviceHandle)
        {
            SdkHandle entry;
            if (!m_Handles.TryGetValue(Handle, out entry) || (-1 == entry.InterfaceType) != IsDeviceHandle)
            {
                return false;
            }
            return m_Handles.Remove(Handle);
        }

        /// <summary>
        /// Stands for any interface handle of a device (not its device handle) in DeviceGet.
        /// </summary>
        internal const int AnyInterface = -2;

        /// <summary>
        /// The attached device behind a handle of this kind (-1: device handle; AnyInterface: any
        /// of its interfaces), else null.
        /// </summary>
        internal static SimulatedDevice DeviceGet(IntPtr Handle, int InterfaceType)
        {
            SdkHandle entry;
            if (!m_Handles.TryGetValue(Handle, out entry) ||
                (entry.InterfaceType != InterfaceType && (AnyInterface != InterfaceType || -1 == entry.InterfaceType)) ||
                Array.IndexOf(AttachedGet(), entry.Device) < 0)
            {
                return null;
            }
            return entry.Device;
        }

        /// <summary>
        /// Signals the settings-changed events of the device's handles and, for a tuning-menu
        /// change, calls the callbacks of its tuning-menu interfaces. Called without m_Lock held.
        /// </summary>
        internal static void Notify(SimulatedDevice Device, bool IsTuningMenuChanged)
        {
            List<EventWaitHandle> events = new List<EventWaitHandle>();
            List<CallbackTmDataChanged> callbacks = new List<CallbackTmDataChanged>();
            lock (m_Lock)
            {
                foreach (SdkHandle entry in m_Handles.Values)
                {
                    if (entry.Device != Device)
                    {
                        continue;
                    }
                    if (null != entry.SettingsChangedEvent)
                    {
                        events.Add(entry.SettingsChangedEvent);
                    }
                    if (IsTuningMenuChanged && null != entry.TmDataChanged)
                    {
                        callbacks.Add(entry.TmDataChanged);
                    }
                }
            }

            foreach (EventWaitHandle signal in events)
            {
                signal.Set();
            }
            foreach (CallbackTmDataChanged callback in callbacks)
            {
                callback();
            }
        }

        internal static FS_WHEEL_TUNING_MENU_DATA TuningMenuDefaultGet(SimulatedDevice Device, int Index)
        {
            return new FS_WHEEL_TUNING_MENU_DATA
            {
                UserSetupIndex = (byte)Index,
                SEN = (byte)Math.Min(255, FSUtilWheelBaseMaxRotationGet(Device.WheelType) / 10),
                FF = 100,
            };
        }

        #endregion

        #region Text format and defaults

        private static SimulatedDevice[] Parse(string Spec)
        {
            List<SimulatedDevice> devices = new List<SimulatedDevice>();
            foreach (string part in (Spec ?? string.Empty).Split(';'))
            {
                if (0 == part.Trim().Length)
                {
                    continue;
                }

                SimulatedDevice device = new SimulatedDevice();
                foreach (string pair in part.Split(','))
                {
                    int iPos = pair.IndexOf('=');
                    FieldInfo field = iPos < 0 ? null : typeof(SimulatedDevice).GetField(pair.Substring(0, iPos).Trim(),
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (null == field)
                    {
                        throw new ArgumentException("Unknown simulated device field: " + pair);
                    }
                    field.SetValue(device, ValueParse(field, pair.Substring(iPos + 1).Trim()));
                }
                devices.Add(device);
            }
            return devices.ToArray();
        }

        private static object ValueParse(FieldInfo Field, string Text)
        {
            if (typeof(FS_FIRMWARE_VERSION) == Field.FieldType)
            {
                ushort[] parts = new ushort[5];
                string[] texts = Text.Split('.');
                for (int cnt = 0; cnt < texts.Length && cnt < parts.Length; cnt++)
                {
                    parts[cnt] = ushort.Parse(texts[cnt], CultureInfo.InvariantCulture);
                }
                return new FS_FIRMWARE_VERSION { Major = parts[0], Minor = parts[1], Patch = parts[2], Revision = parts[3], Status = parts[4] };
            }
            if (typeof(string) == Field.FieldType)
            {
                return Text;
            }
            if (typeof(bool) == Field.FieldType)
            {
                return bool.Parse(Text);
            }

            Type group;
            FieldInfo constant;
            if (m_FieldGroups.TryGetValue(Field.Name, out group) && null != (constant = group.GetField(Text.ToUpperInvariant())))
            {
                return Convert.ChangeType(constant.GetValue(null), Field.FieldType, CultureInfo.InvariantCulture);
            }
            if (Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ChangeType(long.Parse(Text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture), Field.FieldType, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(Text, Field.FieldType, CultureInfo.InvariantCulture);
        }

        private static void DefaultsSet(SimulatedDevice Device)
        {
            if (0 == Device.ProductId)
            {
                Device.ProductId = FS_DEVICE_TYPE.PEDAL == Device.Type ? (ushort)0x1A95
                    : FS_DEVICE_TYPE.SHIFTER == Device.Type ? (ushort)0x1A92
                    : FS_DEVICE_TYPE.HANDBRAKE == Device.Type ? (ushort)0x1A93
                    : (ushort)0x0020;
            }
            if (null == Device.Name)
            {
                string name = string.Empty;
                if (FS_DEVICE_TYPE.WHEEL == Device.Type)
                {
                    FSUtilWheelBaseProductNameGet(Device.WheelType, ref name);
                }
                else if (FS_DEVICE_TYPE.PEDAL == Device.Type)
                {
                    FSUtilPedalsProductNameGet((uint)Device.UsbPedalsType, ref name);
                }
                else
                {
                    name = "USB Adapter " + ConstantNameGet(typeof(FS_DEVICE_TYPE), Device.Type);
                }
                Device.Name = name;
            }
            if (0 == Device.Angle)
            {
                Device.Angle = FSUtilWheelBaseMaxRotationGet(Device.WheelType);
            }
            for (int cnt = 0; cnt < Device.TuningMenu.Length; cnt++)
            {
                if (null == Device.TuningMenu[cnt])
                {
                    Device.TuningMenu[cnt] = TuningMenuDefaultGet(Device, cnt);
                }
            }
        }

        #endregion
    }
}
