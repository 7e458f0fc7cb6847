using System.Windows;
using System.Windows.Controls;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for pagePBMWFirmwareUpdate.xaml: the steps of a steering wheel update
    /// over USB, shown in the instructions frame of MainWindow.
    /// </summary>
    public partial class pagePBMWFirmwareUpdate : Page
    {
        private Frame m_frameInstructions;

        public event DelegatePBMWFirmwareUpdateFinished EvtPBMWFirmwareUpdateFinished;

        public pagePBMWFirmwareUpdate(Frame frameInstructions)
        {
            InitializeComponent();

            m_frameInstructions = frameInstructions;
        }

        /// <summary>
        /// true once the steering wheel updater has closed: the last steps replace the first ones.
        /// </summary>
        public void NextPageShow(bool bUpdaterClosed)
        {
            txtSteps.Visibility = (bUpdaterClosed) ? Visibility.Collapsed : Visibility.Visible;
            txtFinish.Visibility = (bUpdaterClosed) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            m_frameInstructions.Content = null;
            m_frameInstructions.Visibility = Visibility.Collapsed;

            EvtPBMWFirmwareUpdateFinished?.Invoke();
        }
    }
}
