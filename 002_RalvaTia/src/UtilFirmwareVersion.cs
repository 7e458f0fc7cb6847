using System;
using System.Windows;
using System.Xml;
using WelmeniaJalnerioSdkDll;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;



namespace RalvaTia
{
    /// <summary>
    /// static class handling firmware versions
    /// </summary>
    public static class UtilFirmwareVersion
    {
        /// <summary>
        /// firmware variables being initialized
        /// IMPORTANT:
        /// here we need to initialize the highest existing version in the history
        /// please mind:
        /// several devices may have different firmware history because of revamp and/or changes
        /// i.e: CSP2 and CSP3 need have different history/of firmware updates
        /// initial values, must be set in versions.xml file, this is only for initialization purpose
        /// </summary>
        private static uint LATEST_WB_FW = 1;
        /// <summary>
        /// All defaults are 1. Until versions.xml has been read, any installed version of 1 or more
        /// therefore compares as up to date, e.g. a rim at version 3 against default 1 gives 1
        /// &lt;= 3, true.
        /// </summary>
        private static uint LATEST_WB_DDCSL_FW = 1;
        private static uint LATEST_EBLDC_FW = 1;
        private static uint LATEST_EBLDC_DD_FW = 1;
        private static uint LATEST_EBLDC_DDCSL_FW = 1;
        private static uint LATEST_RMCL_FW = 1;
        private static uint LATEST_RMCLV2_FW = 1;
        private static uint LATEST_RFORMV2_FW = 1;
        private static uint LATEST_PHUB_FW = 1;
        private static uint LATEST_PBME_FW = 1;
        private static uint LATEST_RWRC_FW = 1;
        private static uint LATEST_RUH_FW = 1;
        private static uint LATEST_RGT_FW = 1;
        private static uint LATEST_WQR_FW = 1;
        private static float LATEST_CSUSB_P_FW = 1;
        private static float LATEST_CSUSB_GS_FW = 1;
        private static float LATEST_CSUSB_HB_FW = 1;
        /// <summary>
        /// pedals
        /// the software looks up the firmware updates depending on devices:
        /// i.e: CSPV3, CSLEPLC etc.
        /// </summary>
        private static string LATEST_CSPV3_FW = "1.0";
        /// <summary>
        /// Pedal versions are kept as "major.minor" strings because IsFirmwareVersionPedalsUpdated
        /// splits them on the dot and compares both parts.
        /// </summary>
        private static string LATEST_CSLP_FW = "1.0";
        private static string LATEST_CSLP_LCK_FW = "1.0";


        /// <summary>
        /// Returns the latest FW version for the WheelBase
        /// </summary>
        /// <param name="WheelType"></param>
        /// <returns></returns>
        static public uint LatestFirmwareVersionWheelBase(uint WheelType)
        {
            // DDCSL has its own base firmware line. Every other base type, including unknown ones,
            // shares LATEST_WB_FW.
            if (FS_WHEEL_TYPE.DDCSL == WheelType)
            {
                return LATEST_WB_DDCSL_FW;
            }
            return LATEST_WB_FW;
        }

        /// <summary>
        /// Returns the latest FW version for the WheelBase Motor
        /// </summary>
        /// <param name="WheelType"></param>
        /// <returns></returns>
        static public uint LatestFirmwareVersionWheelBaseMotor(uint WheelType)
        {
            // DD10 and DD20 share one motor firmware line and DDCSL has its own. Every other type
            // uses LATEST_EBLDC_FW.
            if ((FS_WHEEL_TYPE.DD10 == WheelType) ||
                (FS_WHEEL_TYPE.DD20 == WheelType))
            {
                return LATEST_EBLDC_DD_FW;
            }
            else if (FS_WHEEL_TYPE.DDCSL == WheelType)
            {
                return LATEST_EBLDC_DDCSL_FW;
            }
            return LATEST_EBLDC_FW; 
        }

        /// <summary>
        /// return the latest firmware version for wqr
        /// </summary>
        /// <returns></returns>
        static public uint LatestFirmwareVersionWheelBaseWQR()
        {
            return LATEST_WQR_FW;
        }

        /// <summary>
        /// returns the latest firmware version number for the wheel rim
        /// 0 is returned for rims without updatable firmware
        /// </summary>
        /// <param name="RimType"></param>
        /// <returns></returns>
        static public uint LatestFirmwareVersionWheelRim(uint RimType)
        {
            if (RimType == FS_WHEEL_SWTYPE.CSLRMCL)
            {
                return LATEST_RMCL_FW;
            } 
            else if (FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
            {
                return LATEST_RMCLV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.CSWRFORMV2)
            {
                return LATEST_RFORMV2_FW;
            }
            else if (RimType == FS_WHEEL_SWTYPE.PHUB)
            {
                return LATEST_PHUB_FW;
            }
            else if (FS_WHEEL_SWTYPE.CSLRWRC == RimType)
            {
                return LATEST_RWRC_FW;
            }
            else if (FS_WHEEL_SWTYPE.CSLRUH == RimType)
            {
                return LATEST_RUH_FW;
            }
            else if (FS_WHEEL_SWTYPE.DDRGT == RimType)
            {
                return LATEST_RGT_FW;
            }
            // 0 marks a rim without updatable firmware. Since 0 <= any installed version,
            // IsFirmwareVersionWheelRimUpdated always reports such rims as up to date.
            return 0;
        }

        /// <summary>
        /// return the latest firmware version of the rim button module
        /// </summary>
        /// <returns></returns>
        static public uint LatestFirmwareVersionWheelRimButtonModule()
        {
            return LATEST_PBME_FW; 
        }

        /// <summary>
        /// returns the latest firmware version for pedals
        /// FS_PEDALSTYPE no need to handle Heusinkveld yet
        /// which is referred to as CSL Load Cell V3 official
        ///                        analog~
        ///         CSP Loadcell   CSPV3 
        ///         CSL L.C.       CSLEPLC EP series, not required
        ///         Heusinkveld    CSPV2
        ///         CSL L.C. Kit   CSLPLCK
        /// </summary>
        /// <param name="IsDevicePedalsViaUsbFound"></param>
        /// <param name="WheelBasePedalsType"></param>
        /// <param name="UsbPedalsType"></param>
        /// <returns></returns>
        static public string LatestFirmwareVersionPedals(bool IsDevicePedalsViaUsbFound,
                                                         uint WheelBasePedalsType, 
                                                         uint UsbPedalsType)
        {
            uint nPedalsType = FS_PEDALSTYPE.ANALOG;
            if (false == IsDevicePedalsViaUsbFound)
            {
                nPedalsType = WheelBasePedalsType;
            }
            else
            {
                nPedalsType = UsbPedalsType;
            }
            // ANALOG, CSLEP and any unlisted type report "0.0", which
            // IsFirmwareVersionPedalsUpdated treats as met by any installed version.
            string strRet = "0.0";
            if (FS_PEDALSTYPE.ANALOG == nPedalsType)
            {
                strRet = "0.0";
            }
            //CSP Load Cell
            else if (FS_PEDALSTYPE.CSPV3 == nPedalsType)
            {
                strRet = LATEST_CSPV3_FW;
            }
            else if (FS_PEDALSTYPE.CSLEPLC == nPedalsType)
            {
                strRet = LATEST_CSLP_FW;
            }
            else if (FS_PEDALSTYPE.CSLPLCK == nPedalsType)
            {
                strRet = LATEST_CSLP_LCK_FW;
            }
            else if (FS_PEDALSTYPE.CSLEP == nPedalsType)
            {
                strRet = "0.0";
            }
            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionPedals PedalsType:" 
                              + nPedalsType.ToString() + ", version:" + strRet);
            return strRet;
        }

        /// <summary>
        /// return, is true if the firmware version wheel base is updated
        /// </summary>
        /// <param name="WheelType"></param>
        /// <param name="FirmwareVersionMajor"></param>
        /// <returns></returns>
        static public bool IsFirmwareVersionWheelBaseUpdated(uint WheelType, uint FirmwareVersionMajor)
        {
            bool bRet = false;
            // The installed version counts as current when it is equal to or above the latest, so
            // a device newer than versions.xml is also reported as updated.
            if (UtilFirmwareVersion.LatestFirmwareVersionWheelBase(WheelType) <=
                FirmwareVersionMajor)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// return, is true if the firmware version wheel base motor is updated
        /// </summary>
        /// <param name="WheelType"></param>
        /// <param name="FirmwareVersionWheelBaseMotor"></param>
        /// <returns></returns>
        static public bool IsFirmwareVersionWheelBaseMotorUpdated(uint WheelType,
                                                                  uint FirmwareVersionWheelBaseMotor)
        {
            bool bRet = false;
            if (UtilFirmwareVersion.LatestFirmwareVersionWheelBaseMotor(WheelType) <=
            FirmwareVersionWheelBaseMotor)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// returns true if the wqr firmware version is up to date or does not exist
        /// returns false if the wqr firmware version is outdated
        /// </summary>
        /// <param name="FirmwareVersionWheelBaseWQR"></param>
        /// <returns></returns>
        static public bool IsFirmwareVersionWheelBaseWQRUpdated(uint FirmwareVersionWheelBaseWQR)
        {
            // 0 means no quick-release firmware was reported. That counts as up to date, without
            // comparing against LATEST_WQR_FW.
            if (0 == FirmwareVersionWheelBaseWQR)
            {
                return true;
            }
            if (UtilFirmwareVersion.LATEST_WQR_FW <= FirmwareVersionWheelBaseWQR)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// return, is true if the firmware version wheel rim is updated
        /// </summary>
        /// <param name="RimType"></param>
        /// <param name="FirmwareVersionWheelRim"></param>
        /// <returns></returns>
        static public bool IsFirmwareVersionWheelRimUpdated(uint RimType,
                                                            uint FirmwareVersionWheelRim)
        {
            bool bRet = false;
            if (UtilFirmwareVersion.LatestFirmwareVersionWheelRim(RimType) <=
                FirmwareVersionWheelRim)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// return, is true if the firmware version wheel rim
        /// button module RIM_ME is updated
        /// </summary>
        /// <param name="FirmwareVersionWheelRimButtonModule"></param>
        /// <returns></returns>
        static public bool IsFirmwareVersionWheelRimButtonModuleUpdated(
                                        uint FirmwareVersionWheelRimButtonModule)
        {
            bool bRet = false;
            if (UtilFirmwareVersion.LATEST_PBME_FW <=
                FirmwareVersionWheelRimButtonModule)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// return, is true if the firmware version pedals is updated
        /// </summary>
        /// <param name="IsDevicePedalsViaUsbFound"></param>
        /// <param name="LatestFwVersionPedals"></param>
        /// <param name="DevicePedalsInfo"></param>
        /// <returns></returns>
        static public bool IsFirmwareVersionPedalsUpdated(bool IsDevicePedalsViaUsbFound,
                                         string LatestFwVersionPedals,
                                         JalnerioSdkLibAdapter.FS_DEVICE_INFO DevicePedalsInfo)
        { 
            // Pedals not found over USB are never compared and always count as up to date.
            bool bRet = true;
            if (true == IsDevicePedalsViaUsbFound)
            {
                // Only the first two dot-separated parts are compared. E.g. "1.5" against
                // installed 1.4 gives false, "2.0" against installed 1.9 gives false, and "1.5.7"
                // is compared as 1.5.
                string[] latest = LatestFwVersionPedals.Split(new char[]{'.'});
                // A string without a dot, e.g. "3", is only logged, and the pedals count as up to
                // date. Non-numeric parts make Convert.ToUInt32 throw FormatException, which this
                // method does not catch.
                if (latest.Length >= 2)
                {
                    uint  nMajor = Convert.ToUInt32(latest[0]);
                    uint nMinor = Convert.ToUInt32(latest[1]);
                    if (nMajor > (uint)DevicePedalsInfo.FirmwareVersionMajor)
                    {
                        bRet = false;
                    }
                    else if ((nMajor == (uint)DevicePedalsInfo.FirmwareVersionMajor) &&
                             (nMinor > (uint)DevicePedalsInfo.FirmwareVersionMinor))
                    {
                        bRet = false;
                    }
                }
                else
                {
                    UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionPedals: " + LatestFwVersionPedals);
                }
            }
            return bRet;
        }



        /// <summary>
        /// read firmware version xml based on versions.xml file
        /// </summary>
        static public void LatestFirmwareVersionRead()
        {
            //read versions.xml
            try
            {
                XmlDocument doc = new XmlDocument();

                // The relative name is resolved against the process's current directory, not
                // necessarily the executable's folder.
                doc.Load("versions.xml");

                //wheel base
                XmlNode wheelBaseNode = doc.DocumentElement.SelectSingleNode("WheelBase");
                // A missing element makes SelectSingleNode return null, and the InnerText access
                // then throws. Non-numeric or out-of-range text makes Convert.ToUInt32 throw.
                // Either way the catch below runs. Every field assigned before the failing line
                // keeps its new value, and the rest keep their previous ones.
                LATEST_WB_FW = Convert.ToUInt32(wheelBaseNode.SelectSingleNode("All").InnerText);
                // The DDCSL base reads WheelBase/RESERVED_1. Below, the DDCSL motor reads
                // WheelBaseMotor/RESERVED_1, CSLRUH reads SteeringWheels/RESERVED_1, DDRGT reads
                // SteeringWheels/RESERVED_2 and CSLPLCK reads Pedals/RESERVED_1. Those element
                // names must stay in versions.xml.
                LATEST_WB_DDCSL_FW = Convert.ToUInt32(wheelBaseNode.SelectSingleNode("RESERVED_1").InnerText);
                // wheel base motor
                XmlNode wheelBaseMotorNode = doc.DocumentElement.SelectSingleNode("WheelBaseMotor");
                LATEST_EBLDC_FW = Convert.ToUInt32(wheelBaseMotorNode.SelectSingleNode("EBLDC").InnerText);
                LATEST_EBLDC_DD_FW = Convert.ToUInt32(wheelBaseMotorNode.SelectSingleNode("EBLDC_DD").InnerText);
                LATEST_EBLDC_DDCSL_FW = Convert.ToUInt32(wheelBaseMotorNode.SelectSingleNode("RESERVED_1").InnerText);
                //wheel rim
                XmlNode wheelRimNode = doc.DocumentElement.SelectSingleNode("SteeringWheels");
                LATEST_RMCL_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("CSLRMCL").InnerText);
                // The version for the CSLRMCLV1_1 rim is read from the element named CSLRMCLV2.
                LATEST_RMCLV2_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("CSLRMCLV2").InnerText);
                LATEST_RFORMV2_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("CSWRFORMV2").InnerText);
                LATEST_PHUB_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("PHUB").InnerText);
                LATEST_PBME_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("PBME").InnerText);
                LATEST_RWRC_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("CSLRWRC").InnerText);
                LATEST_RUH_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("RESERVED_1").InnerText);
                LATEST_RGT_FW = Convert.ToUInt32(wheelRimNode.SelectSingleNode("RESERVED_2").InnerText);
                //pedals
                XmlNode pedastNode = doc.DocumentElement.SelectSingleNode("Pedals");
                LATEST_CSPV3_FW = Convert.ToString(pedastNode.SelectSingleNode("CSPV3").InnerText);
                LATEST_CSLP_FW = Convert.ToString(pedastNode.SelectSingleNode("CSLEPLC").InnerText);
                LATEST_CSLP_LCK_FW = Convert.ToString(pedastNode.SelectSingleNode("RESERVED_1").InnerText);
                //dongle firmware, by now only one firmware version is written
                LATEST_WQR_FW = Convert.ToUInt32(doc.DocumentElement.SelectSingleNode("Others").SelectSingleNode("WQR").InnerText);
            }
            catch (Exception excep)
            {
                UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionRead error: " + Environment.NewLine + excep.ToString());
                // A failed read does not stop the program. Comparisons then run against whatever
                // values were set, with defaults of 1 for any fields not reached.
                MessageBox.Show("A problem has been encountered while reading versions.xml!" + Environment.NewLine +
                                "Please contact JALNERIO support for help."
                                , "RalvaTia"
                                , MessageBoxButton.OK
                                , MessageBoxImage.Error);
            }
        }
    }
}
