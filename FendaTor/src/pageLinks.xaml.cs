using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace FendaTor
{
    /// <summary>
    /// Logique d'interaction pour pageLinks.xaml
    /// </summary>
    public partial class pageLinks : Page
    {
        public pageLinks()
        {
            InitializeComponent();
        }

        /*------------------------------------------------------------------------------
	    -- Method	: PrivateLaunchBrowser_Click()
	    -- Class	: pageLinks.
	    -- Purpose	: Handle action to launch browser to open a link.
		--
	    -- In	    : _IN_ sender  - Not used
	    -- Out	    : 
	    -------------------------------------------------------------------------------*/
        void PrivateLaunchBrowser_Click(object sender, RoutedEventArgs e)
        {
            Process l_Proc = new System.Diagnostics.Process();
            // Shell execution opens the URL in the default browser rather than as an executable
            // path.
            l_Proc.StartInfo.UseShellExecute = true;
            // Each button using this handler needs a CommandParameter; without one, ToString
            // throws outside the try.
            l_Proc.StartInfo.FileName = ((System.Windows.Controls.Button)sender).CommandParameter.ToString();
            try
            {
                // A failed launch is ignored.
                l_Proc.Start();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
