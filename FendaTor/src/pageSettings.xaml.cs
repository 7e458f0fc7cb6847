using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageSettings.xaml
    /// </summary>
    public partial class pageSettings : Page
    {
        /// <summary>
        /// Set by InitializeToggleButtons; until then Page_Loaded skips the extra layout pass.
        /// </summary>
        private bool bTogglesInitialized;

        public pageSettings()
        {
            InitializeComponent();
        }

        #region PageCode
        private void CheckThemeAndStyle()
        {
            if (App.Skin != default(Skin) && App.Skin != Skin.LightRound && App.Skin != Skin.DarkSquare)
            {
            }
        }
        // Loaded
        /// <summary>
        /// Occurs when the Page is loaded.
        /// </summary>
        /// <param name="sender">The instance of the Page where the event handler is attached.</param>
        /// <param name="e">RoutedEvent raised by the event.</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // connect the sidepanel data links to the page
            this.DataContext = MainWindow.m_sidepanel;

            // reenable collect logs
            MainWindow.m_sidepanel.CollectLogsEnabled = true;
            MainWindow.m_sidepanel.PropertyChanged += SidePanel_PropertyChanged;

            // start the tray app thread
            MainWindow.m_sidepanel.StartTrayAppThread();

            // avoid multiple redraws during loading
            if (this.bTogglesInitialized == true)
            {
                this.UpdateLayout();
            }

            // adjust skin for image changes
            CheckThemeAndStyle();

        } //Page_Loaded(...)

        /// <summary>
        /// Makes sure that the toggle can be rendered properly at loading time.
        /// </summary>
        /// <param name="toggleButton">The toggle button.</param>
        private void InitializeToggleButtons(System.Windows.Controls.Primitives.ToggleButton toggleButton)
        {
            // Focus only succeeds on a focusable element, so focus is made possible for this one
            // call and then removed again.
            toggleButton.Focusable = true;
            toggleButton.Focus();
            toggleButton.IsChecked = false;
            toggleButton.Focusable = false;
            this.UpdateLayout();
            this.bTogglesInitialized = true;
        }


        private void UpdateGui()
        {
            // Queued on the page's dispatcher, so the controls are only touched on the UI thread.
            // The wheel base takes precedence: when m_device is set, the USB pedal controls are
            // left unchanged.
            Dispatcher.BeginInvoke(new Action(() => {
                                 // wheel base
                                 if (MainWindow.m_device != null)
                                 {
                                     // lock buttons
                                     if (MainWindow.m_sidepanel.CollectLogsEnabled == false)
                                     {
                                         // While log collection is disabled, the button is locked
                                         // and the "Collecting logs..." text is shown.
                                         this.btCollectLogsWheelBase.IsEnabled = false;
                                         this.tblCollectLogsWheelBase.Visibility = Visibility.Visible;

                                     }
                                     else
                                     {
                                         this.btCollectLogsWheelBase.IsEnabled = true;
                                         this.tblCollectLogsWheelBase.Visibility = Visibility.Hidden;
                                     }
                                 }

                                 // usb pedals
                                 else if (MainWindow.m_deviceUsbPedals != null)
                                 {
                                     // lock buttons
                                     if (MainWindow.m_sidepanel.CollectLogsEnabled == false)
                                     {
                                         this.btCollectLogsUsbPedals.IsEnabled = false;
                                         this.tblCollectLogsUsbPedals.Visibility = Visibility.Visible;
                                     }
                                     else
                                     {
                                         this.btCollectLogsUsbPedals.IsEnabled = true;
                                         this.tblCollectLogsUsbPedals.Visibility = Visibility.Hidden;
                                     }
                                 }

                             }
                             ),
                             DispatcherPriority.Normal);
        }

        // Unloaded
        /// <summary>
        ///  Unloaded is invoked whenever the current node in the current tree is no longer connected directly or indirectly to a PresentationSource for keyboard input.
        /// </summary>
        /// <param name="sender">The instance of the Page where the event handler is attached.</param>
        /// <param name="e">RoutedEvent raised by the event.</param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with StartTrayAppThread in Page_Loaded, so the tray helper runs only while the
            // page is loaded.
            MainWindow.m_sidepanel.StopTrayAppThread();
            MainWindow.m_sidepanel.PropertyChanged -= SidePanel_PropertyChanged;

        } //Page_Unloaded(...)

        /// <summary>
        /// The side panel's log collection state drives the buttons and texts of UpdateGui.
        /// </summary>
        private void SidePanel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateGui();
        }
        #endregion

        #region Events

        #region Theme
        private void tgbSettingsThemeToggle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void tgbSettingsStyleToggle_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Debugging
        private void btCollectLogs_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.m_sidepanel.CollectLogs();
        }
        #endregion

        #region Update Check
        private void btDownload_Click(object sender, RoutedEventArgs e)
        {
            // Opens the download link with the shell's default handler.
            System.Diagnostics.Process.Start(MainWindow.m_WebUpdate.LinkToZip);
        }

        private void btCheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.m_WebUpdate.NewVersionCheck();

            // wait till update is checked
            try
            {
                // Polls every 100 ms until NewVersionCheck reports the check as done, so the
                // result flags below are only read after the check has finished.
                while (MainWindow.m_WebUpdate.IsOnlineUpdateChecked == false)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch
            {
                UtilLogger.Log("PrivateNoDeviceContentShow bIsWebChecked crashed");
            }

            // If the online check failed, nothing is shown and the controls stay as they were.
            if (MainWindow.m_WebUpdate.IsOnlineUpdateCheckFailed == false)
            {
                // A pending driver hint takes precedence: the firmware hint is cleared and no
                // popup opens. Otherwise the controls are disabled until the popup's OK button is
                // pressed.
                if (MainWindow.m_sidepanel.ShowDriverUpdateHint == true)
                {
                    MainWindow.m_sidepanel.ShowFWUpdateHint = false;
                }
                else
                {
                    MainWindow.m_sidepanel.DisableControls();
                    ppuUpdateCheck.Visibility = Visibility.Visible;
                }
            }
        }

        private void btnUpdateCheckOk_Click(object sender, RoutedEventArgs e)
        {
            // Pairs with DisableControls in btCheckForUpdate_Click; this is the only place shown
            // that enables the controls again.
            ppuUpdateCheck.Visibility = Visibility.Collapsed;
            MainWindow.m_sidepanel.EnableControls();
        }

        #endregion

        #endregion

    }
}
