/*
 * A WPF page shown when no usable wheel base is connected; it switches between a default "no
 * device" or initializing layout, a notice that the device is in PlayStation or Xbox mode, and a
 * no-wheel-base warning that hides the help groups. The m_IsWarningNoWb flag is shared by
 * WarningNoWbSet, the delayed action in Page_Loaded and Page_Unloaded, and decides whether the
 * default layout may replace the warning. Buttons collect logs on a background thread, open links,
 * run an update check or start a driver repair. Side panel controls are disabled while log
 * collection or the update popup is active and re-enabled afterwards.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using FendaTor.Properties;

namespace FendaTor
{
	public partial class pageNoDevice : Page
	{
		#region Properties

		/// <summary>
		/// Chooses what the default layout shows: the initializing text with the panel hidden when
		/// true, the no-device text with the panel visible when false.
		/// </summary>
		public bool IsDeviceInit { get; set; }
		/// <summary>
		/// When false, NoDeviceWarningSet only collapses the panel and WarningNoWbSet does nothing.
		/// </summary>
		public bool IsPCMode { get; set; } = true;

		public event DelegatePageHelpEventLinkClick PageHelpLinkClick;
		#endregion

		#region initialization
		public pageNoDevice()
		{
			InitializeComponent();
		}
		#endregion

		#region event handlers
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// The anonymous object exposes the shared MainWindow objects to XAML bindings under
			// the property names m_device and m_sidePanel.
			DataContext = new { m_device = MainWindow.m_device, m_sidePanel = MainWindow.m_sidepanel };
			MainWindow.m_sidepanel.EnableControlsNoDevice();
			pnlNoDeviceFound.Visibility = Visibility.Collapsed;

			// Shows the default layout one second after loading, unless WarningNoWbSet runs first;
			// that method's flag is cleared again on unload.
			if (!m_IsWarningNoWb)
				Util.DelayAction(1000, () => { if (!m_IsWarningNoWb) NoDeviceWarningSet(""); });
		}
		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			m_IsWarningNoWb = false;
			pnlNoDeviceFound.Visibility = Visibility.Collapsed;
		}

		#endregion

		#region No Device Found
		public void NoDeviceWarningSet(string warning)
		{
			// Only a null, empty or whitespace warning in PC mode builds the default layout; any
			// other text, or console mode, just collapses the panel, and the text itself is never
			// displayed.
			if ((string.IsNullOrEmpty(warning) | string.IsNullOrWhiteSpace(warning)) && IsPCMode)
			{
				// Hides all three text lines; txtFoundDevice alone is made visible again below, so
				// the mode lines left by the Ps/Xbo methods stay hidden.
				ModeTextShow(false);

				if (IsDeviceInit)
				{
					txtFoundDevice.Text = "Initializing Wheel Base settings, please wait...";
					pnlNoDeviceFound.Visibility = Visibility.Collapsed;
				}
				else
				{
					txtFoundDevice.Text = "No Jalnerio Device found!";
					pnlNoDeviceFound.Visibility = Visibility.Visible;
				}
				// Resets the size because the mode methods enlarge this text to 48.
				txtFoundDevice.FontSize = 36;

				// Undoes every visibility change made by WarningNoWbSet.
				grdWarningNoWb.Visibility = Visibility.Collapsed;
				txtFoundDevice.Visibility = Visibility.Visible;
				grbShortcuts.Visibility = Visibility.Visible;
				grbDriverUpdate.Visibility = Visibility.Visible;
				grpLogSettings.Visibility = Visibility.Visible;
				grpTroubleshooting.Visibility = Visibility.Visible;
			}
			else
			{
				pnlNoDeviceFound.Visibility = Visibility.Collapsed;
			}
		}
		private void ModeTextShow(bool bShow)
		{
			txtFoundDevice.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
			txtFoundDevice1.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
			txtFoundDevice2.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
		}
		/// <summary>
		/// Changes only the text lines and the panel; the groups and the no-wheel-base warning keep
		/// their current visibility.
		/// </summary>
		public void ModePsDeviceWarningSet()
		{
			pnlNoDeviceFound.Visibility = Visibility.Collapsed;

			ModeTextShow(true);

			txtFoundDevice.Text = "Jalnerio Device is in ";
			txtFoundDevice.FontSize = 48;

			txtFoundDevice1.Text = "PlayStation Mode";
			txtFoundDevice1.FontSize = 48;
			txtFoundDevice1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#006FCD"));
		}

		public void ModeXboDeviceWarningSet()
		{
			pnlNoDeviceFound.Visibility = Visibility.Collapsed;

			ModeTextShow(true);

			txtFoundDevice.Text = "Jalnerio Device is in ";
			txtFoundDevice.FontSize = 48;

			txtFoundDevice1.Text = "Xbox Mode";
			txtFoundDevice1.FontSize = 48;
			txtFoundDevice1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0e7a0d"));
		}
		#endregion

		private void btCollectLogs_Click(object sender, RoutedEventArgs e)
		{
			PrivateCollectLogs();
		}
		private void PrivateCollectLogs()
		{
			// The worker thread cannot touch controls, so UI changes are queued on the Dispatcher.
			new Thread(StartCollecting) { IsBackground = true }.Start();
			Dispatcher.BeginInvoke(new Action(() =>
			{
				MainWindow.m_sidepanel.DisableControlsNoDevice();
				btCollectLogs.IsEnabled = false;
				tblCollectLogs.Visibility = Visibility.Visible;
			}));
		}
		private void StartCollecting()
		{
			try
			{
				UtilLogger.LogsCollect(false);
			}
			finally
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					btCollectLogs.IsEnabled = true;
					tblCollectLogs.Visibility = Visibility.Hidden;
					MainWindow.m_sidepanel.EnableControlsNoDevice();
				}));
			}
		}
		private void PrivateLaunchBrowser_Click(object sender, RoutedEventArgs e)
		{
			Process p = new Process();
			p.StartInfo.UseShellExecute = true;
			// The target comes from the button's CommandParameter; shell execute opens it with its
			// default handler, and a failed start is ignored.
			p.StartInfo.FileName = ((Button)sender).CommandParameter.ToString();
			try
			{
				p.Start();
			}
			catch (Exception)
			{ } // ignore
		}
		private void btDownload_Click(object sender, RoutedEventArgs e)
		{
			Process.Start(MainWindow.m_WebUpdate.LinkToZip);
		}
		private void btCheckForUpdate_Click(object sender, RoutedEventArgs e)
		{

			MainWindow.m_WebUpdate.NewVersionCheck();
			try
			{
				// Polls every 100 ms on the UI thread, which blocks the page until the check
				// reports done; the loop has no time limit, and the catch only logs.
				while(!MainWindow.m_WebUpdate.IsOnlineUpdateChecked)
				{
					Thread.Sleep(100);
				}
			}
			catch
			{
				UtilLogger.Log("PrivateNoDeviceContentShow bIsWebChecked crashed");
			}

			if(!MainWindow.m_WebUpdate.IsOnlineUpdateCheckFailed)
			{
				// With a pending driver update hint, the firmware hint is cleared and no popup
				// appears; otherwise the popup opens with both control sets disabled.
				if(MainWindow.m_sidepanel.ShowDriverUpdateHint)
				{
					MainWindow.m_sidepanel.ShowFWUpdateHint = false;
				}
				else
				{
					MainWindow.m_sidepanel.DisableControls();
					MainWindow.m_sidepanel.DisableControlsNoDevice();
					ppuUpdateCheck.Visibility = Visibility.Visible;
				}
			}
		}
		private void btnUpdateCheckOk_Click(object sender, RoutedEventArgs e)
		{
			// Reverses both disable calls made when the popup was opened.
			ppuUpdateCheck.Visibility = Visibility.Collapsed;
			MainWindow.m_sidepanel.EnableControls();
			MainWindow.m_sidepanel.EnableControlsNoDevice();
		}

		private void lnkWbRecoveryPdf_Click(object sender, RoutedEventArgs e)
		{			
			Util.WheelBaseRecoveryPdfOpen();
		}

		private void btnDriverRepair_Click(object sender, RoutedEventArgs e)
		{
			string sMsg = "This setting will attempt to repair the Jalnerio Drivers for cases where Windows OS fails to detect the connected Wheel Base\n" +
						  "e.g. after Windows Update.\n\n";
			sMsg += "NOTES:";
			sMsg += "\n▪ Wheel base should be connected and running in PC mode";
			sMsg += "\n▪ FendaTor will be closed automatically during repair";
			sMsg += "\n▪ Please close now FanaLab or any games that is using the Jalnerio Wheel before repair";

			MessageBoxResult resBtnPressed = MessageBox.Show(sMsg, "FendaTor", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
			if (resBtnPressed == MessageBoxResult.Cancel)
			{
				return;
			}

			// The application exits only when the repair call returns true; choosing Cancel in the
			// box returns before the repair.
			if (Util.DriverPackageRepairViaMsiExecute())
			{
				Environment.Exit(0);
			}
		}

		private void lnkWbHelp_Click(object sender, RoutedEventArgs e)
		{
			PageHelpLinkClick?.Invoke(sender, e);
		}


		/// <summary>
		/// Set by WarningNoWbSet, read by the delayed default-layout action, and cleared on unload.
		/// </summary>
		private bool m_IsWarningNoWb = false;
		public void WarningNoWbSet()
		{
			if (!IsPCMode)
				return;

			m_IsWarningNoWb = true;
			grdWarningNoWb.Visibility = Visibility.Visible;
			txtFoundDevice.Visibility = Visibility.Collapsed;
			pnlNoDeviceFound.Visibility = Visibility.Collapsed;
			grbShortcuts.Visibility = Visibility.Collapsed;
			grbDriverUpdate.Visibility = Visibility.Collapsed;
			grpLogSettings.Visibility = Visibility.Collapsed;
			grpTroubleshooting.Visibility = Visibility.Collapsed;
		}
	}
}
