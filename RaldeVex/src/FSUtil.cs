using Microsoft.Win32;
using System;

namespace RaldeVex
{
    /// <summary>
    /// Static helpers: logging, HKLM registry values, and what a device path tells about the
    /// product id, the mode and the top-level collections.
    /// </summary>
    static class FSUtil
    {
        #region Logging

        public static void Log(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        #endregion

        #region Registry

        /// <summary>
        /// Sets the private registry value by name (HKLM).
        /// </summary>
        /// <param name="Subkey">Subkey</param>
        /// <param name="Name">Name of value to set.</param>
        /// <returns></returns>
        public static bool RegistryValueSet(string Subkey, string Name, object Value, RegistryValueKind valueKind)
        {
            bool bResult = true;
            if (string.IsNullOrEmpty(Subkey) ||
                string.IsNullOrEmpty(Name))
            {
                Log("FSUtil::RegistryValueSet IsNullOrEmpty = true!");
                return false;
            }
            try
            {
                RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(Subkey, true);
                regKeyLocalMachine.SetValue(Name, Value, valueKind);
                regKeyLocalMachine.Close();
            }
            catch (Exception e)
            {
                Log("FSUtil::RegistryValueSet | Subkey: " + Subkey + " Name: " + Name + " | " + e.ToString());
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Retrieves the private registry value by name (HKLM). Null when the key or the value is
        /// missing.
        /// </summary>
        /// <param name="Subkey">Subkey</param>
        /// <param name="Name">Name of value to retrieve.</param>
        /// <returns></returns>
        public static object RegistryValueGet(string Subkey, string Name)
        {
            object oResult = null;
            if (string.IsNullOrEmpty(Subkey) ||
                string.IsNullOrEmpty(Name))
            {
                Log("FSUtil::RegistryValueGet IsNullOrEmpty = true!");
                return null;
            }
            try
            {
                RegistryKey regKeyLocalMachine = Registry.LocalMachine.OpenSubKey(Subkey);
                oResult = regKeyLocalMachine.GetValue(Name);
                regKeyLocalMachine.Close();
            }
            catch (Exception e)
            {
                Log("FSUtil::RegistryValueGet | Subkey: " + Subkey + " Name: " + Name + " | " + e.ToString());
                return null;
            }
            return oResult;
        }

        #endregion

        #region Device path

        /// <summary>
        /// Product id from the four hex digits after "pid_", e.g. "pid_0e04" gives 0x0E04. 0 when
        /// the path holds none.
        /// </summary>
        public static int ProductIdGet(string strSymbolicLinkName)
        {
            try
            {
                int iPidStart = strSymbolicLinkName.ToLower().IndexOf("pid_");
                string strPid = strSymbolicLinkName.Substring(iPidStart + 4, 4);
                return int.Parse(strPid, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception ex)
            {
                Log("FSUtil::ProductIdGet failed! " + strSymbolicLinkName);
                return 0;
            }
        }

        /// <summary>
        /// 0xE04 to 0xE9F is PlayStation mode.
        /// </summary>
        public static bool IsModePlayStation(string strSymbolicLinkName)
        {
            int iPid = ProductIdGet(strSymbolicLinkName);
            return (iPid >= 0xE04 && iPid < 0xEA0);
        }

        /// <summary>
        /// 0xF00 to 0xF9F is Xbox mode.
        /// </summary>
        public static bool IsModeXbox(string strSymbolicLinkName)
        {
            int iPid = ProductIdGet(strSymbolicLinkName);
            return (iPid >= 0xF00 && iPid < 0xFA0);
        }

        /// <summary>
        /// The product id ranges know no update mode, so no path is reported in it.
        /// </summary>
        public static bool IsModeUpdate(string strSymbolicLinkName)
        {
            return false;
        }

        /// <summary>
        /// Every product id outside the PlayStation and Xbox ranges is PC mode.
        /// </summary>
        public static bool IsModePC(int ProductId)
        {
            return !(ProductId >= 0xE04 && ProductId < 0xEA0) && !(ProductId >= 0xF00 && ProductId < 0xFA0);
        }

        /// <summary>
        /// Windows names the collection ("&amp;col01") in the path only when a device has more than
        /// one top-level collection.
        /// </summary>
        public static bool HasTopLevelCollection2(string strSymbolicLinkName)
        {
            return strSymbolicLinkName.ToLower().Contains("&col");
        }

        #endregion
    }
}
