/*
 * Checks that device arrival and removal messages reach FSHidContainer through a Windows Forms
 * window. The window's WndProc forwards WM_DEVICECHANGE, and the container is built with the
 * window's handle. The test plugs and unplugs simulated product 0x0011 and pumps the message loop
 * until the container's list grows, then empties.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using RaldeVex;
using SimHid;
using Xunit;

namespace Tests.RaldeVex
{
    /// <summary>
    /// Plugging and unplugging while the program runs: WM_DEVICECHANGE reaches the window, whose
    /// WndProc hands it to FSHidContainer.OnDeviceChange as mainwindow.xaml.cs does. Needs a display
    /// (xvfb-run).
    /// </summary>
    [Collection("win32 stand-in")]
    public class DeviceChangeTests
    {
        class MainWindowStandIn : Form
        {
            public FSHidContainer Container;

            protected override void WndProc(ref Message m)
            {
                // 0x219 is WM_DEVICECHANGE. Container is null while window.Handle is first created
                // inside the constructor call, so messages that arrive before the assignment are
                // skipped.
                if (m.Msg == 0x219 && Container != null)
                {
                    bool bDriverSetupError = false;
                    Container.OnDeviceChange(m.Msg, m.WParam, m.LParam, ref bDriverSetupError);
                }
                // Default processing still runs for every message.
                base.WndProc(ref m);
            }
        }

        static bool PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                // Messages are posted to this thread's queue, so without DoEvents they would never
                // reach WndProc.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        [Fact]
        public void ArrivalAddsTheWheelAndRemovalTakesItOut()
        {
            using (MainWindowStandIn window = new MainWindowStandIn())
            {
                bool hasDeviceError = false;
                window.Container = new FSHidContainer(window.Handle, ref hasDeviceError);
                try
                {
                    Device.Plug(0x0011);
                    Assert.True(PumpUntil(() => window.Container.ListDevice.Count == 1));
                    Assert.Equal(@"\\?\hid#vid_0eb7&pid_0011&col01#7&1a2b0011&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                                 window.Container.ListDevice[0].SymbolicLinkName);

                    Device.Unplug(0x0011);
                    Assert.True(PumpUntil(() => window.Container.ListDevice.Count == 0));
                }
                finally
                {
                    // Unplugging again here keeps a failed assertion from leaving the device
                    // attached for later tests.
                    Device.Unplug(0x0011);
                    window.Container.CleanUp();
                }
            }
        }
    }
}
