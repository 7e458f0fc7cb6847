/*
 * Reads a HID game controller through the Windows HID and SetupAPI calls wrapped by Win32, and
 * follows device arrival and removal through window notifications. The static methods find device
 * paths for an interface class GUID, register or unregister a window for interface or handle
 * notifications, and pull the device name out of a device-change message. Per-device work uses
 * instance state: GetDeviceCapabilities must run first, because it fills Capabilities, ButtonCaps,
 * ValueCaps and usageLength. GetDeviceState then uses those fields to decode each raw input report
 * into button flags and axis values in a DEVICE_STATE. Both methods fetch and free the parsed
 * report description on every call.
 */
using System;
using System.ComponentModel ;    //for Win32Exception
using System.Runtime.InteropServices;   //for DllImport
using System.Text.RegularExpressions ;    //for Regex object
using Microsoft.Win32.SafeHandles;      //for SafeFileHandle
using System.Threading ;      //for EventWaitHandle
using System.Windows.Forms ;

namespace BravoTor
{
    /// <summary>
    /// The instance fields cache the capability data of one device, so each opened device handle
    /// needs its own instance.
    /// </summary>
    public class FWHid
    {
        internal Win32.HIDP_CAPS Capabilities = new Win32.HIDP_CAPS();
        internal Win32.HIDD_ATTRIBUTES DeviceAttributes = new Win32.HIDD_ATTRIBUTES();
        internal Win32.HIDP_BUTTON_CAPS ButtonCaps = new Win32.HIDP_BUTTON_CAPS() ;
        internal Win32.HIDP_VALUE_CAPS[] ValueCaps ;
        /// <summary>
        /// Indexed by button usage minus ButtonCaps.Range.UsageMin, so index 0 is the lowest button
        /// in the range.
        /// </summary>
        internal bool[] bButtonStates = new bool[FWConstants.MAX_BUTTON];
        /// <summary>
        /// Holds the number of usages in the button range at first, then the number of pressed
        /// buttons reported by the last parse.
        /// </summary>
        internal int usageLength;

        /// <summary>
        /// Returns the top-level capabilities and, as a side effect, stores the first input button
        /// capability and every input value capability on this instance. A zero result from
        /// HidP_GetCaps leaves ButtonCaps, ValueCaps and usageLength unchanged.
        /// </summary>
        internal Win32.HIDP_CAPS GetDeviceCapabilities(SafeFileHandle hidHandle)
        {
            IntPtr PreparsedData = new IntPtr();
            int result = 0;
            bool bStatus = false;

            try
            {
                bStatus = Win32.HidD_GetPreparsedData(hidHandle, ref PreparsedData);
                result = Win32.HidP_GetCaps(PreparsedData, ref Capabilities);

                if (result != 0)
                {
                    // Get the buttons
                    int numButtonCaps = Capabilities.NumberInputValueCaps;
                    int numInButtonCaps = Capabilities.NumberInputButtonCaps;
                    // Each byte buffer is the count times the marshalled struct size, so the
                    // native calls can write packed arrays that are then unpacked one struct at a
                    // time.
                    byte[] bufferInButtonCaps = new byte[numInButtonCaps * Marshal.SizeOf(typeof(Win32.HIDP_BUTTON_CAPS))];
                    byte[] bufferInValueCaps = new byte[numButtonCaps * Marshal.SizeOf(typeof(Win32.HIDP_VALUE_CAPS))];
                    ValueCaps = new Win32.HIDP_VALUE_CAPS[numButtonCaps * Marshal.SizeOf(typeof(Win32.HIDP_VALUE_CAPS))];
                    ButtonCaps = new Win32.HIDP_BUTTON_CAPS();

                    // HidP_GetButtonCaps
                    result = Win32.HidP_GetButtonCaps(0, bufferInButtonCaps, ref numInButtonCaps, PreparsedData); //(0 = input)
                    // Only the first button capability entry is marshalled, so buttons are decoded
                    // only from the one usage range that entry describes.
                    IntPtr ptrToButtons = Marshal.AllocHGlobal(Marshal.SizeOf(ButtonCaps));
                    Marshal.Copy(bufferInButtonCaps, 0, ptrToButtons, Marshal.SizeOf(ButtonCaps));
                    ButtonCaps = (Win32.HIDP_BUTTON_CAPS)Marshal.PtrToStructure(ptrToButtons, typeof(Win32.HIDP_BUTTON_CAPS));
                    Marshal.FreeHGlobal(ptrToButtons);

                    // Get the values
                    result = Win32.HidP_GetValueCaps(0, bufferInValueCaps, ref numButtonCaps, PreparsedData); //(0 = input)
                    int sizeOfInstance = Marshal.SizeOf(typeof(Win32.HIDP_VALUE_CAPS));

                    // Each value capability is cut out of the packed buffer at offset i times the
                    // struct size, copied into unmanaged memory and marshalled. For example, the
                    // third entry starts at 2 * sizeOfInstance.
                    for (int i = 0; i < numButtonCaps; i++)
                    {
                        byte[] instanceBuffer = new byte[sizeOfInstance];

                        System.Buffer.BlockCopy(bufferInValueCaps, i * sizeOfInstance, instanceBuffer, 0, sizeOfInstance);
                        IntPtr instancePtr = Marshal.AllocHGlobal(sizeOfInstance);
                        Marshal.Copy(instanceBuffer, 0, instancePtr, sizeOfInstance);
                        ValueCaps[i] = new Win32.HIDP_VALUE_CAPS();
                        ValueCaps[i] = (Win32.HIDP_VALUE_CAPS)Marshal.PtrToStructure(instancePtr, typeof(Win32.HIDP_VALUE_CAPS));
                        Marshal.FreeHGlobal(instancePtr);

                    }
                    // This is the number of buttons in the range: UsageMin 1 and UsageMax 13 give
                    // 13 - 1 + 1 = 13.
                    usageLength = ButtonCaps.Range.UsageMax - ButtonCaps.Range.UsageMin + 1;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            finally
            {
                // The parsed data is freed in finally, so it is released even when a call above
                // throws.
                if (PreparsedData != IntPtr.Zero)
                {
                    bStatus = Win32.HidD_FreePreparsedData(PreparsedData);
                    PreparsedData = IntPtr.Zero;
                }
            }

            return Capabilities;
        }

        /// <summary>
        /// Decodes one raw input report into ds. It returns false if the handle is closed, the
        /// parsed data cannot be fetched, or any usage read fails. An axis failure comes after the
        /// buttons are already copied, so ds can be partly updated. It needs GetDeviceCapabilities
        /// to have run for the same device, because ButtonCaps and ValueCaps drive the parse.
        /// </summary>
        internal bool GetDeviceState(SafeFileHandle hidHandle, Byte[] report, ref Win32.DEVICE_STATE ds)
        {

            short[] usageValues = new short[FWConstants.MAX_BUTTON];
            int result = 0;
            int value = 0;
            IntPtr pPreparsedData = new IntPtr();
            bool b = false;

            if (hidHandle.IsClosed) return false;

            // Get the current report data.

            b = Win32.HidD_GetPreparsedData(hidHandle, ref pPreparsedData);

            if (!b) return false; ;

            //get the state of the controlers buttons
            // usageLength is reset before each parse, because HidP_GetUsages overwrites it with
            // the count found in the report.
            usageLength = ButtonCaps.Range.UsageMax - ButtonCaps.Range.UsageMin + 1;

            // On return, usageLength is the number of pressed buttons, and only that many entries
            // of usageValues are filled.
            result = Win32.HidP_GetUsages(0, ButtonCaps.UsagePage, (ushort)0, usageValues, ref usageLength,
                pPreparsedData, report, report.Length);

            if (result == 0)
            {
                Win32.HidD_FreePreparsedData(pPreparsedData);
                return false;
            }
            // A fresh array on each call clears every flag, so buttons released since the last
            // report read as false.
            bButtonStates = new bool[FWConstants.MAX_BUTTON];

            for (int i = 0; i < usageLength; i++)
            {
                if (usageValues[i] != 0)
                {
                    // For example, usage 5 with UsageMin 1 sets index 4.
                    bButtonStates[usageValues[i] - ButtonCaps.Range.UsageMin] = true; //Buttons
                }
            }

            // ds.buttonState must hold at least MAX_BUTTON entries, or Array.Copy throws.
            Array.Copy(bButtonStates, ds.buttonState, FWConstants.MAX_BUTTON);


            //get the state of the controlers axis

            for (int i = 0; i < Capabilities.NumberInputValueCaps; i++)
            {
                // Each value capability is read by its first usage, while the field it fills is
                // chosen below by UsageMax. Each capability is therefore treated as a single
                // usage.
                result = Win32.HidP_GetUsageValue(0, ValueCaps[i].UsagePage, (ushort)0, ValueCaps[i].Range.UsageMin,
                                               ref value, pPreparsedData, report, report.Length);

                // A non-positive status stops the parse and frees the parsed data before
                // returning.
                if (result <= 0)
                {
                    Win32.HidD_FreePreparsedData(pPreparsedData);
                    return false;
                }


                // The cases are HID Generic Desktop usages: 48 to 53 are X, Y, Z, Rx, Ry and Rz,
                // and 57 is the hat switch. Any other usage is read but discarded.
                switch (ValueCaps[i].Range.UsageMax)
                {
                    case 48:
                        {
                            ds.lAxisX = value - 1;
                            break;
                        }
                    case 49:
                        {
                            ds.lAxisY = value;
                            break;
                        }
                    case 50:
                        {
                            ds.lAxisZ = value;
                            break;
                        }
                    case 51:
                        {
                            ds.lAxisRx = value;
                            break;
                        }
                    case 52:
                        {
                            ds.lAxisRy = value;
                            break;
                        }
                    case 53:
                        {
                            ds.lAxisRz = value;
                            break;
                        }
                    case 57:
                        {
                            ds.lHat = value;
                            break;
                        }
                }

            }



            // This frees the parsed data on the success path; each early return above frees it on
            // its own.
            if (pPreparsedData != IntPtr.Zero)
            {
                b = Win32.HidD_FreePreparsedData(pPreparsedData);
                pPreparsedData = IntPtr.Zero;
            }

            return true;
        }

        /// <summary>
        /// Discards the queued input reports for the handle. An exception is shown in a message box
        /// and then rethrown, so callers still receive it.
        /// </summary>
        internal bool FlushQueue(SafeFileHandle hidHandle)
        {
            bool b = false;

            try
            {
                b = Win32.HidD_FlushQueue(hidHandle);

                return b;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "ERROR", MessageBoxButtons.OK);
                throw;
            }
        }

        /// <summary>
        /// Fills inputReportBuffer in place with a report requested directly from the device rather
        /// than taken from the input queue; the buffer length is passed as the size. It returns
        /// false up front only when the handle is both closed and invalid.
        /// </summary>
        internal bool GetInputReport(SafeFileHandle hidHandle, ref byte[] inputReportBuffer)
        {
            if (hidHandle.IsClosed && hidHandle.IsInvalid)
            {
                return false;
            }

            try
            {
                bool b = Win32.HidD_GetInputReport(hidHandle, inputReportBuffer, inputReportBuffer.Length);
                return b;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "ERROR", MessageBoxButtons.OK);
                throw;
            }
        }

        /// <summary>
        /// Fills devicePathName with the path of every present device that exposes the interface
        /// class myGuid, in enumeration order. It returns true if at least one device was found.
        /// The caller must pass an array with a slot for each such device, or the write past its
        /// end throws.
        /// </summary>
        internal static bool FindDeviceFromGuid(Guid myGuid, ref String[] devicePathName)
        {
            IntPtr hDevInfo = new IntPtr();
            IntPtr detailDataBuffer = IntPtr.Zero;
            int memberIndex = 0;
            int length = 0;
            bool bSuccess = false;
            bool bDone = false;
            bool bResult = false;
            Win32.SP_DEVICE_INTERFACE_DATA interfaceInfo = new Win32.SP_DEVICE_INTERFACE_DATA();

            try
            {
                // -- Use SetupDiGetClassDevs to retrieve a handle: an opaque device information set for all installed devices
                // http://msdn.microsoft.com/en-us/library/windows/hardware/ff551069%28v=vs.85%29.aspx

                hDevInfo = Win32.SetupDiGetClassDevs(ref myGuid, IntPtr.Zero, IntPtr.Zero,
                                                Win32.DIGCF_DEVICEINTERFACE | Win32.DIGCF_PRESENT);


                interfaceInfo.cbSize = Marshal.SizeOf(typeof(Win32.SP_DEVICE_INTERFACE_DATA));

                // Enumeration ends at the first index that SetupDiEnumDeviceInterfaces rejects,
                // which is how running past the last interface shows up.
                do
                {
                    // -- Using SetupDiEnumDeviceInterfaces and the hardware device information obtained above,
                    // retrieve an opaque 
                    // http://msdn.microsoft.com/en-us/library/windows/hardware/ff551015%28v=vs.85%29.aspx

                    bSuccess = Win32.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref myGuid, memberIndex, ref interfaceInfo);

                    if (!bSuccess)
                    {
                        bDone = true;
                    }
                    else
                    {
                        // -- Call SetupDiGetDeviceInterfaceDetail with a NULL buffer pointer to retrieve the results in
                        //    interfaceInfo (here only the required buffer size (length)

                        bResult = Win32.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref interfaceInfo, IntPtr.Zero, 0, ref length,
                                                            new IntPtr());

                        // -- Allocate a buffer with the required length

                        detailDataBuffer = Marshal.AllocHGlobal(length);

                        //-- Specifies the size of the structure in bytes

                        Marshal.WriteInt32(detailDataBuffer, (IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8);


                        //And finally 

                        bResult = Win32.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref interfaceInfo, detailDataBuffer, length, ref length, IntPtr.Zero);
                        // cbSize, written just above, is the structure size the API expects on
                        // each platform: 4 plus the character size on 32-bit (6 with two-byte
                        // characters), and 8 on 64-bit. The path string starts right after that
                        // four-byte field.
                        IntPtr ptr = new IntPtr(detailDataBuffer.ToInt64() + 4);
                        // The index follows memberIndex, so slot i holds the i-th interface found.
                        devicePathName[memberIndex] = Marshal.PtrToStringAuto(ptr);

                        if (detailDataBuffer != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(detailDataBuffer);
                        }

                        // This is set to true after each interface found, so the final failed
                        // enumeration does not clear it. With no interfaces at all it stays false.
                        bResult = true;

                    }

                    memberIndex++;

                }
                while (!bDone);

                return bResult;
            }

            catch (Exception ex)
            {
                throw;
            }

            finally
            {
                // The device information set is destroyed in finally, even when enumeration
                // throws.
                if (hDevInfo != IntPtr.Zero)
                {
                    Win32.SetupDiDestroyDeviceInfoList(hDevInfo);
                }

            }

        }

        /// <summary>
        /// Registers formHandle to receive device-change messages for interfaces of classGuid and
        /// returns the registration handle through hDeviceInterface. That handle is later passed to
        /// UnsubscribeDeviceInterface. It returns false when the registration handle is zero.
        /// </summary>
        internal static bool SubscribeDeviceInterface(IntPtr formHandle, Guid classGuid, out IntPtr hDeviceInterface)
        {
            Win32.DEV_BROADCAST_DEVICEINTERFACE broadcastInterface = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
            IntPtr ptrDevBroadCastInteface = IntPtr.Zero;
            int size = 0;
            bool b = true;

            hDeviceInterface = IntPtr.Zero;

            try
            {
                size = Marshal.SizeOf(broadcastInterface);

                // Windows reads the filter's length from dbcc_size, so it is set to the marshalled
                // size of the structure.
                broadcastInterface.dbcc_size = size;
                broadcastInterface.dbcc_devicetype = Win32.DBT_DEVTYP_DEVICEINTERFACE;
                broadcastInterface.dbcc_reserved = 0;
                broadcastInterface.dbcc_classguid = classGuid; //fill in the GUID

                ptrDevBroadCastInteface = Marshal.AllocHGlobal(size);

                Marshal.StructureToPtr(broadcastInterface, ptrDevBroadCastInteface, true);

                // Flag 0 makes a window handle the recipient, so notifications arrive as window
                // messages to formHandle.
                hDeviceInterface = Win32.RegisterDeviceNotification(formHandle, ptrDevBroadCastInteface, 0);

                Marshal.PtrToStructure(ptrDevBroadCastInteface, broadcastInterface);

                if (hDeviceInterface.ToInt32() == System.IntPtr.Zero.ToInt32()) {

                    b = false;
                }
                else
                {
                    b = true;
                }


            }
            catch (Exception ex)
            {
                b = true;
            }
            finally
            {
                // The filter buffer is freed in finally, after registration has returned.
                if (ptrDevBroadCastInteface != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrDevBroadCastInteface);
                }
            }

            return b;

        }

        /// <summary>
        /// Clears the caller's handle through ref before checking the result, so the same handle is
        /// not unregistered twice. It returns false for a zero handle, a failed unregister or an
        /// exception.
        /// </summary>
        internal static bool UnsubscribeDeviceInterface(ref IntPtr hDeviceInterface)
        {
            try
            {
                if (hDeviceInterface == IntPtr.Zero)
                    return false;

                bool b = Win32.UnregisterDeviceNotification(hDeviceInterface);
                hDeviceInterface = IntPtr.Zero;

                if (true == b)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the device path from a device-change message. It returns an empty string when
        /// LParam is zero or the broadcast is not for a device interface.
        /// </summary>
        internal static String GetAttachedDeviceName(Message m)
        {

            int index;

            String deviceName = String.Empty;
            
            try
            {

                Win32.DEV_BROADCAST_DEVICEINTERFACE_1 devBroadcastDeviceInterface = new Win32.DEV_BROADCAST_DEVICEINTERFACE_1();
                Win32.DEV_BROADCAST_HDR devBroadcastHeader = new Win32.DEV_BROADCAST_HDR();

                if (m.LParam == IntPtr.Zero)
                {
                    return deviceName;
                }

                Marshal.PtrToStructure(m.LParam, devBroadcastHeader);

                if (devBroadcastHeader.dbch_devicetype == Win32.DBT_DEVTYP_DEVICEINTERFACE)
                {
                    // The name length in characters is the bytes after the first 32, halved for
                    // two-byte characters: a dbch_size of 96 gives (96 - 32) / 2 = 32 characters.
                    index = Convert.ToInt32((devBroadcastHeader.dbch_size - 32) / 2);
                    // The array has one slot more than index, but only the first index characters
                    // become the string.
                    devBroadcastDeviceInterface.dbcc_name = new char[index + 1];

                    Marshal.PtrToStructure(m.LParam, devBroadcastDeviceInterface);

                    deviceName = new string(devBroadcastDeviceInterface.dbcc_name, 0, index);
                }

            }
            catch (Exception ex)
            {
                throw;
            }

            return deviceName;
        }

        /// <summary>
        /// Registers hMainForm for notifications about the one open device hDevice and returns the
        /// registration handle through hDevicehandle. It returns false when registration fails or
        /// throws.
        /// </summary>
        internal static bool SubscribeDeviceHandle(IntPtr hMainForm, SafeFileHandle hDevice, out IntPtr hDevicehandle)
        {
            Win32.DEV_BROADCAST_HANDLE devHandle = new Win32.DEV_BROADCAST_HANDLE();
            IntPtr ptrDevHandle = System.IntPtr.Zero;
            bool b = true;
            int size = 0;

            hDevicehandle = IntPtr.Zero;

            try
            {
                devHandle.dbch_devicetype = Win32.DBT_DEVTYP_HANDLE;

                devHandle.dbch_reserved = 0;

                devHandle.dbch_nameoffset = 0;

                // This is the raw handle value, taken without adding a reference to the
                // SafeFileHandle.
                devHandle.dbch_handle = hDevice.DangerousGetHandle();

                // hDevicehandle was cleared above, so this field is zero.
                devHandle.dbch_hdevnotify = hDevicehandle;

                size = Marshal.SizeOf(devHandle);

                // The size is computed after every field is set, then written so Windows can read
                // the filter's length.
                devHandle.dbch_size = size;

                ptrDevHandle = Marshal.AllocHGlobal(size);

                Marshal.StructureToPtr(devHandle, ptrDevHandle, true);

                hDevicehandle = Win32.RegisterDeviceNotification(hMainForm, ptrDevHandle, 0);

                if (hDevicehandle.ToInt32() == System.IntPtr.Zero.ToInt32())
                {
                    b = false;
                }
                else
                {
                    b = true;
                }

            }
            catch (Exception ex)
            {
                b = false;
            }
            finally
            {
                if (ptrDevHandle != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrDevHandle);
                }
            }

            return b;
        }

        /// <summary>
        /// Unregisters a handle notification and returns false for a zero handle or a failed
        /// unregister. The parameter is passed by value, so clearing it here does not clear the
        /// caller's copy, unlike in UnsubscribeDeviceInterface.
        /// </summary>
        internal static bool UnsubscribeDeviceHandle(IntPtr hDevicehandle)
        {

            if (hDevicehandle == IntPtr.Zero)
            {
                return false;
            }

            bool b = Win32.UnregisterDeviceNotification(hDevicehandle);
            hDevicehandle = IntPtr.Zero;

            if (true == b)
            {
                return true; ;
            }

            return false;
        }
    }

}
