using System.Windows;

namespace RalvaTia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept for the life of the program: its mutex marks the running instance.
        /// </summary>
        private FirmwareManager m_FirmwareManager = new FirmwareManager();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The log folder must exist before MainWindow opens the log.
            Util.AppDataFolderInitialize();

            // A second instance brings the first one to the front and ends before any window is
            // created.
            if (m_FirmwareManager.IsCurrentInstanceRunning())
            {
                Util.UtilExistingInstanceShow();
                Shutdown();
                return;
            }

            new MainWindow().Show();
        }
    }
}
