/*
 * Drives a WPF page that mirrors a connected steering-wheel rim's live input state and offers rim
 * tests, rim-variant selection and mouse-emulation mapping. Page_Loaded binds the page to
 * MainWindow.m_device and subscribes UpdateGui to the device's state-change event and
 * UpdateGuiMouse to the mouse-emulation event; Page_Unloaded undoes both. UpdateGui posts several
 * work items to the dispatcher that compare DeviceStateData with DeviceStateDataPrev per button,
 * hat and axis, copy each changed value into the previous state, and add or remove named highlight
 * ellipses and arrow text blocks on cnvButtonContainer at positions from ButtonPositionGet. Family
 * and rim-type checks pick resource styles, logos, schematics and layouts, and three dispatcher
 * timers dim the rotary sliders again after a pulse-mode press.
 */
using WelmeniaJalnerioSdkDll;
using RaldeVex;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageRim.xaml
    /// </summary>
    public partial class pageRim : System.Windows.Controls.Page
    {
        /// <summary>
        /// Joystick position in the 0..254 range that UpdateGuiJoystickCartesian recomputes only
        /// when an axis changes; 127 is the centre, so the first draw before any change shows the
        /// centre dot.
        /// </summary>
        private int xPos = 127;
        private int yPos = 127;

        /// <summary>
        /// Raised by lnkSwHelp_Click with the link's sender and event args; the page only forwards
        /// the click and does nothing itself when no handler is attached.
        /// </summary>
        public event DelegatePageHelpEventLinkClick PageHelpLinkClick;

        /// <summary>
        /// True while the centre-calibration popup is open; btnTestCommand_Click uses it so
        /// repeated clicks neither reopen the popup nor re-enable controls twice.
        /// </summary>
        bool CenterCalibrationVisisble = false;

        /// <summary>
        /// One-shot guards for the rotary text indicators: while a flag is false the next
        /// auto/encoder update for that rotary only hides its indicators and sets the flag; the
        /// constant/pulse updates clear the flags again.
        /// </summary>
        bool AutoEncSet = false;
        bool AutoEncSet1 = false;
        bool AutoEncSet2 = false;
        bool AutoEncSet3 = false;
        bool AutoEncSet4 = false;
        bool ConstPulseSet = false;

        /// <summary>
        /// One timer per rotary slider 1..3, indexed by the Tag set in TimerMpsPulseInitialize;
        /// each is restarted on a pulse-mode press and, on its first tick, shrinks that slider's
        /// font back to 4.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer[] m_TimerMpsPulse = { new System.Windows.Threading.DispatcherTimer(), new System.Windows.Threading.DispatcherTimer(), new System.Windows.Threading.DispatcherTimer() };
        /// <summary>
        /// Only builds the XAML tree; device binding, event subscriptions and timers are set up
        /// later in Page_Loaded, once the device may be available.
        /// </summary>
        public pageRim()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when device settings change; runs the same refresh sequence as loading, minus the
        /// event subscriptions and timers.
        /// </summary>
        public void DeviceSettingsChangedEventhandler()
        {
            // Runs first, before RefreshUIElements queues the styling that branches on the
            // device's family flags.
            MainWindow.m_device.SetDeviceFamilySteeringWheel();
            RefreshUIElements();
            UpdateGui();
            UpdateGuiMouse();
            return;
        }


        /// <summary>
        /// Every refresh below reads MainWindow.m_device, so the page does nothing, not even timer
        /// setup, when loaded without a device.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // modify ui element according to device type
            if (MainWindow.m_device == null)
            {
                // this can happen if the page is already loaded whil disconnecting and the m_device is set to null
                UtilLogger.Log("pageRim::Page_Loaded MainWindow.m_device == null!");
                return;
            }
            // Makes the device the binding source for the XAML, for example the rim picture
            // properties set in the variant handlers.
            DataContext = MainWindow.m_device;

            // State changes from the device are routed to UpdateGui; Page_Unloaded removes the
            // handler so an unloaded page stops reacting.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;
            if (MainWindow.m_device.Sdk.WheelMouseEmulation != null) {
                MainWindow.m_device.Sdk.WheelMouseEmulation.updateGuiMouse += UpdateGuiMouse;
            }

            // RefreshUIElements only queues its work, so the direct updates below run before the
            // styles and variant list are applied.
            RefreshUIElements();
            UpdateGuiSteeringWheel();
            UpdateGui();
            TimerMpsPulseInitialize();
            UpdateLayout();
            return;
        }

        /// <summary>
        /// Timers are stopped before the null check so they halt even when the device has already
        /// been cleared by a disconnect.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Also removes the Tick handler, so each load/unload pair leaves at most one
            // subscription per timer.
            TimerMpsPulseExit();

            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageRim::Page_Unloaded MainWindow.m_device == null!");
                return;
            }
            // Must match the subscriptions made in Page_Loaded, or a reloaded page would react to
            // one event twice.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;
            if (MainWindow.m_device.Sdk.WheelMouseEmulation!=null)
            {
                MainWindow.m_device.Sdk.WheelMouseEmulation.updateGuiMouse -= UpdateGuiMouse;
            }

            // Detaches the page from the device object so bindings no longer read it.
            DataContext = null;
            return;
        }

        /// <summary>
        /// Posts its work to the application dispatcher instead of running inline, so it may be
        /// called from any thread and the checks inside see the device state at run time, not at
        /// call time.
        /// </summary>
        private void RefreshUIElements()
        {
            // The device can be cleared between posting and running, hence both null checks inside
            // the queued action.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow.m_device == null)
                {
                    return;
                }
                if (MainWindow.m_device.Sdk == null)
                {
                    return;
                }

                // Without a rim there is no mouse emulation to show, so the wheel tab is forced on
                // and disabled against unchecking.
                if (!MainWindow.m_device.Sdk.IsWheelRimConnected)
                {
                    tgbWheelSettings.IsChecked = true;
                    tgbWheelSettings.IsEnabled = false;

                    tgbMouseSettings.IsChecked = false;
                    tgbMouseSettings.IsEnabled = true;
                }

                // Fills the variant list before PrivateSteeringWheelVariantUpdate selects the
                // saved entry in it.
                lstSwVariant.ItemsSource = MainWindow.m_device.ListSteeringWheelVariant;
                PrivateSteeringWheelVariantUpdate();

                // Order matters only in that all of these read the current device family and rim
                // type, which must already be known when the queued action runs.
                ApplyDeviceFamilyStyles();
                ApplyLogoStyle();
                ApplyMouseSchematicStyle();
                UpdateGuiMpsStyle();
                UpdateGuiWheelButtonCol01Style();
            }), null);
        }

        /// <summary>
        /// Chooses one style per control kind by device family and assigns it to every themed
        /// control on the page; any exception is logged and the remaining assignments are skipped.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            try
            {
                // The CSL styles are the defaults, so a device that matches no family flag still
                // ends up with CSL styling.
                var lcslSliderStyle = (Style)System.Windows.Application.Current.Resources["CSLSliderStyle"];
                var lcslSliderInputStyle = (Style)System.Windows.Application.Current.Resources["CSLSliderInputStyle"];
                var lcslSliderInputFilledHiddenThumbStyle = (Style)System.Windows.Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                var lcslRadioButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLRadioButtonStyle"];
                var lcslButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLButtonStyle"];
                var lcslToggleButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLToggleButtonStyle"];
                var lcslTabButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLTabButtonStyle"];
                var lcslComboBoxStyle = (Style)System.Windows.Application.Current.Resources["CSLComboBoxStyle"];
                // Podium is tested before ClubSport and CSL, so if more than one family flag were
                // true the Podium styles would win.
                if (MainWindow.m_device.isPodiumSteeringWheel)
                {
                    lcslSliderStyle = (Style)System.Windows.Application.Current.Resources["PodiumSliderStyle"];
                    lcslSliderInputStyle = (Style)System.Windows.Application.Current.Resources["PodiumSliderInputStyle"];
                    lcslSliderInputFilledHiddenThumbStyle = (Style)System.Windows.Application.Current.Resources["PodiumSliderInputFilledHiddenThumbStyle"];
                    lcslRadioButtonStyle = (Style)System.Windows.Application.Current.Resources["PodiumRadioButtonStyle"];
                    lcslButtonStyle = (Style)System.Windows.Application.Current.Resources["PodiumButtonStyle"];
                    lcslToggleButtonStyle = (Style)System.Windows.Application.Current.Resources["PodiumToggleButtonStyle"];
                    lcslTabButtonStyle = (Style)System.Windows.Application.Current.Resources["PodiumTabButtonStyle"];
                    lcslComboBoxStyle = (Style)System.Windows.Application.Current.Resources["PodiumComboBoxStyle"];
                }
                else if (MainWindow.m_device.isClubSportSteeringWheel)
                {
                    lcslSliderStyle = (Style)System.Windows.Application.Current.Resources["ClubSportSliderStyle"];
                    lcslSliderInputStyle = (Style)System.Windows.Application.Current.Resources["ClubSportSliderInputStyle"];
                    lcslSliderInputFilledHiddenThumbStyle = (Style)System.Windows.Application.Current.Resources["ClubSportSliderInputFilledHiddenThumbStyle"];
                    lcslRadioButtonStyle = (Style)System.Windows.Application.Current.Resources["ClubSportRadioButtonStyle"];
                    lcslButtonStyle = (Style)System.Windows.Application.Current.Resources["ClubSportButtonStyle"];
                    lcslToggleButtonStyle = (Style)System.Windows.Application.Current.Resources["ClubSportToggleButtonStyle"];
                    lcslTabButtonStyle = (Style)System.Windows.Application.Current.Resources["ClubSportTabButtonStyle"];
                    lcslComboBoxStyle = (Style)System.Windows.Application.Current.Resources["ClubSportComboBoxStyle"];
                }
                else if (MainWindow.m_device.isCSLSteeringWheel)
                {
                    lcslSliderStyle = (Style)System.Windows.Application.Current.Resources["CSLSliderStyle"];
                    lcslSliderInputStyle = (Style)System.Windows.Application.Current.Resources["CSLSliderInputStyle"];
                    lcslSliderInputFilledHiddenThumbStyle = (Style)System.Windows.Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                    lcslRadioButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLRadioButtonStyle"];
                    lcslButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLButtonStyle"];
                    lcslToggleButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLToggleButtonStyle"]; ;
                    lcslTabButtonStyle = (Style)System.Windows.Application.Current.Resources["CSLTabButtonStyle"];
                    lcslComboBoxStyle = (Style)System.Windows.Application.Current.Resources["CSLComboBoxStyle"];
                }
                // Both tab buttons share one style; the analog paddles use the filled hidden-thumb
                // slider style because they display values rather than take input.
                tgbMouseSettings.Style = lcslTabButtonStyle;
                tgbWheelSettings.Style = lcslTabButtonStyle;
                sldSteeringWheel.Style = lcslSliderInputStyle;
                sldRot1.Style = lcslSliderInputStyle;
                sldRot2.Style = lcslSliderInputStyle;
                sldRot3.Style = lcslSliderInputStyle;
                sldRot4.Style = lcslSliderInputStyle;
                sldAnalogPaddleLeft.Style = lcslSliderInputFilledHiddenThumbStyle;
                sldAnalogPaddleRight.Style = lcslSliderInputFilledHiddenThumbStyle;
                sldSEN.Style = lcslSliderStyle;
                sldSHO.Style = lcslSliderStyle;
                tgbSettingsSHOAS.Style = lcslToggleButtonStyle;
                sldCBP.Style = lcslSliderStyle;
                rbtMpsAuto.Style = lcslRadioButtonStyle;
                rbtMpsEnc.Style = lcslRadioButtonStyle;
                rbtMpsConst.Style = lcslRadioButtonStyle;
                rbtMpsPulse.Style = lcslRadioButtonStyle;
                rbtMpsAutoAS.Style = lcslRadioButtonStyle;
                rbtMpsEncAS.Style = lcslRadioButtonStyle;
                rbtMpsConstAS.Style = lcslRadioButtonStyle;
                rbtMpsPulseAS.Style = lcslRadioButtonStyle;
                rbtMpsAutoASMissingEnc.Style = lcslRadioButtonStyle;
                rbtMpsConstASMissingEnc.Style = lcslRadioButtonStyle;
                rbtMpsPulseASMissingEnc.Style = lcslRadioButtonStyle;
                rbtApmCbP.Style = lcslRadioButtonStyle;
                rbtApmCH.Style = lcslRadioButtonStyle;
                rbtApmBt.Style = lcslRadioButtonStyle;
                rbtApmAnA.Style = lcslRadioButtonStyle;
                btnTest7Segment.Style = lcslButtonStyle;
                btnTestRimRevLEDs.Style = lcslButtonStyle;
                btnTestFFB.Style = lcslButtonStyle;
                btnTestRumbleWheel.Style = lcslButtonStyle;
                btnWheelCenterCal.Style = lcslButtonStyle;
                tgbMouseEmulationOn.Style = lcslToggleButtonStyle;
                sldMouseCursorSpeed.Style = lcslSliderStyle;
                cboMouseAxisX.Style = lcslComboBoxStyle;
                cboMouseAxisY.Style = lcslComboBoxStyle;
                cboMouseHotkey.Style = lcslComboBoxStyle;
                cboMouseLeftClick.Style = lcslComboBoxStyle;
                cboMouseMiddleClick.Style = lcslComboBoxStyle;
                cboMouseRightClick.Style = lcslComboBoxStyle;
                cboMouseWheel.Style = lcslComboBoxStyle;
                // Forces a layout pass so the new styles take effect before the next render.
                UpdateLayout();
            }
            catch (Exception ex)
            {
                // Any exception, including a null device at run time, only ends up in the log;
                // controls already styled keep their new style.
                UtilLogger.Log("pageRim::ApplyDeviceFamilyStyles failed! " + ex.ToString());
            }

        }

        /// <summary>
        /// Chooses the rim logo image style through an else-if chain: module type is checked before
        /// rim type, so a PBME or PBMR module overrides any rim type.
        /// </summary>
        private void ApplyLogoStyle()
        {
            // Default used when nothing below matches, for example a CSLRP1PS4 rim whose saved
            // variant setting is not 0 to 3.
            Style lStyle = (Style)System.Windows.Application.Current.Resources["LogoBMW_Style"];
            // An exception thrown here, such as a null device, is not caught and leaves the
            // previous logo in place.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoPBME_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoPBMR_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoBMW_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSSWBMWV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoFormula_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoFormulaV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoPorsche_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSSWRS_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoUH_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // The same rim type has two logos, chosen by whether the SDK reports the rim as
                // Xbox compatible.
                if (MainWindow.m_device.Sdk.IsWheelRimXboxCompatible)
                {
                    lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSUHxV2_Style"];
                }
                else
                {
                    lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSUHV2_Style"];
                }
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoUHX_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSL_Rim_XB1_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoMCL_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoMCLV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSSWF1EsportsV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSLRWRC_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                    (Properties.Settings.Default.Variant_CSLRP1 == 0 || Properties.Settings.Default.Variant_CSLRP1 == 1))
            {
                // The CSLRP1PS4 rim shares one type for several faceplates, so the user-chosen
                // Variant_CSLRP1 setting picks the logo: 0 or 1, 2 and 3 each have their own;
                // ButtonPositionGet uses the same mapping for layouts.
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSLRP1V2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                    Properties.Settings.Default.Variant_CSLRP1 == 2)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSLRBMW_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                    Properties.Settings.Default.Variant_CSLRP1 == 3)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSL_Rim_PS4_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoPHub_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoCSLUH_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoGTDDPRO_SW_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoBentley_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["LogoBMW_M4GT3_Style"];
            }
            // Applied to the logo image on every call, even when the default was kept.
            imgLogoWheelRim.Style = lStyle;
        }

        /// <summary>
        /// Chooses the mouse-mapping schematic with independent if blocks rather than else-if, so
        /// each later match overrides an earlier one: a PBME module on a Porsche rim ends with the
        /// Porsche schematic.
        /// </summary>
        private void ApplyMouseSchematicStyle()
        {
            // Default for rims not matched below; a CSWRFORMV2 rim gets a different schematic from
            // this default.
            Style lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_CSWRFORMV2_Style"];
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                 lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_CSW_RFORMV2LE21_Style"];
            }
            // PBME modules pick a schematic by advanced paddle module first, then by whether the
            // rim is one of the UH types.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_BME_APM_Style"];
                }
                else if (
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType ||
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType ||
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
                {
                    lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_BME_UHX_Style"];
                }
                else
                {
                    lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_BME_NO_PADDLESM_Style"];
                }
            }
            // The rim-type checks below come after the module check, so these rims keep their own
            // schematic regardless of module type.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_Porsche-Wheel_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_CSW_BMW_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = (Style)System.Windows.Application.Current.Resources["Mouse_CSW_Formula_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // For these three rim types the advanced paddle module selects an APM variant of
                // the same schematic.
                lStyle = MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule ? (Style)System.Windows.Application.Current.Resources["Mouse_CS_SW_RS_APM_Style"] : (Style)System.Windows.Application.Current.Resources["Mouse_CS_SW_RS_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule ? (Style)System.Windows.Application.Current.Resources["Mouse_CSWESPORT_V2_APM_Style"] : (Style)System.Windows.Application.Current.Resources["Mouse_CSWESPORT_V2_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                lStyle = MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule ? (Style)System.Windows.Application.Current.Resources["Mouse_CSW_BMW_V2_APM_Style"] : (Style)System.Windows.Application.Current.Resources["Mouse_CSW_BMW_V2_Style"];
            }

            // Applied once at the end, so only the last matching block above decides.
            imgPicWheelRimMouse.Style = lStyle;
        }

        /// <summary>
        /// Shows the current mouse-emulation mapping in the combo boxes; it returns early when
        /// there is no device, SDK, connected rim or emulation object, so callers need not check
        /// these themselves.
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
            if (MainWindow.m_device.Sdk.IsWheelRimConnected == false)
            {
                return;
            }
            if (MainWindow.m_device.Sdk.WheelMouseEmulation == null)
            {
                return;
            }
            // Combo boxes are touched only on the page's dispatcher, since this method is also an
            // event handler from the mouse-emulation object.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow.m_device == null)
                {
                    return;
                }
                if (MainWindow.m_device.Sdk == null)
                {
                    return;
                }
                // Each combo box is selected by the Button of the emulation's current choice, so
                // the item must appear in the combo's item source for the selection to show.
                cboMouseHotkey.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedHotkey.Button;
                cboMouseAxisX.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedXAxis.Button;
                cboMouseAxisY.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedYAxis.Button;
                cboMouseLeftClick.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedLeftClick.Button;
                cboMouseMiddleClick.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedMiddleClick.Button;
                cboMouseRightClick.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedRightClick.Button;
                cboMouseWheel.SelectedItem = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedWheelAxis.Button;
                UpdateLayout();
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }


        /// <summary>
        /// Event handler for device state changes: it posts the update steps to the dispatcher as
        /// separate Normal-priority items, which run in the order posted, so MPS, rotary, joystick,
        /// buttons and steering wheel update in that sequence.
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
            // With a rim connected, every input group is refreshed; without one only the button
            // pass runs, which can still remove highlights because deleting does not check the
            // connection.
            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
            {
                // The MPS mode read here decides between showing brief direction indicators
                // (auto/encoder) and setting slider positions (constant/pulse).
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainWindow.m_device == null)
                    {
                        return;
                    }
                    // Resetting AutoEncSet first makes ClearRotaryInputs hide the rotary
                    // indicators again on every auto/encoder update.
                    if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_AUTO
                        || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_ENCODER)
                    {
                        AutoEncSet = false;
                        ClearRotaryInputs();
                        UpdateGuiMps1AutoEnc();
                        UpdateGuiMps2AutoEnc();
                        UpdateGuiMps3AutoEnc();
                    }
                    // This is not an else: when the encoder is reported missing, the
                    // constant/pulse path also runs, even in an auto or encoder mode.
                    if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_CONSTANT
                        || MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE
                        || MainWindow.m_device.Sdk.IsWheelRimMPSEncMissing == true)
                    {
                        ClearRotaryInputs();
                        UpdateGuiMps1ConstPulse();
                        UpdateGuiMps2ConstPulse();
                        UpdateGuiMps3ConstPulse();
                    }
                }), System.Windows.Threading.DispatcherPriority.Normal);

                // Runs after the MPS item; it only hides indicators when AutoEncSet has been reset
                // since its last hide.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ClearRotaryInputs();
                }), System.Windows.Threading.DispatcherPriority.Normal);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiJoystickCartesian();
                }), System.Windows.Threading.DispatcherPriority.Normal);

                // The toggle-switch and thumb-encoder passes copy their changed indices into the
                // previous state first, so the following UpdateGuiWheelButtons pass sees no change
                // there and does not draw ellipses over their arrows.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // switches
                    UpdateGuiToggleSwitch();
                    UpdateGuiThumbEncoder();
                    UpdateGuiWheelButtons();
                    UpdateGuiDPad();
                    // paddles
                    UpdateGuiPaddles();
                }), System.Windows.Threading.DispatcherPriority.Normal);

                // The wheel icon is posted last; UpdateGuiSteeringWheel redraws only when the X
                // axis changed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiSteeringWheel();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
            else
            {
                // Runs only the button pass, so highlights of buttons released during a disconnect
                // can still be removed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiWheelButtons();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Hides all six rotary direction indicators once and then does nothing until AutoEncSet is
        /// cleared again by UpdateGui.
        /// </summary>
        private void ClearRotaryInputs()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // Prevents a second queued call in the same update from hiding indicators an
            // auto/encoder update just made visible.
            if (!AutoEncSet)
            {
                txtRot1Left.Visibility = Visibility.Hidden;
                txtRot1Right.Visibility = Visibility.Hidden;
                txtRot2Left.Visibility = Visibility.Hidden;
                txtRot2Right.Visibility = Visibility.Hidden;
                txtRot3Left.Visibility = Visibility.Hidden;
                txtRot3Right.Visibility = Visibility.Hidden;
                AutoEncSet = true;
            }
        }
        /// <summary>
        /// Mirrors the X axis into the steering slider and rotates the wheel icon, converting the
        /// raw value to degrees with the current maximum wheel angle.
        /// </summary>
        private void UpdateGuiSteeringWheel()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }
            if (MainWindow.m_device.Sdk.IsWheelRimConnected == false)
            {
                return;
            }

            // Raw X axis; the angle formula below treats 0..65535 as the full travel.
            int lValue = MainWindow.m_device.DeviceStateData.lAxisX;

            // Redraws only on change, so unchanged updates do not rebuild the rotate transform.
            if (sldSteeringWheel.Value != lValue)
            {
                sldSteeringWheel.Value = lValue;

                // The maximum angle comes from the tuning menu's SEN via UtilDevice when a tuning
                // menu exists, else from the SDK's SEN; the base's maximum rotation is read first
                // but overwritten in both branches.
                int lMaxWheelAngle = MainWindow.m_device.Sdk.WheelBaseMaxRotation;
                if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
                {
                    lMaxWheelAngle = UtilDevice.CurrentMaxWheelAngleGet(MainWindow.m_device.Sdk.WheelBaseType, MainWindow.m_device.Sdk.WheelTuningMenu.SEN);
                }
                else
                {
                    lMaxWheelAngle = MainWindow.m_device.Sdk.SEN;
                }

                // Integer division lMax / 2 happens before scaling. With lMax = 900: value 0 gives
                // -225, 65535 gives 225, and 32767 gives about -0.007; doubling below yields
                // -450°, 450° and 0°.
                double fValue = ((lMaxWheelAngle / 2 * lValue) / 65535d) - (lMaxWheelAngle / 4f);
                
                // Truncating toward zero means a value just off-centre still reads 0°.
                int lDegrees = (int)(fValue * 2);
                txtWheelAngle.Text = lDegrees.ToString() + "°";

                // The icon rotates by the same doubled angle, about its centre through the render
                // origin set next.
                RotateTransform rotateTransform = new RotateTransform(fValue * 2);
                imgSteeringWheelIcon.RenderTransformOrigin = new Point(0.5, 0.5);
                imgSteeringWheelIcon.RenderTransform = rotateTransform;

            }
        }

        /// <summary>
        /// Sets the text style of the shifter, encoder and rotary indicators by device family; no
        /// style is set when no family flag is true, and FindResource throws if a key is missing.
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
        /// Walks the button indices for the rim type, acts only on indices whose state differs from
        /// the previous snapshot, and updates that snapshot as it goes, so each change is handled
        /// once.
        /// </summary>
        private void UpdateGuiWheelButtons()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // The number of indices checked depends on the rim type through FSUtilCpl, so rims
            // with fewer buttons never read higher entries.
            int lRequestLength = FSUtilCpl.MaxButtonIndexGet(MainWindow.m_device.Sdk.SteeringWheelType);
            for (int i = 0; i < lRequestLength; i++)
            {
                // check if button state changed
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    // The previous state is updated before the index is classified, so even
                    // indices with no on-screen element count as handled.
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    // no button in control field
                    if (((i >= 12 && i <= 19) ||
                        i == 28 || i == 29 || (i >= 36 && i < 60) ||
                        (i >= 64 && i <= 75) ||
                        (i >= 60 && i <= 71 && WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType) ||
                        i > 107) &&
                        false == (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType &&
                        (62 == i || 63 == i)))
                    {
                        // Leaves the whole method, not just this index, so indices after it in
                        // this pass wait for a later update; the PSWBENT exception lets its 62 and
                        // 63 reach the encoder branch below.
                        return;
                    }

                    // handle encoders
                    if (i == 4)
                    {
                        // Shifter up and down are shown as text indicators at the button position
                        // rather than as ellipses.
                        txtShifterUp.Visibility = (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] == true) ? Visibility.Visible : Visibility.Hidden;
                        txtShifterUp.Margin = ButtonPositionGet(i);
                    }
                    else if (i == 5)
                    {
                        txtShifterDown.Visibility = (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] == true) ? Visibility.Visible : Visibility.Hidden;
                        txtShifterDown.Margin = ButtonPositionGet(i);
                    }
                    else if (i == 22 || i == 62)
                    {
                        txtEncoderLeft.Visibility = (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] == true) ? Visibility.Visible : Visibility.Hidden;
                        // On release of an encoder index the dispatcher thread is blocked for 100
                        // ms before the margin update and before the remaining indices are
                        // processed.
                        if (false == MainWindow.m_device.DeviceStateDataPrev.buttonState[i])
                        {
                            // delay button release action
                            System.Threading.Thread.Sleep(100);
                        }
                        txtEncoderLeft.Margin = ButtonPositionGet(i);
                    }
                    else if (i == 23 || i == 63)
                    {
                        txtEncoderRight.Visibility = (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] == true) ? Visibility.Visible : Visibility.Hidden;
                        if (false == MainWindow.m_device.DeviceStateDataPrev.buttonState[i])
                        {
                            // delay button release action
                            System.Threading.Thread.Sleep(100);
                        }
                        txtEncoderRight.Margin = ButtonPositionGet(i);
                    }
                    else if ((i > 91 && i < 108) || (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType && (i == 6 || i == 7 || i == 33 || i == 31)))  // pbmr DPad
                    {
                        // Hat-style indices (92..107, and 6, 7, 31, 33 on PBMR modules) are shown
                        // as arrows through UpdateGuiDPad(int).
                        UpdateGuiDPad(i);
                    }
                    else //button gui-elements
                    {
                        // check if button is pressed
                        if (MainWindow.m_device.DeviceStateData.buttonState[i])
                        {
                            // A highlight is created only while the rim is connected; the release
                            // path deletes without this check.
                            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                            {
                                // set highlight gui-element
                                PrivateGuiButtonHighlightCreate(i);
                            }
                        }
                        else
                        {
                            // delete highlight gui-element
                            PrivateGuiButtonHighlightDelete(i);
                        }
                    }

                    // UH rims without a button module also get a second highlight for buttons
                    // 0..11 at index i + 94, a separate position range in the layout, alongside
                    // the normal highlight.
                    if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType ||
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType ||
                        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
                        && false == MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                    {
                        // Only the first twelve buttons are mirrored; continue moves to the next
                        // index without the filter above.
                        if (i > 11)
                        {
                            continue;
                        }

                        // check if button is pressed
                        if (MainWindow.m_device.DeviceStateData.buttonState[i])
                        {
                            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                            {
                                // set highlight gui-element
                                PrivateGuiButtonHighlightCreate(i + 94);
                            }
                        }
                        else
                        {
                            // delete highlight gui-element
                            PrivateGuiButtonHighlightDelete(i + 94);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps one hat-style button index to an arrow direction code and shows or removes the
        /// arrow named after that index. Indices come in groups of four from 92: the first of each
        /// group gets 2, the second 6, the third 4, the fourth 0; for example 97 gives 6 and 107
        /// gives 0.
        /// </summary>
        private void UpdateGuiDPad(int index)
        {
            // Indices outside 92..107, such as the PBMR indices 6, 7, 31 and 33, keep this 0.
            int lHatDirection = 0;
            if (92 == index || 96 == index || 100 == index || 104 == index)
            {
                // UHX, V2 || BME || PBMR
                lHatDirection = 2;
            }
            if (93 == index || 97 == index || 101 == index || 105 == index)
            {
                // UHX, V2 || BME || PBMR
                lHatDirection = 6;
            }
            if (94 == index || 98 == index || 102 == index || 106 == index)
            {
                // UHX, V2 || BME || PBMR
                lHatDirection = 4;
            }
            if (95 == index || 99 == index || 103 == index || 107 == index)
            {
                // UHX, V2 || BME || PBMR
                lHatDirection = 0;
            }

            // check if button is pressed
            if (MainWindow.m_device.DeviceStateData.buttonState[index])
            {
                // The arrow is keyed by the button index, so releasing the same button removes
                // exactly this arrow.
                PrivateGuiDirArrowIconCreate(lHatDirection, index);
            }
            else
            {
                // delete gui-element
                PrivateGuiDirArrowIconRemove(index);
            }
        }

        /// <summary>
        /// Shows the first hat switch as one arrow; the arrow element is named from the direction
        /// plus 80, so at most one direction arrow from this hat exists at a time.
        /// </summary>
        private void UpdateGuiDPad()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // Diagonals return before the previous hat value is updated, so they are neither drawn
            // nor remembered.
            var lHat = MainWindow.m_device.DeviceStateData.lHat[0];
            if (lHat == RaldeVex.DIRECTION.NORTH_EAST
                || lHat == RaldeVex.DIRECTION.NORTH_WEST
                || lHat == RaldeVex.DIRECTION.SOUTH_EAST
                || lHat == RaldeVex.DIRECTION.SOUTH_WEST)
            {
                return;
            }

            // Acts only on a change; the previous direction's arrow is removed before the new one
            // is created.
            if (MainWindow.m_device.DeviceStateDataPrev.lHat[0] != lHat)
            {
                if (RaldeVex.DIRECTION.NONE != lHat)
                {
                    // clear all nonactive dir icons
                    PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 80);
                    // create active dir icon
                    PrivateGuiDirArrowIconCreate(lHat, lHat + 80);
                }
                else
                {
                    // remove current visible icon
                    PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 80);
                }

                // UH rims without a button module draw a second arrow keyed at direction plus 87,
                // a separate position range for the same hat.
                if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType ||
                    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType ||
                    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
                    && false == MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                {
                    if (RaldeVex.DIRECTION.NONE != lHat)
                    {
                        // clear the previous dir icon
                        if (RaldeVex.DIRECTION.NONE != MainWindow.m_device.DeviceStateDataPrev.lHat[0])
                            PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 87);
                        // create active dir icon
                        PrivateGuiDirArrowIconCreate(lHat, lHat + 87);
                    }
                    else
                    {
                        // remove current visible icon
                        PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 87);
                    }
                }
                // Stored after both arrow sets are updated, because the removals above need the
                // old direction.
                MainWindow.m_device.DeviceStateDataPrev.lHat[0] = lHat;
            }
        }

        /// <summary>
        /// Toggle switches occupy indices 30..33; a pressed state shows an arrow at that index,
        /// south for 30 and 31, north for 32 and 33.
        /// </summary>
        private void UpdateGuiToggleSwitch()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            if (MainWindow.m_device.Sdk.HasWheelRimToggleSwitch == false)
            {
                return;
            }

            // Updating the previous state here means UpdateGuiWheelButtons, which runs later in
            // the same queued item, skips these indices.
            for (int i = 30; i <= 33; i++)
            {
                // check if state changed
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    // check if pressed
                    if (MainWindow.m_device?.DeviceStateData.buttonState[i] == true)
                    {
                        PrivateGuiDirArrowIconCreate((i == 30 || i == 31) ? RaldeVex.DIRECTION.SOUTH : RaldeVex.DIRECTION.NORTH, i);
                    }
                    else
                    {
                        // delete icon
                        PrivateGuiDirArrowIconRemove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Thumb encoders are indices 20, 26, 34 and 35; each press draws an arrow whose direction
        /// depends on the rim type.
        /// </summary>
        private void UpdateGuiThumbEncoder()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            if (MainWindow.m_device.Sdk.HasWheelRimThumbEncoders == false)
            {
                return;
            }

            // Loops over 20..35 but processes only the four encoder indices; the others stay
            // untouched and are left to the button pass.
            for (int i = 20; i <= 35; i++)
            {
                if (20 != i && 26 != i && 35 != i && 34 != i)
                {
                    continue;
                }

                // check if state changed
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    // Rim types not listed below keep NONE, and the icon is then drawn for that
                    // value.
                    int lDirection = RaldeVex.DIRECTION.NONE;

                    // CSWRFORMV2 uses diagonals, PSWBENT uses plain north/south, and PSWBMW uses
                    // the finer two-step diagonals.
                    if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2)
                    {
                        if (i == 20)
                            lDirection = RaldeVex.DIRECTION.NORTH_WEST;
                        else if (i == 26)
                            lDirection = RaldeVex.DIRECTION.SOUTH_WEST;
                        else if (i == 34)
                            lDirection = RaldeVex.DIRECTION.SOUTH_EAST;
                        else if (i == 35)
                            lDirection = RaldeVex.DIRECTION.NORTH_EAST;
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
                    {
                        if (i == 20)
                            lDirection = RaldeVex.DIRECTION.NORTH;
                        else if (i == 26)
                            lDirection = RaldeVex.DIRECTION.SOUTH;
                        else if (i == 34)
                            lDirection = RaldeVex.DIRECTION.SOUTH;
                        else if (i == 35)
                            lDirection = RaldeVex.DIRECTION.NORTH;
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW)
                    {
                        if (i == 20)
                            lDirection = RaldeVex.DIRECTION.NORTH_WEST_WEST;
                        else if (i == 26)
                            lDirection = RaldeVex.DIRECTION.SOUTH_WEST_WEST;
                        else if (i == 34)
                            lDirection = RaldeVex.DIRECTION.SOUTH_EAST_EAST;
                        else if (i == 35)
                            lDirection = RaldeVex.DIRECTION.NORTH_EAST_EAST;
                    }
                    // check if pressed
                    if (MainWindow.m_device?.DeviceStateData.buttonState[i] == true)
                    {
                        // Creating replaces any arrow already registered for this index.
                        PrivateGuiDirArrowIconCreate(lDirection, i);
                    }
                    else
                    {
                        // delete icon
                        PrivateGuiDirArrowIconRemove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the analog paddle positions for rims with an advanced paddle module or a fixed ACP
        /// knob; which axes feed the sliders and their maximum depend on the ACP mode and
        /// combined-pedal setting.
        /// </summary>
        private void UpdateGuiPaddles()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule || UtilDevice.HasFixedAcpHardwareKnob(MainWindow.m_device.Sdk.SteeringWheelType))
            {
                // Local copies so the combined-pedal case below can remap the axes without
                // changing the device state.
                float lAxisZ = MainWindow.m_device.DeviceStateData.lAxisZ;
                float lRz = MainWindow.m_device.DeviceStateData.lAxisRz;
                float lY = MainWindow.m_device.DeviceStateData.lAxisY;
                float lSlider = MainWindow.m_device.DeviceStateData.Slider;
                var lxaier = MainWindow.m_device.DeviceStateData.lAxisRx;
                var lyaier = MainWindow.m_device.DeviceStateData.lAxisRy;

                // With combined pedals, one Y axis is split into two values offset in opposite
                // directions by 32767: Y = 0 gives lAxisZ = 32767 and lRz = -32767, and lY takes
                // the Rz axis instead.
                if (MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
                {
                    lAxisZ = MainWindow.m_device.DeviceStateData.lAxisY + 32767;
                    lRz = MainWindow.m_device.DeviceStateData.lAxisY - 32767;
                    lY = MainWindow.m_device.DeviceStateData.lAxisRz;
                    lSlider = MainWindow.m_device.DeviceStateData.Slider;
                }
                // ACP modes: 0 = disabled, 1 = 3 positions, 2 = 4 positions,
                // 3 = analog 3 positions, 4 = analog 4 positions
                if (1 == MainWindow.m_device.Sdk.ACP)//3pos
                {
                    // Sliders are written only on change; 65535 minus the axis inverts it so a
                    // released paddle reads at one end of the slider.
                    if (sldAnalogPaddleLeft.Value != 65535 - lY)
                    {
                        sldAnalogPaddleLeft.Value = 65535 - lY;
                        sldAnalogPaddleLeft.Maximum = 65535;
                    }
                    if (sldAnalogPaddleRight.Value != 65535 - lY)
                    {
                        sldAnalogPaddleRight.Value = 65535 - lY;
                        sldAnalogPaddleRight.Maximum = 65535;
                    }
                }
                if (2 == MainWindow.m_device.Sdk.ACP)//4pos
                {
                    if (sldAnalogPaddleLeft.Value != 65535 - lY)
                    {
                        sldAnalogPaddleLeft.Value = 65535 - lY;
                        sldAnalogPaddleLeft.Maximum = 65535;
                    }
                    // In 4-position mode the right paddle reads the 0..255 Slider value instead,
                    // so its maximum becomes 255.
                    if (sldAnalogPaddleRight.Value != 255 - lSlider)
                    {
                        sldAnalogPaddleRight.Value = 255 - lSlider;
                        sldAnalogPaddleRight.Maximum = 255;
                    }
                }
                // In analog 3-position mode the left paddle follows Rz and the right follows Z,
                // both inverted, unless combined pedals are enabled.
                if (3 == MainWindow.m_device.Sdk.ACP)
                {
                    if(!MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
                    {
                        if (sldAnalogPaddleLeft.Value != 65535 - lRz)
                        {
                            sldAnalogPaddleLeft.Value = 65535 - lRz;
                            sldAnalogPaddleLeft.Maximum = 65535;
                        }
                        if (sldAnalogPaddleRight.Value != 65535 - lAxisZ)
                        {
                            sldAnalogPaddleRight.Value = 65535 - lAxisZ;
                            sldAnalogPaddleRight.Maximum = 65535;
                        }
                    }
                    else
                    {
                        // With combined pedals the left value is Rz uninverted and both sliders
                        // cap at 32745; WPF coerces the slider value into its minimum/maximum
                        // range.
                        if (sldAnalogPaddleLeft.Value != lRz)
                        {
                            sldAnalogPaddleLeft.Value = lRz;
                            sldAnalogPaddleLeft.Maximum = 32745;
                        }
                        if (sldAnalogPaddleRight.Value != 65535 - lAxisZ)
                        {
                            sldAnalogPaddleRight.Value = 65535 - lAxisZ;
                            sldAnalogPaddleRight.Maximum = 32745;
                        }
                    }
                }
                // In analog 4-position mode Rx and Ry are treated as 0..255 values split at 128: 0
                // maps to 127, 127 to 0, 128 to 254 and 255 to 127.
                if (4 == MainWindow.m_device.Sdk.ACP)
                {
                    //LEFT-Value-Correction, reduced by 127
                    if (sldAnalogPaddleLeft.Value != 255 - lxaier)
                    {
                        if (MainWindow.m_device.DeviceStateData.lAxisRx < 128)
                        {
                            sldAnalogPaddleLeft.Value = 127 - lxaier;
                        }
                        else
                        {
                            sldAnalogPaddleLeft.Value = 255 - lxaier + 127;
                        }
                            sldAnalogPaddleLeft.Maximum = 255;
                    }

                    //RIGHT-Value-Correction, reduced by 127
                    if (sldAnalogPaddleRight.Value != 255 - lyaier)
                    {
                        if (MainWindow.m_device.DeviceStateData.lAxisRy < 128)
                        {
                            sldAnalogPaddleRight.Value = 127 - lyaier;
                        }
                        else
                        {
                            sldAnalogPaddleRight.Value = 255 - lyaier + 127;
                        }
                        sldAnalogPaddleRight.Maximum = 255;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the analog joystick as one highlighted segment: the axes are converted to a
        /// centred Cartesian point, then to polar form, and the radius selects the centre, inner
        /// ring or outer ring while the angle selects the segment.
        /// </summary>
        private void UpdateGuiJoystickCartesian()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // Rims without a joystick get every canvas child hidden, including the grid.
            if (MainWindow.m_device.Sdk.HasWheelRimAnalogJoystick == false)
            {
                // hide all joystick circles
                foreach (Visual visual in canvas.GetChildren(true))
                { visual.SetValue(Canvas.VisibilityProperty, Visibility.Hidden); }
                return;
            }

            // Rx is read as 0..255 with 0 as centre: 1..127 map to xPos 127..1 and 128..255 map to
            // 254..127. For example Rx = 64 gives xPos 64 (X = -63) and Rx = 200 gives 182 (X =
            // 55).
            if (MainWindow.m_device.DeviceStateDataPrev.lAxisRx != MainWindow.m_device.DeviceStateData.lAxisRx)
            {
                // x - axis
                if (MainWindow.m_device.DeviceStateData.lAxisRx == 0)
                    xPos = 127;
                else if ((MainWindow.m_device.DeviceStateData.lAxisRx > 0) && (MainWindow.m_device.DeviceStateData.lAxisRx < 128))
                    xPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRx + 127);
                else if (MainWindow.m_device.DeviceStateData.lAxisRx >= 128)
                    xPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRx - 127);

                // The previous value is stored here, so an unchanged axis keeps its last xPos in
                // the field.
                MainWindow.m_device.DeviceStateDataPrev.lAxisRx = MainWindow.m_device.DeviceStateData.lAxisRx;
            }

            // The Y axis uses the same mapping as X, with its own previous-state entry.
            if (MainWindow.m_device.DeviceStateDataPrev.lAxisRy != MainWindow.m_device.DeviceStateData.lAxisRy)
            {
                // y - axis
                if (MainWindow.m_device.DeviceStateData.lAxisRy == 0)
                    yPos = 127;
                else if ((MainWindow.m_device.DeviceStateData.lAxisRy > 0) && (MainWindow.m_device.DeviceStateData.lAxisRy < 128))
                    yPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRy + 127);
                else if (MainWindow.m_device.DeviceStateData.lAxisRy >= 128)
                    yPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRy - 127);

                MainWindow.m_device.DeviceStateDataPrev.lAxisRy = MainWindow.m_device.DeviceStateData.lAxisRy;
            }

            // process data with given x-, y- values
            CartesianCoord lCartesianCoordinate = new CartesianCoord
            {
                X = xPos - 127,
                Y = yPos - 127
            };

            // convert Cartesian coordinate to polar
            PolarCoord lPolarCoordinate = lCartesianCoordinate.ToPolarCoord();

            // hide all gui-elements
            foreach (Visual visual in canvas.GetChildren(true))
            { visual.SetValue(Canvas.VisibilityProperty, Visibility.Hidden); }

            // set Grid as default
            pthGrid.Visibility = Visibility.Visible;

            // A radius exactly equal to CENTER or CIRCLE1 matches no branch below, leaving only
            // the grid visible.
            if (lPolarCoordinate.Radius < CIRCLES.CENTER)
            {
                pth001.Visibility = Visibility.Visible; // Center
                return;
            }
            // Each segment is an open angle interval with the upper bound first; more than one can
            // light if the intervals overlap.
            if (lPolarCoordinate.Radius > CIRCLES.CENTER && lPolarCoordinate.Radius < CIRCLES.CIRCLE1)
            {
                // Circle 1
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT01[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT01[1])
                    pth101.Visibility = Visibility.Visible; // North-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT02[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT02[1])
                    pth102.Visibility = Visibility.Visible; // North
                // This segment uses or because its interval wraps past the end of the angle range.
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT03[0] || lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT03[1])
                    pth103.Visibility = Visibility.Visible; // North-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT04[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT04[1])
                    pth104.Visibility = Visibility.Visible; // West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT05[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT05[1])
                    pth105.Visibility = Visibility.Visible; // South-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT06[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT06[1])
                    pth106.Visibility = Visibility.Visible; // South
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT07[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT07[1])
                    pth107.Visibility = Visibility.Visible; // South-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE1.SEGMENT08[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE1.SEGMENT08[1])
                    pth108.Visibility = Visibility.Visible; // East
                return;
            }

            // Outer ring: sixteen segments, with the wrapping interval at segment 05.
            if (lPolarCoordinate.Radius > CIRCLES.CIRCLE1)
            {
                // Circle 2
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT01[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT01[1])
                    pth201.Visibility = Visibility.Visible; // North-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT02[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT02[1])
                    pth202.Visibility = Visibility.Visible; // North-East-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT03[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT03[1])
                    pth203.Visibility = Visibility.Visible; // North
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT04[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT04[1])
                    pth204.Visibility = Visibility.Visible; // North-North-West
                // Like SEGMENT03 on the inner ring, this interval wraps, hence the or.
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT05[0] || lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT05[1])
                    pth205.Visibility = Visibility.Visible; // North-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT06[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT06[1])
                    pth206.Visibility = Visibility.Visible; // West-North-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT07[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT07[1])
                    pth207.Visibility = Visibility.Visible; // West-South-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT08[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT08[1])
                    pth208.Visibility = Visibility.Visible; // South-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT09[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT09[1])
                    pth209.Visibility = Visibility.Visible; // South-South-West
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT10[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT10[1])
                    pth210.Visibility = Visibility.Visible; // South
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT11[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT11[1])
                    pth211.Visibility = Visibility.Visible; // South-South-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT12[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT12[1])
                    pth212.Visibility = Visibility.Visible; // South-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT13[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT13[1])
                    pth213.Visibility = Visibility.Visible; // East-South-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT14[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT14[1])
                    pth214.Visibility = Visibility.Visible; // East-North-East
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT15[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT15[1])
                    pth215.Visibility = Visibility.Visible;
                if (lPolarCoordinate.Angle < SEGMENTS_CIRCLE2.SEGMENT16[0] && lPolarCoordinate.Angle > SEGMENTS_CIRCLE2.SEGMENT16[1])
                    pth216.Visibility = Visibility.Visible; // North-North-East
            }
        }

        /// <summary>
        /// Sets the text style of the first two rotaries' indicators by device family and chooses
        /// the sliders' font size for the MPS mode.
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
            }
            // In pulse mode sliders start at font size 4; a press raises one to 12 and its timer
            // drops it back to 4 after one second.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
            {
                sldRot1.FontSize = 4d;
                sldRot2.FontSize = 4d;
                sldRot3.FontSize = 4d;
                sldRot4.FontSize = 4d;
            }
            else
            {
                sldRot1.FontSize = 12d;
                sldRot2.FontSize = 12d;
                sldRot3.FontSize = 12d;
                sldRot4.FontSize = 12d;
            }
        }

        /// <summary>
        /// Awaiting this keeps an auto/encoder indicator visible for 250 ms without blocking the
        /// dispatcher thread.
        /// </summary>
        private async System.Threading.Tasks.Task HideDelay()
        {
            await System.Threading.Tasks.Task.Delay(250);
        }

        /// <summary>
        /// async void so UpdateGui can fire it without awaiting; the first call after a reset only
        /// hides the indicators, later calls show them for the pressed direction and hide both
        /// after HideDelay.
        /// </summary>
        private async void UpdateGuiMps1AutoEnc()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                // The guard flag is cleared by UpdateGuiMps1ConstPulse, so switching back from a
                // constant or pulse mode starts with hidden indicators.
                if (AutoEncSet1 == false)
                {
                    txtRot1Right.Visibility = Visibility.Hidden;
                    txtRot1Left.Visibility = Visibility.Hidden;
                    AutoEncSet1 = true;
                }
                else
                {
                    // Buttons 37 and 36 are this rotary's left and right steps; the margin places
                    // the text at that button's position.
                    txtRot1Left.Visibility = (MainWindow.m_device?.DeviceStateData.buttonState[37] == true) ? Visibility.Visible : Visibility.Hidden;
                    txtRot1Left.Margin = ButtonPositionGet(37);

                    txtRot1Right.Visibility = (MainWindow.m_device?.DeviceStateData.buttonState[36] == true) ? Visibility.Visible : Visibility.Hidden;
                    txtRot1Right.Margin = ButtonPositionGet(36);

                    // After the await the method resumes on the dispatcher, so both indicators are
                    // hidden there even if a newer update has shown them in the meantime.
                    if (txtRot1Left.Visibility == Visibility.Visible || txtRot1Right.Visibility == Visibility.Visible)
                    {
                        // Overlapping calls each schedule their own hide, so the indicator stays
                        // visible at most 250 ms after the latest press.
                        await HideDelay();
                        txtRot1Right.Visibility = Visibility.Hidden;
                        txtRot1Left.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as rotary 1, using buttons 49 and 48 and AutoEncSet2.
        /// </summary>
        private async void UpdateGuiMps2AutoEnc()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                if (AutoEncSet2 == false)
                {
                    txtRot2Right.Visibility = Visibility.Hidden;
                    txtRot2Left.Visibility = Visibility.Hidden;
                    AutoEncSet2 = true;
                }
                else
                {
                    txtRot2Left.Visibility = (MainWindow.m_device?.DeviceStateData.buttonState[49] == true) ? Visibility.Visible : Visibility.Hidden;
                    txtRot2Left.Margin = ButtonPositionGet(49);

                    txtRot2Right.Visibility = (MainWindow.m_device?.DeviceStateData.buttonState[48] == true) ? Visibility.Visible : Visibility.Hidden;
                    txtRot2Right.Margin = ButtonPositionGet(48);
                    if (txtRot2Left.Visibility == Visibility.Visible || txtRot2Right.Visibility == Visibility.Visible)
                    {
                        await HideDelay();
                        txtRot2Right.Visibility = Visibility.Hidden;
                        txtRot2Left.Visibility = Visibility.Hidden;
                    }

                }
            }

        }
        /// <summary>
        /// Same pattern as rotary 1, except the button pair depends on the module type.
        /// </summary>
        private async void UpdateGuiMps3AutoEnc()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                if (AutoEncSet3 == false)
                {
                    txtRot3Right.Visibility = Visibility.Hidden;
                    txtRot3Left.Visibility = Visibility.Hidden;
                    AutoEncSet3 = true;
                }
                else
                {
                    // Default pair 64/65; PBMR modules use 60/61, matching the shifted range in
                    // UpdateGuiMps3ConstPulse.
                    int first, second;
                    first = 64;
                    second = 65;

                    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                    {
                        first = 60;
                        second = 61;
                    }

                    txtRot3Left.Visibility = (MainWindow.m_device?.DeviceStateData.buttonState[second] == true) ? Visibility.Visible : Visibility.Hidden;
                    txtRot3Left.Margin = ButtonPositionGet(second);

                    txtRot3Right.Visibility = (MainWindow.m_device?.DeviceStateData.buttonState[first] == true) ? Visibility.Visible : Visibility.Hidden;
                    txtRot3Right.Margin = ButtonPositionGet(first);
                    if (txtRot3Left.Visibility == Visibility.Visible || txtRot3Right.Visibility == Visibility.Visible)
                    {
                        await HideDelay();
                        txtRot3Right.Visibility = Visibility.Hidden;
                        txtRot3Left.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Converts rotary 1's position buttons 36..47 into slider positions and, in pulse mode,
        /// highlights the slider for one second.
        /// </summary>
        private void UpdateGuiMps1ConstPulse()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                // Clears the auto/encoder guard so a later auto/encoder update starts by hiding
                // the indicators.
                AutoEncSet1 = false;
                txtRot1Left.Visibility = Visibility.Hidden;
                txtRot1Right.Visibility = Visibility.Hidden;

                // Each of the twelve positions has its own button; if more than one reads pressed,
                // the last one in the loop sets the slider.
                for (int i = 36; i <= 47; i++)
                {
                    if (MainWindow.m_device?.DeviceStateData.buttonState[i] == true)
                    {
                        // Button 36 is position 1 and button 47 is position 12.
                        int value = i - 35;
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            sldRot1.Minimum = 0;
                            sldRot1.Maximum = 11;
                            // With the button module the scale is 0..11, so position 12 wraps to
                            // 0: button 47 gives 0, button 36 gives 1.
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
                        // Stop then Start restarts the one-second interval, so rapid presses keep
                        // the larger font until one second after the last.
                        if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                        {
                            sldRot1.FontSize = 12;
                            m_TimerMpsPulse[0].Stop();
                            m_TimerMpsPulse[0].Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as rotary 1 for buttons 48..59, with button 48 as position 1 and timer 1.
        /// </summary>
        private void UpdateGuiMps2ConstPulse()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                AutoEncSet2 = false;
                txtRot2Left.Visibility = Visibility.Hidden;
                txtRot2Right.Visibility = Visibility.Hidden;
                for (int i = 48; i <= 59; i++)
                {
                    if (MainWindow.m_device?.DeviceStateData.buttonState[i] == true)
                    {
                        int lvalue = i - 47;
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            sldRot2.Minimum = 0;
                            sldRot2.Maximum = 11;
                            if (lvalue == 12)
                            {
                                lvalue = 0;
                            }
                            sldRot2.Value = lvalue;
                        }
                        else
                        {
                            sldRot2.Minimum = 1;
                            sldRot2.Maximum = 12;
                            sldRot2.Value = lvalue;
                        }
                        if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                        {
                            sldRot2.FontSize = 12;
                            m_TimerMpsPulse[1].Stop();
                            m_TimerMpsPulse[1].Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as rotary 1, but the twelve buttons are 64..75, or 60..71 on a PBMR module, and
        /// timer 2 is used.
        /// </summary>
        private void UpdateGuiMps3ConstPulse()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                AutoEncSet3 = false;
                txtRot3Left.Visibility = Visibility.Hidden;
                txtRot3Right.Visibility = Visibility.Hidden;

                // start and end always span twelve buttons so the position formula below yields
                // 1..12.
                int start, end;
                start = 64;
                end = 75;

                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                {
                    start = 60;
                    end = 71;
                }

                for (int i = start; i <= end; i++)
                {
                    if (MainWindow.m_device?.DeviceStateData.buttonState[i] == true)
                    {
                        // start - 1 is subtracted so the first button is position 1: with start
                        // 64, button 64 gives 1 and 75 gives 12.
                        int lvalue = i - (start - 1);
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            sldRot3.Minimum = 0;
                            sldRot3.Maximum = 11;
                            if (lvalue == 12)
                            {
                                lvalue = 0;
                            }
                            sldRot3.Value = lvalue;
                        }
                        else
                        {
                            sldRot3.Minimum = 1;
                            sldRot3.Maximum = 12;
                            sldRot3.Value = lvalue;
                        }
                        if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                        {
                            sldRot3.FontSize = 12;
                            m_TimerMpsPulse[2].Stop();
                            m_TimerMpsPulse[2].Start();
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Returns the margin that places a highlight or indicator for a button index on the
        /// current rim's picture, delegating to the FSUtilCpl layout for the rim type; some layouts
        /// also take the paddle module flag and module type.
        /// </summary>
        private System.Windows.Thickness ButtonPositionGet(int index)
        {
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORM_ESportV2_Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRPORSCHEGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRRSGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHXGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionRP1XGet(index);
            }
            // CSLRP1PS4 layouts follow the same variant setting mapping as ApplyLogoStyle, so logo
            // and button positions agree.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                (Properties.Settings.Default.Variant_CSLRP1 == 0 || Properties.Settings.Default.Variant_CSLRP1 == 1))
            {
                return FSUtilCpl.ButtonPositionCSLRP1V2Get(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                Properties.Settings.Default.Variant_CSLRP1 == 2)
            {
                return FSUtilCpl.ButtonPositionCSLRBMWGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                Properties.Settings.Default.Variant_CSLRP1 == 3)
            {
                return FSUtilCpl.ButtonPositionRP1PS4Get(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType || WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRMCLGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRWRCGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWGTGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPHubGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRUHGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBMWGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBENTGet(index);
            }

            // Unknown rim types, and CSLRP1PS4 with any other variant value, put elements at the
            // canvas origin.
            return new System.Windows.Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Shared click handler for all test and calibration buttons; it dispatches on the sender's
        /// Name, so a button renamed in XAML silently stops doing anything here.
        /// </summary>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button lButton = (System.Windows.Controls.Button)sender;
            var _buttonName = lButton.Name;
            // Names not listed fall through the switch without any action.
            switch (_buttonName)
                {
                    // led test 7 segment
                    case "btnTest7Segment":
                        // test and reset rim led seven segment
                        FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                        break;
                    // led test oled
                    case "btnTestOLed":
                        // check which module is available (base or rim) and reset the module
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                            FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                        else
                            FSUtilCpl.TestOled(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.SteeringWheelType);
                        break;
                    // test rev led
                    case "btnTestRimRevLEDs":
                        if (MainWindow.m_device.Sdk.HasWheelRimRevLeds && MainWindow.m_device.Sdk.HasWheelRimLedFlag)
                        {
                            FSUtilCpl.TestCmdLedFlagLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase, MainWindow.m_device.Sdk.InterfaceCmdWheelLedFlags);
                        }
                        else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                        {
                            FSUtilCpl.TestBMELeds(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedFlags);
                        }
                        else
                        {
                            FSUtilCpl.TestCmdLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        }
                        break;
                    case "btnTestRimButtonLED":
                        // rim button leds test
                        FSUtilCpl.TestButtonLeds(MainWindow.m_device.Sdk.InterfaceCmdWheelLedButtons);
                        break;
                    // test all rev leds with stripe format
                    case "btnTestRimRevStripe":
                        // test rim rev stripe led
                        FSUtilCpl.TestCmdLedStripeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        break;
                    // test rim base rev led
                    case "btnTestBaseRevLEDs":
                        // test rim base rev led
                        FSUtilCpl.TestCmdBaseLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        break;
                    // test rim base feedback
                    case "btnTestFFB":
                        // test feedback command
                        FSUtilCpl.TestCmdForceFeedbackSend(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.InterfaceCmdWheelForceFeedback);
                        break;
                    // test rim base rumble
                    case "btnTestRumbleWheel":
                        FSUtilCpl.TestCmdVibrationSend(MainWindow.m_device.Sdk.InterfaceCmdWheelMotor);
                        break;
                    //Steering Wheel auto center calibration
                    case "btnWheelCenterCal":
                        // A second click while the popup is open does nothing.
                        if (CenterCalibrationVisisble)
                            break;

                        // Device controls are disabled while the calibration popup is shown and
                        // re-enabled by the OK button.
                        MainWindow.m_device.Sdk.IsControlsEnabled = false;

                        // show calibration info
                        ppuCenterCal.Visibility = Visibility.Visible;
                        CenterCalibrationVisisble = true;
                        break;
                    // The calibration command is sent first, before the visibility check, so an OK
                    // click always sends it.
                    case "btnCenterCalOk":
                        FSUtilCpl.WheelCenterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);
                        if (!CenterCalibrationVisisble)
                            break;

                        MainWindow.m_device.Sdk.IsControlsEnabled = true;

                        // hide calibration info
                        ppuCenterCal.Visibility = Visibility.Collapsed;
                        CenterCalibrationVisisble = false;
                        break;
                    case "btnDefaultRgbLedColor":
                        FSUtilCpl.ButtonLedsFactoryDefaultSet(MainWindow.m_device.Sdk.InterfaceCmdWheelLedButtons);
                        break;
                }

        }

        /// <summary>
        /// Adds a highlight ellipse for a pressed button, named "ellipse" plus the index and
        /// registered in the canvas name scope so PrivateGuiButtonHighlightDelete can find it by
        /// index.
        /// </summary>
        private void PrivateGuiButtonHighlightCreate(int index)
        {
            // The index alone names the element, so only one highlight per index can exist;
            // mirrored UH buttons use index + 94 to stay distinct.
            string lEllipseName = "ellipse" + index.ToString();
            Ellipse lEllipse = new Ellipse();

            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                lEllipse.Style = (Style)this.FindResource("PodiumSWButtonHighlightStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                lEllipse.Style = (Style)this.FindResource("ClubSportSWButtonHighlightStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                lEllipse.Style = (Style)this.FindResource("CSLSWButtonHighlightStyle");
            }

            // The PSWBENT button 27 gets a larger ring, and PSWBMW rims a thinner stroke than
            // their family style.
            if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT && index == 27)
            {
                lEllipse.Height = 135d;
                lEllipse.Width = 135d;
                lEllipse.StrokeThickness = 12d;
            }
            else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW)
            {
                lEllipse.StrokeThickness = 4d;
            }

            // Without a matching family flag the ellipse keeps default styling but is still placed
            // and added.
            lEllipse.Margin = ButtonPositionGet(index);
            lEllipse.Name = lEllipseName;

            // RegisterName throws when the name is already registered, so a second create for a
            // held button is logged and the duplicate is not added.
            try
            {
                cnvButtonContainer.RegisterName(lEllipseName, lEllipse);
                cnvButtonContainer.Children.Add(lEllipse);
            }
            catch (Exception ex)
            {
                UtilLogger.Log("pageRim::PrivateGuiButtonHighlightCreate failed! " + ex.ToString());
            }
        }

        /// <summary>
        /// Removes the highlight for an index by its registered name; nothing happens when none
        /// exists, so release events for never-highlighted buttons are harmless.
        /// </summary>
        private void PrivateGuiButtonHighlightDelete(int index)
        {
            string lEllipseName = "ellipse" + index.ToString();
            // Removing the child and unregistering the name must go together, or a later create
            // for this index would fail to register.
            if (cnvButtonContainer.FindName(lEllipseName) != null)
            {
                cnvButtonContainer.Children.Remove((Ellipse)cnvButtonContainer.FindName(lEllipseName));
                cnvButtonContainer.UnregisterName(lEllipseName);
            }
        }

        /// <summary>
        /// Creates a direction arrow named "txtArrow" plus the index; callers pass either a button
        /// index or a hat direction offset by 80 or 87.
        /// </summary>
        private void PrivateGuiDirArrowIconCreate(int direction, int index)
        {
            string lTextBlockName = "txtArrow" + index.ToString();

            // remove text element
            PrivateGuiDirArrowIconRemove(index);

            // Removing any existing arrow first keeps RegisterName from failing for a repeated
            // create.
            TextBlock lTextBlock = new TextBlock();
            lTextBlock.Name = lTextBlockName;
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                lTextBlock.Style = (Style)this.FindResource("PodiumSWDpadDirHighlightStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                lTextBlock.Style = (Style)this.FindResource("CluSportSWDpadDirHighlightStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                lTextBlock.Style = (Style)this.FindResource("CSLSWDpadDirHighlightStyle");
            }
            // The arrow glyph and its rotation both come from FSUtilCpl for the direction code.
            lTextBlock.Text = FSUtilCpl.GuiDPadIconGet(direction);
            lTextBlock.Margin = ButtonPositionGet(index);

            // A rotation of 0 leaves the text block without a render transform.
            int lRotation = FSUtilCpl.GuiArrowRotateTransformGet(direction);
            if (0 != lRotation)
            {
                RotateTransform lRotationTransform = new RotateTransform(lRotation);
                lTextBlock.RenderTransformOrigin = new Point(0.5, 0.5);
                lTextBlock.RenderTransform = lRotationTransform;
            }

            // Registering the name is what lets PrivateGuiDirArrowIconRemove find the element
            // later.
            cnvButtonContainer.RegisterName(lTextBlockName, lTextBlock);
            cnvButtonContainer.Children.Add(lTextBlock);
        }

        /// <summary>
        /// Counterpart of the create: looks the arrow up by name, removes it and frees the name;
        /// missing arrows are ignored.
        /// </summary>
        private void PrivateGuiDirArrowIconRemove(int index)
        {
            string lTextBlockName = "txtArrow" + index.ToString();
            if (cnvButtonContainer.FindName(lTextBlockName) != null)
            {
                cnvButtonContainer.Children.Remove((TextBlock)cnvButtonContainer.FindName(lTextBlockName));
                cnvButtonContainer.UnregisterName(lTextBlockName);
            }
        }

        /// <summary>
        /// Refreshes and selects the rim variant list for rims that have variants, pushing the
        /// selected variant's picture to the device and the side panel.
        /// </summary>
        private void PrivateSteeringWheelVariantUpdate()
        {
            if (false == MainWindow.m_device.Sdk.HasSteeringWheelVariant)
            {
                // no rim variants available
                return;
            }

            // Background priority runs after Normal-priority items already queued, such as the
            // state updates from UpdateGui.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.m_device.SteeringWheelVariantUpdate();
                if (MainWindow.m_device.ListSteeringWheelVariant.Count > 0)
                {
                    // select a rim variant
                    int lIndex = MainWindow.m_device.LoadRimVariant();
                    // The index comes from the device's saved choice; the selected item is then
                    // read back as a SteeringWheelVariant.
                    lstSwVariant.SelectedIndex = lIndex;
                    SteeringWheelVariant lSteeringWheelVariant = lstSwVariant.SelectedItem as SteeringWheelVariant;
                    //change rim graphics
                    MainWindow.m_device.PicWheelRim = lSteeringWheelVariant.PicWheelRimVariant;
                    MainWindow.m_device.PicWheelRimRot = lSteeringWheelVariant.PicWheelRimVariant;

                    MainWindow.m_sidepanel.PicWheelRim = lSteeringWheelVariant.PicWheelRimVariant;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Applies a clicked rim variant: copies its picture to the device and side panel, saves
        /// the index, then re-applies the logo.
        /// </summary>
        private void lstSwVariant_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var lResDic = new ResourceDictionary();
            lResDic.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            // The as cast gives null if nothing is selected, and the next line then reads from
            // null.
            SteeringWheelVariant lSteeringWheelVariant = lstSwVariant.SelectedItem as SteeringWheelVariant;
            //change rim graphics
            MainWindow.m_device.PicWheelRim = lSteeringWheelVariant.PicWheelRimVariant;
            MainWindow.m_device.PicWheelRimRot = lSteeringWheelVariant.PicWheelRimVariant;

            MainWindow.m_sidepanel.PicWheelRim = lSteeringWheelVariant.PicWheelRimVariant;

            // Saved before ApplyLogoStyle so the logo reflects the just-chosen variant.
            MainWindow.m_device.SaveRimVariant(lstSwVariant.SelectedIndex);
            ApplyLogoStyle();
        }

        /// <summary>
        /// The two settings toggles act as a tab pair: checking one unchecks the other and disables
        /// itself, so the active tab cannot be unchecked by clicking it again.
        /// </summary>
        private void tgbWheelSettings_Checked(object sender, RoutedEventArgs e)
        {
            // Guards against the handler running before the mouse toggle's field has been set
            // while the page is still loading.
            if (tgbMouseSettings != null)
            {
                tgbMouseSettings.IsChecked = false;
                tgbMouseSettings.IsEnabled = true;
                tgbWheelSettings.IsEnabled = false;
            }
        }

        /// <summary>
        /// Any exception in switching to the mouse tab, including a missing device in
        /// UpdateGuiMouse, is swallowed.
        /// </summary>
        private void tgbMouseSettings_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                tgbWheelSettings.IsChecked = false;
                tgbWheelSettings.IsEnabled = true;
                tgbMouseSettings.IsEnabled = false;
                // Reloads the mapping so the combo boxes show the device's current choices when
                // the tab opens.
                UpdateGuiMouse();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resets the mouse-emulation mapping to defaults through the SDK, then shows the result.
        /// </summary>
        private void btnMouseDefault_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.m_device.Sdk.WheelMouseEmulation.SetDefault();
            UpdateGuiMouse();
            UpdateLayout();
        }

        /// <summary>
        /// Forwards the help link click to the page's subscribers.
        /// </summary>
        private void lnkSwHelp_Click(object sender, RoutedEventArgs e)
        {
            PageHelpLinkClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Configures the three rotary timers with a one-second interval and their index as Tag,
        /// and starts them when the current mode is pulse so sliders fall back to font 4 after one
        /// second.
        /// </summary>
        private void TimerMpsPulseInitialize()
        {
            for (int i = 0; i < 3; i++)
            {
                // Added on each page load; TimerMpsPulseExit removes it on unload so handlers do
                // not pile up.
                m_TimerMpsPulse[i].Tick += TimerMpsPulse_Tick;
                m_TimerMpsPulse[i].Interval = TimeSpan.FromMilliseconds(1000);
                m_TimerMpsPulse[i].Tag = i;

                // Read once at load; a later switch into pulse mode starts timers only when a
                // position press restarts them.
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                {
                    m_TimerMpsPulse[i].Start();
                }
            }
        }

        /// <summary>
        /// Unsubscribes and stops every timer; it is called from Page_Unloaded before the device
        /// check.
        /// </summary>
        private void TimerMpsPulseExit()
        {
            for (int i = 0; i < 3; i++)
            {
                m_TimerMpsPulse[i].Tick -= TimerMpsPulse_Tick;
                m_TimerMpsPulse[i].Stop();
            }
        }

        /// <summary>
        /// Tick handler shared by all rotary timers; it identifies the timer by Tag, stops it so it
        /// fires once per restart, and sets that slider's font back to 4.
        /// </summary>
        private void TimerMpsPulse_Tick(object sender, EventArgs e)
        {
            if (MainWindow.m_device == null || sender == null)
            {
                return;
            }
            // Outside pulse mode the tick returns before stopping the timer.
            if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS != (long)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
            {
                return;
            }
            // The Tag is the index set in TimerMpsPulseInitialize and selects both the timer to
            // stop and the slider to shrink.
            int i = Convert.ToInt32((sender as System.Windows.Threading.DispatcherTimer).Tag);
            // Stopping here makes each Start a one-shot delay; UpdateGuiMps*ConstPulse restarts it
            // on the next press.
            m_TimerMpsPulse[i].Stop();
            if (i == 0)
            {
                this.sldRot1.FontSize = 4;
                return;
            }
            if (1 == i)
            {
                this.sldRot2.FontSize = 4;
                return;
            }
            if (2 == i)
            {
                this.sldRot3.FontSize = 4;
                return;
            }
            if (3 == i)
            {
                this.sldRot4.FontSize = 4;
                return;
            }
        }
    }
}
