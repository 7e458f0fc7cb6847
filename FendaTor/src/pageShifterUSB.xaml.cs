/*
 * Shows the live state of the USB shifter and runs a step-by-step H-shifter calibration wizard for
 * it. Page_Loaded binds the page to the shared device and subscribes UpdateGui to its state-change
 * event, and Page_Unloaded unsubscribes it again. Each state change is queued onto the UI
 * dispatcher, where UpdateGuiShifter moves one of two dots to match the pressed shifter buttons.
 * The calibration wizard is a single click handler that walks through neutral, reverse and gears
 * one to seven in a fixed order, guarded by bHShifterCalVisisble.
 */
using RaldeVex;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageShifterUSB.xaml
    /// </summary>
    public partial class pageShifterUSB : Page
    {
        /// <summary>
        /// True while a calibration session is open: the start button sets it and the last step
        /// clears it. Every step handler checks it, so step clicks do nothing outside a session and
        /// the start button cannot begin a second session while one is open.
        /// </summary>
        private bool bHShifterCalVisisble = false;

        public pageShifterUSB()
        {
            InitializeComponent();
        }

        // LOADED
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // With no shifter device, the page gets no DataContext, no event subscription and
            // neither style below.
            if (null == MainWindow.m_deviceUsbShifter)
                return;

            // The anonymous object exposes the device as "dev" and the side panel as "p" for the
            // XAML bindings; its properties are read-only, so the bindings can only read these two
            // objects.
            this.DataContext = new { dev = MainWindow.m_deviceUsbShifter, p = MainWindow.m_sidepanel };

            // Each Loaded adds one handler and each Unloaded removes one, so the two must stay
            // paired; without the removal the device would keep calling UpdateGui on a page that
            // is no longer shown.
            MainWindow.m_deviceUsbShifter.Hid.Col01.DeviceStateChanged += new DelegateDeviceStateChanged(UpdateGui);

            // CSP Banner
            imgLogoShifter.Style = (Style)Application.Current.Resources["LogoCSPShifter_Style"];

            //
            // SETTINGS
            //
            tgbSettingsShifterPaddleMap.Style = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
        }        

        // UNLOADED
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null == MainWindow.m_deviceUsbShifter)
                return;

            MainWindow.m_deviceUsbShifter.Hid.Col01.DeviceStateChanged -= UpdateGui;
        }

        // UPDATE GUI
        private void UpdateGui()
        {
            if (null == MainWindow.m_deviceUsbShifter)
                return;

            // BeginInvoke queues the update on the page's dispatcher, because the controls may
            // only be changed on that thread, and it returns at once without waiting for the
            // redraw.
            Dispatcher.BeginInvoke(new Action(() => { UpdateGuiShifter(); }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Update the GUI for the shifter's HID data. 
        /// </summary>
        private void UpdateGuiShifter()
        {
            // Set once any pressed button has been seen in the scan; after that, released buttons
            // no longer hide the dots.
            bool bShifterDetextected = false;

            // Scans buttons 0 to 15. Buttons 8 and 9 move the sequential dot and every other
            // pressed button moves the H dot. A released button hides both dots only if no pressed
            // button came before it in the scan. Example: only button 3 pressed, so i=0..2 hide
            // both dots, i=3 shows the H dot, and i=4..15 change nothing. The H dot is shown and
            // the sequential dot stays hidden. With nothing pressed, both dots end hidden.
            for (int i = 0; i < 16; i++)
            {
                if(MainWindow.m_deviceUsbShifter.DeviceStateData.buttonState[i])
                {
                    //Sequential
                    if (i == 8 || i == 9)
                    {
                        // GearViaUsbPositionGet maps the button index to a Thickness, and the dot
                        // is positioned by its margin.
                        EllShifterDotSeq.Margin = FSUtilCpl.GearViaUsbPositionGet(i);
                        EllShifterDotSeq.Visibility = Visibility.Visible;
                    }

                    //H Shifter
                    else
                    {
                        EllShifterDot.Margin = FSUtilCpl.GearViaUsbPositionGet(i);
                        EllShifterDot.Visibility = Visibility.Visible;
                    }

                    bShifterDetextected = true;
                }
                else
                {
                    // no shifter detected
                    if (!bShifterDetextected)
                    {
                        EllShifterDot.Visibility = Visibility.Hidden;
                        EllShifterDotSeq.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// All wizard buttons share this handler and are told apart by their XAML Name, so a
        /// renamed button falls through the switch and does nothing.
        /// </summary>
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;

            switch(b.Name)
            {
                case "btnHShifterCal":
                    // Opens the popup with only the neutral prompt and button, and disables the
                    // start button until the final step enables it again.
                    if(!bHShifterCalVisisble && null != MainWindow.m_deviceUsbShifter)
                    {
                        btnHShifterCal.IsEnabled = false;
                        ppuHShifterCal.Visibility = Visibility.Visible;
                        tblNeutralSet.Visibility = Visibility.Visible;
                        tblNeutralClick.Visibility = Visibility.Visible;
                        eGearNSet.Visibility = Visibility.Visible;
                        btnNeutralSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }                    
                    break;

                case "btnNeutralSet":
                    // Each step button is made visible only by the step before it, and it hides
                    // itself when clicked. This enforces the order neutral, reverse, then gears
                    // one to seven.
                    if(bHShifterCalVisisble)
                    {
                        // Sends this step's code and then advances the prompts. Gear markers are
                        // Collapsed so they take no layout space, while text blocks and buttons
                        // are only Hidden and keep their space.
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x80);
                        tblNeutralSet.Visibility = Visibility.Hidden;
                        tblNeutralClick.Visibility = Visibility.Hidden;
                        tblReverseSet.Visibility = Visibility.Visible;
                        tblReverseClick.Visibility = Visibility.Visible;
                        eGearNSet.Visibility = Visibility.Collapsed;
                        eGearRSet.Visibility = Visibility.Visible;
                        btnNeutralSet.Visibility = Visibility.Hidden;
                        btnReverseSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnReverseSet":
                    if (bHShifterCalVisisble)
                    {
                        // The codes rise by one per step: neutral 0x80, reverse 0x81, gear one
                        // 0x82 and so on up to gear seven 0x88.
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x81);
                        tblReverseSet.Visibility = Visibility.Hidden;
                        tblReverseClick.Visibility = Visibility.Hidden;
                        tblOneSet.Visibility = Visibility.Visible;
                        tblOneClick.Visibility = Visibility.Visible;
                        eGearRSet.Visibility = Visibility.Collapsed;
                        eGear1Set.Visibility = Visibility.Visible;
                        btnReverseSet.Visibility = Visibility.Hidden;
                        btnOneSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnOneSet":
                    if (bHShifterCalVisisble)
                    {
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x82);
                        tblOneSet.Visibility = Visibility.Hidden;
                        tblOneClick.Visibility = Visibility.Hidden;
                        tblTwoSet.Visibility = Visibility.Visible;
                        tblTwoClick.Visibility = Visibility.Visible;
                        eGear1Set.Visibility = Visibility.Collapsed;
                        eGear2Set.Visibility = Visibility.Visible;
                        btnOneSet.Visibility = Visibility.Hidden;
                        btnTwoSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnTwoSet":
                    if (bHShifterCalVisisble)
                    {
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x83);
                        tblTwoSet.Visibility = Visibility.Hidden;
                        tblTwoClick.Visibility = Visibility.Hidden;
                        tblThreeSet.Visibility = Visibility.Visible;
                        tblThreeClick.Visibility = Visibility.Visible;
                        eGear2Set.Visibility = Visibility.Collapsed;
                        eGear3Set.Visibility = Visibility.Visible;
                        btnTwoSet.Visibility = Visibility.Hidden;
                        btnThreeSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnThreeSet":
                    if (bHShifterCalVisisble)
                    {
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x84);
                        tblThreeSet.Visibility = Visibility.Hidden;
                        tblThreeClick.Visibility = Visibility.Hidden;
                        tblFourSet.Visibility = Visibility.Visible;
                        tblFourClick.Visibility = Visibility.Visible;
                        eGear3Set.Visibility = Visibility.Collapsed;
                        eGear4Set.Visibility = Visibility.Visible;
                        btnThreeSet.Visibility = Visibility.Hidden;
                        btnFourSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnFourSet":
                    if (bHShifterCalVisisble)
                    {
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x85);
                        tblFourSet.Visibility = Visibility.Hidden;
                        tblFourClick.Visibility = Visibility.Hidden;
                        tblFiveSet.Visibility = Visibility.Visible;
                        tblFiveClick.Visibility = Visibility.Visible;
                        eGear4Set.Visibility = Visibility.Collapsed;
                        eGear5Set.Visibility = Visibility.Visible;
                        btnFourSet.Visibility = Visibility.Hidden;
                        btnFiveSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnFiveSet":
                    if (bHShifterCalVisisble)
                    {
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x86);
                        tblFiveSet.Visibility = Visibility.Hidden;
                        tblFiveClick.Visibility = Visibility.Hidden;
                        tblSixSet.Visibility = Visibility.Visible;
                        tblSixClick.Visibility = Visibility.Visible;
                        eGear5Set.Visibility = Visibility.Collapsed;
                        eGear6Set.Visibility = Visibility.Visible;
                        btnFiveSet.Visibility = Visibility.Hidden;
                        btnSixSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnSixSet":
                    if (bHShifterCalVisisble)
                    {
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x87);
                        tblSixSet.Visibility = Visibility.Hidden;
                        tblSixClick.Visibility = Visibility.Hidden;
                        tblSevenSet.Visibility = Visibility.Visible;
                        tblSevenClick.Visibility = Visibility.Visible;
                        eGear6Set.Visibility = Visibility.Collapsed;
                        eGear7Set.Visibility = Visibility.Visible;
                        btnSixSet.Visibility = Visibility.Hidden;
                        btnSevenSet.Visibility = Visibility.Visible;
                        bHShifterCalVisisble = true;
                    }
                    break;

                case "btnSevenSet":
                    if (bHShifterCalVisisble)
                    {
                        // Closes the session. The start button is enabled again, and lines further
                        // down hide the popup and clear the session flag.
                        btnHShifterCal.IsEnabled = true;

                        // 0x00 is sent right after the last gear's 0x88 and only in this step, so
                        // it closes the sequence that began with 0x80.
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x88);
                        MainWindow.m_deviceUsbShifter.Sdk.UsbShifterCalibrate(0x00);

                        tblSevenSet.Visibility = Visibility.Hidden;
                        tblSevenClick.Visibility = Visibility.Hidden;
                        eGear7Set.Visibility = Visibility.Collapsed;
                        btnSevenSet.Visibility = Visibility.Hidden;
                        ppuHShifterCal.Visibility = Visibility.Hidden;
                        // Cleared so that a later click on the start button can open a new
                        // session.
                        bHShifterCalVisisble = false;
                        // Only the final step clears this device flag, so a session abandoned
                        // partway leaves it unchanged.
                        MainWindow.m_deviceUsbShifter.Sdk.IsShifterViaUSBCalibrationRequired = false;
                    }                    
                    break;
            }
        }        

        private void btnUsbAdapterModeChange_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no shifter device is connected.
            if (null == MainWindow.m_deviceUsbShifter)
                return;

            // Asks the adapter to enter bootloader mode, passing the shifter as the device type.
            MainWindow.m_deviceUsbShifter.Sdk.UsbAdapterBootloaderModeSet(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_TYPE.SHIFTER);
        }
    }
}
