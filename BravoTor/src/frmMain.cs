/*
 * Shows the input of a connected wheel device and sends it test commands; it also records a mode
 * choice for the adapter. A device-change message rebuilds the wheel list and selects entry 0, and
 * that selection sets m_IndexSelectedWheel. On each tmrPoll tick the form starts an asynchronous
 * read of the selected wheel's input report. The read callback fills the shared static
 * m_deviceState and calls UpdateDisplay, which moves onto the UI thread. The mode buttons set
 * m_valUpdateCsusb and close the form, and the FormClosing handler writes that value to the
 * registry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

#pragma warning disable 0168

namespace BravoTor
{
    public partial class frmMain : Form
    {
        #region Member definitions
        /// <summary>
        /// Created in frmMain_Load from the form's window handle, so it is null until Load has run;
        /// every handler below reads WheelList from it.
        /// </summary>
        FWheelEnumerator m_WheelMap;
        /// <summary>
        /// Written by GetDeviceState on the read-callback thread and read by UpdateDisplay on the
        /// UI thread; UpdateDisplay scans buttonState indices 0 to 127.
        /// </summary>
        static Win32.DEVICE_STATE m_deviceState = new Win32.DEVICE_STATE(128);

        /// <summary>
        /// Has UpdateDisplay's signature so UpdateDisplay can pass itself to Control.Invoke.
        /// </summary>
        delegate void DelegateOnUpdateDisplay(object sender, EventArgs ea);

        // Index of the wheel to be used
        int m_IndexSelectedWheel;

        /// <summary>
        /// Set on every poll tick to half the selected wheel's WheelRotation; UpdateDisplay uses it
        /// to scale the raw steering axis into degrees.
        /// </summary>
        long m_nWheelRotation;

        //Var used to store CSUSB type
        FW_CSUSB_TYPE m_csusbType;
        /// <summary>
        /// 1 when the clicked mode button differs from m_csusbType, else 0; it stays 0 if the form
        /// closes without a mode button.
        /// </summary>
        int m_valUpdateCsusb;
        #endregion

        #region Constructors
        public frmMain()
        {
            InitializeComponent();
        }
        #endregion


        #region Form Events

        /// <summary>
        /// Reads the stored adapter type from the registry value "ActiveCsusb" and casts it to
        /// FW_CSUSB_TYPE for the mode buttons to compare against.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            MaximizeBox = false;

            //Instantiate a new wheelenumerater
            m_WheelMap= new FWheelEnumerator(this.Handle);

            //Read CSUSB type
            m_csusbType = (FW_CSUSB_TYPE)FWUtil.RegistryValueRead("ActiveCsusb");
        }

        /// <summary>
        /// Rebuilds the wheel list on WM_DEVICECHANGE before default processing; any exception
        /// here, including one from the rebuild, closes the form.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                if (m.Msg == (int)Win32.WM_DEVICECHANGE)
                {
                    DisplayConnectedDevice();
                }

                base.WndProc(ref m);
            }
            catch (Exception ex)
            {
                this.Close();
            }
        }

        /// <summary>
        /// After Clear, SelectedIndex is -1, so setting it to 0 raises SelectedIndexChanged, which
        /// resets m_IndexSelectedWheel to 0 and empties the pressed-buttons list.
        /// </summary>
        void DisplayConnectedDevice()
        {
            lstWheels.Items.Clear();

            foreach (FWheel wheel in m_WheelMap.WheelList)
            {
                lstWheels.Items.Add(wheel.WheelModel);

                wheel.UpdateStartRecordFlag(0);
            }

            if (m_WheelMap.WheelList.Count > 0)
            {
                lstWheels.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Only starts the read and returns at once; the buffer, sized to the report length,
        /// travels as the async state and is parsed in GetInputReportData.
        /// </summary>
        public void ReadInputFromDevice()
        {
            //If no wheel list is detected, return
            if (m_WheelMap.WheelList.Count == 0)
                return;

            byte[] e = null;

            //If no device connected, do nothing
            if (m_WheelMap.WheelList[m_IndexSelectedWheel].Capabilities.InputReportByteLength <= 0)
                return;

            e = new byte[m_WheelMap.WheelList[m_IndexSelectedWheel].Capabilities.InputReportByteLength];

            if (m_WheelMap.WheelList[m_IndexSelectedWheel].FileStreamDeviceData.CanRead)
            {
                try
                {
                    m_WheelMap.WheelList[m_IndexSelectedWheel].FileStreamDeviceData.BeginRead(e, 0, e.Length, GetInputReportData, e);
                }
                catch (IOException exception)
                {
                    //Do nothing
                }
            }

            e = null;
        }

        /// <summary>
        /// Runs on the thread that completes the read, not the UI thread; every exception,
        /// including parse or display failures, is swallowed, so a failed report just leaves the
        /// display unchanged.
        /// </summary>
        private void GetInputReportData(IAsyncResult ar)
        {
            byte[] readBuffer = null;
            string tempstr = string.Empty;

            try
            {
                readBuffer = (byte[])ar.AsyncState;
                m_WheelMap.WheelList[m_IndexSelectedWheel].FileStreamDeviceData.EndRead(ar);

                if (ar.IsCompleted)
                {
                    for (int i = 0; i <= readBuffer.Length - 1; i++)
                    {
                        tempstr = tempstr + " " + string.Format("{0:X2} ", readBuffer[i]);
                    }

                    bool bReadOk = m_WheelMap.WheelList[m_IndexSelectedWheel].GetDeviceState(m_WheelMap.WheelList[m_IndexSelectedWheel].DeviceHandle, readBuffer, ref m_deviceState);

                    if (bReadOk)
                    {
                        UpdateDisplay(null, null);
                    }
                }
            }
            catch (Exception exception)
            {

            }
            readBuffer = null;
        }

        /// <summary>
        /// Persists the mode choice under "UpdateCsusb" before the wheel enumerator releases its
        /// devices.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            FWUtil.RegistryValueWrite("UpdateCsusb", m_valUpdateCsusb);

            m_WheelMap.CleanUp();
        }
        #endregion

        #region UI Timers
        /// <summary>
        /// ReadInputFromDevice guards an empty list itself, so it is called before the count check.
        /// </summary>
        private void tmrPoll_Tick(object sender, EventArgs e)
        {
            ReadInputFromDevice();

            //If no device connected, do nothing
            if (m_WheelMap.WheelList.Count == 0)
                return;

            m_WheelMap.WheelList[m_IndexSelectedWheel].ReloadRegistrySettings();

            m_nWheelRotation = m_WheelMap.WheelList[m_IndexSelectedWheel].WheelRotation;

            // Example: a WheelRotation of 900 gives 450.
            m_nWheelRotation = m_WheelMap.WheelList[m_IndexSelectedWheel].WheelRotation / 2;
        }
        #endregion

        #region Display Update
        private void UpdateDisplay(object sender, EventArgs ea)
        {
            // A call from the read callback re-enters itself synchronously on the UI thread and
            // stops, so all control access below happens on that thread.
            if ((txtLX.InvokeRequired) || (lstPressedbuttons.InvokeRequired) || (txtAngleDegrees.InvokeRequired))
            {
                DelegateOnUpdateDisplay method = new DelegateOnUpdateDisplay(UpdateDisplay);
                this.Invoke(method, new object[] { sender, new EventArgs() });
                return;
            }


            double newValue;
            int nDegreeString;

            //Get the new said values from UI
            if (Convert.ToInt32(txtLX.Text) != m_deviceState.lAxisX)
            {
                txtLX.Text = m_deviceState.lAxisX.ToString();

                // Maps the axis range 0 to 65535 onto plus or minus half of m_nWheelRotation, then
                // doubles it, so the shown angle spans plus or minus WheelRotation/2. With a value
                // of 450: 65535 gives 450 - 225 = 225, and 225*2 + 0.5 truncates to 450; 32767
                // gives about -0.003 and ends at 0.
                newValue = ((m_nWheelRotation * m_deviceState.lAxisX) / 65535.0);

                newValue = newValue - (m_nWheelRotation / 2);

                nDegreeString = (int)((newValue * 2.0) + 0.5);

                // The cast truncates toward zero, so negative values come out one too high. With 0
                // on the axis, -225*2 + 0.5 = -449.5, which casts to -449 and is decremented here
                // to -450, mirroring the positive end.
                if (nDegreeString < 0)
                {
                    nDegreeString--;
                }

                txtAngleDegrees.Text = nDegreeString.ToString();
            }


            // Check if any button has been pressed and display those that are currently pressed
            for (int i = 0; i < 128; i++)
            {
                if (m_deviceState.buttonState[i])
                {
                    lstPressedbuttons.Items.Add("DIRECT INPUT #  " + i);              
                    lstPressedbuttons.SelectedIndex = lstPressedbuttons.Items.Count -1;
                }
            }

            // Check if the POV Hat Switch is toggled
            if (m_deviceState.lHat < 8)
            {
                lstPressedbuttons.Items.Add("POV HAT SWITCH #  " + m_deviceState.lHat);
                lstPressedbuttons.SelectedIndex = lstPressedbuttons.Items.Count - 1;
            }

            // Gas, brake and clutch show the Z, Rz and Y axes, and each box is rewritten only when
            // its value changed.
            if (Convert.ToInt32(txtGas.Text) != m_deviceState.lAxisZ)
            {
                txtGas.Text = m_deviceState.lAxisZ.ToString();
            }

            if (Convert.ToInt32(txtBrake.Text) != m_deviceState.lAxisRz)
            {
                txtBrake.Text = m_deviceState.lAxisRz.ToString();
            }

            if (Convert.ToInt32(txtClutch.Text) != m_deviceState.lAxisY)
            {
                txtClutch.Text = m_deviceState.lAxisY.ToString();
            }

            int nAxisX = Convert.ToInt32(txtAnalogX.Text);

            if (nAxisX != m_deviceState.lAxisRx)
            {
                txtAnalogX.Text = m_deviceState.lAxisRx.ToString();

                int nValue = nAxisX;
            }

            int nAxisY = Convert.ToInt32(txtAnalogY.Text);

            if (nAxisY != m_deviceState.lAxisRy)
            {
                txtAnalogY.Text = m_deviceState.lAxisRy.ToString();

                int nValue = nAxisY;
            }  
        }
        #endregion

        #region Button Events
        /// <summary>
        /// A negative index means no selection and is ignored; a new wheel starts with an empty
        /// pressed-buttons list.
        /// </summary>
        private void lstWheels_SelectedIndexChanged(object sender, EventArgs e)
        {
            //If no device connected, do nothing
            if (m_WheelMap.WheelList.Count == 0)
                return;

            int lstindex = lstWheels.SelectedIndex;

            if (lstindex < 0)
                return;

            lstPressedbuttons.Items.Clear();
            m_IndexSelectedWheel = lstWheels.SelectedIndex;
        }

        /// <summary>
        /// Always targets the first wheel, not the selected one. The two commands differ only in
        /// their last argument, 0x01 and then 0x00, and Sleep blocks the UI thread for the second
        /// between them.
        /// </summary>
        private void btnVibrate_Click(object sender, EventArgs e)
        {
            //If no device connected, do nothing
            if (m_WheelMap.WheelList.Count == 0)
                return;

            //Will trigger a ringing for 1 second
            m_WheelMap.WheelList[0].SendCommand(0, 0xF8, 0x09, 0x01,
                0x03,
                0xff,
                0xff,
                0x01);

            Thread.Sleep(1000);

            m_WheelMap.WheelList[0].SendCommand(0, 0xF8, 0x09, 0x01,
                0x03,
                0xff,
                0xff,
                0x00);
        }

        /// <summary>
        /// The first loop sets bits 8 down to 0 of a 9-bit mask (0x100, 0x180, up to 0x1FF), and
        /// the second clears bits 0 up to 8 (0x1FE down to 0x000). Each of the 18 steps sends the
        /// high byte and then the low byte to the first wheel, blocking 50 ms each time.
        /// </summary>
        private void btnLEDTest_Click(object sender, EventArgs e)
        {
            //If no device connected, do nothing
            if (m_WheelMap.WheelList.Count == 0)
                return;

            byte size = 9;
            ushort val = 0;

            for (int i = size - 1; i >= 0; --i)
            {
                ushort mask = (ushort)(1 << i);
                val |= mask;
                byte axis_0 = (byte)(val & 0xff);
                byte axis_1 = (byte)(val >> 8);

                //Issue a LED light command every 50ms
                m_WheelMap.WheelList[0].SendCommand(0, 0xF8, (byte)0x09, (byte)0x08,
                    axis_1,
                    axis_0,
                    0,
                    0);

                Thread.Sleep(50);
            }

            for (int i = 0; i < size; ++i)
            {
                ushort mask = (ushort)(1 << i);
                val &= (ushort)~mask;
                byte axis_0 = (byte)(val & 0xff);
                byte axis_1 = (byte)(val >> 8);

                //Issue a LED light command every 50ms
                m_WheelMap.WheelList[0].SendCommand(0, 0xF8, (byte)0x09, (byte)0x08,
                    axis_1,
                    axis_0,
                    0,
                    0);

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Flags an update only when handbrake mode differs from the stored type; Close raises
        /// frmMain_FormClosing, which writes the flag.
        /// </summary>
        private void btnHB_Click(object sender, EventArgs e)
        {
            m_valUpdateCsusb = 0;

            if (m_csusbType != FW_CSUSB_TYPE.HB)
            {
                m_valUpdateCsusb = 1;
            }

            this.Close();
        }

        /// <summary>
        /// Same as btnHB_Click, compared against shifter mode.
        /// </summary>
        private void btnGS_Click(object sender, EventArgs e)
        {
            m_valUpdateCsusb = 0;

            if (m_csusbType != FW_CSUSB_TYPE.GS)
            {
                m_valUpdateCsusb = 1;
            }

            this.Close();
        }

        /// <summary>
        /// Same as btnHB_Click, compared against pedal mode.
        /// </summary>
        private void btnPedal_Click(object sender, EventArgs e)
        {
            m_valUpdateCsusb = 0;

            if (m_csusbType != FW_CSUSB_TYPE.PEDAL)
            {
                m_valUpdateCsusb = 1;
            }

            this.Close();
        }
        #endregion
    }
}
