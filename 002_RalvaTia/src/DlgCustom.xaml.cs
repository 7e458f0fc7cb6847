/*
 * Modal message box with a header, body text, a warning icon and one or two buttons whose labels
 * depend on a button-mode number. The constructor fills in the text and passes the mode, delay and
 * level to MessageBoxSettingsSet. That method picks the icon and labels the buttons, and for a
 * positive delay it disables both buttons and starts a one-second DispatcherTimer. Each tick
 * counts down in txtWait until the delay is reached, then re-enables the buttons. The left button
 * closes with DialogResult true and the right with false, and Window_Closing refuses any close
 * while the countdown is still running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for DlgCustom.xaml
    /// </summary>
    public partial class DlgCustom : Window
    {
        /// <summary>
        /// Ticks once per second, and only when a positive delay was given; it is stopped when the
        /// countdown ends, on either button and on close.
        /// </summary>
        private DispatcherTimer m_DispatcherTimer = new DispatcherTimer();       
        /// <summary>
        /// Seconds counted by TimerRimChange_Tick and compared with m_iDelayToProceed both there
        /// and in Window_Closing.
        /// </summary>
        private int m_elapsedSeconds; 
        /// <summary>
        /// Stays 0 when no delay is requested, which lets Window_Closing allow closing at once
        /// because 0 &lt; 0 is false.
        /// </summary>
        private int m_iDelayToProceed;       


        /// <summary>
        /// Button modes passed as iMessageBoxButton; any value other than 1, 2 or 3 falls through
        /// to the single OK layout.
        /// </summary>
        public struct CUSTOM_MESSAGEBOX_BUTTON
        {
            public static int OK = 0;
            public static int OK_CANCEL = 1;
            public static int YES_NO = 2;
            public static int CHANGELOG = 3;
        }

        /// <summary>
        /// Only the sign matters: MessageBoxSettingsSet loads the red icon for any level above 0.
        /// </summary>
        public struct CUSTOM_MESSAGEBOX_LEVEL
        {
            public static int WARNING_ORANGE = 0;
            public static int WARNING_RED = 1;         // loads a red icon
        }


        public DlgCustom(string Header, string Content, int iMessageBoxButton, int iDelayToProceed, int MessageLevel)
        {
            InitializeComponent();
                       
            // Height follows the text, so long content grows the window downward, while width is
            // not sized to content.
            SizeToContent = SizeToContent.Height; // Only let it change height when loading content

            txtHeader.Text = Header;
            txtContent.Text = Content;
            MessageBoxSettingsSet(iMessageBoxButton, iDelayToProceed, MessageLevel);
        }


        private void MessageBoxSettingsSet(int iMessageBoxButton, int iDelayToProceed,int MessageLevel)
        {
            // Set the icon
            string cStrIconFile = (MessageLevel > 0)? "Image/OTHERS/warning_red.png" : "Image/OTHERS/warning.png";
            // Example: a MessageLevel of 1 or 5 loads warning_red.png, and 0 or a negative level
            // loads warning.png.
            imgIcon.Source = new BitmapImage(new Uri(cStrIconFile, UriKind.Relative));

            // With a delay of 0 or less no timer starts, the buttons stay enabled and txtWait is
            // left unchanged.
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
                // Whatever the labels, the right button always yields DialogResult false and the
                // left true.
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
                // Only the right button remains, so in this mode pressing OK makes ShowDialog
                // return false.
                btnOptionLeft.Visibility = Visibility.Hidden;
                txtChangeLogHyperlink.Visibility = Visibility.Visible;
            }
            else
            {
                // Default for OK and for any unknown mode; as with CHANGELOG, the visible OK
                // button is the right one and closes with false.
                btnOptionRight.Content = "OK";
                btnOptionLeft.Visibility = Visibility.Hidden;
            }
        }

        private void TimerRimChange_Tick(object sender, EventArgs e)
        {
            if (0 == m_iDelayToProceed) return;

            // Example with a delay of 3: the ticks show 2, 1 and 0 seconds left, and on the third
            // tick elapsed equals 3, so the timer stops and the buttons come back.
            m_elapsedSeconds++;
            // Set the display timer
            txtWait.Text = "can proceed after " + (m_iDelayToProceed- m_elapsedSeconds).ToString() + " sec...";

            // Check if timer is reached
            if (m_elapsedSeconds >= m_iDelayToProceed)
            {
                // Stopping here keeps later ticks from counting below zero.
                m_DispatcherTimer.Stop();

                // Enable the buttons
                btnOptionLeft.IsEnabled = true;
                btnOptionRight.IsEnabled = true;

                txtWait.Visibility = Visibility.Hidden;
            }
        }

        private void btnOptionRight_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and raises Window_Closing; the button
            // is only enabled after the countdown, so the close goes through.
            m_DispatcherTimer.Stop();
            DialogResult = false;
        }

        private void btnOptionLeft_Click(object sender, RoutedEventArgs e)
        {
            m_DispatcherTimer.Stop();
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
        /// Opens the full changelog modally over this dialog, which stays open and keeps its
        /// countdown state until the changelog closes.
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
