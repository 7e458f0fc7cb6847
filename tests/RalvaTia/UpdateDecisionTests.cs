using System.Reflection;
using RalvaTia;
using WelmeniaJalnerioSdkDll;
using Xunit;

namespace Tests.RalvaTia
{
    /// <summary>
    /// Job: decide which firmware RalvaTia offers to update. MainWindow reads the latest versions
    /// (UtilFirmwareVersion.LatestFirmwareVersionRead), enumerates the devices with JalnerioDevice
    /// and asks its IsFirmwareVersion...Updated and AllFirmwaresUpdated. LatestFirmwareVersionRead
    /// names a WPF MessageBox and cannot run under Mono, so each test puts the latest versions it
    /// needs where that method stores them, with the values of the shipped versions.xml.
    /// </summary>
    [Collection("SDK stand-in")]
    public class UpdateDecisionTests
    {
        private static void LatestSet(string Field, object Value)
        {
            typeof(UtilFirmwareVersion).GetField(Field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Value);
        }

        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION Version(ushort Major, ushort Minor, ushort Patch, ushort Revision)
        {
            return new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION { Major = Major, Minor = Minor, Patch = Patch, Revision = Revision };
        }

        /// <summary>
        /// Attaches the simulated devices and enumerates them as MainWindow.Initialize does.
        /// </summary>
        private static JalnerioDevice Enumerate(string Devices)
        {
            SimulatedDevices.Attach(Devices);
            JalnerioDevice device = new JalnerioDevice();
            bool bDeviceWheelBaseFound = false;
            bool bDevicePedalsFound = false;
            bool[] bDeviceUsbAdapterFound = { false, false, false };
            device.Enumerate(ref bDeviceWheelBaseFound, ref bDevicePedalsFound, ref bDeviceUsbAdapterFound);
            Assert.True(bDeviceWheelBaseFound);
            return device;
        }

        [Theory]
        [InlineData("1.3.2.0", "15", "1.25", false)]
        [InlineData("1.3.2.1", "16", "1.26", true)]
        [InlineData("1.4.0.0", "17", "1.30", true)]
        public void UpdateIsOfferedOnlyForFirmwareOlderThanTheLatest(string WheelBase, string SteeringWheel, string Pedals, bool IsUpToDate)
        {
            LatestSet("LATEST_WB_DDCSL_FW", Version(1, 3, 2, 1));
            LatestSet("LATEST_RMCL_FW", Version(16, 0, 0, 0));
            LatestSet("LATEST_CSPV3_FW", "1.26");

            JalnerioDevice device = Enumerate(
                "Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD,FirmwareVersion=" + WheelBase +
                ",SteeringWheelType=CSLRMCL,FirmwareVersionWheelSteeringWheel=" + SteeringWheel +
                ";Type=PEDAL,ProductId=0x1839,UsbPedalsType=CSPV3,FirmwareVersion=" + Pedals);

            Assert.True(device.IsPedalsConnectedViaUsb);
            Assert.Equal(IsUpToDate, device.IsFirmwareVersionWheelBaseUpdated);
            Assert.Equal(IsUpToDate, device.IsFirmwareVersionWheelRimUpdated);
            Assert.Equal(IsUpToDate, device.IsFirmwareVersionPedalsUpdated);
            Assert.Equal(IsUpToDate, device.AllFirmwaresUpdated());
        }

        /// <summary>
        /// A rim version with a nonzero minor, patch or revision is semantic and is compared with
        /// the four-part entry (M1 for CSWRFORMV2); a major-only version with the major-only entry.
        /// </summary>
        [Fact]
        public void SemanticRimVersionIsComparedWithTheFourPartEntry()
        {
            LatestSet("LATEST_RFORMV2_FW", Version(14, 0, 0, 0));
            LatestSet("LATEST_Z_RFORMV2_FW", Version(1, 1, 0, 2));
            const string rim = "Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD,FirmwareVersion=1.3.2.1,SteeringWheelType=CSWRFORMV2,FirmwareVersionWheelSteeringWheel=";

            Assert.True(Enumerate(rim + "14").IsFirmwareVersionWheelRimUpdated);
            Assert.False(Enumerate(rim + "1.1.0.1").IsFirmwareVersionWheelRimUpdated);
            Assert.True(Enumerate(rim + "1.1.0.2").IsFirmwareVersionWheelRimUpdated);
        }

        /// <summary>
        /// On a Podium DD a release version (revision 0) is older than any latest version, even
        /// with a higher major; other bases take the higher major as newer.
        /// </summary>
        [Fact]
        public void PodiumDDReleaseVersionIsOlderThanAnyLatest()
        {
            LatestSet("LATEST_WB_FW_PDD", Version(3, 0, 3, 2));
            LatestSet("LATEST_WB_DDCSL_FW", Version(1, 3, 2, 1));

            Assert.False(Enumerate("Type=WHEEL,WheelType=DD10,BaseType=PDD1,FirmwareVersion=4.0.0.0").IsFirmwareVersionWheelBaseUpdated);
            Assert.True(Enumerate("Type=WHEEL,WheelType=DD10,BaseType=PDD1,FirmwareVersion=4.0.0.1").IsFirmwareVersionWheelBaseUpdated);
            Assert.True(Enumerate("Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD,FirmwareVersion=4.0.0.0").IsFirmwareVersionWheelBaseUpdated);
        }

        /// <summary>
        /// DD10_PS4 is a Podium DD like DD10 and DD20, so its motor is compared with the DD motor
        /// entry, not the major-only one of the other bases.
        /// </summary>
        [Fact]
        public void PodiumDDMotorIsComparedWithTheDDMotorEntry()
        {
            LatestSet("LATEST_EBLDC_FW", Version(42, 0, 0, 0));
            LatestSet("LATEST_EBLDC_DD_FW", Version(1, 0, 4, 3));

            Assert.True(Enumerate("Type=WHEEL,WheelType=DD10_PS4,BaseType=PDD1,FirmwareVersion=3.0.3.2,FirmwareVersionWheelBaseMotor=1.0.4.3").IsFirmwareVersionWheelBaseMotorUpdated);
        }

        /// <summary>
        /// RefreshFirmwareInfo releases the device and enumerates again: an adapter (pid 6802, the
        /// stand-in's shifter) unplugged in between is no longer reported as connected.
        /// </summary>
        [Fact]
        public void UnpluggedUsbAdapterIsGoneAfterTheRefresh()
        {
            const string wheelBase = "Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD,FirmwareVersion=1.3.2.1";
            JalnerioDevice device = Enumerate(wheelBase + ";Type=SHIFTER");
            Assert.True(device.IsUsbAdapterConnected(0));

            device.Release();
            SimulatedDevices.Attach(wheelBase);
            bool bDeviceWheelBaseFound = false;
            bool bDevicePedalsFound = false;
            bool[] bDeviceUsbAdapterFound = { false, false, false };
            device.Enumerate(ref bDeviceWheelBaseFound, ref bDevicePedalsFound, ref bDeviceUsbAdapterFound);

            Assert.False(device.IsUsbAdapterConnected(0));
        }

        /// <summary>
        /// Each USB adapter row shows the picture of its own adapter's mode.
        /// </summary>
        [Fact]
        public void UsbAdapterRowShowsItsOwnAdapterPicture()
        {
            JalnerioDevice device = Enumerate("Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD;Type=SHIFTER;Type=HANDBRAKE,ProductId=6803");

            Assert.Equal("Image/DEVICE_OTHERS/OTHERS_USB_ADAPTER_SHIFTER.jpg", device.PicUsbAdapterGet(0));
            Assert.Equal("Image/DEVICE_OTHERS/OTHERS_USB_ADAPTER_HANDBRAKE.jpg", device.PicUsbAdapterGet(1));
        }

        /// <summary>
        /// An EUFE base (CSDD and up) leaves its motor out of the update; an EUFE rim (hardware
        /// flag 8) is compared with the four-part entry even with a major-only version.
        /// </summary>
        [Fact]
        public void EufeDevicesFollowTheirOwnRules()
        {
            LatestSet("LATEST_WB_P1920_FW", Version(1, 0, 2, 4));
            LatestSet("LATEST_WQR_P1920_FW", Version(1, 0, 1, 1));
            LatestSet("LATEST_RFORMV2_FW", Version(14, 0, 0, 0));
            LatestSet("LATEST_Z_RFORMV2_FW", Version(1, 1, 0, 2));

            JalnerioDevice eufeBase = Enumerate("Type=WHEEL,WheelType=GENERIC,BaseType=CSDD,FirmwareVersion=1.0.2.4," +
                "FirmwareVersionWheelBaseWQR=1.0.1.1,FirmwareVersionWheelBaseMotor=0.0.0.1");
            Assert.True(eufeBase.IsWheelBaseEufe);
            Assert.True(eufeBase.AllFirmwaresUpdated());
            // A DD10 motor with major 1 could be updated on a base below CSDD.
            Assert.False(Enumerate("Type=WHEEL,WheelType=DD10,BaseType=CSDD,FirmwareVersionWheelBaseMotor=1.0.0.0").IsWheelBaseMotorFirmwareUpdateCapable);

            const string rim = "Type=WHEEL,WheelType=DDCSL,BaseType=CSLDD,FirmwareVersion=1.3.2.1,SteeringWheelType=CSWRFORMV2,FirmwareVersionWheelSteeringWheel=2";
            Assert.True(Enumerate(rim + ",HardwareExtFlags=8").IsFirmwareVersionWheelRimUpdated);
            Assert.False(Enumerate(rim).IsFirmwareVersionWheelRimUpdated);
        }
    }
}
