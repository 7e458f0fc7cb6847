/*
 * Keeps the newest firmware versions for wheel bases, base motors, rims, the rim button module,
 * pedals and USB adapters, and decides whether a device's reported firmware counts as up to date.
 * LatestFirmwareVersionRead fills the private static fields from versions.xml. The Latest* methods
 * map a device type code to one of those fields. The Is*Updated methods compare a device's current
 * version with that field. All state lives in these static fields, so until
 * LatestFirmwareVersionRead has run, every method sees only the field initializers or the type's
 * default values.
 */
using System;
using System.Windows;
using System.Xml;
using WelmeniaJalnerioSdkDll;

namespace RalvaTia
{
    /// <summary>
    /// Stateless apart from the static version fields below, so every caller shares one set of
    /// "latest" values for the whole process.
    /// </summary>
    public static class UtilFirmwareVersion
    {
        /// <summary>
        /// Four-part version records, set only by LatestFirmwareVersionRead. For the BELT, PDD,
        /// EBLDC and EBLDC_DD entries only Major is written. The DDCSL entries get all four parts
        /// from a dotted string.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_FW_BELT;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_FW_PDD;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_DDCSL_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_DD_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_DDCSL_FW;

        /// <summary>
        /// Rim and button-module versions. LatestFirmwareVersionRead sets only Major on each, and
        /// no code in this class writes their other parts.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RMCL_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RMCLV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RFORMV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PHUB_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PBME_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RWRC_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RUH_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RGT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWRS_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWBMWV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUHV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWF1ESV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBENT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBMW_FW;

        /// <summary>
        /// Pedal and USB adapter versions are kept as dotted strings, not records. They start as
        /// "1.0" and are replaced when versions.xml is read. LatestFirmwareVersionUsbAdapter
        /// returns the first three as they are, and IsFirmwareVersionPedalsUpdated parses the pedal
        /// strings later.
        /// </summary>
        private static string LATEST_CSUSB_P_FW  = "1.0";
        private static string LATEST_CSUSB_GS_FW = "1.0";
        private static string LATEST_CSUSB_HB_FW = "1.0";
        private static string LATEST_CSPV3_FW = "1.0";
        private static string LATEST_CSLP_FW = "1.0";
        private static string LATEST_CSLP_LCK_FW = "1.0";
        private static string LATEST_CSL_EP_V2_FW = "1.0";

        /// <summary>
        /// WQR versions. The plain one gets only Major, and the DDCSL one is parsed from four
        /// dotted parts.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_DDCSL_FW;

        /// <summary>
        /// Returned for rim types that LatestFirmwareVersionRim does not recognise. No code in this
        /// class assigns it, so it keeps the type's default value.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION DUMMY_VER;

        /// <summary>
        /// Chooses the wheel base record by wheel type. The two groups of types do not overlap, so
        /// the order of the checks does not change the result.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase( UInt32 WheelType )
        {
            // These three types share the four-part DDCSL record, the only wheel base entry with
            // Minor, Patch and Revision filled in.
            if( (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType) ||
                 (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType) ||
                 (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType))
            {
                return LATEST_WB_DDCSL_FW;
            }
            else if( (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType) ||
                     (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType) ||
                     (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType))
            {
                return LATEST_WB_FW_PDD;
            }
            // Any type not listed above, including unknown codes, falls through to the BELT
            // record.
            return LATEST_WB_FW_BELT;
        }

        /// <summary>
        /// Same type groups as LatestFirmwareVersionWheelBase, but mapped to the motor records.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor( UInt32 WheelType )
        {
            if( (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType))
            {
                return LATEST_EBLDC_DD_FW;
            }
            else if( (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType) ||
                     (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType) ||
                     (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType))
            {
                return LATEST_EBLDC_DDCSL_FW;
            }
            // Unlisted and unknown wheel types get the EBLDC record.
            return LATEST_EBLDC_FW;
        }

        /// <summary>
        /// DDCSL, GTDDPRO and GENERIC use the four-part WQR record. Every other type, unknown ones
        /// included, gets the plain WQR record.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR( UInt32 WheelType )
        {
            if( (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType) ||
                 (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType) ||
                 (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType))
            {
                return LATEST_WQR_DDCSL_FW;
            }           
            return LATEST_WQR_FW;
        }

        /// <summary>
        /// Maps the rim type code to its record by checking each known code in turn. Only the first
        /// match counts.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim( UInt32 RimType )
        {
            if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL)
            {
                return LATEST_RMCL_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1)
            {
                return LATEST_RMCLV2_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2)
            {
                return LATEST_RFORMV2_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB)
            {
                return LATEST_PHUB_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC)
            {
                return LATEST_RWRC_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH)
            {
                return LATEST_RUH_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT)
            {
                return LATEST_RGT_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2)
            {
                return LATEST_CSSWBMWV2_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS)
            {
                return LATEST_CSSWRS_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2)
            {
                return LATEST_CSUHV2_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2)
            {
                return LATEST_CSSWF1ESV2_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW)
            {
                return LATEST_PSWBMW_FW;
            }
            else if( RimType == JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
            {
                return LATEST_PSWBENT_FW;
            }
            // An unmatched rim type gets DUMMY_VER. Its comparison in
            // IsFirmwareVersionWheelRimUpdated then depends only on that value's Major.
            return DUMMY_VER;
        }

        /// <summary>
        /// There is only one button module record, so no type code is needed.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule()
        {
            return LATEST_PBME_FW;
        }

        /// <summary>
        /// Returns the latest pedal version as a string. It reads the USB-reported pedal type when
        /// pedals were found over USB, and the type reported through the wheel base otherwise.
        /// </summary>
        public static string LatestFirmwareVersionPedals( bool IsDevicePedalsViaUsbFound, UInt32 WheelBasePedalsType, UInt32 UsbPedalsType )
        {
            // This initial ANALOG value is always overwritten by one of the two branches below.
            UInt32 detectedPedalsType = JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;
            if( false == IsDevicePedalsViaUsbFound)
            {
                detectedPedalsType = WheelBasePedalsType;
            }
            else
            {
                detectedPedalsType = UsbPedalsType;
            }

            string result = "0.0";
            if( JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == detectedPedalsType )
            {
                result = "0.0";
            }
            else if( JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == detectedPedalsType )
            {
                result = LATEST_CSPV3_FW;
            }
            else if( JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == detectedPedalsType )
            {
                result = LATEST_CSLP_FW;
            }
            else if( JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == detectedPedalsType )
            {
                result = LATEST_CSLP_LCK_FW;
            }
            else if( JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == detectedPedalsType )
            {
                result = LATEST_CSL_EP_V2_FW;
            }
            else if( JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == detectedPedalsType )
            {
                result = "0.0";
            }

            // Logs every lookup, including the "0.0" fallbacks.
            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionPedals PedalsType:" + detectedPedalsType.ToString() + ", version:" + result, false);
            return result;
        }

        /// <summary>
        /// Maps a USB product id to the adapter version string. 0x1A92 selects the value read from
        /// the Shifter element, 0x1A93 the Handbrake value and 0x1A95 the Pedals value. Any other
        /// id yields "0.0".
        /// </summary>
        public static string LatestFirmwareVersionUsbAdapter( int ProductId)
        {
            string result = "0.0";
            if( 0x1A92 == ProductId)
            {
                result = LATEST_CSUSB_GS_FW;
            }
            else if( 0x1A93 == ProductId)
            {
                result = LATEST_CSUSB_HB_FW;
            }
            else if( 0x1A95 == ProductId)
            {
                result = LATEST_CSUSB_P_FW;
            }
            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionUsbAdapter ProductId:" + ProductId.ToString() + ", version:" + result, false);
            return result;
        }

        /// <summary>
        /// With IsVersionSemantic set, all four parts are compared through IsLatestFirmwareVersion.
        /// Otherwise only Major counts. For example, with a latest Major of 5, a current 5.x or 6.x
        /// returns true and 4.x returns false.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseUpdated( UInt32 WheelType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic )
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION latestWheelBaseVersion = LatestFirmwareVersionWheelBase(WheelType);
            if( false != IsVersionSemantic )
            {
                return IsLatestFirmwareVersion( CurrentFirmwareVersion, latestWheelBaseVersion, IsVersionSemantic );
            }
            else if( latestWheelBaseVersion.Major <= CurrentFirmwareVersion.Major )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Works the same way as IsFirmwareVersionWheelBaseUpdated, but against the motor record
        /// chosen by LatestFirmwareVersionWheelBaseMotor.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseMotorUpdated( UInt32 WheelType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseMotor, bool IsVersionSemantic )
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION latestWheelBaseMotorVersion = LatestFirmwareVersionWheelBaseMotor(WheelType);
            if( false != IsVersionSemantic )
            {
                return IsLatestFirmwareVersion( CurrentFirmwareVersionWheelBaseMotor, latestWheelBaseMotorVersion, IsVersionSemantic );
            }
            else if( latestWheelBaseMotorVersion.Major <= CurrentFirmwareVersionWheelBaseMotor.Major )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Like the wheel base check, with one extra rule in the non-semantic path.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseWQRUpdated( UInt32 WheelType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseWQR, bool IsVersionSemantic )
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION latestWheelBaseWQRVersion = LatestFirmwareVersionWheelBaseWQR(WheelType);

            if( false != IsVersionSemantic )
            {
                return IsLatestFirmwareVersion( CurrentFirmwareVersionWheelBaseWQR, latestWheelBaseWQRVersion, IsVersionSemantic );
            }
            else if( 0 == CurrentFirmwareVersionWheelBaseWQR.Major )
            {
                return true;
            }
            else if( latestWheelBaseWQRVersion.Major <= CurrentFirmwareVersionWheelBaseWQR.Major )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares Major only. There is no semantic path here, even for rims whose record could
        /// hold more parts.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimUpdated( UInt32 RimType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelRim )
        {
            if( (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType) )
            {
                // For these four rim types, a current Major of 41 or 42 always reports "not
                // updated", before the latest value is even looked up.
                if( ( 41 == CurrentFirmwareVersionWheelRim.Major ) || ( 42 == CurrentFirmwareVersionWheelRim.Major ) )
                {
                    return false;
                }
            }

            // Otherwise the rule is latest.Major <= current.Major. With latest 3, current 3 or 4
            // passes and current 2 fails.
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION latestWheelRimVersion = LatestFirmwareVersionWheelRim(RimType);
            if( latestWheelRimVersion.Major <= CurrentFirmwareVersionWheelRim.Major )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Major-only check against the single button module record. Equal Majors count as updated.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimButtonModuleUpdated(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelRimButtonModule)
        {
            if( LATEST_PBME_FW.Major <= FirmwareVersionWheelRimButtonModule.Major )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pedals found only through the wheel base are always reported as updated (true). Only
        /// USB-connected pedals are actually compared.
        /// </summary>
        public static bool IsFirmwareVersionPedalsUpdated( bool IsDevicePedalsViaUsbFound, string LatestFwVersionPedals, JalnerioSdkLibAdapter.FS_DEVICE_INFO DevicePedalsInfo )
        {
            bool result = true;
            if( IsDevicePedalsViaUsbFound )
            {
                // The latest version string is expected as "major.minor". Parts after the second
                // one are ignored.
                string[] FwVersionSplit = LatestFwVersionPedals.Split('.');
                // A string with no dot, such as "3", skips the comparison and is only logged, so
                // the result stays true.
                if( FwVersionSplit.Length >= 2 )
                {
                    JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestPedalsFwVersion = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
                    // Convert.ToUInt16 throws on non-numeric or out-of-range text, and this method
                    // does not catch it. For example, "1.x" would throw a FormatException out of
                    // this method.
                    LatestPedalsFwVersion.Major    = Convert.ToUInt16( FwVersionSplit[ 0] );
                    LatestPedalsFwVersion.Minor    = Convert.ToUInt16( FwVersionSplit[ 1] );
                    LatestPedalsFwVersion.Patch    = 0;
                    LatestPedalsFwVersion.Revision = 0;
                    result = IsLatestFirmwareVersion( DevicePedalsInfo.FirmwareVersion, LatestPedalsFwVersion, false );
                }
                else
                {
                    UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionPedals: " + LatestFwVersionPedals, false);
                }
            }
            return result;
        }

        /// <summary>
        /// Ignores all of its arguments and reports every USB adapter as updated.
        /// </summary>
        public static bool IsFirmwareVersionUsbAdapterUpdated( int ProductId, string LatestFwVersionPedals, JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceUsbAdapterInfo )
        {
            return true;
        }

        /// <summary>
        /// Compares Major, then Minor, then Patch, then Revision, and decides at the first part
        /// that differs. Equal versions count as latest. With IsSemanticVersion set, a current
        /// version whose Major is higher but whose Revision is 0 is treated as outdated.
        /// </summary>
        public static bool IsLatestFirmwareVersion( JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentVersion, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestVersion, bool IsSemanticVersion = false )
        {
            if( CurrentVersion.Major < LatestVersion.Major )
            {
                return false;
            }
            else if( CurrentVersion.Major > LatestVersion.Major )
            {
                // in case of new semantic version KS devices start with v1.0.0.0
                if( ( true == IsSemanticVersion ) && ( 0 == CurrentVersion.Revision ) )
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if( CurrentVersion.Major == LatestVersion.Major )
            {
                // Once the Majors match, the semantic Revision rule no longer applies. Only the
                // ordering of the lower parts counts.
                if( CurrentVersion.Minor < LatestVersion.Minor )
                {
                    return false;
                }
                else if( CurrentVersion.Minor > LatestVersion.Minor )
                {
                    return true;
                }
                else if( CurrentVersion.Minor == LatestVersion.Minor )
                {
                    if( CurrentVersion.Patch < LatestVersion.Patch )
                    {
                        return false;
                    }
                    else if( CurrentVersion.Patch > LatestVersion.Patch )
                    {
                        return true;
                    }
                    else if( CurrentVersion.Patch == LatestVersion.Patch )
                    {
                        if( CurrentVersion.Revision < LatestVersion.Revision )
                        {
                            return false;
                        }
                        else if( CurrentVersion.Revision > LatestVersion.Revision )
                        {
                            return true;
                        }
                        else if( CurrentVersion.Revision == LatestVersion.Revision )
                        {
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            // Every comparison above returns, so this line is only the fallback the method's
            // structure requires.
            return true;
        }

        public static bool IsFirstSemanticVersionedFirmware(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION Version)
        {
            if ((1 == Version.Major) && (0 == Version.Minor) && (0 == Version.Patch) && (1 == Version.Revision))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the static fields from versions.xml, section by section in a fixed order. If any
        /// step fails, the fields already assigned keep their new values. The ones after the
        /// failing step keep what they had before, and the user is told through a message box.
        /// </summary>
        public static void LatestFirmwareVersionRead()
        {
            try
            {
                XmlDocument XMLFile = new XmlDocument();
                // Setting no resolver stops the loader from fetching external DTDs or entities
                // that the file refers to.
                XMLFile.XmlResolver = null;
                // A relative path, so the file is looked up from the process's current directory.
                XMLFile.Load( "versions.xml");

                //BASE
                XmlNode WheelBaseChild = XMLFile.DocumentElement.SelectSingleNode( "WheelBase");
                // SelectSingleNode returns null for a missing element, so reading InnerText then
                // throws. That ends the whole read and is handled by the catch below.
                LATEST_WB_FW_BELT.Major = Convert.ToUInt16( WheelBaseChild.SelectSingleNode( "BELT").InnerText);
                LATEST_WB_FW_PDD.Major  = Convert.ToUInt16( WheelBaseChild.SelectSingleNode( "PDD").InnerText);
                // The RESERVED_1 element holds the DDCSL wheel base version as four dotted parts.
                // A value with fewer than four parts throws IndexOutOfRangeException at the
                // missing part.
                string LATEST_WB_FW_DDCSL = WheelBaseChild.SelectSingleNode( "RESERVED_1").InnerText;
                string[] splitLatestWbFwDdcsl = LATEST_WB_FW_DDCSL.Split( '.');
                // Parts are written one at a time, so a failure part-way leaves this record partly
                // updated.
                LATEST_WB_DDCSL_FW.Major= Convert.ToUInt16( splitLatestWbFwDdcsl[0]);
                LATEST_WB_DDCSL_FW.Minor= Convert.ToUInt16( splitLatestWbFwDdcsl[1]);
                LATEST_WB_DDCSL_FW.Patch= Convert.ToUInt16( splitLatestWbFwDdcsl[2]);
                LATEST_WB_DDCSL_FW.Revision= Convert.ToUInt16( splitLatestWbFwDdcsl[3]);

                //BASE MOTOR
                XmlNode WheelBaseMotorChild = XMLFile.DocumentElement.SelectSingleNode( "WheelBaseMotor");
                LATEST_EBLDC_FW.Major = Convert.ToUInt16( WheelBaseMotorChild.SelectSingleNode( "EBLDC").InnerText);
                LATEST_EBLDC_DD_FW.Major = Convert.ToUInt16( WheelBaseMotorChild.SelectSingleNode( "EBLDC_DD").InnerText);
                string LATEST_EBLDC_WB_DDCSL_FW = WheelBaseMotorChild.SelectSingleNode( "RESERVED_1").InnerText;
                string[] splitLatestEbldccslMotorFw = LATEST_EBLDC_WB_DDCSL_FW.Split( '.');
                LATEST_EBLDC_DDCSL_FW.Major= Convert.ToUInt16( splitLatestEbldccslMotorFw[0]);
                LATEST_EBLDC_DDCSL_FW.Minor= Convert.ToUInt16( splitLatestEbldccslMotorFw[1]);
                LATEST_EBLDC_DDCSL_FW.Patch= Convert.ToUInt16( splitLatestEbldccslMotorFw[2]);
                LATEST_EBLDC_DDCSL_FW.Revision= Convert.ToUInt16( splitLatestEbldccslMotorFw[3]);

                // SteeringWheels
                XmlNode SteeringWheelsChilkd = XMLFile.DocumentElement.SelectSingleNode( "SteeringWheels");
                // Each rim value is a single number and sets only Major.
                LATEST_RMCL_FW.Major   = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "CSLRMCL").InnerText);
                LATEST_RMCLV2_FW.Major = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "CSLRMCLV2").InnerText);
                LATEST_RFORMV2_FW.Major= Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "CSWRFORMV2").InnerText);
                LATEST_PHUB_FW.Major   = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "PHUB").InnerText);
                LATEST_PBME_FW.Major   = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "PBME").InnerText);
                LATEST_RWRC_FW.Major   = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "CSLRWRC").InnerText);
                LATEST_RUH_FW.Major    = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "CSLRUH").InnerText);

                // These element names do not match the field names. P2013, P2014, P2015 and P2017
                // fill CSSWRS, CSSWBMWV2, CSUHV2 and CSSWF1ESV2, so renaming either side must keep
                // this pairing.
                LATEST_CSSWRS_FW.Major    = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "P2013").InnerText);
                LATEST_CSSWBMWV2_FW.Major = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "P2014").InnerText);
                LATEST_CSUHV2_FW.Major    = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "P2015").InnerText);
                LATEST_CSSWF1ESV2_FW.Major= Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "P2017").InnerText);
                // The reserved elements fill RGT, PSWBMW and PSWBENT in that order.
                LATEST_RGT_FW.Major       = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "RESERVED_1").InnerText);
                LATEST_PSWBMW_FW.Major    = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "RESERVED_2").InnerText);
                LATEST_PSWBENT_FW.Major   = Convert.ToUInt16( SteeringWheelsChilkd.SelectSingleNode( "RESERVED_3").InnerText);

                // Pedals
                XmlNode PedalsChilkd = XMLFile.DocumentElement.SelectSingleNode( "Pedals");
                // Pedal values are kept as raw text. They are parsed only later, in
                // IsFirmwareVersionPedalsUpdated, so a malformed value is not caught here.
                // RESERVED_1 and RESERVED_2 fill the lock and V2 strings.
                LATEST_CSPV3_FW    = Convert.ToString( PedalsChilkd.SelectSingleNode( "CSPV3").InnerText);
                LATEST_CSLP_FW     = Convert.ToString( PedalsChilkd.SelectSingleNode( "CSLEPLC").InnerText);
                LATEST_CSLP_LCK_FW = Convert.ToString( PedalsChilkd.SelectSingleNode( "RESERVED_1").InnerText);
                LATEST_CSL_EP_V2_FW= Convert.ToString( PedalsChilkd.SelectSingleNode( "RESERVED_2").InnerText);

                // USBAdapter
                XmlNode USBAdapterChilkd = XMLFile.DocumentElement.SelectSingleNode( "USBAdapter");
                // Adapter strings are also kept as raw text. The element names Pedals, Shifter and
                // Handbrake select the product ids used in LatestFirmwareVersionUsbAdapter.
                LATEST_CSUSB_P_FW  = Convert.ToString( USBAdapterChilkd.SelectSingleNode( "Pedals").InnerText);
                LATEST_CSUSB_GS_FW = Convert.ToString( USBAdapterChilkd.SelectSingleNode( "Shifter").InnerText);
                LATEST_CSUSB_HB_FW = Convert.ToString( USBAdapterChilkd.SelectSingleNode( "Handbrake").InnerText);
                
                // Others
                XmlNode OthersChilkd = XMLFile.DocumentElement.SelectSingleNode( "Others");
                // WQR is a single number that sets only Major.
                LATEST_WQR_FW.Major = Convert.ToUInt16( OthersChilkd.SelectSingleNode( "WQR").InnerText);
                // The DDCSL WQR version is parsed from four dotted parts, as for the wheel base
                // and motor.
                string LATEST_WQR_FW_DDCSL = OthersChilkd.SelectSingleNode( "RESERVED_1").InnerText;
                string[] splitLatestWqrDdcslFw = LATEST_WQR_FW_DDCSL.Split( '.');
                LATEST_WQR_DDCSL_FW.Major   = Convert.ToUInt16( splitLatestWqrDdcslFw[ 0]);
                LATEST_WQR_DDCSL_FW.Minor   = Convert.ToUInt16( splitLatestWqrDdcslFw[ 1]);
                LATEST_WQR_DDCSL_FW.Patch   = Convert.ToUInt16( splitLatestWqrDdcslFw[ 2]);
                LATEST_WQR_DDCSL_FW.Revision= Convert.ToUInt16( splitLatestWqrDdcslFw[ 3]);
            }
            catch( Exception ex)
            {
                // Any exception, such as a missing file, a missing element, non-numeric text or
                // too few dotted parts, is logged in full and then shown to the user as one
                // generic message. The method returns normally and never rethrows.
                UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionRead error: "+ Environment.NewLine + ex.ToString(), false);
                MessageBox.Show("A problem has been encountered while reading versions.xml!" + Environment.NewLine +
                                "Please contact JALNERIO support for help.", "RalvaTia",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
