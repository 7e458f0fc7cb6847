/*
 * Tests that the HID container lists plugged simulated devices and decodes their input reports.
 * Each test plugs devices by product ID, builds an FSHidContainer with a zero window handle,
 * inspects ListDevice, and calls CleanUp. It unplugs the devices in finally, so a failed assert
 * does not leave a device behind for the next test. The decoding test subscribes to Col01's
 * ReceiveData and DeviceStateChanged before it starts reads with InputReportGetBegin. It then
 * waits on events that are set from the read callbacks.
 */
using System;
using System.Threading;
using RaldeVex;
using SimHid;
using Xunit;

namespace Tests.RaldeVex
{
    /// <summary>
    /// RaldeVex as FendaTor joins it (mainwindow.xaml.cs builds the container and reads ListDevice;
    /// FSDevice.cs subscribes Col01 and starts the reads), over the simulated HID devices of
    /// stubs/win32. The stand-in's devices are shared by the process, so these tests run one at a time.
    /// </summary>
    [Collection("win32 stand-in")]
    public class HidContainerTests
    {
        /// <summary>
        /// The exact symbolic link name expected for the device plugged as product 0x0011.
        /// </summary>
        const string WheelPath = @"\\?\hid#vid_0eb7&pid_0011&col01#7&1a2b0011&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        [Fact]
        public void AttachedWheelIsListedWithItsPathAndProductId()
        {
            Device.Plug(0x0011);
            try
            {
                bool hasDeviceError = false;
                FSHidContainer container = new FSHidContainer(IntPtr.Zero, ref hasDeviceError);

                // Assert.Single fails unless exactly one device is listed, and returns that
                // device.
                FSHid wheel = Assert.Single(container.ListDevice);
                Assert.Equal(WheelPath, wheel.SymbolicLinkName);
                Assert.Equal(0x0011, wheel.ProductId);
                // A device plugged as 0x0011 must be in neither mode, unlike 0x0E04 and 0x0F03 in
                // the last test.
                Assert.False(wheel.IsModePlayStation || wheel.IsModeXbox);
                container.CleanUp();
            }
            finally
            {
                Device.Unplug(0x0011);
            }
        }

        [Fact]
        public void Col01InputReportIsDecodedIntoTheDeviceState()
        {
            Device.Plug(0x0011);
            try
            {
                bool hasDeviceError = false;
                FSHidContainer container = new FSHidContainer(IntPtr.Zero, ref hasDeviceError);
                FSHidTopLevelCollection col01 = container.ListDevice[0].Col01;
                // The seven values are the expected axes and slider, 3 is the hat, and 0x8005 has
                // bits 0, 2 and 15 set, matching the buttons asserted below.
                Device.InputSet(0x0011, new int[] { 32768, 100, 200, 300, 400, 65535, 7 }, 3, 0x8005);

                Win32.DEVICE_STATE received = new Win32.DEVICE_STATE();
                // These are written from the read callback and checked only after the waits
                // succeed.
                bool[] buttons = null;
                int hat = -1;
                ManualResetEventSlim stateReceived = new ManualResetEventSlim();
                ManualResetEventSlim stateChanged = new ManualResetEventSlim();
                // Only the first report whose X axis is 32768 is captured; the IsSet check keeps
                // later matching reports from overwriting it.
                DelegateGetDeviceState onReceive = state =>
                {
                    // Reports sent before InputSet may still arrive first.
                    if (state.lAxisX == 32768 && !stateReceived.IsSet)
                    {
                        received = state;
                        // Clone copies the array, so the asserts check the buttons exactly as this
                        // report set them.
                        buttons = (bool[])state.buttonState.Clone();
                        hat = state.lHat[0];
                        stateReceived.Set();
                    }
                };
                col01.ReceiveData += onReceive;
                // A state change counts only after the matching report has been captured, so a
                // change from an earlier report cannot satisfy the wait.
                col01.DeviceStateChanged += () => { if (stateReceived.IsSet) stateChanged.Set(); };

                Assert.True(col01.InputReportGetBegin());
                // Each wait gives up after 5000 ms and returns false, which fails the test instead
                // of hanging it.
                Assert.True(stateReceived.Wait(5000));
                Assert.True(stateChanged.Wait(5000));
                col01.ReceiveData -= onReceive;
                container.CleanUp();

                Assert.Equal(new int[] { 32768, 100, 200, 300, 400, 65535, 7 },
                             new int[] { received.lAxisX, received.lAxisY, received.lAxisZ, received.lAxisRx, received.lAxisRy, received.lAxisRz, received.Slider });
                Assert.Equal(3, hat);
                Assert.True(buttons[0] && buttons[2] && buttons[15]);
                // Counting the pressed entries makes sure that no button other than 0, 2 and 15 is
                // set.
                Assert.Equal(3, Array.FindAll(buttons, pressed => pressed).Length);
            }
            finally
            {
                Device.Unplug(0x0011);
            }
        }

        [Fact]
        public void PlayStationAndXboxModeDevicesAreReportedAsSuch()
        {
            Device.Plug(0x0E04);
            Device.Plug(0x0F03);
            try
            {
                bool hasDeviceError = false;
                FSHidContainer container = new FSHidContainer(IntPtr.Zero, ref hasDeviceError);

                Assert.Equal(2, container.ListDevice.Count);
                // The order of ListDevice is not assumed; each device is picked by its ProductId.
                FSHid playStation = container.ListDevice[0].ProductId == 0x0E04 ? container.ListDevice[0] : container.ListDevice[1];
                FSHid xbox = container.ListDevice[0].ProductId == 0x0F03 ? container.ListDevice[0] : container.ListDevice[1];
                Assert.True(playStation.IsModePlayStation);
                Assert.False(playStation.IsModeXbox);
                Assert.True(xbox.IsModeXbox);
                Assert.False(xbox.IsModePlayStation);
                container.CleanUp();
            }
            finally
            {
                Device.Unplug(0x0E04);
                Device.Unplug(0x0F03);
            }
        }
    }
}
