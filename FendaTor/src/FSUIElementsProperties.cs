/*
 * Works out, for a connected wheel base, which settings and test controls a WPF view should show
 * or allow, and exposes each answer as a bool property that raises INotifyPropertyChanged.
 * SetPropertiesWheelBase is the entry point. It reads the static MainWindow.m_device, and
 * MainWindow.m_deviceUsbPedals for pedal settings, together with the wheel type, then calls one
 * SetProperties method per control group. Those methods read SDK capability flags, the rim type
 * and the tuning menu's SimplifiedMode, UserSetupIndex, ACP, MPS and SHO values, and write the
 * backing fields directly. One notification with an empty property name then asks the bindings to
 * read everything again, so a SetProperties method called on its own changes fields without
 * telling the view.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace FendaTor
{
    /// <summary>
    /// Holds no device reference of its own. Every method reads the static MainWindow.m_device when
    /// it is called, so the flags describe whichever device was current when SetPropertiesWheelBase
    /// last ran. PropertyChanged is raised synchronously on whichever thread calls a setter or the
    /// refresh.
    /// </summary>
    public class FSUIElementsProperties : INotifyPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Each m_Is field backs the public property with the same name minus the m_ prefix. The
        /// SetProperties methods assign these fields, not the properties, so an assignment alone
        /// raises no PropertyChanged. The view only sees the new value after a notification for
        /// that name or for all names.
        /// </summary>
        private bool m_IsDeviceSetuValuesVisible;

        //Device Setup
        private bool m_IsDeviceModeVisible;
        private bool m_IsDeviceModeEnabled;
        /// <summary>
        /// The Standard fields (AutoSetup, CustomSetup, Reset) are set when SimplifiedMode is 1.
        /// The AdvancedAutoSetup, Setup1 to Setup5 and AdvancedReset fields are set when it is 0.
        /// Each trio's Visible, Enabled and ManipulationEnabled fields are always written together
        /// with the same value.
        /// </summary>
        private bool m_IsStandardAutoSetupVisible;
        private bool m_IsStandardAutoSetupEnabled;
        private bool m_IsStandardAutoSetupManipulationEnabled;
        private bool m_IsCustomSetupVisible;
        private bool m_IsCustomSetupEnabled;
        private bool m_IsCustomSetupManipulationEnabled;
        private bool m_IsStandardResetVisible;
        private bool m_IsStandardResetEnabled;
        private bool m_IsStandardResetManipulationEnabled;
        private bool m_IsAdvancedAutoSetupVisible;
        private bool m_IsAdvancedAutoSetupEnabled;
        private bool m_IsAdvancedAutoSetupManipulationEnabled;
        private bool m_IsSetup1Visible;
        private bool m_IsSetup1Enabled;
        private bool m_IsSetup1ManipulationEnabled;
        private bool m_IsSetup2Visible;
        private bool m_IsSetup2Enabled;
        private bool m_IsSetup2ManipulationEnabled;
        private bool m_IsSetup3Visible;
        private bool m_IsSetup3Enabled;
        private bool m_IsSetup3ManipulationEnabled;
        private bool m_IsSetup4Visible;
        private bool m_IsSetup4Enabled;
        private bool m_IsSetup4ManipulationEnabled;
        private bool m_IsSetup5Visible;
        private bool m_IsSetup5Enabled;
        private bool m_IsSetup5ManipulationEnabled;
        private bool m_IsAdvancedResetVisible;
        private bool m_IsAdvancedResetEnabled;
        private bool m_IsAdvancedResetManipulationEnabled;

        //Wheel Base Values
        private bool m_IsWheelBaseValuesEnabled;
        /// <summary>
        /// Wheel base value flags come in Enabled and Visible pairs. Enabled mostly follows the
        /// tuning menu's UserSetupIndex: 0 and 6 lock the control, other indices unlock it. Visible
        /// mostly follows SimplifiedMode and the base type passed in as WheelType.
        /// </summary>
        private bool m_IsWheelBaseValuesVisible;
        private bool m_IsSENEnabled;
        private bool m_IsFFBEnabled;
        private bool m_IsFFSVisible;
        private bool m_IsFFSEnabled;
        private bool m_IsDRIEnabled;
        private bool m_IsDRIVisible;
        private bool m_IsLINVisible;
        private bool m_IsNDPEnabled;
        private bool m_IsNDPVisible;
        private bool m_IsNFREnabled;
        private bool m_IsNFRVisible;
        private bool m_IsNINEnabled;
        private bool m_IsNINVisible;
        private bool m_IsINTEnabled;
        private bool m_IsINTVisible;
        private bool m_IsFEIEnabled;
        private bool m_IsFEIVisible;
        private bool m_IsFOREnabled;
        private bool m_IsFORVisible;
        private bool m_IsSPREnabled;
        private bool m_IsSPRVisible;
        private bool m_IsDPREnabled;
        private bool m_IsDPRVisible;

        //Function Test
        //WHEEL BASE
        private bool m_IsTestBaseEnabled;
        /// <summary>
        /// For the function test and rim flags, most Visible values mirror one hardware capability
        /// reported by the SDK, such as rev LEDs, a display type or rumble motors. The Enabled
        /// values that are computed depend on the tuning menu or on whether a rim is connected.
        /// </summary>
        private bool m_IsTestBaseVisible;
        private bool m_IsTestFFBEnabled;
        private bool m_IsTestFFBVisible;
        private bool m_IsTestBaseRevLedEnabled;
        private bool m_IsTestBaseRevLedVisible;
        private bool m_IsCalMotorSensorEnabled;
        private bool m_IsCalMotorSensorVisible;
        private bool m_IsWheelCenterCalEnabled;
        private bool m_IsWheelCenterCalVisible;
        private bool m_IsCalMotorEraseEnabled;
        private bool m_IsCalMotorEraseVisible;
        private bool m_IsSteeringWheelSettingsEnabled;
        private bool m_IsSteeringWheelSettingsVisible;
        private bool m_IsSHOEnabled;
        private bool m_IsSHOVisible;
        private bool m_IsSHOToggleEnabled;
        private bool m_IsSHOToggleVisible;
        private bool m_IsSHOSliderEnabled;
        private bool m_IsSHOSliderVisible;
        private bool m_IsMPSEnabled;
        private bool m_IsMPSVisible;
        private bool m_IsACPEnabled;
        private bool m_IsACPVisible;
        private bool m_IsACPSteeringWheelEnabled;
        private bool m_IsACPSteeringWheelVisible;
        private bool m_IsCBPEnabled;
        private bool m_IsCBPVisible;
        private bool m_IsCBPNoRotaryVisible;
        private bool m_IsJoystickAnaloguePaddlesEnabled;
        private bool m_IsJoystickAnaloguePaddlesVisible;
        private bool m_IsJoystickEnabled;
        private bool m_IsJoystickVisible;
        private bool m_IsAnaloguePaddlesEnabled;
        private bool m_IsAnaloguePaddlesVisible;
        private bool m_IsRightAnaloguePaddleEnabled;
        private bool m_IsRightAnaloguePaddleVisible;
        private bool m_IsAPMEnabled;
        private bool m_IsAPMVisible;
        private bool m_IsRotaryPositionBarEnabled;
        private bool m_IsRotaryPositionBarVisible;
        private bool m_IsRotary3PositionBarEnabled;
        private bool m_IsRotary3PositionBarVisible;
        private bool m_IsRotary4PositionBarEnabled;
        private bool m_IsRotary4PositionBarVisible;

        private bool m_IsTestSevenSegmentDisplayEnabled;
        private bool m_IsTestSevenSegmentDisplayVisible;

        private bool m_IsTestOledDisplayEnabled;
        private bool m_IsTestOledDisplayVisible;

        //STEERING WHEEL RIM
        private bool m_IsTestRimRevLedEnabled;
        private bool m_IsTestRimRevLedVisible;

        private bool m_IsTestRimButtonLedEnabled;
        private bool m_IsTestRimButtonLedVisible;

        private bool m_IsTestRimRevStripeEnabled;
        private bool m_IsTestRimRevStripeVisible;

        private bool m_IsTestRimRumbleEnabled;
        private bool m_IsTestRimRumbleVisible;

        //Wheel Base Pedals
        private bool m_IsPedalsSettingsEnabledWB;
        /// <summary>
        /// Pedal flags with the WB suffix cover settings reached through the wheel base. The BRF
        /// and BRG visibility flags are split by the SDK's IsBRFUsed flag, so after a run at most
        /// one of them is true.
        /// </summary>
        private bool m_IsPedalsSettingsVisibleWB;
        private bool m_IsBRFEnabledWB;
        private bool m_IsBRFVisibleWB;
        private bool m_IsBRGEnabledWB;
        private bool m_IsBRGVisibleWB;
        private bool m_IsManualCalibrationEnabledWB;
        private bool m_IsManualCalibrationVisibleWB;

        private bool m_IsTestBrakeRumbleEnabled;
        private bool m_IsTestBrakeRumbleVisible;

        private bool m_IsTestThrottleRumbleEnabled;
        private bool m_IsTestThrottleRumbleVisible;

        //Wheel Base others
        private bool m_IsOtherSettingsEnabled;
        private bool m_IsOtherSettingsVisible;
        /// <summary>
        /// The BLI WB pair is computed by WBSetPropertiesBLI from the two brake rumble motor flags
        /// and SimplifiedMode.
        /// </summary>
        private bool m_IsBLIEnabledWB;
        private bool m_IsBLIVisibleWB;
        private bool m_IsBLIEnabledUSB;
        private bool m_IsBLIVisibleUSB;

        #endregion

        #region Public events

        // Implement INotifyPropertyChanged interface
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private methods

        /// <summary>
        /// Raises PropertyChanged with the given name. CallerMemberName would fill in the calling
        /// member's name when the argument is left out, but every call in this class passes either
        /// a literal name or string.Empty. A renamed property therefore needs its literal changed
        /// by hand, or bound controls stop updating.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // With no subscribers the event is null and nothing is raised. Flags set before the
            // view binds are picked up when the binding first reads each property.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Starts with the device mode, wheel base values and pedal settings sections hidden. They
        /// become visible only through the SetProperties methods once MainWindow.m_device is
        /// present. Later reads of device state go through MainWindow.m_device, not through the
        /// constructor argument.
        /// </summary>
        public FSUIElementsProperties(FSDeviceSdk Sdk)
        {
            m_IsDeviceModeVisible = false;
            m_IsWheelBaseValuesVisible = false;
            m_IsPedalsSettingsVisibleWB = false;
        }

        /// <summary>
        /// Recomputes the flags for the current device. WheelType drives the base-specific rules:
        /// LIN, DRI, NDP, NFR, NIN, INT, FFS and motor calibration. Rim rules read
        /// MainWindow.m_device.Sdk instead. Call it after the device, the rim or the tuning menu
        /// changes. Apart from the property setters, it is the only method here that notifies the
        /// view.
        /// </summary>
        public void SetPropertiesWheelBase(uint WheelType, uint BaseType)
        {
           
            // Without a device nothing is recomputed and no event is raised, so the flags and the
            // view keep the values from the last run that got past this check.
            if (MainWindow.m_device == null)
            {
                return;
            }
            // These two sections are shown for any connected device, even when the tuning menu is
            // missing and the early return below is taken.
            m_IsDeviceModeVisible = true;
            m_IsWheelBaseValuesVisible = true;

            // The calls from here down to WBSetPropertiesTestThrottleRumbe read only WheelType,
            // the rim type and SDK capability flags, never WheelTuningMenu, so they can run before
            // the null check below. A method that reads the tuning menu must not be moved above
            // that check, or it would dereference a null menu on bases without one.
            SetPropertiesLIN(WheelType);
            SetPropertiesFunctionTest(WheelType);
            SetPropertiesTestForceFeedback();
            SetPropertiesTestBaseRevLed();
            SetPropertiesTestMotorCalibration(WheelType);
            SetPropertiesJoystickAnaloguePaddles();
            SetPropertiesAnaloguePaddles();
            SetPropertiesAPM();
            SetPropertiesTestSevenSegmentDisplay();
            SetPropertiesTestOledDisplay();
            SetPropertiesTestRimRevLed();
            SetPropertiesTestRimButtonLed();
            SetPropertiesTestRimRevStripe();
            WBSetPropertiesManualCalibration();
            WBSetPropertiesTestBrakeRumbe();
            WBSetPropertiesTestThrottleRumbe();
            // The calls below read the tuning menu, which bases such as CSR, CSW and PWC do not have.
            if (null == MainWindow.m_device.Sdk.WheelTuningMenu)
            {
                // Notifying here lets the view show the capability-based flags just computed. The
                // tuning-menu flags set further down are not touched on this path and keep
                // whatever values an earlier run gave them.
                NotifyPropertyChanged(string.Empty);
                return;
            }
            // From here on every method reads WheelTuningMenu. Their order among themselves does
            // not matter: each writes only its own fields, and none reads a field of this class.
            // Only the final notification has to stay last.
            SetPropertiesStandardAutoSetup();
            SetPropertiesCustomSetup();
            SetPropertiesStandardReset();
            SetPropertiesAdvancedAutoSetup();
            SetPropertiesSetup1();
            SetPropertiesSetup2();
            SetPropertiesSetup3();
            SetPropertiesSetup4();
            SetPropertiesSetup5();
            SetPropertiesAdvancedReset();
            SetPropertiesWheelBaseValues();
            SetPropertiesSEN();
            SetPropertiesFFB();
            SetPropertiesFFS(WheelType);
            SetPropertiesDRI(WheelType);
            SetPropertiesNDP(WheelType);
            SetPropertiesNFR(WheelType);
            SetPropertiesNIN(WheelType);
            SetPropertiesINT(WheelType);
            SetPropertiesFEI();
            SetPropertiesFOR();
            SetPropertiesSPR();
            SetPropertiesDPR();
            SetPropertiesSteeringWheelSettings();
            SetPropertiesSHO();
            SetPropertiesSHOToggle();
            SetPropertiesSHOSlider();
            SetPropertiesMPS();
            SetPropertiesACP();
            SetPropertiesACPSteeringWheel();
            SetPropertiesCBP();
            SetPropertiesJoystick();
            SetPropertiesRightAnaloguePaddle();
            SetPropertiesRotaryPositionBar();
            SetPropertiesRotary3PositionBar();
            SetPropertiesRotary4PositionBar();
            SetPropertiesTestRimRumble();
            // The pedal settings call also reads MainWindow.m_deviceUsbPedals, a second device
            // object that can override the visibility worked out from the wheel base alone.
            WBSetPropertiesPedalsSettings();
            WBSetPropertiesBRF();
            WBSetPropertiesBRG();
            SetPropertiesOtherSettings();
            WBSetPropertiesBLI();

            // The methods above write the fields, not the properties, so nothing was announced.
            // An empty property name tells the bound controls to read every flag again.
            NotifyPropertyChanged(string.Empty);
        }

        //DEVICE SETUP*******************************************************************************************************************************************
        //Set Device Setup properties
        public void SetPropertiesDeviceSetup()
        {
            // Repeats the device presence test of SetPropertiesWheelBase for the device mode
            // section only. It raises no event, so the view sees the change only after a later
            // notification such as the one at the end of SetPropertiesWheelBase.
            if (MainWindow.m_device != null)
            {
                m_IsDeviceModeVisible = true;
            }
            else
            {
                m_IsDeviceModeVisible = false;
            }
        }

        /// <summary>
        /// Standard auto setup is offered only when SimplifiedMode is exactly 1, and the three
        /// flags move together. The advanced counterparts below test for 0, so a value other than 0
        /// or 1, such as 2, hides both the standard and the advanced controls.
        /// </summary>
        public void SetPropertiesStandardAutoSetup()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsStandardAutoSetupEnabled = true;
                m_IsStandardAutoSetupManipulationEnabled = true;
                m_IsStandardAutoSetupVisible = true;
            }
            else
            {
                m_IsStandardAutoSetupEnabled = false;
                m_IsStandardAutoSetupManipulationEnabled = false;
                m_IsStandardAutoSetupVisible = false;
            }
        }

        /// <summary>
        /// Same rule as standard auto setup: SimplifiedMode 1 shows and enables custom setup, and
        /// any other value hides and disables it.
        /// </summary>
        public void SetPropertiesCustomSetup()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsCustomSetupEnabled = true;
                m_IsCustomSetupManipulationEnabled = true;
                m_IsCustomSetupVisible = true;
            }
            else
            {
                m_IsCustomSetupEnabled = false;
                m_IsCustomSetupManipulationEnabled = false;
                m_IsCustomSetupVisible = false;
            }
        }

        /// <summary>
        /// Standard reset uses the same SimplifiedMode 1 test. Because all three standard methods
        /// share one condition, the view never shows only part of the standard group.
        /// </summary>
        public void SetPropertiesStandardReset()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsStandardResetEnabled = true;
                m_IsStandardResetManipulationEnabled = true;
                m_IsStandardResetVisible = true;
            }
            else
            {
                m_IsStandardResetEnabled = false;
                m_IsStandardResetManipulationEnabled = false;
                m_IsStandardResetVisible = false;
            }
        }

        /// <summary>
        /// Advanced controls use the opposite test, SimplifiedMode 0. With 0 the advanced group is
        /// shown and the standard group hidden; with 1 it is the reverse.
        /// </summary>
        public void SetPropertiesAdvancedAutoSetup()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsAdvancedAutoSetupEnabled = true;
                m_IsAdvancedAutoSetupManipulationEnabled = true;
                m_IsAdvancedAutoSetupVisible = true;
            }
            else
            {
                m_IsAdvancedAutoSetupEnabled = false;
                m_IsAdvancedAutoSetupManipulationEnabled = false;
                m_IsAdvancedAutoSetupVisible = false;
            }
        }

        /// <summary>
        /// Setup1 to Setup5 each repeat the SimplifiedMode 0 rule. Adding another setup slot needs
        /// a new field trio, property trio and method, plus a call after the null check in
        /// SetPropertiesWheelBase.
        /// </summary>
        public void SetPropertiesSetup1()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsSetup1Enabled = true;
                m_IsSetup1ManipulationEnabled = true;
                m_IsSetup1Visible = true;
            }
            else
            {
                m_IsSetup1Enabled = false;
                m_IsSetup1ManipulationEnabled = false;
                m_IsSetup1Visible = false;
            }
        }

        /// <summary>
        /// Identical to SetPropertiesSetup1 for the second slot. It reads the tuning menu, so it
        /// must stay after the null check.
        /// </summary>
        public void SetPropertiesSetup2()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsSetup2Enabled = true;
                m_IsSetup2ManipulationEnabled = true;
                m_IsSetup2Visible = true;
            }
            else
            {
                m_IsSetup2Enabled = false;
                m_IsSetup2ManipulationEnabled = false;
                m_IsSetup2Visible = false;
            }
        }

        public void SetPropertiesSetup3()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsSetup3Enabled = true;
                m_IsSetup3ManipulationEnabled = true;
                m_IsSetup3Visible = true;
            }
            else
            {
                m_IsSetup3Enabled = false;
                m_IsSetup3ManipulationEnabled = false;
                m_IsSetup3Visible = false;
            }
        }

        public void SetPropertiesSetup4()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsSetup4Enabled = true;
                m_IsSetup4ManipulationEnabled = true;
                m_IsSetup4Visible = true;
            }
            else
            {
                m_IsSetup4Enabled = false;
                m_IsSetup4ManipulationEnabled = false;
                m_IsSetup4Visible = false;
            }
        }

        public void SetPropertiesSetup5()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsSetup5Enabled = true;
                m_IsSetup5ManipulationEnabled = true;
                m_IsSetup5Visible = true;
            }
            else
            {
                m_IsSetup5Enabled = false;
                m_IsSetup5ManipulationEnabled = false;
                m_IsSetup5Visible = false;
            }
        }

        /// <summary>
        /// Advanced reset finishes the advanced group under the same SimplifiedMode 0 condition, so
        /// it is shown and hidden together with Setup1 to Setup5.
        /// </summary>
        public void SetPropertiesAdvancedReset()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0)
            {
                m_IsAdvancedResetEnabled = true;
                m_IsAdvancedResetManipulationEnabled = true;
                m_IsAdvancedResetVisible = true;
            }
            else
            {
                m_IsAdvancedResetEnabled = false;
                m_IsAdvancedResetManipulationEnabled = false;
                m_IsAdvancedResetVisible = false;
            }
        }

        

        //WHEEL BASE********************************************************************************************************************************************
        //Set Wheel Base Values properties
        public void SetPropertiesWheelBaseValues()
        {
            // UserSetupIndex 0 and 6 lock the wheel base values, and any other index unlocks them.
            // This form tests for the two locking values, while methods such as SetPropertiesDRI
            // and SetPropertiesSHO test for the range 1 to 5. The two forms agree for 0 to 6 but
            // differ beyond it: an index of 7 enables these values yet disables DRI and SHO.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsWheelBaseValuesEnabled = false;
            }
            else
            {
                m_IsWheelBaseValuesEnabled = true;
            }
        }

        /// <summary>
        /// Only the Enabled flag is computed for SEN. It follows the same 0-or-6 lock as the wheel
        /// base values, so index 3 enables it and index 6 disables it.
        /// </summary>
        public void SetPropertiesSEN()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsSENEnabled = false;
            }
            else
            {
                m_IsSENEnabled = true;
            }
        }

        /// <summary>
        /// FFB gets only an Enabled flag, using the 0-or-6 lock. SimplifiedMode and the base type
        /// play no part.
        /// </summary>
        public void SetPropertiesFFB()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsFFBEnabled = false;
            }
            else
            {
                m_IsFFBEnabled = true;
            }
        }

        /// <summary>
        /// Enabled follows the 0-or-6 lock. Visibility is worked out in two steps: first from the
        /// mode, then narrowed by the base type.
        /// </summary>
        public void SetPropertiesFFS(uint WheelType)
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsFFSEnabled = false;
            }
            else
            {
                m_IsFFSEnabled = true;
            }

            // SimplifiedMode 1 hides FFS. Any other value shows it for now, subject to the base
            // check below.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsFFSVisible = false;
            }
            else
            {
                m_IsFFSVisible = true;
            }

            // Runs last so it can only hide. A base that the SDK utility does not report as direct
            // drive hides FFS in any mode. For example, SimplifiedMode 0 on such a base is set
            // true just above and ends false here.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(WheelType, 0) == false)
            {
                m_IsFFSVisible = false;
            }

        }

        public void SetPropertiesDRI(uint WheelType)
        {
            // DRI uses the range form: enabled only for indices 1 to 5, so both 0 and 6 disable
            // it.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 && MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex < 6)
            {
                m_IsDRIEnabled = true;
            }
            else
            {
                m_IsDRIEnabled = false;
            }

            // DRI is hidden on the direct drive base types and shown on every other one.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                m_IsDRIVisible = false;
            }
            else
            {
                m_IsDRIVisible = true;
            }
        }

        /// <summary>
        /// Sets visibility only, from the base type alone. DDCSL, CSLEPS4 and CSWV25 hide LIN, and
        /// every other type shows it. It does not read the tuning menu, which is why
        /// SetPropertiesWheelBase calls it before the null check.
        /// </summary>
        public void SetPropertiesLIN(uint WheelType)
        {
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                m_IsLINVisible = false;
            }
            else
            {
                m_IsLINVisible = true;
            }
        }

        public void SetPropertiesNDP(uint WheelType)
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsNDPEnabled = false;
            }
            else
            {
                m_IsNDPEnabled = true;
            }

            // NDP is hidden only on CSLEPS4 and CSWV25. Unlike LIN, DDCSL keeps it, and
            // SimplifiedMode has no effect on this flag.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                m_IsNDPVisible = false;
            }
            else
            {
                m_IsNDPVisible = true;
            }
        }

        public void SetPropertiesNFR(uint WheelType)
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsNFREnabled = false;
            }
            else
            {
                m_IsNFREnabled = true;
            }

            // SimplifiedMode 1 hides NFR on every base. Outside that mode, the same two types that
            // hide NDP hide it too.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsNFRVisible = false;
            }
            else
            {
                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType ||
                    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
                {
                    m_IsNFRVisible = false;
                }
                else
                {
                    m_IsNFRVisible = true;
                }
            }
        }

        public void SetPropertiesNIN(uint WheelType)
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
            MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsNINEnabled = false;
            }
            else
            {
                m_IsNINEnabled = true;
            }

            // Only two groups of types are assigned here. The five direct drive types show NIN,
            // and CSLEPS4 or CSWV25 hide it. For any other type neither branch runs, so the field
            // keeps its value from the previous call, or false if it was never set.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                m_IsNINVisible = true;
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType ||
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                m_IsNINVisible = false;
            }
            // Checked after the type test, so SimplifiedMode 1 hides NIN on every base, including
            // the direct drive ones that were just set true.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsNINVisible = false;
            }
        }

        public void SetPropertiesINT(uint WheelType)
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsINTEnabled = false;
            }
            else
            {
                m_IsINTEnabled = true;
            }

            // Same shape as SetPropertiesNIN: direct drive types give true, CSLEPS4 and CSWV25
            // give false, and other types leave the value from the previous call.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                m_IsINTVisible = true;
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType ||
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                m_IsINTVisible = false;
            }
            // SimplifiedMode 1 overrides the base type result last. For example, DD20 in
            // simplified mode ends with INT hidden.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsINTVisible = false;
            }
        }

        /// <summary>
        /// FEI, FOR, SPR and DPR share one rule: enabled unless UserSetupIndex is 0 or 6, and
        /// visible unless SimplifiedMode is 1. Neither test depends on the base type.
        /// </summary>
        public void SetPropertiesFEI()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsFEIEnabled = false;
            }
            else
            {
                m_IsFEIEnabled = true;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsFEIVisible = false;
            }
            else
            {
                m_IsFEIVisible = true;
            }
        }

        /// <summary>
        /// Example: UserSetupIndex 6 with SimplifiedMode 0 gives a FOR control that is visible but
        /// disabled.
        /// </summary>
        public void SetPropertiesFOR()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsFOREnabled = false;
            }
            else
            {
                m_IsFOREnabled = true;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsFORVisible = false;
            }
            else
            {
                m_IsFORVisible = true;
            }
        }

        /// <summary>
        /// Example: UserSetupIndex 3 with SimplifiedMode 1 gives an SPR control that is enabled but
        /// hidden, so only the visibility flag keeps it from the user.
        /// </summary>
        public void SetPropertiesSPR()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsSPREnabled = false;
            }
            else
            {
                m_IsSPREnabled = true;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsSPRVisible = false;
            }
            else
            {
                m_IsSPRVisible = true;
            }
        }

        /// <summary>
        /// DPR repeats the FEI rule. Both of its flags come from the tuning menu, so this method
        /// must run after the null check.
        /// </summary>
        public void SetPropertiesDPR()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsDPREnabled = false;
            }
            else
            {
                m_IsDPREnabled = true;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsDPRVisible = false;
            }
            else
            {
                m_IsDPRVisible = true;
            }
        }

        //SETUP*******************************************************************************************************************************************************
        //FUNCTION TEST

        public void SetPropertiesFunctionTest(uint WheelType)
        {

        }
    
        //WHEEL BASE
        public void SetPropertiesTestForceFeedback()
        {
            // The force feedback test is enabled only while the SDK reports a rim connected. It
            // reads no tuning-menu value, so it runs before the null check in
            // SetPropertiesWheelBase.
            if (MainWindow.m_device.Sdk.IsWheelRimConnected == true)
            {
                m_IsTestFFBEnabled = true;
            }
            else
            {
                m_IsTestFFBEnabled = false;
            }

        }

        /// <summary>
        /// Shows the base rev LED test when the base has rev LEDs. Comparing the flag with true
        /// gives the same result as testing the flag itself.
        /// </summary>
        public void SetPropertiesTestBaseRevLed()
        {
            if (MainWindow.m_device.Sdk.HasWheelBaseRevLeds == true)
            {
                m_IsTestBaseRevLedVisible = true;
            }
            else
            {
                m_IsTestBaseRevLedVisible = false;
            }
        }

        /// <summary>
        /// Both motor calibration controls, sensor and erase, are shown only for DD10 and DD20.
        /// Every other type hides them, including the other direct drive types DDCSL, DD10_PS4 and
        /// GTDDPRO.
        /// </summary>
        public void SetPropertiesTestMotorCalibration(uint WheelType)
        {
            if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType) ||
                (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType))
            {
                m_IsCalMotorSensorVisible = true;
                m_IsCalMotorEraseVisible = true;
            }
            else
            {
                m_IsCalMotorSensorVisible = false;
                m_IsCalMotorEraseVisible = false;
            }
        }

        public void SetPropertiesSteeringWheelSettings()
        {
            // Enabled follows the 0-or-6 lock, like the other wheel base settings groups.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsSteeringWheelSettingsEnabled = false;
            }
            else
            {
                m_IsSteeringWheelSettingsEnabled = true;
            }

            // This reads the boolean IsSimplifiedMode rather than comparing SimplifiedMode with 0
            // or 1. Clutch paddles show the section in either mode, while rumble motors alone show
            // it only outside simplified mode. Example: a rim with rumble motors and no clutch
            // paddles shows the section when IsSimplifiedMode is false and hides it when true.
            if ((MainWindow.m_device.Sdk.WheelTuningMenu.IsSimplifiedMode == false &&
                (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles || MainWindow.m_device.Sdk.HasWheelRimRumbleMotors)) ||
                (MainWindow.m_device.Sdk.WheelTuningMenu.IsSimplifiedMode == true &&
                (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)))
            {
                m_IsSteeringWheelSettingsVisible = true;
            }
            else
            {
                m_IsSteeringWheelSettingsVisible = false;
            }
        }

        public void SetPropertiesSHO()
        {
            // SHO and its toggle use the range form, so they are enabled only for indices 1 to 5.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex <= 5)
            {
                m_IsSHOEnabled = true;
            }
            else
            {
                m_IsSHOEnabled = false;
            }

            // Visible only with SimplifiedMode 0 and rumble motors on the rim. The rim rumble
            // test's Enabled flag, set later, depends on the SHO value itself.
            if ((MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0) &&
                (MainWindow.m_device.Sdk.HasWheelRimRumbleMotors))
            {
                m_IsSHOVisible = true;
            }
            else
            {
                m_IsSHOVisible = false;
            }
        }

        /// <summary>
        /// Gives the same Enabled and Visible results as SetPropertiesSHO, this time for the toggle
        /// control, so the two always agree after a run.
        /// </summary>
        public void SetPropertiesSHOToggle()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex <= 5)
            {
                m_IsSHOToggleEnabled = true;
            }
            else
            {
                m_IsSHOToggleEnabled = false;
            }

            if ((MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0) &&
                (MainWindow.m_device.Sdk.HasWheelRimRumbleMotors))
            {
                m_IsSHOToggleVisible = true;
            }
            else
            {
                m_IsSHOToggleVisible = false;
            }
        }

        public void SetPropertiesSHOSlider()
        {
            // The slider uses the 0-or-6 form, not the range form used by SHO and its toggle. An
            // index of 7 therefore enables the slider but not the toggle.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsSHOSliderEnabled = false;
            }
            else
            {
                m_IsSHOSliderEnabled = true;
            }

            // Unlike SHO, the slider's visibility ignores rumble motors. It needs SimplifiedMode 0
            // and a tuning menu that reports auto setup as unavailable. Example: SimplifiedMode 0
            // with IsAutoSetupAvailable true hides the slider.
            if ((MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0) &&
                (MainWindow.m_device.Sdk.WheelTuningMenu.IsAutoSetupAvailable == false))
            {
                m_IsSHOSliderVisible = true;
            }
            else
            {
                m_IsSHOSliderVisible = false;
            }
        }

        public void SetPropertiesMPS()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex <= 5)
            {
                m_IsMPSEnabled = true;
            }
            else
            {
                m_IsMPSEnabled = false;
            }

            // Visible only when SimplifiedMode is 0 and the rim has a multi-position switch.
            // SimplifiedMode 1, and any other value, both end hidden.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsMPSVisible = false;
            }
            else if((MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0) &&
                (MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch))
            {
                m_IsMPSVisible = true;
            }
            else
            {
                m_IsMPSVisible = false;
            }
        }

        public void SetPropertiesACP()
        {
            // Enabled needs an index from 1 to 5 and a rim type for which
            // UtilDevice.HasFixedAcpHardwareKnob returns false. When that call returns true, the
            // control stays disabled in every setup.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex < 6 &&
              !UtilDevice.HasFixedAcpHardwareKnob(MainWindow.m_device.Sdk.SteeringWheelType))
            {
                m_IsACPEnabled = true;
            }
            else
            {
                m_IsACPEnabled = false;
            }

            // Visibility depends only on clutch paddles, not on the knob check or the setup index,
            // so the control can be shown while disabled.
            if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)
            {
                m_IsACPVisible = true;
            }
            else
            {
                m_IsACPVisible = false;
            }
        }

        public void SetPropertiesACPSteeringWheel()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
              MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex < 6 &&
              !UtilDevice.HasFixedAcpHardwareKnob(MainWindow.m_device.Sdk.SteeringWheelType))
            {
                m_IsACPSteeringWheelEnabled = true;
            }
            else
            {
                m_IsACPSteeringWheelEnabled = false;
            }

            // The enable rule matches SetPropertiesACP. In addition, the steering wheel variant is
            // shown for rims that have an advance paddle module but no clutch paddles.
            if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles || MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
            {
                m_IsACPSteeringWheelVisible = true;
            }
            else
            {
                m_IsACPSteeringWheelVisible = false;
            }
        }

        public void SetPropertiesCBP()
        {
            // The outer check already requires clutch paddles, so the inner condition always holds
            // here. In effect, CBP is visible only with clutch paddles and ACP 1. Any other
            // ACP, or no clutch paddles, hides it.
            if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)
            {
                if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles || MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    if (MainWindow.m_device.Sdk.WheelTuningMenu.ACP == 1)
                    {
                        m_IsCBPVisible = true;
                    }
                    else
                    {
                        m_IsCBPVisible = false;
                    }
                }
                else
                {
                    if (MainWindow.m_device.Sdk.WheelTuningMenu.ACP == 1)
                    {
                        m_IsCBPVisible = false;
                    }
                    else
                    {
                        m_IsCBPVisible = false;
                    }
                }
            }
            else
            {
                m_IsCBPVisible = false;
            }
        }

        /// <summary>
        /// The combined joystick and analogue paddle section is shown when the rim has clutch
        /// paddles or an analog joystick. Both branches give true, so either capability alone is
        /// enough.
        /// </summary>
        public void SetPropertiesJoystickAnaloguePaddles()
        {
            if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)
            {
                m_IsJoystickAnaloguePaddlesVisible = true;
            }
            else if (MainWindow.m_device.Sdk.HasWheelRimAnalogJoystick)
            {
                m_IsJoystickAnaloguePaddlesVisible = true;
            }
            else
            {
                m_IsJoystickAnaloguePaddlesVisible = false;
            }
        }

        public void SetPropertiesJoystick()
        {
            if (MainWindow.m_device.Sdk.HasWheelRimAnalogJoystick)
            {
                // With an analog joystick, the control is hidden only when ACP is 4 and the rim
                // also has an advance paddle module. ACP 1, for example, shows it.
                if ((MainWindow.m_device.Sdk.WheelTuningMenu.ACP == 4) && (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule))
                {
                    m_IsJoystickVisible = false;
                }
                else
                {
                    m_IsJoystickVisible = true;
                }
            }
            else
            {
                m_IsJoystickVisible = false;
            }

            // Applied last so it overrides both branches above: PSWBENT and PSWBMW rims do not
            // show the joystick. Example: a PSWBMW rim with an analog joystick and ACP 1 is first
            // set visible and then hidden here.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType || WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                m_IsJoystickVisible = false;
            }
        }

        /// <summary>
        /// Visibility follows clutch paddles alone. No tuning-menu value is read, so this runs
        /// before the null check.
        /// </summary>
        public void SetPropertiesAnaloguePaddles()
        {
            if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)
            {
                m_IsAnaloguePaddlesVisible = true;
            }
            else
            {
                m_IsAnaloguePaddlesVisible = false;
            }
        }

        /// <summary>
        /// Hidden only when the rim has clutch paddles and ACP is 1, the same combination that
        /// makes CBP visible. Every other case shows it, including rims without clutch paddles.
        /// </summary>
        public void SetPropertiesRightAnaloguePaddle()
        {
            if (MainWindow.m_device.Sdk.HasWheelRimClutchPaddles && (MainWindow.m_device.Sdk.WheelTuningMenu.ACP == 1))
            {
                m_IsRightAnaloguePaddleVisible = false;
            }
            else
            {
                m_IsRightAnaloguePaddleVisible = true;
            }
        }
       
        /// <summary>
        /// Enabled is cleared for three rim types, CSLRMCL, CSLRMCLV1_1 and CSWRFORMV2, and set for
        /// all others. It reads the rim type, not the tuning menu, which is why it can run before
        /// the null check.
        /// </summary>
        public void SetPropertiesAPM()
        {
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType ||
                WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                m_IsAPMEnabled = false;
            }
            else
            {
                m_IsAPMEnabled = true;
            }
        }

        public void SetPropertiesRotaryPositionBar()
        {
            // The three MPSVisibility flags are tested in order, and the first one that is true
            // decides. MPSVisibility0 accepts MPS 2 or 3; the other two accept MPS 1 or 2.
            // Example: MPSVisibility0 true with MPS 1 hides the bar even if MPSVisibility1 is also
            // true. If none of the three is true, no branch runs and the field keeps its previous
            // value.
            if (MainWindow.m_device.Sdk.MPSVisibility0)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 3)
                {
                    // Besides a matching MPS value, the bar needs the SDK to report both an APM or
                    // MPS tuning entry and a multi-position switch on the rim.
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch)
                    {
                        m_IsRotaryPositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotaryPositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotaryPositionBarVisible = false;
                }
            }

            else if (MainWindow.m_device.Sdk.MPSVisibility1)
            {
                // The MPSVisibility1 and MPSVisibility2 branches apply the same test, MPS 1 or 2,
                // so only MPSVisibility0 shifts the accepted values.
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 1 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch)
                    {
                        m_IsRotaryPositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotaryPositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotaryPositionBarVisible = false;
                }
            }

            else if (MainWindow.m_device.Sdk.MPSVisibility2)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 1 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch)
                    {
                        m_IsRotaryPositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotaryPositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotaryPositionBarVisible = false;
                }
            }
        }

        /// <summary>
        /// Same branch structure as SetPropertiesRotaryPositionBar, with HasWheelRim3Rotaries added
        /// to the innermost test. Wherever a branch runs, this bar can be visible only when the
        /// plain bar's conditions hold as well.
        /// </summary>
        public void SetPropertiesRotary3PositionBar()
        {
            if (MainWindow.m_device.Sdk.MPSVisibility0)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 3)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch && MainWindow.m_device.Sdk.HasWheelRim3Rotaries)
                    {
                        m_IsRotary3PositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotary3PositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotary3PositionBarVisible = false;
                }
            }

            else if (MainWindow.m_device.Sdk.MPSVisibility1)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 1 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch && MainWindow.m_device.Sdk.HasWheelRim3Rotaries)
                    {
                        m_IsRotary3PositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotary3PositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotary3PositionBarVisible = false;
                }
            }

            else if (MainWindow.m_device.Sdk.MPSVisibility2)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 1 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch && MainWindow.m_device.Sdk.HasWheelRim3Rotaries)
                    {
                        m_IsRotary3PositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotary3PositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotary3PositionBarVisible = false;
                }
            }
        }

        /// <summary>
        /// Same structure again, this time requiring HasWheelRim4Rotaries. A rim reporting both 3
        /// and 4 rotaries would have both bars set visible.
        /// </summary>
        public void SetPropertiesRotary4PositionBar()
        {
            if (MainWindow.m_device.Sdk.MPSVisibility0)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 3)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch && MainWindow.m_device.Sdk.HasWheelRim4Rotaries)
                    {
                        m_IsRotary4PositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotary4PositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotary4PositionBarVisible = false;
                }
            }

            else if (MainWindow.m_device.Sdk.MPSVisibility1)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 1 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch && MainWindow.m_device.Sdk.HasWheelRim4Rotaries)
                    {
                        m_IsRotary4PositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotary4PositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotary4PositionBarVisible = false;
                }
            }

            else if (MainWindow.m_device.Sdk.MPSVisibility2)
            {
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 1 || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == 2)
                {
                    if (MainWindow.m_device.Sdk.HasTuningMenuApmOrMps && MainWindow.m_device.Sdk.HasWheelRimMultiPositionSwitch && MainWindow.m_device.Sdk.HasWheelRim4Rotaries)
                    {
                        m_IsRotary4PositionBarVisible = true;
                    }
                    else
                    {
                        m_IsRotary4PositionBarVisible = false;
                    }
                }
                else
                {
                    m_IsRotary4PositionBarVisible = false;
                }
            }
        }

        /// <summary>
        /// The seven segment and OLED tests each follow their own display flag from the SDK, so a
        /// rim reporting both displays shows both tests.
        /// </summary>
        public void SetPropertiesTestSevenSegmentDisplay()
        {
            if (MainWindow.m_device.Sdk.IsWheelDisplay7Segment)
            {
                m_IsTestSevenSegmentDisplayVisible = true;
            }
            else
            {
                m_IsTestSevenSegmentDisplayVisible = false;
            }
        }

        /// <summary>
        /// OLED test visibility follows IsWheelDisplayOLED. Like the seven segment test, it reads
        /// no tuning-menu value and runs before the null check.
        /// </summary>
        public void SetPropertiesTestOledDisplay()
        {
            if (MainWindow.m_device.Sdk.IsWheelDisplayOLED)
            {
                m_IsTestOledDisplayVisible = true;
            }
            else
            {
                m_IsTestOledDisplayVisible = false;
            }
        }

        //STEERING WHEEL RIM
        public void SetPropertiesTestRimRevLed()
        {
            // Visibility follows whether the rim has rev LEDs.
            if (MainWindow.m_device.Sdk.HasWheelRimRevLeds)
            {
                m_IsTestRimRevLedVisible = true;
            }
            else
            {
                m_IsTestRimRevLedVisible = false;
            }
        }

        /// <summary>
        /// Button LED test visibility follows HasWheelRimButtonLed alone.
        /// </summary>
        public void SetPropertiesTestRimButtonLed()
        {
            if (MainWindow.m_device.Sdk.HasWheelRimButtonLed)
            {
                m_IsTestRimButtonLedVisible = true;
            }
            else
            {
                m_IsTestRimButtonLedVisible = false;
            }
        }

        public void SetPropertiesTestRimRevStripe()
        {
            // Visibility follows whether the rim has a rev stripe.
            if (MainWindow.m_device.Sdk.HasWheelRimRevStripe)
            {
                m_IsTestRimRevStripeVisible = true;
            }
            else
            {
                m_IsTestRimRevStripeVisible = false;
            }
        }

        public void SetPropertiesTestRimRumble()
        {
            if (MainWindow.m_device.Sdk.HasWheelRimRumbleMotors)
            {
                m_IsTestRimRumbleVisible = true;
            }
            else
            {
                m_IsTestRimRumbleVisible = false;
            }

            // The rumble test is enabled unless the tuning menu's SHO value is 0, independently of
            // visibility. A rim with rumble motors and SHO 0 shows the test but disables it. This
            // read of the tuning menu is why the method runs after the null check.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SHO == 0)
            {
                m_IsTestRimRumbleEnabled = false;
            }
            else
            {
                m_IsTestRimRumbleEnabled = true;
            }
        }

        //WHEEL BASE PEDALS************************************************************************************************************************************
        public void WBSetPropertiesPedalsSettings()
        {
            // Enabled follows the 0-or-6 lock. Visibility is worked out in two steps: first from
            // the wheel base, then possibly replaced by the USB pedal device.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsPedalsSettingsEnabledWB = false;
            }
            else
            {
                m_IsPedalsSettingsEnabledWB = true;
            }

            // The first value comes from whether the wheel base reports a BRF tuning entry.
            if (MainWindow.m_device.Sdk.HasTuningMenuBrf)
            {
                m_IsPedalsSettingsVisibleWB = true;
            }
            else
            {
                m_IsPedalsSettingsVisibleWB = false;
            }

            // When a USB pedal device object exists, it replaces the result above. The wheel base
            // pedal settings are shown while those pedals are not connected over USB, and hidden
            // while they are. Example: HasTuningMenuBrf false, with a USB pedal device present but
            // not connected, gives visible.
            if (MainWindow.m_deviceUsbPedals != null)
            {
                if (MainWindow.m_deviceUsbPedals.Sdk.IsPedalsConnectedViaUsb == false)
                {
                    m_IsPedalsSettingsVisibleWB = true;
                }
                else
                {
                    m_IsPedalsSettingsVisibleWB = false;
                }
            }
        }

        public void WBSetPropertiesBRF()
        {
            // BRF uses the range form, so it is enabled only for indices 1 to 5.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex <= 5)
            {
                m_IsBRFEnabledWB = true;
            }
            else
            {
                m_IsBRFEnabledWB = false;
            }

            // BRF and BRG both require the BRF tuning entry and are split by IsBRFUsed, so at most
            // one of them is visible. IsBRFUsed true shows BRF; false shows BRG.
            if (MainWindow.m_device.Sdk.HasTuningMenuBrf && MainWindow.m_device.Sdk.IsBRFUsed)
            {
                m_IsBRFVisibleWB = true;
            }
            else
            {
                m_IsBRFVisibleWB = false;
            }
        }

        public void WBSetPropertiesBRG()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex <= 5)
            {
                m_IsBRGEnabledWB = true;
            }
            else
            {
                m_IsBRGEnabledWB = false;
            }

            // The negated IsBRFUsed test makes this the opposite of BRF visibility whenever
            // HasTuningMenuBrf is true. Without that entry, both stay hidden.
            if (MainWindow.m_device.Sdk.HasTuningMenuBrf && !MainWindow.m_device.Sdk.IsBRFUsed)
            {
                m_IsBRGVisibleWB = true;
            }
            else
            {
                m_IsBRGVisibleWB = false;
            }
        }

        /// <summary>
        /// Manual pedal calibration is shown when the SDK reports it supported. It reads nothing
        /// from the tuning menu, so it runs before the null check.
        /// </summary>
        public void WBSetPropertiesManualCalibration()
        {
            if (MainWindow.m_device.Sdk.HasPedalsManualCalibration)
            {
                m_IsManualCalibrationVisibleWB = true;
            }
            else
            {
                m_IsManualCalibrationVisibleWB = false;
            }
        }

        /// <summary>
        /// The brake pedal rumble test follows HasWbPedalBrakeRumbleMotors, the wheel base pedal
        /// flag, not the HasPedalBrakeRumbleMotors flag that WBSetPropertiesBLI also reads.
        /// </summary>
        public void WBSetPropertiesTestBrakeRumbe()
        {
            if (MainWindow.m_device.Sdk.HasWbPedalBrakeRumbleMotors)
            {
                m_IsTestBrakeRumbleVisible = true;
            }
            else
            {
                m_IsTestBrakeRumbleVisible = false;
            }
        }

        /// <summary>
        /// The throttle pedal rumble test follows HasWbPedalThrottleRumbleMotors alone and reads no
        /// tuning-menu value.
        /// </summary>
        public void WBSetPropertiesTestThrottleRumbe()
        {

            if(MainWindow.m_device.Sdk.HasWbPedalThrottleRumbleMotors)
            {
                m_IsTestThrottleRumbleVisible = true;
            }
            else
            {
                m_IsTestThrottleRumbleVisible = false;
            }
        }

        //WHEEL BASE OTHERS********************************************************************************************************************************
        public void SetPropertiesOtherSettings()
        {
            // Enabled follows the 0-or-6 lock, like the other wheel base sections.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 0 ||
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex == 6)
            {
                m_IsOtherSettingsEnabled = false;
            }
            else
            {
                m_IsOtherSettingsEnabled = true;
            }

            // Visible needs the boolean IsSimplifiedMode to be false and the SDK's IsBLIVisible
            // flag to be set. This section ignores the pedal rumble flags that drive
            // WBSetPropertiesBLI.
            if (!MainWindow.m_device.Sdk.WheelTuningMenu.IsSimplifiedMode && MainWindow.m_device.Sdk.IsBLIVisible)
            {
                m_IsOtherSettingsVisible = true;
            }
            else
            {
                m_IsOtherSettingsVisible = false;
            }
        }

        public void WBSetPropertiesBLI()
        {
            // BLI uses the range form, so it is enabled only for indices 1 to 5.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex > 0 &&
                MainWindow.m_device.Sdk.WheelTuningMenu.UserSetupIndex <= 5)
            {
                m_IsBLIEnabledWB = true;
            }
            else
            {
                m_IsBLIEnabledWB = false;
            }

            // The first branch shows BLI when HasPedalBrakeRumbleMotors is set in any mode, or
            // when HasWbPedalBrakeRumbleMotors is set with SimplifiedMode 0. The second hides it
            // when neither motor flag is set and SimplifiedMode is 1. Other combinations, such as
            // no motors with SimplifiedMode 0, leave the field at its previous value.
            if (MainWindow.m_device.Sdk.HasPedalBrakeRumbleMotors ||
                (MainWindow.m_device.Sdk.HasWbPedalBrakeRumbleMotors && MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 0))
            {
                m_IsBLIVisibleWB = true;
            }
            else if (!MainWindow.m_device.Sdk.HasPedalBrakeRumbleMotors &&
            !MainWindow.m_device.Sdk.HasWbPedalBrakeRumbleMotors &&
            MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsBLIVisibleWB = false;
            }

            // Runs last and hides BLI whenever SimplifiedMode is 1, overriding the first branch.
            // Example: HasPedalBrakeRumbleMotors with SimplifiedMode 1 is set true above and ends
            // false here.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.SimplifiedMode == 1)
            {
                m_IsBLIVisibleWB = false;
            }
        }

        /// <summary>
        /// Every property in this class has the same shape. The getter returns the backing field,
        /// and the setter stores the value and raises PropertyChanged with the property's name
        /// written as a literal. The setters do not compare old and new values, so assigning the
        /// same value still raises an event.
        /// </summary>
        public bool IsDeviceSetuValuesVisible
        {
            get
            {
                return m_IsDeviceSetuValuesVisible;
            }
            private set
            {
                m_IsDeviceSetuValuesVisible = value;
                NotifyPropertyChanged("IsDeviceSetuValuesVisible");
            }
        }

        /// <summary>
        /// Set true by SetPropertiesWheelBase whenever a device is present, and set by
        /// SetPropertiesDeviceSetup. The private setter means only this class can change it through
        /// the property.
        /// </summary>
        public bool IsDeviceModeVisible
        {
            get
            {
                return m_IsDeviceModeVisible;
            }
            private set
            {
                m_IsDeviceModeVisible = value;
                NotifyPropertyChanged("IsDeviceModeVisible");
            }
        }

        public bool IsDeviceModeEnabled
        {
            get
            {
                return m_IsDeviceModeEnabled;
            }
            private set
            {
                m_IsDeviceModeEnabled = value;
                NotifyPropertyChanged("IsDeviceModeEnabled");
            }
        }

        /// <summary>
        /// The standard group properties are true when SimplifiedMode was 1 at the last run that
        /// reached the tuning menu.
        /// </summary>
        public bool IsStandardAutoSetupVisible
        {
            get
            {
                return m_IsStandardAutoSetupVisible;
            }
            private set
            {
                m_IsStandardAutoSetupVisible = value;
                NotifyPropertyChanged("IsStandardAutoSetupVisible");
            }
        }

        public bool IsStandardAutoSetupEnabled
        {
            get
            {
                return m_IsStandardAutoSetupEnabled;
            }
            private set
            {
                m_IsStandardAutoSetupEnabled = value;
                NotifyPropertyChanged("IsStandardAutoSetupEnabled");
            }
        }

        /// <summary>
        /// Holds the same value as IsStandardAutoSetupEnabled after every run that reads the tuning
        /// menu.
        /// </summary>
        public bool IsStandardAutoSetupManipulationEnabled
        {
            get
            {
                return m_IsStandardAutoSetupManipulationEnabled;
            }
            private set
            {
                m_IsStandardAutoSetupManipulationEnabled = value;
                NotifyPropertyChanged("IsStandardAutoSetupManipulationEnabled");
            }
        }

        public bool IsCustomSetupVisible
        {
            get
            {
                return m_IsCustomSetupVisible;
            }
            private set
            {
                m_IsCustomSetupVisible = value;
                NotifyPropertyChanged("IsCustomSetupVisible");
            }
        }

        public bool IsCustomSetupEnabled
        {
            get
            {
                return m_IsCustomSetupEnabled;
            }
            private set
            {
                m_IsCustomSetupEnabled = value;
                NotifyPropertyChanged("IsCustomSetupEnabled");
            }
        }

        public bool IsCustomSetupManipulationEnabled
        {
            get
            {
                return m_IsCustomSetupManipulationEnabled;
            }
            private set
            {
                m_IsCustomSetupManipulationEnabled = value;
                NotifyPropertyChanged("IsCustomSetupManipulationEnabled");
            }
        }

        public bool IsStandardResetVisible
        {
            get
            {
                return m_IsStandardResetVisible;
            }
            private set
            {
                m_IsStandardResetVisible = value;
                NotifyPropertyChanged("IsStandardResetVisible");
            }
        }

        public bool IsStandardResetEnabled
        {
            get
            {
                return m_IsStandardResetEnabled;
            }
            private set
            {
                m_IsStandardResetEnabled = value;
                NotifyPropertyChanged("IsStandardResetEnabled");
            }
        }

        public bool IsStandardResetManipulationEnabled
        {
            get
            {
                return m_IsStandardResetManipulationEnabled;
            }
            private set
            {
                m_IsStandardResetManipulationEnabled = value;
                NotifyPropertyChanged("IsStandardResetManipulationEnabled");
            }
        }

        /// <summary>
        /// The advanced group properties, down to IsAdvancedResetManipulationEnabled, are true when
        /// SimplifiedMode was 0 at the last run that read the tuning menu.
        /// </summary>
        public bool IsAdvancedAutoSetupVisible
        {
            get
            {
                return m_IsAdvancedAutoSetupVisible;
            }
            private set
            {
                m_IsAdvancedAutoSetupVisible = value;
                NotifyPropertyChanged("IsAdvancedAutoSetupVisible");
            }
        }

        public bool IsAdvancedAutoSetupEnabled
        {
            get
            {
                return m_IsAdvancedAutoSetupEnabled;
            }
            private set
            {
                m_IsAdvancedAutoSetupEnabled = value;
                NotifyPropertyChanged("IsAdvancedAutoSetupEnabled");
            }
        }

        public bool IsAdvancedAutoSetupManipulationEnabled
        {
            get
            {
                return m_IsAdvancedAutoSetupManipulationEnabled;
            }
            private set
            {
                m_IsAdvancedAutoSetupManipulationEnabled = value;
                NotifyPropertyChanged("IsAdvancedAutoSetupManipulationEnabled");
            }
        }

        /// <summary>
        /// Setup1 to Setup5 share one condition, so after a run their properties are either all
        /// true or all false.
        /// </summary>
        public bool IsSetup1Visible
        {
            get
            {
                return m_IsSetup1Visible;
            }
            private set
            {
                m_IsSetup1Visible = value;
                NotifyPropertyChanged("IsSetup1Visible");
            }
        }

        public bool IsSetup1Enabled
        {
            get
            {
                return m_IsSetup1Enabled;
            }
            private set
            {
                m_IsSetup1Enabled = value;
                NotifyPropertyChanged("IsSetup1Enabled");
            }
        }

        public bool IsSetup1ManipulationEnabled
        {
            get
            {
                return m_IsSetup1ManipulationEnabled;
            }
            private set
            {
                m_IsSetup1ManipulationEnabled = value;
                NotifyPropertyChanged("IsSetup1ManipulationEnabled");
            }
        }

        public bool IsSetup2Visible
        {
            get
            {
                return m_IsSetup2Visible;
            }
            private set
            {
                m_IsSetup2Visible = value;
                NotifyPropertyChanged("IsSetup2Visible");
            }
        }

        public bool IsSetup2Enabled
        {
            get
            {
                return m_IsSetup2Enabled;
            }
            private set
            {
                m_IsSetup2Enabled = value;
                NotifyPropertyChanged("IsSetup2Enabled");
            }
        }

        public bool IsSetup2ManipulationEnabled
        {
            get
            {
                return m_IsSetup2ManipulationEnabled;
            }
            private set
            {
                m_IsSetup2ManipulationEnabled = value;
                NotifyPropertyChanged("IsSetup2ManipulationEnabled");
            }
        }

        public bool IsSetup3Visible
        {
            get
            {
                return m_IsSetup3Visible;
            }
            private set
            {
                m_IsSetup3Visible = value;
                NotifyPropertyChanged("IsSetup3Visible");
            }
        }

        public bool IsSetup3Enabled
        {
            get
            {
                return m_IsSetup3Enabled;
            }
            private set
            {
                m_IsSetup3Enabled = value;
                NotifyPropertyChanged("IsSetup3Enabled");
            }
        }

        public bool IsSetup3ManipulationEnabled
        {
            get
            {
                return m_IsSetup3ManipulationEnabled;
            }
            private set
            {
                m_IsSetup3ManipulationEnabled = value;
                NotifyPropertyChanged("IsSetup3ManipulationEnabled");
            }
        }

        public bool IsSetup4Visible
        {
            get
            {
                return m_IsSetup4Visible;
            }
            private set
            {
                m_IsSetup4Visible = value;
                NotifyPropertyChanged("IsSetup4Visible");
            }
        }

        public bool IsSetup4Enabled
        {
            get
            {
                return m_IsSetup4Enabled;
            }
            private set
            {
                m_IsSetup4Enabled = value;
                NotifyPropertyChanged("IsSetup4Enabled");
            }
        }

        public bool IsSetup4ManipulationEnabled
        {
            get
            {
                return m_IsSetup4ManipulationEnabled;
            }
            private set
            {
                m_IsSetup4ManipulationEnabled = value;
                NotifyPropertyChanged("IsSetup4ManipulationEnabled");
            }
        }

        public bool IsSetup5Visible
        {
            get
            {
                return m_IsSetup5Visible;
            }
            private set
            {
                m_IsSetup5Visible = value;
                NotifyPropertyChanged("IsSetup5Visible");
            }
        }

        public bool IsSetup5Enabled
        {
            get
            {
                return m_IsSetup5Enabled;
            }
            private set
            {
                m_IsSetup5Enabled = value;
                NotifyPropertyChanged("IsSetup5Enabled");
            }
        }

        public bool IsSetup5ManipulationEnabled
        {
            get
            {
                return m_IsSetup5ManipulationEnabled;
            }
            private set
            {
                m_IsSetup5ManipulationEnabled = value;
                NotifyPropertyChanged("IsSetup5ManipulationEnabled");
            }
        }

        public bool IsAdvancedResetVisible
        {
            get
            {
                return m_IsAdvancedResetVisible;
            }
            private set
            {
                m_IsAdvancedResetVisible = value;
                NotifyPropertyChanged("IsAdvancedResetVisible");
            }
        }

        public bool IsAdvancedResetEnabled
        {
            get
            {
                return m_IsAdvancedResetEnabled;
            }
            private set
            {
                m_IsAdvancedResetEnabled = value;
                NotifyPropertyChanged("IsAdvancedResetEnabled");
            }
        }

        public bool IsAdvancedResetManipulationEnabled
        {
            get
            {
                return m_IsAdvancedResetManipulationEnabled;
            }
            private set
            {
                m_IsAdvancedResetManipulationEnabled = value;
                NotifyPropertyChanged("IsAdvancedResetManipulationEnabled");
            }
        }

        /// <summary>
        /// False for UserSetupIndex 0 or 6, and true for any other index, for example 2.
        /// </summary>
        public bool IsWheelBaseValuesEnabled
        {
            get
            {
                return m_IsWheelBaseValuesEnabled;
            }
            private set
            {
                m_IsWheelBaseValuesEnabled = value;
                NotifyPropertyChanged("IsWheelBaseValuesEnabled");
            }
        }

        /// <summary>
        /// Starts false in the constructor and becomes true on the first SetPropertiesWheelBase run
        /// with a device. Nothing in this class sets it back to false.
        /// </summary>
        public bool IsWheelBaseValuesVisible
        {
            get
            {
                return m_IsWheelBaseValuesVisible;
            }
            private set
            {
                m_IsWheelBaseValuesVisible = value;
                NotifyPropertyChanged("IsWheelBaseValuesVisible");
            }
        }

        /// <summary>
        /// True for UserSetupIndex 1 to 5, and for any other value except 0 and 6.
        /// </summary>
        public bool IsSENEnabled
        {
            get
            {
                return m_IsSENEnabled;
            }
            private set
            {
                m_IsSENEnabled = value;
                NotifyPropertyChanged("IsSENEnabled");
            }
        }

        public bool IsFFBEnabled
        {
            get
            {
                return m_IsFFBEnabled;
            }
            private set
            {
                m_IsFFBEnabled = value;
                NotifyPropertyChanged("IsFFBEnabled");
            }
        }

        /// <summary>
        /// True only if SimplifiedMode is not 1 and the base type passes
        /// FSUtilIsWheelBaseDirectDrive.
        /// </summary>
        public bool IsFFSVisible
        {
            get
            {
                return m_IsFFSVisible;
            }
            private set
            {
                m_IsFFSVisible = value;
                NotifyPropertyChanged("IsFFSVisible");
            }
        }

        public bool IsFFSEnabled
        {
            get
            {
                return m_IsFFSEnabled;
            }
            private set
            {
                m_IsFFSEnabled = value;
                NotifyPropertyChanged("IsFFSEnabled");
            }
        }

        public bool IsDRIEnabled
        {
            get
            {
                return m_IsDRIEnabled;
            }
            private set
            {
                m_IsDRIEnabled = value;
                NotifyPropertyChanged("IsDRIEnabled");
            }
        }

        /// <summary>
        /// Independent of SimplifiedMode, unlike most wheel base visibility flags. Only the base
        /// type decides it.
        /// </summary>
        public bool IsDRIVisible
        {
            get
            {
                return m_IsDRIVisible;
            }
            private set
            {
                m_IsDRIVisible = value;
                NotifyPropertyChanged("IsDRIVisible");
            }
        }

        /// <summary>
        /// Has no Enabled counterpart. It is computed even when the device has no tuning menu.
        /// </summary>
        public bool IsLINVisible
        {
            get
            {
                return m_IsLINVisible;
            }
            private set
            {
                m_IsLINVisible = value;
                NotifyPropertyChanged("IsLINVisible");
            }
        }

        public bool IsNDPEnabled
        {
            get
            {
                return m_IsNDPEnabled;
            }
            private set
            {
                m_IsNDPEnabled = value;
                NotifyPropertyChanged("IsNDPEnabled");
            }
        }

        /// <summary>
        /// Unaffected by SimplifiedMode; only the base type decides it.
        /// </summary>
        public bool IsNDPVisible
        {
            get
            {
                return m_IsNDPVisible;
            }
            private set
            {
                m_IsNDPVisible = value;
                NotifyPropertyChanged("IsNDPVisible");
            }
        }

        public bool IsNFREnabled
        {
            get
            {
                return m_IsNFREnabled;
            }
            private set
            {
                m_IsNFREnabled = value;
                NotifyPropertyChanged("IsNFREnabled");
            }
        }

        /// <summary>
        /// Example: SimplifiedMode 0 gives false on CSWV25 and true on DD20.
        /// </summary>
        public bool IsNFRVisible
        {
            get
            {
                return m_IsNFRVisible;
            }
            private set
            {
                m_IsNFRVisible = value;
                NotifyPropertyChanged("IsNFRVisible");
            }
        }

        public bool IsNINEnabled
        {
            get
            {
                return m_IsNINEnabled;
            }
            private set
            {
                m_IsNINEnabled = value;
                NotifyPropertyChanged("IsNINEnabled");
            }
        }

        /// <summary>
        /// Can carry a value over from an earlier device when the current base type is in neither
        /// list in SetPropertiesNIN.
        /// </summary>
        public bool IsNINVisible
        {
            get
            {
                return m_IsNINVisible;
            }
            private set
            {
                m_IsNINVisible = value;
                NotifyPropertyChanged("IsNINVisible");
            }
        }

        public bool IsINTEnabled
        {
            get
            {
                return m_IsINTEnabled;
            }
            private set
            {
                m_IsINTEnabled = value;
                NotifyPropertyChanged("IsINTEnabled");
            }
        }

        /// <summary>
        /// Like IsNINVisible, this can keep an earlier device's value for base types that neither
        /// list in SetPropertiesINT covers.
        /// </summary>
        public bool IsINTVisible
        {
            get
            {
                return m_IsINTVisible;
            }
            private set
            {
                m_IsINTVisible = value;
                NotifyPropertyChanged("IsINTVisible");
            }
        }

        public bool IsFEIEnabled
        {
            get
            {
                return m_IsFEIEnabled;
            }
            private set
            {
                m_IsFEIEnabled = value;
                NotifyPropertyChanged("IsFEIEnabled");
            }
        }

        /// <summary>
        /// The FEI, FOR, SPR and DPR visibility properties are each true exactly when
        /// SimplifiedMode was not 1.
        /// </summary>
        public bool IsFEIVisible
        {
            get
            {
                return m_IsFEIVisible;
            }
            private set
            {
                m_IsFEIVisible = value;
                NotifyPropertyChanged("IsFEIVisible");
            }
        }

        public bool IsFOREnabled
        {
            get
            {
                return m_IsFOREnabled;
            }
            private set
            {
                m_IsFOREnabled = value;
                NotifyPropertyChanged("IsFOREnabled");
            }
        }

        public bool IsFORVisible
        {
            get
            {
                return m_IsFORVisible;
            }
            private set
            {
                m_IsFORVisible = value;
                NotifyPropertyChanged("IsFORVisible");
            }
        }

        public bool IsSPREnabled
        {
            get
            {
                return m_IsSPREnabled;
            }
            private set
            {
                m_IsSPREnabled = value;
                NotifyPropertyChanged("IsSPREnabled");
            }
        }

        public bool IsSPRVisible
        {
            get
            {
                return m_IsSPRVisible;
            }
            private set
            {
                m_IsSPRVisible = value;
                NotifyPropertyChanged("IsSPRVisible");
            }
        }

        public bool IsDPREnabled
        {
            get
            {
                return m_IsDPREnabled;
            }
            private set
            {
                m_IsDPREnabled = value;
                NotifyPropertyChanged("IsDPREnabled");
            }
        }

        public bool IsDPRVisible
        {
            get
            {
                return m_IsDPRVisible;
            }
            private set
            {
                m_IsDPRVisible = value;
                NotifyPropertyChanged("IsDPRVisible");
            }
        }

        //Function Test
        //WHEEL BASE
        public bool IsTestBaseEnabled
        {
            get
            {
                return m_IsTestBaseEnabled;
            }
            private set
            {
                m_IsTestBaseEnabled = value;
                NotifyPropertyChanged("IsTestBaseEnabled");
            }
        }

        public bool IsTestBaseVisible
        {
            get
            {
                return m_IsTestBaseVisible;
            }
            private set
            {
                m_IsTestBaseVisible = value;
                NotifyPropertyChanged("IsTestBaseVisible");
            }
        }

        /// <summary>
        /// Follows IsWheelRimConnected as it was at the last run, so plugging a rim in needs a new
        /// run before the test becomes available.
        /// </summary>
        public bool IsTestFFBEnabled
        {
            get
            {
                return m_IsTestFFBEnabled;
            }
            private set
            {
                m_IsTestFFBEnabled = value;
                NotifyPropertyChanged("IsTestFFBEnabled");
            }
        }

        public bool IsTestFFBVisible
        {
            get
            {
                return m_IsTestFFBVisible;
            }
            private set
            {
                m_IsTestFFBVisible = value;
                NotifyPropertyChanged("IsTestFFBVisible");
            }
        }

        public bool IsTestBaseRevLedEnabled
        {
            get
            {
                return m_IsTestBaseRevLedEnabled;
            }
            private set
            {
                m_IsTestBaseRevLedEnabled = value;
                NotifyPropertyChanged("IsTestBaseRevLedEnabled");
            }
        }

        /// <summary>
        /// Follows HasWheelBaseRevLeds at the last run.
        /// </summary>
        public bool IsTestBaseRevLedVisible
        {
            get
            {
                return m_IsTestBaseRevLedVisible;
            }
            private set
            {
                m_IsTestBaseRevLedVisible = value;
                NotifyPropertyChanged("IsTestBaseRevLedVisible");
            }
        }

        public bool IsCalMotorSensorEnabled
        {
            get
            {
                return m_IsCalMotorSensorEnabled;
            }
            private set
            {
                m_IsCalMotorSensorEnabled = value;
                NotifyPropertyChanged("IsCalMotorSensorEnabled");
            }
        }

        /// <summary>
        /// True only for DD10 and DD20 bases. IsCalMotorEraseVisible always holds the same value,
        /// since both are assigned together.
        /// </summary>
        public bool IsCalMotorSensorVisible
        {
            get
            {
                return m_IsCalMotorSensorVisible;
            }
            private set
            {
                m_IsCalMotorSensorVisible = value;
                NotifyPropertyChanged("IsCalMotorSensorVisible");
            }
        }

        public bool IsWheelCenterCalEnabled
        {
            get
            {
                return m_IsWheelCenterCalEnabled;
            }
            private set
            {
                m_IsWheelCenterCalEnabled = value;
                NotifyPropertyChanged("IsWheelCenterCalEnabled");
            }
        }

        public bool IsWheelCenterCalVisible
        {
            get
            {
                return m_IsWheelCenterCalVisible;
            }
            private set
            {
                m_IsWheelCenterCalVisible = value;
                NotifyPropertyChanged("IsWheelCenterCalVisible");
            }
        }

        public bool IsCalMotorEraseEnabled
        {
            get
            {
                return m_IsCalMotorEraseEnabled;
            }
            private set
            {
                m_IsCalMotorEraseEnabled = value;
                NotifyPropertyChanged("IsCalMotorEraseEnabled");
            }
        }

        public bool IsCalMotorEraseVisible
        {
            get
            {
                return m_IsCalMotorEraseVisible;
            }
            private set
            {
                m_IsCalMotorEraseVisible = value;
                NotifyPropertyChanged("IsCalMotorEraseVisible");
            }
        }

        public bool IsSteeringWheelSettingsEnabled
        {
            get
            {
                return m_IsSteeringWheelSettingsEnabled;
            }
            private set
            {
                m_IsSteeringWheelSettingsEnabled = value;
                NotifyPropertyChanged("IsSteeringWheelSettingsEnabled");
            }
        }

        /// <summary>
        /// True when clutch paddles are present, or when rumble motors are present and
        /// IsSimplifiedMode is false.
        /// </summary>
        public bool IsSteeringWheelSettingsVisible
        {
            get
            {
                return m_IsSteeringWheelSettingsVisible;
            }
            private set
            {
                m_IsSteeringWheelSettingsVisible = value;
                NotifyPropertyChanged("IsSteeringWheelSettingsVisible");
            }
        }

        public bool IsSHOEnabled
        {
            get
            {
                return m_IsSHOEnabled;
            }
            private set
            {
                m_IsSHOEnabled = value;
                NotifyPropertyChanged("IsSHOEnabled");
            }
        }

        /// <summary>
        /// Equal to IsSHOToggleVisible after every run, since both come from SimplifiedMode 0 and
        /// rumble motors.
        /// </summary>
        public bool IsSHOVisible
        {
            get
            {
                return m_IsSHOVisible;
            }
            private set
            {
                m_IsSHOVisible = value;
                NotifyPropertyChanged("IsSHOVisible");
            }
        }

        public bool IsSHOToggleEnabled
        {
            get
            {
                return m_IsSHOToggleEnabled;
            }
            private set
            {
                m_IsSHOToggleEnabled = value;
                NotifyPropertyChanged("IsSHOToggleEnabled");
            }
        }

        public bool IsSHOToggleVisible
        {
            get
            {
                return m_IsSHOToggleVisible;
            }
            private set
            {
                m_IsSHOToggleVisible = value;
                NotifyPropertyChanged("IsSHOToggleVisible");
            }
        }

        public bool IsSHOSliderEnabled
        {
            get
            {
                return m_IsSHOSliderEnabled;
            }
            private set
            {
                m_IsSHOSliderEnabled = value;
                NotifyPropertyChanged("IsSHOSliderEnabled");
            }
        }

        /// <summary>
        /// True only with SimplifiedMode 0 and auto setup reported as unavailable.
        /// </summary>
        public bool IsSHOSliderVisible
        {
            get
            {
                return m_IsSHOSliderVisible;
            }
            private set
            {
                m_IsSHOSliderVisible = value;
                NotifyPropertyChanged("IsSHOSliderVisible");
            }
        }

        public bool IsMPSEnabled
        {
            get
            {
                return m_IsMPSEnabled;
            }
            private set
            {
                m_IsMPSEnabled = value;
                NotifyPropertyChanged("IsMPSEnabled");
            }
        }

        /// <summary>
        /// True only with SimplifiedMode 0 and a multi-position switch on the rim.
        /// </summary>
        public bool IsMPSVisible
        {
            get
            {
                return m_IsMPSVisible;
            }
            private set
            {
                m_IsMPSVisible = value;
                NotifyPropertyChanged("IsMPSVisible");
            }
        }

        public bool IsACPEnabled
        {
            get
            {
                return m_IsACPEnabled;
            }
            private set
            {
                m_IsACPEnabled = value;
                NotifyPropertyChanged("IsACPEnabled");
            }
        }

        /// <summary>
        /// Can be true while IsACPEnabled is false, for example with clutch paddles and
        /// UserSetupIndex 0.
        /// </summary>
        public bool IsACPVisible
        {
            get
            {
                return m_IsACPVisible;
            }
            private set
            {
                m_IsACPVisible = value;
                NotifyPropertyChanged("IsACPVisible");
            }
        }

        public bool IsACPSteeringWheelEnabled
        {
            get
            {
                return m_IsACPSteeringWheelEnabled;
            }
            private set
            {
                m_IsACPSteeringWheelEnabled = value;
                NotifyPropertyChanged("IsACPSteeringWheelEnabled");
            }
        }

        public bool IsACPSteeringWheelVisible
        {
            get
            {
                return m_IsACPSteeringWheelVisible;
            }
            private set
            {
                m_IsACPSteeringWheelVisible = value;
                NotifyPropertyChanged("IsACPSteeringWheelVisible");
            }
        }

        /// <summary>
        /// From here on the setters are public, so code outside the class can assign these flags
        /// and PropertyChanged is raised at once. Flags that a SetProperties method computes are
        /// overwritten the next time SetPropertiesWheelBase reaches that method.
        /// </summary>
        public bool IsCBPEnabled
        {
            get
            {
                return m_IsCBPEnabled;
            }
            set
            {
                m_IsCBPEnabled = value;
                NotifyPropertyChanged("IsCBPEnabled");
            }
        }

        /// <summary>
        /// Recomputed by SetPropertiesCBP on each run past the null check, so an outside assignment
        /// lasts only until then.
        /// </summary>
        public bool IsCBPVisible
        {
            get
            {
                return m_IsCBPVisible;
            }
            set
            {
                m_IsCBPVisible = value;
                NotifyPropertyChanged("IsCBPVisible");
            }
        }

        public bool IsCBPNoRotaryVisible
        {
            get
            {
                return m_IsCBPNoRotaryVisible;
            }
            set
            {
                m_IsCBPNoRotaryVisible = value;
                NotifyPropertyChanged("IsCBPNoRotaryVisible");
            }
        }

        public bool IsJoystickAnaloguePaddlesEnabled
        {
            get
            {
                return m_IsJoystickAnaloguePaddlesEnabled;
            }
            set
            {
                m_IsJoystickAnaloguePaddlesEnabled = value;
                NotifyPropertyChanged("IsJoystickAnaloguePaddlesEnabled");
            }
        }

        /// <summary>
        /// True when the rim has clutch paddles or an analog joystick, recomputed even without a
        /// tuning menu.
        /// </summary>
        public bool IsJoystickAnaloguePaddlesVisible
        {
            get
            {
                return m_IsJoystickAnaloguePaddlesVisible;
            }
            set
            {
                m_IsJoystickAnaloguePaddlesVisible = value;
                NotifyPropertyChanged("IsJoystickAnaloguePaddlesVisible");
            }
        }

        public bool IsJoystickEnabled
        {
            get
            {
                return m_IsJoystickEnabled;
            }
            set
            {
                m_IsJoystickEnabled = value;
                NotifyPropertyChanged("IsJoystickEnabled");
            }
        }

        /// <summary>
        /// Example: an analog joystick with ACP 4 and an advance paddle module gives false, and so
        /// does any PSWBENT or PSWBMW rim.
        /// </summary>
        public bool IsJoystickVisible
        {
            get
            {
                return m_IsJoystickVisible;
            }
            set
            {
                m_IsJoystickVisible = value;
                NotifyPropertyChanged("IsJoystickVisible");
            }
        }

        public bool IsAnaloguePaddlesEnabled
        {
            get
            {
                return m_IsAnaloguePaddlesEnabled;
            }
            set
            {
                m_IsAnaloguePaddlesEnabled = value;
                NotifyPropertyChanged("IsAnaloguePaddlesEnabled");
            }
        }

        public bool IsAnaloguePaddlesVisible
        {
            get
            {
                return m_IsAnaloguePaddlesVisible;
            }
            set
            {
                m_IsAnaloguePaddlesVisible = value;
                NotifyPropertyChanged("IsAnaloguePaddlesVisible");
            }
        }

        public bool IsRightAnaloguePaddleEnabled
        {
            get
            {
                return m_IsRightAnaloguePaddleEnabled;
            }
            set
            {
                m_IsRightAnaloguePaddleEnabled = value;
                NotifyPropertyChanged("IsRightAnaloguePaddleEnabled");
            }
        }

        /// <summary>
        /// The opposite of IsCBPVisible whenever the rim has clutch paddles: ACP 1 hides this
        /// paddle and shows CBP.
        /// </summary>
        public bool IsRightAnaloguePaddleVisible
        {
            get
            {
                return m_IsRightAnaloguePaddleVisible;
            }
            set
            {
                m_IsRightAnaloguePaddleVisible = value;
                NotifyPropertyChanged("IsRightAnaloguePaddleVisible");
            }
        }

        /// <summary>
        /// Recomputed even without a tuning menu, because SetPropertiesAPM runs before the null
        /// check.
        /// </summary>
        public bool IsAPMEnabled
        {
            get
            {
                return m_IsAPMEnabled;
            }
            set
            {
                m_IsAPMEnabled = value;
                NotifyPropertyChanged("IsAPMEnabled");
            }
        }

        public bool IsAPMVisible
        {
            get
            {
                return m_IsAPMVisible;
            }
            set
            {
                m_IsAPMVisible = value;
                NotifyPropertyChanged("IsAPMVisible");
            }
        }

        public bool IsRotaryPositionBarEnabled
        {
            get
            {
                return m_IsRotaryPositionBarEnabled;
            }
            set
            {
                m_IsRotaryPositionBarEnabled = value;
                NotifyPropertyChanged("IsRotaryPositionBarEnabled");
            }
        }

        /// <summary>
        /// May keep a value from an earlier run when none of the MPSVisibility flags is set.
        /// </summary>
        public bool IsRotaryPositionBarVisible
        {
            get
            {
                return m_IsRotaryPositionBarVisible;
            }
            set
            {
                m_IsRotaryPositionBarVisible = value;
                NotifyPropertyChanged("IsRotaryPositionBarVisible");
            }
        }

        public bool IsRotary3PositionBarEnabled
        {
            get
            {
                return m_IsRotary3PositionBarEnabled;
            }
            set
            {
                m_IsRotary3PositionBarEnabled = value;
                NotifyPropertyChanged("IsRotary3PositionBarEnabled");
            }
        }

        public bool IsRotary3PositionBarVisible
        {
            get
            {
                return m_IsRotary3PositionBarVisible;
            }
            set
            {
                m_IsRotary3PositionBarVisible = value;
                NotifyPropertyChanged("IsRotary3PositionBarVisible");
            }
        }

        public bool IsRotary4PositionBarEnabled
        {
            get
            {
                return m_IsRotary4PositionBarEnabled;
            }
            set
            {
                m_IsRotary4PositionBarEnabled = value;
                NotifyPropertyChanged("IsRotary4PositionBarEnabled");
            }
        }

        public bool IsRotary4PositionBarVisible
        {
            get
            {
                return m_IsRotary4PositionBarVisible;
            }
            set
            {
                m_IsRotary4PositionBarVisible = value;
                NotifyPropertyChanged("IsRotary4PositionBarVisible");
            }
        }

        /// <summary>
        /// The setters are private again here, up to IsPedalsSettingsVisibleWB, so these flags
        /// change only inside the class.
        /// </summary>
        public bool IsTestSevenSegmentDisplayEnabled
        {
            get
            {
                return m_IsTestSevenSegmentDisplayEnabled;
            }
            private set
            {
                m_IsTestSevenSegmentDisplayEnabled = value;
                NotifyPropertyChanged("IsTestSevenSegmentDisplayEnabled");
            }
        }

        /// <summary>
        /// Follows IsWheelDisplay7Segment at the last run.
        /// </summary>
        public bool IsTestSevenSegmentDisplayVisible
        {
            get
            {
                return m_IsTestSevenSegmentDisplayVisible;
            }
            private set
            {
                m_IsTestSevenSegmentDisplayVisible = value;
                NotifyPropertyChanged("IsTestSevenSegmentDisplayVisible");
            }
        }

        public bool IsTestOledDisplayEnabled
        {
            get
            {
                return m_IsTestOledDisplayEnabled;
            }
            private set
            {
                m_IsTestOledDisplayEnabled = value;
                NotifyPropertyChanged("IsTestOledDisplayEnabled");
            }
        }

        public bool IsTestOledDisplayVisible
        {
            get
            {
                return m_IsTestOledDisplayVisible;
            }
            private set
            {
                m_IsTestOledDisplayVisible = value;
                NotifyPropertyChanged("IsTestOledDisplayVisible");
            }
        }

        //STEERING WHEEL RIM
        public bool IsTestRimRevLedEnabled
        {
            get
            {
                return m_IsTestRimRevLedEnabled;
            }
            private set
            {
                m_IsTestRimRevLedEnabled = value;
                NotifyPropertyChanged("IsTestRimRevLedEnabled");
            }
        }

        /// <summary>
        /// Follows HasWheelRimRevLeds at the last run.
        /// </summary>
        public bool IsTestRimRevLedVisible
        {
            get
            {
                return m_IsTestRimRevLedVisible;
            }
            private set
            {
                m_IsTestRimRevLedVisible = value;
                NotifyPropertyChanged("IsTestRimRevLedVisible");
            }
        }

        public bool IsTestRimButtonLedEnabled
        {
            get
            {
                return m_IsTestRimButtonLedEnabled;
            }
            private set
            {
                m_IsTestRimButtonLedEnabled = value;
                NotifyPropertyChanged("IsTestRimButtonLedEnabled");
            }
        }

        public bool IsTestRimButtonLedVisible
        {
            get
            {
                return m_IsTestRimButtonLedVisible;
            }
            private set
            {
                m_IsTestRimButtonLedVisible = value;
                NotifyPropertyChanged("IsTestRimButtonLedVisible");
            }
        }

        public bool IsTestRimRevStripeEnabled
        {
            get
            {
                return m_IsTestRimRevStripeEnabled;
            }
            private set
            {
                m_IsTestRimRevStripeEnabled = value;
                NotifyPropertyChanged("IsTestRimRevStripeEnabled");
            }
        }

        public bool IsTestRimRevStripeVisible
        {
            get
            {
                return m_IsTestRimRevStripeVisible;
            }
            private set
            {
                m_IsTestRimRevStripeVisible = value;
                NotifyPropertyChanged("IsTestRimRevStripeVisible");
            }
        }

        public bool IsTestRimRumbleEnabled
        {
            get
            {
                return m_IsTestRimRumbleEnabled;
            }
            private set
            {
                m_IsTestRimRumbleEnabled = value;
                NotifyPropertyChanged("IsTestRimRumbleEnabled");
            }
        }

        /// <summary>
        /// Visibility and enabling are independent: visibility needs rumble motors, and enabling
        /// needs an SHO value other than 0.
        /// </summary>
        public bool IsTestRimRumbleVisible
        {
            get
            {
                return m_IsTestRimRumbleVisible;
            }
            private set
            {
                m_IsTestRimRumbleVisible = value;
                NotifyPropertyChanged("IsTestRimRumbleVisible");
            }
        }

        //WHEEL BASE PEDALS
        public bool IsPedalsSettingsEnabledWB
        {
            get
            {
                return m_IsPedalsSettingsEnabledWB;
            }
            private set
            {
                m_IsPedalsSettingsEnabledWB = value;
                NotifyPropertyChanged("IsPedalsSettingsEnabledWB");
            }
        }

        /// <summary>
        /// When MainWindow.m_deviceUsbPedals exists, this reflects only that device's USB
        /// connection state, not the BRF tuning entry.
        /// </summary>
        public bool IsPedalsSettingsVisibleWB
        {
            get
            {
                return m_IsPedalsSettingsVisibleWB;
            }
            private set
            {
                m_IsPedalsSettingsVisibleWB = value;
                NotifyPropertyChanged("IsPedalsSettingsVisibleWB");
            }
        }

        /// <summary>
        /// Public setters return for the BRF, BRG and manual calibration pairs. The SetProperties
        /// methods still overwrite the Enabled and Visible values they compute.
        /// </summary>
        public bool IsBRFEnabledWB
        {
            get
            {
                return m_IsBRFEnabledWB;
            }
            set
            {
                m_IsBRFEnabledWB = value;
                NotifyPropertyChanged("IsBRFEnabledWB");
            }
        }

        /// <summary>
        /// Never true at the same time as IsBRGVisibleWB after a run, since IsBRFUsed picks one of
        /// them.
        /// </summary>
        public bool IsBRFVisibleWB
        {
            get
            {
                return m_IsBRFVisibleWB;
            }
            set
            {
                m_IsBRFVisibleWB = value;
                NotifyPropertyChanged("IsBRFVisibleWB");
            }
        }

        public bool IsBRGEnabledWB
        {
            get
            {
                return m_IsBRGEnabledWB;
            }
            set
            {
                m_IsBRGEnabledWB = value;
                NotifyPropertyChanged("IsBRGEnabledWB");
            }
        }

        public bool IsBRGVisibleWB
        {
            get
            {
                return m_IsBRGVisibleWB;
            }
            set
            {
                m_IsBRGVisibleWB = value;
                NotifyPropertyChanged("IsBRGVisibleWB");
            }
        }

        public bool IsManualCalibrationEnabledWB
        {
            get
            {
                return m_IsManualCalibrationEnabledWB;
            }
            set
            {
                m_IsManualCalibrationEnabledWB = value;
                NotifyPropertyChanged("IsManualCalibrationEnabledWB");
            }
        }

        /// <summary>
        /// Follows HasPedalsManualCalibration and is recomputed even when the tuning menu is
        /// missing.
        /// </summary>
        public bool IsManualCalibrationVisibleWB
        {
            get
            {
                return m_IsManualCalibrationVisibleWB;
            }
            set
            {
                m_IsManualCalibrationVisibleWB = value;
                NotifyPropertyChanged("IsManualCalibrationVisibleWB");
            }
        }

        public bool IsTestBrakeRumbleEnabled
        {
            get
            {
                return m_IsTestBrakeRumbleEnabled;
            }
            private set
            {
                m_IsTestBrakeRumbleEnabled = value;
                NotifyPropertyChanged("IsTestBrakeRumbleEnabled");
            }
        }

        /// <summary>
        /// Follows HasWbPedalBrakeRumbleMotors at the last run.
        /// </summary>
        public bool IsTestBrakeRumbleVisible
        {
            get
            {
                return m_IsTestBrakeRumbleVisible;
            }
            private set
            {
                m_IsTestBrakeRumbleVisible = value;
                NotifyPropertyChanged("IsTestBrakeRumbleVisible");
            }
        }

        public bool IsTestThrottleRumbleEnabled
        {
            get
            {
                return m_IsTestThrottleRumbleEnabled;
            }
            private set
            {
                m_IsTestThrottleRumbleEnabled = value;
                NotifyPropertyChanged("IsTestThrottleRumbleEnabled");
            }
        }

        public bool IsTestThrottleRumbleVisible
        {
            get
            {
                return m_IsTestThrottleRumbleVisible;
            }
            private set
            {
                m_IsTestThrottleRumbleVisible = value;
                NotifyPropertyChanged("IsTestThrottleRumbleVisible");
            }
        }

        //WHEEL BASE OTHERS

        public bool IsOtherSettingsEnabled
        {
            get
            {
                return m_IsOtherSettingsEnabled;
            }
            private set
            {
                m_IsOtherSettingsEnabled = value;
                NotifyPropertyChanged("IsOtherSettingsEnabled");
            }
        }

        /// <summary>
        /// True only when IsSimplifiedMode is false and IsBLIVisible is set.
        /// </summary>
        public bool IsOtherSettingsVisible
        {
            get
            {
                return m_IsOtherSettingsVisible;
            }
            private set
            {
                m_IsOtherSettingsVisible = value;
                NotifyPropertyChanged("IsOtherSettingsVisible");
            }
        }

        public bool IsBLIEnabledWB
        {
            get
            {
                return m_IsBLIEnabledWB;
            }
            set
            {
                m_IsBLIEnabledWB = value;
                NotifyPropertyChanged("IsBLIEnabledWB");
            }
        }

        /// <summary>
        /// Can carry over from an earlier run in the cases where neither branch of
        /// WBSetPropertiesBLI assigns it and SimplifiedMode is not 1.
        /// </summary>
        public bool IsBLIVisibleWB
        {
            get
            {
                return m_IsBLIVisibleWB;
            }
            set
            {
                m_IsBLIVisibleWB = value;
                NotifyPropertyChanged("IsBLIVisibleWB");
            }
        }

        /// <summary>
        /// SetPropertiesWheelBase does not touch the USB pair, so a refresh leaves whatever value
        /// was last assigned through these setters.
        /// </summary>
        public bool IsBLIEnabledUSB
        {
            get
            {
                return m_IsBLIEnabledUSB;
            }
            set
            {
                m_IsBLIEnabledUSB = value;
                NotifyPropertyChanged("IsBLIEnabledUSB");
            }
        }

        public bool IsBLIVisibleUSB
        {
            get
            {
                return m_IsBLIVisibleUSB;
            }
            set
            {
                m_IsBLIVisibleUSB = value;
                NotifyPropertyChanged("IsBLIVisibleUSB");
            }
        }
    }
}
