/*
 * WPF page code-behind that shows live pedal axis positions and lets the user calibrate pedal end
 * points, test pedal rumble, pick a pedal variant and reset auto-calibration for the device held
 * in the static MainWindow.m_device. On load it binds the page to that device and the side panel,
 * subscribes to the device's state-change event, restores the saved variant selection, and then
 * applies family-specific control styles and a type-specific logo before a first refresh. Each
 * state change is queued onto the page's dispatcher, where the axis sliders and the
 * busy/calibration state are redrawn; unloading removes the subscription. The click handlers, the
 * variant list handler, ApplyDeviceFamilyStyles and the two inner refresh methods read
 * MainWindow.m_device without a null check, so they rely on the load-time check having passed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RaldeVex;
using FendaTor.Properties;
using System.Windows.Threading;
using WelmeniaJalnerioSdkDll;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for the Pedals page
    /// </summary>
    public partial class pagePedals : Page
    {
        /// <summary>
        /// Selects which device ApplyLogoStyle reads the pedal type from: when true it uses
        /// MainWindow.m_deviceUsbPedals, otherwise MainWindow.m_device. It starts false.
        /// </summary>
        bool isUsbPedals = false;

        #region Initialization
        public pagePedals()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a device nothing is bound or subscribed, and Page_Unloaded makes the same
            // check so it has nothing to undo.
            if (MainWindow.m_device == null)
                return;

            // The anonymous object exposes the device and the side panel to the XAML bindings
            // under the names Device and SidePanel.
            DataContext = new { Device = MainWindow.m_device, SidePanel = MainWindow.m_sidepanel };

            // Paired with the removal in Page_Unloaded; each load adds one handler, so the page
            // must unload before it loads again or UpdateGui runs twice per event.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;

            // The list must have its items before PrivatePedalsVariantUpdate sets SelectedIndex,
            // otherwise the index refers to an empty list.
            lstPedalsVariant.ItemsSource = MainWindow.m_device.ListPedalsVariant;
            PrivatePedalsVariantUpdate();

            ApplyDeviceFamilyStyles();
            // Runs after the variant is restored, and for analog pedals the logo depends on the
            // analog variant setting.
            ApplyLogoStyle();
            UpdateGui();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device == null)
                return;

            // Removing the handler stops the device event from queuing refreshes for a page that
            // is no longer shown and from keeping the page reachable through the event.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;
        }

        private void ApplyDeviceFamilyStyles()
        {
            // CSL styles are the defaults, so a device that matches none of the three family flags
            // still gets them.
            Style styleSlider = (Style)Application.Current.Resources["CSLSliderStyle"];
            Style styleSliderInput = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
            Style styleButton = (Style)Application.Current.Resources["CSLButtonStyle"];
            Style styleToggle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];

            // The flags are checked in order and the first true one wins: a device that reports
            // both Podium and ClubSport gets Podium styles.
            if (MainWindow.m_device.isPodiumPedals)
            {
                styleSlider = (Style)Application.Current.Resources["PodiumSliderStyle"];
                styleSliderInput = (Style)Application.Current.Resources["PodiumSliderInputFilledHiddenThumbStyle"];
                styleButton = (Style)Application.Current.Resources["PodiumButtonStyle"];
                styleToggle = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isClubSportPedals)
            {
                styleSlider = (Style)Application.Current.Resources["ClubSportSliderStyle"];
                styleSliderInput = (Style)Application.Current.Resources["ClubSportSliderInputFilledHiddenThumbStyle"];
                styleButton = (Style)Application.Current.Resources["ClubSportButtonStyle"];
                styleToggle = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isCSLPedals)
            {
                styleSlider = (Style)Application.Current.Resources["CSLSliderStyle"];
                styleSliderInput = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                styleButton = (Style)Application.Current.Resources["CSLButtonStyle"];
                styleToggle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            }

            sldClutch.Style = styleSliderInput;
            sldBrake.Style = styleSliderInput;
            sldThrottle.Style = styleSliderInput;
            sldHandbrake.Style = styleSliderInput;

            sldClutchCombined.Style = styleSliderInput;
            sldCombinedPedals.Style = styleSliderInput;
            sldHandbrakeCombined.Style = styleSliderInput;

            // BLI always gets the ClubSport slider style whatever the family; only BRF and BRG
            // follow it.
            sldBLI.Style = (Style)Application.Current.Resources["ClubSportSliderStyle"];
            sldBRF.Style = styleSlider;
            sldBRG.Style = styleSlider;

            tgbSettingsCombinedPedalsEnable.Style = styleToggle;
            tgbSettingsCspV3ManualModeEnable.Style = styleToggle;

            btnBrakeMax.Style = styleButton;
            btnBrakeMin.Style = styleButton;
            btnClutchMax.Style = styleButton;
            btnClutchMin.Style = styleButton;
            btnHandbrakeMax.Style = styleButton;
            btnHandbrakeMin.Style = styleButton;
            btnThrottleMax.Style = styleButton;
            btnThrottleMin.Style = styleButton;
            btnTestRumbleBrake.Style = styleButton;
            btnTestRumbleThrottle.Style = styleButton;

            // A new dictionary is loaded on every call, and the rumble hints always come from the
            // English strings file.
            ResourceDictionary lang = new ResourceDictionary();
            lang.Source = new Uri("/FendaTor;component/Strings/HintsEnglish.xaml", UriKind.RelativeOrAbsolute);
            // Wheel bases that expose a single top-level HID collection get a separate pair of
            // rumble hints.
            if (MainWindow.m_device.Sdk.IsWheelBaseSingleTopLevelCollection)
            {
                btnTestRumbleThrottle.ToolTip = lang["HintThrottleRumbleSingleTLC"].ToString();
                btnTestRumbleBrake.ToolTip = lang["HintBrakeRumbleSingleTLC"].ToString();
            }
            else
            {
                btnTestRumbleThrottle.ToolTip = lang["HintThrottleRumble"].ToString();
                btnTestRumbleBrake.ToolTip = lang["HintBrakeRumble"].ToString();
            }
            this.UpdateLayout();
        }

        private void ApplyLogoStyle()
        {
            // CSPV3 is the fallback logo: a pedal type not matched below keeps it.
            Style styleLogo = (Style)Application.Current.Resources["LogoCSPV3_Style"];

            if (isUsbPedals)
            {
                if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLP_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSPV3_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEPLC_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLPLCK_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEP_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    // The CSLEPV2 type maps to the LogoCSLEPLCv2_Style key.
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEPLCv2_Style"];
                }
            }
            else
            {
                if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == MainWindow.m_device.Sdk.PedalsType)
                {
                    // For analog pedals behind the wheel base, the saved analog variant decides
                    // the logo: variants 3 and 4 show the CSPV3 logo, any other value shows the
                    // CSLP logo.
                    if (3 == Settings.Default.Variant_AnalogPedals ||
                    4 == Settings.Default.Variant_AnalogPedals)
                    {
                        styleLogo = (Style)Application.Current.Resources["LogoCSPV3_Style"];
                    }
                    else
                    {
                        styleLogo = (Style)Application.Current.Resources["LogoCSLP_Style"];
                    }
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == MainWindow.m_device.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSPV3_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == MainWindow.m_device.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEPLC_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == MainWindow.m_device.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLPLCK_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == MainWindow.m_device.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEP_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == MainWindow.m_device.Sdk.PedalsType)
                {
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEPLCv2_Style"];
                }
            }

            imgLogoPedals.Style = styleLogo;
        }
        #endregion Initialization


        #region GUI Update
        /// <summary>
        /// Public entry for device-settings changes; unlike UpdateGui it refreshes only the busy
        /// and calibration state, not the axis sliders.
        /// </summary>
        public void DeviceSettingsChangedEventhandler()
        {
            // BeginInvoke queues the work on the page's dispatcher and returns at once, so the
            // caller does not wait and the controls are touched on their own thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Checked inside the queued action because the device can be cleared between
                // queuing and running.
                if (MainWindow.m_device == null)
                    return;

                UpdateGuiPedalsCalibration();

            }));
        }

        /// <summary>
        /// Handler for DeviceStateChanged; like DeviceSettingsChangedEventhandler it queues its
        /// work on the dispatcher, then redraws the axes before the calibration state.
        /// </summary>
        private void UpdateGui()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (MainWindow.m_device == null)
                    return;
                
                UpdateGuiPedals();
                UpdateGuiPedalsCalibration();
            }));
        }

        /// <summary>
        /// Turns raw axis readings into slider positions and percentage labels. The 16-bit axes are
        /// inverted as 65535 minus the reading, so a reading of 65535 shows 0% and a reading of 0
        /// shows 100%; the handbrake uses 255 minus its 8-bit slider reading.
        /// </summary>
        void UpdateGuiPedals()
        {
            /* throttle -> lAxisZ */
            double axisZ = MainWindow.m_device.DeviceStateData.lAxisZ;
            /* brake -> lAxisRz */
            double axisRz = MainWindow.m_device.DeviceStateData.lAxisRz;
            /* clutch -> lAxisY */
            double axisY = MainWindow.m_device.DeviceStateData.lAxisY;
            /* handbrake -> slider */
            double axisSlider0;
            if (MainWindow.m_device.Sdk.IsWheelBaseHandbrakeConnected)
            {
                axisSlider0 = MainWindow.m_device.DeviceStateData.Slider;
            }
            else
            {
                axisSlider0 = MainWindow.m_device.DeviceStateData.Slider;
            }

            /* default value for combined pedals (CSP v3) */
            double sliderAxisMax = 255;

            /* check variant of combined pedals */
            if (MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
            {
                axisZ = 65535;
                axisRz = 65535;
                axisY = MainWindow.m_device.DeviceStateData.lAxisRz;
                axisSlider0 = MainWindow.m_device.DeviceStateData.Slider;

                /* combined pedals v3 */
                sliderAxisMax = MainWindow.m_device.DeviceStateData.lAxisY;
            }

            /* throttle */
            if (sldThrottle.Value != 65535 - axisZ)
            {
                // The maximum is 65353 (65535 - 182); a target above it is clamped by the slider,
                // while the label still uses the unclamped value, so a reading of 0 shows 100%.
                sldThrottle.Maximum = (UInt16)(65535 - 182);
                sldThrottle.TickFrequency = (65535 / 10.0);
                sldThrottle.Value = 65535 - axisZ;
                // The cast truncates: a reading of 32767 gives 32768 / 65535 * 100 = 50.0007,
                // shown as 50%.
                int percentage = (int)(((65535 - axisZ) / (float)65535) * 100);
                txtThrottle.Text = percentage.ToString() + "%";
            }
            /* brake */
            if (sldBrake.Value != 65535 - axisRz)
            {
                sldBrake.Value = 65535 - axisRz;
                int percentage = (int)(((65535 - axisRz) / (float)65535) * 100);
                txtBrake.Text = percentage.ToString() + "%";
            }

            /* clutch */
            if (sldClutch.Value != 65535 - axisY)
            {
                sldClutch.Maximum = (UInt16)(65535 - 182);
                sldClutch.TickFrequency = (65535 / 10.0);
                sldClutch.Value = 65535 - axisY;
                // Unlike the other labels the clutch label rounds through "F0": a reading of 300
                // gives 99.54, shown as 100%, where truncation would show 99%.
                double percentage = (double)(65535 - axisY);
                percentage = (percentage / 65535f) * 100f;
                txtClutch.Text = percentage.ToString("F0") + "%";
            }

            /* handbrake */
            if (sldHandbrake.Value != (255 - axisSlider0))
            {
                // The range is 0 to 256, and the ticks fall every 25.6.
                sldHandbrake.Maximum = (UInt16)255 + 1;
                sldHandbrake.TickFrequency = ((UInt16)255 + 1) / 10f;
                sldHandbrake.Value = 255 - axisSlider0;
                // A slider reading of 0 shows 100%; a reading of 128 gives 127 / 255 * 100 = 49.8,
                // shown as 49%.
                int percentage = (int)(((255 - axisSlider0) / (float)255) * 100);
                txtHandbrake.Text = percentage.ToString() + "%";
            }

            /* combined pedals values */
            if (sldCombinedPedals.Value != 65535 - sliderAxisMax)
            {
                sldCombinedPedals.Value = 65535 - sliderAxisMax;
                int percentage = (int)(((65535 - sliderAxisMax) / (float)65535) * 100);
                txtCombinedPedals.Text = percentage.ToString() + "%";
            }

            // These combined-view sliders mirror the clutch and handbrake values computed above,
            // and so follow the same combined-mode swap.
            if (sldClutchCombined.Value != 65535 - axisY)
            {
                sldClutchCombined.Value = 65535 - axisY;
                int percentage = (int)(((65535 - axisY) / (float)65535) * 100);
                txtClutchCombined.Text = percentage.ToString() + "%";
            }

            if (sldHandbrakeCombined.Value != (255 - axisSlider0))
            {
                sldHandbrakeCombined.Value = 255 - axisSlider0;
                int percentage = (int)(((255 - axisSlider0) / (float)255) * 100);
                txtHandbrakeCombined.Text = percentage.ToString() + "%";
            }

        }

        /// <summary>
        /// BRF, BRG and BLI write their values through their bindings; letting go of one sends the
        /// tuning menu values to the device.
        /// </summary>
        private void sldTmParam_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when there is no device or no tuning menu; the command is executed with
            // a null parameter.
            MainWindow.m_device?.Sdk.WheelTuningMenu?.CmdParamSliderChanged.Execute(null);
        }

        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            // The handler is shared, and the button's Name selects the action; a name not listed
            // here does nothing.
            string name = ((Button)sender).Name;
            switch (name)
            {
                case "btnTestRumbleThrottle":
                    FSUtilCpl.TestCmdMotorPedalGasSend(MainWindow.m_device.Sdk.InterfaceCmdWheelCspMotor);
                    // After sending the test command the clicked button is temporarily disabled
                    // through FSUtilCpl, with 1600 passed as the duration.
                    FSUtilCpl.TimerTempDisableButton(1600, (Button)sender);
                    break;
                case "btnTestRumbleBrake":
                    FSUtilCpl.TestCmdMotorPedalBrakeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelCspMotor);
                    FSUtilCpl.TimerTempDisableButton(1600, (Button)sender);
                    break;
            }
        }

        private void btnSettingsPedalLimitCalibrate_Click(object sender, RoutedEventArgs e)
        {

            // Each button name maps to one axis and one end point (max or min), sent to the wheel
            // base as int values of the adapter's enums; unknown names are ignored.
            string name = ((Button)sender).Name;
            switch (name)
            {
                // Pedals calibration

                case "btnThrottleMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_ACCELERATOR, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MAX);
                    break;
                case "btnThrottleMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_ACCELERATOR, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MIN);
                    break;
                case "btnBrakeMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_BRAKE, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MAX);
                    break;
                case "btnBrakeMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_BRAKE, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MIN);
                    break;
                case "btnClutchMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_CLUTCH, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MAX);
                    break;
                case "btnClutchMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_CLUTCH, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MIN);
                    break;
                // Two button names per handbrake end point share one case, so either button sets
                // the same calibration point.
                case "btnHandbrakeMax":
                // Handbrake Calibration (CalibrationHandbrakeMax)
                case "btnCalHandbrakeMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_HANDBRAKE, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MAX);
                    break;
                case "btnHandbrakeMin":
                // Handbrake Calibration
                case "btnCalHandbrakeMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration((int)JalnerioSdkLibAdapter.FS_PEDALSAXIS.AXIS_HANDBRAKE, (int)JalnerioSdkLibAdapter.FS_PEDALSPOINT.POINT_MIN);
                    break;

            }
            return;

        }

        private void UpdateGuiPedalsCalibration()
        {
            // Read once so the banner, the groups and the calibration panel all use the same busy
            // value.
            bool busy = MainWindow.m_device.Sdk.IsWbPedalsBusy;

            // In manual mode a busy wheel base shows the busy banner and disables the settings and
            // function-test groups until the next refresh.
            if (MainWindow.m_device.Sdk.IsWbPedalsManualModeEnabled)
            {
                grdStatusPedalsBusy.Visibility = (busy ? Visibility.Visible : Visibility.Collapsed);
                grbPedalSettings.IsEnabled = (busy ? this.IsEnabled = false : this.IsEnabled = true);
                grbPedalFunctionTests.IsEnabled = (busy ? this.IsEnabled = false : this.IsEnabled = true);
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the banner's space in its Auto-height row. In
                // automatic mode the banner is hidden and the settings and test groups stay usable
                // even while busy.
                grdStatusPedalsBusy.Visibility = Visibility.Hidden;
                grbPedalSettings.IsEnabled = true;
                grbPedalFunctionTests.IsEnabled = true;
            }

            // Pedals calibration
            pnlPedalsCalibration.IsEnabled = !busy;
        }

        /// <summary>
        /// Runs on mouse-up over the list, so clicking the item that is already selected also saves
        /// and reapplies it.
        /// </summary>
        private void lstPedalsVariant_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Variant selection applies only to analog and CSPV3 pedals; for other types the click
            // is ignored.
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG != MainWindow.m_device.Sdk.PedalsType &&
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 != MainWindow.m_device.Sdk.PedalsType)
                return;

            // resource images
            ResourceDictionary images = new ResourceDictionary();
            images.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            // get new variant type
            DeviceVariant vType = lstPedalsVariant.SelectedItem as DeviceVariant;
            if (vType != null)
            {
                // The chosen variant's picture goes to both the device and the side panel so both
                // show the same pedals.
                MainWindow.m_device.PicPedals = vType.PicDeviceVariant;
                MainWindow.m_sidepanel.PicPedals = vType.PicDeviceVariant;
            }

            // save change
            MainWindow.m_device.SavePedalsVariant(lstPedalsVariant.SelectedIndex, false, false);

            // device family settings
            MainWindow.m_device.PedalsDeviceFamilySet();
            MainWindow.m_device.SetDeviceFamilyPedals();

            // update top panel styles
            ApplyLogoStyle();
        }

        private void PrivatePedalsVariantUpdate()
        {
            // Analog and CSPv3
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG != MainWindow.m_device.Sdk.PedalsType &&
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 != MainWindow.m_device.Sdk.PedalsType)
                return;

            // update pedals variant from config file
            if (MainWindow.m_device.ListPedalsVariant.Count > 0)
            {
                // An out-of-range stored variant falls back to the first entry: with three
                // variants, a stored 5 or -1 both select index 0.
                int variant = MainWindow.m_device.LoadPedalsVariant(false, false);

                if (variant < 0 || variant >= MainWindow.m_device.ListPedalsVariant.Count)
                {
                    lstPedalsVariant.SelectedIndex = 0;
                }
                else
                {
                    lstPedalsVariant.SelectedIndex = variant;
                }

                // get new variant type
                DeviceVariant vType = lstPedalsVariant.SelectedItem as DeviceVariant;
                if (vType != null)
                {
                    MainWindow.m_device.PicPedals = vType.PicDeviceVariant;
                    MainWindow.m_sidepanel.PicPedals = vType.PicDeviceVariant;
                }
            }
        }

        private void btnAutoCalibrationReset_Click(object sender, RoutedEventArgs e)
        {
            // The reset applies only to pedals attached through the wheel base with manual mode
            // off; in any other case the click does nothing and shows no message.
            if (false == MainWindow.m_device.Sdk.IsPedalsConnectedViaUsb &&
                false == MainWindow.m_device.Sdk.IsWbPedalsManualModeEnabled)
            {
                MainWindow.m_device.Sdk.CSPV3ViaWbCalibrationDataSet(false);
                // The message is shown straight after the call, without checking its outcome.
                MessageBox.Show("Pedals calibration has been reset.", "Pedals Settings", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #endregion GUI Update
    }
}
