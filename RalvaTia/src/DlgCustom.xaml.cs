/*
 * Shows a modal message box whose texts, icon and button layout come from the constructor
 * arguments, which MessageBoxSettingsSet applies once. When a delay is given, a one-second
 * DispatcherTimer counts down in TimerRimChange_Tick and keeps both buttons disabled until the
 * countdown ends. The left button closes with DialogResult true and the right button with false.
 * IsXCancelButtonPressed records whether either button was used, so callers such as
 * FirmwareManager can tell a button press from closing the window frame. The CHANGELOG layout also
 * shows a link that opens the full changelog dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgCustom.xaml
    /// </summary>
    public partial class DlgCustom : Window
    {
        /// <summary>
        /// Button layout codes passed as iMessageBoxButton. They are static int fields, not enum
        /// members, and MessageBoxSettingsSet matches them by value, so any other value gets the
        /// single OK layout.
        /// </summary>
        public struct CUSTOM_MESSAGEBOX_BUTTON
        {
            public static int OK = 0;
            public static int OK_CANCEL = 1;
            public static int YES_NO = 2;
            public static int CHANGELOG = 3;
            public static int START = 4;
            
        }
        /// <summary>
        /// MessageBoxSettingsSet only checks MessageLevel &gt; 0. WARNING_RED or any larger value
        /// picks the red icon, and 0 or a negative value picks the WARNING_ORANGE icon.
        /// </summary>
        public struct CUSTOM_MESSAGEBOX_LEVEL
        {
            public static int WARNING_ORANGE = 0;
            public static int WARNING_RED = 1;

        }



        System.Windows.Threading.DispatcherTimer       m_DispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        int             m_elapsedSeconds;
        int             m_iDelayToProceed;
        /// <summary>
        /// Starts true and only the two button handlers clear it, so it stays true when the window
        /// is closed any other way, such as with the title-bar close button.
        /// </summary>
        public  bool    IsXCancelButtonPressed = true;

        public DlgCustom(String Header, String Content,  int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
        {
            InitializeComponent();

            SizeToContent = SizeToContent.Height;

            txtHeader.Text = Header;
            txtContent.Text = Content;           

            MessageBoxSettingsSet(iMessageBoxButton, iDelayToProceed, MessageLevel);

        }

        private void MessageBoxSettingsSet(int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
        {
            var uriSource = (MessageLevel>0)? new Uri(@"Image/OTHERS/warning_red.png", UriKind.Relative) : new Uri(@"Image/OTHERS/warning.png", UriKind.Relative);
            imgIcon.Source = new BitmapImage(uriSource);

            // With a delay of 3 the text starts at 3. Ticks one second apart show 2, then 1, and
            // on the third tick the handler stops the timer, enables both buttons and hides the
            // text. A delay of 0 or less skips all of this and leaves the buttons enabled.
            if (iDelayToProceed > 0)
            {
                txtWait.Text = "can proceed after " + iDelayToProceed + " sec...";
                txtWait.Visibility = Visibility.Visible;


                m_iDelayToProceed                       = iDelayToProceed;
                m_DispatcherTimer.Tick                  += TimerRimChange_Tick;
                m_DispatcherTimer.Interval              = new TimeSpan(0, 0, 1);
                m_DispatcherTimer.Start();

                btnOptionLeft.IsEnabled = false;
                btnOptionRight.IsEnabled = false;

            }

            if (CUSTOM_MESSAGEBOX_BUTTON.OK_CANCEL == iMessageBoxButton)
            {
                btnOptionRight.Content = "Cancel";
                btnOptionLeft.Content = "OK";
            }

            else if (CUSTOM_MESSAGEBOX_BUTTON.YES_NO == iMessageBoxButton)
            {
                btnOptionRight.Content = "No";
                btnOptionLeft.Content = "Yes";
            }
            else if (CUSTOM_MESSAGEBOX_BUTTON.CHANGELOG == iMessageBoxButton)
            {
                btnOptionRight.Content = "OK";
                btnOptionLeft.Visibility = Visibility.Collapsed;
                

                txtChangeLogHyperlink.Visibility = Visibility.Visible;

            }
            else if (CUSTOM_MESSAGEBOX_BUTTON.START == iMessageBoxButton)
            {
                btnOptionRight.Content = "Cancel";
                btnOptionLeft.Content = "Start";
            }

            else
            {
                // Every unrecognised code, including OK, shows only the right button labelled OK.
                // The right button sets DialogResult false, so pressing OK in the single-button
                // layouts yields false.
                btnOptionRight.Content = "OK";
                btnOptionLeft.Visibility = Visibility.Collapsed;
            }
        }

        private void TimerRimChange_Tick(object sender, EventArgs e)
        {
            // The timer is only started for a positive delay, so this return only matters if a
            // tick arrives with no delay configured.
            if (0==m_iDelayToProceed)
                return;

            m_elapsedSeconds += 1;
            txtWait.Text = "can proceed after " + (m_iDelayToProceed - m_elapsedSeconds) + " sec...";

            if (m_elapsedSeconds >= m_iDelayToProceed)
            {
                m_DispatcherTimer.Stop();

                btnOptionLeft.IsEnabled = true;
                btnOptionRight.IsEnabled = true;

                txtWait.Visibility = Visibility.Hidden;

            }
        }

        private void btnOptionRight_Click(object sender, RoutedEventArgs e)
        {
            IsXCancelButtonPressed = false;
            
            // Setting DialogResult closes the dialog, and the timer is stopped first so that no
            // tick runs against a closing window.
            m_DispatcherTimer.Stop();
            this.DialogResult = false;

        }

        private void btnOptionLeft_Click(object sender, RoutedEventArgs e)
        {
            IsXCancelButtonPressed = false;

            m_DispatcherTimer.Stop();
            this.DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Covers closes that bypass both buttons, such as the title-bar close during a
            // countdown.
            m_DispatcherTimer.Stop();

        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            DlgChangelogFull dlgChangelog = new DlgChangelogFull();
            dlgChangelog.Owner = this;
            dlgChangelog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dlgChangelog.ShowDialog();

        }

        private void PrivateLaunchBrowser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process OpenNewBrowser = new System.Diagnostics.Process();
                OpenNewBrowser.StartInfo.UseShellExecute = true;
                // The hyperlink's CommandParameter is handed to the shell, which opens it with its
                // associated handler. A non-Hyperlink sender, a null parameter or a failed start
                // all land in the catch and are only logged.
                OpenNewBrowser.StartInfo.FileName = ((System.Windows.Documents.Hyperlink)sender).CommandParameter.ToString();
                OpenNewBrowser.Start();
            }
            catch (Exception Ex)
            {
                UtilLogger.Log("DlgCustom::PrivateLaunchBrowser_Click failed!" + Ex.Message.ToString(), false);
            }
        }
    }
}
