/*
 * Holds a SetupAPI device information set for one interface class GUID from Initialize until
 * Destroy. EnumInterfaces walks indexes from 0 until SetupDiEnumDeviceInterfaces fails, writing
 * each device path into the caller's array at the same index.
 */
using System;
using System.Runtime.InteropServices;

namespace RaldeVex
{
	class FSSetupApiDeviceInfoSet
	{
		Guid m_DeviceGuid;
		IntPtr m_hDeviceInfoSet;

		public bool Initialize(Guid GuidSetupClass, int flags)
		{
			m_hDeviceInfoSet = Win32.SetupDiGetClassDevs(ref GuidSetupClass, IntPtr.Zero, IntPtr.Zero, flags);
			if (IntPtr.Zero == m_hDeviceInfoSet)
			{
				return false;
			}
			m_DeviceGuid = GuidSetupClass;
			return true;
		}

		public bool Destroy()
		{
			if (IntPtr.Zero == m_hDeviceInfoSet)
			{
				return false;
			}
			Win32.SetupDiDestroyDeviceInfoList(m_hDeviceInfoSet);
			m_hDeviceInfoSet = IntPtr.Zero;
			return true;
		}

		public bool EnumInterfaces(ref string[] devicePathName)
		{
			IntPtr functionClassDeviceData = IntPtr.Zero;
			Int32 nIndex = 0;
			Int32 intRequiredSize = 0;
			bool bDone = false ;
			bool success = false ;

			Win32.SP_DEVICE_INTERFACE_DATA did = new Win32.SP_DEVICE_INTERFACE_DATA();

			if (IntPtr.Zero == m_hDeviceInfoSet)
			{
				return false;
			}

			// cbSize must be set before the enumeration call.
			did.cbSize = Marshal.SizeOf(typeof(Win32.SP_DEVICE_INTERFACE_DATA));
			  
			do
			{
                if (!Win32.SetupDiEnumDeviceInterfaces(m_hDeviceInfoSet, IntPtr.Zero, ref m_DeviceGuid, nIndex, ref did))
                {
                    bDone = true;
                }
                else
                { 
                    // The first detail call, made with no buffer, only reports the required size.
                    Win32.SetupDiGetDeviceInterfaceDetail(m_hDeviceInfoSet, ref did, IntPtr.Zero, 0, ref intRequiredSize, IntPtr.Zero);

                    // Get the size of the required buffer
                    functionClassDeviceData = Marshal.AllocHGlobal(intRequiredSize);

                    // If you ignore the return, which was not an error, its first Integer4 is boom will be set to 4/5
                    // And Missing success = SetupDiGetDeviceInterfaceDetail information
                    Marshal.WriteInt32(functionClassDeviceData, IntPtr.Size == 4 ? 4 + Marshal.SystemDefaultCharSize : 8);

                    // The first four bytes hold the structure size that the API checks: 4 plus one
                    // character on 32-bit, or 8 on 64-bit.
                    Win32.SetupDiGetDeviceInterfaceDetail(m_hDeviceInfoSet, ref did, functionClassDeviceData, intRequiredSize, ref intRequiredSize, IntPtr.Zero);

                    try
                    {
                        // Conversion operation (+ 4 because it Steady write)
                        IntPtr pToDevicePath = new IntPtr(functionClassDeviceData.ToInt64() + 4);
                        // If a write throws, the exception is caught, the slot stays null and
                        // enumeration goes on; FSHidContainer skips null slots.
                        devicePathName[nIndex] = Marshal.PtrToStringAuto(pToDevicePath); // To device name

                        // Memory release
                        if (functionClassDeviceData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(functionClassDeviceData);
                        }

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        // n/a
                    }
                }
                nIndex++;
			}
			while (false == bDone) ;
			// True once at least one path has been read.
			return success;
		}
	}
}
