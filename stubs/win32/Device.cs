// Stand-in for the Windows HID layer (stubs/win32): what a test or tool calls to attach and drive
// the simulated devices of libsimhid.so.
using System.Runtime.InteropServices;

namespace SimHid
{
    public static class Device
    {
        [DllImport("libsimhid.so")]
        static extern int simhid_plug(ushort pid, int collections, int present);

        [DllImport("libsimhid.so")]
        static extern int simhid_input_set(ushort pid, int[] axes, int hat, uint buttons);

        /// <summary>
        /// Attaches the device with this product id: 3 collections (col01 game controller,
        /// col02/col03 vendor-defined) or 1 (no collection in the path). Registered windows get
        /// WM_DEVICECHANGE / DBT_DEVICEARRIVAL.
        /// </summary>
        public static bool Plug(ushort pid, int collections = 3)
        {
            return simhid_plug(pid, collections, 1) != 0;
        }

        /// <summary>
        /// Removes the device; registered windows get DBT_DEVICEREMOVECOMPLETE.
        /// </summary>
        public static bool Unplug(ushort pid)
        {
            return simhid_plug(pid, 3, 0) != 0;
        }

        /// <summary>
        /// Fixes the next input reports of col01: axes X, Y, Z, Rx, Ry, Rz, Slider (0-65535), hat
        /// (0-7, 8 = null), buttons (bit 0 = button 1). Until then the values move over time.
        /// </summary>
        public static bool InputSet(ushort pid, int[] axes, int hat, uint buttons)
        {
            return simhid_input_set(pid, axes, hat, buttons) != 0;
        }
    }
}
