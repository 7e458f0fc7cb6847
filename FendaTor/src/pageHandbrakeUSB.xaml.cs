/*
 * Shows a USB handbrake's live axis position as a slider and percentage, and lets the user
 * calibrate its limits, pick a hardware variant and switch the adapter into bootloader mode. All
 * work goes through the shared MainWindow.m_deviceUsbHandbrake; if it is null at load, the page
 * binds nothing and subscribes to nothing. Device state events drive UpdateGui, which hands the
 * work to the UI thread. A calibration command starts a one-shot timer that keeps the command
 * buttons disabled for about a second. The saved variant is restored on load and saved again on
 * click, and its picture is mirrored to the side panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeniaJalnerioSdkDll;
using RaldeVex;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for pageHandbrakeUSB.xaml
    /// </summary>
    public partial class pageHandbrakeUSB : Page
    {
        /// <summary>
        /// One-shot busy timer: started by TimerCalibrationStart and stopped on its first tick.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_DispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        public pageHandbrakeUSB()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_deviceUsbHandbrake == null)
            {
                return;
            }
            this.DataContext = MainWindow.m_deviceUsbHandbrake;

            // Removed again in Page_Unloaded, so a page that is navigated away from stops
            // receiving device state updates.
            MainWindow.m_deviceUsbHandbrake.Hid.Col01.DeviceStateChanged += new DelegateDeviceStateChanged(UpdateGui);
            m_DispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            m_DispatcherTimer.Tick += TimerTick;

            lstHandbrakeVariant.ItemsSource = MainWindow.m_deviceUsbHandbrake.ListHandbrakeVariant;
            PrivateHandbrakeVariantUpdate();

            this.UpdateGui();
        }

        private void UpdateGui()
        {
            // Device events may arrive off the UI thread, so the control updates are queued to the
            // page's dispatcher instead of being made directly.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (MainWindow.m_deviceUsbHandbrake == null)
                {
                    return;
                }
                double pos = MainWindow.m_deviceUsbHandbrake.DeviceStateData.lAxisX;
                // Skips redundant writes when the axis has not moved.
                if (this.sldHandbrake.Value != pos)
                {
                    this.sldHandbrake.Value = pos;
                    // Maps the raw 0–255 axis to a whole percentage, truncated; for example, 128
                    // gives 128 / 255 * 100 ≈ 50.2, shown as "50%".
                    int percent = (int)(pos / 255 * 100);
                    this.txtHandbrake.Text = percent.ToString() + "%";
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow.m_deviceUsbHandbrake == null)
            {
                return;
            }
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in Page_Loaded.
            MainWindow.m_deviceUsbHandbrake.Hid.Col01.DeviceStateChanged -= new DelegateDeviceStateChanged(UpdateGui);
        }

        private void btnUsbAdapterModeChange_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.m_deviceUsbHandbrake.Sdk.UsbAdapterBootloaderModeSet(JalnerioSdkLibAdapter.FS_DEVICE_TYPE.HANDBRAKE);
        }

        private void btnHandbrakeLimitCalibrate_Click(object sender, RoutedEventArgs e)
        {
            string name = ((Button)sender).Name;
            // Both limit buttons share this handler, and the button's Name selects the axis end;
            // any other sender does nothing.
            switch(name)
            {
            case "btnHandbrakeMax":
                FSUtilCpl.HandbrakeCalibration(MainWindow.m_deviceUsbHandbrake.Sdk.InterfaceCmdUsbAdapterHandbrake, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MAX);
                TimerCalibrationStart();
                break;
            case "btnHandbrakeMin":
                FSUtilCpl.HandbrakeCalibration(MainWindow.m_deviceUsbHandbrake.Sdk.InterfaceCmdUsbAdapterHandbrake, JalnerioSdkLibAdapter.PEDAL_AXIS_POSITION.MIN);
                TimerCalibrationStart();
                break;
            default:
                break;
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer fire once per calibration.
            m_DispatcherTimer.Stop();
            this.grdStatusHandbrakeBusy.Visibility = Visibility.Collapsed;

            this.btnHandbrakeMax.IsEnabled = true;
            this.btnHandbrakeMin.IsEnabled = true;
            this.btnUsbAdapterModeChange.IsEnabled = true;
        }

        private void TimerCalibrationStart()
        {
            m_DispatcherTimer.Start();
            this.grdStatusHandbrakeBusy.Visibility = Visibility.Visible;

            this.btnHandbrakeMax.IsEnabled = false;
            this.btnHandbrakeMin.IsEnabled = false;
            this.btnUsbAdapterModeChange.IsEnabled = false;
        }

        private void lstHandbrakeVariant_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.m_deviceUsbHandbrake.Sdk.IsUsbHandbrakeVariantListVisible == false)
            {
                return;
            }

            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/FendaTor;component/Themes/Images.xaml", UriKind.RelativeOrAbsolute);

            // SelectedItem can be null if nothing is selected, so the picture is updated only when
            // it is a DeviceVariant.
            DeviceVariant data = lstHandbrakeVariant.SelectedItem as DeviceVariant;
            if (data != null)
            {
                MainWindow.m_deviceUsbHandbrake.PicHandbrake = data.PicDeviceVariant;
                MainWindow.m_sidepanel.PicHandbrake = data.PicDeviceVariant;
            }

            MainWindow.m_deviceUsbHandbrake.SaveHandbrakeVariant(lstHandbrakeVariant.SelectedIndex);
        }

        private void PrivateHandbrakeVariantUpdate()
        {
            if (MainWindow.m_deviceUsbHandbrake.Sdk.IsUsbHandbrakeVariantListVisible == false)
            {
                return;
            }

            if (MainWindow.m_deviceUsbHandbrake.ListHandbrakeVariant.Count > 0)
            {
                int idx = MainWindow.m_deviceUsbHandbrake.LoadHandbrakeVariant();
                // A saved index outside the list falls back to the first entry; for example, with
                // 3 variants, a stored 5 or -1 selects index 0.
                if (idx < 0 || (idx >= MainWindow.m_deviceUsbHandbrake.ListHandbrakeVariant.Count))
                {
                    lstHandbrakeVariant.SelectedIndex = 0;
                }
                else
                {
                    lstHandbrakeVariant.SelectedIndex = idx;
                }

                DeviceVariant data = lstHandbrakeVariant.SelectedItem as DeviceVariant;
                if (data != null)
                {
                    MainWindow.m_deviceUsbHandbrake.PicHandbrake = data.PicDeviceVariant;
                    MainWindow.m_sidepanel.PicHandbrake = data.PicDeviceVariant;
                }
            }
        }
    }
}
