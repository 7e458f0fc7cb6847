/*
 * A WPF page that, when loaded, binds to device objects held in static fields of MainWindow and
 * shows the steering wheel video group only if a USB steering wheel is connected; its update
 * button starts the firmware manager and ends the process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RaldeVex;

namespace FendaTor
{
    /// <summary>
    /// Logique d'interaction pour pageUpdate.xaml
    /// </summary>
    public partial class pageUpdate : Page
    {
        public pageUpdate()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // XAML bindings resolve against these anonymous property names; the device references
            // are captured once per load.
            this.DataContext = new
            {
                m_wheelBase = MainWindow.m_device,
                m_usbPedalsDevice = MainWindow.m_deviceUsbPedals,
                m_usbSteeringWheel = MainWindow.m_deviceUsbShifter,
                m_usbHandbrake = MainWindow.m_deviceUsbHandbrake,
            };
            UsbSteeringWheelVideoInfoDetails();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            Util.FirmwareManagerLaunch();
            // Terminates the whole application immediately after launching the firmware manager.
            Environment.Exit(0);
        }

        private void UsbSteeringWheelVideoInfoDetails()
        {
            // Checked only on load; Collapsed also frees the group's layout space.
            if (MainWindow.m_deviceUsbSteeringWheelConnected)
            {
                gbxSteeringWheelVideo.Visibility = Visibility.Visible;
            }
            else
            {
                gbxSteeringWheelVideo.Visibility = Visibility.Collapsed;
            }
        }
    }

}
