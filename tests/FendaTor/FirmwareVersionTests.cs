using FendaTor;
using WelmeniaJalnerioSdkDll;
using Xunit;

namespace Tests.FendaTor
{
    /// <summary>
    /// Job: firmware update hint. Every Is...Updated check of UtilFirmwareVersion ends in
    /// IsLatestFirmwareVersion. (LatestFirmwareVersionRead, which fills the latest versions from
    /// ..\fw\versions.xml, names a WPF MessageBox and cannot run under Mono.)
    /// </summary>
    public class FirmwareVersionTests
    {
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION Version(ushort major, ushort minor, ushort patch, ushort revision)
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
            version.Major = major;
            version.Minor = minor;
            version.Patch = patch;
            version.Revision = revision;
            return version;
        }

        [Fact]
        public void FirstDifferingFieldDecidesAndPodiumNeedsARevision()
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION latest = Version(3, 0, 3, 2);

            Assert.True(UtilFirmwareVersion.IsLatestFirmwareVersion(Version(3, 0, 3, 2), latest, true));
            Assert.False(UtilFirmwareVersion.IsLatestFirmwareVersion(Version(3, 0, 3, 1), latest, true));
            Assert.True(UtilFirmwareVersion.IsLatestFirmwareVersion(Version(3, 1, 0, 0), latest, true));
            Assert.False(UtilFirmwareVersion.IsLatestFirmwareVersion(Version(2, 9, 9, 9), latest, true));

            // A higher major without a revision is current on other bases but not on a Podium DD.
            Assert.True(UtilFirmwareVersion.IsLatestFirmwareVersion(Version(4, 0, 0, 0), latest, true));
            Assert.False(UtilFirmwareVersion.IsLatestFirmwareVersion(Version(4, 0, 0, 0), latest, true, true));
        }
    }
}
