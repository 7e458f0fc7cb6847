/*
 * Declares plain data structs for mouse-emulation settings and device-arrival flags, with no logic
 * of their own. A button is described by a buffer index paired with a value, while each axis and
 * the wheel is given by a buffer index alone.
 */
using System.Windows;

namespace FendaTor
{
    public struct FS_REG_MOUSE_SETTINGS
    {
        public byte         CPLEnabled;
        public byte         HotkeyEnabled;
        public FS_MOUSE_BTN BtnHotkey;
        public FS_MOUSE_BTN BtnLeft;
        public FS_MOUSE_BTN BtnRight;
        public FS_MOUSE_BTN BtnMiddle;
        public byte         AxisX_BufIndex;
        public byte         AxisY_BufIndex;
        public byte         Wheel_BufIndex;
        public byte         CursorSensitivity;
    }

    /// <summary>
    /// Because this is a struct, assigning it to another settings field copies both bytes, so later
    /// edits to the copy leave the source unchanged.
    /// </summary>
    public struct FS_MOUSE_BTN
    {
        public byte         BufIndex;
        public byte         Value;
    }

    /// <summary>
    /// A default instance has every flag false, and each USB peripheral kind has a created flag and
    /// a duplicate flag.
    /// </summary>
    public struct FS_FLAGS_DEVICE_ARRIVAL
    {
        public bool IsDeviceWheelModePlayStation;
        public bool IsDeviceWheelModeXbox;
        public bool IsDeviceWheelModeUpdate;
        public bool IsDeviceWheelCreated;
        public bool IsDeviceWheelDuplicate;
        public bool IsDeviceUsbPedalsCreated;
        public bool IsDeviceUsbPedalsDuplicate;
        public bool IsDeviceUsbShifterCreated;
        public bool IsDeviceUsbShifterDuplicate;
        public bool IsDeviceUsbHandbrakeCreated;
        public bool IsDeviceUsbHandbrakeDuplicate;
        public bool IsUsbSteeringWheelConnected;
    }
}
