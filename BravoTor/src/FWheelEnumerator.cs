using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BravoTor
{
    /// <summary>
    /// Keeps the list of connected wheels. It subclasses the form's window, so it sees every
    /// WM_DEVICECHANGE and updates WheelList before the form's own WndProc runs.
    /// </summary>
    public class FWheelEnumerator : NativeWindow
    {
        #region Member definitions
        List<FWheel> m_listWheel = new List<FWheel>();

        // HID class interface notification handle
        IntPtr m_hDeviceInterface = IntPtr.Zero;
        #endregion

        #region Constructors
        /// <summary>
        /// Subscribes hWnd for HID interface arrival and removal, then opens every wheel present.
        /// </summary>
        public FWheelEnumerator(IntPtr hWnd)
        {
            String[] devicePathName = new String[128];
            Guid hidGuid = Guid.Empty;

            AssignHandle(hWnd);

            Win32.HidD_GetHidGuid(ref hidGuid);

            FWHid.SubscribeDeviceInterface(hWnd, hidGuid, out m_hDeviceInterface);

            if (FWHid.FindDeviceFromGuid(hidGuid, ref devicePathName))
            {
                foreach (String devicePath in devicePathName)
                {
                    if (devicePath != null)
                    {
                        AddWheel(devicePath);
                    }
                }
            }
        }
        #endregion

        #region Properties
        public List<FWheel> WheelList
        {
            get { return m_listWheel; }
        }
        #endregion

        #region Methods
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == Win32.WM_DEVICECHANGE)
            {
                switch (m.WParam.ToInt32())
                {
                    case Win32.DBT_DEVICEARRIVAL:
                        AddWheel(FWHid.GetAttachedDeviceName(m));
                        break;

                    case Win32.DBT_DEVICEREMOVECOMPLETE:
                        RemoveWheel(FWHid.GetAttachedDeviceName(m));
                        break;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Opens the device when its path carries the vendor ID 0EB7.
        /// </summary>
        void AddWheel(String devicePath)
        {
            if (!devicePath.ToUpper().Contains("VID_0EB7"))
                return;

            m_listWheel.Add(new FWheel(devicePath));
        }

        void RemoveWheel(String devicePath)
        {
            FWheel wheel = m_listWheel.Find(w => string.Compare(w.DevicePath, devicePath, true) == 0);

            if (wheel != null)
            {
                wheel.Release();
                m_listWheel.Remove(wheel);
            }
        }

        /// <summary>
        /// Closes every wheel, ends the interface notification and releases the window.
        /// </summary>
        public void CleanUp()
        {
            foreach (FWheel wheel in m_listWheel)
            {
                wheel.Release();
            }
            m_listWheel.Clear();

            FWHid.UnsubscribeDeviceInterface(ref m_hDeviceInterface);

            ReleaseHandle();
        }
        #endregion
    }
}
