/*
 * Declares plain value structs that hold byte-sized mouse mapping settings and device arrival
 * flags, plus a callback type that takes no arguments; the file contains no logic.
 */
namespace FendaTor
{
    /// <summary>
    /// Both fields are bytes, so a buffer index here can only address positions 0 through 255.
    /// </summary>
    public struct FS_MOUSE_BTN
    {
        public byte BufIndex;
        public byte Value;
    };

    public struct FS_REG_MOUSE_SETTINGS
    {
        public byte CPLEnabled;
        public byte HotkeyEnabled;
        public FS_MOUSE_BTN BtnHotkey;
        public FS_MOUSE_BTN BtnLeft;
        public FS_MOUSE_BTN BtnRight;
        public FS_MOUSE_BTN BtnMiddle;
        public byte AxisX_BufIndex;
        public byte AxisY_BufIndex;
        public byte Wheel_BufIndex;
        public byte CursorSensitivity;
    };

    /// <summary>
    /// A default instance has every flag false, because struct fields start zeroed.
    /// </summary>
    public struct FS_FLAGS_DEVICE_ARRIVAL
    {
        public bool IsDeviceWheelModePlayStation;
        public bool IsDeviceWheelModeXbox;
        public bool IsDeviceWheelCreated;
        public bool IsDeviceWheelDuplicate;
        public bool IsDeviceUsbPedalsCreated;
        public bool IsDeviceUsbPedalsDuplicate;
        public bool IsDeviceUsbShifterCreated;
        public bool IsDeviceUsbShifterDuplicate;
        public bool IsDeviceUsbHandbrakeCreated;
        public bool IsDeviceUsbHandbrakeDuplicate;
    };

    public delegate void FSMouseEmulationDelegateUpdateGui();
}
