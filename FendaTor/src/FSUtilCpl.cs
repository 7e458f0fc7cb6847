using WelmeniaJalnerioSdkDll;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace FendaTor
{
    /// <summary>
    /// Control panel helpers: calibrations and device tests over the SDK interfaces the callers
    /// pass, the positions of buttons and gears on the product pictures, the D-pad icons and the
    /// timers that keep a test button disabled while its test runs. An interface pointer of
    /// IntPtr.Zero means the device has no such interface: nothing is sent and false is returned.
    /// </summary>
    public static class FSUtilCpl
    {
        #region Private members

        /// <summary>
        /// 64-byte test command report sent through FSWheelHidCommandSend: report id, command,
        /// test id. The test ids are this program's own numbering.
        /// </summary>
        private const byte HID_REPORT_ID = 0x01;
        private const byte HID_COMMAND_TEST = 0xF8;
        private const byte TEST_LED_7SEGMENT = 0x01;
        private const byte TEST_LED_REV = 0x02;
        private const byte TEST_LED_STRIPE = 0x03;
        private const byte TEST_LED_REV_BASE = 0x04;
        private const byte TEST_LED_FLAG = 0x05;
        private const byte TEST_LED_BME = 0x06;
        private const byte TEST_LED_BUTTONS = 0x07;
        private const byte TEST_LED_BUTTONS_DEFAULT = 0x08;
        private const byte TEST_OLED = 0x09;
        private const byte TEST_FORCE_FEEDBACK = 0x0A;
        private const byte TEST_VIBRATION = 0x0B;
        private const byte TEST_MOTOR_PEDAL_GAS = 0x0C;
        private const byte TEST_MOTOR_PEDAL_BRAKE = 0x0D;

        /// <summary>
        /// Placeholder layout of the button positions (the rim pictures are not in the project):
        /// a grid of BUTTON_COLUMNS columns, BUTTON_PITCH pixels apart.
        /// </summary>
        private const int BUTTON_COLUMNS = 8;
        private const int BUTTON_PITCH = 40;

        #endregion

        #region Calibrations

        public static bool WheelCenterCalibration(IntPtr pInterfaceCmdWheel)
        {
            if (IntPtr.Zero == pInterfaceCmdWheel)
            {
                UtilLogger.Log("FSUtilCpl::WheelCenterCalibration failed! IntPtr.Zero == pInterfaceCmdWheel");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelCenterCalibrate(pInterfaceCmdWheel));
        }

        public static bool MotorSensorCalibration(IntPtr pInterfaceCmdWheel)
        {
            if (IntPtr.Zero == pInterfaceCmdWheel)
            {
                UtilLogger.Log("FSUtilCpl::MotorSensorCalibration failed! IntPtr.Zero == pInterfaceCmdWheel");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrate(pInterfaceCmdWheel));
        }

        public static bool EraseMotorSensorCalibration(IntPtr pInterfaceCmdWheel)
        {
            if (IntPtr.Zero == pInterfaceCmdWheel)
            {
                UtilLogger.Log("FSUtilCpl::EraseMotorSensorCalibration failed! IntPtr.Zero == pInterfaceCmdWheel");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelMotorSensorCalibrationErase(pInterfaceCmdWheel));
        }

        /// <summary>
        /// Store false starts the H-pattern calibration (neutral), true stores the current gear.
        /// </summary>
        public static bool ShifterCalibration(IntPtr pInterfaceCmdWheel, bool Store)
        {
            if (IntPtr.Zero == pInterfaceCmdWheel)
            {
                UtilLogger.Log("FSUtilCpl::ShifterCalibration failed! IntPtr.Zero == pInterfaceCmdWheel");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelShifterCalibrate(pInterfaceCmdWheel, Store));
        }

        /// <summary>
        /// Position is PEDAL_AXIS_POSITION.MIN or MAX of the USB adapter's handbrake axis.
        /// </summary>
        public static bool HandbrakeCalibration(IntPtr pInterfaceCmdUsbAdapterHandbrake, int Position)
        {
            if (IntPtr.Zero == pInterfaceCmdUsbAdapterHandbrake)
            {
                UtilLogger.Log("FSUtilCpl::HandbrakeCalibration failed! IntPtr.Zero == pInterfaceCmdUsbAdapterHandbrake");
                return false;
            }
            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == JalnerioSdkLibAdapter.FSWheelPeripheralAxisCalibrate(pInterfaceCmdUsbAdapterHandbrake, JalnerioSdkLibAdapter.PEDAL_AXIS.HANDBRAKE, Position));
        }

        #endregion

        #region Device tests

        public static bool TestCmdLed7SegmentSend(IntPtr pInterfaceCmdWheelSevenSegmentLedDisplay)
        {
            return PrivateTestCommandSend(pInterfaceCmdWheelSevenSegmentLedDisplay, TEST_LED_7SEGMENT);
        }

        /// <summary>
        /// Rev LEDs of the rim when it has them, else those of the base.
        /// </summary>
        public static bool TestCmdLedRevSend(IntPtr pInterfaceCmdWheelLedRevsRim, IntPtr pInterfaceCmdWheelLedRevsBase)
        {
            return PrivateTestCommandSend((IntPtr.Zero != pInterfaceCmdWheelLedRevsRim) ? pInterfaceCmdWheelLedRevsRim : pInterfaceCmdWheelLedRevsBase, TEST_LED_REV);
        }

        public static bool TestCmdLedStripeSend(IntPtr pInterfaceCmdWheelLedRevsRim, IntPtr pInterfaceCmdWheelLedRevsBase)
        {
            return PrivateTestCommandSend((IntPtr.Zero != pInterfaceCmdWheelLedRevsRim) ? pInterfaceCmdWheelLedRevsRim : pInterfaceCmdWheelLedRevsBase, TEST_LED_STRIPE);
        }

        public static bool TestCmdBaseLedRevSend(IntPtr pInterfaceCmdWheelLedRevsBase)
        {
            return PrivateTestCommandSend(pInterfaceCmdWheelLedRevsBase, TEST_LED_REV_BASE);
        }

        /// <summary>
        /// Rev LEDs first, then the flag LEDs.
        /// </summary>
        public static bool TestCmdLedFlagLedRevSend(uint SteeringWheelType, IntPtr pInterfaceCmdWheelLedRevsRim, IntPtr pInterfaceCmdWheelLedRevsBase, IntPtr pInterfaceCmdWheelLedFlags)
        {
            bool ret = TestCmdLedRevSend(pInterfaceCmdWheelLedRevsRim, pInterfaceCmdWheelLedRevsBase);
            return PrivateTestCommandSend(pInterfaceCmdWheelLedFlags, TEST_LED_FLAG, (byte)SteeringWheelType) && ret;
        }

        /// <summary>
        /// LEDs of the button module: its rev LEDs and its flag LEDs.
        /// </summary>
        public static bool TestBMELeds(IntPtr pInterfaceCmdWheelLedRevsRim, IntPtr pInterfaceCmdWheelLedFlags)
        {
            bool ret = PrivateTestCommandSend(pInterfaceCmdWheelLedRevsRim, TEST_LED_BME);
            return PrivateTestCommandSend(pInterfaceCmdWheelLedFlags, TEST_LED_BME) && ret;
        }

        public static bool TestButtonLeds(uint SteeringWheelType, IntPtr pInterfaceCmdWheelLedButtons)
        {
            return PrivateTestCommandSend(pInterfaceCmdWheelLedButtons, TEST_LED_BUTTONS, (byte)SteeringWheelType);
        }

        public static bool ButtonLedsFactoryDefaultSet(IntPtr pInterfaceCmdWheelLedButtons)
        {
            return PrivateTestCommandSend(pInterfaceCmdWheelLedButtons, TEST_LED_BUTTONS_DEFAULT);
        }

        public static bool TestOled(IntPtr pInterfaceCmdWheel, uint SteeringWheelType)
        {
            return PrivateTestCommandSend(pInterfaceCmdWheel, TEST_OLED, (byte)SteeringWheelType);
        }

        /// <summary>
        /// Sent on the force feedback interface when there is one, else on the wheel interface.
        /// </summary>
        public static bool TestCmdForceFeedbackSend(IntPtr pInterfaceCmdWheel, IntPtr pInterfaceCmdWheelForceFeedback)
        {
            return PrivateTestCommandSend((IntPtr.Zero != pInterfaceCmdWheelForceFeedback) ? pInterfaceCmdWheelForceFeedback : pInterfaceCmdWheel, TEST_FORCE_FEEDBACK);
        }

        public static bool TestCmdVibrationSend(IntPtr pInterfaceCmdWheelMotor)
        {
            return PrivateTestCommandSend(pInterfaceCmdWheelMotor, TEST_VIBRATION);
        }

        public static bool TestCmdMotorPedalGasSend(IntPtr pInterfaceCmdPedalsMotor)
        {
            return PrivateTestCommandSend(pInterfaceCmdPedalsMotor, TEST_MOTOR_PEDAL_GAS);
        }

        public static bool TestCmdMotorPedalBrakeSend(IntPtr pInterfaceCmdPedalsMotor)
        {
            return PrivateTestCommandSend(pInterfaceCmdPedalsMotor, TEST_MOTOR_PEDAL_BRAKE);
        }

        private static bool PrivateTestCommandSend(IntPtr pInterface, byte TestId, byte Parameter = 0)
        {
            if (IntPtr.Zero == pInterface)
            {
                UtilLogger.Log("FSUtilCpl::PrivateTestCommandSend failed! IntPtr.Zero == pInterface, test " + TestId.ToString());
                return false;
            }

            byte[] report = new byte[64];
            report[0] = HID_REPORT_ID;
            report[1] = HID_COMMAND_TEST;
            report[2] = TestId;
            report[3] = Parameter;

            IntPtr pReport = Marshal.AllocHGlobal(report.Length);
            Marshal.Copy(report, 0, pReport, report.Length);
            int ret = JalnerioSdkLibAdapter.FSWheelHidCommandSend(pInterface, pReport);
            Marshal.FreeHGlobal(pReport);

            return (JalnerioSdkLibAdapter.FS_ERROR.SUCCESS == ret);
        }

        #endregion

        #region Shifter

        /// <summary>
        /// Shifter input is one of the H-pattern gears (buttons 12 to 19) or a sequential button:
        /// 28 and 29, and the paddles 4 and 5 while they are mapped to the sequential shifter
        /// (as pageShifter draws them).
        /// </summary>
        public static bool IsShifterInputSet(bool IsShifterPaddlesAsShifterSQEnabled, bool[] buttonState)
        {
            for (int i = 12; i <= 19; i++)
            {
                if (buttonState[i])
                {
                    return true;
                }
            }

            if (IsShifterPaddlesAsShifterSQEnabled && (buttonState[4] || buttonState[5]))
            {
                return true;
            }
            return (buttonState[28] || buttonState[29]);
        }

        /// <summary>
        /// Dot position on the shifter picture: gears 1 to 7 and R are buttons 12 to 19, the
        /// sequential directions buttons 28/29 (or the paddles 4/5).
        /// </summary>
        public static Thickness GearPositionGet(int ButtonIndex)
        {
            if ((ButtonIndex >= 12) && (ButtonIndex <= 19))
            {
                return PrivateGearPositionGet(ButtonIndex - 12);
            }
            if ((4 == ButtonIndex) || (28 == ButtonIndex))
            {
                return new Thickness(20, 10, 0, 0);
            }
            if ((5 == ButtonIndex) || (29 == ButtonIndex))
            {
                return new Thickness(20, 70, 0, 0);
            }
            return new Thickness(0);
        }

        /// <summary>
        /// The same for the USB shifter: gears are buttons 0 to 7, sequential 8 and 9.
        /// </summary>
        public static Thickness GearViaUsbPositionGet(int ButtonIndex)
        {
            if ((ButtonIndex >= 0) && (ButtonIndex <= 7))
            {
                return PrivateGearPositionGet(ButtonIndex);
            }
            if (8 == ButtonIndex)
            {
                return new Thickness(20, 10, 0, 0);
            }
            if (9 == ButtonIndex)
            {
                return new Thickness(20, 70, 0, 0);
            }
            return new Thickness(0);
        }

        /// <summary>
        /// H pattern: odd gears (index 0, 2, 4, 6) on top, even gears and R below, one column per
        /// pair.
        /// </summary>
        private static Thickness PrivateGearPositionGet(int Gear)
        {
            return new Thickness(20 + ((Gear / 2) * 40), (0 == (Gear % 2)) ? 10 : 70, 0, 0);
        }

        #endregion

        #region Steering wheel buttons

        /// <summary>
        /// Button indices scanned on a rim: none without a rim, all 128 of the device state on the
        /// rims and modules with the extended button range, else 64.
        /// </summary>
        public static int MaxButtonIndexGet(uint SteeringWheelType, uint SteeringWheelModuleType)
        {
            if (false == UtilDevice.IsWheelRimConnected(SteeringWheelType))
            {
                return 0;
            }

            if ((0 != SteeringWheelModuleType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == SteeringWheelType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == SteeringWheelType))
            {
                return 128;
            }
            return 64;
        }

        public static Thickness ButtonPositionCSWRBMWGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRBMWV2Get(int index, bool HasAdvancePaddleModule)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRFORM_ESportV2_Get(int index, bool HasAdvancePaddleModule)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRFORMGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRFORMV2Get(int index, bool HasAdvancePaddleModule)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRPORSCHEGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRRSGet(int index, bool HasAdvancePaddleModule)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRUHGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRUHXGet(int index, bool HasAdvancePaddleModule, uint ModuleType)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSWRUHV2Get(int index, bool HasAdvancePaddleModule, uint ModuleType)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionPHubGet(int index, bool HasAdvancePaddleModule, uint ModuleType)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionRP1XGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionRP1PS4Get(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSLRP1V2Get(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSLRBMWGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSLRMCLGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSLRWRCGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSLRUHGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSLRUHV2Get(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionSWGTGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionSWRESERVEDGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionPSWBMWGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionPSWBENTGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        public static Thickness ButtonPositionCSSWPVGTGet(int index)
        {
            return PrivateButtonPositionGet(index);
        }

        private static Thickness PrivateButtonPositionGet(int index)
        {
            return new Thickness((index % BUTTON_COLUMNS) * BUTTON_PITCH, (index / BUTTON_COLUMNS) * BUTTON_PITCH, 0, 0);
        }

        #endregion

        #region D-pad

        /// <summary>
        /// One arrow for every direction; GuiArrowRotateTransformGet turns it.
        /// </summary>
        public static string GuiDPadIconGet(int Direction)
        {
            return (DIRECTION.NONE == Direction) ? string.Empty : "\u25B2";
        }

        /// <summary>
        /// Clockwise degrees from north.
        /// </summary>
        public static int GuiArrowRotateTransformGet(int Direction)
        {
            switch (Direction)
            {
                case DIRECTION.NORTH_EAST:      return 45;
                case DIRECTION.NORTH_EAST_EAST: return 67;
                case DIRECTION.EAST:            return 90;
                case DIRECTION.SOUTH_EAST_EAST: return 112;
                case DIRECTION.SOUTH_EAST:      return 135;
                case DIRECTION.SOUTH:           return 180;
                case DIRECTION.SOUTH_WEST:      return 225;
                case DIRECTION.SOUTH_WEST_WEST: return 247;
                case DIRECTION.WEST:            return 270;
                case DIRECTION.NORTH_WEST_WEST: return 292;
                case DIRECTION.NORTH_WEST:      return 315;
                default:                        return 0;
            }
        }

        #endregion

        #region Radio buttons

        /// <summary>
        /// Checks the radio button whose CommandParameter is Value (a setup, MPS or APM value) and
        /// unchecks the others.
        /// </summary>
        public static void RadioButtonsCheck(int Value, params RadioButton[] RadioButtons)
        {
            foreach (RadioButton radioButton in RadioButtons)
            {
                radioButton.IsChecked = (Convert.ToInt32(radioButton.CommandParameter) == Value);
            }
        }

        #endregion

        #region Timers

        /// <summary>
        /// Keeps a test button disabled while its test runs.
        /// </summary>
        public static void TimerTempDisableButton(int Milliseconds, Button button)
        {
            PrivateTimerTempDisable(Milliseconds, button);
        }

        public static void TimerTempDisableToggleButton(int Milliseconds, ToggleButton toggleButton)
        {
            PrivateTimerTempDisable(Milliseconds, toggleButton);
        }

        private static void PrivateTimerTempDisable(int Milliseconds, UIElement element)
        {
            element.IsEnabled = false;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(Milliseconds);
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                element.IsEnabled = true;
            };
            timer.Start();
        }

        #endregion
    }
}
