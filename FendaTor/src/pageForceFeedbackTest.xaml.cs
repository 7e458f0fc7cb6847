/*
 * Runs force-feedback test effects on the wheel held in the shared MainWindow.m_device and styles
 * the page to match the connected wheel base and rim. Page_Loaded binds the page to the device and
 * subscribes UpdateGui to the device-state event; Page_Unloaded stops effects and removes that
 * subscription, so the two must stay paired. Each state change is queued onto the page dispatcher,
 * where UpdateGuiWheelButtons compares current and previous button states and starts or stops the
 * test effects when button index 5 changes. Styles are chosen from resource keys by wheel base
 * family, rim type and saved rim variant settings, while the toggle buttons set effect flags on
 * ForceFeedbackTest and stop all effects when cleared.
 */
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;
using RaldeVex;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageForceFeedbackTest.xaml
    /// </summary>
    public partial class pageForceFeedbackTest : Page
    {
        /// <summary>
        /// Raised only by lnkSwHelp_Click, which passes its sender and event args on unchanged; the
        /// ?. there means a page with no subscriber simply ignores the link.
        /// </summary>
        public event DelegatePageHelpEventLinkClick PageHelpLinkClick;

        public pageForceFeedbackTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SetDeviceFamilySteeringWheel runs before the refresh, so the family flags and rim type
        /// read by the style methods come from the device after that call, not before it.
        /// </summary>
        public void DeviceSettingsChangedEventhandler()
        {
            ///settings changed for the family steering wheel are propagated here
            MainWindow.m_device.SetDeviceFamilySteeringWheel();

            // RefreshUIElements and UpdateGui only queue work on a dispatcher, so the controls are
            // updated after this method has returned.
            RefreshUIElements();
            UpdateGui();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // With no device the page binds nothing and subscribes to nothing; Page_Unloaded makes
            // the same check, so it never tries to remove a handler that was never added.
            if (null == MainWindow.m_device)
            {
                UtilLogger.Log("pageRim::Page_Loaded MainWindow.m_device == null!");
                return;
            }

            this.DataContext = MainWindow.m_device;
            // Each load adds one handler and Page_Unloaded removes one; if they stop being paired,
            // UpdateGui runs more than once for each state change.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;

            ///set force feedback setting for test purposes
            TgbFFEffect01.IsChecked = true;

            // Queues the list, style and logo refresh; the two calls below run at once, and
            // UpdateGui in turn queues its own button update.
            RefreshUIElements();

            UpdateGuiSteeringWheel();
            UpdateGui();

            // Forces a layout pass so the styles and margins set above are measured before the
            // page is first shown.
            UpdateLayout();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageRim::Page_Unloaded MainWindow.m_device == null!");
                return;
            }

            // Effects are stopped before the handler is removed, so effects started by button 5 or
            // kept by the toggles do not go on playing after the page is gone.
            MainWindow.m_device.Sdk.ForceFeedbackTest.StopEffects();

            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;
            // Clearing DataContext drops the page's bindings to the shared device, so sliders on a
            // page that is no longer shown no longer write to it.
            DataContext = null;
        }

        private void RefreshUIElements()
        {
            // The work runs later on the application dispatcher, so the device and its Sdk are
            // checked again inside the lambda rather than by the caller.
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (MainWindow.m_device == null)
                    {
                        return;
                    }

                    if (MainWindow.m_device.Sdk == null)
                    {
                        return;
                    }

                    // ItemsSource is set first because PrivateSteeringWheelVariantUpdate later
                    // sets SelectedIndex on this same list.
                    lstSwVariant.ItemsSource = MainWindow.m_device.ListSteeringWheelVariant;
                    PrivateSteeringWheelVariantUpdate();
                    // Base family styles come first, then the rim logo, then the shifter label
                    // style; the three read separate device flags, so the order only fixes when
                    // each control changes.
                    ApplyDeviceFamilyStyles();

                    ApplyLogoStyle();
                    UpdateGuiWheelButtonCol01Style();
                }));
        }

        /// <summary>
        /// The checks run in the order podium, club sport, CSL, and the first flag that is true
        /// wins; when none is set, the CSL styles loaded above stay in place. Any exception is
        /// logged and swallowed, which leaves the controls with the styles they already had.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            try
            {
                Style styleSlider = ((Style)Application.Current.Resources["CSLSliderStyle"]);
                Style styleToggleButton = ((Style)Application.Current.Resources["CSLToggleButtonStyle"]);

                if (MainWindow.m_device.isPodiumWheelBase)
                {
                    styleSlider = ((Style)Application.Current.Resources["PodiumSliderStyle"]);
                    styleToggleButton = ((Style)Application.Current.Resources["PodiumToggleButtonStyle"]);
                }
                else if (MainWindow.m_device.isClubSportWheelBase)
                {
                    styleSlider = ((Style)Application.Current.Resources["ClubSportSliderStyle"]);
                    styleToggleButton = ((Style)Application.Current.Resources["ClubSportToggleButtonStyle"]);
                }
                else if (MainWindow.m_device.isCSLWheelBase)
                {
                    // Gives the same two styles as the defaults, so a CSL base and a base with no
                    // family flag look the same.
                    styleSlider = ((Style)Application.Current.Resources["CSLSliderStyle"]);
                    styleToggleButton = ((Style)Application.Current.Resources["CSLToggleButtonStyle"]);
                }

                //set button styles
                sldFFB.Style = styleSlider;
                // One toggle style is shared by the FFB-only toggle and both effect toggles.
                TgbFFBEffect01.Style = styleToggleButton;
                TgbFFEffect01.Style = styleToggleButton;
                TgbFFEffect02.Style = styleToggleButton;

                UpdateLayout();
            }
            catch (Exception ex)
            {
                UtilLogger.Log("pageRim::ApplyDeviceFamilyStyles failed! " + ex.ToString());
            }
        }

        /// <summary>
        /// Module type is checked before rim type, so a PBME or PBMR module selects its own logo
        /// whatever the rim type is. Some rim types are split further by Variant_CSLRP1 or
        /// Variant_CSLRUH in the application settings. Called from RefreshUIElements after its null
        /// checks, and again after a rim variant is picked in the list.
        /// </summary>
        private void ApplyLogoStyle()
        {
            Style styleLogoStyle = (Style)Application.Current.Resources["LogoBMW_Style"];

            if (FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoPBME_Style"];
            }
            else if (FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoPBMR_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoBMW_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSSWBMWV2_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoFormula_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoFormulaV2_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoPorsche_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSSWRS_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoUH_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // A CSUHV2 rim shows one of two logos, chosen by whether the SDK reports it as
                // Xbox compatible.
                if (MainWindow.m_device.Sdk.IsWheelRimXboxCompatible == true)
                {
                    styleLogoStyle = (Style)Application.Current.Resources["LogoCSUHxV2_Style"];
                }
                else
                {
                    styleLogoStyle = (Style)Application.Current.Resources["LogoCSUHV2_Style"];
                }
            }
            else if (FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoUHX_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSL_Rim_XB1_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoMCL_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoMCLV2_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSSWF1EsportsV2_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSLRWRC_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                     (Properties.Settings.Default.Variant_CSLRP1 == 0 || Properties.Settings.Default.Variant_CSLRP1 == 1))
            {
                //Revision 1.1 & 1.2
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSLRP1V2_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRP1 == 2)
            {
                //var BMW M4
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSLRBMW_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRP1 == 3)
            {
                //var McLaren
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSL_Rim_PS4_Style"];
            }
            else if (FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoPHub_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRUH == 0)
            {
                // The two CSLRUH branches split on Variant_CSLRUH == 0 and != 0, so every value of
                // that setting leads to one of these two logos.
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSLUHV2_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRUH != 0)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSLUH_Style"];
            }
            else if (FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoGTDDPRO_SW_Style"];
            }
            else if (FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoGTDDX_SW_Style"];
            }
            else if (FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoBentley_Style"];
            }
            else if (FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoBMW_M4GT3_Style"];
            }
            else if (FS_WHEEL_SWTYPE.CSSWPVGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                styleLogoStyle = (Style)Application.Current.Resources["LogoCSSWPVGT_Style"];
            }

            // A type or variant that matches no branch keeps the LogoBMW_Style set at the top; for
            // example, CSLRP1PS4 with Variant_CSLRP1 = 4 fails all three of its branches and ends
            // here with that default.
            imgLogoWheelRim.Style = styleLogoStyle;
        }

        /// <summary>
        /// Subscribed to DeviceStateChanged and also called directly; all control work goes through
        /// this.Dispatcher.BeginInvoke, so the controls are only touched on the page's dispatcher.
        /// With a rim connected, two items are queued at Normal priority and run in order, buttons
        /// first; without one, only the button update is queued.
        /// </summary>
        private void UpdateGui()
        {
            if (null == MainWindow.m_device)
            {
                return;
            }

            if (null == MainWindow.m_device.Sdk)
            {
                return;
            }

            if (MainWindow.m_device.Sdk.IsWheelRimConnected == true)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiWheelButtons();
                }), System.Windows.Threading.DispatcherPriority.Normal);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiSteeringWheel();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiWheelButtons();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        private void UpdateGuiSteeringWheel()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // UpdateGui queues this only when a rim is connected, but Page_Loaded calls it
            // directly, so it makes the same check itself.
            if (MainWindow.m_device.Sdk.IsWheelRimConnected == false)
            {
                return;
            }

            RaldeVex.Win32.DEVICE_STATE deviceStateData = MainWindow.m_device.DeviceStateData;
        }

        /// <summary>
        /// Picks the shifter label style by steering wheel family, in the order podium, club sport,
        /// CSL; if no flag is set, the label keeps its previous style. FindResource searches the
        /// page's resource chain and throws when a key is missing.
        /// </summary>
        private void UpdateGuiWheelButtonCol01Style()
        {
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                txtShifterDown.Style = (Style)this.FindResource("PodiumTextBlockStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                txtShifterDown.Style = (Style)this.FindResource("ClubSportTextBlockStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                txtShifterDown.Style = (Style)this.FindResource("CSLTextBlockStyle");
            }
        }

        /// <summary>
        /// Each changed button has its stored previous state updated first, so the same change is
        /// handled only once. Indices in the excluded ranges return from the whole method, so
        /// buttons above them are not compared on this call and are handled on a later one.
        /// Example: if buttons 5 and 13 change together, 5 is reached first and handled, then 13
        /// returns.
        /// </summary>
        private void UpdateGuiWheelButtons()
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // The loop bound depends on both rim type and module type, and both buttonState arrays
            // are indexed up to this value minus one.
            int maxButtonIndex = FSUtilCpl.MaxButtonIndexGet(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            txtShifterDown.Visibility = Visibility.Visible;

            // Button 5's marker is shown and placed on every call, using the layout that
            // ButtonPositionGet picks for the current rim.
            txtShifterDown.Margin = ButtonPositionGet(5);

            for (int i = 0; i < maxButtonIndex; i++)
            {
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] != MainWindow.m_device.DeviceStateData.buttonState[i])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[i] = MainWindow.m_device.DeviceStateData.buttonState[i];

                    if ((i >= 12 && i <= 19) ||
                        i == 28 ||
                        i == 29 ||
                        (i >= 36 && i < 60) ||
                        (i >= 64 && i <= 75) ||
                        i > 107)
                        return;
                    else if (i == 5)
                    {
                        // The popup follows the stored state of button 5: shown while the button
                        // is pressed, hidden once it is released.
                        ppuFFBTest.Visibility = (MainWindow.m_device.DeviceStateDataPrev.buttonState[i] == true) ? Visibility.Visible : Visibility.Hidden;

                        //start/stop ffb test
                        if (ppuFFBTest.Visibility == Visibility.Visible &&
                            MainWindow.m_sidepanel.m_MainWindow.IsActive == true)
                        {
                            // Effects play only while button 5 is pressed and the main window is
                            // active; releasing the button, or pressing it while that window is
                            // inactive, runs StopEffects instead.
                            MainWindow.m_device.Sdk.ForceFeedbackTest.PlayEffects();
                        }
                        else
                        {
                            MainWindow.m_device.Sdk.ForceFeedbackTest.StopEffects();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the margin of the given button for the current rim, using the same type and
        /// variant checks as ApplyLogoStyle. Some layouts also depend on whether an advanced paddle
        /// module is present and on the module type.
        /// </summary>
        Thickness ButtonPositionGet(int index)
        {
            if (FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORM_ESportV2_Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRPORSCHEGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRRSGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHXGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionRP1XGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                    (Properties.Settings.Default.Variant_CSLRP1 == 0 || Properties.Settings.Default.Variant_CSLRP1 == 1))
            {
                //Revision 1.1 & 1.2
                return FSUtilCpl.ButtonPositionCSLRP1V2Get(index);
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRP1 == 2)
            {
                //var BMW M4
                return FSUtilCpl.ButtonPositionCSLRBMWGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRP1 == 3)
            {
                //var McLaren
                return FSUtilCpl.ButtonPositionRP1PS4Get(index);
            }
            else if (FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType ||
                     FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Both MCL rim types share one button layout, although ApplyLogoStyle gives them
                // different logos.
                return FSUtilCpl.ButtonPositionCSLRMCLGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRWRCGet(index);
            }
            else if (FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWGTGet(index);
            }
            else if (FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWRESERVEDGet(index);
            }
            else if (FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPHubGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRUH == 0)
            {
                return FSUtilCpl.ButtonPositionCSLRUHV2Get(index);
            }
            else if (FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType &&
                     Properties.Settings.Default.Variant_CSLRUH != 0)
            {
                return FSUtilCpl.ButtonPositionCSLRUHGet(index);
            }
            else if (FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBMWGet(index);
            }
            else if (FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBENTGet(index);
            }
            else if (FS_WHEEL_SWTYPE.CSSWPVGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSSWPVGTGet(index);
            }
            else
            {
                // Rim types with no layout get a zero margin, so the marker sits at the
                // container's top-left corner.
                return new Thickness(0, 0, 0, 0);
            }
        }

        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            // Handler shared by buttons; it acts only when the sender is named btnTestFFB.
            if ((sender as Button).Name == "btnTestFFB")
            {
                FSUtilCpl.TestCmdForceFeedbackSend(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.InterfaceCmdWheelForceFeedback);
                // The test command goes through the wheel's two interface command objects; the
                // button and 2000 are then passed to TimerTempDisableButton.
                FSUtilCpl.TimerTempDisableButton(2000, (sender as Button));
            }
        }

        /// <summary>
        /// Builds the name from the index, so index 3 looks for "txtArrow3"; nothing happens if no
        /// element has that name. The name is unregistered as well as the child removed, so the
        /// same name can be registered again later.
        /// </summary>
        private void PrivateGuiDirArrowIconRemove(int index)
        {
            string txtArrowName = "txtArrow" + index.ToString();
            if (cnvButtonContainer.FindName(txtArrowName) != null)
            {
                cnvButtonContainer.Children.Remove(cnvButtonContainer.FindName(txtArrowName) as TextBlock);
                cnvButtonContainer.UnregisterName(txtArrowName);
            }
        }

        /// <summary>
        /// Returns at once for rims with no variants. Otherwise the work is queued at Background
        /// priority, below the Normal priority used by the button updates, so it runs after any
        /// pending Normal work.
        /// </summary>
        private void PrivateSteeringWheelVariantUpdate()
        {
            if (MainWindow.m_device.Sdk.HasSteeringWheelVariant == false)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.m_device.SteeringWheelVariantUpdate();

                if (MainWindow.m_device.ListSteeringWheelVariant.Count > 0)
                {
                    // LoadRimVariant supplies the saved index, and selecting it restores the
                    // variant chosen in an earlier session.
                    int index = MainWindow.m_device.LoadRimVariant();
                    lstSwVariant.SelectedIndex = index;

                    SteeringWheelVariant swVariant = lstSwVariant.SelectedItem as SteeringWheelVariant;
                    // The variant picture goes to the device's PicWheelRim and PicWheelRimRot and
                    // to the side panel, the same three targets that
                    // lstSwVariant_MouseLeftButtonUp sets.
                    MainWindow.m_device.PicWheelRim = swVariant.PicWheelRimVariant;
                    MainWindow.m_device.PicWheelRimRot = swVariant.PicWheelRimVariant;
                    MainWindow.m_sidepanel.PicWheelRim = swVariant.PicWheelRimVariant;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void lstSwVariant_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ResourceDictionary r = new ResourceDictionary();
            r.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            // A click that leaves nothing selected gives null here and ends the handler, with
            // nothing applied or saved.
            SteeringWheelVariant swVariant = lstSwVariant.SelectedItem as SteeringWheelVariant;
            if (swVariant == null)
            {
                return;
            }

            MainWindow.m_device.PicWheelRim = swVariant.PicWheelRimVariant;
            MainWindow.m_device.PicWheelRimRot = swVariant.PicWheelRimVariant;
            MainWindow.m_sidepanel.PicWheelRim = swVariant.PicWheelRimVariant;

            // The index is saved before ApplyLogoStyle runs, so the logo is chosen after the save.
            MainWindow.m_device.SaveRimVariant(lstSwVariant.SelectedIndex);
            ApplyLogoStyle();
        }

        /// <summary>
        /// The sliders write FFB and FUL through their bindings; letting go of one sends the
        /// tuning menu to the device. A base without tuning menu has no WheelTuningMenu.
        /// </summary>
        private void sldTmParam_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelTuningMenu?.CmdParamSliderChanged.Execute(null);
        }

        private void lnkSwHelp_Click(object sender, RoutedEventArgs e)
        {
            PageHelpLinkClick?.Invoke(sender, e);
        }

        #region FFB settings

        /// <summary>
        /// In this region each Checked handler sets one effect flag on ForceFeedbackTest, and each
        /// Unchecked handler clears it and then stops all effects, not only that one. The next
        /// press of button 5 calls PlayEffects again with the flags still set.
        /// </summary>
        private void TgbFFBEffect01_Checked(object sender, RoutedEventArgs e)
        {
            TgbFFBEffect01.IsChecked = true;
            // Setting IsChecked to the value it already has does not raise Checked again, so this
            // line does not recurse.
            MainWindow.m_device.Sdk.ForceFeedbackTest.FFBOnlyForce = true;
        }

        private void TgbFFBEffect01_Unchecked(object sender, RoutedEventArgs e)
        {
            TgbFFBEffect01.IsChecked = false;
            MainWindow.m_device.Sdk.ForceFeedbackTest.FFBOnlyForce = false;
            MainWindow.m_device.Sdk.ForceFeedbackTest.StopEffects();
        }

        private void TgbFFEffect01_Checked(object sender, RoutedEventArgs e)
        {
            // Also reached from Page_Loaded, which checks this toggle on each load; if it was not
            // already checked, engine vibration is turned on when the page opens.
            TgbFFEffect01.IsChecked = true;
            MainWindow.m_device.Sdk.ForceFeedbackTest.FFEngineVibration = true;
        }

        private void TgbFFEffect01_Unchecked(object sender, RoutedEventArgs e)
        {
            TgbFFEffect01.IsChecked = false;
            MainWindow.m_device.Sdk.ForceFeedbackTest.FFEngineVibration = false;
            // Clearing any single toggle stops every effect that is playing, even while button 5
            // is still held.
            MainWindow.m_device.Sdk.ForceFeedbackTest.StopEffects();
        }

        private void TgbFFEffect02_Checked(object sender, RoutedEventArgs e)
        {
            TgbFFEffect02.IsChecked = true;
            MainWindow.m_device.Sdk.ForceFeedbackTest.FFRoadTexture = true;
        }

        private void TgbFFEffect02_Unchecked(object sender, RoutedEventArgs e)
        {
            TgbFFEffect02.IsChecked = false;
            MainWindow.m_device.Sdk.ForceFeedbackTest.FFRoadTexture = false;
            MainWindow.m_device.Sdk.ForceFeedbackTest.StopEffects();
        }

        #endregion
    }
}
