/*
 * Wraps Windows device-notification and SetupAPI calls for the HID code. FindDeviceFromGuid lists
 * the interface paths of devices that are present for a class GUID by way of
 * FSSetupApiDeviceInfoSet. The Subscribe and Unsubscribe pairs register and remove WM_DEVICECHANGE
 * notifications for a window, either for every interface of a class or for one open device handle.
 * GetAttachedDeviceName reads the device path out of a notification's lParam. Each subscribe
 * method copies its filter struct to unmanaged memory only for the registration call and frees it
 * in a finally block. The notification handle it returns must be handed back to the matching
 * unsubscribe method.
 */
using System;

namespace RaldeVex
{
	class FSDevNotification
	{
		/// <summary>
		/// Look for a HID device and get the devicepath
		/// </summary>
		/// <param name="GuidSetupClass">HID of Guid</param>
		/// <param name="devicePathName">Device path</param>
		/// <returns>Task is completed or false</returns>
		internal static bool FindDeviceFromGuid(Guid GuidSetupClass, ref string[] devicePathName)
		{
			// The info set holds a native list handle from Initialize until Destroy, so Destroy
			// runs before returning. If Initialize leaves the handle zero, EnumInterfaces and
			// Destroy both return false without further native calls.
			FSSetupApiDeviceInfoSet SetupApiDeviceInfoSet = new FSSetupApiDeviceInfoSet();
			// DIGCF_PRESENT limits the list to devices that are currently attached, and
			// DIGCF_DEVICEINTERFACE makes the GUID an interface class rather than a setup class.
			SetupApiDeviceInfoSet.Initialize(GuidSetupClass, (Win32.DIGCF_PRESENT | Win32.DIGCF_DEVICEINTERFACE));// Identification of equipment get
			// Paths are written at their enumeration index, so the caller must pass an array with
			// enough slots; FSHidContainer passes 128.
			bool success = SetupApiDeviceInfoSet.EnumInterfaces(ref devicePathName); // Get attached device name
			SetupApiDeviceInfoSet.Destroy();
			return success;
		}

		/// <summary>
		/// Detection of Device Interface attach and remove
		/// </summary>
		/// <param name="formHandle">Handle of form</param>
		/// <param name="GuidClass">HID of Guid</param>
		internal static bool SubscribeDeviceInterface(IntPtr formHandle, Guid classGuid, out IntPtr hDeviceInterface)
		{
			// This filter tells Windows which interface class to report arrivals and removals for.
			Win32.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new Win32.DEV_BROADCAST_DEVICEINTERFACE();

			bool RetValue = true;
			IntPtr devBroadcastDeviceInterfaceBuffer = IntPtr.Zero;
			
			hDeviceInterface = IntPtr.Zero;

			try
            {
                // dbcc_size must hold the marshaled size so that the OS knows how much of the
                // structure to read.
                int Size = System.Runtime.InteropServices.Marshal.SizeOf(devBroadcastDeviceInterface);

                devBroadcastDeviceInterface.dbcc_size = Size;
                devBroadcastDeviceInterface.dbcc_devicetype = Win32.DBT_DEVTYP_DEVICEINTERFACE;
                devBroadcastDeviceInterface.dbcc_reserved = 0;
                devBroadcastDeviceInterface.dbcc_classguid = classGuid;

                // RegisterDeviceNotification takes a pointer, so the filter is marshaled into a
                // global buffer of exactly that size.
                devBroadcastDeviceInterfaceBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(Size);
                System.Runtime.InteropServices.Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

                // DEVICE_NOTIFY_WINDOW_HANDLE makes formHandle the window that receives
                // WM_DEVICECHANGE for this class. The returned handle must later be passed to
                // UnsubscribeDeviceInterface.
                hDeviceInterface = Win32.RegisterDeviceNotification(formHandle, devBroadcastDeviceInterfaceBuffer, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);

                // The above data is broken, so get the data again
                System.Runtime.InteropServices.Marshal.PtrToStructure(devBroadcastDeviceInterfaceBuffer, devBroadcastDeviceInterface);

                // failure check
                if (hDeviceInterface.ToInt32() == IntPtr.Zero.ToInt32())
                {
                    // A zero handle means the registration failed. Exceptions are caught below and
                    // leave the out handle as it was.
                    RetValue = false;
                }
            }
            catch (Exception ex)
            {
                // n/a
            }
            finally
            {
                // Release of the buffer pointer
                if (devBroadcastDeviceInterfaceBuffer != IntPtr.Zero)
                {
                    // The filter is only read during the registration call, so it is released on
                    // every path.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);
                    devBroadcastDeviceInterfaceBuffer = IntPtr.Zero;
                }
            }

            // This is false only when the registration returned a zero handle.
            return RetValue;
        }

        /// <summary>
        /// Detection of Device Interface attach and remove of Cancelled
        /// </summary>
        /// <param name="hDeviceInterface">Handle of Device Interface</param>
        internal static bool UnsubscribeDeviceInterface(ref IntPtr hDeviceInterface)
        {
            try
            {
                // A zero handle means nothing is registered, so the method returns false without
                // calling the OS.
                if (hDeviceInterface == IntPtr.Zero)
                    return false;

                bool Result = Win32.UnregisterDeviceNotification(hDeviceInterface);
                // Clearing the caller's handle through ref keeps the same handle from being
                // unregistered twice.
                hDeviceInterface = IntPtr.Zero;
                return Result;
            }
            catch (Exception ex)
            {
                // n/a
                return false;
            }
        }

        /// <summary>
        /// Get the device path changed device interface
        /// </summary>
        /// <param name="lParam">LParam in the window procedure processing</param>
        /// <returns>Device path where DEV_BROADCAST_DEVICEINTERFACE_1 has changed</returns>
		internal static string GetAttachedDeviceName(IntPtr lParam)
		{
			Win32.DEV_BROADCAST_DEVICEINTERFACE_1 DevInfoPtr = new Win32.DEV_BROADCAST_DEVICEINTERFACE_1();
			Win32.DEV_BROADCAST_HDR typePtr = new Win32.DEV_BROADCAST_HDR();
			int requiredSize = 0;
			string DeviceName = string.Empty;

            try
            {
                // A zero lParam gives an empty name. RegisterDevice then rejects it at its vendor
                // check.
                if(lParam == IntPtr.Zero)
                {
                    return DeviceName;
                }

                // The common header is read first, so that only interface-type messages are read
                // as the larger structure.
                System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typePtr);

                if (typePtr.dbch_devicetype == Win32.DBT_DEVTYP_DEVICEINTERFACE)
                {
                    // The size field covers the whole message, and the bytes beyond the first 32
                    // are treated as two-byte characters. For example, a dbch_size of 112 gives
                    // (112 - 32) / 2 = 40 characters.
                    requiredSize = Convert.ToInt32((typePtr.dbch_size - 32) / 2);
                    DevInfoPtr.dbcc_name = new Char[requiredSize + 1];
                    System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, DevInfoPtr);
                    // Only the first requiredSize characters form the name, so the extra array
                    // element is left out.
                    DeviceName = new String(DevInfoPtr.dbcc_name, 0, requiredSize);
                }
            }
            catch (Exception ex)
            {
                // Marshaling errors propagate to the window-message handler unchanged.
                throw;
            }

            return DeviceName;
		}

        /// <summary>
        /// Attach device interface
        /// </summary>
        /// <param name="hMainForm">Handle of form.</param>
        /// <param name="IntPtr">StreamHandle.DangerousGetHandle()</param>
        /// <returns>Processing results</returns>
        internal static bool SubscribeDeviceHandle(IntPtr hMainForm, Microsoft.Win32.SafeHandles.SafeFileHandle hDevice, out IntPtr hDevicehandle)
        {
            // This filter targets one open handle, so the window receives handle events such as
            // query-remove for that device.
            Win32.DEV_BROADCAST_HANDLE DevBroadcastHandle = new Win32.DEV_BROADCAST_HANDLE();
            IntPtr devBroadcastHandleBuffer = IntPtr.Zero;
            bool RetValue = true;

            hDevicehandle = IntPtr.Zero;

            try
            {
                DevBroadcastHandle.dbch_devicetype = Win32.DBT_DEVTYP_HANDLE;
                DevBroadcastHandle.dbch_reserved = 0;
                DevBroadcastHandle.dbch_nameoffset = 0;

                // DangerousGetHandle adds no reference, so the SafeFileHandle must stay open while
                // the notification is registered.
                DevBroadcastHandle.dbch_handle = hDevice.DangerousGetHandle();
                // hDevicehandle is still zero at this point.
                DevBroadcastHandle.dbch_hdevnotify = hDevicehandle;
                int Size = System.Runtime.InteropServices.Marshal.SizeOf(DevBroadcastHandle);
                DevBroadcastHandle.dbch_size = Size;


                // Get a buffer for OS
                devBroadcastHandleBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(Size);
                System.Runtime.InteropServices.Marshal.StructureToPtr(DevBroadcastHandle, devBroadcastHandleBuffer, true);


                // The returned handle is passed out to the caller and must later be given to
                // UnsubscribeDeviceHandle.
                hDevicehandle = Win32.RegisterDeviceNotification(hMainForm, devBroadcastHandleBuffer, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);

                // failure check
                if (hDevicehandle.ToInt32() == IntPtr.Zero.ToInt32())
                {
                    RetValue = false;
                }
                else
                {
                    RetValue = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception gives false. The out handle keeps zero unless the registration
                // call had already returned.
                RetValue = false;
            }
            finally
            {
                // Release of the buffer pointer
                if (devBroadcastHandleBuffer != IntPtr.Zero)
                {
                    // The handle filter is likewise needed only during registration and is freed
                    // on every path.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(devBroadcastHandleBuffer);
                    devBroadcastHandleBuffer = IntPtr.Zero;
                }
            }

            return RetValue;
        }

        internal static bool UnsubscribeDeviceHandle(IntPtr hDevicehandle)
        {
            // A zero handle means nothing is registered, and the method returns false without an
            // OS call.
            if (hDevicehandle == IntPtr.Zero)
                return false;

            bool Result = Win32.UnregisterDeviceNotification(hDevicehandle);
            // The handle is passed by value, so this clears only the local copy; the caller's
            // field keeps its value.
            hDevicehandle = IntPtr.Zero;
            return Result;
        }
    }
}
