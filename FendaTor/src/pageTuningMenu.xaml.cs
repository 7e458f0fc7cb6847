using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageTuningMenu.xaml
    /// </summary>
    public partial class pageTuningMenu : System.Windows.Controls.Page
    {
        System.Windows.Threading.DispatcherTimer m_DispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        private bool m_bFirstModeToggle = true;

        public pageTuningMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reload controls and refresh
        /// </summary>
        public void DeviceSettingsChangedEventhandler()
        {
            // This assumes m_device is not null. The steering wheel family is set again before the
            // styles are re-applied.
            MainWindow.m_device.SetDeviceFamilySteeringWheel();
            RefreshUIElements();
        }

        /// <summary>
        /// Handles Page Loaded event.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // When both a device and USB pedals are present, the device wins and the USB pedal
            // panel stays hidden.
            if (MainWindow.m_device != null)
            {
                /* The device object of the main window becomes the data context of this page,
                 * so the controls of this page bind to the fields of the device object.
                 */
                this.DataContext = MainWindow.m_device;
                // A read of the tuning menu announces itself with an empty property name; the
                // radio buttons then show the read values.
                if (MainWindow.m_device.Sdk.WheelTuningMenu != null)
                    MainWindow.m_device.Sdk.WheelTuningMenu.PropertyChanged += WheelTuningMenu_PropertyChanged;
            }
            else if (MainWindow.m_deviceUsbPedals != null)
            {
                this.DataContext = MainWindow.m_deviceUsbPedals;
                // The dock panel and the group box both start collapsed in XAML, so both must be
                // shown. Nothing on this page collapses them again.
                dpUsbPedalSettings.Visibility = Visibility.Visible;
                gbUsbPedalSettings.Visibility = Visibility.Visible;
            }
            RefreshUIElements();
        }

        /// <summary>
        /// Handles Page Unloaded event.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_device != null && MainWindow.m_device.Sdk != null && MainWindow.m_device.Sdk.WheelTuningMenu != null)
                MainWindow.m_device.Sdk.WheelTuningMenu.PropertyChanged -= WheelTuningMenu_PropertyChanged;
        }

        /// <summary>
        /// Raised on the tuning menu's thread: an empty name after each read, MPS or ACP after a
        /// change of those.
        /// </summary>
        private void WheelTuningMenu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "MPS" || e.PropertyName == "ACP")
                Dispatcher.BeginInvoke(new Action(UpdateGuiRadioButtons));
        }

        /// <summary>
        /// Checks the radio button whose CommandParameter is the device's current setup, MPS and
        /// ACP value. SA and SC carry the standard index (device index + 6), the others the device
        /// index, so the mode decides which row holds the current setup. rbtMpsEncAS sends no
        /// value and is left as it is.
        /// </summary>
        private void UpdateGuiRadioButtons()
        {
            if (MainWindow.m_device == null || MainWindow.m_device.Sdk == null || MainWindow.m_device.Sdk.WheelTuningMenu == null)
                return;
            FSWheelTuningMenu tm = MainWindow.m_device.Sdk.WheelTuningMenu;

            int setupIndex = tm.IsSimplifiedMode ? tm.StandardUserSetupIndex : tm.AdvancedUserSetupIndex;
            FSUtilCpl.RadioButtonsCheck(setupIndex, rbtSetSA, rbtSetSC, rbtSetAA, rbtSetA1, rbtSetA2, rbtSetA3, rbtSetA4, rbtSetA5);
            FSUtilCpl.RadioButtonsCheck(setupIndex, rbtSet1, rbtSet2, rbtSet3, rbtSet4, rbtSet5);
            FSUtilCpl.RadioButtonsCheck(tm.MPS, rbtMpsAuto, rbtMpsEnc, rbtMpsConst, rbtMpsPulse);
            FSUtilCpl.RadioButtonsCheck(tm.MPS, rbtMpsPulseAS, rbtMpsConstAS, rbtMpsAutoAS);
            FSUtilCpl.RadioButtonsCheck(tm.MPS, rbtMpsPulseASMissingEnc, rbtMpsConstASMissingEnc, rbtMpsAutoASMissingEnc);
            FSUtilCpl.RadioButtonsCheck(tm.ACP, rbtApmCbP, rbtApmCH, rbtApmBt, rbtApmAnA);
        }

        /// <summary>
        /// Refreshes UI elements based on the device family.
        /// </summary>
        private void RefreshUIElements()
        {
            // The null checks run inside the queued delegate, when it executes.
            // ApplyDeviceFamilyStyles relies on them, since it reads m_device and Sdk without
            // checking.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // With only USB pedals connected, m_device is null, so the controls keep the
                // styles set in XAML.
                if (MainWindow.m_device == null)
                    return;
                if (MainWindow.m_device.Sdk == null)
                    return;

                ApplyDeviceFamilyStyles();
                UpdateGuiRadioButtons();
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Applies device-family specific styles (colours) to sliders and toggle buttons
        /// </summary>
        private void ApplyDeviceFamilyStyles()
        {
            //init prossible device styles
            Style sldStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
            // Each style starts as the CSL variant, so hardware with no matching family flag is
            // shown in CSL colours.
            Style rdbStyle = (Style)Application.Current.Resources["CSLRadioButtonStyle"];
            Style btnStyle = (Style)Application.Current.Resources["CSLButtonStyle"];
            Style tgbStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            Style rdbRimStyle = (Style)Application.Current.Resources["CSLRadioButtonStyle"];
            Style tgbRimStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            Style sldRimStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
            Style sldPedalsStyle = (Style)Application.Current.Resources["CSLSliderStyle"];

            //wheel base
            if (MainWindow.m_device.isPodiumWheelBase)
            {
                // Only the first matching flag counts, checked in the order Podium, ClubSport,
                // CSL.
                sldStyle = (Style)Application.Current.Resources["PodiumSliderStyle"];
                rdbStyle = (Style)Application.Current.Resources["PodiumRadioButtonStyle"];
                btnStyle = (Style)Application.Current.Resources["PodiumButtonStyle"];
                tgbStyle = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isClubSportWheelBase)
            {
                sldStyle = (Style)Application.Current.Resources["ClubSportSliderStyle"];
                rdbStyle = (Style)Application.Current.Resources["ClubSportRadioButtonStyle"];
                btnStyle = (Style)Application.Current.Resources["ClubSportButtonStyle"];
                tgbStyle = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
            }
            else if (MainWindow.m_device.isCSLWheelBase)
            {
                sldStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
                rdbStyle = (Style)Application.Current.Resources["CSLRadioButtonStyle"];
                btnStyle = (Style)Application.Current.Resources["CSLButtonStyle"];
                tgbStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
            }

            //steering wheel
            if (MainWindow.m_device.isPodiumSteeringWheel)
            {
                rdbRimStyle = (Style)Application.Current.Resources["PodiumRadioButtonStyle"];
                tgbRimStyle = (Style)Application.Current.Resources["PodiumToggleButtonStyle"];
                sldRimStyle = (Style)Application.Current.Resources["PodiumSliderStyle"];
            }
            else if (MainWindow.m_device.isClubSportSteeringWheel)
            {
                rdbRimStyle = (Style)Application.Current.Resources["ClubSportRadioButtonStyle"];
                tgbRimStyle = (Style)Application.Current.Resources["ClubSportToggleButtonStyle"];
                sldRimStyle = (Style)Application.Current.Resources["ClubSportSliderStyle"];
            }
            else if (MainWindow.m_device.isCSLSteeringWheel)
            {
                rdbRimStyle = (Style)Application.Current.Resources["CSLRadioButtonStyle"];
                tgbRimStyle = (Style)Application.Current.Resources["CSLToggleButtonStyle"];
                sldRimStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
            }

            //pedals
            if (MainWindow.m_device.isPodiumPedals)
            {
                // Pedals are checked in a different order from the wheel base and steering wheel:
                // Podium, CSL, ClubSport.
                sldPedalsStyle = (Style)Application.Current.Resources["PodiumSliderStyle"];
            }
            else if (MainWindow.m_device.isCSLPedals)
            {
                sldPedalsStyle = (Style)Application.Current.Resources["CSLSliderStyle"];
            }
            else if (MainWindow.m_device.isClubSportPedals)
            {
                sldPedalsStyle = (Style)Application.Current.Resources["ClubSportSliderStyle"];
            }


            //wheel base settings style
            tgbSettingsModeToggle.Style = tgbStyle;
            rbtSetSA.Style = rdbStyle;
            rbtSetSC.Style = rdbStyle;
            rbtSetAA.Style = rdbStyle;
            rbtSetA1.Style = rdbStyle;
            rbtSetA2.Style = rdbStyle;
            rbtSetA3.Style = rdbStyle;
            rbtSetA4.Style = rdbStyle;
            rbtSetA5.Style = rdbStyle;
            btnTmResetAdvancedMode.Style = btnStyle;
            rbtSet1.Style = rdbStyle;
            rbtSet2.Style = rdbStyle;
            rbtSet3.Style = rdbStyle;
            rbtSet4.Style = rdbStyle;
            rbtSet5.Style = rdbStyle;
            btnTmReset.Style = btnStyle;
            sldDPR.Style = sldStyle;
            sldFEI.Style = sldStyle;
            sldFFB.Style = sldStyle;
            sldFOR.Style = sldStyle;
            sldINT.Style = sldStyle;
            sldNDP.Style = sldStyle;
            sldNFR.Style = sldStyle;
            sldNIN.Style = sldStyle;
            sldSEN.Style = sldStyle;
            sldDRI.Style = sldStyle;
            sldSPR.Style = sldStyle;
            tgbSettingsFFBLinearityEnable.Style = tgbStyle;
            tgbSettingsFFBLinearityASEnable.Style = tgbStyle;
            //steering wheel style
            tgbSettingsSHOAS.Style = tgbRimStyle;
            rbtApmAnA.Style = rdbRimStyle;
            rbtApmBt.Style = rdbRimStyle;
            rbtApmCbP.Style = rdbRimStyle;
            rbtApmCH.Style = rdbRimStyle;
            rbtMpsAuto.Style = rdbRimStyle;
            rbtMpsConst.Style = rdbRimStyle;
            rbtMpsEnc.Style = rdbRimStyle;
            rbtMpsPulse.Style = rdbRimStyle;
            rbtMpsAutoAS.Style = rdbRimStyle;
            rbtMpsEncAS.Style = rdbRimStyle;
            rbtMpsConstAS.Style = rdbRimStyle;
            rbtMpsPulseAS.Style = rdbRimStyle;
            rbtMpsAutoASMissingEnc.Style = rdbRimStyle;
            rbtMpsConstASMissingEnc.Style = rdbRimStyle;
            rbtMpsPulseASMissingEnc.Style = rdbRimStyle;
            sldCBP.Style = sldRimStyle;
            //pedal styles
            sldBRF.Style = sldPedalsStyle;
            sldBRG.Style = sldPedalsStyle;
            // sldBLI always gets the ClubSport slider style, whatever hardware is connected.
            sldBLI.Style = (Style)Application.Current.Resources["ClubSportSliderStyle"];
            //other settings style
            sldSHO.Style = sldStyle;

            //refresh hints
            ResourceDictionary rd = new ResourceDictionary();
            // Hints are always read from the English hint dictionary, which is loaded anew on each
            // refresh.
            rd.Source = new Uri("/FendaTor;component/Strings/HintsEnglish.xaml", UriKind.RelativeOrAbsolute);

            // The FFS toggle and its label always show the same hint, chosen by whether the tuning
            // menu FFS is enabled.
            if (MainWindow.m_device.Sdk.IsTuningMenuFFSEnabled)
                tgbSettingsFFBLinearityASEnable.ToolTip = rd["HintFFS"].ToString();
            else
                tgbSettingsFFBLinearityASEnable.ToolTip = rd["HintFFSDisabled"].ToString();

            if (MainWindow.m_device.Sdk.IsTuningMenuFFSEnabled)
                txtFFS.ToolTip = rd["HintFFS"].ToString();
            else
                txtFFS.ToolTip = rd["HintFFSDisabled"].ToString();
        }

        //call start timer method after each tuning menu setting change
        private void TimerTuningSettingsChangeStart(int DelayInSeconds = 3)
        {
            //setup timer for timeout
            m_DispatcherTimer.Interval = System.TimeSpan.FromMilliseconds(DelayInSeconds * 1000);
            // The interval is DelayInSeconds * 1000 ms: 3 gives 3000 ms, 10 gives 10000 ms.
            m_DispatcherTimer.Tick += new System.EventHandler(TimerTick);
            m_DispatcherTimer.Start();
        }

        //timer tick re-enables the controls once the tuning menu change is done
        private void TimerTick(object sender, System.EventArgs e)
        {
            // Re-enables both the mode and reset controls and the setting groups, whichever of
            // them the change disabled, and hides the reset notice.
            ModeAndResetControlTemporaryDisable(true);
            OnResetControlSettings(true);
            if (MainWindow.m_device != null)
            {
                // Clears the device's mode-changed flag once the lock period ends. This is skipped
                // when no device is present.
                MainWindow.m_device.Sdk.WheelTuningMenu.ModeChanged = false;
            }
            // Stopping here makes each start produce a single tick.
            m_DispatcherTimer.Stop();
        }

        /// <summary>
        /// Tuning menu settings re-set
        /// </summary>
        private void btnTmReset_Click(object sender, RoutedEventArgs e)
        {
            // Any answer but Yes leaves the settings unchanged.
            if (System.Windows.MessageBox.Show("Tuning Menu settings will reset to factory default. Continue?", "Tuning Menu settings", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                MainWindow.m_device.Sdk.WheelTuningMenu.FactoryDefaultReset();
                // Disables and dims the setting groups and shows the reset notice until the timer
                // ticks.
                OnResetControlSettings(false);
                // A factory reset keeps the controls locked for 10 seconds, against 3 for a mode
                // change.
                TimerTuningSettingsChangeStart(10);
            }
        }

        /// <summary>
        /// User triggered mode change method, reset (disable) control settings until new mode was loaded.
        /// </summary>
        private void TuningMenuModeChanged()
        {
            //avoid wrong mode change at page first loading
            if (m_bFirstModeToggle)
            {
                // The first Checked or Unchecked event after construction is swallowed, so a
                // toggle state set while the page loads does not start a mode change. Nothing sets
                // the flag back to true.
                m_bFirstModeToggle = false;
                return;
            }

            // The device setup group is disabled during a factory reset until the timer ticks, so
            // a toggle in that window starts no timer.
            if (gbxDeviceSetup.IsEnabled == true) //only after first page load, avoid mode change at first load
            {
                TimerTuningSettingsChangeStart(3);
                // A mode change disables only the mode and reset controls. The setting groups stay
                // enabled and the reset notice stays hidden.
                ModeAndResetControlTemporaryDisable(false);
            }
        }

        /// <summary>
        /// Temporary disable mode and reset controls (while Tuning Menu mode change)
        /// </summary>
        private void ModeAndResetControlTemporaryDisable(bool IsEnabled)
        {
            tgbSettingsModeToggle.IsEnabled = IsEnabled;
            tbSettingsMode.IsEnabled = IsEnabled;
            btnTmResetAdvancedMode.IsEnabled = IsEnabled;
            btnTmResetStandardMode.IsEnabled = IsEnabled;
        }

        /// <summary>
        /// Temporary reset control display
        /// </summary>
        private void OnResetControlSettings(bool IsEnabled)
        {
            gbxDeviceSetup.IsEnabled = IsEnabled;
            gbxWheelBaseSettings.IsEnabled = IsEnabled;
            gbxSteeringWheelSettings.IsEnabled = IsEnabled;
            gbxPedalSettings.IsEnabled = IsEnabled;
            gbxOtherSettings.IsEnabled = IsEnabled;
            // Half opacity marks the locked groups.
            gbxDeviceSetup.Opacity = IsEnabled ? 1.0 : 0.5;
            gbxWheelBaseSettings.Opacity = IsEnabled ? 1.0 : 0.5;
            gbxSteeringWheelSettings.Opacity = IsEnabled ? 1.0 : 0.5;
            gbxPedalSettings.Opacity = IsEnabled ? 1.0 : 0.5;
            gbxOtherSettings.Opacity = IsEnabled ? 1.0 : 0.5;
            pnlTmReset.Visibility = IsEnabled ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The tuning menu sliders write their values through their bindings; letting go of one
        /// sends them to the device. With only USB pedals there is no tuning menu.
        /// </summary>
        private void sldTmParam_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_device?.Sdk.WheelTuningMenu?.CmdParamSliderChanged.Execute(null);
        }

        /// <summary>
        /// CmdCBPSet and CmdUsbGainChange parse their parameter as an integer, so the value is
        /// passed as one.
        /// </summary>
        private void sldCBP_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_device?.Sdk.CmdCBPSet.Execute((int)sldCBP.Value);
        }

        private void sldUsbBRF_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow.m_deviceUsbPedals?.Sdk.CmdUsbGainChange.Execute((int)sldUsbBRF.Value);
        }

        private void tgbSettingsModeToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            TuningMenuModeChanged();
        }

        private void tgbSettingsModeToggle_Checked(object sender, RoutedEventArgs e)
        {
            TuningMenuModeChanged();
        }
    }
}
