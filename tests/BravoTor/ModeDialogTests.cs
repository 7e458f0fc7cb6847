/*
 * Exercises the mode dialog end to end by running Program.Main through reflection on its own STA
 * thread and driving frmMain from the test thread. Each test first seeds the ActiveCsusb and
 * UpdateCsusb registry values and may plug the simulated adapter. It then waits for the load to
 * finish and clicks buttons or reads controls through Invoke, so every control access runs on the
 * UI thread. Private fields such as the wheel map, buttons, list box and HID capabilities are
 * reached by reflection. Every test undoes its registry and device changes in finally, because the
 * tests share that state.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BravoTor;
using Microsoft.Win32;
using SimHid;
using Xunit;

namespace Tests.BravoTor
{
    /// <summary>
    /// The USB adapter mode dialog as Program.Main starts it (on its own STA thread), over the
    /// simulated HID devices of stubs/win32 and the registry key the other parts use. Needs a
    /// display (xvfb-run).
    /// </summary>
    [Collection("win32 stand-in")]
    public class ModeDialogTests
    {
        const ushort AdapterPid = 0x1A93;
        const string WheelKey = @"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel";

        /// <summary>
        /// Carries the UI thread, the form it shows and any exception Main threw, so the test
        /// thread can inspect all three.
        /// </summary>
        class RunningDialog
        {
            public Thread UiThread;
            public frmMain Form;
            public Exception Failure;

            /// <summary>
            /// Stays null until frmMain_Load assigns m_WheelMap, which is the signal Start polls
            /// for.
            /// </summary>
            public FWheelEnumerator WheelMap
            {
                get { return (FWheelEnumerator)Field(Form, "m_WheelMap"); }
            }

            public T OnUi<T>(Func<T> read)
            {
                // Invoke blocks until read has run on the UI thread and hands its result back to
                // the calling thread.
                return (T)Form.Invoke(read);
            }

            public void Click(string button)
            {
                // PerformClick runs inside Invoke so the click handler executes on the UI thread,
                // as a real click would.
                Form.Invoke((MethodInvoker)(() => ((Button)Field(Form, button)).PerformClick()));
            }

            public bool Closed()
            {
                // True only when the UI thread ends within 10 seconds, meaning Main returned, and
                // Main threw nothing.
                return UiThread.Join(TimeSpan.FromSeconds(10)) && Failure == null;
            }
        }

        static object Field(object owner, string name)
        {
            // GetField returns null for an unknown name, so a misspelled field fails here with a
            // NullReferenceException.
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        static bool WaitUntil(Func<bool> condition)
        {
            // Polls every 20 ms for at most 10 seconds. The last check is evaluated once more
            // after the loop, so any side effect in condition also runs again.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// Runs Program.Main and waits until frmMain_Load has built the wheel enumerator.
        /// </summary>
        static RunningDialog Start()
        {
            RunningDialog dialog = new RunningDialog();
            // Main is static and non-public, so it is found by reflection, and Invoke(null, null)
            // requires it to take no parameters.
            MethodInfo main = typeof(frmMain).Assembly.GetType("BravoTor.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);

            dialog.UiThread = new Thread(() =>
            {
                try { main.Invoke(null, null); }
                catch (Exception ex) { dialog.Failure = ex; }
            });
            // WinForms needs an STA thread, and the apartment state must be set before Start.
            dialog.UiThread.SetApartmentState(ApartmentState.STA);
            dialog.UiThread.Start();

            // The lambda assigns dialog.Form as a side effect, and && skips reading WheelMap while
            // Form is still null.
            Assert.True(WaitUntil(() => (dialog.Form = Application.OpenForms.OfType<frmMain>().FirstOrDefault()) != null
                                         && dialog.WheelMap != null), "frmMain did not load: " + dialog.Failure);
            return dialog;
        }

        static void Close(RunningDialog dialog)
        {
            // Skips cleanup once the UI thread has ended, because the form is already gone by
            // then.
            if (dialog != null && dialog.UiThread.IsAlive)
            {
                dialog.Form.BeginInvoke((MethodInvoker)dialog.Form.Close);
                dialog.UiThread.Join(TimeSpan.FromSeconds(10));
            }
        }

        static void SetValue(string name, int value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WheelKey))
            {
                key.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        static object GetValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WheelKey))
            {
                return key.GetValue(name);
            }
        }

        static void DeleteValues()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WheelKey))
            {
                // Passing false means an absent value is ignored, so cleanup works even when a
                // test never wrote it.
                key.DeleteValue("ActiveCsusb", false);
                key.DeleteValue("UpdateCsusb", false);
            }
        }

        [Fact]
        public void ChoosingAnotherModeFlagsTheUpdateAndClosesTheDialog()
        {
            RunningDialog dialog = null;
            // The active mode is HB, so choosing GS is a change that must set UpdateCsusb to 1.
            SetValue("ActiveCsusb", (int)FW_CSUSB_TYPE.HB);
            Device.Plug(AdapterPid, 1);
            try
            {
                dialog = Start();

                FWheel adapter = Assert.Single(dialog.WheelMap.WheelList);
                Assert.Equal(@"\\?\hid#vid_0eb7&pid_1a93#7&1a2b1a93&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", adapter.DevicePath);

                dialog.Click("btnGS");

                Assert.True(dialog.Closed(), "the dialog did not close: " + dialog.Failure);
                Assert.Equal(1, GetValue("UpdateCsusb"));
            }
            finally
            {
                Close(dialog);
                Device.Unplug(AdapterPid);
                DeleteValues();
            }
        }

        [Fact]
        public void ChoosingTheActiveModeWritesNoUpdate()
        {
            RunningDialog dialog = null;
            SetValue("ActiveCsusb", (int)FW_CSUSB_TYPE.PEDAL);
            // A stale 1 is preset so that only an explicit write of 0 makes the final assertion
            // pass.
            SetValue("UpdateCsusb", 1);
            try
            {
                dialog = Start();

                dialog.Click("btnPedal");

                Assert.True(dialog.Closed(), "the dialog did not close: " + dialog.Failure);
                Assert.Equal(0, GetValue("UpdateCsusb"));
            }
            finally
            {
                Close(dialog);
                DeleteValues();
            }
        }

        /// <summary>
        /// Reads col01 reports from the wheel's own stream until one carries these buttons, and
        /// decodes it as GetInputReportData does.
        /// </summary>
        static bool[] PressedButtons(FWheel wheel, uint buttons)
        {
            Device.InputSet(AdapterPid, new int[7], 8, buttons);
            object caps = Field(wheel, "Capabilities");
            // Sizes the buffer to the device's InputReportByteLength so each Read returns exactly
            // one whole report, which the assertion inside the loop checks.
            byte[] report = new byte[(ushort)caps.GetType().GetField("InputReportByteLength").GetValue(caps)];
            do
            {
                Assert.Equal(report.Length, wheel.FileStreamDeviceData.Read(report, 0, report.Length));
            }
            while ((report[16] | report[17] << 8) != buttons);

            Type stateType = typeof(FWheel).Assembly.GetType("BravoTor.Win32+DEVICE_STATE");
            // The DEVICE_STATE instance is built with 128 as its constructor argument and read
            // back from args[2] after the call.
            object[] args = { wheel.DeviceHandle, report, Activator.CreateInstance(stateType, 128) };
            Assert.True((bool)typeof(FWHid).GetMethod("GetDeviceState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wheel, args));
            return (bool[])stateType.GetField("buttonState").GetValue(args[2]);
        }

        [Fact]
        public void ButtonsPressedAfterAReportWithFewerAreAllDecoded()
        {
            RunningDialog dialog = null;
            Device.Plug(AdapterPid, 1);
            try
            {
                dialog = Start();
                FWheel adapter = Assert.Single(dialog.WheelMap.WheelList);

                // A report with no buttons comes first. Mask 0x5 sets bits 0 and 2, so pressed[0]
                // and pressed[2] must both be true.
                Assert.DoesNotContain(true, PressedButtons(adapter, 0));
                bool[] pressed = PressedButtons(adapter, 0x5);

                Assert.True(pressed[0] && pressed[2], "buttons 1 and 3 were not both decoded");
            }
            finally
            {
                Close(dialog);
                Device.Unplug(AdapterPid);
                DeleteValues();
            }
        }

        [Fact]
        public void AdapterPluggedInAfterLoadIsListed()
        {
            RunningDialog dialog = null;
            try
            {
                dialog = Start();
                // Nothing is plugged before Start, so the enumerator begins with an empty list.
                Assert.Empty(dialog.WheelMap.WheelList);

                Device.Plug(AdapterPid, 1);

                // Reads the list box count on the UI thread while waiting for the dialog to notice
                // the newly plugged device.
                Assert.True(WaitUntil(() => dialog.OnUi(() => ((ListBox)Field(dialog.Form, "lstWheels")).Items.Count) == 1),
                            "the adapter was not listed");
                FWheel adapter = Assert.Single(dialog.WheelMap.WheelList);
                Assert.Equal(adapter.WheelModel, dialog.OnUi(() => ((ListBox)Field(dialog.Form, "lstWheels")).Items[0]));
            }
            finally
            {
                Close(dialog);
                Device.Unplug(AdapterPid);
                DeleteValues();
            }
        }
    }
}
