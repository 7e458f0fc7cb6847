/*
 * Keeps a list of device interface path names for HID devices that pass a name filter. The list is
 * filled first by an enumeration and then by the window's device-change messages. The constructor
 * subscribes the main window to HID interface notifications and registers the devices already
 * present. The window procedure must then pass each device-change message to OnDeviceChange, which
 * adds arriving devices, reads a mode and wheel type from their product id, and drops removed
 * names. FSDevNotification does the Win32 registration and name reading, and CleanUp empties the
 * list and ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using WelmeniaJalnerioSdkDll;

namespace RalvaTia
{
    public class FSContainerDevice
    {
        #region attribute
        /// <summary>
        /// Symbolic link names accepted by RegisterDevice; UnregisterDevice matches them
        /// case-insensitively.
        /// </summary>
        protected List<string> m_listProductId;
        protected IntPtr m_frmMainHandle;
        protected IntPtr m_hDeviceInterface;

        #endregion

        #region constructor
        public FSContainerDevice(IntPtr hFrmMainHandle)
        {
            m_listProductId = new List<string>();// the list for contain vendorID, productID, interface and serial number
            m_hDeviceInterface = new IntPtr();

            // The handle must be stored before AttachedDeviceGet runs, because that method
            // subscribes this window for notifications.
            m_frmMainHandle = hFrmMainHandle;

            AttachedDeviceGet();
        }
        #endregion

        #region method

        /// <summary>
        /// DeviceMode, bJalnerioDeviceDetected and XboSwType are written only when a supported device
        /// arrives. A removal only drops its name from the list.
        /// </summary>
        public void OnDeviceChange(int msg, IntPtr wParam, IntPtr lParam, ref int DeviceMode, ref bool bJalnerioDeviceDetected, ref uint XboSwType)
        {
            Int32 intDBT = 0;
            String strMsg;
            Win32.DEV_BROADCAST_HDR dbc = new Win32.DEV_BROADCAST_HDR();

            // Captures the header for the device event
            if (lParam != IntPtr.Zero)
            {
                dbc = (Win32.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(Win32.DEV_BROADCAST_HDR));
                intDBT = dbc.dbch_devicetype;
            }

            // lParam is read only when it is non-zero, so for events without a header intDBT stays
            // 0 and neither device-type test below matches.
            switch (wParam.ToInt32())
            {
                case 0x8001: // DBT_DEVICEQUERYREMOVE
                    if (intDBT == 6) // DBT_DEVTYP_HANDLE
                    {
                        Win32.DEV_BROADCAST_HANDLE DevBrdHandle = new Win32.DEV_BROADCAST_HANDLE();
                        DevBrdHandle = (Win32.DEV_BROADCAST_HANDLE)Marshal.PtrToStructure(lParam, typeof(Win32.DEV_BROADCAST_HANDLE));
                    }
                    break;
                case 0x8000: // DBT_DEVICEARRIVAL

                    // For a header that is not a device interface, GetAttachedDeviceName returns
                    // an empty string, which RegisterDevice rejects, so the ref outputs keep their
                    // values.
                    strMsg = FSDevNotification.GetAttachedDeviceName(lParam);
                    //Analyze USB devices
                    if (RegisterDevice(strMsg) == true)
                    {
                        bJalnerioDeviceDetected = true; // we detected a supported device by our driver

                        DeviceMode = DeviceModeGet(strMsg, ref XboSwType);
                    }
                    break;//found in device
                case 0x8004: // DBT_DEVICEREMOVECOMPLETE
                    if (intDBT == 5) // DBT_DEVTYP_DEVICEINTERFACE
                    {
                        strMsg = FSDevNotification.GetAttachedDeviceName(lParam);
                        // A name that was never registered leaves the list as it is.
                        UnregisterDevice(strMsg);
                    }
                    break;
            }
        }

        public void AttachedDeviceGet()
        {
            // Holds up to 128 paths, stored by enumeration member index; slots past the last
            // interface found stay null.
            string[] strarrayDeviceName = new string[128];
            int iIndex = 0;

            int iJalnerioWheelCount = 0;

            var guidHidClass = Guid.Empty;
            Win32.HidD_GetHidGuid(ref guidHidClass);

            // Arrivals and removals after this call reach the window, which forwards them to
            // OnDeviceChange.
            FSDevNotification.SubscribeDeviceInterface(m_frmMainHandle, guidHidClass, out m_hDeviceInterface);

            // Get a list all of the HID devices in the system.
            if (FSDevNotification.FindDeviceFromGuid(guidHidClass, ref strarrayDeviceName) == true)
            {
                //Analyze data of USB device.
                iJalnerioWheelCount = strarrayDeviceName.Count(x => x != null);
                // Only the first count slots are read, so the paths must be packed from index 0
                // with no null gaps.
                for (iIndex = 0; iIndex < iJalnerioWheelCount; iIndex++)
                {
                    RegisterDevice(strarrayDeviceName[iIndex]);
                }
            }
        }

        private void UnregisterDevice(String SymbolicLinkName)
        {
            int idx = 0;
            // RemoveAt inside the foreach is followed at once by break, so the enumerator is never
            // advanced over the changed list; only the first match is removed.
            foreach (string item in m_listProductId)
            {
                if (string.Compare(SymbolicLinkName, item, true) == 0)
                {
                    m_listProductId.RemoveAt(idx);
                    break;
                }
                idx++;
            }
        }

        private bool RegisterDevice(String strSymbolicLinkName)
        {
            // Names without the substring "0eb7", in any case, are rejected; an empty name from
            // GetAttachedDeviceName also ends here.
            if (strSymbolicLinkName.ToLower().Contains("0eb7") == false)
            {
                return false; /* not a device we are interested in */
            }

            // Names containing "col02" or "col03" are rejected even when the first test passed.
            if (strSymbolicLinkName.ToLower().Contains("col02") ||
                strSymbolicLinkName.ToLower().Contains("col03")) //filter out the devices that are not interested
            {
                return false;
            }

            // There is no duplicate check, so a name seen both at enumeration and on arrival is
            // stored twice, and each removal takes out one copy.
            m_listProductId.Add(strSymbolicLinkName);
            return true;
        }


        private int DeviceModeGet(String strSymbolicLinkName, ref uint XboSwType)
        {
            XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;

            int ipos = strSymbolicLinkName.ToLower().IndexOf("pid");
            // The four characters after "pid" and one separator character are read as hex. For
            // example, "...pid_0f03..." gives strPid "0f03" and iPid 0x0F03, which falls in the
            // XBO range; its last character '3' selects CSLRMCL.
            string strPid = strSymbolicLinkName.Substring(ipos + 4, 4);
            UtilLogger.Log("FWheelEnumerator::DeviceModeGet strPid: " + strPid);
            int iPid = 0;

            // A name without "pid" gives ipos -1, so characters 3 to 6 are taken instead. Text
            // that is too short or not hex then makes Substring or int.Parse throw, and
            // OnDeviceChange does not catch it.
            iPid = int.Parse(strPid, System.Globalization.NumberStyles.HexNumber);

            // Covers 0x0F00 to 0x0F9F; a last character other than '0' to '5' keeps the CSWRUHX
            // default set above.
            if (iPid >= 0x0F00 && iPid < 0x0FA0)
            {
                if ('0' == strPid[3])
                {
                    XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                else if ('1' == strPid[3])
                {
                    XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X;
                }
                else if ('2' == strPid[3])
                {
                    XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                else if ('3' == strPid[3])
                {
                    XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL;
                }
                else if ('4' == strPid[3])
                {
                    XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2;
                }
                else if ('5' == strPid[3])
                {
                    XboSwType = JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }

                return FirmwareManager.MODE_PID.XBO;
            }
            else if (iPid >= 0x0E04 && iPid < 0x0EA0)
            {
                // Covers 0x0E04 to 0x0E9F; every other id, including those below 0x0E04, falls
                // through to PC.
                return FirmwareManager.MODE_PID.PS;
            }
            else
            {
                return FirmwareManager.MODE_PID.PC;
            }
        }


        public void CleanUp()
        {
            m_listProductId.Clear();

            // Passing by ref lets the call zero the handle, so a second CleanUp finds zero and
            // unregisters nothing.
            FSDevNotification.UnsubscribeDeviceInterface(ref m_hDeviceInterface);
            m_hDeviceInterface = IntPtr.Zero;
        }
        #endregion
    }
}
