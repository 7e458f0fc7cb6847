/*
 * Drives a WPF page that shows a wheel base's live steering position and offers LED,
 * force-feedback and calibration commands. Page_Loaded binds the page to MainWindow.m_device,
 * applies slider, button and logo styles for the detected base, and subscribes UpdateGui to the
 * device's Col01.DeviceStateChanged event; Page_Unloaded removes that subscription. UpdateGui
 * queues UpdateGuiSteeringWheel on the dispatcher, which turns the raw lAxisX value into either a
 * rotation angle or a percentage, depending on whether the base has a tuning menu. A single click
 * handler routes buttons by their Name, and three flags track which calibration popup is open
 * while device controls are disabled.
 */
namespace FendaTor
{
    public partial class pageWheelBase : System.Windows.Controls.Page
    {
        /// <summary>
        /// Each flag is set when its popup is shown and device controls are turned off, and cleared
        /// by that popup's OK or Cancel button. While a flag is true, a second click on the opening
        /// button does nothing.
        /// </summary>
        private bool CenterCalibrationVisisble = false;
        private bool SensorCalibrationVisisble = false;
        private bool EraseSensorCalibrationVisisble = false;

        public pageWheelBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If there is no device, the method logs and returns before subscribing, so
        /// Page_Unloaded's matching guard finds nothing to remove.
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if(MainWindow.m_device == null)
            {
                UtilLogger.Log("pageWheelBase::Page_Loaded MainWindow.m_device == null!");
                return;
            }

            DataContext = MainWindow.m_device;
            // Every Loaded adds one handler. The removal in Page_Unloaded keeps handlers from
            // piling up when the page is loaded again.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;

            ApplyDeviceFamilyStyles();
            ApplyLogoStyle();

            // Paints the steering indicator once from the current state, so it is correct before
            // the first device event arrives.
            UpdateGui();

            // On bases without a tuning menu, sldSENNoTM is synced to the SDK's maximum rotation
            // only here, at load, and only when the two differ.
            if(MainWindow.m_device.Sdk.HasWheelBaseTuningMenu == false)
            {
                if(sldSENNoTM.Value != MainWindow.m_device.Sdk.SteeringWheelNoTmMaxWheelRotation)
                {
                    sldSENNoTM.Value = MainWindow.m_device.Sdk.SteeringWheelNoTmMaxWheelRotation;
                }
            }
        }

        /// <summary>
        /// Starts from the CSL styles, then checks podium, club sport and CSL in that order; the
        /// first true flag wins. A base matching none of them keeps the CSL styles.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            // style: standard CSL Elite
            System.Windows.Style styleGrandPrix5Slider = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLSliderStyle"];
            System.Windows.Style styleGrandPrix5SliderInput = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLSliderInputStyle"];
            System.Windows.Style styleGrandPrix5Button = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLButtonStyle"];
            System.Windows.Style styleGrandPrix5ToggleButton = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLToggleButtonStyle"];

            if(MainWindow.m_device.isPodiumWheelBase) // style: podium wheelbase
            {
                styleGrandPrix5Slider = (System.Windows.Style)System.Windows.Application.Current.Resources["PodiumSliderStyle"];
                styleGrandPrix5SliderInput = (System.Windows.Style)System.Windows.Application.Current.Resources["PodiumSliderInputStyle"];
                styleGrandPrix5Button = (System.Windows.Style)System.Windows.Application.Current.Resources["PodiumButtonStyle"];
                styleGrandPrix5ToggleButton = (System.Windows.Style)System.Windows.Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if(MainWindow.m_device.isClubSportWheelBase) // style: club sport wheelbase
            {
                styleGrandPrix5Slider = (System.Windows.Style)System.Windows.Application.Current.Resources["ClubSportSliderStyle"];
                styleGrandPrix5SliderInput = (System.Windows.Style)System.Windows.Application.Current.Resources["ClubSportSliderInputStyle"];
                styleGrandPrix5Button = (System.Windows.Style)System.Windows.Application.Current.Resources["ClubSportButtonStyle"];
                styleGrandPrix5ToggleButton = (System.Windows.Style)System.Windows.Application.Current.Resources["ClubSportToggleButtonStyle"];
            }
            else if(MainWindow.m_device.isCSLWheelBase) // style: standard CSL Elite
            {
                styleGrandPrix5Slider = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLSliderStyle"];
                styleGrandPrix5SliderInput = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLSliderInputStyle"];
                styleGrandPrix5Button = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLButtonStyle"];
                styleGrandPrix5ToggleButton = (System.Windows.Style)System.Windows.Application.Current.Resources["CSLToggleButtonStyle"];
            }

            // Both steering-position sliders get the input style; only one of them is used by
            // UpdateGuiSteeringWheel, depending on HasWheelBaseTuningMenu.
            sldSteeringWheel.Style = styleGrandPrix5SliderInput;
            sldSteeringWheelWide.Style = styleGrandPrix5SliderInput;

            sldFEI.Style = styleGrandPrix5Slider;
            sldFFB.Style = styleGrandPrix5Slider;
            sldINT.Style = styleGrandPrix5Slider;
            sldNDP.Style = styleGrandPrix5Slider;
            sldNFR.Style = styleGrandPrix5Slider;
            sldNIN.Style = styleGrandPrix5Slider;
            sldSEN.Style = styleGrandPrix5Slider;
            sldSENNoTM.Style = styleGrandPrix5Slider;

            tgbSettingsFFBLinearityEnable.Style = styleGrandPrix5ToggleButton;
            tgbSettingsFFBLinearityASEnable.Style = styleGrandPrix5ToggleButton;
            tgbSettingsCslRevstripeEnable.Style = styleGrandPrix5ToggleButton;
            tgbSettingsCswV2CompatEnable.Style = styleGrandPrix5ToggleButton;

            btnCalMotorErase.Style = styleGrandPrix5Button;
            btnCalMotorSensor.Style = styleGrandPrix5Button;
            btnWheelCenterCal.Style = styleGrandPrix5Button;

            btnCenterCalOk.Style = styleGrandPrix5Button;
            btnSensorCalOk.Style = styleGrandPrix5Button;
            btnEraseSensorCalOk.Style = styleGrandPrix5Button;
            btnEraseSensorCalCancel.Style = styleGrandPrix5Button;

            // Tooltip texts are read from the English hints dictionary, loaded fresh on each call.
            System.Windows.ResourceDictionary dicStrings = new System.Windows.ResourceDictionary();
            dicStrings.Source = new System.Uri("/FendaTor;component/Strings/HintsEnglish.xaml", System.UriKind.RelativeOrAbsolute);

            // The FFS toggle and its label share one tooltip, chosen by whether the tuning menu
            // reports FFS as enabled.
            tgbSettingsFFBLinearityASEnable.ToolTip = MainWindow.m_device.Sdk.IsTuningMenuFFSEnabled ? dicStrings["HintFFS"].ToString() : dicStrings["HintFFSDisabled"].ToString();
            txtFFS.ToolTip = MainWindow.m_device.Sdk.IsTuningMenuFFSEnabled ? dicStrings["HintFFS"].ToString() : dicStrings["HintFFSDisabled"].ToString();

            // Forces a layout pass so the newly assigned styles take effect immediately.
            this.UpdateLayout();
        }

        /// <summary>
        /// Begins with the CSW V1 logo and replaces it when WheelBaseType matches one of the listed
        /// types. Any type not listed keeps the CSW V1 logo.
        /// </summary>
        private void ApplyLogoStyle()
        {
            System.Windows.Style styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoCSW_V1_Style"];

            if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoCSW_V1_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV2 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoCSW_V2_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoCSW_V2_5_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoCSL_E_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoCSL_Base_PS4_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoDD1_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoDD2_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoDDCSL_Style"];
            }
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == MainWindow.m_device.Sdk.WheelBaseType)
            {
                styleLogo = (System.Windows.Style)System.Windows.Application.Current.Resources["LogoGTDDPRO_Style"];
            }

            imgLogoWheelBase.Style = styleLogo;
        }

        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if(MainWindow.m_device == null)
            {
                UtilLogger.Log("pageWheelBase::Page_Unloaded MainWindow.m_device == null!");
                return;
            }

            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;
        }

        /// <summary>
        /// BeginInvoke queues the work on the page's dispatcher and returns without waiting, so the
        /// device event can be raised from any thread. Send is the highest dispatcher priority,
        /// which places the update ahead of other queued work.
        /// </summary>
        private void UpdateGui()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                UpdateGuiSteeringWheel();
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        /// <summary>
        /// Reads the raw X axis and updates only the indicator that fits the base. It skips all
        /// work when the slider already holds the incoming value.
        /// </summary>
        private void UpdateGuiSteeringWheel()
        {
            if(MainWindow.m_device == null)
            {
                UtilLogger.Log("pageWheelBase::UpdateGuiSteeringWheel failed! MainWindow.m_device == null");
                return;
            }
            if(MainWindow.m_device.Sdk == null)
            {
                UtilLogger.Log("pageWheelBase::UpdateGuiSteeringWheel failed! MainWindow.m_device.Sdk == null");
                return;
            }

            int incomingSteeringWheelValue = MainWindow.m_device.DeviceStateData.lAxisX;

            if(MainWindow.m_device.Sdk.HasWheelBaseTuningMenu == true)
            {
                if(this.sldSteeringWheel.Value != incomingSteeringWheelValue)
                {
                    this.sldSteeringWheel.Value = incomingSteeringWheelValue;

                    int wheelRotationAngle = MainWindow.m_device.Sdk.WheelBaseMaxRotation;
                    // The range used for the display comes from the base type together with the
                    // current SEN tuning value.
                    wheelRotationAngle = UtilDevice.CurrentMaxWheelAngleGet(MainWindow.m_device.Sdk.WheelBaseType, MainWindow.m_device.Sdk.WheelTuningMenu.SEN);

                    // (wheelRotationAngle / 2) is integer division, and its product with the axis
                    // value is computed in int before dividing by 65535.0. Example with an angle
                    // of 900: axis 65535 gives 450 - 225 = 225, axis 0 gives -225, and axis 32768
                    // gives about 0.003.
                    double wheelAngle = (wheelRotationAngle / 2) * incomingSteeringWheelValue / 65535.0 - wheelRotationAngle / 4.0f;

                    // Doubling maps the half-range result back to the full angle: 225 becomes
                    // "450°", and 0.003 becomes 0.006, which the cast truncates toward zero to
                    // "0°".
                    int intWheelAngle = (int)(wheelAngle * 2.0);
                    txtWheelAngle.Text = intWheelAngle.ToString() + "°";

                    // The icon is rotated by the same doubled angle, around its centre because of
                    // the 0.5, 0.5 origin set below.
                    System.Windows.Media.RotateTransform rotation = new System.Windows.Media.RotateTransform(wheelAngle * 2);
                    this.imgSteeringWheelIcon.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                    this.imgSteeringWheelIcon.RenderTransform = rotation;
                }
            }
            else
            {
                // The wide slider holds the raw axis value minus 32.768. The same offset
                // expression is used for both the comparison and the assignment, so an unchanged
                // axis value skips the update.
                if(this.sldSteeringWheelWide.Value != (incomingSteeringWheelValue-32.768f))
                {
                    this.sldSteeringWheelWide.Value = incomingSteeringWheelValue - 32.768f;

                    // Scales the axis value onto 0 to 100; for example, 49151 gives about 75.0004.
                    double wheelTurnPercentage = (100.0f / 65535.0f) * incomingSteeringWheelValue;
                    if(wheelTurnPercentage > 25)
                    {
                        wheelTurnPercentage = wheelTurnPercentage + 0.05f;
                    }
                    else if(wheelTurnPercentage > 49.5)
                    {
                        wheelTurnPercentage = wheelTurnPercentage + 0.05f;
                    }
                    else if(wheelTurnPercentage > 75)
                    {
                        wheelTurnPercentage = wheelTurnPercentage + 0.05f;
                    }

                    // The cast applies before the multiplication, so the displayed value is always
                    // even. Tracing 49151: 75.0004 + 0.05 - 50 = 25.05, truncated to 25, times 2
                    // gives "50%". An axis value of 0 gives (int)(-50) * 2 = "-100%".
                    int intWheelTurnPercentage = (int)(wheelTurnPercentage - 50.0f) * 2;
                    txtWheelPercentage.Text = intWheelTurnPercentage.ToString() + "%";

                }
            }
        }
        /// <summary>
        /// Dispatches on the clicked button's Name. Names not listed fall through the switch and do
        /// nothing.
        /// </summary>
        private void btnTestCommand_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string name = ((System.Windows.Controls.Button)sender).Name;
            switch(name)
            {
                case "btnTestBaseRevLEDs":
                {
                    // The test commands below pass the SDK's interface handles straight to
                    // FSUtilCpl and change no page state.
                    FSUtilCpl.TestCmdBaseLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                }
                break;
                case "btnTestFFB":
                {
                    FSUtilCpl.TestCmdForceFeedbackSend(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.InterfaceCmdWheelForceFeedback);
                }
                break;
                case "btnCalMotorSensor":
                {
                    // Opening a popup disables device controls first, then shows the popup and
                    // sets its flag. The calibration command itself is sent only from the popup's
                    // OK button.
                    if(SensorCalibrationVisisble == true)
                    {
                        break;
                    }
                    MainWindow.m_device.Sdk.IsControlsEnabled = false;
                    ppuSensorCal.Visibility = System.Windows.Visibility.Visible;
                    SensorCalibrationVisisble = true;
                }
                break;
                case "btnWheelCenterCal":
                {
                    if(CenterCalibrationVisisble == true)
                    {
                        break;
                    }
                    MainWindow.m_device.Sdk.IsControlsEnabled = false;
                    ppuCenterCal.Visibility = System.Windows.Visibility.Visible;
                    CenterCalibrationVisisble = true;
                }
                break;
                case "btnCalMotorErase":
                {
                    if(EraseSensorCalibrationVisisble == true)
                    {
                        break;
                    }
                    MainWindow.m_device.Sdk.IsControlsEnabled = false;
                    ppuEraseSensorCal.Visibility = System.Windows.Visibility.Visible;
                    EraseSensorCalibrationVisisble = true;
                }
                break;
                case "btnCenterCalOk":
                {
                    // The centre calibration command is sent before the flag check, so it goes out
                    // even if the flag is already false. Only re-enabling controls and hiding the
                    // popup depend on the flag.
                    FSUtilCpl.WheelCenterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                    if(CenterCalibrationVisisble == false)
                    {
                        break;
                    }
                    MainWindow.m_device.Sdk.IsControlsEnabled = true;
                    ppuCenterCal.Visibility = System.Windows.Visibility.Hidden;
                    CenterCalibrationVisisble = false;
                }
                break;
                case "btnSensorCalOk":
                {
                    // Motor sensor calibration runs only with the rim removed. While a rim is
                    // connected, the reminder text turns red, no command is sent, and the popup
                    // stays open with controls still disabled.
                    if(MainWindow.m_device.Sdk.IsWheelRimConnected == true)
                    {
                        this.tblRemoveRim.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                    }
                    else
                    {
                        FSUtilCpl.MotorSensorCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                        if(SensorCalibrationVisisble == false)
                        {
                            break;
                        }
                        MainWindow.m_device.Sdk.IsControlsEnabled = true;
                        ppuSensorCal.Visibility = System.Windows.Visibility.Hidden;
                        SensorCalibrationVisisble = false;
                    }
                }
                break;
                case "btnEraseSensorCalOk":
                {
                    // The erase command is sent first; the popup is then closed and controls
                    // re-enabled only if its flag is set.
                    FSUtilCpl.EraseMotorSensorCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                    if(EraseSensorCalibrationVisisble == false)
                    {
                        break;
                    }
                    MainWindow.m_device.Sdk.IsControlsEnabled = true;
                    ppuEraseSensorCal.Visibility = System.Windows.Visibility.Hidden;
                    EraseSensorCalibrationVisisble = false;
                }
                break;
                case "btnEraseSensorCalCancel":
                {
                    // Cancel closes the erase popup and re-enables controls without sending any
                    // command.
                    if(EraseSensorCalibrationVisisble == false)
                    {
                        break;
                    }
                    MainWindow.m_device.Sdk.IsControlsEnabled = true;
                    ppuEraseSensorCal.Visibility = System.Windows.Visibility.Hidden;
                    EraseSensorCalibrationVisisble = false;
                }
                break;
                case "btnTest7Segment":
                {
                    FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                }
                break;
                case "btnTestRimRevLEDs":
                {
                    // Rims with a rev stripe get the stripe test command, and other rims get the
                    // rev LED test. Both commands receive the rim and base LED interfaces.
                    if(MainWindow.m_device.Sdk.HasWheelRimRevStripe == true)
                    {
                        FSUtilCpl.TestCmdLedStripeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                    }
                    else
                    {
                        FSUtilCpl.TestCmdLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                    }
                }
                break;
            }
        }
    }
}
