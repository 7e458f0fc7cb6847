using Microsoft.Win32;
using RaldeVex;
using Xunit;

namespace Tests.RaldeVex
{
    /// <summary>
    /// Job: the filter-driver repair that FSHid's constructor and FendaTor's main window run. Under
    /// Mono the registry is shared by the whole machine, so the test uses a product id that no
    /// simulated device has and deletes its value afterwards.
    /// </summary>
    [Collection("win32 stand-in")]
    public class FilterDriverTests
    {
        const int ProductId = 0x7E57;
        const string WheelKey = @"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel";

        [Fact]
        public void FilterIsInstalledUnlessItsFlagSaysOtherwiseAndRepairNeedsTheFilterService()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WheelKey))
            {
                key.DeleteValue("PID_7e57", false);
            }
            try
            {
                Assert.True(FSHid.IsLowerFilterDriverInstalled(ProductId));
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WheelKey))
                {
                    key.SetValue("PID_7e57", 1, RegistryValueKind.DWord);
                }
                Assert.False(FSHid.IsLowerFilterDriverInstalled(ProductId));
                Assert.True(FSHid.SoftwareFirstInstallFlagDisable(ProductId));
                Assert.True(FSHid.IsLowerFilterDriverInstalled(ProductId));

                Assert.False(FSHid.SoftwareFirstInstallExecute(0));
                // No filter service (its Start value) is registered on this machine: nothing to attach.
                Assert.False(FSHid.SoftwareFirstInstallExecute(ProductId));
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WheelKey))
                {
                    key.DeleteValue("PID_7e57", false);
                }
            }
        }
    }
}
