using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RaldeVex
{
	/// <summary>
	/// Owns the list of connected wheel devices and the window-level HID interface notification.
	/// Build it on the thread that owns the main window, since every device registration and the
	/// list itself are tied to that handle.
	/// </summary>
	public class FSHidContainer
	{
		#region Definition

		// Device storage
		protected ObservableCollection<FSHid> m_ListHid;

		// Main window handle
		protected IntPtr m_frmMainHandle;

		// Device interface notification handle
		protected IntPtr m_hDeviceInterface;

		#endregion

		#region Constructor

		/// <summary>
		/// Public constructors
		/// </summary>
		public FSHidContainer(IntPtr hFrmMainHandle, ref bool hasDeviceError)
		{
			m_ListHid = new ObservableCollection<FSHid>();
			m_hDeviceInterface = IntPtr.Zero;
			m_frmMainHandle = hFrmMainHandle;

            // Runs before the device scan so the setup helper can reattach filters and re-enable
            // devices first, and the devices found next are in their repaired state.
            AttachedDeviceYellowMarkCheckAndFix(ref hasDeviceError);
            DisabledDeviceCheckAndFix();
            AttachedDeviceGet(); // Get the hid device devicepath
		}

		#endregion

		#region Methods

		/// <summary>
		/// Detect DeviceChange event(Plug and Play event) of SystemEvents
		/// Need to modify(HID / CLASS)
		/// </summary>
		/// <param name="msg">WM_DEVICECHANGE message</param>
		/// <param name="wParam">DBT_DEVICEARRIVAL etc.</param>
		/// <param name="lParam">pointer to device details/DEV_BROADCAST_DEVICEINTERFACE structures</param>
        public void OnDeviceChange(int msg, IntPtr wParam, IntPtr lParam, ref bool hasDeviceError)
        {
            Win32.DEV_BROADCAST_HDR pDevHdr = new Win32.DEV_BROADCAST_HDR();
            string strSymbolicLinkName = string.Empty;
            Int32 DeviceType = 0;
            IntPtr hDev = IntPtr.Zero;

            if (lParam != IntPtr.Zero)
            {
                // Only the common header is read here. The full structure is read later, once
                // dbch_devicetype says which layout lParam points to.
                pDevHdr = (Win32.DEV_BROADCAST_HDR)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(Win32.DEV_BROADCAST_HDR));
                DeviceType = pDevHdr.dbch_devicetype;
            }

            switch (wParam.ToInt32())
            {
                case Win32.DBT_DEVICEARRIVAL:
                    // try get device name(no device name info for wireless devices)
                    strSymbolicLinkName = FSDevNotification.GetAttachedDeviceName(lParam);
                    RegisterDevice(strSymbolicLinkName);
                    break;

                case Win32.DBT_DEVICEREMOVECOMPLETE:
                    // Interface removals carry the symbolic link name. Handle removals arrive as a
                    // different type and are skipped here.
                    if (DeviceType != Win32.DBT_DEVTYP_DEVICEINTERFACE)
                        break;

                    // try get device name(no device name info for wireless devices)
                    strSymbolicLinkName = FSDevNotification.GetAttachedDeviceName(lParam);
                    UnregisterDevice(strSymbolicLinkName);
                    break;

                // Query-remove comes through the per-device handle notification, so the device is
                // found by comparing handles, not by name.
                case 0x8001: // DBT_DEVICEQUERYREMOVE
                    if (DeviceType != Win32.DBT_DEVTYP_HANDLE)
                        break;

                    hDev = ((Win32.DEV_BROADCAST_HANDLE)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(Win32.DEV_BROADCAST_HANDLE))).dbch_handle;

                    // UnregisterDevice changes m_ListHid, so the loop has to break right after the
                    // match or the enumerator throws.
                    foreach (FSHid objHid in m_ListHid)
                    {
                        if (hDev == objHid.DeviceHandle.DangerousGetHandle())
                        {
                            UnregisterDevice(objHid.SymbolicLinkName);
                            hDev = IntPtr.Zero;
                            break;
                        }
                    }
                    break;

                // A node change can mean a device dropped into an error or disabled state, so the
                // registry-driven repairs run again here.
                case Win32.DBT_DEVNODES_CHANGED:
                    AttachedDeviceYellowMarkCheckAndFix(ref hasDeviceError);
                    DisabledDeviceCheckAndFix();
                    break;

            }
        }

		/// <summary>
		/// Get device path of attached hid device 
		/// </summary>
		/// <returns>Formatted data</returns>
		public void AttachedDeviceGet()
		{
			// Holds at most 128 paths. EnumInterfaces writes by enumeration index, so more than
			// 128 HID interfaces would go past the end of this array.
			string[] detailDeviceInfo = new string[128];
			int hr = 0;
			Guid tGuid = Guid.Empty;

			// Get the HID GUID
			Win32.HidD_GetHidGuid(ref tGuid);
			
			// Get device notification for the HID class
			FSDevNotification.SubscribeDeviceInterface(m_frmMainHandle, tGuid, out m_hDeviceInterface);

			// Detect all HID device attached status 
			if (FSDevNotification.FindDeviceFromGuid(tGuid, ref detailDeviceInfo) == false)
				return;

			// A failed detail read leaves a null slot, so the whole array is walked and null slots
			// are skipped.
			for (hr = 0; hr < detailDeviceInfo.Length; hr++)
			{
				if (detailDeviceInfo[hr] != null)
					RegisterDevice(detailDeviceInfo[hr]);
			}
		}

		/// <summary>
		/// Remove the attached hid device
		/// </summary>
		private void UnregisterDevice(string SymbolicLinkName)
		{
			Int32 nIndex = 0;
			foreach (FSHid objHid in m_ListHid)
			{
				// Case-insensitive compare, because the path in a notification and the enumerated
				// path can differ in letter case.
				if (string.Compare(SymbolicLinkName, objHid.SymbolicLinkName, true) == 0)
				{
                    // Release closes the collection handles before the entry is removed from the
                    // list.
                    objHid.Release();
					m_ListHid.RemoveAt(nIndex);
					break;
				}
				nIndex++;
			}
		}

		/// <summary>
		/// Add the attached hid device
		/// </summary>
		private bool RegisterDevice(string strSymbolicLinkName)
		{
            // check vid
            if (!strSymbolicLinkName.ToLower().Contains("0eb7")) // vendor id
            {
                return false;
            }

            // pc and ffb ports only
            if (strSymbolicLinkName.ToLower().Contains("col02") || strSymbolicLinkName.ToLower().Contains("col03"))
            {
                return false;
            }

            // good to register
            FSHid objHid = new FSHid(strSymbolicLinkName);
            // Subscribe per-device handle notifications so that a query-remove can close the
            // handle and let the removal go ahead.
            objHid.EvtDeviceNotificationSubscribe(m_frmMainHandle);
            m_ListHid.Add(objHid);

            return true;
		}

		/// <summary>
		/// Clean up
		/// </summary>
		public void CleanUp()
        {
            try
            {
                // remove all devices
                for (int nCount = m_ListHid.Count, i = 0; i < nCount; i++)
                {
                    UnregisterDevice(m_ListHid[0].SymbolicLinkName);
                }
                m_ListHid.Clear();

                // Any exception here is swallowed, so a fault during teardown leaves the remaining
                // handles as they are.
                FSDevNotification.UnsubscribeDeviceInterface(ref m_hDeviceInterface);
                m_hDeviceInterface = IntPtr.Zero;
                m_frmMainHandle = IntPtr.Zero;
            }
            catch(Exception ex)
            {
                // n/a
            }
		}

        #endregion

        #region Properity

        /// <summary>
        /// Obtaining a Hid device item collection
        /// </summary>
        public ObservableCollection<FSHid> ListDevice
        {
            get { return m_ListHid; }
        }

        #endregion

        #region NESTED PARTS

        /// <summary>
        /// Reports through SetupRepairRequired, which is cleared on entry, whether the filter
        /// service is missing and the installer must repair it. The registry flag holds the product
        /// id found by the check.
        /// </summary>
        private void AttachedDeviceYellowMarkCheckAndFix(ref bool SetupRepairRequired)
        {
            // reset
            SetupRepairRequired = false;

            // run a check for yellow mark error
            FSHid.YellowMarkErrorCheck();

            // get the product id flagged by the yellow mark check
            int productId = 0;
            object regValue = FSUtil.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "YellowMark");
            if (regValue == null)
            {
                FSUtil.Log("AttachedDeviceYellowMarkCheckAndFix null == regValue");
                return;
            }

            // The cast assumes a DWORD value. Any other registry type throws here.
            productId = (int)regValue;
            if (productId == 0)
            {
                FSUtil.Log("AttachedDeviceYellowMarkCheckAndFix 0 == regValue");
                return;
            }

            if (!FSUtil.IsModePC(productId))
            {
                FSUtil.Log("AttachedDeviceYellowMarkCheckAndFix false == FSUtil.IsModePC");
                return;
            }

            // reset and continue
            FSUtil.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "YellowMark", 0, Microsoft.Win32.RegistryValueKind.DWord);
            object regTemp = FSUtil.RegistryValueGet("SYSTEM\\CurrentControlSet\\Services\\JalnerioWheelFilterUsb", "Start");
            if (regTemp == null)
            {
                FSUtil.Log("AttachedDeviceYellowMarkCheckAndFix null == regTemp! requires repair via installer...");
                SetupRepairRequired = true;
                return;
            }

            // run setup customaction
            FSHid.SoftwareFirstInstallExecute(productId);
        }

        /// <summary>
        /// Re-enables the device whose product id is in the Disabled flag, then clears the flag so
        /// this happens only once.
        /// </summary>
        private void DisabledDeviceCheckAndFix()
        {
            // check reg key flag
            object regValue = FSUtil.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "Disabled");
            if (regValue == null)
            {
                // n/a
                return;
            }

            // check if reminder is required
            int hid = (int)regValue;
            if (hid == 0)
            {
                // n/a
                return;
            }
            
            // reset
            FSUtil.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", "Disabled", 0, Microsoft.Win32.RegistryValueKind.DWord);

            // device manager enable
            FSHid.DevMngrEnableDevice(hid);
        }

        #endregion
    }
}
