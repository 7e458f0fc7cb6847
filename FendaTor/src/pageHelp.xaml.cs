using System;
using System.Windows;
using System.Windows.Controls;

namespace FendaTor
{
    /// <summary>
    /// Logique d'interaction pour pageHelp.xaml
    /// </summary>
    public partial class pageHelp : Page
    {
        /*------------------------------------------------------------------------------
        -- 
        -- Public Methods
        -- 
        --------------------------------------------------------------------------------*/
        public pageHelp()
        {
            InitializeComponent();
        }


        /*------------------------------------------------------------------------------
        -- 
        -- Private Events
        -- 
        --------------------------------------------------------------------------------*/
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Both handlers are wired by the Loaded and Unloaded attributes in the XAML, so removing
        /// them requires editing the markup too.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /*------------------------------------------------------------------------------
	    -- Method	: lnkWbRecoveryPdf_Click().
	    -- Class	: pageHelp.
	    -- Purpose	: this handler the user click on the Hyperlink "Wheel Base Recovery
        --          : using Android PC" opening its manual. 
        -- 
	    -- In	    : _IN_ sender         - not used.
        --          : _IN_ e              - not used.
        -- Out	    : Nothing.
	    ------------------------------------------------------------------------------*/
        private void lnkWbRecoveryPdf_Click(object sender, RoutedEventArgs e)
        {
            Util.WheelBaseRecoveryPdfOpen();
        }

        /*------------------------------------------------------------------------------
	    -- Method	: btnPageHelpFwManagerOpen_Click()
	    -- Class	: pageHelp.
	    -- Purpose	: Handle acion to launch Jalnerio Firmweare Manager.
		--
	    -- In	    : _IN_ sender  - Not used
        --	      : _IN_ e       - Not used
	    -- Out	    : 
	    -------------------------------------------------------------------------------*/
        private void btnPageHelpFwManagerOpen_Click(object sender, RoutedEventArgs e)
        {
            // Logged before the launch because the process exits right after it.
            UtilLogger.Log("btnPageHelpFwManagerOpen_Click");

            // launch it
            Util.FirmwareManagerLaunch();
            // Ends the process at once, whatever the launch did, so the firmware manager runs
            // without FendaTor open; Application exit events do not run.
            Environment.Exit(0);
        }


        /*------------------------------------------------------------------------------
	    -- Method	: btnDriverRepair_Click()
	    -- Class	: pageHelp.
	    -- Purpose	: Handle action to launch Driver Repair.
		--
	    -- In	    : _IN_ sender  - Not used
	    -- Out	    : 
	    -------------------------------------------------------------------------------*/
        private void btnDriverRepair_Click(object sender, RoutedEventArgs e)
        {
            // The notice asks the user to close other programs using the wheel, since confirming
            // leads to the repair and, on success, to an exit.
            string l_sMessage = "This setting will attempt to repair the Jalnerio Drivers for cases where Windows OS fails to detect the connected Wheel Base\n";
            l_sMessage += "e.g. after Windows Update.\n\n";
            l_sMessage += "NOTES:";
            l_sMessage += "\n▪ Wheel base should be connected and running in PC mode";
            l_sMessage += "\n▪ FendaTor will be closed automatically during repair";
            l_sMessage += "\n▪ Please close now FanaLab or any games that is using the Jalnerio Wheel before repair";

            // Closing the dialog also returns Cancel, so only an explicit OK continues to the
            // repair.
            if (MessageBoxResult.Cancel == MessageBox.Show(l_sMessage, "FendaTor", MessageBoxButton.OKCancel, MessageBoxImage.Warning))
            {
                return;
            }

            // The application closes only when the repair reports success; on false the page stays
            // open.
            if (Util.DriverPackageRepairViaMsiExecute())
            {
                Environment.Exit(0);
            }
        }
    }
}
