/*
 * Shows which shifter button is pressed as a dot on a gear diagram and walks the user through an
 * H-shifter calibration, one gear at a time. On load the page binds to an anonymous object holding
 * the shared device and side panel, draws the current state once, subscribes to the device's
 * state-change event and applies a style to the toggle button and the logo. Unloading removes that
 * subscription again. Each state change queues a redraw on the dispatcher, and button clicks move
 * the calibration popup through neutral, reverse and gears one to seven, guarded by one shared
 * flag.
 */
using RaldeVex;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageshifter.xaml
    /// </summary>
    public partial class pageShifter : Page
    {
        /// <summary>
        /// True from the click on btnHShifterCal until the btnSevenSet step completes; it blocks a
        /// second start while calibration runs and makes each intermediate step button ignore
        /// clicks before calibration has begun.
        /// </summary>
        bool bHShifterCalVisisble; 

        #region Constructor, Destructor

        public pageShifter()
        {
            InitializeComponent();
        }

        public void DeviceSettingsChangedEventhandler()
        {
        }

        #endregion

        #region Page Loading events

        /// <summary>
        /// Event raised when the page is loaded.
        /// Setting the databinding for all user controls located in this page.
        /// See xaml code.
        /// </summary>
        /// <param name="sender">Standard formal parameter</param>
        /// <param name="e">Standard formal parameter</param>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // With no device the page stays unbound and nothing subscribes, which is why
            // Page_Unloaded makes the same check before unsubscribing.
            if (MainWindow.m_device == null)
            {
                return;
            }

            // XAML bindings on this page reach the device and the side panel through paths
            // starting with Device or SidePanel.
            DataContext = new
            {
                Device = MainWindow.m_device,
                SidePanel = MainWindow.m_sidepanel
            };

            // Draws once now so the dot matches the current button state before the first
            // state-change event arrives.
            UpdateGui();
            // Page_Unloaded removes this same handler, so each load paired with an unload leaves
            // no subscription behind.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged += UpdateGui;
            // Both style helpers run after the null check above; ApplyDeviceFamilyStyles reads
            // flags on MainWindow.m_device and has no check of its own.
            ApplyDeviceFamilyStyles();
            ApplyLogoStyle();
        }

        /// <summary>
        /// Event raised when the page is unloaded.
        /// Stops listening to device state changes.
        /// </summary>
        /// <param name="sender">Standard formal parameter</param>
        /// <param name="e">Standard formal parameter</param>
        void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device == null)
            {
                return;
            }

            // Removes the delegate added in Page_Loaded; it matches because both use the same
            // instance method UpdateGui.
            MainWindow.m_device.Hid.Col01.DeviceStateChanged -= UpdateGui;

        }

        #endregion


        /// <summary>
        /// The flags are tested in order Podium, ClubSport, CSL, and the first true one picks the
        /// style; when none is set the CSL style loaded at the start remains. Only
        /// tgbSettingsShifterPaddleMap receives the result.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            // 1. Définit le style de fallback (CSL)
            Style toggleStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];

            // 2. Vérifie si c'est un Podium pour surcharger
            if (MainWindow.m_device.isPodiumShifter)
            {
                toggleStyle = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isClubSportShifter)
            {
                toggleStyle = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isCSLShifter)
            {
                toggleStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            }

            // 3. Applique les styles
            tgbSettingsShifterPaddleMap.Style = toggleStyle;
        }

        /// <summary>
        /// Uses one fixed style resource, whatever the device family.
        /// </summary>
        private void ApplyLogoStyle()
        {
            Style logoStyle = (Style)Application.Current.Resources["LogoCSPShifter_Style"];
            imgLogoShifter.Style = logoStyle;
        }


        /// <summary>
        /// Dispatcher to update GUI shifter
        /// </summary>
        private void UpdateGui()
        {
            // BeginInvoke queues the redraw on the page's dispatcher and returns at once, so the
            // caller does not wait and the ellipses are only changed on the dispatcher's thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateGuiShifter();
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Update GUI shifter
        /// </summary>
        private void UpdateGuiShifter()
        {
            // The device can be absent when the queued redraw finally runs, so the check is
            // repeated here.
            if (MainWindow.m_device == null) return;

            // Becomes true at the first pressed button the scan handles; it decides whether both
            // dots are collapsed on later iterations.
            bool bbuttonfounded = false;
            // The scan starts at index 4 and the two jumps below skip ranges, so the indices
            // visited are 4, 5, 12 to 19, 28 and 29; for example after i = 5 the loop increments
            // to 6, which is moved to 12.
            for (int i = 4; i < 30; i++)
            {
                // Skip buttons no used in GUI view
                if (i == 6) i = 12;
                // After i = 19 the increment gives 20, moved to 28, so the last two indices
                // checked are 28 and 29.
                if (i == 20) i = 28;

                if (MainWindow.m_device.DeviceStateData.buttonState[i]) // Shifter Buttons pressed
                {
                    // In paddle mode indices 4 and 5 move the sequential dot and every other
                    // visited index moves the gear dot; otherwise 28 and 29 drive the sequential
                    // dot, 12 to 19 drive the gear dot and 4 and 5 are ignored.
                    if (MainWindow.m_device.Sdk.IsShifterPaddlesAsShifterSQEnabled)
                    {
                        if (i == 4 || i == 5)
                        {
                            // Sequential buttons
                            EllShifterDotSeq.Margin = FSUtilCpl.GearPositionGet(i);
                            EllShifterDotSeq.Visibility = Visibility.Visible;
                            // A later pressed index overwrites the margin set here, so when
                            // several buttons of the same kind are down the one with the highest
                            // index decides where that dot sits.
                            bbuttonfounded = true;
                        }
                        else
                        {
                            // Gear buttons
                            EllShifterDot.Margin = FSUtilCpl.GearPositionGet(i);
                            EllShifterDot.Visibility = Visibility.Visible;
                            bbuttonfounded = true;
                        }
                    }
                    else
                    {
                        if (i == 28 || i == 29)
                        {
                            // Sequential buttons
                            EllShifterDotSeq.Margin = FSUtilCpl.GearPositionGet(i);
                            EllShifterDotSeq.Visibility = Visibility.Visible;
                            bbuttonfounded = true;
                        }
                        else if(i > 11)
                        {
                            // Gear buttons
                            EllShifterDot.Margin = FSUtilCpl.GearPositionGet(i);
                            EllShifterDot.Visibility = Visibility.Visible;
                            bbuttonfounded = true;
                        }
                    }
                }

                // No button pressed
                if (!bbuttonfounded)
                {
                    // This runs at the end of each iteration while no handled button has been
                    // found yet, so both dots are collapsed as soon as an unpressed index is
                    // scanned before the first pressed one; once the flag is set, later iterations
                    // leave visibility alone.
                    EllShifterDot.Visibility = Visibility.Collapsed;
                    EllShifterDotSeq.Visibility = Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Click event for the shifter calibration buttons
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">Event arguments</param>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the control's Name, so these case labels must equal the x:Name values
            // of the buttons wired to this handler; a sender that is not a Button makes the cast
            // throw.
            string sName = ((Button)sender).Name;
            switch (sName)
            {
                case "btnHShifterCal":
                    if (bHShifterCalVisisble) // Do not enter again
                        break;
                    // Controls stay disabled for the whole calibration and are enabled again only
                    // in the btnSevenSet step.
                    MainWindow.m_device.Sdk.IsControlsEnabled = false;
                    // The opening call passes false; every later step passes true.
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, false);
                    ppuHShifterCal.Visibility = Visibility.Visible;
                    tblNeutralSet.Visibility = Visibility.Visible;
                    tblNeutralClick.Visibility = Visibility.Visible;
                    eGearNSet.Visibility = Visibility.Visible;
                    btnNeutralSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnNeutralSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    // Each intermediate step sends one calibration call, hides its own prompt,
                    // marker and button, and shows those of the next gear, so only one step button
                    // is visible at a time.
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblNeutralSet.Visibility = Visibility.Collapsed;
                    tblNeutralClick.Visibility = Visibility.Collapsed;
                    tblReverseSet.Visibility = Visibility.Visible;
                    tblReverseClick.Visibility = Visibility.Visible;
                    // The gear markers use Hidden rather than Collapsed, so they keep their place
                    // in the layout while invisible.
                    eGearNSet.Visibility = Visibility.Hidden;
                    eGearRSet.Visibility = Visibility.Visible;
                    btnNeutralSet.Visibility = Visibility.Collapsed;
                    btnReverseSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnReverseSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblReverseSet.Visibility = Visibility.Collapsed;
                    tblReverseClick.Visibility = Visibility.Collapsed;
                    tblOneSet.Visibility = Visibility.Visible;
                    tblOneClick.Visibility = Visibility.Visible;
                    eGearRSet.Visibility = Visibility.Hidden;
                    eGear1Set.Visibility = Visibility.Visible;
                    btnReverseSet.Visibility = Visibility.Collapsed;
                    btnOneSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnOneSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblOneSet.Visibility = Visibility.Collapsed;
                    tblOneClick.Visibility = Visibility.Collapsed;
                    tblTwoSet.Visibility = Visibility.Visible;
                    tblTwoClick.Visibility = Visibility.Visible;
                    eGear1Set.Visibility = Visibility.Hidden;
                    eGear2Set.Visibility = Visibility.Visible;
                    btnOneSet.Visibility = Visibility.Collapsed;
                    btnTwoSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnTwoSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblTwoSet.Visibility = Visibility.Collapsed;
                    tblTwoClick.Visibility = Visibility.Collapsed;
                    tblThreeSet.Visibility = Visibility.Visible;
                    tblThreeClick.Visibility = Visibility.Visible;
                    eGear2Set.Visibility = Visibility.Hidden;
                    eGear3Set.Visibility = Visibility.Visible;
                    btnTwoSet.Visibility = Visibility.Collapsed;
                    btnThreeSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnThreeSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblThreeSet.Visibility = Visibility.Collapsed;
                    tblThreeClick.Visibility = Visibility.Collapsed;
                    tblFourSet.Visibility = Visibility.Visible;
                    tblFourClick.Visibility = Visibility.Visible;
                    eGear3Set.Visibility = Visibility.Hidden;
                    eGear4Set.Visibility = Visibility.Visible;
                    btnThreeSet.Visibility = Visibility.Collapsed;
                    btnFourSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnFourSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblFourSet.Visibility = Visibility.Collapsed;
                    tblFourClick.Visibility = Visibility.Collapsed;
                    tblFiveSet.Visibility = Visibility.Visible;
                    tblFiveClick.Visibility = Visibility.Visible;
                    eGear4Set.Visibility = Visibility.Hidden;
                    eGear5Set.Visibility = Visibility.Visible;
                    btnFourSet.Visibility = Visibility.Collapsed;
                    btnFiveSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnFiveSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblFiveSet.Visibility = Visibility.Collapsed;
                    tblFiveClick.Visibility = Visibility.Collapsed;
                    tblSixSet.Visibility = Visibility.Visible;
                    tblSixClick.Visibility = Visibility.Visible;
                    eGear5Set.Visibility = Visibility.Hidden;
                    eGear6Set.Visibility = Visibility.Visible;
                    btnFiveSet.Visibility = Visibility.Collapsed;
                    btnSixSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnSixSet":
                    if (!bHShifterCalVisisble) // Calibration not started
                        break;
                    FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                    tblSixSet.Visibility = Visibility.Collapsed;
                    tblSixClick.Visibility = Visibility.Collapsed;
                    tblSevenSet.Visibility = Visibility.Visible;
                    tblSevenClick.Visibility = Visibility.Visible;
                    eGear6Set.Visibility = Visibility.Hidden;
                    eGear7Set.Visibility = Visibility.Visible;
                    btnSixSet.Visibility = Visibility.Collapsed;
                    btnSevenSet.Visibility = Visibility.Visible;
                    bHShifterCalVisisble = true;
                    break;
                case "btnSevenSet":
                    if (bHShifterCalVisisble) // Calibration in progress
                    {
                        // The final step re-enables controls before sending the last calibration
                        // call, then closes the popup and clears the flag so btnHShifterCal can
                        // start a new calibration.
                        MainWindow.m_device.Sdk.IsControlsEnabled = true;
                        FSUtilCpl.ShifterCalibration(MainWindow.m_device.Sdk.InterfaceCmdWheel, true);
                        tblSevenSet.Visibility = Visibility.Collapsed;
                        tblSevenClick.Visibility = Visibility.Collapsed;
                        eGear7Set.Visibility = Visibility.Hidden;
                        btnSevenSet.Visibility = Visibility.Collapsed;
                        ppuHShifterCal.Visibility = Visibility.Collapsed;
                        bHShifterCalVisisble = false;
                    }
                    break;
            }
        }
    }
}
