using System;
using FendaTor;
using WelmeniaJalnerioSdkDll;
using Xunit;

namespace Tests.FendaTor
{
    /// <summary>
    /// Jobs: device tests (pageWheelBase, pagePedals, pagePedalsUsb call FSUtilCpl) and the USB
    /// brake gain (FSDeviceSdk calls FSCplCommandUsbPedalsConfig). Each command goes out on the
    /// interface FSDeviceSdk queried for it. FSDeviceSdk itself holds a WPF-typed property and
    /// cannot load under Mono, so the test queries the interfaces as it does.
    /// </summary>
    [Collection("SDK stand-in")]
    public class DeviceCommandTests
    {
        private static IntPtr InterfaceQuery(string SymbolicLinkName, int InterfaceType)
        {
            int error = 0;
            IntPtr hDevice = JalnerioSdkLibAdapter.FSEnumerateInstance2(SymbolicLinkName, ref error);
            Assert.Equal(JalnerioSdkLibAdapter.FS_ERROR.SUCCESS, error);
            IntPtr pInterface = IntPtr.Zero;
            Assert.Equal(JalnerioSdkLibAdapter.FS_ERROR.SUCCESS, JalnerioSdkLibAdapter.FSDeviceQueryInterface(hDevice, InterfaceType, ref pInterface));
            return pInterface;
        }

        [Fact]
        public void CommandsAreTakenOnTheirOwnInterfacesAndRefusedOnAHandleNotGiven()
        {
            SimulatedDevices.Attach("Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD;Type=PEDAL,ProductId=0x1839,UsbPedalsType=CSPV3");
            IntPtr pLedRevsBase = InterfaceQuery(@"\\?\hid#vid_0eb7&pid_0020", JalnerioSdkLibAdapter.FS_INTERFACETYPE.LED_REVS_WHEEL_BASE);
            IntPtr pCspMotor = InterfaceQuery(@"\\?\hid#vid_0eb7&pid_0020", JalnerioSdkLibAdapter.FS_INTERFACETYPE.RUMBLE_PEDALS);
            IntPtr pUsbPedals = InterfaceQuery(@"\\?\hid#vid_0eb7&pid_1839", JalnerioSdkLibAdapter.FS_INTERFACETYPE.WHEEL_PERIPHERAL);
            FSCplCommandUsbPedalsConfig pedals = new FSCplCommandUsbPedalsConfig(pUsbPedals, new JalnerioSdkLibAdapter.FS_DEVICE_INFO());

            Assert.True(FSUtilCpl.TestCmdBaseLedRevSend(pLedRevsBase));
            Assert.True(FSUtilCpl.TestCmdMotorPedalGasSend(pCspMotor));
            Assert.True(pedals.BrakeGainSet(40));
            Assert.Equal(40, pedals.BrakeGainGet());

            // A destroyed interface and a handle the SDK never gave are refused; a gain that was
            // not taken is not kept.
            Assert.Equal(JalnerioSdkLibAdapter.FS_ERROR.SUCCESS, JalnerioSdkLibAdapter.FSInterfaceDestroy(pUsbPedals));
            Assert.False(pedals.BrakeGainSet(60));
            Assert.Equal(40, pedals.BrakeGainGet());
            Assert.False(FSUtilCpl.TestCmdForceFeedbackSend(new IntPtr(0x7FFF0000), IntPtr.Zero));
        }
    }
}
