/*
 * Shows the live state of a connected steering wheel rim on a WPF page and forwards the page's
 * settings and test buttons to the device SDK. Page_Loaded binds the page to MainWindow.m_device
 * and hooks DeviceStateChanged to UpdateGui, which queues the updaters for buttons, hat, toggle
 * switch, thumb encoders, paddles, joystick, rotary switches and wheel angle on the dispatcher.
 * The button, hat, toggle, encoder and joystick updaters compare DeviceStateData with
 * DeviceStateDataPrev and copy the new value over, so each change is drawn once. Overlays on
 * cnvButtonContainer are registered under names built from an index and removed by that name.
 * Page_Unloaded undoes the hooks and stops the pulse timers.
 */
using RaldeVex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageRim.xaml
    /// </summary>
    public partial class pageRim : Page
    {
        /// <summary>
        /// Set while the center calibration popup is open; btnWheelCenterCal opens the popup only
        /// when this is false, and btnCenterCalOk closes it and re-enables the SDK controls only
        /// when this is true.
        /// </summary>
        bool CenterCalibrationVisisble = false;
        /// <summary>
        /// Gates ClearRotaryInputs: while false, the next call hides the rotary 1 to 3 labels and
        /// sets it true. UpdateGui resets it before each auto/encoder pass, so on that path the
        /// labels are hidden every time.
        /// </summary>
        bool AutoEncSet  = false;
        /// <summary>
        /// AutoEncSet1 to AutoEncSet3 are per-rotary first-pass flags. An auto/encoder update that
        /// finds its flag false only hides the labels and sets the flag; later updates show the
        /// turn direction. The const/pulse updates clear them again, so a switch back to
        /// auto/encoder starts with a hide-only pass.
        /// </summary>
        bool AutoEncSet1 = false;
        bool AutoEncSet2 = false;
        bool AutoEncSet3 = false;
        bool AutoEncSet4 = false;
        bool ConstPulseSet = false;

        /// <summary>
        /// Last joystick position drawn by UpdateGuiJoystickCartesian, kept between 1 and 254. 127
        /// is the center, because the drawn point is the position minus 127. Each axis keeps its
        /// old value while its raw reading does not change.
        /// </summary>
        private int xPos = 127;
        private int yPos = 127;
        /// <summary>
        /// One display-reset timer for each of rotary switches 1 to 3, found again through the Tag
        /// that TimerMpsPulseInitialize sets. The const/pulse updaters restart a rotary's timer
        /// whenever that rotary moves in pulse mode.
        /// </summary>
        private DispatcherTimer[] m_TimerMpsPulse = new DispatcherTimer[]
        {
            new DispatcherTimer(),
            new DispatcherTimer(),
            new DispatcherTimer() 
        };
        private DispatcherTimer m_TimerButtonTest = new DispatcherTimer();

        /// <summary>
        /// Raised by lnkSwHelp_Click with the link's own sender and arguments; nothing happens when
        /// no handler is subscribed.
        /// </summary>
        public event DelegatePageHelpEventLinkClick PageHelpLinkClick;

        public pageRim()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the device settings change. It refreshes the device family, then calls
        /// RefreshUIElements, UpdateGui and UpdateGuiMouse; all three only queue their control work
        /// on a dispatcher rather than touching the controls here.
        /// </summary>
        public void DeviceSettingsChangedEventhandler()
        {
            // Update device type, since now only used devices are visible in the ControlPanel
            MainWindow.m_device.SetDeviceFamilySteeringWheel();

            // Update the controls
            RefreshUIElements();
            UpdateGui();
            UpdateGuiMouse();
        }

        /// <summary>
        /// Removes the button highlight ellipse for every index from 0 up to the rim's
        /// MaxButtonIndexGet count. PrivateGuiButtonHighlightDelete does nothing for an index that
        /// has no ellipse, so a call with nothing drawn changes nothing.
        /// </summary>
        public void PageRimDeleteButtonHighlights()
        {
            // Returns without touching the canvas when there is no device or SDK, because the
            // button count is read from the SDK's rim and module types.
            if (MainWindow.m_device == null || MainWindow.m_device.Sdk == null)
                return;
            int countOfButtons = FSUtilCpl.MaxButtonIndexGet(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.SteeringWheelModuleType);

            for (int index = 0; index < countOfButtons; index++)
            {
                PrivateGuiButtonHighlightDelete(index);
            }
        }

        /// <summary>
        /// Wires the page to the current device each time it loads. Page_Unloaded removes the same
        /// handlers, so the two must stay paired; otherwise a reload would add a second
        /// subscription to each event and each timer.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageRim::Page_Loaded MainWindow.m_device == null!");
                return;
            }

            // Binding source for the XAML; Page_Unloaded sets it back to null.
            DataContext = MainWindow.m_device;
            // Each raise of DeviceStateChanged runs UpdateGui, which only queues its control
            // updates, so the event may be raised on any thread.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;

            if (MainWindow.m_device.Sdk.WheelMouseEmulation != null)
            {
                // Add event handler
                MainWindow.m_device.Sdk.WheelMouseEmulation.updateGuiMouse += UpdateGuiMouse;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                // A read of the tuning menu announces itself with an empty property name; the
                // MPS and APM radio buttons then show the read values.
                MainWindow.m_device.Sdk.WheelTuningMenu.PropertyChanged += WheelTuningMenu_PropertyChanged;
            }

            // RefreshUIElements only queues its restyle. UpdateGuiSteeringWheel runs at once, so
            // the wheel icon shows the current angle, and UpdateGui then queues the remaining
            // input views.
            RefreshUIElements();
            UpdateGuiSteeringWheel();
            UpdateGui();

            // Start the timers
            TimerMpsPulseInitialize();

            // Runs a synchronous layout pass over the values set so far. Work queued by the calls
            // above arrives later and is laid out on its own.
            UpdateLayout();            
        }

        /// <summary>
        /// Undoes Page_Loaded. The timers are stopped first, so they stop even when the device is
        /// already gone and the method returns early.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            TimerMpsPulseExit();

            if (MainWindow.m_device == null)
            {
                UtilLogger.Log("pageRim::Page_Unloaded MainWindow.m_device == null!");
                return;
            }

            // After this the page no longer queues UI work on every device state change once it
            // has stopped being shown.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;

            if (MainWindow.m_device.Sdk.WheelMouseEmulation != null)
            {
                // Remove event handler
                MainWindow.m_device.Sdk.WheelMouseEmulation.updateGuiMouse -= UpdateGuiMouse;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                MainWindow.m_device.Sdk.WheelTuningMenu.PropertyChanged -= WheelTuningMenu_PropertyChanged;
            }

            // Drops the bindings to the device, so the page no longer reads from it or writes to
            // it while it is unloaded.
            DataContext = null;
        }

        /// <summary>
        /// Restyles the page for the connected rim. Everything runs in one action queued on the
        /// application dispatcher, so this may be called from any thread. The device and SDK are
        /// checked again when the action runs, because they can change in between.
        /// </summary>
        private void RefreshUIElements()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow.m_device == null)
                    return;

                if (MainWindow.m_device.Sdk == null)
                    return;

                // Ensure Active Section is set to Wheel
                if (!MainWindow.m_device.Sdk.IsWheelRimConnected)
                {
                    // Without a rim, the wheel tab is checked and disabled, which keeps it
                    // selected. The mouse tab is unchecked but stays enabled.
                    tgbWheelSettings.IsChecked = true;
                    tgbWheelSettings.IsEnabled = false;
                    tgbMouseSettings.IsChecked = false;
                    tgbMouseSettings.IsEnabled = true;
                }

                // The variant list is bound before PrivateSteeringWheelVariantUpdate is called.
                // That method queues its refresh and selection at Background priority, so they run
                // after this action has finished.
                lstSwVariant.ItemsSource = MainWindow.m_device.ListSteeringWheelVariant;
                PrivateSteeringWheelVariantUpdate();

                // Order matters only among calls that touch the same controls. UpdateGuiMpsStyle
                // sets the rotary label styles, and UpdateGuiWheelButtonCol01Style then sets
                // rotaries 1 to 3 again with the same family keys.
                ApplyDeviceFamilyStyles();
                ApplyLogoStyle();
                ApplyMouseSchematicStyle();
                UpdateGuiMpsStyle();
                UpdateGuiWheelButtonCol01Style();
                UpdateGuiRadioButtons();

            }), null);
        }

        /// <summary>
        /// Raised on the tuning menu's thread: an empty name after each read, MPS or ACP after a
        /// change of those.
        /// </summary>
        private void WheelTuningMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored. The update is queued because the radio buttons may
            // only be touched on the page's dispatcher thread.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "MPS" || e.PropertyName == "ACP")
            {
                Dispatcher.BeginInvoke(new Action(UpdateGuiRadioButtons));
            }
        }

        /// <summary>
        /// Checks the MPS and APM radio buttons whose CommandParameter is the tuning menu's current
        /// MPS and ACP value. rbtMpsEncAS sends no value and is left as it is.
        /// </summary>
        private void UpdateGuiRadioButtons()
        {
            // Returns early when the device, the SDK or the tuning menu is missing, and the
            // buttons keep their current state.
            if (MainWindow.m_device == null || MainWindow.m_device.Sdk == null || MainWindow.m_device.Sdk.WheelTuningMenu == null)
                return;

            FSWheelTuningMenu tm = MainWindow.m_device.Sdk.WheelTuningMenu;
            // All three MPS groups are checked from the same MPS value, so whichever group the
            // layout shows agrees with the tuning menu.
            FSUtilCpl.RadioButtonsCheck(tm.MPS, rbtMpsAuto, rbtMpsEnc, rbtMpsConst, rbtMpsPulse);
            FSUtilCpl.RadioButtonsCheck(tm.MPS, rbtMpsPulseAS, rbtMpsConstAS, rbtMpsAutoAS);
            FSUtilCpl.RadioButtonsCheck(tm.MPS, rbtMpsPulseASMissingEnc, rbtMpsConstASMissingEnc, rbtMpsAutoASMissingEnc);
            FSUtilCpl.RadioButtonsCheck(tm.ACP, rbtApmCbP, rbtApmCH, rbtApmBt, rbtApmAnA);
        }

        /// <summary>
        /// Chooses one of three style families and applies it to the sliders, radio buttons,
        /// buttons, toggles, tabs and combo boxes of the rim and mouse sections. The CSL keys are
        /// loaded first as the fallback, so a device in no family still gets CSL styles. The Podium
        /// check comes first and ClubSport second, so a device flagged for more than one family
        /// gets the first match.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            try
            {
                // First, get the styles of the rim family CSL
                Style tmpStyleSlider = (Style)Application.Current.Resources["CSLSliderStyle"];
                Style tmpStyleSliderInput = (Style)Application.Current.Resources["CSLSliderInputStyle"];
                Style tmpStyleSliderInputAxis = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                Style tmpStyleRadioButton = (Style)Application.Current.Resources["CSLRadioButtonStyle"];
                Style tmpStyleButton = (Style)Application.Current.Resources["CSLButtonStyle"];
                Style tmpStyleToggleButton = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
                Style tmpStyleTabbButton = (Style)Application.Current.Resources["CSLTabButtonStyle"];
                Style tmpStyleComboboxButton = (Style)Application.Current.Resources["CSLComboBoxStyle"];

                // Change active styles related to the family of rims they belong together
                if (MainWindow.m_device.isPodiumSteeringWheel)
                {
                    tmpStyleSlider = (Style)Application.Current.Resources["PodiumSliderStyle"];
                    tmpStyleSliderInput = (Style)Application.Current.Resources["PodiumSliderInputStyle"];
                    tmpStyleSliderInputAxis = (Style)Application.Current.Resources["PodiumSliderInputFilledHiddenThumbStyle"];
                    tmpStyleRadioButton = (Style)Application.Current.Resources["PodiumRadioButtonStyle"];
                    tmpStyleButton = (Style)Application.Current.Resources["PodiumButtonStyle"];
                    tmpStyleToggleButton = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
                    tmpStyleTabbButton = (Style)Application.Current.Resources["PodiumTabButtonStyle"];
                    tmpStyleComboboxButton = (Style)Application.Current.Resources["PodiumComboBoxStyle"];
                }
                else if (MainWindow.m_device.isClubSportSteeringWheel)
                {
                    tmpStyleSlider = (Style)Application.Current.Resources["ClubSportSliderStyle"];
                    tmpStyleSliderInput = (Style)Application.Current.Resources["ClubSportSliderInputStyle"];
                    tmpStyleSliderInputAxis = (Style)Application.Current.Resources["ClubSportSliderInputFilledHiddenThumbStyle"];
                    tmpStyleRadioButton = (Style)Application.Current.Resources["ClubSportRadioButtonStyle"];
                    tmpStyleButton = (Style)Application.Current.Resources["ClubSportButtonStyle"];
                    tmpStyleToggleButton = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
                    tmpStyleTabbButton = (Style)Application.Current.Resources["ClubSportTabButtonStyle"];
                    tmpStyleComboboxButton = (Style)Application.Current.Resources["ClubSportComboBoxStyle"];
                }
                else if (MainWindow.m_device.isCSLSteeringWheel)
                {
                    // Loads the same keys as the fallback above, so for a CSL device the result
                    // equals the default.
                    tmpStyleSlider = (Style)Application.Current.Resources["CSLSliderStyle"];
                    tmpStyleSliderInput = (Style)Application.Current.Resources["CSLSliderInputStyle"];
                    tmpStyleSliderInputAxis = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                    tmpStyleRadioButton = (Style)Application.Current.Resources["CSLRadioButtonStyle"];
                    tmpStyleButton = (Style)Application.Current.Resources["CSLButtonStyle"];
                    tmpStyleToggleButton = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
                    tmpStyleTabbButton = (Style)Application.Current.Resources["CSLTabButtonStyle"];
                    tmpStyleComboboxButton = (Style)Application.Current.Resources["CSLComboBoxStyle"];
                }

                // Apply the determined styles for the rim section
                tgbMouseSettings.Style = tmpStyleTabbButton;
                tgbWheelSettings.Style = tmpStyleTabbButton;
                // The steering wheel slider and the rotary sliders share the input style. The
                // analog paddles use the filled variant with a hidden thumb, and the settings
                // sliders use the plain family style.
                sldSteeringWheel.Style = tmpStyleSliderInput;
                sldRot1.Style = tmpStyleSliderInput;
                sldRot2.Style = tmpStyleSliderInput;
                sldRot3.Style = tmpStyleSliderInput;
                sldRot4.Style = tmpStyleSliderInput;
                sldAnalogPaddleLeft.Style = tmpStyleSliderInputAxis;
                sldAnalogPaddleRight.Style = tmpStyleSliderInputAxis;
                sldSEN.Style = tmpStyleSlider;
                sldSHO.Style = tmpStyleSlider;
                tgbSettingsSHOAS.Style = tmpStyleToggleButton;
                sldCBP.Style = tmpStyleSlider;
                rbtMpsAuto.Style = tmpStyleRadioButton;
                rbtMpsEnc.Style = tmpStyleRadioButton;
                rbtMpsConst.Style = tmpStyleRadioButton;
                rbtMpsPulse.Style = tmpStyleRadioButton;
                rbtMpsAutoAS.Style = tmpStyleRadioButton;
                rbtMpsEncAS.Style = tmpStyleRadioButton;
                rbtMpsConstAS.Style = tmpStyleRadioButton;
                rbtMpsPulseAS.Style = tmpStyleRadioButton;
                rbtMpsAutoASMissingEnc.Style = tmpStyleRadioButton;
                rbtMpsConstASMissingEnc.Style = tmpStyleRadioButton;
                rbtMpsPulseASMissingEnc.Style = tmpStyleRadioButton;
                rbtApmCbP.Style = tmpStyleRadioButton;
                rbtApmCH.Style = tmpStyleRadioButton;
                rbtApmBt.Style = tmpStyleRadioButton;
                rbtApmAnA.Style = tmpStyleRadioButton;
                btnTest7Segment.Style = tmpStyleButton;
                btnTestRimRevLEDs.Style = tmpStyleButton;
                btnTestRumbleWheel.Style = tmpStyleButton;
                btnWheelCenterCal.Style = tmpStyleButton;
                tgbMouseEmulationOn.Style = tmpStyleToggleButton;
                sldMouseCursorSpeed.Style = tmpStyleSlider;
                cboMouseAxisX.Style = tmpStyleComboboxButton;
                cboMouseAxisY.Style = tmpStyleComboboxButton;
                cboMouseHotkey.Style = tmpStyleComboboxButton;
                cboMouseLeftClick.Style = tmpStyleComboboxButton;
                cboMouseMiddleClick.Style = tmpStyleComboboxButton;
                cboMouseRightClick.Style = tmpStyleComboboxButton;
                cboMouseWheel.Style = tmpStyleComboboxButton;

                // An exception thrown midway, for example from a null MainWindow.m_device, is only
                // logged. Controls already restyled keep the new style, and the rest keep their
                // old one.
                UpdateLayout();
            }
            catch (Exception ex)
            {
                UtilLogger.Log("pageRim::ApplyDeviceFamilyStyles failed! " + ex.ToString());
            }
        }

        /// <summary>
        /// Picks the logo image style from the rim module type and the wheel type. The chain tests
        /// the PBME and PBMR module types before any wheel type, so such a module decides the logo
        /// whatever wheel carries it. A wheel type that is not listed keeps the default style
        /// loaded on the first line. For two wheel types, the stored Variant_CSLRP1 or
        /// Variant_CSLRUH setting chooses among several logos.
        /// </summary>
        private void ApplyLogoStyle()
        {
            // Set standard resource
            Style tmpStyle = (Style)Application.Current.Resources["LogoBMW_Style"];

            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                // PBME
                tmpStyle = (Style)Application.Current.Resources["LogoPBME_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                // PBMR
                tmpStyle = (Style)Application.Current.Resources["LogoPBMR_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel BMW (discontinued model)
                tmpStyle = (Style)Application.Current.Resources["LogoBMW_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel BMW
                tmpStyle = (Style)Application.Current.Resources["LogoCSSWBMWV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel Formula (discontinued model)
                tmpStyle = (Style)Application.Current.Resources["LogoFormula_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel Formula
                tmpStyle = (Style)Application.Current.Resources["LogoFormulaV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel Porsche
                tmpStyle = (Style)Application.Current.Resources["LogoPorsche_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel Rally Standard
                tmpStyle = (Style)Application.Current.Resources["LogoCSSWRS_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // UltimateHub
                tmpStyle = (Style)Application.Current.Resources["LogoUH_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // UltimateHub II
                if (MainWindow.m_device.Sdk.IsWheelRimXboxCompatible)
                {
                    // Use the XBox one logo
                    tmpStyle = (Style)Application.Current.Resources["LogoCSUHxV2_Style"];
                }
                else
                {
                    tmpStyle = (Style)Application.Current.Resources["LogoCSUHV2_Style"];
                }
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // UltimateHub X
                tmpStyle = (Style)Application.Current.Resources["LogoUHX_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // RIM XB1
                tmpStyle = (Style)Application.Current.Resources["LogoCSL_Rim_XB1_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // RIM MCL
                tmpStyle = (Style)Application.Current.Resources["LogoMCL_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // RIM MCL V2
                tmpStyle = (Style)Application.Current.Resources["LogoMCLV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // CSW F1 Esport V2
                tmpStyle = (Style)Application.Current.Resources["LogoCSSWF1EsportsV2_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // RIM WRC
                tmpStyle = (Style)Application.Current.Resources["LogoCSLRWRC_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // RIM P1
                if ((Properties.Settings.Default.Variant_CSLRP1 == 0) || (Properties.Settings.Default.Variant_CSLRP1 == 1))
                {
                    // Variants 0 and 1 share one logo. Any value outside 0 to 3 matches no branch
                    // and keeps the default style.
                    tmpStyle = (Style)Application.Current.Resources["LogoCSLRP1V2_Style"];
                }
                else if (Properties.Settings.Default.Variant_CSLRP1 == 2)
                {
                    tmpStyle = (Style)Application.Current.Resources["LogoCSLRBMW_Style"];
                }
                else if (Properties.Settings.Default.Variant_CSLRP1 == 3)
                {
                    tmpStyle = (Style)Application.Current.Resources["LogoCSL_Rim_PS4_Style"];
                }
            } 
            else if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // PlayStation Hub
                tmpStyle = (Style)Application.Current.Resources["LogoPHub_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Only variant 0 selects the first style; every other stored value, including an
                // out-of-range one, falls to the else branch.
                if (Properties.Settings.Default.Variant_CSLRUH == 0)
                {
                    // UH V2
                    tmpStyle = (Style)Application.Current.Resources["LogoCSLUHV2_Style"];
                }
                else
                {
                    // Ultimate Hub
                    tmpStyle = (Style)Application.Current.Resources["LogoCSLUH_Style"];
                }
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel GT DD PRO
                tmpStyle = (Style)Application.Current.Resources["LogoGTDDPRO_SW_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // GT5 SW X
                tmpStyle = (Style)Application.Current.Resources["LogoGTDDX_SW_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel Bentley
                tmpStyle = (Style)Application.Current.Resources["LogoBentley_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Wheel BMW GT3
                tmpStyle = (Style)Application.Current.Resources["LogoBMW_M4GT3_Style"];
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // CSW Podium V GT
                tmpStyle = (Style)Application.Current.Resources["LogoCSSWPVGT_Style"];
            }

            // Only the image's Style changes; what the logo looks like comes entirely from the
            // chosen resource.
            this.imgLogoWheelRim.Style = tmpStyle;
        }

        /// <summary>
        /// Chooses the mouse emulation schematic image. Unlike ApplyLogoStyle, these are separate
        /// if statements, so every matching test runs and the last one wins. For example, the PBME
        /// module test overrides the CSWRFORMV2 result, and a wheel type tested after it overrides
        /// the module's choice. Types that match no test keep the default style.
        /// </summary>
        private void ApplyMouseSchematicStyle()
        {
            // Set standard resource
            Style tmpStyle = (Style)Application.Current.Resources["Mouse_CSWRFORMV2_Style"];

            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // CSWRFORMV2 picks its schematic by whether the advanced paddle module is fitted.
                // The module and wheel type tests below can still replace that choice.
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CSW_RFORMV2LE21_Style"];
                }
                else
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CSW_RFORMV2_Style"];
                }
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
            {
                // For a PBME module without the paddle module, the hub types CSWRUH, CSWRUHX and
                // CSUHV2 share one schematic, and every other wheel gets the no-paddle one.
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_BME_APM_Style"];
                }
                else
                {
                    if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
                                    || (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
                                    || (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType))
                    {
                        tmpStyle = (Style)Application.Current.Resources["Mouse_BME_UHX_Style"];
                    }
                    else
                    {
                        tmpStyle = (Style)Application.Current.Resources["Mouse_BME_NO_PADDLESM_Style"];
                    }
                }
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                tmpStyle = (Style)Application.Current.Resources["Mouse_Porsche-Wheel_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                tmpStyle = (Style)Application.Current.Resources["Mouse_CSW_BMW_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                tmpStyle = (Style)Application.Current.Resources["Mouse_CSW_Formula_Style"];
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CS_SW_RS_APM_Style"];
                }
                else
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CS_SW_RS_Style"];
                }
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CSWESPORT_V2_APM_Style"];
                }
                else
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CSWESPORT_V2_Style"];
                }
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule)
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CSW_BMW_V2_APM_Style"];
                }
                else
                {
                    tmpStyle = (Style)Application.Current.Resources["Mouse_CSW_BMW_V2_Style"];
                }
            }

            this.imgPicWheelRimMouse.Style = tmpStyle;
        }

        /// <summary>
        /// Copies the mouse emulation model's selected entries into the seven combo boxes. The work
        /// is queued on the dispatcher, and the device and SDK are checked again when it runs.
        /// Nothing is queued when no rim is connected or the SDK has no mouse emulation object.
        /// </summary>
        private void UpdateGuiMouse()
        {
            if (MainWindow.m_device == null)
                return;

            if (MainWindow.m_device.Sdk == null)
                return;

            if (MainWindow.m_device.Sdk.IsWheelRimConnected && MainWindow.m_device.Sdk.WheelMouseEmulation != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainWindow.m_device == null)
                        return;

                    if (MainWindow.m_device.Sdk == null)
                        return;

                    // Get selected button for Hotkey
                    cboMouseHotkey.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedHotkey.Button;

                    // Configure Axes
                    cboMouseAxisX.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedXAxis.Button;
                    cboMouseAxisY.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedYAxis.Button;

                    // Configure Buttons
                    cboMouseLeftClick.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedLeftClick.Button;
                    // Each SelectedValue assignment raises that combo's SelectionChanged handler,
                    // so refreshing this view also runs the model's change commands for the values
                    // just read.
                    cboMouseMiddleClick.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedMiddleClick.Button;
                    cboMouseRightClick.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedRightClick.Button;

                    // Configure Wheel
                    cboMouseWheel.SelectedValue = MainWindow.m_device.Sdk.WheelMouseEmulation.SelectedWheelAxis.Button;

                    UpdateLayout();
                }), DispatcherPriority.Normal, null);
            }
        }

        /// <summary>
        /// Entry point for device state changes. It can be called from any thread, because it only
        /// queues work. With a rim connected, it queues five actions at Normal priority, which run
        /// in the order queued: rotary switches, rotary clearing, joystick, the button-like inputs,
        /// and last the wheel angle. Without a rim, only the button view is queued.
        /// </summary>
        private void UpdateGui()
        {
            if (MainWindow.m_device == null)
                return;

            if (MainWindow.m_device.Sdk == null)
                return;

            // Update Rim section
            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainWindow.m_device == null)
                        return;

                    // MPS auto and encoder modes show the turn direction of rotaries 1 to 4.
                    // AutoEncSet is reset first, so ClearRotaryInputs hides the rotary 1 to 3
                    // labels before the per-rotary updaters redraw them.
                    if ((MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_AUTO)
                     || (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_ENCODER))
                    {
                        AutoEncSet = false;
                        ClearRotaryInputs();
                        UpdateGuiMps1AutoEnc();
                        UpdateGuiMps2AutoEnc();
                        UpdateGuiMps3AutoEnc();
                        UpdateGuiMps4AutoEnc();
                    }
                    // Constant and pulse modes, and a rim whose MPS encoder is reported missing,
                    // show the switch position on the rotary sliders instead. Both branches run in
                    // the same pass when the mode is auto or encoder and the encoder is also
                    // reported missing.
                    if ((MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_CONSTANT) 
                     || (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                     || (MainWindow.m_device.Sdk.IsWheelRimMPSEncMissing))
                    {
                        ClearRotaryInputs();
                        UpdateGuiMps1ConstPulse();
                        UpdateGuiMps2ConstPulse();
                        UpdateGuiMps3ConstPulse();
                    }

                }), DispatcherPriority.Normal, null);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // AutoEncSet is set by the first ClearRotaryInputs call and is reset only
                    // inside the auto/encoder branch, which clears again straight away. So this
                    // call hides the labels only while no earlier call has run.
                    ClearRotaryInputs();
                }), DispatcherPriority.Normal, null);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiJoystickCartesian();
                }), DispatcherPriority.Normal, null);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // UpdateGuiToggleSwitch and UpdateGuiThumbEncoder run before
                    // UpdateGuiWheelButtons and copy their indices into DeviceStateDataPrev. The
                    // button view then sees no change at those indices and draws no highlight over
                    // their arrows.
                    UpdateGuiToggleSwitch();
                    UpdateGuiThumbEncoder();
                    UpdateGuiWheelButtons();
                    UpdateGuiDPad();
                    UpdateGuiPaddles();
                }), DispatcherPriority.Normal, null);

                // SW (Wheel) should apear last, due to the SDL issue
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGuiSteeringWheel();
                }), DispatcherPriority.Normal, null);

                return;
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Without a rim, UpdateGuiWheelButtons creates no highlights, because its
                    // create step checks IsWheelRimConnected. It still removes the highlights of
                    // released buttons.
                    UpdateGuiWheelButtons();
                }), DispatcherPriority.Normal, null);

                return;
            }
        }

        /// <summary>
        /// Hides the left and right labels of rotaries 1 to 3, but not rotary 4, once. It then sets
        /// AutoEncSet, so later calls do nothing until the flag is reset.
        /// </summary>
        private void ClearRotaryInputs()
        {
            // Clear the Rotaries at Startup
            if (MainWindow.m_device == null)
                return;

            if (!AutoEncSet)
            {
                txtRot1Left.Visibility = System.Windows.Visibility.Hidden;
                txtRot1Right.Visibility = System.Windows.Visibility.Hidden;
                txtRot2Left.Visibility = System.Windows.Visibility.Hidden;
                txtRot2Right.Visibility = System.Windows.Visibility.Hidden;
                txtRot3Left.Visibility = System.Windows.Visibility.Hidden;
                txtRot3Right.Visibility = System.Windows.Visibility.Hidden;
                AutoEncSet = true;
            }
        }

        /// <summary>
        /// Moves the steering slider to the X axis and turns the wheel icon to match. When the
        /// slider already holds that value, it does nothing.
        /// </summary>
        private void UpdateGuiSteeringWheel()
        {
            if (MainWindow.m_device == null)
                return;

            if (!MainWindow.m_device.Sdk.IsWheelRimConnected)
                return;

            int lAxisX = MainWindow.m_device.DeviceStateData.lAxisX;

            if (sldSteeringWheel.Value != lAxisX)
            {
                this.sldSteeringWheel.Value = lAxisX;
                // The range starts as WheelBaseMaxRotation but is always overwritten. With a
                // tuning menu it is the menu's SEN passed through
                // UtilDevice.CurrentMaxWheelAngleGet; without one it is the SDK's SEN.
                int wheelAngle = MainWindow.m_device.Sdk.WheelBaseMaxRotation;
                if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
                {
                    wheelAngle = UtilDevice.CurrentMaxWheelAngleGet(MainWindow.m_device.Sdk.WheelBaseType, MainWindow.m_device.Sdk.WheelTuningMenu.SEN);
                }
                else
                {
                    wheelAngle = MainWindow.m_device.Sdk.SEN;
                }
                // wheelAngle / 2 is integer division, so an odd value such as 1081 gives 540.
                // Traced with wheelAngle 900: lAxisX 0 gives 0 - 225 = -225, 65535 gives 450 - 225
                // = 225, and 32768 gives about 0. The text and the icon both use angle * 2, so the
                // shown span is -450° to 450°.
                double angle = (wheelAngle / 2 * lAxisX / 65535.0) - wheelAngle / 4.0f;

                // The cast truncates toward zero, so an angle of -0.4, doubled to -0.8, shows as
                // 0°.
                var angleInt = (int)(angle * 2);
                txtWheelAngle.Text = angleInt.ToString() + "°";
                RotateTransform rotationTransform = new RotateTransform(angle * 2);
                // Rotating about (0.5, 0.5) turns the icon around its own center rather than its
                // top left corner.
                this.imgSteeringWheelIcon.RenderTransformOrigin = new Point(0.5, 0.5);
                this.imgSteeringWheelIcon.RenderTransform = rotationTransform;
            }
        }

        /// <summary>
        /// Gives the shifter, encoder and rotary 1 to 3 overlay labels the text style of the
        /// device's family. A device in none of the three families leaves the labels' styles as
        /// they were.
        /// </summary>
        private void UpdateGuiWheelButtonCol01Style()
        {
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                // Podium Family
                txtShifterUp.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtShifterDown.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtEncoderLeft.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtEncoderLeft2.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtEncoderRight.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtEncoderRight2.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot1Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot1Right.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot2Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot2Right.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot3Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot3Right.Style = (Style)FindResource("PodiumTextBlockStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                // ClubSport Family
                txtShifterUp.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtShifterDown.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtEncoderLeft.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtEncoderLeft2.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtEncoderRight.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtEncoderRight2.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot1Left.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot1Right.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot2Left.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot2Right.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot3Left.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot3Right.Style = (Style)FindResource("ClubSportTextBlockStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                // CSL Family
                txtShifterUp.Style = (Style)FindResource("CSLTextBlockStyle");
                txtShifterDown.Style = (Style)FindResource("CSLTextBlockStyle");
                txtEncoderLeft.Style = (Style)FindResource("CSLTextBlockStyle");
                txtEncoderLeft2.Style = (Style)FindResource("CSLTextBlockStyle");
                txtEncoderRight.Style = (Style)FindResource("CSLTextBlockStyle");
                txtEncoderRight2.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot1Left.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot1Right.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot2Left.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot2Right.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot3Left.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot3Right.Style = (Style)FindResource("CSLTextBlockStyle");
            }
        }

        /// <summary>
        /// Walks the button indices from 0 up to the rim's MaxButtonIndexGet count and acts only
        /// where the current state differs from DeviceStateDataPrev. Shifter and encoder indices
        /// show and move fixed labels. D-pad indices draw arrows. Every other index adds or removes
        /// a highlight ellipse at that index's position.
        /// </summary>
        private void UpdateGuiWheelButtons()
        {
            if (MainWindow.m_device == null)
                return;

            int countOfButtons = FSUtilCpl.MaxButtonIndexGet(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.SteeringWheelModuleType);

            for (int buttonIndex = 0; buttonIndex < countOfButtons; buttonIndex++)
            {
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] != MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                {
                    // The new state is copied before any early exit, so even an index that returns
                    // below is marked as seen and is not reported again until it changes.
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] = MainWindow.m_device.DeviceStateData.buttonState[buttonIndex];

                    // Stop here, if encoder, Hat or POV index
                    if ((buttonIndex >= 12 && buttonIndex <= 19) || buttonIndex == 28 || buttonIndex == 29
                     || (buttonIndex >= 36 && buttonIndex < 60) || (buttonIndex >= 64 && buttonIndex <= 77)
                     || buttonIndex > 107)
                        return;

                    // Stop at unused buttons on the PDVM Front
                    if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT)
                    {
                        // For CSSWPVGT these indices also end the pass. They are the same indices
                        // that UpdateGuiThumbEncoder draws as arrows for this type.
                        if (buttonIndex == 94 || buttonIndex == 95 || buttonIndex == 106 || buttonIndex == 107
                         || buttonIndex == 20 || buttonIndex == 26 || buttonIndex == 34 || buttonIndex == 35)
                            return;
                    }

                    if (buttonIndex == 4)
                    {
                        // The shifter label follows the state just copied to DeviceStateDataPrev,
                        // which equals the current state at this point.
                        txtShifterUp.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] ? Visibility.Visible : Visibility.Hidden;
                        // Change the position of the Shifter
                        txtShifterUp.Margin = ButtonPositionGet(buttonIndex);
                    }
                    else if (buttonIndex == 5)
                    {
                        txtShifterDown.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] ? Visibility.Visible : Visibility.Hidden;
                        // Change the position of the Shifter
                        txtShifterDown.Margin = ButtonPositionGet(buttonIndex);
                    }
                    else if (buttonIndex == 22 || buttonIndex == 62 || buttonIndex == 86)
                    {
                        // Index 22 drives the first left encoder label. Indices 62 and 86 share
                        // txtEncoderLeft2, so whichever of them changed last decides that label's
                        // visibility and position.
                        TextBlock txtEncoderSelected = (buttonIndex == 22) ? txtEncoderLeft : txtEncoderLeft2;
                        txtEncoderSelected.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] ? Visibility.Visible : Visibility.Hidden;

                        // On release, the label is hidden and the dispatcher thread then sleeps
                        // 100 ms before the label moves. No other queued page work runs during
                        // that pause.
                        if (!MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex])
                            Thread.Sleep(100);

                        // Change the position of the Encoder
                        txtEncoderSelected.Margin = ButtonPositionGet(buttonIndex);
                    }
                    else if (buttonIndex == 23 || buttonIndex == 63 || buttonIndex == 87)
                    {
                        TextBlock txtEncoderSelected = (buttonIndex == 23) ? txtEncoderRight : txtEncoderRight2;
                        txtEncoderSelected.Visibility = MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] ? Visibility.Visible : Visibility.Hidden;

                        if (!MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex])
                            Thread.Sleep(100);

                        // Change the position of the Encoder
                        txtEncoderSelected.Margin = ButtonPositionGet(buttonIndex);
                    }
                    else if ((buttonIndex > 91) && (buttonIndex < 108)
                          || (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                          && ((buttonIndex == 10) || (buttonIndex == 11) || (buttonIndex == 98) || (buttonIndex == 99)))
                    {
                        UpdateGuiDPad(buttonIndex);
                    }
                    else
                    {
                        if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
                        {
                            // On PSWBENT, indices 10 and 11 are drawn as d-pad arrows, and
                            // continue skips both the highlight and the hub mirroring below.
                            // Indices 20, 26, 34 and 35 are skipped here.
                            if (buttonIndex == 10 || buttonIndex == 11)
                            {
                                UpdateGuiDPad(buttonIndex);
                                continue;
                            }
                            else if ((MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
                                  && ((buttonIndex == 20) || (buttonIndex == 26) || (buttonIndex == 34) || (buttonIndex == 35)))
                                continue;
                        }

                        // A highlight is created only while a rim is connected. Removal has no
                        // such check, so the highlight of a released button always goes away.
                        if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                        {
                            if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                            {
                                PrivateGuiButtonHighlightCreate(buttonIndex);
                            }
                        }
                        else
                        {
                            PrivateGuiButtonHighlightDelete(buttonIndex);
                        }
                    }

                    // There are two rb
                    if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH
                     || MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX
                     || MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2)
                    {
                        // On the three hub types without a button module, indices 0 to 11 are also
                        // drawn at index + 94; for example, index 3 is also drawn at 97. This runs
                        // after the branches above, so the shifter indices 4 and 5 get a mirrored
                        // ellipse as well.
                        if (!MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected && buttonIndex <= 11)
                        {
                            if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                            {
                                if (MainWindow.m_device.Sdk.IsWheelRimConnected)
                                {
                                    // Add button 95-105
                                    PrivateGuiButtonHighlightCreate(buttonIndex + 94);
                                }
                            }
                            else
                            {
                                // Delete button 95-105
                                PrivateGuiButtonHighlightDelete(buttonIndex + 94);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws or removes one d-pad arrow for a button index. The lists map the index to the
        /// direction value passed to PrivateGuiDirArrowIconCreate. The arrow is named after the
        /// index itself, so each index owns its own arrow. An index in none of the lists keeps
        /// direction 0, the same as 95, 99, 103 and 107.
        /// </summary>
        private void UpdateGuiDPad(int index)
        {
            int dpadIconIndex = 0;
            if ((index == 10) || (index == 92) || (index == 96)|| (index == 100) || (index == 104))
            {
                dpadIconIndex = 2;
            }
            if ((index == 11) || (index == 93) || (index == 97) || (index == 101) || (index == 105))
            {
                dpadIconIndex = 6;
            }
            if ((index == 94) || (index == 98) || (index == 102) || (index == 106))
            {
                dpadIconIndex = 4;
            }
            if ((index == 95) || (index == 99) || (index == 103) || (index == 107))
            {
                dpadIconIndex = 0;
            }

            // Reads the current state directly rather than DeviceStateDataPrev, because the
            // callers have already checked for a change.
            if (MainWindow.m_device.DeviceStateData.buttonState[index])
            {
                PrivateGuiDirArrowIconCreate(dpadIconIndex, index);
            }
            else
            {
                PrivateGuiDirArrowIconRemove(index);
            }
        }

        /// <summary>
        /// Draws hat switch lHat[0] as one arrow, named by the hat value plus an offset: 80, or 101
        /// for PSWBENT. Diagonal values return before DeviceStateDataPrev is updated, so the arrow
        /// of the last straight direction stays until a straight direction or NONE arrives.
        /// </summary>
        private void UpdateGuiDPad()
        {
            if (MainWindow.m_device == null)
                return;

            int dpadIndex = 80;

            //240xx
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
                dpadIndex = 101;

            int dpadPov = MainWindow.m_device.DeviceStateData.lHat[0];
            if ((dpadPov == DIRECTION.NORTH_EAST) || (dpadPov == DIRECTION.NORTH_WEST) || (dpadPov == DIRECTION.SOUTH_EAST) || (dpadPov == DIRECTION.SOUTH_WEST))
            {
                // These directions are not supported by the 240xx
                return;
            }

            // On a change, the old arrow is removed using the previous hat value.
            // PrivateGuiDirArrowIconCreate only clears an arrow with its own name, and the old
            // arrow has a different name.
            if (MainWindow.m_device.DeviceStateDataPrev.lHat[0] != dpadPov)
            {
                // Delete arrow
                if (DIRECTION.NONE != dpadPov)
                {
                    PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + dpadIndex);

                    // Create new arrow
                    PrivateGuiDirArrowIconCreate(dpadPov, (dpadPov + dpadIndex));
                }
                else
                {
                    // Delete arrow
                    PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + dpadIndex);
                }

                // There are two rb
                if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH
                 || MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX
                 || MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2)
                {
                    // Hub types without a button module also draw the hat at value + 87, and
                    // remove the previous mirrored arrow by its name in the same way.
                    if (!MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                    {
                        if (DIRECTION.NONE != dpadPov)
                        {
                            // Delete the previous arrow
                            if (DIRECTION.NONE != MainWindow.m_device.DeviceStateDataPrev.lHat[0])
                                PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 87);

                            // Add button 102-108
                            PrivateGuiDirArrowIconCreate(dpadPov, dpadPov + 87);
                        }
                        else
                        {
                            // Delete button 102-108
                            PrivateGuiDirArrowIconRemove(MainWindow.m_device.DeviceStateDataPrev.lHat[0] + 87);
                        }
                    }
                }

                // Stored last, after both arrows are handled, because the removals above need the
                // previous value.
                MainWindow.m_device.DeviceStateDataPrev.lHat[0] = dpadPov;
            }
        }

        /// <summary>
        /// Draws the toggle switch, indices 30 to 33, as arrows: 30 and 31 point south, 32 and 33
        /// north. Changes are copied into DeviceStateDataPrev, which keeps UpdateGuiWheelButtons,
        /// run after this in UpdateGui, from also highlighting them.
        /// </summary>
        private void UpdateGuiToggleSwitch()
        {
            if (MainWindow.m_device == null)
                return;

            if (!MainWindow.m_device.Sdk.HasWheelRimToggleSwitch)
                return;

            for (int buttonIndex = 30; buttonIndex <= 33; buttonIndex++)
            {
                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] != MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] =
                        MainWindow.m_device.DeviceStateData.buttonState[buttonIndex];

                    if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                    {
                        PrivateGuiDirArrowIconCreate(((buttonIndex == 30) || (buttonIndex == 31)) ? DIRECTION.SOUTH : DIRECTION.NORTH, buttonIndex);
                    }
                    else
                    {
                        PrivateGuiDirArrowIconRemove(buttonIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Draws thumb encoder presses as arrows at fixed indices. The loop runs from 20 to 35, or
        /// to 107 on CSSWPVGT, but the filter lets through only 20, 26, 34 and 35, plus 94, 95, 106
        /// and 107 on CSSWPVGT. The direction depends on the wheel type. A type not listed keeps
        /// DIRECTION.NONE, which is still passed to PrivateGuiDirArrowIconCreate.
        /// </summary>
        private void UpdateGuiThumbEncoder()
        {
            if (MainWindow.m_device == null)
                return;

            if (!MainWindow.m_device.Sdk.HasWheelRimThumbEncoders)
                return;

            // Maximum index for encoders
            int maxIndex = 35;
            if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT)
                maxIndex = 107;

            for (int buttonIndex = 20; buttonIndex <= maxIndex; buttonIndex++)
            {
                if ((buttonIndex != 20) && (buttonIndex != 26) && (buttonIndex != 35)
                 && (buttonIndex != 34) && (buttonIndex != 94)
                 && (buttonIndex != 95) && (buttonIndex != 106)
                 && (buttonIndex != 107))
                    continue;

                if (MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] != MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                {
                    MainWindow.m_device.DeviceStateDataPrev.buttonState[buttonIndex] = MainWindow.m_device.DeviceStateData.buttonState[buttonIndex];

                    int direction = DIRECTION.NONE;
                    if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2)
                    {
                        if (buttonIndex == 20)
                        {
                            direction = DIRECTION.NORTH_WEST;
                        }
                        else if (buttonIndex == 26)
                        {
                            direction = DIRECTION.SOUTH_WEST;
                        }
                        else if (buttonIndex == 34)
                        {
                            direction = DIRECTION.SOUTH_EAST;
                        }
                        else if (buttonIndex == 35)
                        {
                            direction = DIRECTION.NORTH_EAST;
                        }
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
                    {
                        if (buttonIndex == 20)
                        {
                            direction = DIRECTION.NORTH;
                        }
                        else if (buttonIndex == 26)
                        {
                            direction = DIRECTION.SOUTH;
                        }
                        else if (buttonIndex == 34)
                        {
                            direction = DIRECTION.SOUTH;
                        }
                        else if (buttonIndex == 35)
                        {
                            direction = DIRECTION.NORTH;
                        }
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW)
                    {
                        if (buttonIndex == 20)
                        {
                            direction = DIRECTION.NORTH_WEST_WEST;
                        }
                        else if (buttonIndex == 26)
                        {
                            direction = DIRECTION.SOUTH_WEST_WEST;
                        }
                        else if (buttonIndex == 34)
                        {
                            direction = DIRECTION.SOUTH_EAST_EAST;
                        }
                        else if (buttonIndex == 35)
                        {
                            direction = DIRECTION.NORTH_EAST_EAST;
                        }
                    }
                    else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT)
                    {
                        // On CSSWPVGT, indices 20, 26, 34 and 35 share their directions with 107,
                        // 106, 94 and 95, in that order.
                        if (buttonIndex == 20 || buttonIndex == 107)
                        {
                            direction = DIRECTION.NORTH_EAST;
                        }
                        else if (buttonIndex == 26 || buttonIndex == 106)
                        {
                            direction = DIRECTION.SOUTH_EAST;
                        }
                        else if (buttonIndex == 34 || buttonIndex == 94)
                        {
                            direction = DIRECTION.SOUTH_WEST;
                        }
                        else if (buttonIndex == 35 || buttonIndex == 95)
                        {
                            direction = DIRECTION.NORTH_WEST;
                        }
                    }

                    if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                    {
                        PrivateGuiDirArrowIconCreate(direction, buttonIndex);
                    }
                    else
                    {
                        PrivateGuiDirArrowIconRemove(buttonIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the analog paddles on the two paddle sliders when the rim has the advanced paddle
        /// module or a fixed ACP knob. The SDK's ACP value, 1 to 4, selects which axes feed the
        /// sliders and their range; any other value leaves them unchanged. A slider is written only
        /// when its value differs, and its Maximum is set at the same time.
        /// </summary>
        private void UpdateGuiPaddles()
        {
            if (MainWindow.m_device == null)
                return;

            if (MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule || UtilDevice.HasFixedAcpHardwareKnob(MainWindow.m_device.Sdk.SteeringWheelType))
            {
                double lAxisZ = MainWindow.m_device.DeviceStateData.lAxisZ;
                double lAxisRz = MainWindow.m_device.DeviceStateData.lAxisRz;
                double lAxisY = MainWindow.m_device.DeviceStateData.lAxisY;
                double Slider = MainWindow.m_device.DeviceStateData.Slider;
                double lAxisRx = MainWindow.m_device.DeviceStateData.lAxisRx;
                double lAxisRy = MainWindow.m_device.DeviceStateData.lAxisRy;

                // Use device settings
                if (MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
                {
                    // Set to combined
                    lAxisZ = (double)MainWindow.m_device.DeviceStateData.lAxisY + 32767;
                    lAxisRz = (double)MainWindow.m_device.DeviceStateData.lAxisY - 32767;
                    lAxisY = (double)MainWindow.m_device.DeviceStateData.lAxisRz;
                    Slider = (double)MainWindow.m_device.DeviceStateData.Slider;
                }

                // updating the Front1
                if (1 == MainWindow.m_device.Sdk.ACP)
                {
                    // ACP 1 drives both sliders from the same inverted Y axis: Y 0 shows as 65535
                    // and Y 65535 as 0.
                    if (this.sldAnalogPaddleLeft.Value != (65535 - lAxisY))
                    {
                        this.sldAnalogPaddleLeft.Value = 65535 - lAxisY;
                        this.sldAnalogPaddleLeft.Maximum = 65535;
                    }
                    if (this.sldAnalogPaddleRight.Value != (65535 - lAxisY))
                    {
                        this.sldAnalogPaddleRight.Value = 65535 - lAxisY;
                        this.sldAnalogPaddleRight.Maximum = 65535;
                    }
                }

                // updating the Front2
                if (2 == MainWindow.m_device.Sdk.ACP)
                {
                    // ACP 2 gives the left slider inverted Y on 0 to 65535 and the right slider
                    // the inverted Slider axis on 0 to 255; for example, Slider 55 shows as 200.
                    if (this.sldAnalogPaddleLeft.Value != (65535 - lAxisY))
                    {
                        this.sldAnalogPaddleLeft.Value = 65535 - lAxisY;
                        this.sldAnalogPaddleLeft.Maximum = 65535;
                    }
                    if (this.sldAnalogPaddleRight.Value != (255 - Slider))
                    {
                        this.sldAnalogPaddleRight.Value = 255 - Slider;
                        this.sldAnalogPaddleRight.Maximum = 255;
                    }
                }

                // updating the Front3
                if (3 == MainWindow.m_device.Sdk.ACP)
                {
                    // ACP 3 shows inverted Rz and Z on 0 to 65535. With combined pedals, the left
                    // slider takes Rz unchanged and both maxima become 32745.
                    if (!MainWindow.m_device.Sdk.IsCombinedPedalsEnabled)
                    {
                        // Restored mode
                        if (this.sldAnalogPaddleLeft.Value != (65535 - lAxisRz))
                        {
                            this.sldAnalogPaddleLeft.Value = 65535 - lAxisRz;
                            this.sldAnalogPaddleLeft.Maximum = 65535;
                        }
                        if (this.sldAnalogPaddleRight.Value != (65535 - lAxisZ))
                        {
                            this.sldAnalogPaddleRight.Value = 65535 - lAxisZ;
                            this.sldAnalogPaddleRight.Maximum = 65535;
                        }
                    }
                    else
                    {
                        // Combined mode
                        if (this.sldAnalogPaddleLeft.Value != (lAxisRz))
                        {
                            this.sldAnalogPaddleLeft.Value = lAxisRz;
                            this.sldAnalogPaddleLeft.Maximum = 32745;
                        }
                        if (this.sldAnalogPaddleRight.Value != (65535 - lAxisZ))
                        {
                            this.sldAnalogPaddleRight.Value = 65535 - lAxisZ;
                            this.sldAnalogPaddleRight.Maximum = 32745;
                        }
                    }
                }

                // updating the Front4
                if (4 == MainWindow.m_device.Sdk.ACP)
                {
                    if (this.sldAnalogPaddleLeft.Value != (255 - lAxisRx))
                    {
                        // ACP 4 folds a 0 to 255 axis around 127. Values below 128 give 127 -
                        // value (0 gives 127, 127 gives 0), and values from 128 give 382 - value
                        // (128 gives 254, 255 gives 127). So both 0 and 255 sit mid-scale.
                        if (MainWindow.m_device.DeviceStateData.lAxisRx < 128)
                        {
                            this.sldAnalogPaddleLeft.Value = 127 - lAxisRx; // Pull to come back
                        }
                        else
                        {
                            this.sldAnalogPaddleLeft.Value = (255 - lAxisRx) + 127; // Push to come back
                        }
                        this.sldAnalogPaddleLeft.Maximum = 255;
                    }
                    if (this.sldAnalogPaddleRight.Value != (255 - lAxisRy))
                    {
                        if (MainWindow.m_device.DeviceStateData.lAxisRy < 128)
                        {
                            this.sldAnalogPaddleRight.Value = 127 - lAxisRy; // Pull to come back
                        }
                        else
                        {
                            this.sldAnalogPaddleRight.Value = (255 - lAxisRy) + 127; // Push to come back
                        }
                        this.sldAnalogPaddleRight.Maximum = 255;
                    }
                }
            }
        }

        /// <summary>
        /// Lights the segment of a two-ring grid that lies under the analog joystick. Raw Rx and Ry
        /// become positions, the offset from 127 is converted to polar form, every canvas child is
        /// hidden, and then the grid is shown along with the center or the ring segments whose
        /// angle test passes. Without a joystick, every canvas child is hidden and the method
        /// stops.
        /// </summary>
        private void UpdateGuiJoystickCartesian()
        {
            if (MainWindow.m_device == null)
                return;

            if (!MainWindow.m_device.Sdk.HasWheelRimAnalogJoystick)
            {
                foreach (Visual u in canvas.GetChildren(true))
                {
                    u.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
                }

                return;
            }

            if (MainWindow.m_device.DeviceStateDataPrev.lAxisRx != MainWindow.m_device.DeviceStateData.lAxisRx)
            {
                // Traced for Rx: 0 gives 127; 1 to 127 give 128 - Rx, so 1 gives 127 and 127 gives
                // 1; 128 to 255 give 382 - Rx, so 128 gives 254 and 255 gives 127. After 127 is
                // subtracted, the offset runs from -126 to 127. A negative reading matches no
                // branch and keeps the last position.
                if (MainWindow.m_device.DeviceStateData.lAxisRx == 0)
                {
                    xPos = 127;
                }
                else if ((MainWindow.m_device.DeviceStateData.lAxisRx > 0) && (MainWindow.m_device.DeviceStateData.lAxisRx < 128))
                {
                    xPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRx + 127);
                }
                else if (MainWindow.m_device.DeviceStateData.lAxisRx >= 128)
                {
                    xPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRx - 127);
                }

                MainWindow.m_device.DeviceStateDataPrev.lAxisRx = MainWindow.m_device.DeviceStateData.lAxisRx;
            }
            if (MainWindow.m_device.DeviceStateDataPrev.lAxisRy != MainWindow.m_device.DeviceStateData.lAxisRy)
            {
                if (MainWindow.m_device.DeviceStateData.lAxisRy == 0)
                {
                    yPos = 127;
                }
                else if ((MainWindow.m_device.DeviceStateData.lAxisRy > 0) && (MainWindow.m_device.DeviceStateData.lAxisRy < 128))
                {
                    yPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRy + 127);
                }
                else if (MainWindow.m_device.DeviceStateData.lAxisRy >= 128)
                {
                    yPos = 255 - (MainWindow.m_device.DeviceStateData.lAxisRy - 127);
                }

                MainWindow.m_device.DeviceStateDataPrev.lAxisRy = MainWindow.m_device.DeviceStateData.lAxisRy;
            }

            // The offsets from the 127 center make the polar radius and angle relative to the
            // grid's middle.
            CartesianCoord a = new CartesianCoord() { X = xPos - 127, Y = yPos - 127 };

            PolarCoord coord = a.ToPolarCoord();

            foreach (Visual u in canvas.GetChildren(true))
            {
                u.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
            }

            pthGrid.Visibility = Visibility.Visible;

            // A radius exactly equal to CIRCLES.CENTER or CIRCLES.CIRCLE1 matches no branch, so
            // only the grid is shown. The outer ring has no upper bound.
            if (coord.Radius < CIRCLES.CENTER)
            {
                pth001.Visibility = Visibility.Visible;
            }
            else if (coord.Radius > CIRCLES.CENTER && coord.Radius < CIRCLES.CIRCLE1)
            {
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT01[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT01[1])
                {
                    pth101.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT02[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT02[1])
                {
                    pth102.Visibility = Visibility.Visible;
                }
                // Unlike its neighbours, this test uses ||: the segment lights when the angle is
                // below its first bound or above its second, rather than between them.
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT03[0] || coord.Angle > SEGMENTS_CIRCLE1.SEGMENT03[1])
                {
                    pth103.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT04[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT04[1])
                {
                    pth104.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT05[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT05[1])
                {
                    pth105.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT06[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT06[1])
                {
                    pth106.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT07[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT07[1])
                {
                    pth107.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE1.SEGMENT08[0] && coord.Angle > SEGMENTS_CIRCLE1.SEGMENT08[1])
                {
                    pth108.Visibility = Visibility.Visible;
                }
            }
            else if (coord.Radius > CIRCLES.CIRCLE1)
            {
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT01[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT01[1])
                {
                    pth201.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT02[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT02[1])
                {
                    pth202.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT03[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT03[1])
                {
                    pth203.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT04[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT04[1])
                {
                    pth204.Visibility = Visibility.Visible;
                }
                // Like SEGMENT03 of the inner ring, this outer segment lights when the angle is
                // below its first bound or above its second.
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT05[0] || coord.Angle > SEGMENTS_CIRCLE2.SEGMENT05[1])
                {
                    pth205.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT06[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT06[1])
                {
                    pth206.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT07[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT07[1])
                {
                    pth207.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT08[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT08[1])
                {
                    pth208.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT09[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT09[1])
                {
                    pth209.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT10[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT10[1])
                {
                    pth210.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT11[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT11[1])
                {
                    pth211.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT12[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT12[1])
                {
                    pth212.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT13[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT13[1])
                {
                    pth213.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT14[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT14[1])
                {
                    pth214.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT15[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT15[1])
                {
                    pth215.Visibility = Visibility.Visible;
                }
                if (coord.Angle < SEGMENTS_CIRCLE2.SEGMENT16[0] && coord.Angle > SEGMENTS_CIRCLE2.SEGMENT16[1])
                {
                    pth216.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Resets the rotary label font to 96 and applies the family text style. The font shrinks
        /// to 60 on PSWBENT for all four rotaries, and on CSSWPVGT for rotaries 1 and 2; the
        /// CSSWPVGT check sits inside the CSL branch, so it applies only to a device flagged CSL.
        /// Last, the rotary sliders get font size 4 in pulse mode and 12 otherwise.
        /// </summary>
        private void UpdateGuiMpsStyle()
        {
            // Set back to default size for all
            txtRot1Left.FontSize = 96;
            txtRot1Right.FontSize = 96;
            txtRot2Left.FontSize = 96;
            txtRot2Right.FontSize = 96;
            txtRot3Left.FontSize = 96;
            txtRot3Right.FontSize = 96;
            txtRot4Left.FontSize = 96;
            txtRot4Right.FontSize = 96;

            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                txtRot1Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot1Right.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot2Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot2Right.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot3Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot3Right.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot4Left.Style = (Style)FindResource("PodiumTextBlockStyle");
                txtRot4Right.Style = (Style)FindResource("PodiumTextBlockStyle");

                if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
                {
                    // single digit mode, make the text smaller
                    txtRot1Left.FontSize = 60;
                    txtRot1Right.FontSize = 60;
                    txtRot2Left.FontSize = 60;
                    txtRot2Right.FontSize = 60;
                    txtRot3Left.FontSize = 60;
                    txtRot3Right.FontSize = 60;
                    txtRot4Left.FontSize = 60;
                    txtRot4Right.FontSize = 60;
                }
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                txtRot1Left.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot1Right.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot2Left.Style = (Style)FindResource("ClubSportTextBlockStyle");
                txtRot2Right.Style = (Style)FindResource("ClubSportTextBlockStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                txtRot1Left.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot1Right.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot2Left.Style = (Style)FindResource("CSLTextBlockStyle");
                txtRot2Right.Style = (Style)FindResource("CSLTextBlockStyle");

                if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT)
                {
                    // single digit mode, make the text smaller
                    txtRot1Left.FontSize = 60;
                    txtRot1Right.FontSize = 60;
                    txtRot2Left.FontSize = 60;
                    txtRot2Right.FontSize = 60;
                }
            }

            // Update style depending on selected mode
            if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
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
        /// Awaitable 250 ms pause that the auto/encoder updaters use between showing a turn label
        /// and hiding it. It holds no thread while it waits.
        /// </summary>
        private async Task HideDelay()
        {
            await Task.Delay(250);
        }

        /// <summary>
        /// Flashes rotary 1's turn labels in auto/encoder mode. The first pass after AutoEncSet1 is
        /// cleared only hides them; later passes show left for button 37 and right for button 36 at
        /// their positions and hide both 250 ms later. As async void, UpdateGui does not wait for
        /// it, and the code after the await resumes on the dispatcher thread.
        /// </summary>
        private async void UpdateGuiMps1AutoEnc()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                if (!AutoEncSet1)
                {
                    txtRot1Right.Visibility = System.Windows.Visibility.Hidden;
                    txtRot1Left.Visibility = System.Windows.Visibility.Hidden;
                    AutoEncSet1 = true;
                }
                else
                {
                    // Rotation clockwise
                    int id1 = 37;
                    int id2 = 36;

                    txtRot1Left.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id1] ? Visibility.Visible : Visibility.Hidden;
                    txtRot1Left.Margin = ButtonPositionGet(id1);

                    txtRot1Right.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id2] ? Visibility.Visible : Visibility.Hidden;
                    txtRot1Right.Margin = ButtonPositionGet(id2);

                    // Calls can overlap within the 250 ms. Each call hides both labels when its
                    // own delay ends, even if a later call has shown them since.
                    if ((txtRot1Left.Visibility == Visibility.Visible) || (txtRot1Right.Visibility == Visibility.Visible))
                    {
                        // This needs to delayed to highlighting them
                        await HideDelay();

                        txtRot1Right.Visibility = System.Windows.Visibility.Hidden;
                        txtRot1Left.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for rotary 2: left shows button 49 and right shows button 48, gated by
        /// AutoEncSet2.
        /// </summary>
        private async void UpdateGuiMps2AutoEnc()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                if (!AutoEncSet2)
                {
                    txtRot2Right.Visibility = System.Windows.Visibility.Hidden;
                    txtRot2Left.Visibility = System.Windows.Visibility.Hidden;
                    AutoEncSet2 = true;
                }
                else
                {
                    // Rotation clockwise
                    int id1 = 49;
                    int id2 = 48;

                    txtRot2Left.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id1] ? Visibility.Visible : Visibility.Hidden;
                    txtRot2Left.Margin = ButtonPositionGet(id1);

                    txtRot2Right.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id2] ? Visibility.Visible : Visibility.Hidden;
                    txtRot2Right.Margin = ButtonPositionGet(id2);

                    if ((txtRot2Left.Visibility == Visibility.Visible) || (txtRot2Right.Visibility == Visibility.Visible))
                    {
                        // This needs to delayed to highlighting them
                        await HideDelay();

                        txtRot2Right.Visibility = System.Windows.Visibility.Hidden;
                        txtRot2Left.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for rotary 3: left shows button 65 and right shows button 64. On CSSWPVGT
        /// it returns before anything, so those labels stay as ClearRotaryInputs left them.
        /// </summary>
        private async void UpdateGuiMps3AutoEnc()
        {
            if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT)
                return;

            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                if (!AutoEncSet3)
                {
                    txtRot3Right.Visibility = System.Windows.Visibility.Hidden;
                    txtRot3Left.Visibility = System.Windows.Visibility.Hidden;
                    AutoEncSet3 = true;
                }
                else
                {
                    // Rotation clockwise
                    int id1 = 64;
                    int id2 = 65;

                    txtRot3Left.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id2] ? Visibility.Visible : Visibility.Hidden;
                    txtRot3Left.Margin = ButtonPositionGet(id2);

                    txtRot3Right.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id1] ? Visibility.Visible : Visibility.Hidden;
                    txtRot3Right.Margin = ButtonPositionGet(id1);

                    if ((txtRot3Left.Visibility == Visibility.Visible) || (txtRot3Right.Visibility == Visibility.Visible))
                    {
                        // This needs to delayed to highlighting them
                        await HideDelay();

                        txtRot3Right.Visibility = System.Windows.Visibility.Hidden;
                        txtRot3Left.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Rotary 4 is handled only on PSWBENT and has no first-pass flag. Every call shows left
        /// for 77 and right for 76 and hides them 250 ms later. ClearRotaryInputs never touches
        /// these labels.
        /// </summary>
        private async void UpdateGuiMps4AutoEnc()
        {
            if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
            {
                // Rotation clockwise
                int id1 = 76;
                int id2 = 77;

                txtRot4Left.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id2] ? Visibility.Visible : Visibility.Hidden;
                txtRot4Left.Margin = ButtonPositionGet(id2);

                txtRot4Right.Visibility = MainWindow.m_device.DeviceStateData.buttonState[id1] ? Visibility.Visible : Visibility.Hidden;
                txtRot4Right.Margin = ButtonPositionGet(id1);

                if ((txtRot4Left.Visibility == Visibility.Visible) || (txtRot4Right.Visibility == Visibility.Visible))
                {
                    // This needs to delayed to highlighting them
                    await HideDelay();

                    txtRot4Right.Visibility = System.Windows.Visibility.Hidden;
                    txtRot4Left.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Shows rotary 1's switch position, buttons 36 to 47, on sldRot1 in constant or pulse
        /// mode. It clears AutoEncSet1 and hides the turn labels, so a later return to auto/encoder
        /// begins with a hide-only pass. Every pressed index in the range is applied in order, so
        /// when several are set the highest one wins.
        /// </summary>
        private void UpdateGuiMps1ConstPulse()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                AutoEncSet1 = false;
                txtRot1Left.Visibility = System.Windows.Visibility.Hidden;
                txtRot1Right.Visibility = System.Windows.Visibility.Hidden;

                // This hardware 12 Index Array
                for (int buttonIndex = 36; buttonIndex <= 47; buttonIndex++)
                {
                    if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                    {
                        // Index to position: 36 gives 1 and 47 gives 12. With a button module, the
                        // slider runs 0 to 11 and 12 wraps to 0; without one, it runs 1 to 12 and
                        // the position is used as is.
                        int mapIndexUI = buttonIndex - 35;
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            sldRot1.Minimum = 0;
                            sldRot1.Maximum = 11;

                            if (mapIndexUI == 12)
                            {
                                mapIndexUI = 0;
                            }

                            sldRot1.Value = mapIndexUI;
                        }
                        else
                        {
                            sldRot1.Minimum = 1;
                            sldRot1.Maximum = 12;
                            sldRot1.Value = mapIndexUI ;
                        }

                        // In pulse mode, each position change enlarges the slider font to 12 and
                        // restarts timer 0. That timer's tick, 1000 ms after the last change, sets
                        // the font back to 4.
                        if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                        {
                            sldRot1.FontSize = 12;

                            // Update the timing of the puls counter
                            m_TimerMpsPulse[0].Stop();
                            m_TimerMpsPulse[0].Start();
                        }
                    }
                }
            }
        }

        private void UpdateGuiMps2ConstPulse()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                AutoEncSet2 = false;
                txtRot2Left.Visibility = System.Windows.Visibility.Hidden;
                txtRot2Right.Visibility = System.Windows.Visibility.Hidden;


                // Rotary 2 reads 48 to 59, or 64 to 75 for a PBMR module. UpdateGuiMps3ConstPulse
                // uses the other block, so on that module the two rotaries swap blocks.
                int startIndex = 48;
                int stopIndex = 59;

                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                {
                    // PBMR Rotery buttons are in index 64 - 75
                    startIndex = 64;
                    stopIndex = 75;
                }

                // This hardware 12 Index Array
                for (int buttonIndex = startIndex; buttonIndex <= stopIndex; buttonIndex++)
                {
                    if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                    {
                        // Subtracting startIndex - 1 makes the first index of either block
                        // position 1; for example, 64 gives 1 and 75 gives 12.
                        int mapIndexUI = buttonIndex - (startIndex - 1);
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            sldRot2.Minimum = 0;
                            sldRot2.Maximum = 11;

                            if (mapIndexUI == 12)
                            {
                                mapIndexUI = 0;
                            }

                            sldRot2.Value = mapIndexUI;
                        }
                        else
                        {
                            sldRot2.Minimum = 1;
                            sldRot2.Maximum = 12;
                            sldRot2.Value = mapIndexUI;
                        }

                        if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                        {
                            sldRot2.FontSize = 12;

                            // Update the timing of the puls counter
                            m_TimerMpsPulse[1].Stop();
                            m_TimerMpsPulse[1].Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rotary 3 uses 64 to 75 by default and 48 to 59 for a PBMR module, mirroring rotary 2,
        /// and drives sldRot3 and timer 2 the same way.
        /// </summary>
        private void UpdateGuiMps3ConstPulse()
        {
            if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
            {
                AutoEncSet3 = false;
                txtRot3Left.Visibility = System.Windows.Visibility.Hidden;
                txtRot3Right.Visibility = System.Windows.Visibility.Hidden;

                int startIndex = 64;
                int stopIndex = 75;

                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                {
                    // PBMR Rotery buttons are in index 48 - 59
                    startIndex = 48;
                    stopIndex = 59;
                }

                // This hardware 12 Index Array
                for (int buttonIndex = startIndex; buttonIndex <= stopIndex; buttonIndex++)
                {
                    if (MainWindow.m_device.DeviceStateData.buttonState[buttonIndex])
                    {
                        int mapIndexUI = buttonIndex - (startIndex - 1);
                        if (MainWindow.m_device.Sdk.IsWheelRimButtonModuleConnected)
                        {
                            sldRot3.Minimum = 0;
                            sldRot3.Maximum = 11;

                            if (mapIndexUI == 12)
                            {
                                mapIndexUI = 0;
                            }

                            sldRot3.Value = mapIndexUI;
                        }
                        else
                        {
                            sldRot3.Minimum = 1;
                            sldRot3.Maximum = 12;
                            sldRot3.Value = mapIndexUI;
                        }

                        if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                        {
                            sldRot3.FontSize = 12;

                            // Update the timing of the puls counter
                            m_TimerMpsPulse[2].Stop();
                            m_TimerMpsPulse[2].Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the on-screen margin of a button index in the FSUtilCpl table for the current
        /// wheel type, passing the paddle module flag or module type where that table takes them. A
        /// wheel type without a table, or a stored Variant_CSLRP1 outside 0 to 3 for the type that
        /// reads it, returns a zero margin, so the overlay is placed with no offset.
        /// </summary>
        private Thickness ButtonPositionGet(int index)
        {
            if(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWGet(index);
            }
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRBMWV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORM_ESportV2_Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRPORSCHEGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRRSGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHXGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRUHV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionRP1XGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // The same Variant_CSLRP1 values as in ApplyLogoStyle pick the table, so the logo
                // and the overlay positions follow one setting.
                if ((Properties.Settings.Default.Variant_CSLRP1 == 0) || (Properties.Settings.Default.Variant_CSLRP1 == 1))
                {
                    return FSUtilCpl.ButtonPositionCSLRP1V2Get(index);
                }
                else if (Properties.Settings.Default.Variant_CSLRP1 == 2)
                {
                    return FSUtilCpl.ButtonPositionCSLRBMWGet(index);
                }
                else if (Properties.Settings.Default.Variant_CSLRP1 == 3)
                {
                    return FSUtilCpl.ButtonPositionRP1PS4Get(index);
                }
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == MainWindow.m_device.Sdk.SteeringWheelType
                  || WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRMCLGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSWRFORMV2Get(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSLRWRCGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWGTGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionSWRESERVEDGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPHubGet(index, MainWindow.m_device.Sdk.HasWheelRimAdvancePaddleModule, MainWindow.m_device.Sdk.SteeringWheelModuleType);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                // Variant 0 selects one table and any other value selects the second, matching the
                // logo choice.
                if (Properties.Settings.Default.Variant_CSLRUH == 0)
                {
                    return FSUtilCpl.ButtonPositionCSLRUHV2Get(index);
                }
                else
                {
                    return FSUtilCpl.ButtonPositionCSLRUHGet(index);
                }
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBMWGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionPSWBENTGet(index);
            }
            else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT == MainWindow.m_device.Sdk.SteeringWheelType)
            {
                return FSUtilCpl.ButtonPositionCSSWPVGTGet(index);
            }

            return new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Shared click handler for the test and calibration buttons, chosen by the sender's Name.
        /// Each test sends its command through FSUtilCpl and then disables the clicked button for a
        /// fixed number of milliseconds. Some tests also lock a related toggle. A name not listed
        /// reaches default and does nothing.
        /// </summary>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            switch (((Button)sender).Name)
            {
                // nameof ties each case to the generated XAML field, so renaming an element breaks
                // the build instead of silently skipping its case. btnTestBaseRevLEDs below is
                // matched by a string only.
                case nameof(btnTest7Segment):
                    {
                        FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                        FSUtilCpl.TimerTempDisableButton(2500, (Button)sender);
                        break;
                    }
                case nameof(btnTestOLed):
                    {
                        // A PBME module or a GTSWX rim runs the seven segment test instead of the
                        // OLED test.
                        if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                            || (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX == MainWindow.m_device.Sdk.SteeringWheelType))
                        {
                            FSUtilCpl.TestCmdLed7SegmentSend(MainWindow.m_device.Sdk.InterfaceCmdWheelSevenSegmentLedDisplay);
                            FSUtilCpl.TimerTempDisableButton(2500, (Button)sender);
                        }
                        else
                        {
                            // The OLED test keeps the button disabled for 15 s on PSWBENT and 5 s
                            // on other rims.
                            int tObj = (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == MainWindow.m_device.Sdk.SteeringWheelType) ? 15000 : 5000;

                            FSUtilCpl.TestOled(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.SteeringWheelType);
                            FSUtilCpl.TimerTempDisableButton(tObj, (Button)sender);
                        }
                        break;
                    }
                case nameof(btnTestRimRevLEDs):
                    {
                        // Three paths by hardware: rims with both rev and flag LEDs run the
                        // combined test, a PBME module uses its own LED commands, and every other
                        // rim gets the rev LED test.
                        if (MainWindow.m_device.Sdk.HasWheelRimRevLeds && MainWindow.m_device.Sdk.HasWheelRimLedFlag)
                        {
                            FSUtilCpl.TestCmdLedFlagLedRevSend(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim,
                                                               MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase, MainWindow.m_device.Sdk.InterfaceCmdWheelLedFlags);
                            FSUtilCpl.TimerTempDisableButton(5700, (Button)sender);

                        }
                        else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == MainWindow.m_device.Sdk.SteeringWheelModuleType)
                        {
                            // RB module need to use these commands to access the BME LEDs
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
                case nameof(btnTestRimButtonLED):
                    {
                        FSUtilCpl.TestButtonLeds(MainWindow.m_device.Sdk.SteeringWheelType, MainWindow.m_device.Sdk.InterfaceCmdWheelLedButtons);
                        FSUtilCpl.TimerTempDisableButton(2000, (Button)sender);
                        break;
                    }
                case nameof(btnTestRimRevStripe):
                    {
                        FSUtilCpl.TestCmdLedStripeSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsRim, MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        FSUtilCpl.TimerTempDisableButton(3000, (Button)sender);
                        // ToggleButton_Click sets this test button's IsEnabled from
                        // tgbSettingsCslRevstripeEnable, so that toggle is locked for a while too.
                        FSUtilCpl.TimerTempDisableToggleButton(1600, this.tgbSettingsCslRevstripeEnable);
                        break;
                    }

                case "btnTestBaseRevLEDs":
                    {
                        FSUtilCpl.TestCmdBaseLedRevSend(MainWindow.m_device.Sdk.InterfaceCmdWheelLedRevsBase);
                        FSUtilCpl.TimerTempDisableButton(2000, (Button)sender);
                        break;
                    }
                case nameof(btnTestFFB):
                    {
                        FSUtilCpl.TestCmdForceFeedbackSend(MainWindow.m_device.Sdk.InterfaceCmdWheel, MainWindow.m_device.Sdk.InterfaceCmdWheelForceFeedback);
                        FSUtilCpl.TimerTempDisableButton(2000, (Button)sender);
                        break;
                    }
                case nameof(btnTestRumbleWheel):
                    {
                        FSUtilCpl.TestCmdVibrationSend(MainWindow.m_device.Sdk.InterfaceCmdWheelMotor);
                        FSUtilCpl.TimerTempDisableButton(1600, (Button)sender);
                        // tgbSettingsSHOAS controls whether this button is enabled (see
                        // ToggleButton_Click), so it is locked for the same 1600 ms as the button.
                        FSUtilCpl.TimerTempDisableToggleButton(1600, this.tgbSettingsSHOAS);
                        break;
                    }
                case nameof(btnWheelCenterCal):
                    {
                        // Opening the popup sets the SDK's IsControlsEnabled to false, and it
                        // stays false until btnCenterCalOk is clicked.
                        if (!CenterCalibrationVisisble)
                        {
                            MainWindow.m_device.Sdk.IsControlsEnabled = false;
                            ppuCenterCal.Visibility = System.Windows.Visibility.Visible;
                            CenterCalibrationVisisble = true;
                        }
                        break;
                    }
                case nameof(btnCenterCalOk):
                    {
                        // The calibration is sent on every OK click. The flag only decides whether
                        // the popup is closed and IsControlsEnabled restored.
                        FSUtilCpl.WheelCenterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel);

                        if (CenterCalibrationVisisble)
                        {
                            MainWindow.m_device.Sdk.IsControlsEnabled = true;
                            ppuCenterCal.Visibility = System.Windows.Visibility.Collapsed;
                            CenterCalibrationVisisble = false;
                        }
                        break;
                    }
                case nameof(btnDefaultRgbLedColor):
                    {
                        // Set the factory default colors
                        FSUtilCpl.ButtonLedsFactoryDefaultSet(MainWindow.m_device.Sdk.InterfaceCmdWheelLedButtons);
                        FSUtilCpl.TimerTempDisableButton(200, (Button)sender);
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps each test button's IsEnabled equal to its setting toggle's check state. The
        /// toggles are expected to be two-state, because IsChecked.Value throws when IsChecked is
        /// null.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            switch (((ToggleButton)sender).Name)
            {
                case nameof(tgbSettingsSHOAS):
                    {
                        this.btnTestRumbleWheel.IsEnabled = ((ToggleButton)sender).IsChecked.Value;
                        break;
                    }
                case nameof(tgbSettingsCslRevstripeEnable):
                    {
                        this.btnTestRimRevStripe.IsEnabled = ((ToggleButton)sender).IsChecked.Value;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds a highlight ellipse for a button index to cnvButtonContainer, styled by the device
        /// family and placed by ButtonPositionGet. It is registered as "ellipse" plus the index so
        /// PrivateGuiButtonHighlightDelete can find it. RegisterName throws when the name is taken,
        /// so a second create without a delete in between is logged and adds nothing, because
        /// Children.Add comes after it.
        /// </summary>
        private void PrivateGuiButtonHighlightCreate(Int32 index)
        {
            string strLabel = "ellipse" + index.ToString();
            Ellipse tmpEllipse = new Ellipse();
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                tmpEllipse.Style = (Style)FindResource("PodiumSWButtonHighlightStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                tmpEllipse.Style = (Style)FindResource("ClubSportSWButtonHighlightStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                tmpEllipse.Style = (Style)FindResource("CSLSWButtonHighlightStyle");
            }

            // PSWBENT button 27 gets a larger 135 by 135 ellipse with a 12-wide stroke, and every
            // button of the other wheel type tested here gets a 4-wide stroke. All other buttons
            // keep the style's size.
            if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT && index == 27)
            {
                tmpEllipse.Height = 135;
                tmpEllipse.Width = 135;
                tmpEllipse.StrokeThickness = 12;
            }
            else if (MainWindow.m_device.Sdk.SteeringWheelType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW)
            {
                tmpEllipse.StrokeThickness = 4;
            }

            tmpEllipse.Margin = ButtonPositionGet(index);
            tmpEllipse.Name = strLabel;
            try
            {
                cnvButtonContainer.RegisterName(strLabel, tmpEllipse);
                cnvButtonContainer.Children.Add(tmpEllipse);
            }
            catch (Exception ex)
            {
                UtilLogger.Log("pageRim::PrivateGuiButtonHighlightCreate failed! " + ex.ToString());
            }
        }

        /// <summary>
        /// Removes and unregisters the index's ellipse, so the name can be registered again later.
        /// An index without an ellipse is skipped.
        /// </summary>
        private void PrivateGuiButtonHighlightDelete(Int32 index)
        {
            string strLabel = "ellipse" + index.ToString();
            if (cnvButtonContainer.FindName(strLabel) != null)
            {
                cnvButtonContainer.Children.Remove((Ellipse)cnvButtonContainer.FindName(strLabel));
                cnvButtonContainer.UnregisterName(strLabel);
            }
        }

        /// <summary>
        /// Draws a direction arrow glyph for a button or hat index. Any arrow already registered
        /// under the same name is removed first, so a second call for an index replaces the arrow
        /// and RegisterName never meets a taken name. The glyph comes from GuiDPadIconGet and is
        /// rotated about its center when GuiArrowRotateTransformGet returns a nonzero angle.
        /// </summary>
        private void PrivateGuiDirArrowIconCreate(int direction, int index)
        {
            string strLabel = "txtArrow" + index.ToString();

            PrivateGuiDirArrowIconRemove(index);

            TextBlock tmpTextBlock = new TextBlock();
            tmpTextBlock.Name = strLabel;

            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                // Podium Family
                tmpTextBlock.Style = (Style)FindResource("PodiumSWDpadDirHighlightStyle");
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                // ClubSport Family
                tmpTextBlock.Style = (Style)FindResource("CluSportSWDpadDirHighlightStyle");
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                // CSL Family
                tmpTextBlock.Style = (Style)FindResource("CSLSWDpadDirHighlightStyle");
            }

            tmpTextBlock.Text = FSUtilCpl.GuiDPadIconGet(direction);
            tmpTextBlock.Margin = ButtonPositionGet(index);

            int rotaryRotateDegree = FSUtilCpl.GuiArrowRotateTransformGet(direction);

            if (rotaryRotateDegree != 0)
            {
                // Rotate to the requested degree
                RotateTransform rotationTransform = new RotateTransform(rotaryRotateDegree);
                tmpTextBlock.RenderTransformOrigin = new Point(0.5, 0.5);
                tmpTextBlock.RenderTransform = rotationTransform;
            }

            cnvButtonContainer.RegisterName(strLabel, tmpTextBlock);
            cnvButtonContainer.Children.Add(tmpTextBlock);
        }

        /// <summary>
        /// Arrow counterpart of PrivateGuiButtonHighlightDelete, using the "txtArrow" plus index
        /// name. An index without an arrow is skipped.
        /// </summary>
        private void PrivateGuiDirArrowIconRemove(int index)
        {
            string strLabel = "txtArrow" + index.ToString();
            if (cnvButtonContainer.FindName(strLabel) != null)
            {
                cnvButtonContainer.Children.Remove((TextBlock)cnvButtonContainer.FindName(strLabel));
                cnvButtonContainer.UnregisterName(strLabel);
            }
        }

        /// <summary>
        /// For rims with variants, refreshes the device's variant list and restores the saved
        /// choice. The work is queued at Background priority, below the Normal priority of the
        /// other updaters, so it runs after work already queued at Normal. The selected variant's
        /// picture goes to the device's rim and rotation pictures and to the side panel.
        /// </summary>
        private void PrivateSteeringWheelVariantUpdate()
        {
            if (!MainWindow.m_device.Sdk.HasSteeringWheelVariant)
                return;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow.m_device.SteeringWheelVariantUpdate();

                // An empty list leaves the selection and the pictures unchanged. The index from
                // LoadRimVariant goes into SelectedIndex, and SelectedItem is then read back from
                // the list box, so the pictures follow what the list actually selected.
                if (MainWindow.m_device.ListSteeringWheelVariant.Count > 0)
                {
                    int lastSelectedIndex = MainWindow.m_device.LoadRimVariant();
                    lstSwVariant.SelectedIndex = lastSelectedIndex;
                    SteeringWheelVariant swVariant = lstSwVariant.SelectedItem as SteeringWheelVariant;
                    MainWindow.m_device.PicWheelRim = swVariant.PicWheelRimVariant;
                    MainWindow.m_device.PicWheelRimRot = swVariant.PicWheelRimVariant;
                    MainWindow.m_sidepanel.PicWheelRim = swVariant.PicWheelRimVariant;
                }
            }), System.Windows.Threading.DispatcherPriority.Background, null);
        }

        /// <summary>
        /// Applies the variant the user clicked: pictures, saved index and logo. A click that
        /// leaves no variant selected returns before anything changes.
        /// </summary>
        private void lstSwVariant_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            SteeringWheelVariant swVariant = lstSwVariant.SelectedItem as SteeringWheelVariant;
            if (swVariant == null)
            {
                return;
            }

            MainWindow.m_device.PicWheelRim = swVariant.PicWheelRimVariant;
            MainWindow.m_device.PicWheelRimRot = swVariant.PicWheelRimVariant;
            MainWindow.m_sidepanel.PicWheelRim = swVariant.PicWheelRimVariant;
            // ApplyLogoStyle runs after this because, for two wheel types, it picks the logo from
            // a stored variant setting.
            MainWindow.m_device.SaveRimVariant(lstSwVariant.SelectedIndex);

            // Update the Logo
            ApplyLogoStyle();
        }

        /// <summary>
        /// Makes the two tab toggles work as a pair: the checked tab is disabled so a click cannot
        /// uncheck it, and the other tab is unchecked and enabled. tgbMouseSettings is null until
        /// InitializeComponent connects it, so a Checked event raised before then is ignored.
        /// </summary>
        private void tgbWheelSettings_Checked(object sender, RoutedEventArgs e)
        {
            if (this.tgbMouseSettings != null)
            {
                this.tgbMouseSettings.IsChecked = false;
                tgbMouseSettings.IsEnabled = true;
                tgbWheelSettings.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirror of tgbWheelSettings_Checked that also refreshes the mouse combos. The empty catch
        /// swallows any failure, including a null tgbWheelSettings during InitializeComponent, and
        /// the rest of the switch is then skipped.
        /// </summary>
        private void tgbMouseSettings_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.tgbWheelSettings.IsChecked = false;
                this.tgbWheelSettings.IsEnabled = true;
                this.tgbMouseSettings.IsEnabled = false;
                UpdateGuiMouse();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Restores the model's default mouse mapping and copies it into the combos; setting the
        /// combos also runs their change commands.
        /// </summary>
        private void btnMouseDefault_Click(object sender, RoutedEventArgs e)
        {
            // Restore default emulation
            MainWindow.m_device.Sdk.WheelMouseEmulation.SetDefault();
            UpdateGuiMouse();
            UpdateLayout();
        }

        /// <summary>
        /// The tuning menu sliders write their values through their bindings; letting go of one
        /// sends them to the device.
        /// </summary>
        private void sldTmParam_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The Preview event tunnels down from the slider before any part inside it can mark
            // the release as handled. Without a device or tuning menu, the call chain stops
            // quietly.
            MainWindow.m_device?.Sdk.WheelTuningMenu?.CmdParamSliderChanged.Execute(null);
        }

        /// <summary>
        /// CmdCBPSet parses its parameter as an integer, so the value is passed as one.
        /// </summary>
        private void sldCBP_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on release rather than on every value change, so a drag sends one command with
            // the final value.
            MainWindow.m_device?.Sdk.CmdCBPSet.Execute((int)sldCBP.Value);
        }

        /// <summary>
        /// Each mouse combo writes the chosen name into its Selected* entry through its binding;
        /// the model's command then resolves the name and sends the mapping when it changed.
        /// </summary>
        private void cboMouseHotkey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when UpdateGuiMouse sets SelectedValue, so this command
            // and its siblings below also run for changes made in code.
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
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdMiddleAxisChanged.Execute(null);
        }

        /// <summary>
        /// The speed reaches MouseSpeed through the binding; letting go of the slider sends it.
        /// </summary>
        private void sldMouseCursorSpeed_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelMouseEmulation?.CmdMouseSpeedChanged.Execute(null);
        }

        /// <summary>
        /// Forwards the help link click to PageHelpLinkClick subscribers with the original sender
        /// and arguments; with no subscribers it does nothing.
        /// </summary>
        private void lnkSwHelp_Click(object sender, RoutedEventArgs e)
        {
            if (this.PageHelpLinkClick != null)
            {
                PageHelpLinkClick.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Sets up the three rotary pulse timers for this load: hooks the tick, sets a 1000 ms
        /// interval and stores the index in Tag for TimerMpsPulse_Tick. The timers start only if
        /// the tuning menu is in pulse mode now; otherwise they stay stopped until a rotary update
        /// in pulse mode restarts them.
        /// </summary>
        private void TimerMpsPulseInitialize()
        {
            for (int i = 0; i < 3; i++)
            {
                m_TimerMpsPulse[i].Tick += TimerMpsPulse_Tick;
                m_TimerMpsPulse[i].Interval = TimeSpan.FromMilliseconds(1000);
                m_TimerMpsPulse[i].Tag = i;
                if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS == (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
                {
                    m_TimerMpsPulse[i].Start();
                }
            }
        }

        /// <summary>
        /// Unhooks and stops all three timers. It pairs with TimerMpsPulseInitialize so that a
        /// reload does not add a second Tick handler.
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
        /// Ends the enlarged display of a rotary slider: one second after the last position change
        /// in pulse mode, the timer stops itself and shrinks that slider's font back to 4. Outside
        /// pulse mode the tick returns before stopping the timer, so the timer keeps firing every
        /// second until the mode is pulse again or the page unloads.
        /// </summary>
        private void TimerMpsPulse_Tick(object sender, EventArgs e)
        {
            if (MainWindow.m_device == null || sender == null)
            {
                return;
            }

            if (MainWindow.m_device.Sdk.WheelTuningMenu.MPS != (uint)WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_MPS_FUNCTION.MODE_PULSE)
            {
                return;
            }

            // Tag holds the array index set in TimerMpsPulseInitialize, 0 to 2 for rotaries 1 to
            // 3.
            int timerId = Convert.ToInt32((sender as DispatcherTimer).Tag);

            m_TimerMpsPulse[timerId].Stop();
            if (0 == timerId)
            {
                sldRot1.FontSize = 4;
            }
            else if (1 == timerId)
            {
                sldRot2.FontSize = 4;
            }
            else if (2 == timerId)
            {
                sldRot3.FontSize = 4;
            }
            else if (3 == timerId)
            {
                sldRot4.FontSize = 4;
            }
        }
    }
}
