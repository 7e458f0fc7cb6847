using System;
using Microsoft.Win32;

namespace BravoTor
{
    public static class FWUtil
    {
        // Key under HKEY_LOCAL_MACHINE that holds the values of the other parts as well.
        public const string REG_KEY_JALNERIO_WHEEL = @"SOFTWARE\Jalnerio Welmenia AG\JalnerioWheel";

        /// <summary>
        /// Builds a Windows IOCTL code the way the CTL_CODE macro of winioctl.h does.
        /// </summary>
        public static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
        {
            return ((DeviceType << 16) | (Access << 14) | (Function << 2) | Method);
        }

        /// <summary>
        /// Reads a DWORD value of REG_KEY_JALNERIO_WHEEL. A missing key or value, or any error,
        /// gives 0.
        /// </summary>
        public static int RegistryValueRead(string Name)
        {
            int nResult = 0;

            try
            {
                RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(REG_KEY_JALNERIO_WHEEL);
                nResult = (int)regKeyLocalMachine.GetValue(Name, 0);
                regKeyLocalMachine.Close();
            }
            catch (Exception ex)
            {
                nResult = 0;
            }

            return nResult;
        }

        /// <summary>
        /// Writes a DWORD value of REG_KEY_JALNERIO_WHEEL. The key is not created, so a missing
        /// key or no write access gives false.
        /// </summary>
        public static bool RegistryValueWrite(string Name, int Value)
        {
            bool bResult = true;

            try
            {
                RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(REG_KEY_JALNERIO_WHEEL, true);
                regKeyLocalMachine.SetValue(Name, Value, RegistryValueKind.DWord);
                regKeyLocalMachine.Close();
            }
            catch (Exception ex)
            {
                bResult = false;
            }

            return bResult;
        }
    }
}
