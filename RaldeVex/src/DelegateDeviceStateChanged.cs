/*
 * Declares three callback signatures used for device state notifications.
 */
namespace RaldeVex
{
    public delegate void DelegateDeviceStateChanged();

    public delegate void DelegateGetDeviceState(Win32.DEVICE_STATE m_deviceState);

    /// <summary>
    /// The array is passed by ref, so a handler may replace it.
    /// </summary>
    public delegate void DelegateGetDeviceStateRaw(ref byte[] m_deviceStateRaw);
}
