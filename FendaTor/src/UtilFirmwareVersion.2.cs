/*
 * Holds the newest firmware version known for each kind of wheel base, motor, steering wheel rim,
 * pedal set and USB adapter peripheral, and decides whether a device's reported version is
 * current. LatestFirmwareVersionRead fills the static version fields from an XML file. The
 * LatestFirmwareVersion* methods then pick one of those fields from a device type code or USB
 * product ID, and the Is*Updated methods compare a device's version against that pick. Comparisons
 * look either at the major number alone or, for semantic versions, go through
 * IsLatestFirmwareVersion, which compares major, minor, patch and revision in turn. Until the read
 * has run, the fields hold only their freshly constructed values, so the read must come first.
 */
using WelmeniaJalnerioSdkDll;
using System;
using System.Windows;
using System.Xml;

namespace FendaTor
{
    /// <summary>
    /// All fields below are shared process-wide. LatestFirmwareVersionRead is the only writer,
    /// apart from the analog pedal entry, which LatestFirmwareVersionPedals resets on each call.
    /// </summary>
    public static class UtilFirmwareVersion
    {
        // Latest Device Firmware Versions.
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_FW          = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        /// <summary>
        /// The belt entry is loaded as a single major number, while the PDD and DDCSL entries take
        /// all four version parts from dotted strings.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_DDCSL_FW    = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_BELT_FW     = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_PDD_FW      = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        /// <summary>
        /// Motor targets mirror the base split. The plain EBLDC entry carries only a major number
        /// from the XML, and the two DD entries carry four parts.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_FW       = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_DD_FW    = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_DDCSL_FW = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

        /// <summary>
        /// Rim targets are read from the SteeringWheels node. Each gets only a major number, so rim
        /// checks compare majors alone.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RMCL_FW        = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RMCLV2_FW      = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RFORMV2_FW     = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PHUB_FW        = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PBME_FW        = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RWRC_FW        = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RUH_FW         = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RGT_FW         = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Reserved
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWBMWV2_FW   = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWRS_FW      = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUHV2_FW      = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWF1ESV2_FW  = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBENT_FW     = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Reserved
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBMW_FW      = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Reserved

        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RESERVED_FW    = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Reserved

        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_PDD_FW     = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_DDCSL_FW   = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

        /// <summary>
        /// Fallback for rim, pedal or USB codes that match no known type. LatestFirmwareVersionRead
        /// never assigns it, so it keeps its initial value.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION DUMMY_VER             = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

        /// <summary>
        /// Analog pedals have no loaded target. LatestFirmwareVersionPedals zeroes this entry's
        /// major and minor on each lookup.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PANALOG_FW     = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Generic
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSPV3_FW       = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSLP_FW        = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSLP_LCK_FW    = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSLEP_FW       = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();

        /// <summary>
        /// USB adapter targets are chosen by USB product ID in LatestFirmwareVersionUsbAdapter. The
        /// XML supplies a major.minor pair for the handbrake entry.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUSB_P_FW     = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Pedals
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUSB_GS_FW    = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Shifter
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUSB_HB_FW    = new JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION();  // Handbrake

        /// <summary>
        /// Maps a wheel base type code to its target. The DDCSL, GTDDPRO and GENERIC group is
        /// checked first, then the DD10, DD10_PS4 and DD20 group. Any other code, including an
        /// unknown one, ends at the belt target.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase(uint WheelType)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL      == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO    == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC    == WheelType)
            {
                return LATEST_WB_DDCSL_FW;
            }
            else
            {
                if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType)
                {
                    return LATEST_WB_PDD_FW;
                }
                else
                    return LATEST_WB_BELT_FW;
            }
        }

        /// <summary>
        /// DD10, DD10_PS4 and DD20 map to the DD motor target here; any unknown type falls
        /// through to LATEST_EBLDC_FW.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor(uint WheelType)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return LATEST_EBLDC_DD_FW;
            }
            else
            {
                // Checked only after the DD group. The same three codes select the DDCSL entry in
                // LatestFirmwareVersionWheelBase, so base and motor lookups stay paired.
                if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
                {
                    return LATEST_EBLDC_DDCSL_FW;
                }
                else
                {
                    return LATEST_EBLDC_FW;
                }
            }
        }

        /// <summary>
        /// Only two targets exist here. DDCSL, GTDDPRO and GENERIC use the DDCSL entry, and every
        /// other code, DD bases and unknown codes alike, gets the PDD entry.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR(uint WheelType)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL   == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                return LATEST_WQR_DDCSL_FW;
            }
            else
                return LATEST_WQR_PDD_FW;
        }

        /// <summary>
        /// Tests the rim type codes in order and returns the first match. CSLRMCLV1_1 maps to the
        /// RMCLV2 entry and PSWBENT to the shared reserved entry. Codes not listed fall back to
        /// DUMMY_VER.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim(uint RimType)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType)
                return LATEST_RMCL_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
                return LATEST_RMCLV2_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
                return LATEST_RFORMV2_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == RimType)
                return LATEST_PHUB_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == RimType)
                return LATEST_RWRC_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == RimType)
                return LATEST_RUH_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == RimType)
                return LATEST_RGT_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType)
                return LATEST_CSSWBMWV2_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType)
                return LATEST_CSSWRS_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType)
                return LATEST_CSUHV2_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
                return LATEST_CSSWF1ESV2_FW;
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == RimType)
                return LATEST_PSWBMW_FW;  // Reserved
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == RimType)
                return LATEST_RESERVED_FW;
            else
                return DUMMY_VER;
        }

        /// <summary>
        /// Takes no type argument because only one button module target is kept.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule()
        {
            return LATEST_PBME_FW;
        }

        /// <summary>
        /// Returns the target for the pedal set actually in use: the USB type when pedals were
        /// found over USB, otherwise the type reported through the wheel base. Matches run ANALOG,
        /// CSPV3, CSLEPLC, CSLPLCK, then CSLEP or CSLEPV2; any other code yields DUMMY_VER.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionPedals(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            uint type = IsDevicePedalsViaUsbFound ? UsbPedalsType : WheelBasePedalsType;

            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == type)
            {
                // Zeroed on every call, so an analog pedal target always reads 0.0 whatever was
                // stored before.
                LATEST_PANALOG_FW.Major = 0;
                LATEST_PANALOG_FW.Minor = 0;
                return LATEST_PANALOG_FW;
            }
            else
            {
                if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == type)
                    return LATEST_CSPV3_FW;
                else
                {
                    // CSLEPLC uses the field named LATEST_CSLP_FW, which the read fills from the
                    // CSLEPLC XML node.
                    if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == type)
                        return LATEST_CSLP_FW;
                    else
                    {
                        if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == type)
                            return LATEST_CSLP_LCK_FW;
                        else
                        {
                            // Both CSLEP codes share one target, loaded from the Pedals RESERVED_2
                            // node.
                            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == type ||
                                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == type)
                                return LATEST_CSLEP_FW;
                            else
                                return DUMMY_VER;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The product ID alone decides the peripheral. 6802, 6803 and 6805 select the shifter,
        /// handbrake and pedal targets as the inline notes say, and any other ID gets DUMMY_VER.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionUsbAdapter(Int32 ProductId)
        {
            if (6802 == ProductId)  // Shifter
                return LATEST_CSUSB_GS_FW;
            else if (6803 == ProductId)  // Handbrake
                return LATEST_CSUSB_HB_FW;
            else if (6805 == ProductId)  // Pedals
                return LATEST_CSUSB_P_FW;
            else
                return DUMMY_VER;
        }

        /// <summary>
        /// With semantic versions the full four-part comparison decides. Otherwise only majors
        /// count, so a device at major 5 against a target with major 5 is current whatever its
        /// minor.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseUpdated(uint WheelType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic)
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION VerLatest = LatestFirmwareVersionWheelBase(WheelType);

            if (IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersion, VerLatest, IsVersionSemantic);
            }
            else
                return VerLatest.Major <= CurrentFirmwareVersion.Major;
        }

        /// <summary>
        /// Follows the same rule as the base check, but against the motor target chosen by
        /// LatestFirmwareVersionWheelBaseMotor for this base type.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseMotorUpdated(uint WheelType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseMotor, bool IsVersionSemantic)
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION VerLatest = LatestFirmwareVersionWheelBaseMotor(WheelType);

            if (IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseMotor, VerLatest, IsVersionSemantic);
            }
            else
                return VerLatest.Major <= CurrentFirmwareVersionWheelBaseMotor.Major;
        }

        /// <summary>
        /// Semantic versions use the four-part comparison against the WQR target for this base
        /// type. In the major-only branch, a current major of 0 also counts as current.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseWQRUpdated(uint WheelType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseWQR, bool IsVersionSemantic)
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION VerLatest = LatestFirmwareVersionWheelBaseWQR(WheelType);

            if (IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseWQR, VerLatest, IsVersionSemantic);
            }
            else
            {
                // With a target major of 3, a device reporting major 0 returns true, major 2
                // returns false, and major 3 or higher returns true.
                if ((0 == CurrentFirmwareVersionWheelBaseWQR.Major) || (VerLatest.Major <= CurrentFirmwareVersionWheelBaseWQR.Major))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Compares majors only, against the target from LatestFirmwareVersionWheelRim, with one
        /// early exit for four rim types.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimUpdated(uint RimType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelRim)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType ||
                JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType ||
                JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType ||
                JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
            {
                // For CSSWBMWV2, CSSWRS, CSUHV2 and CSSWF1ESV2 rims, a reported major of 41 or 42
                // always gives false, even when it is at or above the target major.
                if ((41 == CurrentFirmwareVersionWheelRim.Major) || 
                    (42 == CurrentFirmwareVersionWheelRim.Major))
                return false;
            }

            // For a rim code that falls back to DUMMY_VER, the result depends on that field's
            // initial major.
            return ((LatestFirmwareVersionWheelRim(RimType).Major <= CurrentFirmwareVersionWheelRim.Major));
        }

        /// <summary>
        /// Reads the button module field directly rather than through
        /// LatestFirmwareVersionWheelRimButtonModule, using the same major-only rule as rims.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimButtonModuleUpdated(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelRimButtonModule)
        {
            return (LATEST_PBME_FW.Major <= FirmwareVersionWheelRimButtonModule.Major);
        }

        /// <summary>
        /// Pedals reached through the wheel base are always reported current here; only USB pedals
        /// are checked. For those, PedalType is passed as the USB type and the base type argument
        /// is 0, which LatestFirmwareVersionPedals ignores because the USB flag is set.
        /// </summary>
        public static bool IsFirmwareVersionPedalsUpdated(bool IsDevicePedalsViaUsbFound, uint PedalType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic)
        {
            bool isUpdated = true;
            uint type = 0;

            if (IsDevicePedalsViaUsbFound)
            {
                JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION VerLatest = LatestFirmwareVersionPedals(
                    IsDevicePedalsViaUsbFound, type, PedalType);

                // IsVersionSemantic is forwarded, so false gives the plain part-by-part comparison
                // with no revision rule for a higher major.
                return (IsLatestFirmwareVersion(CurrentFirmwareVersion, VerLatest, IsVersionSemantic));
            }

            return isUpdated;
        }

        /// <summary>
        /// When the flag is false, nothing is checked and the adapter counts as current. Otherwise
        /// the target is picked by the adapter's product ID and compared with semantic rules always
        /// on.
        /// </summary>
        public static bool IsFirmwareVersionUsbAdapterUpdated(bool IsDeviceHandbrakeViaUsbFound, JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceUsbAdapterInfo)
        {
            bool isUpdated = true;

            if (IsDeviceHandbrakeViaUsbFound)
            {
                JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION VerLatest = LatestFirmwareVersionUsbAdapter(DeviceUsbAdapterInfo.ProductId);

                // Because semantic rules are forced, an adapter whose major exceeds the target but
                // whose revision is 0 is reported as not current.
                return (IsLatestFirmwareVersion(DeviceUsbAdapterInfo.FirmwareVersion, VerLatest, true));
            }

            return isUpdated;
        }

        public static bool IsLatestFirmwareVersion(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentVersion, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestVersion, bool IsSemanticVersion = false)
        {
            if (CurrentVersion.Major < LatestVersion.Major)
                return false;

            if (CurrentVersion.Major > LatestVersion.Major)
            {
                if (IsSemanticVersion)
                {
                    if (0 != CurrentVersion.Revision)
                        return true;
                    else
                        return false;
                }
                else
                    return true;
            }

            if (CurrentVersion.Major == LatestVersion.Major)
            {
                if (CurrentVersion.Minor < LatestVersion.Minor)
                    return false;
                else if (CurrentVersion.Minor > LatestVersion.Minor)
                    return true;
                else if (CurrentVersion.Minor == LatestVersion.Minor)
                {
                    if (CurrentVersion.Patch < LatestVersion.Patch)
                        return false;
                    else if (CurrentVersion.Patch > LatestVersion.Patch)
                        return true;
                    else if (CurrentVersion.Patch == LatestVersion.Patch)
                    {
                        // Equal revisions count as current, so identical versions return true.
                        if (CurrentVersion.Revision < LatestVersion.Revision)
                            return false;
                        else
                            return true;
                    }
                }
            }
            // Every branch above already returns for integer parts, so this line is only the
            // formal end of the method.
            return true;
        }

        public static bool IsFirstSemanticVersionedFirmware(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION Version)
        {
            if (1 == Version.Major && 0 == Version.Minor && 0 == Version.Patch && 1 == Version.Revision)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Latest device firmware versions.
        /// </summary>
        public static void LatestFirmwareVersionRead()
        {
            // Fills every loaded target field from versions.xml and must run before the lookups
            // and checks can give file-based results. The document element must hold WheelBase,
            // WheelBaseMotor, SteeringWheels, Pedals, Others and USBAdapter children.
            XmlDocument doc = new XmlDocument();

            // The relative path is resolved against the current working directory. Any failure
            // lands in the catch: a missing file, a missing node whose InnerText is then read on
            // null, too few dot-separated parts, or a part that is not a number in the UInt16
            // range. Fields assigned before the failing line keep their new values, and later ones
            // keep their previous ones.
            try
            {
                // Read all latest firmware versions
                doc.Load("..\\fw\\versions.xml");

                // BASE
                XmlNode argsBase = doc.DocumentElement.SelectSingleNode("WheelBase");

                // Plain-number nodes such as BELT set only the major, leaving minor, patch and
                // revision as they were.
                LATEST_WB_BELT_FW.Major                 = System.Convert.ToUInt16(argsBase.SelectSingleNode("BELT").InnerText);

                // Four-part nodes must read like 1.2.3.4. Parts beyond the fourth are ignored, and
                // fewer than four throw IndexOutOfRangeException.
                string[] VersionWB_PDD_Tokens           = argsBase.SelectSingleNode("PDD").InnerText.Split('.');
                LATEST_WB_PDD_FW.Major                  = System.Convert.ToUInt16(VersionWB_PDD_Tokens[0]);
                LATEST_WB_PDD_FW.Minor                  = System.Convert.ToUInt16(VersionWB_PDD_Tokens[1]);
                LATEST_WB_PDD_FW.Patch                  = System.Convert.ToUInt16(VersionWB_PDD_Tokens[2]);
                LATEST_WB_PDD_FW.Revision               = System.Convert.ToUInt16(VersionWB_PDD_Tokens[3]);

                // The base RESERVED_1 node supplies the DDCSL target that
                // LatestFirmwareVersionWheelBase uses for DDCSL, GTDDPRO and GENERIC types.
                string[] VersionWB_DDCSL_GT4_Tokens           = argsBase.SelectSingleNode("RESERVED_1").InnerText.Split('.');
                LATEST_WB_DDCSL_FW.Major                      = System.Convert.ToUInt16(VersionWB_DDCSL_GT4_Tokens[0]);
                LATEST_WB_DDCSL_FW.Minor                      = System.Convert.ToUInt16(VersionWB_DDCSL_GT4_Tokens[1]);
                LATEST_WB_DDCSL_FW.Patch                      = System.Convert.ToUInt16(VersionWB_DDCSL_GT4_Tokens[2]);
                LATEST_WB_DDCSL_FW.Revision                   = System.Convert.ToUInt16(VersionWB_DDCSL_GT4_Tokens[3]);

                // MOTOR
                XmlNode argsBaseMotor = doc.DocumentElement.SelectSingleNode("WheelBaseMotor");

                // The motor section follows the base layout: EBLDC is a single major, while
                // EBLDC_DD and RESERVED_1 are four-part strings.
                LATEST_EBLDC_FW.Major                   = System.Convert.ToUInt16(argsBaseMotor.SelectSingleNode("EBLDC").InnerText);

                string[] VersionWBM_DD_Tokens           = argsBaseMotor.SelectSingleNode("EBLDC_DD").InnerText.Split('.');
                LATEST_EBLDC_DD_FW.Major                = System.Convert.ToUInt16(VersionWBM_DD_Tokens[0]);
                LATEST_EBLDC_DD_FW.Minor                = System.Convert.ToUInt16(VersionWBM_DD_Tokens[1]);
                LATEST_EBLDC_DD_FW.Patch                = System.Convert.ToUInt16(VersionWBM_DD_Tokens[2]);
                LATEST_EBLDC_DD_FW.Revision             = System.Convert.ToUInt16(VersionWBM_DD_Tokens[3]);

                string[] VersionWBM_DDCSL_GT4_Tokens    = argsBaseMotor.SelectSingleNode("RESERVED_1").InnerText.Split('.');
                LATEST_EBLDC_DDCSL_FW.Major             = System.Convert.ToUInt16(VersionWBM_DDCSL_GT4_Tokens[0]);
                LATEST_EBLDC_DDCSL_FW.Minor             = System.Convert.ToUInt16(VersionWBM_DDCSL_GT4_Tokens[1]);
                LATEST_EBLDC_DDCSL_FW.Patch             = System.Convert.ToUInt16(VersionWBM_DDCSL_GT4_Tokens[2]);
                LATEST_EBLDC_DDCSL_FW.Revision          = System.Convert.ToUInt16(VersionWBM_DDCSL_GT4_Tokens[3]);

                // STEERING WHEELS
                XmlNode argsWheels = doc.DocumentElement.SelectSingleNode("SteeringWheels");

                // Each rim node holds a bare major number. The button module target PBME is also
                // read from this section.
                LATEST_RMCL_FW.Major                    = System.Convert.ToUInt16(argsWheels.SelectSingleNode("CSLRMCL").InnerText);
                LATEST_RMCLV2_FW.Major                  = System.Convert.ToUInt16(argsWheels.SelectSingleNode("CSLRMCLV2").InnerText);
                LATEST_RFORMV2_FW.Major                 = System.Convert.ToUInt16(argsWheels.SelectSingleNode("CSWRFORMV2").InnerText);
                LATEST_PHUB_FW.Major                    = System.Convert.ToUInt16(argsWheels.SelectSingleNode("PHUB").InnerText);
                LATEST_PBME_FW.Major                    = System.Convert.ToUInt16(argsWheels.SelectSingleNode("PBME").InnerText);
                LATEST_RWRC_FW.Major                    = System.Convert.ToUInt16(argsWheels.SelectSingleNode("CSLRWRC").InnerText);
                LATEST_RUH_FW.Major                     = System.Convert.ToUInt16(argsWheels.SelectSingleNode("CSLRUH").InnerText);
                // The P2013 to P2017 nodes feed the four rim types that also get the 41/42
                // exception in IsFirmwareVersionWheelRimUpdated.
                LATEST_CSSWRS_FW.Major                  = System.Convert.ToUInt16(argsWheels.SelectSingleNode("P2013").InnerText);
                LATEST_CSSWBMWV2_FW.Major               = System.Convert.ToUInt16(argsWheels.SelectSingleNode("P2014").InnerText);
                LATEST_CSUHV2_FW.Major                  = System.Convert.ToUInt16(argsWheels.SelectSingleNode("P2015").InnerText);
                LATEST_CSSWF1ESV2_FW.Major              = System.Convert.ToUInt16(argsWheels.SelectSingleNode("P2017").InnerText);
                LATEST_RGT_FW.Major                     = System.Convert.ToUInt16(argsWheels.SelectSingleNode("RESERVED_1").InnerText);
                LATEST_PSWBMW_FW.Major                  = System.Convert.ToUInt16(argsWheels.SelectSingleNode("RESERVED_2").InnerText);
                LATEST_PSWBENT_FW.Major                 = System.Convert.ToUInt16(argsWheels.SelectSingleNode("RESERVED_3").InnerText);

                // PEDALS
                XmlNode argsPedals = doc.DocumentElement.SelectSingleNode("Pedals");

                // Pedal nodes are two-part major.minor strings, so the patch and revision of these
                // targets are not set here.
                string[] VersionCSPV3_Tokens            = argsPedals.SelectSingleNode("CSPV3").InnerText.Split('.');
                LATEST_CSPV3_FW.Major                   = System.Convert.ToUInt16(VersionCSPV3_Tokens[0]);
                LATEST_CSPV3_FW.Minor                   = System.Convert.ToUInt16(VersionCSPV3_Tokens[1]);

                string[] VersionCSLEPLC_Tokens          = argsPedals.SelectSingleNode("CSLEPLC").InnerText.Split('.');
                LATEST_CSLP_FW.Major                    = System.Convert.ToUInt16(VersionCSLEPLC_Tokens[0]);
                LATEST_CSLP_FW.Minor                    = System.Convert.ToUInt16(VersionCSLEPLC_Tokens[1]);

                string[] VersionCSLP_Tokens             = argsPedals.SelectSingleNode("RESERVED_1").InnerText.Split('.');
                LATEST_CSLP_LCK_FW.Major                = System.Convert.ToUInt16(VersionCSLP_Tokens[0]);
                LATEST_CSLP_LCK_FW.Minor                = System.Convert.ToUInt16(VersionCSLP_Tokens[1]);

                string[] VersionCSLEP_Tokens            = argsPedals.SelectSingleNode("RESERVED_2").InnerText.Split('.');
                LATEST_CSLEP_FW.Major                   = System.Convert.ToUInt16(VersionCSLEP_Tokens[0]);
                LATEST_CSLEP_FW.Minor                   = System.Convert.ToUInt16(VersionCSLEP_Tokens[1]);

                // OTHERS
                XmlNode argsOthers = doc.DocumentElement.SelectSingleNode("Others");

                // WQR is a single major used for bases outside the DDCSL group. RESERVED_1 gives
                // the four-part DDCSL WQR target.
                LATEST_WQR_PDD_FW.Major                 = System.Convert.ToUInt16(argsOthers.SelectSingleNode("WQR").InnerText);

                string[] VersionWQR_DDCSL_Tokens        = argsOthers.SelectSingleNode("RESERVED_1").InnerText.Split('.');
                LATEST_WQR_DDCSL_FW.Major               = System.Convert.ToUInt16(VersionWQR_DDCSL_Tokens[0]);
                LATEST_WQR_DDCSL_FW.Minor               = System.Convert.ToUInt16(VersionWQR_DDCSL_Tokens[1]);
                LATEST_WQR_DDCSL_FW.Patch               = System.Convert.ToUInt16(VersionWQR_DDCSL_Tokens[2]);
                LATEST_WQR_DDCSL_FW.Revision            = System.Convert.ToUInt16(VersionWQR_DDCSL_Tokens[3]);

                // USB ADAPTER PERIPHERALS
                XmlNode argsUSBAdapter = doc.DocumentElement.SelectSingleNode("USBAdapter");

                // Under USBAdapter only the Handbrake node is read, as a major.minor pair.
                string[] VersionCSUSB_HB_Tokens         = argsUSBAdapter.SelectSingleNode("Handbrake").InnerText.Split('.');
                LATEST_CSUSB_HB_FW.Major                = System.Convert.ToUInt16(VersionCSUSB_HB_Tokens[0]);
                LATEST_CSUSB_HB_FW.Minor                = System.Convert.ToUInt16(VersionCSUSB_HB_Tokens[1]);
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, while the user sees only a generic
                // message box. The method returns normally either way and reports no status to its
                // caller.
                UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionRead error: " + Environment.NewLine + ex.ToString());
                MessageBox.Show("A problem has been encountered while reading versions.xml!" + Environment.NewLine + "Please contact JALNERIO support for help.", "FendaTor", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static string SemanticVerStringFormatGet(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version)
        {
            return (version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Patch.ToString() + "." + version.Revision.ToString());
        }

        public static bool IsOldVersioningFormat(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version)
        {
            if ((version.Major.ToString().Length > 1) || ((0 == version.Minor) && (0 == version.Patch) && (0 == version.Revision)))
                return true;

            return false;
        }

        /// <summary>
        /// Two-part form for USB peripherals: major 1 and minor 2 give "1.2", and patch and
        /// revision are dropped.
        /// </summary>
        public static string UsbPeripheralVerStringFormatGet(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version)
        {
            return (version.Major.ToString() + "." + version.Minor.ToString());
        }
    }
}
