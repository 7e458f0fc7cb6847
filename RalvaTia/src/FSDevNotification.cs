/*
 * Wraps Win32 device-notification calls and SetupAPI enumeration for callers that own a window
 * handle. FindDeviceFromGuid opens a device information set for the present interfaces of a class,
 * copies their paths and always destroys the set. SubscribeDeviceInterface and
 * SubscribeDeviceHandle build a filter structure in unmanaged memory, register it against the
 * window and free the buffer in finally. The matching Unsubscribe methods release the returned
 * notification handle. GetAttachedDeviceName turns the lParam of a device-change message into the
 * interface path.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Windows;

namespace RalvaTia
{
    internal class FSDevNotification
    {
        #region static method
        internal static
         Boolean FindDeviceFromGuid(Guid GuidSetupClass, ref String[] devicePathName)
        {
            //get data from setup API
            FSSetupApiDeviceInfoSet SetupApiDeviceInfoSet = new FSSetupApiDeviceInfoSet();
            // The result only tells whether at least one path was copied. Initialize's return is
            // ignored, but EnumInterfaces returns false when the set handle is zero.
            Boolean bResult = false;//return value
            SetupApiDeviceInfoSet.Initialize(GuidSetupClass, Win32.DIGCF_PRESENT | Win32.DIGCF_DEVICEINTERFACE);
            bResult = SetupApiDeviceInfoSet.EnumInterfaces(ref devicePathName);
            // Runs whether or not enumeration found anything, so the set is not left open.
            SetupApiDeviceInfoSet.Destroy();
            return bResult;
        }

        //subscribe
        internal static
         Boolean SubscribeDeviceInterface(IntPtr formHandle, Guid classGuid,
                      out IntPtr hDeviceInterface)
        {
            IntPtr devBrdIntName = IntPtr.Zero;
            Win32.DEV_BROADCAST_DEVICEINTERFACE devIntf = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
            int bufferSize = 0;
            Boolean bResult = true;
            hDeviceInterface = IntPtr.Zero;
            try
            {
                // dbcc_size must carry the marshalled size of the structure so that the API can
                // check the filter it is given.
                bufferSize = Marshal.SizeOf(devIntf);
                devIntf.dbcc_size = bufferSize;
                devIntf.dbcc_devicetype = 5; // DBT_DEVTYP_DEVICEINTERFACE
                devIntf.dbcc_reserved = 0;
                devIntf.dbcc_classguid = classGuid;
                // RegisterDeviceNotification takes a pointer, so the filter is copied into
                // unmanaged memory, and the finally block frees that copy in every case.
                devBrdIntName = Marshal.AllocHGlobal(bufferSize);
                Marshal.StructureToPtr(devIntf, devBrdIntName, true);
                hDeviceInterface = Win32.RegisterDeviceNotification(formHandle,
                   devBrdIntName, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
                //copy marshalled data to point to
                Marshal.PtrToStructure(devBrdIntName, devIntf);
                // A zero handle means registration failed, and the out parameter then stays zero.
                if (hDeviceInterface.ToInt32() == IntPtr.Zero.ToInt32())
                {
                    bResult = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (devBrdIntName != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(devBrdIntName);
                    devBrdIntName = IntPtr.Zero;
                }
            }
            return bResult;
        }


        //unsubscribe
        internal static Boolean UnsubscribeDeviceInterface(ref IntPtr hDeviceInterface)
        {
            try
            {
                // A zero handle returns false without calling the API, so calling again after a
                // successful call does nothing.
                if (hDeviceInterface == IntPtr.Zero)
                {
                    return false;
                }
                Boolean bRet = Win32.UnregisterDeviceNotification(hDeviceInterface);
                // The handle is cleared through ref before the result is checked, so the caller
                // drops it even when unregistering fails.
                hDeviceInterface = IntPtr.Zero;

                if (bRet == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        internal static String GetAttachedDeviceName(IntPtr lParam)
        {
            String strDeviceName = String.Empty;
            Int32 nLength;
            try
            {
                Win32.DEV_BROADCAST_DEVICEINTERFACE_1 devBrdName =
                    new Win32.DEV_BROADCAST_DEVICEINTERFACE_1();
                Win32.DEV_BROADCAST_HDR bch = new Win32.DEV_BROADCAST_HDR();
                // A null lParam, or a header of any type other than device interface, gives an
                // empty string.
                if (lParam == IntPtr.Zero)
                {
                    return strDeviceName;
                }
                Marshal.PtrToStructure(lParam, bch);
                if (bch.dbch_devicetype == 5) // DBT_DEVTYP_DEVICEINTERFACE
                {
                    // Bytes after the first 32 of the reported size are taken as two-byte
                    // characters. For example, dbch_size 132 gives (132-32)/2 = 50, so the name is
                    // read into a 51-slot array and returned as a 50-character string.
                    nLength = Convert.ToInt32((bch.dbch_size - 32) / 2);
                    devBrdName.dbcc_name = new char[nLength + 1];
                    Marshal.PtrToStructure(lParam, devBrdName);
                    strDeviceName = new String(devBrdName.dbcc_name, 0, nLength);
                }
            }
            catch (Exception)
            {
                // Rethrown, so marshalling errors reach the caller of OnDeviceChange.
                throw;
            }

            return strDeviceName;
        }





        internal static
                  Boolean SubscribeDeviceHandle(IntPtr hMainForm,
                  SafeFileHandle hDevice, out IntPtr hDevicehandle)
        {
            Win32.DEV_BROADCAST_HANDLE devIntf = new Win32.DEV_BROADCAST_HANDLE();//applicable for communication port, file system and other device
            IntPtr devIntfbuffer = IntPtr.Zero;
            Boolean bResult = true;
            int iBufferSize = 0;
            hDevicehandle = IntPtr.Zero;
            try
            {
                // The filter names one open device handle rather than an interface class.
                devIntf.dbch_devicetype = 6; // DBT_DEVTYP_HANDLE
                devIntf.dbch_reserved = 0;
                devIntf.dbch_nameoffset = 0;
                // DangerousGetHandle adds no reference to the SafeFileHandle, so hDevice must stay
                // open for as long as the registration is in use.
                devIntf.dbch_handle = hDevice.DangerousGetHandle();
                devIntf.dbch_hdevnotify = hDevicehandle;
                iBufferSize = Marshal.SizeOf(devIntf);
                // The size is set after SizeOf is called, which is fine because field values do
                // not change the marshalled size.
                devIntf.dbch_size = iBufferSize;
                devIntfbuffer = Marshal.AllocHGlobal(iBufferSize);
                Marshal.StructureToPtr(devIntf, devIntfbuffer, true);
                hDevicehandle = Win32.RegisterDeviceNotification(hMainForm, devIntfbuffer,Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
                if (hDevicehandle.ToInt32() == IntPtr.Zero.ToInt32())
                {
                    bResult = false;
                }
                else
                {
                    bResult = true;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }
            finally
            {

                if (devIntfbuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(devIntfbuffer);
                    devIntfbuffer = IntPtr.Zero;
                }
            }
            return bResult;
        }


        internal static
                   Boolean UnsubscribeDeviceHandle(IntPtr hDevicehandle)
        {
            if (hDevicehandle == IntPtr.Zero)
            {
                return false;
            }
            Boolean bRet = Win32.UnregisterDeviceNotification(hDevicehandle);
            // The parameter is passed by value, so only the local copy is cleared; the caller
            // keeps the old handle and must drop it itself.
            hDevicehandle = IntPtr.Zero;
            if (bRet == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
