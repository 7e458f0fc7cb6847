using System.Windows;
using System.Windows.Controls;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for pagePSWBENTFirmwareUpdate.xaml: the steps of a video steering wheel
    /// update over USB, shown in the instructions frame of MainWindow.
    /// </summary>
    public partial class pagePSWBENTFirmwareUpdate : Page
    {
        private Frame m_frameInstructions;

        public event DelegatePSWBENTFirmwareUpdateFinished EvtPSWBENTFirmwareUpdateFinished;
        public event DelegatePSWBENTFirmwareUpdateCancelled EvtPSWBENTFirmwareUpdateCancelled;

        public pagePSWBENTFirmwareUpdate(Frame frameInstructions)
        {
            InitializeComponent();

            m_frameInstructions = frameInstructions;
        }

        /// <summary>
        /// true once the firmware updater has closed: the last steps replace the first ones.
        /// </summary>
        public void NextPageShow(bool bUpdaterClosed)
        {
            txtSteps.Visibility = (bUpdaterClosed) ? Visibility.Collapsed : Visibility.Visible;
            txtFinish.Visibility = (bUpdaterClosed) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            PrivateFrameClose();
            EvtPSWBENTFirmwareUpdateFinished?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PrivateFrameClose();
            EvtPSWBENTFirmwareUpdateCancelled?.Invoke();
        }

        private void PrivateFrameClose()
        {
            m_frameInstructions.Content = null;
            m_frameInstructions.Visibility = Visibility.Collapsed;
        }
    }
}
