namespace FendaTor
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WelmeniaJalnerioSdkDll;

    ///////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Interaction logic for pagePedalsNoTm.xaml
    /// </summary>
    public partial class pagePedalsNoTm : Page
    {
        ///////////////////////////////////////////////////////////////////////////////////////
        // Private fields ||||||||||||||||||||||||||| Start |||||||||||||||||||||||||||||||| 
        ///////////////////////////////////////////////////////////////////////////////////////

        private bool isUsbPedals;

        ///////////////////////////////////////////////////////////////////////////////////////
        // Private fields ||||||||||||||||||||||||||| End ||||||||||||||||||||||||||||||||||| 
        ///////////////////////////////////////////////////////////////////////////////////////

        /******************************************************************************************/
        /// <summary>
        /// Constructor of "pagePedalsNoTm.xaml.cs".
        /// </summary>
        public pagePedalsNoTm()
        {
            InitializeComponent();
        }

        /******************************************************************************************/
        /// <summary>
        /// DeviceSettingsChangedEventhandler.
        /// </summary>
        public void DeviceSettingsChangedEventhandler()
        {
            if (isUsbPedals)
            {
                // The system config is narrowed to a byte before parsing. It goes to the USB
                // pedals device or the wheel device, depending on isUsbPedals.
                MainWindow.m_deviceUsbPedals.SystemConfigParse((byte)MainWindow.m_SystemConfig);
            }
            else
            {
                MainWindow.m_device.SystemConfigParse((byte)MainWindow.m_SystemConfig);
            }
        }

        /******************************************************************************************/
        /// <summary>
        /// Callback "Page Loaded".
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Check if we have to execute this function at all.
            if (null == MainWindow.m_device)
            {
                // Returning here also skips the updateGui subscription, which keeps it paired with
                // the guarded unsubscribe in Page_Unloaded.
                return;
            }

            // Set status text
            txtPedalsAutoCalibration.Text = "Enable " + MainWindow.m_device.Sdk.PedalsViaWbProductNameGet + " manual mode";

            // Data binding.
            this.DataContext = new
            {
                device = MainWindow.m_device,
                sidePanel = MainWindow.m_sidepanel
            };

            // Observer pattern: Register callback function to "updateGui" delegate.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;

            // Refreshing: Pedals variant
            lstPedalsVariant.ItemsSource = MainWindow.m_device.ListPedalsVariant;
            // This must run after ItemsSource is set, because it selects the variant by index in
            // lstPedalsVariant.
            PrivatePedalsVariantUpdate();

            // Apply device family style
            ApplyDeviceFamilyStyles();

            // Apply logo style
            ApplyLogoStyle();
        }

        /******************************************************************************************/
        /// <summary>
        /// Callback "Page Unloaded".
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Check if we have to execute this function at all.
            if (null == MainWindow.m_device)
            {
                // Unsubscribing stops the device from queuing GUI updates onto a page that is no
                // longer shown.
                return;
            }

            // Observer pattern: Unregister callback function to "updateGui" delegate.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;
        }

        /******************************************************************************************/
        /// <summary>
        /// Apply device family style.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            // Define default base styles (CSL family).
            Style styleBaseSlider = (Style)Application.Current.Resources["CSLSliderStyle"];
            // These CSL styles remain in effect when no family flag is set. The checks below run
            // in order, so Podium wins over ClubSport, and ClubSport wins over CSL.
            Style styleBaseSliderFilled = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
            Style styleBaseButton = (Style)Application.Current.Resources["CSLButtonStyle"];
            Style styleBaseToggleButton = (Style)Application.Current.Resources["CSLToggleButtonStyle"];

            // Define styles via device type.
            if (MainWindow.m_device.isPodiumPedals)
            {
                // Define Podium family styles.
                styleBaseSlider = (Style)Application.Current.Resources["PodiumSliderStyle"];
                styleBaseSliderFilled = (Style)Application.Current.Resources["PodiumSliderInputFilledHiddenThumbStyle"];
                styleBaseButton = (Style)Application.Current.Resources["PodiumButtonStyle"];
                styleBaseToggleButton = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isClubSportPedals)
            {
                // Define ClubSport family styles.
                styleBaseSlider = (Style)Application.Current.Resources["ClubSportSliderStyle"];
                styleBaseSliderFilled = (Style)Application.Current.Resources["ClubSportSliderInputFilledHiddenThumbStyle"];
                styleBaseButton = (Style)Application.Current.Resources["ClubSportButtonStyle"];
                styleBaseToggleButton = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isCSLPedals)
            {
                // Define CSL family styles.
                styleBaseSlider = (Style)Application.Current.Resources["CSLSliderStyle"];
                styleBaseSliderFilled = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                styleBaseButton = (Style)Application.Current.Resources["CSLButtonStyle"];
                styleBaseToggleButton = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            }

            // Apply style for GUI object type ProgressBar
            sldClutch.Style = styleBaseSliderFilled;
            sldBrake.Style = styleBaseSliderFilled;
            sldThrottle.Style = styleBaseSliderFilled;
            sldHandbrake.Style = styleBaseSliderFilled;
            sldClutchCombined.Style = styleBaseSliderFilled;
            sldCombinedPedals.Style = styleBaseSliderFilled;
            sldHandbrakeCombined.Style = styleBaseSliderFilled;

            // Apply style for GUI object type Slider
            sldBLI.Style = styleBaseSlider;
            sldBRF.Style = styleBaseSlider;
            sldBRG.Style = styleBaseSlider;

            // Apply style for GUI object type ToggleButton
            tgbSettingsCombinedPedalsEnable.Style = styleBaseToggleButton;
            tgbSettingsCspV3ManualModeEnable.Style = styleBaseToggleButton;

            // Apply style for GUI object type Button
            btnBrakeMax.Style = styleBaseButton;
            btnBrakeMin.Style = styleBaseButton;
            btnClutchMax.Style = styleBaseButton;
            btnClutchMin.Style = styleBaseButton;
            btnHandbrakeMax.Style = styleBaseButton;
            btnHandbrakeMin.Style = styleBaseButton;
            btnThrottleMax.Style = styleBaseButton;
            btnThrottleMin.Style = styleBaseButton;
            btnTestRumbleBrake.Style = styleBaseButton;
            btnTestRumbleThrottle.Style = styleBaseButton;

            // Define resource target for hints.
            ResourceDictionary commandsLanguage = new ResourceDictionary();
            // The hints dictionary is loaded on every call. The tooltip keys below must exist in
            // it, or the indexer throws.
            commandsLanguage.Source = new Uri("/FendaTor;component/Strings/HintsEnglish.xaml", UriKind.RelativeOrAbsolute);

            // Hint for single top level collection devices (e.g. Podium WRC DD2).
            if (MainWindow.m_device.Sdk.IsWheelBaseSingleTopLevelCollection)
            {
                // Hint: Enable rumble to throttle pedal
                btnTestRumbleThrottle.ToolTip = (string)commandsLanguage["HintThrottleRumbleSingleTLC"].ToString();

                // Hint: Enable rumble to brake pedal
                btnTestRumbleBrake.ToolTip = (string)commandsLanguage["HintBrakeRumbleSingleTLC"].ToString();
            }

            // Hint for normal devices
            else
            {
                // Hint: Enable rumble to throttle pedal
                btnTestRumbleThrottle.ToolTip = (string)commandsLanguage["HintThrottleRumble"].ToString();

                // Hint: Enable rumble to brake pedal
                btnTestRumbleBrake.ToolTip = (string)commandsLanguage["HintBrakeRumble"].ToString();
            }

            // Update user interface
            this.UpdateLayout();
        }

        /******************************************************************************************/
        /// <summary>
        /// Apply logo style.
        /// </summary>
        private void ApplyLogoStyle()
        {
            // Get style ID.
            Style styleLogo = (Style)Application.Current.Resources["LogoCSPV3_Style"];
            // If no pedals type below matches, the CSPV3 logo set above stays in effect.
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
                    // CSLEPV2 pedals use the LogoCSLEPLCv2_Style resource, not a style named after
                    // CSLEPV2.
                    styleLogo = (Style)Application.Current.Resources["LogoCSLEPLCv2_Style"];
                }
            }
            else
            {
                if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == MainWindow.m_device.Sdk.PedalsType)
                {
                    // For analog pedals the logo depends on the variant saved in user settings: 3
                    // or 4 selects the CSPV3 logo, and any other value selects CSLP. The USB
                    // branch above does not consult this setting.
                    if ((3 == Properties.Settings.Default.Variant_AnalogPedals) || (4 == Properties.Settings.Default.Variant_AnalogPedals))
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

            // Apply logo style
            imgLogoPedals.Style = styleLogo;
        }

        /******************************************************************************************/
        /// <summary>
        /// Delegate pattern: Callback function for UI update operations
        /// </summary>
        private void UpdateGui()
        {
            // We are using "this.Dispatcher" to avoid this error:
            // "The calling thread cannot access this object because a different thread owns it"

            // Invoke update thread for Gui"
            this.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // Update Pedals
                    UpdateGuiPedals();

                    // Update Pedals Calibration
                    UpdateGuiPedalsCalibration();
                }),
                System.Windows.Threading.DispatcherPriority.Normal);
        }

        /******************************************************************************************/
        /// <summary>
        /// Update pedal positions.
        /// </summary>
        private void UpdateGuiPedals()
        {
            ///////////////////////////////////////////////////////////////////////////////////////
            // Check state |||||||||||||||||||||||||||| Start |||||||||||||||||||||||||||||||||||
            ///////////////////////////////////////////////////////////////////////////////////////

            // Check if we have to execute this function at all.
            if (null == MainWindow.m_device)
            {
                return;
            }

            ///////////////////////////////////////////////////////////////////////////////////////
            // Check state ||||||||||||||||||||||||||||| End ||||||||||||||||||||||||||||||||||||
            ///////////////////////////////////////////////////////////////////////////////////////

            // Set default values
            double pedalGas = MainWindow.m_device.DeviceStateData.lAxisZ;
            // Axis mapping: throttle reads Z, brake reads Rz, clutch reads Y, and handbrake reads
            // Slider.
            double pedalBrake = MainWindow.m_device.DeviceStateData.lAxisRz;
            double pedalClutch = MainWindow.m_device.DeviceStateData.lAxisY;
            double pedalHandbrake;

            if (MainWindow.m_device.Sdk.IsWheelBaseHandbrakeConnected)
            {
                // Jalnerio WheelBase handbrake module detected.
                pedalHandbrake = MainWindow.m_device.DeviceStateData.Slider;
            }
            else
            {
                pedalHandbrake = MainWindow.m_device.DeviceStateData.Slider;
            }

            // Set default values
            double pedalCombined = 0xFF;

            // Check if combined pedals are enabled
            if (MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
            {
                // Reset values to neutral position
                pedalGas = 0xFFFF;
                // With combined pedals on, gas and brake are forced to 0xFFFF so their bars show 0
                // %. The clutch bar moves to the Rz axis, and the combined bar reads the Y axis.
                pedalBrake = 0xFFFF;
                pedalClutch = MainWindow.m_device.DeviceStateData.lAxisRz;
                pedalHandbrake = MainWindow.m_device.DeviceStateData.Slider;
                pedalCombined = MainWindow.m_device.DeviceStateData.lAxisY;
            }

            // Changed: Not to read but to write the Slider (sldThrottle) controls value solely when it has been modified by the user
            if (sldThrottle.Value != (0xFFFF - pedalGas))
            {
                // The slider coerces any Value above this Maximum (0xFF49 = 65353) down to it, so
                // the bar is full slightly before the raw limit. The percentage text still divides
                // by 0xFFFF.
                sldThrottle.Maximum = 0xFF49;
                // Divides the range into ten ticks of 6553.5 each.
                sldThrottle.TickFrequency = 0xFFFF / 10.0f;
                sldThrottle.Value = 0xFFFF - pedalGas;

                int level = (int)((double)(0xFFFF - pedalGas) / (double)0xFFFF * (double)100);
                txtThrottle.Text = level.ToString() + @"%";
            }

            // Changed: Not to read but to write the Slider (sldBrake) controls value solely when it has been modified by the user
            if (sldBrake.Value != (0xFFFF - pedalBrake))
            {
                // Brake keeps the XAML Maximum of 65535, so unlike throttle and clutch its bar
                // reaches the top only at the raw limit.
                sldBrake.Value = 0xFFFF - pedalBrake;

                int level = (int)((double)(0xFFFF - pedalBrake) / (double)0xFFFF * (double)100);
                txtBrake.Text = level.ToString() + @"%";
            }

            // Changed: Not to read but to write the Slider (sldClutch) controls value solely when it has been modified by the user
            if (sldClutch.Value != (0xFFFF - pedalClutch))
            {
                sldClutch.Maximum = 0xFF49;
                sldClutch.TickFrequency = 0xFFFF / 10.0f;
                sldClutch.Value = 0xFFFF - pedalClutch;

                double level2 = (double)(0xFFFF - pedalClutch);
                level2 = level2 / (double)0xFFFF * (double)100;
                // "F0" rounds where the other pedals truncate. For example, 99.6 shows as "100%"
                // here but would show as "99%" through the int cast.
                txtClutch.Text = level2.ToString("F0") + @"%";
            }

            // Changed: Not to read but to write the Slider (sldHandbrake) controls value solely when it has been modified by the user
            if (sldHandbrake.Value != (0xFF - pedalHandbrake))
            {
                // The handbrake axis is 8-bit, so it is inverted against 0xFF, not 0xFFFF. For
                // example, Slider 0x80 (128) gives 255 - 128 = 127, and 127 / 255 * 100 = 49.8,
                // shown as 49 %. Maximum is 256, so a full reading of 255 stays just under the
                // top.
                sldHandbrake.Maximum = 0xFF + 0x01;
                sldHandbrake.TickFrequency = (0xFF + 0x01) / 10.0f;
                sldHandbrake.Value = 0xFF - pedalHandbrake;

                int level = (int)((double)(0xFF - pedalHandbrake) / (double)0xFF * (double)100);
                txtHandbrake.Text = level.ToString() + @"%";
            }

            if (sldCombinedPedals.Value != (0xFFFF - pedalCombined))
            {
                sldCombinedPedals.Value = 0xFFFF - pedalCombined;

                int level = (int)((double)(0xFFFF - pedalCombined) / (double)0xFFFF * (double)100);
                txtCombinedPedals.Text = level.ToString() + @"%";
            }

            // In combined mode pedalClutch already holds Rz, so this bar and sldClutch show the
            // same reading.
            if (sldClutchCombined.Value != (0xFFFF - pedalClutch))
            {
                sldClutchCombined.Value = 0xFFFF - pedalClutch;

                int level = (int)((double)(0xFFFF - pedalClutch) / (double)0xFFFF * (double)100);
                txtClutchCombined.Text = level.ToString() + @"%";
            }

            if (sldHandbrakeCombined.Value != (0xFF - pedalHandbrake))
            {
                sldHandbrakeCombined.Value = 0xFF - pedalHandbrake;

                int level = (int)((double)(0xFF - pedalHandbrake) / (double)0xFF * (double)100);
                txtHandbrakeCombined.Text = level.ToString() + @"%";
            }
        }

        /******************************************************************************************/
        /// <summary>
        /// Callback CSP motor test commands.
        /// </summary>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            // Call function.
            switch (((Button)sender).Name)
            {
                // Matched by x:Name, so the case strings must track the XAML names. Both tests
                // send through the same InterfaceCmdWheelCspMotor interface.
                case "btnTestRumbleThrottle":
                    FSUtilCpl.TestCmdMotorPedalGasSend(MainWindow.m_device.Sdk.InterfaceCmdWheelCspMotor);
                    break;

                case "btnTestRumbleBrake":
                    FSUtilCpl.TestCmdMotorPedalBrakeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelCspMotor);
                    break;
            }
        }

        /******************************************************************************************/
        /// <summary>
        /// Callback pedal limit calibrations.
        /// </summary>
        private void btnSettingsPedalLimitCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // The axis is chosen by the button's x:Name, so renaming a button in XAML silently
            // turns its click into a no-op. The first argument is the axis index (0 throttle, 1
            // brake, 2 clutch, 3 handbrake), and the second is 1 for max or 0 for min.
            switch (((Button)sender).Name)
            {
                case "btnThrottleMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(0, 1);
                    break;

                case "btnThrottleMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(0, 0);
                    break;

                case "btnBrakeMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(1, 1);
                    break;

                case "btnBrakeMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(1, 0);
                    break;

                case "btnClutchMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(2, 1);
                    break;

                case "btnClutchMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(2, 0);
                    break;

                case "btnHandbrakeMax":
                // Two buttons calibrate the handbrake: one in the handbrake group and one in the
                // limit calibration panel. Both must stay listed here.
                case "btnCalHandbrakeMax":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(3, 1);
                    break;

                case "btnHandbrakeMin":
                case "btnCalHandbrakeMin":
                    MainWindow.m_device.Sdk.PedalsViaWbSingleAxisCalibration(3, 0);
                    break;
            }
        }

        /******************************************************************************************/
        /// <summary>
        /// Update pedals calibration state.
        /// </summary>
        private void UpdateGuiPedalsCalibration()
        {
            // Get status
            bool isBusy = this.IsPedalsBusy();

            // Only for internal usage (Pedals via WheelBase)
            if (false == this.IsPedalsCalibrationAuto())
            {
                // Show "busy" status indicator.
                grdStatusPedalsBusy.Visibility = (isBusy) ? Visibility.Visible : Visibility.Collapsed;

                // Settings group (Combined pedals, Response time setup, etc...)
                grbPedalSettings.IsEnabled = (!isBusy) ? (this.IsEnabled = true) : (this.IsEnabled = false);

                // Pedals function test (Rumble effect, etc...)
                grbPedalFunctionTests.IsEnabled = (!isBusy) ? (this.IsEnabled = true) : (this.IsEnabled = false);
            }
            else
            {
                // Always disable "busy" indicator
                grdStatusPedalsBusy.Visibility = Visibility.Collapsed;
                // In automatic mode the busy bit is never shown and both groups stay enabled. Only
                // pnlPedalsCalibration below still follows the busy bit.
                grbPedalSettings.IsEnabled = true;
                grbPedalFunctionTests.IsEnabled = true;
            }

            // Pedals settings (Clutch, Brake, Throttle, Handbrake)
            pnlPedalsCalibration.IsEnabled = (!isBusy) ? true : false;
        }

        /******************************************************************************************/
        /// <summary>
        /// Get pedals calibration mode.
        /// </summary>
        private bool IsPedalsCalibrationAuto()
        {
            // Default: Handbrake manually calibrated by user
            if (((MainWindow.m_SystemConfig & 0x04) >> 2) == 0)
            {
                // Bit 2 (0x04) of m_SystemConfig selects the calibration mode: 0 means manual, 1
                // means automatic. For example, 0x0C has bit 2 set, so it is automatic.
                return false;
            }

            // Default: Handbrake calibration performed automatically by the Wheelbase
            return true;
        }

        /******************************************************************************************/
        /// <summary>
        /// Get pedals state.
        /// </summary>
        private bool IsPedalsBusy()
        {
            // Calibration in progress
            if (1 == ((MainWindow.m_SystemConfig & 0x08) >> 3))
            {
                // Bit 3 (0x08) marks a calibration in progress. For example, 0x0C >> 3 & 1 = 1, so
                // it is busy.
                return true;
            }

            // Default: Not busy
            return false;
        }

        /******************************************************************************************/
        /// <summary>
        /// Callback "Pedal Variant Selection changed".
        /// </summary>
        private void lstPedalsVariant_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Check type.
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG != MainWindow.m_device.Sdk.PedalsType)
            {
                // No analog pedals detected.
                return;
            }

            // Define resource target for images.
            ResourceDictionary commandsLanguage = new ResourceDictionary();
            // The list reacts to the left mouse button being released, not to SelectionChanged, so
            // a selection made with the keyboard does not reach this handler.
            commandsLanguage.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            // Get currently selected item.
            DeviceVariant selectedVariant = (lstPedalsVariant.SelectedItem as DeviceVariant);
            if (null == selectedVariant)
            {
                // No variant selected.
                return;
            }

            // Select variant picture.
            MainWindow.m_device.PicPedals = selectedVariant.PicDeviceVariant;
            // The page picture and the side panel picture are set together so both show the chosen
            // variant. The steps below then save the variant, update the family in the SDK and
            // then in resources, and reapply the logo last. For analog pedals, the logo reads
            // Properties.Settings.Default.Variant_AnalogPedals.
            MainWindow.m_sidepanel.PicPedals = selectedVariant.PicDeviceVariant;

            // Save selected variant to user settings.
            MainWindow.m_device.SavePedalsVariant(lstPedalsVariant.SelectedIndex, false, false);

            // Update analog pedals device family (SDK).
            MainWindow.m_device.PedalsDeviceFamilySet();

            // Update analog pedals device family (Resources).
            MainWindow.m_device.SetDeviceFamilyPedals();

            // Apply logo style
            ApplyLogoStyle();
        }

        /******************************************************************************************/
        /// <summary>
        /// Get current selected pedals variants.
        /// </summary>
        private void PrivatePedalsVariantUpdate()
        {
            // Check type
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG != MainWindow.m_device.Sdk.PedalsType)
            {
                // No analog pedals detected.
                return;
            }

            // Check list count
            if (MainWindow.m_device.ListPedalsVariant.Count > 0)
            {
                // Load and save setup to use.
                int variantIndex = MainWindow.m_device.LoadPedalsVariant(false, false);

                // Select variant ComboBox
                lstPedalsVariant.SelectedIndex = variantIndex;

                // Get currently selected item.
                DeviceVariant selectedVariant = (lstPedalsVariant.SelectedItem as DeviceVariant);

                // Select variant picture.
                MainWindow.m_device.PicPedals = selectedVariant.PicDeviceVariant;
                // The Count check keeps SelectedIndex from being set on an empty list. The chosen
                // picture goes to both the page and the side panel.
                MainWindow.m_sidepanel.PicPedals = selectedVariant.PicDeviceVariant;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    public delegate void DelegateRimChangeDetected();   
    
    ///////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Pedalset
    /// </summary>
    public enum ApmModeEnum
    {
        /// <summary>
        /// The values are distinct powers of two, so modes can be combined with bitwise OR and
        /// tested with AND.
        /// </summary>
        ClutchBitePoint = 0x0001,
        ClutchHandbrake = 0x0002,
        BrakeThrottle = 0x0004,
        MappabelAxes = 0x0008
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Pedalset
    /// </summary>
    public enum ApmEnumNoTm
    {
        /// <summary>
        /// These values mirror ApmModeEnum one to one, so a value cast between the two enums keeps
        /// its meaning.
        /// </summary>
        ClutchBitePoint = 0x0001,
        ClutchHandbrake = 0x0002,
        BrakeThrottle = 0x0004,
        MappabelAxes = 0x0008
    }    
}
