/*
 * Shows and drives the wheel base settings page for the device held in MainWindow.m_device. On
 * load it binds the page to that device, subscribes UpdateGui to the HID state-change event, picks
 * slider, button, toggle and logo styles from the base family and wheel type, and refreshes the
 * steering readout; on unload it drops that subscription. Each state change is marshalled to the
 * UI thread and shown either as a rotated wheel icon with a degree label, on bases with a tuning
 * menu, or as a percentage label on bases without one. One click handler, keyed on button name,
 * sends test and calibration commands and opens and closes three confirmation popups, whose open
 * state is held in the three bool fields.
 */
using WelmeniaJalnerioSdkDll;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;
using RaldeVex;
using System;
using System.Management;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageWheelBase.xaml
    /// </summary>
    public partial class pageWheelBase : Page
    {
        /// <summary>
        /// Set while the center calibration popup is open. Together with the two fields below it,
        /// this stops a second click from reopening a popup, and controls are re-enabled only when
        /// a popup that was opened gets closed.
        /// </summary>
        bool CenterCalibrationVisisble = false;
        bool SensorCalibrationVisisble = false;
        bool EraseSensorCalibrationVisisble = false;

        public pageWheelBase()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Logs and returns when no device is present, which leaves the page unbound and
        /// unsubscribed.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageWheelBase::Page_Loaded MainWindow.m_device == null!");
                return;
            }
            // Bindings in the page's XAML resolve against the device object.
            DataContext = MainWindow.m_device;
            // Subscribed before the first UpdateGui call so that state changes after the initial
            // refresh reach the page. Page_Unloaded removes the same handler.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += new DelegateDeviceStateChanged(UpdateGui);
            ApplyDeviceFamilyStyles();
            ApplyLogoStyle();
            // Initial refresh, so the steering readout shows the current axis position without
            // waiting for the next device event.
            UpdateGui();
            // sldSEN follows the tuning menu's flags; the plain angle slider is for bases without one.
            sldSENNoTM.Visibility = MainWindow.m_device.Sdk.HasWheelBaseTuningMenu ? Visibility.Collapsed : Visibility.Visible;
            // Copies the device's stored angle into the plain slider only when the value differs,
            // so an unchanged value raises no extra property change.
            if ((MainWindow.m_device.Sdk.HasWheelBaseTuningMenu == false) && (sldSENNoTM.Value != MainWindow.m_device.Sdk.SteeringWheelNoTmMaxWheelRotation))
            {
                sldSENNoTM.Value = MainWindow.m_device.Sdk.SteeringWheelNoTmMaxWheelRotation;
            }
        }
        private void ApplyDeviceFamilyStyles()
        {
            // Starts from the CSL set, so a base that matches none of the family flags below keeps
            // these styles.
            Style styleSlider = (Style)System.Windows.Application.Current.Resources["CSLSliderStyle"];
            Style styleSliderPercent = (Style)System.Windows.Application.Current.Resources["CSLSliderInputStyle"];
            Style styleButton = (Style)System.Windows.Application.Current.Resources["CSLButtonStyle"];
            Style styleToggle = (Style)System.Windows.Application.Current.Resources["CSLToggleButtonStyle"];

            // Checked in the order Podium, ClubSport, CSL, so the first true flag decides when
            // more than one is set.
            if (MainWindow.m_device.isPodiumWheelBase)
            {
                styleSlider = (Style)System.Windows.Application.Current.Resources["PodiumSliderStyle"];
                styleSliderPercent = (Style)System.Windows.Application.Current.Resources["PodiumSliderInputStyle"];
                styleButton = (Style)System.Windows.Application.Current.Resources["PodiumButtonStyle"];
                styleToggle = (Style)System.Windows.Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isClubSportWheelBase)
            {
                styleSlider = (Style)System.Windows.Application.Current.Resources["ClubSportSliderStyle"];
                styleSliderPercent = (Style)System.Windows.Application.Current.Resources["ClubSportSliderInputStyle"];
                styleButton = (Style)System.Windows.Application.Current.Resources["ClubSportButtonStyle"];
                styleToggle = (Style)System.Windows.Application.Current.Resources["ClubSportToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isCSLWheelBase)
            {
                styleSlider = (Style)System.Windows.Application.Current.Resources["CSLSliderStyle"];
                styleSliderPercent = (Style)System.Windows.Application.Current.Resources["CSLSliderInputStyle"];
                styleButton = (Style)System.Windows.Application.Current.Resources["CSLButtonStyle"];
                styleToggle = (Style)System.Windows.Application.Current.Resources["CSLToggleButtonStyle"];
            }

            // The two steering sliders get the input-style variant, while the parameter sliders
            // and the plain angle slider get the plain one.
            sldSteeringWheel.Style = styleSliderPercent;
            sldSteeringWheelWide.Style = styleSliderPercent;
            sldFEI.Style = styleSlider;
            sldFFB.Style = styleSlider;
            sldINT.Style = styleSlider;
            sldNDP.Style = styleSlider;
            sldNFR.Style = styleSlider;
            sldNIN.Style = styleSlider;
            sldSEN.Style = styleSlider;
            sldSENNoTM.Style = styleSlider;

            tgbSettingsFFBLinearityEnable.Style = styleToggle;
            tgbSettingsFFBLinearityASEnable.Style = styleToggle;
            tgbSettingsCslRevstripeEnable.Style = styleToggle;
            tgbSettingsCswV2CompatEnable.Style = styleToggle;

            btnCalMotorErase.Style = styleButton;
            btnCalMotorSensor.Style = styleButton;
            btnWheelCenterCal.Style = styleButton;
            btnCenterCalOk.Style = styleButton;
            btnSensorCalOk.Style = styleButton;
            btnEraseSensorCalOk.Style = styleButton;
            btnEraseSensorCalCancel.Style = styleButton;
            // The English hints dictionary is loaded on each call. The keys HintFFS and
            // HintFFSDisabled must exist there, because a missing key gives null and ToString
            // would then throw.
            ResourceDictionary resourceDictionaryHints = new ResourceDictionary();
            resourceDictionaryHints.Source = new Uri("/FendaTor;component/Strings/HintsEnglish.xaml", UriKind.RelativeOrAbsolute);
            // The toggle and its text show the same hint, chosen by whether the tuning menu's FFS
            // option is enabled.
            tgbSettingsFFBLinearityASEnable.ToolTip =
            MainWindow.m_device.Sdk.IsTuningMenuFFSEnabled ?
                resourceDictionaryHints["HintFFS"].ToString() :
                resourceDictionaryHints["HintFFSDisabled"].ToString();
            txtFFS.ToolTip =
            MainWindow.m_device.Sdk.IsTuningMenuFFSEnabled ?
                resourceDictionaryHints["HintFFS"].ToString() :
                resourceDictionaryHints["HintFFSDisabled"].ToString();

            // Forces a layout pass so the newly assigned styles are measured and arranged right
            // away rather than on the next layout cycle.
            UpdateLayout();
        }
        private void ApplyLogoStyle()
        {
            // Falls back to the first-generation CSW logo when the wheel type matches no branch,
            // or when a GENERIC base is neither CSDD nor CSDDPLUS.
            Style imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSW_V1_Style"];
            Style imageLogoBoostKit = (Style)System.Windows.Application.Current.Resources["LogoBoostKit180_Style"];
            if (FS_WHEEL_TYPE.CSW == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSW_V1_Style"];
            }
            else if (FS_WHEEL_TYPE.CSWV2 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSW_V2_Style"];
            }
            else if (FS_WHEEL_TYPE.CSWV25 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSW_V2_5_Style"];
            }
            else if (FS_WHEEL_TYPE.CSLE == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSL_E_Style"];
            }
            else if (FS_WHEEL_TYPE.CSLEPS4 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSL_Base_PS4_Style"];
            }
            else if (FS_WHEEL_TYPE.DD10 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoDD1_Style"];
            }
            else if (FS_WHEEL_TYPE.DD20 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoDD2_Style"];
            }
            else if (FS_WHEEL_TYPE.DDCSL == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoDDCSL_Style"];
            }
            else if (FS_WHEEL_TYPE.GTDDPRO == MainWindow.m_device.Sdk.WheelBaseType)
            {
                imageLogo = (Style)System.Windows.Application.Current.Resources["LogoGTDDPRO_Style"];
            }
            else if (FS_WHEEL_TYPE.GENERIC == MainWindow.m_device.Sdk.WheelBaseType)
            {
                // GENERIC wheel types are told apart by the separate BaseType value.
                if (FS_WHEEL_BASETYPE.CSDD == MainWindow.m_device.Sdk.BaseType)
                {
                    imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSDD_Style"];
                }
                else if (FS_WHEEL_BASETYPE.CSDDPLUS == MainWindow.m_device.Sdk.BaseType)
                {
                    imageLogo = (Style)System.Windows.Application.Current.Resources["LogoCSDDPlus_Style"];
                }
            }
            
            imgLogoWheelBase.Style = imageLogo;
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // With no device there is no handler to detach.
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageWheelBase::Page_Unloaded MainWindow.m_device == null!");
                return;
            }
            // A freshly created delegate still removes the handler, because delegates compare
            // equal when they share target and method. The unloaded page then stops receiving
            // state updates.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= new DelegateDeviceStateChanged(UpdateGui);
        }

        private void UpdateGui()
        {
            // Queues the refresh on the page's dispatcher so the controls are touched on the UI
            // thread, whichever thread raises DeviceStateChanged. Send is the highest dispatcher
            // priority, so this runs ahead of other queued work.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateGuiSteeringWheel();
            }), System.Windows.Threading.DispatcherPriority.Send);
        }
        private void UpdateGuiSteeringWheel()
        {
            // Logs and leaves the readout unchanged when either the device or its SDK object is
            // missing.
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageWheelBase::UpdateGuiSteeringWheel failed! MainWindow.m_device == null");
                return;
            }
            if (MainWindow.m_device.Sdk == null)
            {
                UtilLogger.Log("pageWheelBase::UpdateGuiSteeringWheel failed! MainWindow.m_device.Sdk == null");
                return;
            }
            // Raw steering axis; the formulas below treat 0 and 65535 as the two ends of travel.
            Int32 CurrentWheelValue = MainWindow.m_device.DeviceStateData.lAxisX;

            if (MainWindow.m_device.Sdk.HasWheelBaseTuningMenu == true)
            {
                // wheelBase has wheel tuning menu (SEN)
                if (sldSteeringWheel.Value != CurrentWheelValue)
                {
                    sldSteeringWheel.Value = CurrentWheelValue;
                    int steeringWheelMaxRotation = MainWindow.m_device.Sdk.WheelBaseMaxRotation;
                    // for wheelbases with wheel tuning menu (SEN), use the max rotation values independant of device
                    steeringWheelMaxRotation = UtilDevice.CurrentMaxWheelAngleGet(MainWindow.m_device.Sdk.WheelBaseType, MainWindow.m_device.Sdk.WheelTuningMenu.SEN);
                    // Maps the axis to half the signed angle. With a max of 900 this gives
                    // 450*65535/65535-225 = 225 at 65535, -225 at 0, and about -0.003 at 32767.
                    // The term (max/2) uses integer division, so an odd max such as 1081 becomes
                    // 540.
                    double steeringWheelValue = ((steeringWheelMaxRotation / 2) * CurrentWheelValue / 65535.0) - (steeringWheelMaxRotation / 4.0f);
                    // Doubled back to the full signed angle, giving -450 to 450 for a max of 900.
                    // The cast truncates toward zero, so -0.007 shows as 0°.
                    int txtValueDegree = (int)(steeringWheelValue * 2);
                    txtWheelAngle.Text = txtValueDegree.ToString() + "°";

                    // The icon turns by the same signed angle about its center, which the 0.5, 0.5
                    // origin sets.
                    RotateTransform RotateWheel = new RotateTransform(steeringWheelValue * 2);
                    imgSteeringWheelIcon.RenderTransformOrigin = new Point(0.5, 0.5);
                    imgSteeringWheelIcon.RenderTransform = RotateWheel;
                }
            }
            else
            {
                // wheelBase has no wheel tuning menu to increase wheel rotation (SEN) --> use full value range
                if (sldSteeringWheelWide.Value != CurrentWheelValue - 32.768f)
                {
                    sldSteeringWheelWide.Value = CurrentWheelValue - 32.768f;
                    int steeringWheelMaxRotation = MainWindow.m_device.Sdk.SteeringWheelNoTmMaxWheelRotation;
                    // Scales the axis to roughly 0..100: 0.0015259022 × 65535 ≈ 100.0, and 32768
                    // gives about 50.0008.
                    double steeringWheelValue = 0.0015259022f * CurrentWheelValue;
                    // A value above 25 gains 0.05 here; for an axis of 32768, 50.0008 becomes
                    // about 50.0508.
                    if (steeringWheelValue > 25.0)
                    {
                        steeringWheelValue = steeringWheelValue + 0.05f;
                    }
                    else if (steeringWheelValue > 49.5)
                    {
                        steeringWheelValue = steeringWheelValue + 0.05f;
                    }
                    else if (steeringWheelValue > 75.0)
                    {
                        steeringWheelValue = steeringWheelValue + 0.05f;
                    }
                    // The cast truncates the difference from 50 before it is doubled, so the label
                    // moves in steps of 2. For example, 50.0508 gives 0%, 100.05 gives 100% and 0
                    // gives -100%.
                    int txtValuePercentage = (int)(steeringWheelValue - 50) * 2;
                    txtWheelPercentage.Text = txtValuePercentage.ToString() + "%";
                }
            }
        }
        /// <summary>
        /// The tuning menu sliders write their values through their bindings; letting go of one
        /// sends them to the device. A base without tuning menu has no WheelTuningMenu.
        /// </summary>
        private void sldTmParam_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_device.Sdk.WheelTuningMenu?.CmdParamSliderChanged.Execute(null);
        }

        /// <summary>
        /// CmdSetSenNoTM parses its parameter as an integer, so the angle is passed as one.
        /// </summary>
        private void sldSENNoTM_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_device.Sdk.CmdSetSenNoTM.Execute((int)sldSENNoTM.Value);
        }

        /// <summary>
        /// One handler serves all the test and calibration buttons. The case labels must match the
        /// button names in the XAML, and an unknown name does nothing.
        /// </summary>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            var buttonSender = (Button)sender;
            switch (buttonSender.Name)
            {
                case "btnTest7Segment":
                    FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                    break;
                case "btnTestRimRevLEDs":
                    // Rims with a rev stripe get the stripe test and others get the plain rev LED
                    // test; both calls receive the rim and base command interfaces.
                    if (MainWindow.m_device.Sdk.HasWheelRimRevStripe)
                        FSUtilCpl.TestCmdLedStripeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                    else
                        FSUtilCpl.TestCmdLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                    break;
                case "btnTestBaseRevLEDs":
                    FSUtilCpl.TestCmdBaseLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                    FSUtilCpl.TimerTempDisableButton(2000, buttonSender);
                    break;
                case "btnTestFFB":
                    FSUtilCpl.TestCmdForceFeedbackSend(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.InterfaceCmdWheelForceFeedback);
                    FSUtilCpl.TimerTempDisableButton(2000, buttonSender);
                    break;
                case "btnWheelCenterCal":
                    // Opening a popup disables the SDK controls and sets its flag, and a second
                    // click while the popup is open is ignored.
                    if (CenterCalibrationVisisble == false)
                    {
                        MainWindow.m_device.Sdk.IsControlsEnabled = false;
                        ppuCenterCal.Visibility = Visibility.Visible;
                        CenterCalibrationVisisble = true;
                    }
                    break;
                case "btnCalMotorSensor":
                    if (SensorCalibrationVisisble == false)
                    {
                        MainWindow.m_device.Sdk.IsControlsEnabled = false;
                        ppuSensorCal.Visibility = Visibility.Visible;
                        SensorCalibrationVisisble = true;
                    }
                    break;
                case "btnCalMotorErase":
                    if (EraseSensorCalibrationVisisble == false)
                    {
                        MainWindow.m_device.Sdk.IsControlsEnabled = false;
                        ppuEraseSensorCal.Visibility = Visibility.Visible;
                        EraseSensorCalibrationVisisble = true;
                    }
                    break;
                case "btnCenterCalOk":
                    // The center calibration command is sent before the flag check, so it goes out
                    // even when the flag is already false.
                    FSUtilCpl.WheelCenterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                    if (CenterCalibrationVisisble == true)
                    {
                        MainWindow.m_device.Sdk.IsControlsEnabled = true;
                        ppuCenterCal.Visibility = Visibility.Hidden;
                        CenterCalibrationVisisble = false;
                    }
                    break;
                case "btnSensorCalOk":
                    // With a rim attached no calibration is sent. The remove-rim text turns red,
                    // and the popup stays open with controls still disabled.
                    if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                    {
                        tblRemoveRim.Foreground = new SolidColorBrush(Colors.Red);
                    }
                    else
                    {
                        FSUtilCpl.MotorSensorCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                        if (SensorCalibrationVisisble == true)
                        {
                            MainWindow.m_device.Sdk.IsControlsEnabled = true;
                            ppuSensorCal.Visibility = Visibility.Hidden;
                            SensorCalibrationVisisble = false;
                        }
                    }
                    break;
                case "btnEraseSensorCalOk":
                    // Sends the erase command first, then closes the popup and re-enables the
                    // controls.
                    FSUtilCpl.EraseMotorSensorCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                    if (EraseSensorCalibrationVisisble == true)
                    {
                        MainWindow.m_device.Sdk.IsControlsEnabled = true;
                        ppuEraseSensorCal.Visibility = Visibility.Hidden;
                        EraseSensorCalibrationVisisble = false;
                    }
                    break;
                // Cancel closes the erase popup and re-enables the controls without sending any
                // command.
                case "btnEraseSensorCalCancel":
                    if (EraseSensorCalibrationVisisble == true)
                    {
                        MainWindow.m_device.Sdk.IsControlsEnabled = true;
                        ppuEraseSensorCal.Visibility = Visibility.Hidden;
                        EraseSensorCalibrationVisisble = false;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
