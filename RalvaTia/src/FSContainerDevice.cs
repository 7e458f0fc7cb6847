/*
 * Tracks which attached HID devices pass a name filter and works out a device's mode from the PID
 * in its symbolic link name. The constructor subscribes the given window handle to HID interface
 * notifications and registers the devices already present. OnDeviceChange takes the wParam and
 * lParam of a device-change notification: it adds names on arrival, removes them on removal, and
 * writes the detected mode back through its ref parameters. FindProductId queries the registered
 * list, and CleanUp empties the list and ends the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static RalvaTia.Win32;
using System.Windows;
using System.Runtime.InteropServices;


namespace RalvaTia
{
    public class FSContainerDevice
    {
        /// <summary>
        /// Holds full symbolic link names of registered devices, not bare product IDs. Duplicates
        /// are not filtered, so registering the same name again adds a second entry.
        /// </summary>
        protected List<string>      m_listProductId;
        protected IntPtr            m_frmMainHandle;
        /// <summary>
        /// Notification registration handle set by AttachedDeviceGet and released by CleanUp, which
        /// then resets it to zero.
        /// </summary>
        protected IntPtr            m_hDeviceInterface;


        public FSContainerDevice(IntPtr hFrmMainHandle)
        {
            m_listProductId                         = new List<string>();
            m_hDeviceInterface                      = new IntPtr();
            m_frmMainHandle                         = hFrmMainHandle;

            AttachedDeviceGet();
        }

        public void OnDeviceChange(int msg, IntPtr wParam, IntPtr lParam, ref int DeviceMode, ref Boolean bJalnerioDeviceDetected, ref UInt32 XboSwType)
        {
            DEV_BROADCAST_HDR hdr = new DEV_BROADCAST_HDR();
            
            string strName = string.Empty;
            int iHdr = 0;

            // iHdr stays 0 when lParam is null.
            if (lParam != IntPtr.Zero) iHdr = ((DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR))).dbch_devicetype;

            switch (wParam.ToInt32())
            {
                case (int)WMDeviceChange.DBT_DEVICEQUERYREMOVE:
                    // Only handle-type query-remove notifications get past this check; all others
                    // return without touching the ref outputs.
                    if ((int)DDeviceType.DBT_DEVTYP_HANDLE != iHdr) return;
                    hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                    DEV_BROADCAST_HANDLE ss = (DEV_BROADCAST_HANDLE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HANDLE));
                    break;

                case (int)WMDeviceChange.DBT_DEVICEARRIVAL:
                    strName = FSDevNotification.GetAttachedDeviceName(lParam);
                    // Arrival has no device-type check. Only names passing the filter change the
                    // outputs. This method never clears bJalnerioDeviceDetected.
                    if(true == RegisterDevice(strName))
                    {
                        bJalnerioDeviceDetected = true;

                        DeviceMode = DeviceModeGet(strName, out XboSwType);
                        UtilLogger.Log("OnDeviceChange::DBT_DEVICEARRIVAL >> " + strName, false);
                    }

                    break;

                case (int)WMDeviceChange.DBT_DEVICEQUERYREMOVEFAILED:
                    break;

                case (int)WMDeviceChange.DBT_DEVICEREMOVECOMPLETE:
                    // Removal is only handled for device-interface notifications; other types
                    // return with the list and the ref outputs unchanged.
                    if ((int)DDeviceType.DBT_DEVTYP_DEVICEINTERFACE != iHdr) return;

                    strName = FSDevNotification.GetAttachedDeviceName(lParam);

                    UnregisterDevice(strName);

                    UtilLogger.Log("OnDeviceChange::DBT_DEVICEREMOVECOMPLETE << " + strName, false);
                    
                    //No JALNERIO device detected, let's check if the detach device was one
                    if (true == strName.ToLower().Contains("0eb7"))
                    {
                        // The mode is recomputed from the removed device's own name, so DeviceMode
                        // and XboSwType describe that device, not whatever remains attached.
                        DeviceMode = DeviceModeGet(strName, out XboSwType);
                    }
                    
                    break;

                default:
                    break;
            }
        }

        public void AttachedDeviceGet()
        {
            string[] strDeviceList      = new string[128];
            int ii                      = 0;

            Guid hidGuid                = Guid.Empty;
            int DevCount                = 0;

            // Fetches the HID interface class GUID, subscribes the main window to notifications
            // for that class, then registers each HID device already present that passes
            // RegisterDevice's filter.
            Win32.HidD_GetHidGuid(ref hidGuid);

            FSDevNotification.SubscribeDeviceInterface(m_frmMainHandle, hidGuid, out m_hDeviceInterface);
            
            if (true ==FSDevNotification.FindDeviceFromGuid(hidGuid, ref strDeviceList))
            {
                // Only the non-null slots are counted, and that many are then walked from index 0,
                // so this relies on FindDeviceFromGuid filling the 128-slot array from the front.
                DevCount = (from x in strDeviceList where x != null select x).Count();

                for (ii = 0; ii < DevCount; ii++)
                {
                    RegisterDevice(strDeviceList[ii]);
                }
            }

            return;
        }

        void UnregisterDevice(string SymbolicLinkName)
        {
            int index = 0;



            foreach (var productId in m_listProductId)
            {
                // Case-insensitive whole-name match. Only the first matching entry is removed, and
                // returning at once avoids advancing the foreach over a list that was just
                // modified, which would throw InvalidOperationException.
                if (0 == string.Compare(SymbolicLinkName, productId, true))
                {
                    m_listProductId.RemoveAt(index);

                    return;
                }
                index++;
            }
        }

       bool RegisterDevice( string strSymbolicLinkName)
        {
            //make sure the device detected is actually a JALNERIO HID device
            if (false == strSymbolicLinkName.ToLower().Contains("0eb7"))
                return false;

            //skip COL02 and COL03
            if (strSymbolicLinkName.ToLower().Contains("col02") || strSymbolicLinkName.ToLower().Contains("col03"))
            {
                return false;
            }


            // Both checks compare lower-cased text, but the name is stored as given, in its
            // original case.
            m_listProductId.Add(strSymbolicLinkName);
            return true;
        }

        int DeviceModeGet(string strSymbolicLinkName, out UInt32 XboSwType)
        {
            XboSwType   = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
            // Worked example: for a name containing "pid_0f03", IndexOf finds "pid" and the
            // 4-character skip passes "pid" and its separator. strPid is then "0f03" and iPid is
            // 0xF03, which falls in the first range; the last character '3' selects CSLRMCL and
            // the method returns XBO. Hex digits '6' to '9' and 'a' to 'f' in that position keep
            // the CSWRUHX default.
            int iPidStart = strSymbolicLinkName.ToLower().IndexOf("pid");
            String strPid = strSymbolicLinkName.Substring(iPidStart + 4, 4);        //we get the string after pid#.
            UtilLogger.Log("FWheelEnumerator::DeviceModeGet strPid: " + strPid, false);

            // If the four characters are not hex, int.Parse throws FormatException to the caller.
            int iPid = int.Parse(strPid, System.Globalization.NumberStyles.HexNumber);

            if (iPid >= 0xF00 && iPid < 0xFA0)
            {
                //Wheel PIDs: the last digit identifies the steering wheel type
                if ('0' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                else if ('1' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X;
                }
                else if ('2' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                else if ('3' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL;
                }
                else if ('4' == strPid[3])
                {

                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2;
                }
                else if ('5' == strPid[3])
                {
                    XboSwType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX;
                }
                return FirmwareManager.MODE_PID.XBO;        // all wheels since CSW are shared between Jalnerio and Microsoft PID ranges
            }
            else if (iPid >= 0xE04 && iPid < 0xEA0)
            {
                // Example: "0e05" gives 0xE05, which is inside [0xE04, 0xEA0), so the result is
                // PS. XboSwType keeps its default in every branch except the first.
                return FirmwareManager.MODE_PID.PS;    // Playstation/ PC DD devices
            } // USB WHEEL related PID starts from here
            else if (iPid >= 0xA700 && iPid <= 0xA701)
            {
                return FirmwareManager.MODE_PID.PC_USB_SW;
            }
            else if (iPid == 0xA702)
            {
                return FirmwareManager.MODE_PID.PC_USB_SW_BENTLEY;
            }
            else
            {
                //Uninitizalized or error
                return FirmwareManager.MODE_PID.PC;             // Wheel Base pids for Win PC
            }
        }

        public bool FindProductId(string ProductId)
        {

            Boolean bDeviceExist = false;
            // Matches by case-insensitive substring, so "PID_0F03" finds any registered name
            // containing "pid_0f03". An empty string matches whenever the list is non-empty.
            String  PidName = ProductId.ToLower();

            foreach (var listProductId in m_listProductId)
            {
                if(true == listProductId.ToLower().Contains(PidName))
                {
                    bDeviceExist = true;
                    break;
                }
            }

            return bDeviceExist;
        }

        public void CleanUp()
        {
            m_listProductId.Clear();

           FSDevNotification.UnsubscribeDeviceInterface(ref m_hDeviceInterface);
           m_hDeviceInterface = new IntPtr();

        }
    }

}
