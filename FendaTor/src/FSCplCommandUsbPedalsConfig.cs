using WelmeniaJalnerioSdkDll;
using System;
using System.Runtime.InteropServices;

namespace FendaTor
{
    /// <summary>
    /// Configuration commands of USB pedals over their WHEEL_PERIPHERAL interface: calibration mode,
    /// axis limits and brake gain. An interface of IntPtr.Zero (pedals via the USB adapter) sends
    /// nothing.
    /// </summary>
    public class FSCplCommandUsbPedalsConfig
    {
        #region Private members

        private IntPtr m_pCmdUsbPedals = IntPtr.Zero;
        /// <summary>
        /// The SDK has no read-back of the brake gain: the last gain sent is kept here, starting at
        /// the slider's default.
        /// </summary>
        private int m_BrakeGain = 16;
        private int m_CSPv3BrakeGain = 16;

        /// <summary>
        /// 64-byte gain report sent through FSWheelHidCommandSend: report id, command, gain (low
        /// byte first). The command ids are this program's own numbering.
        /// </summary>
        private const byte HID_REPORT_ID = 0x01;
        private const byte HID_COMMAND_BRAKE_GAIN = 0xF9;
        private const byte HID_COMMAND_CSPV3_BRAKE_GAIN = 0xFA;

        #endregion

        public FSCplCommandUsbPedalsConfig(IntPtr pCmdUsbPedals, JalnerioSdkLibAdapter.FS_DEVICE_INFO DevicePedalsInfo)
        {
            m_pCmdUsbPedals = pCmdUsbPedals;
        }

        /// <summary>
        /// true switches the pedals to automatic calibration, false to manual (FSDeviceSdk passes
        /// the opposite of its manual-mode flag).
        /// </summary>
        public bool CalibrationModeSet(bool IsEnabled)
        {
            if (IntPtr.Zero == m_pCmdUsbPedals)
            {
                UtilLogger.Log("FSCplCommandUsbPedalsConfig::CalibrationModeSet failed! IntPtr.Zero == m_pCmdUsbPedals");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelPeripheralCalibrationModeSet(m_pCmdUsbPedals, IsEnabled));
        }

        /// <summary>
        /// false also when the mode cannot be read.
        /// </summary>
        public bool IsAutoCalibrationMode()
        {
            if (IntPtr.Zero == m_pCmdUsbPedals)
            {
                UtilLogger.Log("FSCplCommandUsbPedalsConfig::IsAutoCalibrationMode failed! IntPtr.Zero == m_pCmdUsbPedals");
                return false;
            }

            bool IsAutoCalibration = false;
            if (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != JalnerioSdkLibAdapter.FSWheelPeripheralIsAutoCalibrationMode(m_pCmdUsbPedals, ref IsAutoCalibration))
            {
                return false;
            }
            return IsAutoCalibration;
        }

        /// <summary>
        /// Stores the current position of an axis (PEDAL_AXIS) as its limit (PEDAL_AXIS_POSITION).
        /// </summary>
        public bool AxisCalibrate(int Axis, int Position)
        {
            if (IntPtr.Zero == m_pCmdUsbPedals)
            {
                UtilLogger.Log("FSCplCommandUsbPedalsConfig::AxisCalibrate failed! IntPtr.Zero == m_pCmdUsbPedals");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelPeripheralAxisCalibrate(m_pCmdUsbPedals, Axis, Position));
        }

        /// <summary>
        /// Asks the pedals for an input report, which ends the automatic calibration.
        /// </summary>
        public bool PedalsUsbReportTrigger(IntPtr pInterfaceCmdUsbPedals)
        {
            if (IntPtr.Zero == pInterfaceCmdUsbPedals)
            {
                UtilLogger.Log("FSCplCommandUsbPedalsConfig::PedalsUsbReportTrigger failed! IntPtr.Zero == pInterfaceCmdUsbPedals");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelUsbReportTrigger(pInterfaceCmdUsbPedals, 0));
        }

        public int BrakeGainGet()
        {
            return m_BrakeGain;
        }

        public bool BrakeGainSet(int Gain)
        {
            if (false == PrivateGainCommandSend(HID_COMMAND_BRAKE_GAIN, Gain))
            {
                return false;
            }
            m_BrakeGain = Gain;
            return true;
        }

        public int CSPv3BrakeGainGet()
        {
            return m_CSPv3BrakeGain;
        }

        public bool CSPv3BrakeGainSet(int Gain)
        {
            if (false == PrivateGainCommandSend(HID_COMMAND_CSPV3_BRAKE_GAIN, Gain))
            {
                return false;
            }
            m_CSPv3BrakeGain = Gain;
            return true;
        }

        private bool PrivateGainCommandSend(byte Command, int Gain)
        {
            if (IntPtr.Zero == m_pCmdUsbPedals)
            {
                UtilLogger.Log("FSCplCommandUsbPedalsConfig::PrivateGainCommandSend failed! IntPtr.Zero == m_pCmdUsbPedals");
                return false;
            }

            byte[] report = new byte[64];
            report[0] = HID_REPORT_ID;
            report[1] = Command;
            report[2] = (byte)(Gain & 0xFF);
            report[3] = (byte)((Gain >> 8) & 0xFF);

            IntPtr pReport = Marshal.AllocHGlobal(report.Length);
            Marshal.Copy(report, 0, pReport, report.Length);
            int ret = JalnerioSdkLibAdapter.FSWheelHidCommandSend(m_pCmdUsbPedals, pReport);
            Marshal.FreeHGlobal(pReport);

            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == ret);
        }
    }
}
