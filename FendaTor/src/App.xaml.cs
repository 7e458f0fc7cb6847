using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace FendaTor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The skin SkinResourceDictionary loads and pageSettings shows.
        /// </summary>
        public static Skin Skin { get; set; } = Skin.LightRound;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            /* Prevent multi-start */
            var thisprocessname = Process.GetCurrentProcess().ProcessName;
            // This process is counted too, so a count above one means another instance with the
            // same process name is running.
            if (Process.GetProcesses().Where(p => p.ProcessName == thisprocessname).Count() > 1)
            {
                Shutdown();
                return;
            }

            // UtilLogger.Initialize does not create its folder.
            Directory.CreateDirectory(DIR.LOGFOLDER);

            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
        }
    }
}
