/*
 * Update confirmation dialog built like DlgCustom, adding a checkbox for saving and reloading the
 * tuning menu and an optional fan note. The constructor sets the texts and checkbox state.
 * MessageBoxSettingsSet then chooses the icon and button labels and, for a positive delay, starts
 * a one-second countdown that keeps both buttons disabled. Either button copies the checkbox into
 * bReloadTuningMenu before setting DialogResult, so a caller can read the choice after ShowDialog
 * returns. Window_Closing blocks closing until the countdown has finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgUpdatePrompt.xaml
    /// </summary>
    public partial class DlgUpdatePrompt : Window
    {
        /// <summary>
        /// One-second countdown timer, started only for a positive delay and stopped on either
        /// button, on close or when the delay is reached.
        /// </summary>
        private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();
        private int m_elapsedSeconds;
        /// <summary>
        /// Stays 0 when there is no delay, which lets Window_Closing allow an immediate close.
        /// </summary>
        private int m_iDelayToProceed;
        /// <summary>
        /// Read by callers after the dialog closes; it stays true unless a button click copies the
        /// checkbox state into it.
        /// </summary>
        public bool bReloadTuningMenu = true;


        /// <summary>
        /// Any value other than 1, 2 or 3 gives the single OK layout.
        /// </summary>
        public struct CUSTOM_MESSAGEBOX_BUTTON
        {
            public static int OK = 0;
            public static int OK_CANCEL = 1;
            public static int YES_NO = 2;
            public static int CHANGELOG = 3;
        }

        /// <summary>
        /// Any level above 0 loads the red icon.
        /// </summary>
        public struct CUSTOM_MESSAGEBOX_LEVEL
        {
            public static int WARNING_ORANGE = 0;
            public static int WARNING_RED = 1;         // loads a red icon
        }


        /// <summary>
        /// Without hasMultiTLC the checkbox is forced unchecked and disabled, so a button click
        /// sets bReloadTuningMenu to false. bFanWarningShow shows the fan note of a motor update;
        /// without bShowTuningMenuReload the checkbox is unchecked and hidden.
        /// </summary>
        public DlgUpdatePrompt(string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel, bool hasMultiTLC, bool bFanWarningShow, bool bShowTuningMenuReload)
        {
            InitializeComponent();

            SizeToContent = SizeToContent.Height; // Only let it change height when loading content

            txtHeader.Text = Header;
            txtContent.Text = Content;

            // Line breaks are placed inside the text so the label wraps at fixed points.
            chkTuningMenuSave.Content = "Save current Tuning Menu settings and reload " + Environment.NewLine + "after firmware update.";
            chkTuningMenuSave.Visibility = hasMultiTLC ? Visibility.Visible : Visibility.Collapsed;
            if (!hasMultiTLC) {
                chkTuningMenuSave.IsChecked = false;
                chkTuningMenuSave.IsEnabled = false;
                chkTuningMenuSave.Opacity = 0.5;
                chkTuningMenuSave.Content += Environment.NewLine + "(Available only in CSLE PS4, CSW V2.5 and" + Environment.NewLine + "Direct Drive wheel bases)";
            }
            // Checked after hasMultiTLC, so it overrides the visibility set above; both paths
            // leave the box unchecked.
            if (!bShowTuningMenuReload) {
                chkTuningMenuSave.IsChecked = false;
                chkTuningMenuSave.Visibility = Visibility.Collapsed;
            }
            txtFanWarning.Visibility = bFanWarningShow ? Visibility.Visible : Visibility.Collapsed;

            // Runs last, so the icon, buttons and timer are set up after all text and checkbox
            // state are in place.
            MessageBoxSettingsSet(iMessageBoxButton, iDelayToProceed, MessageLevel);
        }


        private void MessageBoxSettingsSet(int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
        {
            // Set the icon
            string cStrIconFile = (MessageLevel > 0) ? "Image/OTHERS/warning_red.png" : "Image/OTHERS/warning.png";
            imgIcon.Source = new BitmapImage(new Uri(cStrIconFile, UriKind.Relative));

            // A delay of 0 or less starts no timer and leaves both buttons enabled.
            if (iDelayToProceed > 0)
            {
                // Set the display timer
                txtWait.Text = "can proceed after " + iDelayToProceed.ToString() + " sec...";
                txtWait.Visibility = Visibility.Visible;
                m_iDelayToProceed = iDelayToProceed;

                // Start the timer
                m_DispatcherTimer.Tick += new EventHandler(TimerRimChange_Tick);
                m_DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                m_DispatcherTimer.Start();

                // Disable the buttons
                btnOptionLeft.IsEnabled = false;
                btnOptionRight.IsEnabled = false;
            }

            // Enable Cancel button
            if (CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL == iMessageBoxButton)
            {
                btnOptionRight.Content = "Cancel";
                btnOptionLeft.Content = "OK";
            }
            // Enable No button
            else if (CUSTOM_MESSAGEBOX_BUTTON.YES_NO == iMessageBoxButton)
            {
                btnOptionRight.Content = "No";
                btnOptionLeft.Content = "Yes";
            }
            else if (CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG == iMessageBoxButton)
            {
                btnOptionRight.Content = "OK";
                // Only the right button stays visible, so OK closes with DialogResult false.
                btnOptionLeft.Visibility = Visibility.Hidden;
                txtChangeLogHyperlink.Visibility = Visibility.Visible;
            }
            else
            {
                btnOptionRight.Content = "OK";
                btnOptionLeft.Visibility = Visibility.Hidden;
            }
        }

        private void TimerRimChange_Tick(object sender, EventArgs e)
        {
            if (0 == m_iDelayToProceed) return;

            // Example with a delay of 5: the text counts 4, 3, 2, 1 and 0, and the fifth tick
            // stops the timer and enables both buttons.
            m_elapsedSeconds++;
            // Set the display timer
            txtWait.Text = "can proceed after " + (m_iDelayToProceed- m_elapsedSeconds).ToString() + " sec...";

            // Check if timer is reached
            if (m_elapsedSeconds >= m_iDelayToProceed)
            {
                m_DispatcherTimer.Stop();

                // Enable the buttons
                btnOptionLeft.IsEnabled = true;
                btnOptionRight.IsEnabled = true;

                txtWait.Visibility = Visibility.Hidden;
            }
        }

        private void btnOptionRight_Click(object sender, RoutedEventArgs e)
        {
            m_DispatcherTimer.Stop();
            // The state is also copied on the negative button, so the caller gets the checkbox
            // choice whatever the answer; a hidden or disabled checkbox was forced unchecked and
            // gives false.
            bReloadTuningMenu = (bool) chkTuningMenuSave.IsChecked;
            DialogResult = false;
        }

        private void btnOptionLeft_Click(object sender, RoutedEventArgs e)
        {
            m_DispatcherTimer.Stop();
            bReloadTuningMenu = (bool)chkTuningMenuSave.IsChecked;
            DialogResult = true;
        }

        /// <summary>
        /// Applies to every close path, including the title-bar close button.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Don't let the user close the window before the evaluation timer runs out
            if (m_elapsedSeconds < m_iDelayToProceed)
            {
                e.Cancel = true; // cancels the window close    
                return;
            }

            // Give up the resource
            m_DispatcherTimer.Stop();
        }

        /// <summary>
        /// Opens the full changelog modally over this prompt, which keeps its countdown and
        /// checkbox state until the changelog closes.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            DlgChangelogFull dlgChangelog = new DlgChangelogFull();
            dlgChangelog.Owner = this;
            dlgChangelog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlgChangelog.ShowDialog();

        }
    }
}
