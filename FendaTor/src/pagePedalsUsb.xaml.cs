/*
 * Shows a USB pedal set's live axis readings on sliders and percentage labels, and lets the user
 * set gain, run rumble tests, calibrate axis limits and pick a product variant. On load the page
 * binds to MainWindow.m_deviceUsbPedals, styles its controls for the detected pedal family, sets
 * slider ranges and subscribes UpdateGui to the HID state-change event. Each state change is
 * posted to the UI dispatcher, which runs one of three axis-mapping paths (legacy, adapter or
 * direct USB) and then refreshes the calibration lock. Calibration and the manual-mode toggle
 * share one 1.5-second DispatcherTimer. Starting it sets a busy flag that greys the controls, its
 * tick sends a report trigger to the device, and the next state change after that clears the flag.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Threading;

using WelmeniaJalnerioSdkDll;
using RaldeVex;

using System.Web.Helpers;

namespace FendaTor
{
    /// <summary>
    /// Wize Pedals USB Driver page
    /// </summary>
    public partial class pagePedalsUsb : Page
    {
        /// <summary>
        /// Set to true in Page_Loaded once a USB pedal device exists; ApplyLogoStyle branches on it
        /// to choose between the USB pedal device and MainWindow.m_device.
        /// </summary>
        private Boolean isUsbPedals;

        // Dispatcher Timer
        private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Interval in milliseconds given to the calibration timer in TimerCalibrationInitialize;
        /// 1500 gives the 1.5-second wait before TimerTick sends the report trigger.
        /// </summary>
        private int m_DispatcherTick = 1500;  // 1.5 seconds.

        // Pedal calibration busy management
        private Boolean isBusy = false;
        /// <summary>
        /// Handshake between TimerTick and UpdateGuiUsbPedalsCalibration: the tick sets it, and the
        /// next calibration refresh clears both it and isBusy. The lock is therefore lifted by the
        /// first GUI update after the tick, not by the tick itself.
        /// </summary>
        private Boolean m_bWaitPostCalPedalInput = false;  // Wait before completing calibration/limit setup.


        public pagePedalsUsb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns without setting a DataContext when there is no USB pedal device. Otherwise order
        /// matters: isUsbPedals is set before ApplyLogoStyle reads it, slider ranges are set before
        /// UpdateGui paints the first values, and the variant list gets its ItemsSource before
        /// PrivatePedalsVariantUpdate selects an index in it.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_deviceUsbPedals == null) return;

            isUsbPedals = true;

            this.DataContext = MainWindow.m_deviceUsbPedals;
            // UpdateGui is called whenever Hid.Col01 raises DeviceStateChanged, which is what
            // keeps the axis display live; Page_Unloaded detaches it again.
            MainWindow.m_deviceUsbPedals.Hid.Col01.DeviceStateChanged += new DelegateDeviceStateChanged(UpdateGui);

            ApplyDeviceFamilyStyles();
            ApplyLogoStyle();
            ApplySliderSettings();

            // Calibration
            TimerCalibrationInitialize();

            // Variants
            lstPedalsVariant.ItemsSource = MainWindow.m_deviceUsbPedals.ListPedalsVariant;
            PrivatePedalsVariantUpdate();
            
            // Posts a first paint so the sliders show the current pedal positions without waiting
            // for the device to report a change.
            UpdateGui();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the guard in Page_Loaded: with no device, nothing was subscribed.
            if (MainWindow.m_deviceUsbPedals == null) return;

            // Removing a newly built delegate still detaches the handler added in Page_Loaded,
            // because delegate removal matches on target object and method, not on delegate
            // instance.
            MainWindow.m_deviceUsbPedals.Hid.Col01.DeviceStateChanged -= new DelegateDeviceStateChanged(UpdateGui);
        }

        private void TgbSettingsCspV3ManualModeEnableUsb_CheckChanged(object sender, RoutedEventArgs e)
        {
            // Toggling manual mode goes through the same busy lock as an axis calibration: the
            // page greys its settings, waits the timer's 1.5 seconds, then sends the report
            // trigger.
            TimerCalibrationStart();
        }

        /// <summary>
        /// CmdUsbGainChange parses its parameter as an integer, so the gain is passed as one.
        /// </summary>
        private void sldBRFUsb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on mouse release through the Preview event, so one drag sends a single gain
            // command rather than one per movement. The cast truncates, so a slider value of 37.8
            // is sent as 37, and nothing is sent when no device is present.
            MainWindow.m_deviceUsbPedals?.Sdk.CmdUsbGainChange.Execute((int)sldBRFUsb.Value);
        }

        /// <summary>
        /// Starts from the CSL style keys and overrides them by family. The checks run in order, so
        /// if more than one family flag were set, Podium would win over ClubSport and ClubSport
        /// over CSL.
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            // Defaults
            Style sldStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
            Style sldInputStyle = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
            Style btnStyle = (Style)Application.Current.Resources["CSLButtonStyle"];
            Style tgbStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];

            if (MainWindow.m_deviceUsbPedals.isPodiumPedalsUsb)
            {
                sldStyle = (Style)Application.Current.Resources["PodiumSliderStyle"];
                sldInputStyle = (Style)Application.Current.Resources["PodiumSliderInputFilledHiddenThumbStyle"];
                btnStyle = (Style)Application.Current.Resources["PodiumButtonStyle"];
                tgbStyle = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if (MainWindow.m_deviceUsbPedals.isClubSportPedalsUsb)
            {
                sldStyle = (Style)Application.Current.Resources["ClubSportSliderStyle"];
                sldInputStyle = (Style)Application.Current.Resources["ClubSportSliderInputFilledHiddenThumbStyle"];
                btnStyle = (Style)Application.Current.Resources["ClubSportButtonStyle"];
                tgbStyle = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];

            }
            else if (MainWindow.m_deviceUsbPedals.isCSLPedalsUsb)
            {
                // Repeats the defaults, so a CSL device and a device matching no flag get the same
                // styles.
                sldStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
                sldInputStyle = (Style)Application.Current.Resources["CSLSliderInputFilledHiddenThumbStyle"];
                btnStyle = (Style)Application.Current.Resources["CSLButtonStyle"];
                tgbStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            }

            // Input display
            sldClutch.Style = sldInputStyle;
            sldBrake.Style = sldInputStyle;
            sldThrottle.Style = sldInputStyle;
            sldHandbrake.Style = sldInputStyle;

            // Configuration
            sldBRFUsb.Style = sldStyle;
            sldBRGUsb.Style = sldStyle;

            // Mode
            tgbSettingsCspV3ManualModeEnableUsb.Style = tgbStyle;

            // Calibration
            btnBrakeMax.Style = btnStyle;
            btnBrakeMin.Style = btnStyle;
            btnClutchMax.Style = btnStyle;
            btnClutchMin.Style = btnStyle;
            btnHandbrakeMax.Style = btnStyle;
            btnHandbrakeMin.Style = btnStyle;
            btnThrottleMax.Style = btnStyle;
            btnThrottleMin.Style = btnStyle;

            // Brake rumble test
            btnTestRumbleBrake.Style = btnStyle;
            btnTestRumbleThrottle.Style = btnStyle;

            // Tooltips
            ResourceDictionary dict = new ResourceDictionary();
            // Loads the hint strings from the application's own component resources on each call,
            // so both hint keys used below have to be present in that dictionary.
            dict.Source = new Uri("/FendaTor;component/Strings/HintsEnglish.xaml", UriKind.RelativeOrAbsolute);

            // Legacy USB pedals get their own brake-rumble hint; all other USB pedals share the
            // standard one.
            if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsLegacy)
            {
                btnTestRumbleBrake.ToolTip = dict["HintBrakeRumbleLegacy"].ToString();
            }
            else
            {
                btnTestRumbleBrake.ToolTip = dict["HintBrakeRumble"].ToString();
            }

            // Forces a synchronous layout pass so the newly assigned styles are measured and
            // arranged right away rather than on the next layout cycle.
            UpdateLayout();
        }

        /// <summary>
        /// Picks the pedal logo by comparing the reported pedal type against one enum value at a
        /// time; a type not listed keeps the LogoCSPV3_Style default.
        /// </summary>
        private void ApplyLogoStyle()
        {
            //Defaults 
            Style logoStyle = (Style)Application.Current.Resources["LogoCSPV3_Style"];

            if (isUsbPedals) // Wize Pedals USB
            {
                if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    // Analog pedals are the only type whose logo also depends on the legacy flag:
                    // legacy analog shows the CSPV3 logo, other analog pedals the CSLP logo.
                    if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsLegacy)
                    {
                        logoStyle = (Style)Application.Current.Resources["LogoCSPV3_Style"];
                    }
                    else
                    {
                        logoStyle = (Style)Application.Current.Resources["LogoCSLP_Style"];
                    }
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSPV3_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLEPLC_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLPLCK_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLEP_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == MainWindow.m_deviceUsbPedals.Sdk.PedalsType)
                {
                    // CSLEPV2 pedals use the LogoCSLEPLCv2_Style image.
                    logoStyle = (Style)Application.Current.Resources["LogoCSLEPLCv2_Style"];
                }
            }
            else
            {
                // Same mapping against MainWindow.m_device, except that analog pedals always get
                // the CSLP logo here.
                if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == MainWindow.m_device.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLP_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == MainWindow.m_device.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSPV3_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == MainWindow.m_device.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLEPLC_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == MainWindow.m_device.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLPLCK_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == MainWindow.m_device.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLEP_Style"];
                }
                else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == MainWindow.m_device.Sdk.PedalsType)
                {
                    logoStyle = (Style)Application.Current.Resources["LogoCSLEPLCv2_Style"];
                }
            }

            imgLogoPedals.Style = logoStyle;
        }

        private void ApplySliderSettings()
        {
            // Legacy is checked first, so a device that reports both the legacy and the adapter
            // flag gets the legacy ranges.
            if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsLegacy)
            {
                // Legacy axes span 0..1024, with a tick every tenth (102.4), and the handbrake is
                // 8-bit. Only these two modes are set here. UpdateGuiUsbPedals sets its own
                // maximums on every change.
                double max = 0x0400;  // 1024 max.
                double dif = 102.4f;  // Decimal(102.4)

                sldThrottle.Maximum = max;
                sldThrottle.TickFrequency = dif;
                sldBrake.Maximum = max;
                sldBrake.TickFrequency = dif;
                sldClutch.Maximum = max;
                sldClutch.TickFrequency = dif;
                // The handbrake gets its own range; 255 / 10 = 25.5 gives it the same ten tick
                // steps as the pedals.
                sldHandbrake.Maximum = 0x00ff;
                sldHandbrake.TickFrequency = 25.5;
            }
            else if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsViaAdapter)
            {
                // The adapter path reads only throttle, brake and clutch, so the handbrake slider
                // keeps whatever range it already has. 255 / 10 = 25.5 gives ten tick steps.
                double max = 0x00ff;  // 255 max.
                double dif = 25.5;    // Decimal(25.5)

                sldThrottle.Maximum = max;
                sldThrottle.TickFrequency = dif;
                sldBrake.Maximum = max;
                sldBrake.TickFrequency = dif;
                sldClutch.Maximum = max;
                sldClutch.TickFrequency = dif;
            }
        }

        //=====================================================================
        // Gui updates
        //=====================================================================
        private void UpdateGui()
        {
            // Wraps the update in an action and posts it with BeginInvoke, so it runs on the
            // page's dispatcher thread whichever thread raises DeviceStateChanged, and the caller
            // does not wait for the repaint.
            Action action = new Action(() =>
            {
                // Checks for the device at the moment the queued action runs, not when it was
                // queued.
                if (MainWindow.m_deviceUsbPedals == null) return;

                // Exactly one axis-mapping path runs per update, chosen in the same order as in
                // ApplySliderSettings: legacy first, then adapter, then direct USB.
                if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsLegacy)
                {
                    UpdateGuiUsbPedalsLegacy();
                }
                else if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsViaAdapter)
                {
                    UpdateGuiUsbPedalsAdapter();
                }
                else
                {
                    UpdateGuiUsbPedals();
                }

                // The calibration lock is refreshed on every update, and this is how the busy
                // state set by TimerCalibrationStart gets cleared after TimerTick.
                UpdateGuiUsbPedalsCalibration();
            });
            // Posted at Normal priority, so queued updates run in arrival order and each reads the
            // device state current when it runs.
            Dispatcher.BeginInvoke(action, DispatcherPriority.Normal);
        }

        // Update direct from hardware for live in-game Gui updates.
        // Called thousands of times per second. (Aprox 2K)
        private void UpdateGuiUsbPedalsLegacy()
        {
            // Inverts each legacy reading against its full scale: a raw clutch reading of 768
            // becomes 1024 − 768 = 256, which shows 256 / 1024 × 100 = 25%. Pedals use the Rx, Ry
            // and Rz axes, and the handbrake uses Slider on a 0..255 scale.
            double v_ClutchPedalValue = 1024 - MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisRx;
            double v_BrakePedalValue = 1024 - MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisRy;
            double v_ThrottlePedalValue = 1024 - MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisRz;
            // Holds the inverted 0..255 handbrake position, not a percentage; the percentage is
            // worked out further down.
            double v_HandbrakeValuePercent = 255 - MainWindow.m_deviceUsbPedals.DeviceStateData.Slider;

            // Throttle
            if (sldThrottle.Value != v_ThrottlePedalValue)
            {
                sldThrottle.Value = v_ThrottlePedalValue;
                // Slider and label are rewritten only when the value changed, which keeps the
                // per-report cost low. The percentage divides by the slider's Maximum of 1024 from
                // ApplySliderSettings, and the int cast truncates: 1023 / 1024 × 100 = 99.9 shows
                // 99%.
                int v_ThrottleValuePercent = (int)(((double)v_ThrottlePedalValue / (double)sldThrottle.Maximum) * 100d);
                txtThrottle.Text = v_ThrottleValuePercent.ToString() + "%";
            }

            // Brake
            if (sldBrake.Value != v_BrakePedalValue)
            {
                sldBrake.Value = v_BrakePedalValue;
                int v_BrakeValuePercent = (int)(((double)v_BrakePedalValue / (double)sldBrake.Maximum) * 100d);
                txtBrake.Text = v_BrakeValuePercent.ToString() + "%";
            }

            // Clutch
            if (sldClutch.Value != v_ClutchPedalValue)
            {
                sldClutch.Value = v_ClutchPedalValue;
                int v_ClutchValuePercent = (int)(((double)v_ClutchPedalValue / (double)sldClutch.Maximum) * 100d);
                txtClutch.Text = v_ClutchValuePercent.ToString() + "%";
            }

            // Handbrake
            if (sldHandbrake.Value != v_HandbrakeValuePercent)
            {
                sldHandbrake.Value = v_HandbrakeValuePercent;
                // The percentage is on the 8-bit scale. For example, 127 / 255 * 100 = 49.8, which
                // shows 49%.
                int v_HandbrakeValuePercentDisp = (int)(((double)v_HandbrakeValuePercent / 255d) * 100d);
                txtHandbrake.Text = v_HandbrakeValuePercentDisp.ToString() + "%";
            }
        }

        // Update direct from hardware for live in-game Gui updates.
        // Called thousands of times per second. (Aprox 2K)
        private void UpdateGuiUsbPedalsAdapter()
        {
            // Maps the X, Y and Z axes straight to throttle, brake and clutch, with no inversion
            // and no handbrake axis. Maximum is 255 from ApplySliderSettings, so 128 shows 128 /
            // 255 × 100 = 50.2, truncated to 50%.
            double v_ThrottlePedalValue   = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisX;
            double v_BrakePedalValue      = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisY;
            double v_ClutchPedalValue     = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisZ;

            // Throttle (Gas) - Range min (0) to max (255)
            if (sldThrottle.Value != v_ThrottlePedalValue)
            {                
                sldThrottle.Value = v_ThrottlePedalValue;
                int v_ThrottleValuePercent = (int)(((double)v_ThrottlePedalValue / (double)sldThrottle.Maximum) * 100d);
                txtThrottle.Text = v_ThrottleValuePercent.ToString() + "%";
            }            

            // Brake - Range min (0) to max (255)
            if (sldBrake.Value != v_BrakePedalValue)
            {         
                sldBrake.Value = v_BrakePedalValue;
                int v_BrakeValuePercent = (int)(((double)v_BrakePedalValue / (double)sldBrake.Maximum) * 100d);
                txtBrake.Text = v_BrakeValuePercent.ToString() + "%";
            }
            
            // Clutch - Range min (0) to max (255)
            if (sldClutch.Value != v_ClutchPedalValue)
            {                
                sldClutch.Value = v_ClutchPedalValue;
                int v_ClutchValuePercent = (int)(((double)v_ClutchPedalValue / (double)sldClutch.Maximum) * 100d);
                txtClutch.Text = v_ClutchValuePercent.ToString() + "%";
            }

        }

        // Update direct from hardware for live in-game Gui updates.
        // Called thousands of times per second. (Aprox 2K)
        private void UpdateGuiUsbPedals()
        {
            // Maps X, Y and Z to throttle, brake and clutch, and Rx to the handbrake, without
            // inversion. Unlike the other paths, this one sets each slider's Maximum and
            // TickFrequency on every change, before Value. A WPF slider clamps Value to its
            // current Maximum, so setting Value first would cut a reading off at the old range.
            double v_ThrottlePedalValue   = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisX;
            double v_BrakePedalValue      = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisY;
            double v_ClutchPedalValue     = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisZ;
            double v_HandbrakePedalValue  = MainWindow.m_deviceUsbPedals.DeviceStateData.lAxisRx;

            //---------------------------------------------------------
            // Defaults 12-bit
            //---------------------------------------------------------
            double v_MaxLC = 0x0FFA;      // Decimal(4090)
            // 4090 / 10 ≈ 409 gives about ten ticks across the 12-bit range; a reading of 2045
            // shows 2045 / 4090 × 100 = 50%.
            double v_DifLC = 0x0199;      // Decimal(409)

            // Throttle
            if (sldThrottle.Value != v_ThrottlePedalValue)
            {
                sldThrottle.Maximum = v_MaxLC;
                sldThrottle.TickFrequency = v_DifLC;
                sldThrottle.Value = v_ThrottlePedalValue;
                int v_ThrottleValuePercent = (int)(((double)v_ThrottlePedalValue / (double)v_MaxLC) * 100d);
                txtThrottle.Text = v_ThrottleValuePercent.ToString() + "%";
            }

            //---------------------------------------------------------
            // Brake 16-bit loadcell
            //---------------------------------------------------------
            if (sldBrake.Value != v_BrakePedalValue)
            {
                // Only the brake can switch to a wider range, and only when the device has a brake
                // load cell and is one of the three listed pedal types. Any other load-cell type,
                // and every pedal without one, falls back to the 12-bit scale.
                if (MainWindow.m_deviceUsbPedals.Sdk.HasPedalBrakeLoadCell)
                {
                    if ((MainWindow.m_deviceUsbPedals.Sdk.PedalsType == JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK) ||
                        (MainWindow.m_deviceUsbPedals.Sdk.PedalsType == JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2) ||
                        (MainWindow.m_deviceUsbPedals.Sdk.PedalsType == JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC))
                    {
                        // On this scale a brake reading of 32676 shows 32676 / 65353 × 100 =
                        // 49.99, truncated to 49%.
                        double v_MaxBrakeLC = 65353;      // Decimal(65353)
                        double v_DifBrakeLC = 6553.5;     // Decimal(6553.5)

                        sldBrake.Maximum = v_MaxBrakeLC;
                        sldBrake.TickFrequency = v_DifBrakeLC;
                        sldBrake.Value = v_BrakePedalValue;
                        int v_BrakeValuePercent = (int)(((double)v_BrakePedalValue / (double)v_MaxBrakeLC) * 100d);
                        txtBrake.Text = v_BrakeValuePercent.ToString() + "%";
                    }
                    else
                    {
                        // Assigns the same 12-bit defaults again, so v_MaxLC stays 4090 for the
                        // clutch and handbrake below.
                        v_MaxLC = 0x0FFA;      // Decimal(4090)
                        v_DifLC = 0x0199;      // Decimal(409)

                        sldBrake.Maximum = v_MaxLC;
                        sldBrake.TickFrequency = v_DifLC;
                        sldBrake.Value = v_BrakePedalValue;
                        int v_BrakeValuePercent = (int)(((double)v_BrakePedalValue / (double)v_MaxLC) * 100d);
                        txtBrake.Text = v_BrakeValuePercent.ToString() + "%";
                    }
                }
                else
                {                
                    // Without a load cell, the brake uses the same 12-bit scale as the other
                    // pedals.
                    sldBrake.Maximum = v_MaxLC;
                    sldBrake.TickFrequency = v_DifLC;
                    sldBrake.Value = v_BrakePedalValue;
                    int v_BrakeValuePercent = (int)(((double)v_BrakePedalValue / (double)v_MaxLC) * 100d);
                    txtBrake.Text = v_BrakeValuePercent.ToString() + "%";
                }
            }
 
            // Clutch
            if (sldClutch.Value != v_ClutchPedalValue)
            {
                sldClutch.Maximum = v_MaxLC;
                sldClutch.TickFrequency = v_DifLC;
                sldClutch.Value = v_ClutchPedalValue;
                int v_ClutchValuePercent = (int)(((double)v_ClutchPedalValue / (double)v_MaxLC) * 100d);
                txtClutch.Text = v_ClutchValuePercent.ToString() + "%";
            }

            // Handbrake
            if (sldHandbrake.Value != v_HandbrakePedalValue)
            {
                // On this path the handbrake shares the 12-bit scale, unlike the legacy path's
                // 8-bit handbrake.
                sldHandbrake.Maximum = v_MaxLC;
                sldHandbrake.TickFrequency = v_DifLC;
                sldHandbrake.Value = v_HandbrakePedalValue;
                int v_HandbrakeValuePercent = (int)(((double)v_HandbrakePedalValue / (double)v_MaxLC) * 100d);
                txtHandbrake.Text = v_HandbrakeValuePercent.ToString() + "%";
            }
        }

        //=====================================================================
        // Wize Pedals USB Configuration
        //=====================================================================

        // Utility test signals
        private void btnTestCommand_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the clicked button's Name property; a button with any other name falls
            // through the switch and does nothing. Each rumble test goes through the device's
            // motor command interface, and then FSUtilCpl.TimerTempDisableButton is called with
            // 1600 and that button.
            switch (((Button)sender).Name)
            {
                case "btnTestRumbleThrottle":
                    FSUtilCpl.TestCmdMotorPedalGasSend(MainWindow.m_deviceUsbPedals.Sdk.InterfaceCmdUsbPedalsMotor);
                    FSUtilCpl.TimerTempDisableButton(1600, (Button)sender);
                    break;

                case "btnTestRumbleBrake":
                    FSUtilCpl.TestCmdMotorPedalBrakeSend(MainWindow.m_deviceUsbPedals.Sdk.InterfaceCmdUsbPedalsMotor);
                    FSUtilCpl.TimerTempDisableButton(1600, (Button)sender);
                    break;
            }
        }

        //=====================================================================
        // Wize Pedals USB Calibration
        //=====================================================================

        // Calibrations
        private void btnSettingsPedalLimitCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves all eight limit buttons, choosing axis and end (MIN or MAX) from
            // the button's Name. Each case sends the calibration command first and then starts the
            // busy timer, so the lock covers the whole wait before the report trigger.
            switch (((Button)sender).Name)
            {
                case "btnThrottleMax":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.GAS, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MAX);
                    TimerCalibrationStart();
                    break;

                case "btnThrottleMin":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.GAS, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MIN);
                    TimerCalibrationStart();
                    break;

                case "btnBrakeMax":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.BRAKE, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MAX);
                    TimerCalibrationStart();
                    break;

                case "btnBrakeMin":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.BRAKE, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MIN);
                    TimerCalibrationStart();
                    break;

                case "btnClutchMax":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.CLUTCH, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MAX);
                    TimerCalibrationStart();
                    break;

                case "btnClutchMin":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.CLUTCH, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MIN);
                    TimerCalibrationStart();
                    break;

                case "btnHandbrakeMax":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.HANDBRAKE, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MAX);
                    TimerCalibrationStart();
                    break;

                case "btnHandbrakeMin":
                    MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.AxisCalibrate(JalnerioSdkLibAdapter.PEDAL_AXIS.HANDBRAKE, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MIN);
                    TimerCalibrationStart();
                    break;
            }
        }

        //=====================================================================
        // Wize CSP v3 Pedal Calibration / Auto Calibration
        //=====================================================================
        private void TimerCalibrationInitialize()
        {
            // Only sets the interval and attaches TimerTick; the timer does not run until
            // TimerCalibrationStart calls Start.
            m_DispatcherTimer.Interval = TimeSpan.FromMilliseconds(m_DispatcherTick);
            m_DispatcherTimer.Tick += new EventHandler(TimerTick);
        }

        private void TimerCalibrationStart()
        {
            // Calibration lock
            isBusy = true;
            // Repaints the lock at once, so the controls grey out now instead of at the next
            // device report.
            UpdateGuiUsbPedalsCalibration();

            // Timer
            m_DispatcherTimer.Start();
        }

        // In order to give the driver enough time to mechanically set the
        // pedal to the end 1.5 seconds are given
        // When finished the calibration will be completed
        // automatically with the new set limits
        void TimerTick(object sender, EventArgs e)
        {
            // Sending a report trigger in the USB report inputs
            // will end the automatic calibration mode.
            if (MainWindow.m_deviceUsbPedals != null)
            {
                // Skips the trigger if the device is gone, but still sets the wait flag and stops
                // the timer, so the timer fires once per start.
                MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.PedalsUsbReportTrigger(MainWindow.m_deviceUsbPedals.Sdk.InterfaceCmdUsbPedals);
            }

            // Drivers must wait for calibration report inputs completed.
            m_bWaitPostCalPedalInput = true;

            m_DispatcherTimer.Stop();
        }

        /// <summary>
        /// Runs from TimerCalibrationStart and on every dispatched device update. It first consumes
        /// the post-tick flag, so isBusy turns false on the first call after TimerTick.
        /// </summary>
        private void UpdateGuiUsbPedalsCalibration()
        {
            // Pedal calibration busy management
            if (m_bWaitPostCalPedalInput == true)
            {
                // Resets both flags together, so one tick clears the lock exactly once.
                isBusy = false;
                m_bWaitPostCalPedalInput = false;
            }

            // In manual mode the busy overlay and the settings and test groups follow isBusy. With
            // manual mode off they stay shown and enabled whatever isBusy is.
            if (MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsManualModeEnabled)
            {
                grdStatusPedalsBusy.Visibility = (isBusy ? Visibility.Visible : Visibility.Collapsed);
                grbPedalSettings.IsEnabled = (isBusy ? IsEnabled = false : IsEnabled = true);
                grbPedalFunctionTests.IsEnabled = (isBusy ? IsEnabled = false : IsEnabled = true);
            }
            else
            {
                grdStatusPedalsBusy.Visibility = Visibility.Collapsed;
                grbPedalSettings.IsEnabled = true;
                grbPedalFunctionTests.IsEnabled = true;
            }

            // Input display
            pnlPedalValues.Opacity = (isBusy ? 0.5 : 1.0);
            // Applies in both modes: while busy, the value panel is dimmed to half opacity and the
            // calibration panel is disabled.
            pnlPedalsCalibration.IsEnabled = ((isBusy == true) ? false : true);
        }

        //=====================================================================
        // Pedal Variants for new product launches
        //=====================================================================
        private void lstPedalsVariant_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignored while the variant list is hidden. Pictures on the device and the side panel
            // change only when an item is selected, but the index is saved in any case. With no
            // selection SelectedIndex is -1, and PrivatePedalsVariantUpdate turns any out-of-range
            // stored index into item 0 when loading.
            if (!MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsVariantListVisible) return;

            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            // Get the selected Variant
            DeviceVariant tmpVariant = lstPedalsVariant.SelectedItem as DeviceVariant;

            // Set the product image right panel
            if (tmpVariant != null)
            {                
                MainWindow.m_deviceUsbPedals.PicPedalsUsb = tmpVariant.PicDeviceVariant;
                MainWindow.m_sidepanel.PicPedalsUsb = tmpVariant.PicDeviceVariant;
            }
            // Passes the adapter flag as the third argument, the same as the LoadPedalsVariant
            // call in PrivatePedalsVariantUpdate.
            MainWindow.m_deviceUsbPedals.SavePedalsVariant(lstPedalsVariant.SelectedIndex, true, MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsViaAdapter);
        }

        /// <summary>
        /// Restores the saved variant when the page loads and shows its picture; an empty list
        /// leaves the selection and the images unchanged.
        /// </summary>
        private void PrivatePedalsVariantUpdate()
        {
            if (!MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsVariantListVisible) return;

            // Wize Left Panel Base Pedal image                        
            if (MainWindow.m_deviceUsbPedals.ListPedalsVariant.Count > 0)
            {
                // Reload the current variant
                int tmpItemIndex = MainWindow.m_deviceUsbPedals.LoadPedalsVariant(true, MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsViaAdapter);
                // Any stored index outside the list, such as -1 or one equal to Count, selects the
                // first item instead; with three variants, a stored 3 becomes 0.
                if (tmpItemIndex < 0 || tmpItemIndex >= MainWindow.m_deviceUsbPedals.ListPedalsVariant.Count)
                {
                    lstPedalsVariant.SelectedIndex = 0;  // Select the first item
                }
                else
                {
                    // Found (Index 0 list should always have a value)
                    lstPedalsVariant.SelectedIndex = tmpItemIndex;
                }

                // Get selected Variant
                DeviceVariant tmpVariant = lstPedalsVariant.SelectedItem as DeviceVariant;

                // Set the product image right panel
                if (tmpVariant != null)
                {
                    // Sets the same two image targets as the click handler, so the device and the
                    // side panel show the same variant picture.
                    MainWindow.m_deviceUsbPedals.PicPedalsUsb = tmpVariant.PicDeviceVariant;
                    MainWindow.m_sidepanel.PicPedalsUsb = tmpVariant.PicDeviceVariant;
                }
            }
        }

        //=====================================================================
        // Pedal reset auto calibration
        //=====================================================================
        private void btnAutoCalibrationReset_Click(object sender, RoutedEventArgs e)
        {
            // Acts only for pedals connected directly over USB with manual mode off; in any other
            // state the click does nothing and shows no message. Otherwise it turns the device's
            // calibration mode on and then confirms with a message box.
            if (MainWindow.m_deviceUsbPedals.Sdk.IsPedalsConnectedViaUsb && !MainWindow.m_deviceUsbPedals.Sdk.IsUsbPedalsManualModeEnabled)
            {
                // Note: When testing this it was also found having to restart
                // the device to complete the auto re-calibration process.
                MainWindow.m_deviceUsbPedals.Sdk.CommandUsbPedalsConfig.CalibrationModeSet(true);
                MessageBox.Show("Pedals calibration has been reset.", "Pedals Settings", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        //=====================================================================
        // USB Adapter
        //=====================================================================
        private void btnUsbAdapterModeChange_Click(object sender, RoutedEventArgs e)
        {
            // Asks the SDK to put the USB adapter into bootloader mode, passing PEDAL as the
            // device type.
            MainWindow.m_deviceUsbPedals.Sdk.UsbAdapterBootloaderModeSet(JalnerioSdkLibAdapter.FS_DEVICE_TYPE.PEDAL);
        }
    }
}
