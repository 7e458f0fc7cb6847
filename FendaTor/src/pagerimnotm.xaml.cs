/*
 * Draws the live state of a connected steering wheel rim on a WPF page and handles the rim's
 * settings, test and mouse-emulation controls. Page_Loaded hooks DeviceStateChanged to UpdateGui,
 * which posts a set of per-control updaters to the dispatcher. Each updater compares the current
 * report in DeviceStateData with the snapshot in DeviceStateDataPrev, copies any changed entry
 * across and redraws only that entry: highlight ellipses and arrow glyphs on cnvButtonContainer,
 * the switch sliders, the paddle sliders, the joystick segments and the wheel-angle percentage.
 * The static MainWindow.m_device, the shared Prev snapshot, the elements named in the canvas name
 * scope and the three pulse timers are state shared by all these methods. Page_Unloaded undoes the
 * subscriptions and stops the timers that Page_Loaded set up.
 */
using WelmeniaJalnerioSdkDll;
using RaldeVex;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using FSShared = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace FendaTor
{
    /// <summary>
    /// Interaktionslogik für pageRimNoTm.xaml
    /// </summary>
    public partial class pageRimNoTm : Page
    {
        /// <summary>
        /// Raised only by lnkSwHelp_Click, which passes its own sender and event args through
        /// unchanged; the ?. call there means a page with no subscriber simply ignores the click.
        /// </summary>
        public event DelegatePageHelpEventLinkClick PageHelpLinkClick;

        /// <summary>
        /// Last computed joystick screen position on a 0..255 grid, where 127 is the centre. The
        /// value survives between calls, so an axis whose report did not change keeps its previous
        /// position when the other axis moves.
        /// </summary>
        private int xPos = 127;
        private int yPos = 127;
        /// <summary>
        /// False until the first ApplyDeviceFamilyStyles call has selected the wheel tab; after
        /// that, style refreshes leave the tab selection alone.
        /// </summary>
        private bool bTogglesInitialized;
        /// <summary>
        /// True between the first click on btnWheelCenterCal, which shows ppuCenterCal, and the
        /// btnCenterCalOk click that calibrates and hides it again.
        /// </summary>
        private Boolean CenterCalibrationVisisble = false;
        /// <summary>
        /// One timer per rotary-switch slider, matched by Tag: 0 drives sldRot1, 1 drives sldRot2
        /// and 2 drives sldRot4 or sldRot3, depending on rim type. The timers exist from
        /// construction, but their Tick handler and interval are only set in
        /// TimerMpsPulseInitialize.
        /// </summary>
        private DispatcherTimer[] m_TimerMpsPulse = { new DispatcherTimer(), new DispatcherTimer(), new DispatcherTimer() };

        public pageRimNoTm()
        {
            InitializeComponent();
        }

        public void DeviceSettingsChangedEventhandler()
        {
            // The device family is set before anything is restyled, because
            // ApplyDeviceFamilyStyles and the other style helpers pick their resources from the
            // isPodium/isClubSport/isCSL flags. After that, the style, button and mouse views are
            // redrawn against the new settings.
            MainWindow.m_device.SetDeviceFamilySteeringWheel();
            RefreshUIElements();
            UpdateGui();
            this.UpdateGuiMouse();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageRim::Page_Loaded MainWindow.m_device == null!");
                return;
            }
            // Bindings in the XAML, such as the mouse combos and the sliders, resolve against the
            // device object, so DataContext must be set before the first refresh.
            DataContext = MainWindow.m_device;
            // From here on, every device report reaches UpdateGui. Page_Unloaded removes this
            // subscription again, so a page that is loaded more than once does not end up with
            // stacked handlers.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += new DelegateDeviceStateChanged(UpdateGui);
            // Mouse emulation is optional on the SDK side; when it is present, its own change
            // notification refreshes the mouse combos.
            if (MainWindow.m_device.Sdk.WheelMouseEmulation != null)
            {
                MainWindow.m_device.Sdk.WheelMouseEmulation.updateGuiMouse += new FSMouseEmulationDelegateUpdateGui(UpdateGuiMouse);
            }
            // Styles and the variant list come first, then the wheel angle and button state are
            // drawn. The pulse timers are wired only after that, so UpdateGuiMpsStyle has already
            // set the small baseline font that the timers shrink back to.
            RefreshUIElements();
            UpdateGuiSteeringWheel();
            UpdateGui();
            TimerMpsPulseInitialize();
            UpdateLayout();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Timers are stopped before the device check, so they stop even when no device is set.
            TimerMpsPulseExit();
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageRim::Page_Unloaded MainWindow.m_device == null!");
                return;
            }
            // Removal works even with a new delegate object, because delegates compare equal when
            // they share the same target and method.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= new DelegateDeviceStateChanged(UpdateGui);
            if (MainWindow.m_device.Sdk.WheelMouseEmulation != null)
            {
                MainWindow.m_device.Sdk.WheelMouseEmulation.updateGuiMouse -= new FSMouseEmulationDelegateUpdateGui(UpdateGuiMouse);
            }
            // Clearing DataContext detaches the bindings from the device while the page is off
            // screen.
            DataContext = null;
        }

        private void RefreshUIElements()
        {
            // The work is posted rather than run inline, so it executes on the UI thread whatever
            // thread made the call. For the same reason, the null checks are made inside the
            // posted action, when it actually runs.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow.m_device == null)
                {
                    return;
                }
                if (MainWindow.m_device.Sdk == null)
                {
                    return;
                }
                // The list source is set before PrivateSteeringWheelVariantUpdate, which selects
                // an entry by index and reads SelectedItem from this list.
                lstSwVariant.ItemsSource = MainWindow.m_device.ListSteeringWheelVariant;
                this.PrivateSteeringWheelVariantUpdate();
                ApplyDeviceFamilyStyles();
                ApplyLogoStyle();
                ApplyMouseSchematicStyle();
                UpdateGuiMpsStyle();
                UpdateGuiWheelButtonCol01Style();
            }));
        }

        private void ApplyDeviceFamilyStyles()
        {
            // The CSL styles act as the default and stay in place when none of the three family
            // flags is set.
            Style sliderStyle = (Style)(Application.Current.Resources["CSLSliderStyle"]);
            Style sliderInputStyle = (Style)(Application.Current.Resources["CSLSliderInputStyle"]);
            Style sliderInputFilledHiddenThumbStyle = (Style)(Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"]);
            Style radioButtonStyle = (Style)(Application.Current.Resources["CSLRadioButtonStyle"]);
            Style buttonStyle = (Style)(Application.Current.Resources["CSLButtonStyle"]);
            Style toggleButtonStyle = (Style)(Application.Current.Resources["CSLToggleButtonStyle"]);
            Style tabButtonStyle = (Style)(Application.Current.Resources["CSLTabButtonStyle"]);
            Style comboBoxStyle = (Style)(Application.Current.Resources["CSLComboBoxStyle"]);

            // The flags are tested in a fixed order (Podium, then ClubSport, then CSL), so only
            // the first true flag takes effect.
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {

                sliderStyle = (Style)(Application.Current.Resources["PodiumSliderStyle"]);
                sliderInputStyle = (Style)(Application.Current.Resources["PodiumSliderInputStyle"]);
                sliderInputFilledHiddenThumbStyle = (Style)(Application.Current.Resources["PodiumSliderInputFilledHiddenThumbStyle"]);
                radioButtonStyle = (Style)(Application.Current.Resources["PodiumRadioButtonStyle"]);
                buttonStyle = (Style)(Application.Current.Resources["PodiumButtonStyle"]);
                toggleButtonStyle = (Style)(Application.Current.Resources["PodiumToggleButtonStyle"]);
                tabButtonStyle = (Style)(Application.Current.Resources["PodiumTabButtonStyle"]);
                comboBoxStyle = (Style)(Application.Current.Resources["PodiumComboBoxStyle"]);
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                sliderStyle = (Style)(Application.Current.Resources["ClubSportSliderStyle"]);
                sliderInputStyle = (Style)(Application.Current.Resources["ClubSportSliderInputStyle"]);
                sliderInputFilledHiddenThumbStyle = (Style)(Application.Current.Resources["ClubSportSliderInputFilledHiddenThumbStyle"]);
                radioButtonStyle = (Style)(Application.Current.Resources["ClubSportRadioButtonStyle"]);
                buttonStyle = (Style)(Application.Current.Resources["ClubSportButtonStyle"]);
                toggleButtonStyle = (Style)(Application.Current.Resources["ClubSportToggleButtonStyle"]);
                tabButtonStyle = (Style)(Application.Current.Resources["ClubSportTabButtonStyle"]);
                comboBoxStyle = (Style)(Application.Current.Resources["ClubSportComboBoxStyle"]);
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                sliderStyle = (Style)(Application.Current.Resources["CSLSliderStyle"]);
                sliderInputStyle = (Style)(Application.Current.Resources["CSLSliderInputStyle"]);
                sliderInputFilledHiddenThumbStyle = (Style)(Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"]);
                radioButtonStyle = (Style)(Application.Current.Resources["CSLRadioButtonStyle"]);
                buttonStyle = (Style)(Application.Current.Resources["CSLButtonStyle"]);
                toggleButtonStyle = (Style)(Application.Current.Resources["CSLToggleButtonStyle"]);
                tabButtonStyle = (Style)(Application.Current.Resources["CSLTabButtonStyle"]);
                comboBoxStyle = (Style)(Application.Current.Resources["CSLComboBoxStyle"]);
            }

            // Every control of one role gets the same style: tabs, input sliders, the filled
            // paddle sliders without a thumb, setting sliders, buttons, the toggle and the mouse
            // combos.
            tgbMouseSettings.Style = tabButtonStyle;
            tgbWheelSettings.Style = tabButtonStyle;

            sldSteeringWheelWide.Style = sliderInputStyle;
            sldRot1.Style = sliderInputStyle;
            sldRot2.Style = sliderInputStyle;
            sldRot3.Style = sliderInputStyle;
            sldRot4.Style = sliderInputStyle;
            sldAnalogPaddleLeft.Style = sliderInputFilledHiddenThumbStyle;
            sldAnalogPaddleRight.Style = sliderInputFilledHiddenThumbStyle;

            sldSENNoTM.Style = sliderStyle;
            sldCBP.Style = sliderStyle;
            btnTestRimRevLEDs.Style = buttonStyle;
            btnTestFFB.Style = buttonStyle;
            btnTestRumbleWheel.Style = buttonStyle;
            btnWheelCenterCal.Style = buttonStyle;

            tgbMouseEmulationOn.Style = toggleButtonStyle;
            sldMouseCursorSpeed.Style = sliderStyle;
            cboMouseAxisX.Style = comboBoxStyle;
            cboMouseAxisY.Style = comboBoxStyle;
            cboMouseHotkey.Style = comboBoxStyle;
            cboMouseLeftClick.Style = comboBoxStyle;
            cboMouseMiddleClick.Style = comboBoxStyle;
            cboMouseRightClick.Style = comboBoxStyle;
            cboMouseWheel.Style = comboBoxStyle;

            // The first time, the wheel tab is forced checked and disabled, making the wheel
            // panel the start view.
            if (!bTogglesInitialized)
            {
                tgbWheelSettings.IsChecked = true;
                tgbWheelSettings.IsEnabled = false;
                bTogglesInitialized = true;
            }
            else
            {
                // On later calls the tab state is kept, and the layout is refreshed so the new
                // styles are measured at once.
                UpdateLayout();
            }
        }

        private void ApplyLogoStyle()
        {
            // The BMW logo is the fallback for any rim that matches none of the branches below.
            Style LogoStyle = (Style)Application.Current.Resources["LogoBMW_Style"];
            // The button-module type is tested before the rim type, so a PBME or PBMR module shows
            // its own logo whatever rim it sits on.
            if (FSShared.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoPBME_Style"];
            }
            else if (FSShared.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoPBMR_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoBMW_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSSWBMWV2_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoFormula_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoFormulaV2_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoPorsche_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSSWRS_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoUH_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // The same rim type shows one of two logos, depending on whether the SDK reports
                // it as Xbox compatible.
                if (MainWindow.m_device.Sdk.IsWheelRimXboxCompatible)
                {
                    LogoStyle = (Style)Application.Current.Resources["LogoCSUHxV2_Style"];
                }
                else
                {
                    LogoStyle = (Style)Application.Current.Resources["LogoCSUHV2_Style"];
                }
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoUHX_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSL_Rim_XB1_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoMCL_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoMCLV2_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSSWF1EsportsV2_Style"];
            }

            else if (FSShared.FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSLRWRC_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType && (FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 0 || FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 1))
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSLRP1V2_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 2)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSLRBMW_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 3)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSL_Rim_PS4_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoPHub_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRUH == 0)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSLUHV2_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRUH != 0)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSLUH_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoGTDDPRO_SW_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoGTDDX_SW_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoBentley_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoBMW_M4GT3_Style"];
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWPVGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                LogoStyle = (Style)Application.Current.Resources["LogoCSSWPVGT_Style"];
            }
            // A single assignment at the end means the image is restyled exactly once, even if no
            // branch matched.
            imgLogoWheelRim.Style = LogoStyle;
        }

        private void ApplyMouseSchematicStyle() {
            // Unlike ApplyLogoStyle, these are independent ifs, so a later match overrides an
            // earlier one; the FORMV2 style is the fallback.
            Style mouseStyle = (Style)Application.Current.Resources["Mouse_CSWRFORMV2_Style"];
            if (FSShared.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType) {
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule) {
                    mouseStyle = (Style)Application.Current.Resources["Mouse_CSW_RFORMV2LE21_Style"];
                }
                else {
                    mouseStyle = (Style)Application.Current.Resources["Mouse_CSW_RFORMV2_Style"];
                }
            }
            // A PBME module changes the picture for the UH family and for PHUB. On PHUB the
            // picture also depends on whether an advanced paddle module is fitted.
            if (FSShared.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType) {
                if ((FSShared.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType) || (FSShared.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType) || (FSShared.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)) {
                    mouseStyle = (Style)Application.Current.Resources["Mouse_BME_UHX_Style"];
                }
                else if (FSShared.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType) {
                    if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule) {
                        mouseStyle = (Style)Application.Current.Resources["Mouse_BME_APM_Style"];
                    }
                    else {
                        mouseStyle = (Style)Application.Current.Resources["Mouse_BME_NO_PADDLESM_Style"];
                    }
                }
            }

            // These rim-type checks come after the module block, so they win. For example, a PBME
            // module reported on a CSWRBMW rim ends up with Mouse_CSW_BMW_Style.
            if (FSShared.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType) {
                mouseStyle = (Style)Application.Current.Resources["Mouse_Porsche-Wheel_Style"];
            }
            if (FSShared.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType) {
                mouseStyle = (Style)Application.Current.Resources["Mouse_CSW_BMW_Style"];
            }
            if (FSShared.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType) {
                mouseStyle = (Style)Application.Current.Resources["Mouse_CSW_Formula_Style"];
            }
            if (FSShared.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType) {
                // Three rim types have a second picture that is used when the advanced paddle
                // module is present.
                mouseStyle = MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule ? (Style)Application.Current.Resources["Mouse_CS_SW_RS_APM_Style"] : (Style)Application.Current.Resources["Mouse_CS_SW_RS_Style"];
            }
            if (FSShared.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType) {
                mouseStyle = MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule ? (Style)Application.Current.Resources["Mouse_CSWESPORT_V2_APM_Style"] : (Style)Application.Current.Resources["Mouse_CSWESPORT_V2_Style"];
            }
            if (FSShared.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType) {
                mouseStyle = MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule ? (Style)Application.Current.Resources["Mouse_CSW_BMW_V2_APM_Style"] : (Style)Application.Current.Resources["Mouse_CSW_BMW_V2_Style"];
            }
            imgPicWheelRimMouse.Style = mouseStyle;
        }
        
        /// <summary>
        /// Copies the mouse-emulation model's current assignments into the seven combos. It is
        /// called on load-related refreshes, on the model's updateGuiMouse event, on switching to
        /// the mouse tab and after a reset to defaults.
        /// </summary>
        private void UpdateGuiMouse()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (MainWindow.m_device.Sdk == null)
            {
                return;
            }

            // Nothing is shown unless a rim is connected and the SDK exposes mouse emulation.
            if (MainWindow.m_device.Sdk.IsWheelRimConnected && MainWindow.m_device.Sdk.WheelMouseEmulation != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Setting SelectedValue can change the selection, which raises the matching
                    // SelectionChanged handler at the end of this class and so executes the
                    // model's Cmd*Changed command.
                    cboMouseHotkey.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedHotkey.Button;
                    cboMouseAxisX.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedXAxis.Button;
                    cboMouseAxisY.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedYAxis.Button;
                    cboMouseLeftClick.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedLeftClick.Button;
                    cboMouseMiddleClick.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedMiddleClick.Button;
                    cboMouseRightClick.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedRightClick.Button;
                    cboMouseWheel.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedWheelAxis.Button;
                    this.UpdateLayout();
                }), DispatcherPriority.Normal);
            }
        }
            
        /// <summary>
        /// Handler for every device report. It returns early without a device or SDK; otherwise it
        /// posts each updater as its own dispatcher item. Items of equal priority run in the order
        /// they were posted.
        /// </summary>
        private void UpdateGui()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (MainWindow.m_device.Sdk == null)
            {
                return;
            }
            //Buttons
            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiMpsLeft();
                }), DispatcherPriority.Normal);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiMpsRight();
                }), DispatcherPriority.Normal);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiMpsRightTop();
                }), DispatcherPriority.Normal);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiJoystickCartesian();
                }), DispatcherPriority.Normal);

                // The order inside this item matters. UpdateGuiToggleSwitch and
                // UpdateGuiThumbEncoder copy their indices (30–33, and 20/26/34/35 plus the PVGT
                // extras) into DeviceStateDataPrev first. UpdateGuiWheelButtons then sees no
                // difference there and does not also draw ellipses for them. When a rim lacks
                // those parts, the specialised methods return early, and the generic pass draws
                // those indices as ellipses instead.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiToggleSwitch();
                    UpdateGuiThumbEncoder();
                    UpdateGuiWheelButtons();
                    UpdateGuiDPad();
                    UpdateGuiPaddles();
                }), DispatcherPriority.Normal);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiSteeringWheel();
                }), DispatcherPriority.Normal);
            }
            else
            {
                // Without a rim only the generic button pass runs. Its highlight creation is
                // itself gated on IsWheelRimConnected, so here it mainly takes down existing
                // highlights and updates the shifter and encoder labels.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiWheelButtons();
                }), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Shows the wheel's X axis on sldSteeringWheelWide and as a percentage from −100% to 100%,
        /// recomputing only when the reported value differs from the slider.
        /// </summary>
        private void UpdateGuiSteeringWheel()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (!MainWindow.m_device.Sdk.IsWheelRimConnected)
            {
                return;
            }

            // The X axis value is read raw; the slider's own range decides how it is drawn.
            int torque = MainWindow.m_device.DeviceStateData.lAxisX;
            if (sldSteeringWheelWide.Value != torque)
            {
                sldSteeringWheelWide.Value = (double)torque;
                _ = MainWindow.m_device.Sdk.SteeringWheelNoTmMaxWheelRotation;
                // The factor is about 100/65535, so the axis maps to 0..100. Worked examples: 0
                // gives 0.0, then (0 − 50)·2 = −100%; 32768 gives 50.0, +0.05 is 50.05, the cast
                // to int gives 0, ·2 is 0%; 65535 gives 100.0, +0.05 is 100.05, and (100 − 50)·2 =
                // 100%.
                double result = 0.0015259021751137f * torque;

                if (result > 25 && result <= 49.5)
                {
                    result = result + 0.05;
                }
                else if (result > 49.5 && result <= 75)
                {
                    result = result + 0.05;
                }
                else if (result > 75)
                {
                    result = result + 0.05;
                }

                // The cast to int truncates toward zero before the doubling, so the percentage
                // always comes out even. For example, 37.6 becomes (int)(−12.35)·2 = −12·2 = −24%.
                int resInt = ((int)((result) - 50)) * 2;
                txtWheelPercentage.Text = resInt.ToString() + "%";
            }
        }

        /// <summary>
        /// Applies the family's text style to the shifter, encoder and rotary labels; a device with
        /// none of the three flags keeps the labels' current styles.
        /// </summary>
        private void UpdateGuiWheelButtonCol01Style()
        {
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                txtShifterUp.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtShifterDown.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtEncoderLeft.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtEncoderRight.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot1Left.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot1Right.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot2Left.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot2Right.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot3Left.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot3Right.Style = (Style)this.FindResource("PodiumTextBlockStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                txtShifterUp.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtShifterDown.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtEncoderLeft.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtEncoderRight.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot1Left.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot1Right.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot2Left.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot2Right.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot3Left.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot3Right.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                txtShifterUp.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtShifterDown.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtEncoderLeft.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtEncoderRight.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot1Left.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot1Right.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot2Left.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot2Right.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot3Left.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot3Right.Style = (Style)this.FindResource("CSLTextBlockStyle");
            }
        }

        /// <summary>
        /// Generic pass over buttons 0..MaxButtonIndex−1. For each index whose state changed since
        /// the last report, the new state is stored in DeviceStateDataPrev and drawn: shifter or
        /// encoder labels, d-pad arrows, or a highlight ellipse. Indices handled by the switch and
        /// encoder methods, or listed below for this rim, are left to those methods.
        /// </summary>
        private void UpdateGuiWheelButtons()
        {

            if (MainWindow.m_device == null)
            {
                return;
            }

            // The loop bound comes from the rim and module type, so buttons beyond that count are
            // never inspected.
            int MaxButtonIndex = FSUtilCpl.MaxButtonIndexGet(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            for (Int32 i = 0; i < MaxButtonIndex; i++)
            {
                //Buttons
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    // The new state is recorded before any drawing, so the next report is compared
                    // with what has just been taken into account.
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];
                    //Skip Rim Buttons
                    if ((i >= 12 && i <= 19) || i == 28 || i == 29 || (i >= 36 && i < 60) || (i > 107))
                    {
                        // Indices 114 and 115 are the Bentley rim's encoder buttons, so they pass
                        // on to the encoder labels below only for PSWBENT.
                        if ((i == 114 || i == 115) && FSShared.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
                        {

                        }
                        else
                        {
                            return;
                        }
                    }
                    // On the PVGT rim these eight indices are drawn by UpdateGuiThumbEncoder as
                    // arrows, not here.
                    if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.CSSWPVGT)
                    {
                        if (i == 94 || i == 95 || i == 106 || i == 107 || i == 20 || i == 26 || i == 34 || i == 35)
                        {
                            return;
                        }
                    }
                    // The shifter and encoder labels are pre-placed text blocks that are only
                    // shown or hidden and moved to the rim's button position; no elements are
                    // created for them.
                    if (i == 4)
                    {
                        txtShifterUp.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                        txtShifterUp.Margin = ButtonPositionGet(i);
                    }
                    else if (i == 5)
                    {
                        txtShifterDown.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                        txtShifterDown.Margin = ButtonPositionGet(i);
                    }
                    else if (i == 22 || i == 114)
                    {
                        // Indices 22 and 114 share the left encoder label, and 23 and 115 share
                        // the right one, so two rim layouts reuse the same text blocks.
                        txtEncoderLeft.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                        txtEncoderLeft.Margin = ButtonPositionGet(i);
                    }
                    else if (i == 23 || i == 115)
                    {
                        txtEncoderRight.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                        txtEncoderRight.Margin = ButtonPositionGet(i);
                    }
                    //Buttons on DPad RepackageBME
                    else if ((i > 91 && i < 108) || ((FSShared.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType) && (i == 10 || i == 11 || i == 98 || i == 99)))
                    {

                        // Indices 92..107 are d-pad-style buttons drawn as arrows. On a PBMR
                        // module, 10, 11, 98 and 99 are also treated as d-pad buttons.
                        UpdateGuiDPad(i);
                    }
                    else
                    {
                        //Set IL-Image to Highlight
                        if (MainWindow.m_device.DeviceStateData.buttonState[i])
                        {
                            // A press adds a highlight only while a rim is connected, but a
                            // release always removes any highlight under that name.
                            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                            {
                                this.PrivateGuiButtonHighlightCreate(i);
                            }
                        }
                        else
                        {
                            PrivateGuiButtonHighlightDelete(i);
                        }
                    }

                    // On the three UH rims without a button module, the first twelve buttons are
                    // mirrored to a second highlight at index + 94; for example, button 3 also
                    // lights ellipse97.
                    if ((FSShared.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType) || (FSShared.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType) || (FSShared.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType))
                    {
                        if ((false == MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected) && (i <= 11))
                        {
                            if (MainWindow.m_device.DeviceStateData.buttonState[i])
                            {
                                if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                                {
                                    this.PrivateGuiButtonHighlightCreate(i + 94);
                                }
                            }
                            else
                            {
                                this.PrivateGuiButtonHighlightDelete(i + 94);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Draws one d-pad-style button as an arrow named after its button index. The direction
        /// code comes from the button's place in each group of four: 2, 6, 4 or 0. That code is
        /// passed unchanged to FSUtilCpl.GuiDPadIconGet and GuiArrowRotateTransformGet.
        /// </summary>
        private void UpdateGuiDPad(int index)
        {
            // An index that matches none of the lists below keeps code 0, the same as the fourth
            // button of each group.
            int dir = 0;

            if (index == 10 || index == 92 || index == 96 || index == 100 || index == 104)
                dir = 2;
            if (index == 11 || index == 93 || index == 97 || index == 101 || index == 105)
                dir = 6;
            if (index == 94 || index == 98 || index == 102 || index == 106)
                dir = 4;
            if (index == 95 || index == 99 || index == 103 || index == 107)
                dir = 0;

            //Set IL-Image to Highlight
            if (MainWindow.m_device.DeviceStateData.buttonState[index])
            {
                // PrivateGuiDirArrowIconCreate replaces any arrow already under this index, so a
                // repeated press does not stack glyphs.
                this.PrivateGuiDirArrowIconCreate(dir, index);
            }
            else
            {
                this.PrivateGuiDirArrowIconRemove(index);
            }
        }

        /// <summary>
        /// Draws the first hat switch as a single arrow named from the hat value plus 80. The
        /// previous hat arrow is removed whenever the value changes.
        /// </summary>
        private void UpdateGuiDPad()
        {
            // Only the first hat in lHat is read.
            int hatData = MainWindow.m_device.DeviceStateData.lHat[0];

            // Diagonal positions are ignored entirely: DeviceStateDataPrev.lHat is not updated
            // either, so the last straight direction stays drawn until a straight direction or
            // NONE arrives.
            if ((hatData == DIRECTION.NORTH_EAST || hatData == DIRECTION.NORTH_WEST || hatData == DIRECTION.SOUTH_EAST || hatData == DIRECTION.SOUTH_WEST))
            {
                return;
            }

            if (MainWindow.m_device.DeviceStateDataPrev.lHat[0] != hatData)
            {
                if (hatData != DIRECTION.NONE)
                {
                    // The old arrow is removed before the new one is drawn; if the previous value
                    // was NONE, no arrow with that name exists and the removal does nothing.
                    PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 80);
                    // The hat value serves both as the direction code and, offset by 80, as the
                    // element name index.
                    PrivateGuiDirArrowIconCreate(hatData, hatData + 80);
                }
                else
                {
                    PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 80);
                }
                // On UH rims without a button module, the hat is also drawn at a second location
                // whose name index is offset by 87 instead of 80.
                if ((FSShared.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType) || (FSShared.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType) || (FSShared.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType))
                {
                    if (false == MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                    {
                        if (hatData != DIRECTION.NONE)
                        {
                            if (MainWindow.m_device.DeviceStateDataPrev.lHat[0] != DIRECTION.NONE) { PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 87); }
                            PrivateGuiDirArrowIconCreate(hatData, hatData + 87);
                        }
                        else
                        {
                            PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 87);
                        }
                    }
                }

                // The hat is stored only after both arrows are drawn, because both removals above
                // need the old value.
                MainWindow.m_device.DeviceStateDataPrev.lHat[0] = hatData;
            }
        }

        /// <summary>
        /// Draws the four toggle-switch positions, indices 30–33, as arrows; it does nothing on
        /// rims without a toggle switch.
        /// </summary>
        private void UpdateGuiToggleSwitch()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (!MainWindow.m_device.Sdk.HasWheelRimToggleSwitch)
            {
                return;
            }
            for (int i = 30; i <= 33; i++)
            {
                //Buttons
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];
                    //Set IL-Image to Highlight
                    if (MainWindow.m_device.DeviceStateData.buttonState[i])
                    {
                        // Indices 30 and 31 point south and 32 and 33 point north, matching the
                        // switch's two throw directions.
                        this.PrivateGuiDirArrowIconCreate(i == 30 || i == 31 ? DIRECTION.SOUTH : DIRECTION.NORTH, i);
                    }
                    else
                    {
                        this.PrivateGuiDirArrowIconRemove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the thumb-encoder buttons as arrows whose direction depends on the rim type. Only
        /// indices 20, 26, 34 and 35 are used, plus 94, 95, 106 and 107 on the PVGT rim.
        /// </summary>
        private void UpdateGuiThumbEncoder()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (!MainWindow.m_device.Sdk.HasWheelRimThumbEncoders)
            {
                return;
            }
            // The loop ends at 35 by default; PVGT extends it to 107 so its second group of
            // encoder indices is reached. Every index not in the list is skipped.
            int endindex = 35;
            if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.CSSWPVGT)
            {
                endindex = 107;
            }
            for (int i = 20; i <= endindex; i++)
            {
                if ((i != 20) && (i != 26) && (i != 34) && (i != 35) && (i != 94) && (i != 95) && (i != 106) && (i != 107))
                {
                    continue;
                }
                //Buttons
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    // Rim types not listed below keep DIRECTION.NONE, which is still handed to the
                    // icon helper.
                    int Direction = DIRECTION.NONE;

                    if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.CSWRFORMV2)
                    {
                        if (i == 20)
                        {
                            Direction = DIRECTION.NORTH_WEST;
                        }
                        else if (i == 26)
                        {
                            Direction = DIRECTION.SOUTH_WEST;
                        }
                        else if (i == 34)
                        {
                            Direction = DIRECTION.SOUTH_EAST;
                        }
                        else if (i == 35)
                        {
                            Direction = DIRECTION.NORTH_EAST;
                        }
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBENT)
                    {
                        if (i == 20)
                        {
                            Direction = DIRECTION.NORTH;
                        }
                        else if (i == 26)
                        {
                            Direction = DIRECTION.SOUTH;
                        }
                        else if (i == 34)
                        {
                            Direction = DIRECTION.SOUTH;
                        }
                        else if (i == 35)
                        {
                            Direction = DIRECTION.NORTH;
                        }
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBMW)
                    {
                        if (i == 20)
                        {
                            Direction = DIRECTION.NORTH_WEST_WEST;
                        }
                        else if (i == 26)
                        {
                            Direction = DIRECTION.SOUTH_WEST_WEST;
                        }
                        else if (i == 34)
                        {
                            Direction = DIRECTION.SOUTH_EAST_EAST;
                        }
                        else if (i == 35)
                        {
                            Direction = DIRECTION.NORTH_EAST_EAST;
                        }
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.CSSWPVGT)
                    {
                        if (i == 20 || i == 107)
                        {
                            Direction = DIRECTION.NORTH_EAST;
                        }
                        else if (i == 26 || i == 106)
                        {
                            Direction = DIRECTION.SOUTH_EAST;
                        }
                        else if (i == 34 || i == 94)
                        {
                            Direction = DIRECTION.SOUTH_WEST;
                        }
                        else if (i == 35 || i == 95)
                        {
                            Direction = DIRECTION.NORTH_WEST;
                        }
                    }
                    //Set IL-Image to Highlight
                    if (MainWindow.m_device.DeviceStateData.buttonState[i])
                    {
                        // The arrow is named after the button index, so its release removes
                        // exactly this glyph.
                        this.PrivateGuiDirArrowIconCreate(Direction, i);
                    }
                    else
                    {
                        this.PrivateGuiDirArrowIconRemove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the two analog-paddle sliders from the raw axes, choosing axes and scaling by the
        /// SDK's ACP mode (1 to 4). It does nothing unless the rim reports an advanced paddle
        /// module or clutch paddles.
        /// </summary>
        private void UpdateGuiPaddles()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (!MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule && !MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)
            {
                return;
            }
            // The default axis sources for L1–L6 are Z, Rz, Y, Slider, Rx and Ry.
            double controlerL1 = MainWindow.m_device.DeviceStateData.lAxisZ;
            double controlerL2 = MainWindow.m_device.DeviceStateData.lAxisRz;
            double controlerL3 = MainWindow.m_device.DeviceStateData.lAxisY;
            double controlerL4 = MainWindow.m_device.DeviceStateData.Slider;
            double controlerL5 = MainWindow.m_device.DeviceStateData.lAxisRx;
            double controlerL6 = MainWindow.m_device.DeviceStateData.lAxisRy;
            // With combined pedals, both clutch halves are derived from Y, and Rz and Slider move
            // to L3 and L4.
            if (MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
            {
                // Worked example: with Y = 10000, L1 becomes 42767 and L2 becomes −22767.
                controlerL1 = MainWindow.m_device.DeviceStateData.lAxisY + 32767;
                controlerL2 = MainWindow.m_device.DeviceStateData.lAxisY - 32767;
                controlerL3 = MainWindow.m_device.DeviceStateData.lAxisRz;
                controlerL4 = MainWindow.m_device.DeviceStateData.Slider;
            }

            // Mode 1 drives both sliders from the same axis (L3), inverted against 65535, so they
            // always move together. For example, L3 = 15535 shows 50000 on both.
            if (1 == MainWindow.m_device.Sdk.ACP)
            {
                if (sldAnalogPaddleLeft.Value != (65535 - controlerL3))
                {
                    sldAnalogPaddleLeft.Value = 65535 - controlerL3;
                    sldAnalogPaddleLeft.Maximum = 65535;
                }
                if (sldAnalogPaddleRight.Value != (65535 - controlerL3))
                {
                    sldAnalogPaddleRight.Value = 65535 - controlerL3;
                    sldAnalogPaddleRight.Maximum = 65535;
                }
            }
            // Mode 2 has a 16-bit left paddle and an 8-bit right paddle from Slider, each inverted
            // against its own maximum. For example, Slider = 55 shows 200 of 255.
            if (2 == MainWindow.m_device.Sdk.ACP)
            {
                if (sldAnalogPaddleLeft.Value != (65535 - controlerL3))
                {
                    sldAnalogPaddleLeft.Value = 65535 - controlerL3;
                    sldAnalogPaddleLeft.Maximum = 65535;
                }
                if (sldAnalogPaddleRight.Value != (255 - controlerL4))
                {
                    sldAnalogPaddleRight.Value = 255 - controlerL4;
                    sldAnalogPaddleRight.Maximum = 255;
                }
            }
            // Mode 3 has separate 16-bit paddles, left from L2 and right from L1, each inverted.
            if (3 == MainWindow.m_device.Sdk.ACP)
            {
                if (!MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
                {
                    if (sldAnalogPaddleLeft.Value != (65535 - controlerL2))
                    {
                        sldAnalogPaddleLeft.Value = 65535 - controlerL2;
                        sldAnalogPaddleLeft.Maximum = 65535;
                    }
                    if (sldAnalogPaddleRight.Value != (65535 - controlerL1))
                    {
                        sldAnalogPaddleRight.Value = 65535 - controlerL1;
                        sldAnalogPaddleRight.Maximum = 65535;
                    }
                }
                else
                {
                    // With combined pedals, the left paddle shows Y − 32767 uninverted and the
                    // right one shows 65535 − (Y + 32767) = 32768 − Y, both on a 32745 scale.
                    // Values outside the slider's range are coerced by the slider.
                    if (sldAnalogPaddleLeft.Value != (controlerL2))
                    {
                        sldAnalogPaddleLeft.Value = controlerL2;
                        sldAnalogPaddleLeft.Maximum = 32745;
                    }
                    if (sldAnalogPaddleRight.Value != (65535 - controlerL1))
                    {
                        sldAnalogPaddleRight.Value = 65535 - controlerL1;
                        sldAnalogPaddleRight.Maximum = 32745;
                    }
                }
            }
            // Mode 4 has 8-bit paddles on Rx and Ry, folded around the midpoint the same way as
            // the joystick axes.
            if (4 == MainWindow.m_device.Sdk.ACP)
            {
                if (sldAnalogPaddleLeft.Value != (255 - controlerL5))
                {
                    // Below 128 the value is 127 − Rx, so Rx = 27 gives 100; from 128 up it is 382
                    // − Rx, so Rx = 228 gives 154.
                    if (MainWindow.m_device.DeviceStateData.lAxisRx < 128)
                    {
                        sldAnalogPaddleLeft.Value = 255 - controlerL5 - 128;
                    }
                    else
                    {
                        sldAnalogPaddleLeft.Value = 255 - controlerL5 + 127;
                    }
                    sldAnalogPaddleLeft.Maximum = 255;
                }
                if (sldAnalogPaddleRight.Value != (255 - controlerL6))
                {
                    if (MainWindow.m_device.DeviceStateData.lAxisRy < 128)
                    {
                        sldAnalogPaddleRight.Value = 255 - controlerL6 - 128;
                    }
                    else
                    {
                        sldAnalogPaddleRight.Value = 255 - controlerL6 + 127;
                    }
                    sldAnalogPaddleRight.Maximum = 255;
                }
            }
        }

        /// <summary>
        /// Draws the analog joystick as one lit segment on a polar grid: two rings with 8 and 16
        /// sectors, plus a centre dot.
        /// </summary>
        private void UpdateGuiJoystickCartesian()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            // Without a joystick, every child of the canvas is hidden and the axis snapshot is
            // left untouched.
            if (!MainWindow.m_device.Sdk.HasWheelRimAnalogJoystick)
            {
                foreach (Visual childPath in canvas.GetChildren(true))
                {
                    childPath.SetValue(VisibilityProperty, Visibility.Hidden);
                }
                return;
            }
            // Rx becomes a screen position centred at 127. 0 → 127; 1–127 → 128 − Rx (27 → 101);
            // 128 and above → 382 − Rx (228 → 154).
            if (MainWindow.m_device.DeviceStateDataPrev.lAxisRx != MainWindow.m_device.DeviceStateData.lAxisRx)
            {
                if (MainWindow.m_device.DeviceStateData.lAxisRx == 0)
                {
                    xPos = 127;
                }
                else if (MainWindow.m_device.DeviceStateData.lAxisRx > 0 && MainWindow.m_device.DeviceStateData.lAxisRx < 128)
                {
                    xPos = (255 - (MainWindow.m_device.DeviceStateData.lAxisRx + 127));
                }
                else if (MainWindow.m_device.DeviceStateData.lAxisRx >= 128)
                {
                    xPos = (255 - (MainWindow.m_device.DeviceStateData.lAxisRx - 127));
                }
                // The axis is stored only when it changed, and xPos keeps its value otherwise.
                MainWindow.m_device.DeviceStateDataPrev.lAxisRx = MainWindow.m_device.DeviceStateData.lAxisRx;
            }
            // Ry uses the same mapping for yPos.
            if (MainWindow.m_device.DeviceStateDataPrev.lAxisRy != MainWindow.m_device.DeviceStateData.lAxisRy)
            {
                if (MainWindow.m_device.DeviceStateData.lAxisRy == 0)
                {
                    yPos = 127;
                }
                else if (MainWindow.m_device.DeviceStateData.lAxisRy > 0 && MainWindow.m_device.DeviceStateData.lAxisRy < 128)
                {
                    yPos = (255 - (MainWindow.m_device.DeviceStateData.lAxisRy + 127));
                }
                else if (MainWindow.m_device.DeviceStateData.lAxisRy >= 128)
                {
                    yPos = (255 - (MainWindow.m_device.DeviceStateData.lAxisRy - 127));
                }
                MainWindow.m_device.DeviceStateDataPrev.lAxisRy = MainWindow.m_device.DeviceStateData.lAxisRy;
            }
            // The position is shifted so that 127 becomes the origin; for example, xPos 101 and
            // yPos 154 give (−26, 27) before the polar conversion.
            CartesianCoord c = new CartesianCoord() { X = xPos - 127f, Y = yPos - 127f };
            var p = c.ToPolarCoord();
            // Everything is hidden first, then the grid and at most one segment per band is made
            // visible. This way a segment lit by an earlier position never stays on.
            foreach (Visual childPath in canvas.GetChildren(true))
            {
                childPath.SetValue(VisibilityProperty, Visibility.Hidden);
            }
            pthGrid.Visibility = Visibility.Visible;
            // The radius picks the band: inside CENTER lights the dot, between CENTER and CIRCLE1
            // lights an inner sector, and beyond CIRCLE1 lights an outer sector.
            if (p.Radius < CIRCLES.CENTER)
            {
                pth001.Visibility = Visibility.Visible;
            }
            else if (p.Radius > CIRCLES.CENTER && p.Radius < CIRCLES.CIRCLE1)
            {
                // Each sector is an open angle range with the upper bound at index 0 and the lower
                // bound at index 1.
                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT01[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT01[1])
                {
                    pth101.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT02[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT02[1])
                {
                    pth102.Visibility = Visibility.Visible;
                }

                // This sector uses "or", so it matches angles below its first bound or above its
                // second, covering both ends of the angle scale.
                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT03[0] || p.Angle > SEGMENTS_CIRCLE1.SEGMENT03[1])
                {
                    pth103.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT04[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT04[1])
                {
                    pth104.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT05[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT05[1])
                {
                    pth105.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT06[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT06[1])
                {
                    pth106.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT07[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT07[1])
                {
                    pth107.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE1.SEGMENT08[0] && p.Angle > SEGMENTS_CIRCLE1.SEGMENT08[1])
                {
                    pth108.Visibility = Visibility.Visible;
                }

            }
            else if (p.Radius > CIRCLES.CIRCLE1)
            {
                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT01[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT01[1])
                {
                    pth201.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT02[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT02[1])
                {
                    pth202.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT03[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT03[1])
                {
                    pth203.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT04[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT04[1])
                {
                    pth204.Visibility = Visibility.Visible;
                }

                // As with the inner ring's third sector, this outer sector spans both ends of the
                // angle scale, hence the "or".
                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT05[0] || p.Angle > SEGMENTS_CIRCLE2.SEGMENT05[1])
                {
                    pth205.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT06[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT06[1])
                {
                    pth206.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT07[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT07[1])
                {
                    pth207.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT08[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT08[1])
                {
                    pth208.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT09[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT09[1])
                {
                    pth209.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT10[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT10[1])
                {
                    pth210.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT11[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT11[1])
                {
                    pth211.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT12[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT12[1])
                {
                    pth212.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT13[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT13[1])
                {
                    pth213.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT14[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT14[1])
                {
                    pth214.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT15[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT15[1])
                {
                    pth215.Visibility = Visibility.Visible;
                }

                if (p.Angle < SEGMENTS_CIRCLE2.SEGMENT16[0] && p.Angle > SEGMENTS_CIRCLE2.SEGMENT16[1])
                {
                    pth216.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Sets the rotary-label text style for the device family and the resting font size of the
        /// four rotary sliders, which depends on the switch function.
        /// </summary>
        private void UpdateGuiMpsStyle()
        {
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                txtRot1Left.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot1Right.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot2Left.Style = (Style)this.FindResource("PodiumTextBlockStyle");
                txtRot2Right.Style = (Style)this.FindResource("PodiumTextBlockStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                txtRot1Left.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot1Right.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot2Left.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
                txtRot2Right.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                txtRot1Left.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot1Right.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot2Left.Style = (Style)this.FindResource("CSLTextBlockStyle");
                txtRot2Right.Style = (Style)this.FindResource("CSLTextBlockStyle");
                // The PVGT rim gets enlarged rotary labels.
                if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.CSSWPVGT)
                {
                    txtRot1Left.FontSize = 60;
                    txtRot1Right.FontSize = 60;
                    txtRot2Left.FontSize = 60;
                    txtRot2Right.FontSize = 60;
                }
            }

            // In pulse mode the sliders rest at font size 4 and are briefly enlarged to 12 by the
            // MPS updaters; in every other mode they stay at 12.
            if (MainWindow.m_device.Sdk.MPS == (long)FSShared.FS_MPS_FUNCTION.MODE_PULSE)
            {

                sldRot1.FontSize = 4;
                sldRot2.FontSize = 4;
                sldRot3.FontSize = 4;
                sldRot4.FontSize = 4;
            }
            else
            {
                sldRot1.FontSize = 12;
                sldRot2.FontSize = 12;
                sldRot3.FontSize = 12;
                sldRot4.FontSize = 12;
            }
        }
    

        /// <summary>
        /// Handles the left rotary switch, indices 36–47. In encoder mode, 37 and 36 show the left
        /// and right turn labels; in constant or pulse mode, the pressed position is shown on
        /// sldRot1.
        /// </summary>
        private void UpdateGuiMpsLeft()
        {

            for (Int32 i = 36; i <= 47; i++)
            {
                //Buttons
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    // The new state is stored first, so the label and slider below draw the state
                    // that has just been recorded.
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    // The Bentley rim uses larger rotary labels, which are reapplied on every
                    // change.
                    if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBENT)
                    {
                        txtRot1Left.FontSize = 48;
                        txtRot1Right.FontSize = 48;
                    }
                    if (MainWindow.m_device.Sdk != null)
                    {
                        // In encoder mode the two lowest indices stand for turns. The label is
                        // shown while the index is pressed and placed at that button's position.
                        if ((Int32)FSShared.FS_MPS_FUNCTION.MODE_ENCODER == MainWindow.m_device.Sdk.MPS)
                        {
                            if (i == 37)
                            {
                                txtRot1Left.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                                txtRot1Left.Margin = ButtonPositionGet(i);
                            }
                            else if (i == 36)
                            {
                                txtRot1Right.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                                txtRot1Right.Margin = ButtonPositionGet(i);
                            }
                        }
                        // In constant and pulse mode, only presses move the slider; releases are
                        // recorded but change nothing.
                        if (((Int32)FSShared.FS_MPS_FUNCTION.MODE_CONSTANT == MainWindow.m_device.Sdk.MPS) || ((Int32)FSShared.FS_MPS_FUNCTION.MODE_PULSE == MainWindow.m_device.Sdk.MPS))
                        {
                            //Set IL-Image to Highlight
                            if (MainWindow.m_device.DeviceStateData.buttonState[i])
                            {
                                // Index 36 gives position 1 and index 47 gives 12.
                                int value = i - 35;
                                // With a button module the slider runs from 0 to 11 and position
                                // 12 is shown as 0 (index 47 → 0); without one it runs from 1 to
                                // 12.
                                if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                                {
                                    sldRot1.Minimum = 0;
                                    sldRot1.Maximum = 11;
                                    if (value == 12)
                                    {
                                        value = 0;
                                    }
                                    sldRot1.Value = value;
                                }
                                else
                                {
                                    sldRot1.Minimum = 1;
                                    sldRot1.Maximum = 12;
                                    sldRot1.Value = value;
                                }
                                // In pulse mode the slider is enlarged and its timer restarted.
                                // Stop followed by Start resets the countdown, so the enlarged
                                // value stays for a full interval after the last change.
                                if ((Int32)FSShared.FS_MPS_FUNCTION.MODE_PULSE == MainWindow.m_device.Sdk.MPS)
                                {
                                    sldRot1.FontSize = 12;
                                    m_TimerMpsPulse[0].Stop();
                                    m_TimerMpsPulse[0].Start();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as UpdateGuiMpsLeft for the right rotary switch, indices 48–59, on sldRot2 with
        /// timer 1; indices 49 and 48 are its encoder turns.
        /// </summary>
        private void UpdateGuiMpsRight()
        {
            for (Int32 i = 48; i <= 59; i++)
            {
                //Buttons
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {


                    if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBENT)
                    {
                        txtRot2Left.FontSize = 48;
                        txtRot2Right.FontSize = 48;
                    }

                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    if (MainWindow.m_device.Sdk != null)
                    {
                        if ((Int32)FSShared.FS_MPS_FUNCTION.MODE_ENCODER == MainWindow.m_device.Sdk.MPS)
                        {
                            if (i == 49)
                            {
                                txtRot2Left.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                                txtRot2Left.Margin = ButtonPositionGet(i);
                                return;
                            }
                            else if (i == 48)
                            {
                                txtRot2Right.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                                txtRot2Right.Margin = ButtonPositionGet(i);
                                return;
                            }
                        }
                        if (((Int32)FSShared.FS_MPS_FUNCTION.MODE_CONSTANT == MainWindow.m_device.Sdk.MPS) || ((Int32)FSShared.FS_MPS_FUNCTION.MODE_PULSE == MainWindow.m_device.Sdk.MPS))
                        {
                            //Set IL-Image to Highlight
                            if (MainWindow.m_device.DeviceStateData.buttonState[i])
                            {
                                // Index 48 gives position 1 and index 59 gives 12, with the same
                                // 0..11 or 1..12 ranges as the left switch.
                                int value = i - 47;
                                if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                                {
                                    sldRot2.Minimum = 0;
                                    sldRot2.Maximum = 11;
                                    if (value == 12)
                                    {
                                        value = 0;
                                    }
                                    sldRot2.Value = value;
                                }
                                else
                                {
                                    sldRot2.Minimum = 1;
                                    sldRot2.Maximum = 12;
                                    sldRot2.Value = value;
                                }
                                if ((Int32)FSShared.FS_MPS_FUNCTION.MODE_PULSE == MainWindow.m_device.Sdk.MPS)
                                {
                                    sldRot2.FontSize = 12;
                                    m_TimerMpsPulse[1].Stop();
                                    m_TimerMpsPulse[1].Start();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Third rotary switch, indices 64–75. Its positions are shown only on the BMW and Bentley
        /// Podium rims, on sldRot4 and sldRot3 respectively; timer 2 shrinks whichever one applies.
        /// </summary>
        private void UpdateGuiMpsRightTop()
        {
            for (Int32 i = 64; i <= 75; i++)
            {
                //Buttons
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {

                    if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBENT)
                    {
                        txtRot3Left.FontSize = 48;
                        txtRot3Right.FontSize = 48;
                    }
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];
                    if ((Int32)FSShared.FS_MPS_FUNCTION.MODE_ENCODER == MainWindow.m_device.Sdk.MPS)
                    {
                        if (i == 65)
                        {
                            txtRot3Left.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                            txtRot3Left.Margin = ButtonPositionGet(i);
                            return;
                        }
                        else if (i == 64)
                        {
                            txtRot3Right.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[i] ? Visibility.Visible : Visibility.Hidden;
                            txtRot3Right.Margin = ButtonPositionGet(i);
                            return;
                        }
                    }
                    if (((Int32)FSShared.FS_MPS_FUNCTION.MODE_CONSTANT == MainWindow.m_device.Sdk.MPS) || ((Int32)FSShared.FS_MPS_FUNCTION.MODE_PULSE == MainWindow.m_device.Sdk.MPS))
                    {
                        //Set IL-Image to Highlight
                        if (MainWindow.m_device.DeviceStateData.buttonState[i])
                        {
                            // Index 64 gives position 1 and index 75 gives 12.
                            int value = i - 63;

                            // On rim types other than these two, the press is recorded but no
                            // slider moves.
                            if (FSShared.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
                            {
                                sldRot4.Minimum = 1;
                                sldRot4.Maximum = 12;
                                sldRot4.Value = value;
                            }
                            else if (FSShared.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
                            {
                                sldRot3.Minimum = 1;
                                sldRot3.Maximum = 12;
                                sldRot3.Value = value;
                            }
                            if ((Int32)FSShared.FS_MPS_FUNCTION.MODE_PULSE == MainWindow.m_device.Sdk.MPS)
                            {

                                if (FSShared.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
                                {
                                    sldRot4.FontSize = 12;
                                }
                                else if (FSShared.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
                                {
                                    sldRot3.FontSize = 12;
                                }

                                m_TimerMpsPulse[2].Stop();
                                m_TimerMpsPulse[2].Start();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the canvas margin of a button for the connected rim by delegating to the
        /// FSUtilCpl table for that rim. Some tables also take the paddle-module flag or the module
        /// type, because those change the layout.
        /// </summary>
        private Thickness ButtonPositionGet(int index)
        {
            if (FSShared.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORM_ESportV2_Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRPORSCHEGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRRSGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHXGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionRP1XGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType && (FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 0 || FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 1))
            {
                return FSUtilCpl.ButtonPositionCSLRP1V2Get(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 2)
            {
                return FSUtilCpl.ButtonPositionCSLRBMWGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRP1 == 3)
            {
                return FSUtilCpl.ButtonPositionRP1PS4Get(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType || FSShared.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRMCLGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRWRCGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWGTGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWRESERVEDGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPHubGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRUH == 0)
            {
                return FSUtilCpl.ButtonPositionCSLRUHV2Get(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType && FendaTor.Properties.Settings.Default.Variant_CSLRUH != 0)
            {
                return FSUtilCpl.ButtonPositionCSLRUHGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBMWGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBENTGet(index);
            }
            else if (FSShared.FS_WHEEL_SWTYPE.CSSWPVGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSSWPVGTGet(index);
            }
            // Rim types, or variant values, with no table place the element at the canvas origin.
            return new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// One handler serves every test button and picks the action by the button's Name. Most
        /// actions send a test command, then disable the button for a set number of milliseconds so
        /// the test cannot be restarted while it runs.
        /// </summary>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            switch (((Button)sender).Name)
            {
                case "btnTest7Segment":
                    {
                        // The seven-segment display test disables its button for 2.5 s.
                        FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                        FSUtilCpl.TimerTempDisableButton(2500, (Button)sender);
                        break;
                    }
                case "btnTestOLed":
                    {
                        // On a PBME module or a GTSWX rim the display test uses the seven-segment
                        // command; every other rim gets the OLED test, which disables the button
                        // for 5 s.
                        if (FSShared.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType || FSShared.FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
                        {
                            FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                            FSUtilCpl.TimerTempDisableButton(2500, (Button)sender);
                        }
                        else
                        {
                            FSUtilCpl.TestOled(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.SteeringWheelType);
                            FSUtilCpl.TimerTempDisableButton(5000, (Button)sender);
                        }
                        break;
                    }
                case "btnTestRimRevLEDs":
                    {
                        // Three LED tests are tried in order: rev LEDs with flag LEDs (5.5 s),
                        // then the button-module LED test (4 s), and otherwise a plain rev-LED
                        // test (3 s).
                        if (MainWindow.m_device.Sdk.HasWheelRimRevLeds && MainWindow.m_device.Sdk.HasWheelRimLedFlag)
                        {
                            FSUtilCpl.TestCmdLedFlagLedRevSend(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase, MainWindow.m_device.Sdk.InterfaceCmdWheelLedFlags);
                            FSUtilCpl.TimerTempDisableButton(5500, (Button)sender);
                        }
                        else if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            FSUtilCpl.TestBMELeds(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedFlags);
                            FSUtilCpl.TimerTempDisableButton(4000, (Button)sender);
                        }
                        else
                        {
                            FSUtilCpl.TestCmdLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                            FSUtilCpl.TimerTempDisableButton(3000, (Button)sender);
                        }
                        break;
                    }
                case "btnTestRimButtonLED":
                    {
                        FSUtilCpl.TestButtonLeds(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.InterfaceCmdWheelLedButtons);
                        FSUtilCpl.TimerTempDisableButton(2000, (Button)sender);
                        break;
                    }
                case "btnTestRimRevStripe":
                    {
                        FSUtilCpl.TestCmdLedStripeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        FSUtilCpl.TimerTempDisableButton(3000, (Button)sender);
                        // The rev-stripe test also disables the stripe enable toggle for 1.6 s, so
                        // the stripe cannot be switched while the test runs.
                        FSUtilCpl.TimerTempDisableToggleButton(1600, tgbSettingsCslRevstripeEnable);
                        break;
                    }
                case "btnTestBaseRevLEDs":
                    {
                        FSUtilCpl.TestCmdBaseLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        FSUtilCpl.TimerTempDisableButton(2000, (Button)sender);
                        break;
                    }
                case "btnTestFFB":
                    {
                        FSUtilCpl.TestCmdForceFeedbackSend(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.InterfaceCmdWheelForceFeedback);
                        FSUtilCpl.TimerTempDisableButton(2000, (Button)sender);
                        break;
                    }
                case "btnTestRumbleWheel":
                    {
                        FSUtilCpl.TestCmdVibrationSend(MainWindow.m_device.Sdk.InterfaceCmdWheelMotor);
                        FSUtilCpl.TimerTempDisableButton(1600, (Button)sender);
                        break;
                    }
                case "btnWheelCenterCal":
                    {
                        // The first click only opens the confirmation popup; the flag keeps
                        // repeated clicks from reopening it.
                        if (!CenterCalibrationVisisble)
                        {
                            this.ppuCenterCal.Visibility = Visibility.Visible;
                            CenterCalibrationVisisble = true;
                        }
                        break;
                    }
                case "btnCenterCalOk":
                    {
                        // Calibration is sent on confirmation, whether or not the popup is
                        // currently flagged as visible; the popup is then hidden.
                        FSUtilCpl.WheelCenterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                        if (CenterCalibrationVisisble)
                        {

                            this.ppuCenterCal.Visibility = Visibility.Collapsed;
                            CenterCalibrationVisisble = false;
                        }
                        break;
                    }
                case "btnDefaultRgbLedColor":
                    {
                        // Resets the rim's button LED colours to the factory defaults; this action
                        // leaves the button enabled.
                        FSUtilCpl.ButtonLedsFactoryDefaultSet(MainWindow.m_device.Sdk.InterfaceCmdWheelLedButtons);
                        break;
                    }
            }
        }

        /// <summary>
        /// Two toggles each enable or disable the test button that depends on them: the vibration
        /// setting controls btnTestRumbleWheel and the rev-stripe setting controls
        /// btnTestRimRevStripe.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            switch (((ToggleButton)sender).Name)
            {
                case "tgbSettingsSHOAS":
                    {
                        btnTestRumbleWheel.IsEnabled = ((ToggleButton)sender).IsChecked.Value;
                        break;
                    }
                case "tgbSettingsCslRevstripeEnable":
                    {
                        btnTestRimRevStripe.IsEnabled = ((ToggleButton)sender).IsChecked.Value;
                        break;
                    }

            }
        }

        /// <summary>
        /// Adds a highlight ellipse for a pressed button at the rim's button position. It is
        /// registered in the canvas name scope so PrivateGuiButtonHighlightDelete can find it by
        /// name.
        /// </summary>
        private void PrivateGuiButtonHighlightCreate(int index)
        {
            // The name is derived only from the button index, so each index has at most one
            // highlight; for example, button 7 becomes "ellipse7".
            string myname = "ellipse" + index.ToString();

            Ellipse myEllipse = new Ellipse();

            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                myEllipse.Style = (Style)this.FindResource("PodiumSWButtonHighlightStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                myEllipse.Style = (Style)this.FindResource("ClubSportSWButtonHighlightStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                myEllipse.Style = (Style)this.FindResource("CSLSWButtonHighlightStyle");
            }

            // The Bentley rim's button 27 gets a larger ring with a thicker stroke, and all BMW
            // Podium highlights get a thin stroke.
            if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBENT && index == 27)
            {
                myEllipse.Height = 135;
                myEllipse.Width = 135;
                myEllipse.StrokeThickness = 12;
            }
            else if (MainWindow.m_device.Sdk.SteeringWheelType == FSShared.FS_WHEEL_SWTYPE.PSWBMW)
            {
                myEllipse.StrokeThickness = 4;
            }
            // The position comes from the same per-rim table as the labels and arrows.
            myEllipse.Margin = ButtonPositionGet(index);
            myEllipse.Name = myname;

            // A name must be unique within a name scope, so registration and removal always happen
            // in pairs.
            this.cnvButtonContainer.RegisterName(myname, myEllipse);
            this.cnvButtonContainer.Children.Add(myEllipse);
        }

        /// <summary>
        /// Does nothing when no highlight is registered under the name. Otherwise it removes the
        /// ellipse from the canvas and also unregisters its name, so a later press can register the
        /// same name again.
        /// </summary>
        private void PrivateGuiButtonHighlightDelete(int index)
        {
            string myname = "ellipse" + index.ToString();
            if (cnvButtonContainer.FindName(myname) != null)
            {
                this.cnvButtonContainer.Children.Remove((Ellipse)cnvButtonContainer.FindName(myname));
                this.cnvButtonContainer.UnregisterName(myname);
            }
        }

        /// <summary>
        /// Adds a direction glyph, named after the given index, at that button's position, with its
        /// text and rotation chosen from the direction code.
        /// </summary>
        private void PrivateGuiDirArrowIconCreate(int direction, int index)
        {
            string myname = "txtArrow" + index.ToString();

            // Any arrow already under this index is removed first. Callers can therefore redraw an
            // index without unregistering it, and RegisterName never meets a duplicate name.
            this.PrivateGuiDirArrowIconRemove(index);

            TextBlock myArrow = new TextBlock();
            myArrow.Name = myname;
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                myArrow.Style = (Style)this.FindResource("PodiumSWDpadDirHighlightStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                myArrow.Style = (Style)this.FindResource("CluSportSWDpadDirHighlightStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                myArrow.Style = (Style)this.FindResource("CSLSWDpadDirHighlightStyle");
            }
            // The direction code is passed to FSUtilCpl unchanged; it returns both the glyph text
            // and the rotation angle.
            myArrow.Text = FSUtilCpl.GuiDPadIconGet(direction);
            myArrow.Margin = ButtonPositionGet(index);

            // With a non-zero angle, the glyph is turned about its own centre; without
            // RenderTransformOrigin it would turn about its top-left corner and leave its button
            // position.
            int rotation = FSUtilCpl.GuiArrowRotateTransformGet(direction);
            if (rotation != 0)
            {
                RotateTransform myrotation = new RotateTransform(rotation);
                // point of rotation
                myArrow.RenderTransformOrigin = new Point(0.5, 0.5);
                myArrow.RenderTransform = myrotation;
            }

            this.cnvButtonContainer.RegisterName(myname, myArrow);
            this.cnvButtonContainer.Children.Add(myArrow);
        }

        /// <summary>
        /// Counterpart of PrivateGuiDirArrowIconCreate; it is safe to call when no arrow exists
        /// under the index, since it then does nothing.
        /// </summary>
        private void PrivateGuiDirArrowIconRemove(int index)
        {
            string myname = "txtArrow" + index.ToString();
            if (cnvButtonContainer.FindName(myname) != null)
            {
                this.cnvButtonContainer.Children.Remove((TextBlock)cnvButtonContainer.FindName(myname));
                this.cnvButtonContainer.UnregisterName(myname);
            }
        }

        /// <summary>
        /// Reselects the stored rim variant in lstSwVariant and copies its picture to the device
        /// and the side panel. It does nothing for rims without variants.
        /// </summary>
        private void PrivateSteeringWheelVariantUpdate()
        {
            if (!MainWindow.m_device.Sdk.HasSteeringWheelVariant) { return; }
            // Background priority lets queued Normal-priority work, such as the GUI updates, run
            // before the variant list is rebuilt.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.m_device.SteeringWheelVariantUpdate();
                if (MainWindow.m_device.ListSteeringWheelVariant.Count > 0)
                {
                    // The stored index is applied to the list, and the selected item supplies the
                    // picture.
                    int index = MainWindow.m_device.LoadRimVariant();
                    lstSwVariant.SelectedIndex = index;
                    SteeringWheelVariant value = lstSwVariant.SelectedItem as SteeringWheelVariant;
                    // The same variant picture goes into both PicWheelRim and PicWheelRimRot, and
                    // to the side panel.
                    MainWindow.m_device.PicWheelRim = value.PicWheelRimVariant;
                    MainWindow.m_device.PicWheelRimRot = value.PicWheelRimVariant;
                    MainWindow.m_sidepanel.PicWheelRim = value.PicWheelRimVariant;
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Applies the variant the user clicked: it updates the pictures on device and side panel,
        /// stores the index, and redraws the logo. It returns without changes when nothing is
        /// selected.
        /// </summary>
        private void lstSwVariant_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);
            SteeringWheelVariant value = lstSwVariant.SelectedItem as SteeringWheelVariant;
            if (value == null)
            {
                return;
            }
            MainWindow.m_device.PicWheelRim = value.PicWheelRimVariant;
            MainWindow.m_device.PicWheelRimRot = value.PicWheelRimVariant;
            MainWindow.m_sidepanel.PicWheelRim = value.PicWheelRimVariant;
            // The index is saved before ApplyLogoStyle runs; for CSLRP1PS4 and CSLRUH the logo
            // depends on the stored variant settings.
            MainWindow.m_device.SaveRimVariant(lstSwVariant.SelectedIndex);
            ApplyLogoStyle();
        }

        /// <summary>
        /// The two settings tabs work as a pair: the tab that is checked is disabled so it cannot
        /// be unchecked by clicking, and the other tab is unchecked and re-enabled.
        /// </summary>
        private void tgbWheelSettings_Checked(object sender, RoutedEventArgs e)
        {
            // This guards against the event arriving before tgbMouseSettings has been assigned.
            if ((tgbMouseSettings != null))
            {
                tgbMouseSettings.IsChecked = false;
                tgbMouseSettings.IsEnabled = true;
                tgbWheelSettings.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirror of tgbWheelSettings_Checked for the mouse tab; any exception here is discarded.
        /// </summary>
        private void tgbMouseSettings_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                tgbWheelSettings.IsChecked = false;
                tgbWheelSettings.IsEnabled = true;
                tgbMouseSettings.IsEnabled = false;
                // The combos are refreshed each time the mouse tab is opened, so they show the
                // model's current assignments.
                UpdateGuiMouse();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resets the mouse-emulation model to its defaults, then pulls the new assignments back
        /// into the combos.
        /// </summary>
        private void btnMouseDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.m_device.Sdk.WheelMouseEmulation.SetDefault();
            this.UpdateGuiMouse();
            UpdateLayout();
        }

        /// <summary>
        /// CmdSetSenNoTM and CmdCBPSet parse their parameter as an integer, so the value is passed
        /// as one.
        /// </summary>
        private void sldSENNoTM_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The value is sent only when the mouse button is released on the slider, not on every
            // step of a drag; the ?. skips the call when no device is set.
            MainWindow.m_device?.Sdk.CmdSetSenNoTM.Execute((int)sldSENNoTM.Value);
        }

        private void sldCBP_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Like the sensitivity slider, CBP is sent once, on release.
            MainWindow.m_device?.Sdk.CmdCBPSet.Execute((int)sldCBP.Value);
        }

        /// <summary>
        /// Each mouse combo writes the chosen name into its Selected* entry through its binding;
        /// the model's command then resolves the name and sends the mapping when it changed.
        /// </summary>
        private void cboMouseHotkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The ?. chain skips the command when there is no device or no mouse emulation.
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdHotkeyChanged.Execute(null);
        }

        private void cboMouseLeftClick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdLeftClickChanged.Execute(null);
        }

        private void cboMouseRightClick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdRightClickChanged.Execute(null);
        }

        private void cboMouseMiddleClick_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdMiddleClickChanged.Execute(null);
        }

        private void cboMouseAxisX_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdXAxisChanged.Execute(null);
        }

        private void cboMouseAxisY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdYAxisChanged.Execute(null);
        }

        private void cboMouseWheel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mouse-wheel combo maps to the model's middle-axis command.
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdMiddleAxisChanged.Execute(null);
        }

        /// <summary>
        /// The speed reaches MouseSpeed through the binding; letting go of the slider sends it.
        /// </summary>
        private void sldMouseCursorSpeed_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdMouseSpeedChanged.Execute(null);
        }

        private void lnkSwHelp_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the help link click to whoever subscribed to PageHelpLinkClick.
            PageHelpLinkClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Wires each pulse timer to the shared Tick handler with a 1 s interval, and tags it with
        /// its slider index. The timers start at once only when the switch function is already in
        /// pulse mode.
        /// </summary>
        private void TimerMpsPulseInitialize()
        {
            for (int i = 0; i < 3; i++)
            {
                // The handler is added on every load and removed in TimerMpsPulseExit, so the two
                // calls must stay paired or a timer would fire the handler more than once.
                m_TimerMpsPulse[i].Tick += new EventHandler(TimerMpsPulse_Tick);
                m_TimerMpsPulse[i].Interval = TimeSpan.FromMilliseconds(1000);
                m_TimerMpsPulse[i].Tag = i;

                if (MainWindow.m_device.Sdk.MPS == (long)FSShared.FS_MPS_FUNCTION.MODE_PULSE)
                {
                    m_TimerMpsPulse[i].Start();
                }
            }
        }

        /// <summary>
        /// Detaches and stops all three timers; Page_Unloaded calls it.
        /// </summary>
        private void TimerMpsPulseExit()
        {
            for (int i = 0; i < 3; i++)
            {
                m_TimerMpsPulse[i].Tick -= new EventHandler(TimerMpsPulse_Tick);
                m_TimerMpsPulse[i].Stop();
            }
        }

        /// <summary>
        /// One-shot end of a pulse display: the timer that fired is stopped, and its slider shrinks
        /// back to the resting font size 4. For example, a position change at 0 s shows the value
        /// large until about 1 s, and a further change at 0.6 s extends that to about 1.6 s.
        /// </summary>
        private void TimerMpsPulse_Tick(object sender, EventArgs e)
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (sender == null)
            {
                return;
            }
            // If the switch has left pulse mode, the font is left unchanged.
            if (MainWindow.m_device.Sdk.MPS != (long)FSShared.FS_MPS_FUNCTION.MODE_PULSE) { return; }
            // The Tag set in TimerMpsPulseInitialize identifies which of the three timers fired.
            int tag = Convert.ToInt32((sender as DispatcherTimer).Tag);
            // Stopping the timer makes each pulse a single tick; the MPS updaters restart it on
            // the next change.
            m_TimerMpsPulse[tag].Stop();
            if (0 == tag)
            {
                sldRot1.FontSize = 4;
            }
            else if (1 == tag)
            {
                sldRot2.FontSize = 4;
            }
            else if (2 == tag)
            {
                if (FSShared.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
                {
                    sldRot4.FontSize = 4;
                }
                else if (FSShared.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
                {
                    sldRot3.FontSize = 4;
                }
            }
        }
    }
}
