/*
 * Holds one SetupAPI device information set for a class GUID and copies the device paths of its
 * interfaces into a caller's array. Calls must run in the order Initialize, EnumInterfaces,
 * Destroy. EnumInterfaces and Destroy return false when no set handle is held.
 */
using System;
using System.Runtime.InteropServices;

namespace RalvaTia
{
    class FSSetupApiDeviceInfoSet
    {
        #region attribute
        private Guid m_DeviceGuid;
        private IntPtr m_hDeviceInfoSet; // Handle to a device information set that contains requested device information elements. 
        #endregion

        #region method
        public Boolean Initialize(Guid GuidSetupClass, int flags)
        {
            m_hDeviceInfoSet = Win32.SetupDiGetClassDevs(ref GuidSetupClass, IntPtr.Zero, IntPtr.Zero, flags);
            if (m_hDeviceInfoSet == IntPtr.Zero)
            {
                return false;
            }

            // Kept for SetupDiEnumDeviceInterfaces, which is given the same class GUID for every
            // member.
            m_DeviceGuid = GuidSetupClass;

            return true;
        }

        public Boolean Destroy()
        {
            if (IntPtr.Zero == m_hDeviceInfoSet)
            {
                return false;
            }

            Win32.SetupDiDestroyDeviceInfoList(m_hDeviceInfoSet);
            // Zeroed so that a second Destroy returns false instead of freeing the list again.
            m_hDeviceInfoSet = IntPtr.Zero;
            return true;
        }

        public Boolean EnumInterfaces(ref String[] devicePathName)
        {

            IntPtr buffer = IntPtr.Zero;
            int iMemberIndex = 0;
            int iRequiredSize = 0; //The size of an SP_DEVICE_INTERFACE_DETAIL_DATA structure.
            Boolean bLastDevice = false;
            Boolean bResult = false;
            Win32.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData = new Win32.SP_DEVICE_INTERFACE_DATA();

            if (IntPtr.Zero == m_hDeviceInfoSet)
            {
                return false;
            }

            DeviceInterfaceData.cbSize = Marshal.SizeOf(typeof(Win32.SP_DEVICE_INTERFACE_DATA));

            // if can not find any more then the return value is zero, else return non zeros.
            do
            {
                // The member index runs from 0 until this call fails, and that pass is the last
                // one of the loop.
                if (!Win32.SetupDiEnumDeviceInterfaces(
                    m_hDeviceInfoSet, IntPtr.Zero, ref m_DeviceGuid,
                     iMemberIndex, ref DeviceInterfaceData))
                {
                    bLastDevice = true;
                }
                else
                {
                    // This first call, with no buffer, only fills iRequiredSize; the second call,
                    // with a buffer of that size, gets the detail data.
                    Win32.SetupDiGetDeviceInterfaceDetail(m_hDeviceInfoSet, ref DeviceInterfaceData,
                                                IntPtr.Zero, 0, ref iRequiredSize, IntPtr.Zero);

                    buffer = Marshal.AllocHGlobal(iRequiredSize);
                    // The detail structure's cbSize must match the process: 4 plus the character
                    // size in a 32-bit process (6 with two-byte characters), and 8 in a 64-bit
                    // process.
                    Marshal.WriteInt32(buffer, (IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8);

                    Win32.SetupDiGetDeviceInterfaceDetail(m_hDeviceInfoSet, ref DeviceInterfaceData,
                                            buffer, iRequiredSize, ref iRequiredSize, IntPtr.Zero);

                    try
                    {
                        //get device name
                        IntPtr pDevicePathName = new IntPtr(buffer.ToInt64() + 4);
                        // The path starts after the four-byte cbSize field. The slot is the member
                        // index, so the array must have more slots than there are interfaces.
                        devicePathName[iMemberIndex] = Marshal.PtrToStringAuto(pDevicePathName);

                        if (buffer != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(buffer);
                        }
                        // Set once any path has been stored, and never reset by later members.
                        bResult = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                iMemberIndex++;
            } while (!bLastDevice);

            return bResult;
        }
        #endregion

    }
}
