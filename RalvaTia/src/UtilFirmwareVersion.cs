/*
 * Looks up the newest known firmware version for each kind of wheel base, motor, steering wheel
 * rim, button module, pedals and USB adapter, and decides whether a device's reported firmware
 * counts as updated. LatestFirmwareVersionRead must run first: it fills the static latest-version
 * fields from versions.xml, and until then the lookups return the initial field values. The
 * Latest… methods pick one of those fields by device type. The IsFirmware…Updated methods pass
 * that value, with the device's current version, to IsLatestFirmwareVersion.
 * IsLatestFirmwareVersion compares four-part versions part by part.
 */
using System;
using System.Windows;
using System.Xml;
using WelmeniaJalnerioSdkDll;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

namespace RalvaTia
{
    public static class UtilFirmwareVersion
    {
        /// <summary>
        /// Pedal and USB adapter latest versions are kept as dotted strings such as "1.0" and are
        /// replaced with the raw element text by LatestFirmwareVersionRead. Only their first two
        /// parts are ever parsed, in IsFirmwareVersionPedalsUpdated and
        /// IsFirmwareVersionUsbAdapterUpdated.
        /// </summary>
        private static string LATEST_CSUSB_P_FW = "1.0";
        private static string LATEST_CSUSB_GS_FW = "1.0";
        private static string LATEST_CSUSB_HB_FW = "1.0";
        private static string LATEST_CSPV3_FW = "1.0";
        private static string LATEST_CSLP_FW = "1.0";
        private static string LATEST_CSLP_LCK_FW = "1.0";
        private static string LATEST_CSL_EP_V2_FW = "1.0";
        /// <summary>
        /// Filled by LatestFirmwareVersionRead. Fields read from a single-number element (BELT,
        /// EBLDC, the major-only steering wheel entries, WQR) get only Major assigned, and their
        /// other parts keep whatever they held before. Fields read from a.b.c.d text get all four
        /// parts.
        /// </summary>
        private static FS_FIRMWARE_VERSION LATEST_WB_FW_BELT;
        private static FS_FIRMWARE_VERSION LATEST_WB_FW_PDD;
        private static FS_FIRMWARE_VERSION LATEST_WB_DDCSL_FW;
        private static FS_FIRMWARE_VERSION LATEST_WB_P1920_FW;
        private static FS_FIRMWARE_VERSION LATEST_EBLDC_FW;
        private static FS_FIRMWARE_VERSION LATEST_EBLDC_DD_FW;
        private static FS_FIRMWARE_VERSION LATEST_EBLDC_DDCSL_FW;
        private static FS_FIRMWARE_VERSION LATEST_RMCL_FW;
        private static FS_FIRMWARE_VERSION LATEST_RMCLV2_FW;
        private static FS_FIRMWARE_VERSION LATEST_RFORMV2_FW;
        private static FS_FIRMWARE_VERSION LATEST_PHUB_FW;
        private static FS_FIRMWARE_VERSION LATEST_PBME_FW;
        private static FS_FIRMWARE_VERSION LATEST_PBMR_FW;
        private static FS_FIRMWARE_VERSION LATEST_RWRC_FW;
        private static FS_FIRMWARE_VERSION LATEST_RUH_FW;
        private static FS_FIRMWARE_VERSION LATEST_RGT_FW;
        private static FS_FIRMWARE_VERSION LATEST_CSSWRS_FW;
        private static FS_FIRMWARE_VERSION LATEST_CSSWBMWV2_FW;
        private static FS_FIRMWARE_VERSION LATEST_CSUHV2_FW;
        private static FS_FIRMWARE_VERSION LATEST_CSSWF1ESV2_FW;
        private static FS_FIRMWARE_VERSION LATEST_PSWBENT_FW;
        private static FS_FIRMWARE_VERSION LATEST_PSWBENT_VIDEO_FW;
        private static FS_FIRMWARE_VERSION LATEST_PSWBMW_FW;
        private static FS_FIRMWARE_VERSION LATEST_PVGT_FW;
        /// <summary>
        /// Four-part rim versions from the optional M1, M2 and M3 elements.
        /// LatestFirmwareVersionWheelRim prefers these over the major-only RFORMV2 and RGT values
        /// once its semantic condition holds.
        /// </summary>
        private static FS_FIRMWARE_VERSION LATEST_Z_RFORMV2_FW;
        private static FS_FIRMWARE_VERSION LATEST_Z_RGT_FW;
        private static FS_FIRMWARE_VERSION LATEST_Z_GTSWX_FW;
        private static FS_FIRMWARE_VERSION LATEST_WQR_PDD_FW;
        private static FS_FIRMWARE_VERSION LATEST_WQR_DDCSL_FW;
        private static FS_FIRMWARE_VERSION LATEST_WQR_P1920_FW;
        /// <summary>
        /// Explicitly zeroed only at the very end of a successful LatestFirmwareVersionRead. It is
        /// returned for rim types with no entry, so a comparison against it treats any non-negative
        /// current version as updated.
        /// </summary>
        private static FS_FIRMWARE_VERSION DUMMY_VER;

        /// <summary>
        /// Maps the wheel type to the latest base version. DDCSL and GTDDPRO use the CSLDD entry,
        /// GENERIC uses the CSDD entry, and the DD10, DD10_PS4 and DD20 types use the PDD entry.
        /// BaseType plays no part in the choice.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase(uint WheelType, uint BaseType)
        {
            if ((uint)FS_WHEEL_TYPE.DDCSL == WheelType || (uint)FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return LATEST_WB_DDCSL_FW;
            }
            else if ((uint)FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                return LATEST_WB_P1920_FW;
            }
            else if ((uint)FS_WHEEL_TYPE.DD10 == WheelType || (uint)FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                (uint)FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return LATEST_WB_FW_PDD;
            }
            // Every other wheel type, including unknown values, gets the BELT version, which
            // carries only a Major part.
            return LATEST_WB_FW_BELT;
        }

        /// <summary>
        /// Chooses the latest motor controller version. The three DD types use EBLDC_DD, and DDCSL,
        /// GTDDPRO and GENERIC share the value read from WheelBaseMotor/RESERVED_1.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor(uint WheelType)
        {
            if ((uint)FS_WHEEL_TYPE.DD10 == WheelType || (uint)FS_WHEEL_TYPE.DD10_PS4 == WheelType || (uint)FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return LATEST_EBLDC_DD_FW;
            }
            else if ((uint)FS_WHEEL_TYPE.DDCSL == WheelType || (uint)FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return LATEST_EBLDC_DDCSL_FW;
            }
            else if ((uint)FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                return LATEST_EBLDC_DDCSL_FW;
            }
            // Any unmatched wheel type gets the major-only EBLDC version.
            return LATEST_EBLDC_FW;
        }


        /// <summary>
        /// Same wheel-type split as LatestFirmwareVersionWheelBase, but for the quick-release
        /// firmware read from the Others section of versions.xml.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR(uint WheelType, uint BaseType)
        {
            if ((uint)FS_WHEEL_TYPE.DDCSL == WheelType || (uint)FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                return LATEST_WQR_DDCSL_FW;
            }
            else if ((uint)FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                return LATEST_WQR_P1920_FW;
            }
            // DD10, DD20 and every unmatched wheel type fall through to the value read from the
            // WQR element, which has only Major set.
            return LATEST_WQR_PDD_FW;
        }

        /// <summary>
        /// Returns the latest rim version. A rim that looks semantic-versioned may get a four-part
        /// Z_ version for three rim types; every other case uses the table of rim types below.
        /// Unknown rim types get DUMMY_VER.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim(uint RimType, FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsEufe)
        {
            // The FW version will bigger than 0.0.0.0 if a FW upgrade with semantic versioning check ever occurred.
            if (0 < CurrentFirmwareVersion.Minor || 0 < CurrentFirmwareVersion.Patch
                || 0 < CurrentFirmwareVersion.Revision || IsEufe || (uint)FS_WHEEL_SWTYPE.PSWBENT <= RimType)
            {
                if ((uint)FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
                {
                    return LATEST_Z_RFORMV2_FW;
                }
                else if ((uint)FS_WHEEL_SWTYPE.DDRGT == RimType)
                {
                    return LATEST_Z_RGT_FW;
                }
                else if ((uint)FS_WHEEL_SWTYPE.GTSWX == RimType)
                {
                    return LATEST_Z_GTSWX_FW;
                }
            }

            // Reached when the block above did not return. This covers non-semantic rims, semantic
            // rims of the other types, and the three Z_ types when their condition is false.
            if ((uint)FS_WHEEL_SWTYPE.CSLRMCL == RimType)
            {
                return LATEST_RMCL_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
            {
                return LATEST_RMCLV2_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
            {
                return LATEST_RFORMV2_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.PHUB == RimType)
            {
                return LATEST_PHUB_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSLRWRC == RimType)
            {
                return LATEST_RWRC_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSLRUH == RimType)
            {
                return LATEST_RUH_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.DDRGT == RimType)
            {
                return LATEST_RGT_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType)
            {
                return LATEST_CSSWBMWV2_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSSWRS == RimType)
            {
                return LATEST_CSSWRS_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSUHV2 == RimType)
            {
                return LATEST_CSUHV2_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
            {
                return LATEST_CSSWF1ESV2_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.PSWBMW == RimType)
            {
                return LATEST_PSWBMW_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.PSWBENT == RimType)
            {
                return LATEST_PSWBENT_FW;
            }
            else if ((uint)FS_WHEEL_SWTYPE.CSSWPVGT == RimType)
            {
                return LATEST_PVGT_FW;
            }

            // DUMMY_VER is all zeros after a successful read, so IsFirmwareVersionWheelRimUpdated
            // reports any unlisted rim type as updated.
            return DUMMY_VER;
        }
        /// <summary>
        /// Returns the value read from the optional P1705_VIDEO element. If that element is absent,
        /// the field keeps its earlier contents.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimVideo()
        {
            return LATEST_PSWBENT_VIDEO_FW;
        }

        /// <summary>
        /// PBMR gets the four-part M4 version. Every other module type, including unknown ones,
        /// gets the major-only PBME version.
        /// </summary>
        public static FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule(uint SteeringWheelModuleType)
        {
            if ((uint)FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                return LATEST_PBMR_FW;
            }
            return LATEST_PBME_FW;
        }

        /// <summary>
        /// Picks the pedal type from the USB-connected pedals when they are found, otherwise from
        /// the pedals attached to the wheel base. It then returns that type's latest version string
        /// and logs the pair.
        /// </summary>
        public static string LatestFirmwareVersionPedals(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            // The ANALOG start value is always overwritten by one of the two branches below.
            uint PedalsType = (uint)FS_PEDALSTYPE.ANALOG;

            if (false == IsDevicePedalsViaUsbFound)
            {
                PedalsType = WheelBasePedalsType;
            }
            else
            {
                PedalsType = UsbPedalsType;
            }

            string version = "0.0";
            if ((uint)FS_PEDALSTYPE.ANALOG == PedalsType)
            {
                version = "0.0";
            }
            else if ((uint)FS_PEDALSTYPE.CSPV3 == PedalsType)
            {
                version = LATEST_CSPV3_FW;
            }
            else if ((uint)FS_PEDALSTYPE.CSLEPLC == PedalsType)
            {
                version = LATEST_CSLP_FW;
            }
            else if ((uint)FS_PEDALSTYPE.CSLPLCK == PedalsType)
            {
                version = LATEST_CSLP_LCK_FW;
            }
            else if ((uint)FS_PEDALSTYPE.CSLEPV2 == PedalsType)
            {
                version = LATEST_CSL_EP_V2_FW;
            }
            else if ((uint)FS_PEDALSTYPE.CSLEP == PedalsType)
            {
                version = "0.0";
            }
            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionPedals PedalsType:" + PedalsType.ToString() + ", version:" + version);
            return version;
        }

        public static string LatestFirmwareVersionUsbAdapter(int ProductId)
        {
            string version = "0.0";
            // Product ids 6802, 6803 and 6805 select the strings read from the Shifter, Handbrake
            // and Pedals elements of USBAdapter. Any other id returns "0.0".
            if (6802 == ProductId)
            {
                version = LATEST_CSUSB_GS_FW;
            }
            else if (6803 == ProductId)
            {
                version = LATEST_CSUSB_HB_FW;
            }
            else if (6805 == ProductId)
            {
                version = LATEST_CSUSB_P_FW;
            }
            UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionUsbAdapter ProductId:" + ProductId.ToString() + ", version:" + version);
            return version;
        }

        /// <summary>
        /// In semantic mode, the full four-part comparison is used, with the Podium DD rule enabled
        /// when UtilDevice.IsWheelBasePodiumDD says so. Otherwise only Major is compared.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseUpdated(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic)
        {
            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelBase(WheelType, BaseType);

            if (IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersion, LatestFirmwareVersion, IsVersionSemantic, UtilDevice.IsWheelBasePodiumDD(BaseType, WheelType));
            }
            else
            {
                // Except WQR related devices, firmware version was ONLY important as Major version.
                return (LatestFirmwareVersion.Major <= CurrentFirmwareVersion.Major);
            }
        }


        /// <summary>
        /// Checks the motor controller firmware against the latest motor version for the wheel
        /// type. The base's own version takes part only in the semantic revision check below.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseMotorUpdated(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseMotor, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBase, bool IsVersionSemantic)
        {
            /// Generic wheels and Podium base: latest base motor version also expected to add '.r' version regardless of semantic version or not.
            if ((uint)FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                // GENERIC wheels on CSDD or CSDDPLUS bases are always reported as updated, without
                // looking at any version.
                if ((uint)FS_WHEEL_BASETYPE.CSDD == BaseType ||
                    (uint)FS_WHEEL_BASETYPE.CSDDPLUS == BaseType)
                {
                    return true;
                }
            }

            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelBaseMotor(WheelType);

            if (IsVersionSemantic)
            {
                if ((0 == CurrentFirmwareVersionWheelBase.Revision) &&
                    (0 < CurrentFirmwareVersionWheelBaseMotor.Revision))
                {
                    return true;
                }

                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseMotor, LatestFirmwareVersion, IsVersionSemantic, UtilDevice.IsWheelBasePodiumDD(BaseType, WheelType));
            }
            else
            {
                // Except WQR related devices, firmware version was ONLY important as Major version.
                return (LatestFirmwareVersion.Major <= CurrentFirmwareVersionWheelBaseMotor.Major);
            }
        }


        /// <summary>
        /// Compares quick-release firmware against the value chosen by
        /// LatestFirmwareVersionWheelBaseWQR. The Podium DD rule is never applied here.
        /// </summary>
        public static bool IsFirmwareVersionWheelBaseWQRUpdated(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseWQR, bool IsVersionSemantic)
        {
            FS_FIRMWARE_VERSION LatestFirmwareVersion = LatestFirmwareVersionWheelBaseWQR(WheelType, BaseType);

            if (IsVersionSemantic)
            {
                // On Linux, pm3 does NOT send FS_REQ_BASE_FIRMWARE_VERSION_WQR as of 18/03/2022 so, Current fw will still be 0.0.0.0 which is smaller than the Latest for sure.
                if (0 == CurrentFirmwareVersionWheelBaseWQR.Major && 0 == CurrentFirmwareVersionWheelBaseWQR.Minor
                    && 0 == CurrentFirmwareVersionWheelBaseWQR.Revision && 0 == CurrentFirmwareVersionWheelBaseWQR.Patch)
                {
                    // An all-zero report is treated as updated, so no quick-release update is
                    // offered for it.
                    return true;
                }

                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseWQR, LatestFirmwareVersion, IsVersionSemantic);
            }
            else
            {
                // On Linux, pm3 does NOT send FS_REQ_BASE_FIRMWARE_VERSION_WQR as of 18/03/2022 so, Current .Major will still be 0.
                if (0 == CurrentFirmwareVersionWheelBaseWQR.Major)
                {
                    // A zero Major is accepted as updated, whatever the other parts are.
                    return true;
                }

                // Except WQR related devices, firmware version was ONLY important as Major version.
                return (LatestFirmwareVersion.Major <= CurrentFirmwareVersionWheelBaseWQR.Major);
            }
        }

        /// <summary>
        /// Decides whether a rim's firmware is current. Two special cases run before the normal
        /// comparison, and their order matters: the major 41/42 rule for the four CSW V2 rim types
        /// wins over everything else.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimUpdated(uint BaseType, uint RimType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelRim, bool IsEufe)
        {
	        // Special case for CSW V2: versions 42.x and 41.x are both corresponding to CSW V2 application.
	        if(FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType || FS_WHEEL_SWTYPE.CSSWRS == RimType || FS_WHEEL_SWTYPE.CSUHV2 == RimType || FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
	        {
		        // For those four rim types, Major 41 or 42 always reports "not updated" without
		        // consulting any latest version.
		        if((41 == CurrentFirmwareVersionWheelRim.Major)||(42 == CurrentFirmwareVersionWheelRim.Major))
		        {
			        return false;
		        }
	        }

	        // Special case for Firmware Manager V6.0.34. If the device does NOT send the firmware version correctly.
	        if(0 == CurrentFirmwareVersionWheelRim.Major && 0 == CurrentFirmwareVersionWheelRim.Minor 
		        && 0 == CurrentFirmwareVersionWheelRim.Patch && 0 == CurrentFirmwareVersionWheelRim.Revision)
	        {
				// An all-zero version counts as updated, so no rim update is offered when nothing
				// was reported.
				return true;
	        }


            // IsEufe both steers the choice of latest version and is passed as the semantic flag.
            // Since the Podium flag stays false, that flag does not change the comparison itself.
            return IsLatestFirmwareVersion( CurrentFirmwareVersionWheelRim, LatestFirmwareVersionWheelRim(RimType, CurrentFirmwareVersionWheelRim, IsEufe), IsEufe);
        }

        /// <summary>
        /// Video firmware is always compared in full, four parts, against the P1705_VIDEO value.
        /// The semantic flag has no effect here because the Podium flag stays false.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimVideoUpdated(FS_FIRMWARE_VERSION FirmwareVersionWheelRimVideo)
        {
            bool IsVersionSemantic = true;
            return IsLatestFirmwareVersion(FirmwareVersionWheelRimVideo, LatestFirmwareVersionWheelRimVideo(), IsVersionSemantic);
        }

        /// <summary>
        /// Only the PBME and PBMR module types are checked. Any other module type returns the
        /// initial true.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimButtonModuleUpdated(uint SteeringWheelModuleType, FS_FIRMWARE_VERSION FirmwareVersionWheelRimButtonModule)
        {
            bool ret = true;
            if ((uint)FS_WHEEL_SW_MODULETYPE.PBME == SteeringWheelModuleType)
            {
                // Revision version does NOT exist. and Major version is important.
                ret = (LATEST_PBME_FW.Major <= FirmwareVersionWheelRimButtonModule.Major);
            }
            else if ((uint)FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                // The flag is passed on, but without the Podium flag it does not alter
                // IsLatestFirmwareVersion's result, so PBMR always gets the plain four-part
                // comparison.
                bool IsVersionSemantic = (FirmwareVersionWheelRimButtonModule.Revision > 0);
                ret = IsLatestFirmwareVersion(
                    FirmwareVersionWheelRimButtonModule, LatestFirmwareVersionWheelRimButtonModule(SteeringWheelModuleType), IsVersionSemantic);
            }
            return ret;
        }

        /// <summary>
        /// Only USB-connected pedals are checked; pedals on the wheel base always return true. The
        /// latest string is parsed into Major.Minor with Patch and Revision set to zero.
        /// </summary>
        public static bool IsFirmwareVersionPedalsUpdated(bool IsDevicePedalsViaUsbFound, string LatestFwVersionPedals, FS_DEVICE_INFO DevicePedalsInfo)
        {
            bool ret = true;

            if( true == IsDevicePedalsViaUsbFound)
            {
                // Parts after the second are ignored, so "2.1.5" compares as 2.1.0.0.
                string[] versionPedals = LatestFwVersionPedals.Split('.');

                if (2 <= versionPedals.Length)
                {
                    FS_FIRMWARE_VERSION LatestFwVersionPedals2 = new FS_FIRMWARE_VERSION();
                    // Convert.ToUInt16 throws a FormatException for non-numeric text and an
                    // OverflowException above 65535. Neither is caught in this method.
                    LatestFwVersionPedals2.Major = Convert.ToUInt16(versionPedals[0]);
                    LatestFwVersionPedals2.Minor = Convert.ToUInt16(versionPedals[1]);
                    LatestFwVersionPedals2.Patch = 0;
                    LatestFwVersionPedals2.Revision = 0;

                    ret = IsLatestFirmwareVersion(DevicePedalsInfo.FirmwareVersion, LatestFwVersionPedals2, false);
                }
                else
                {
                    // A string with no dot, such as "2", is only logged, and the pedals are
                    // reported as updated.
                    UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionPedals: " + LatestFwVersionPedals);
                }
            }
            return ret;
        }

        /// <summary>
        /// Parses the first two parts of the latest USB adapter string the same way as the pedals
        /// check and compares them with the adapter's reported version. ProductId does not affect
        /// the result.
        /// </summary>
        public static bool IsFirmwareVersionUsbAdapterUpdated(int ProductId, string LatestFwVersionUsbAdapter, FS_DEVICE_INFO DeviceUsbAdapterInfo)
        {
            bool ret = true;

            {
                string[] versionUsbAdapter = LatestFwVersionUsbAdapter.Split('.');

                if (2 <= versionUsbAdapter.Length)
                {
                    FS_FIRMWARE_VERSION LatestFwVersionUsbAdapter2 = new FS_FIRMWARE_VERSION();
                    LatestFwVersionUsbAdapter2.Major = Convert.ToUInt16(versionUsbAdapter[0]);
                    LatestFwVersionUsbAdapter2.Minor = Convert.ToUInt16(versionUsbAdapter[1]);
                    LatestFwVersionUsbAdapter2.Patch = 0;
                    LatestFwVersionUsbAdapter2.Revision = 0;

                    ret = IsLatestFirmwareVersion(DeviceUsbAdapterInfo.FirmwareVersion, LatestFwVersionUsbAdapter2, false);
                }
                else
                {
                    UtilLogger.Log("UtilFirmwareVersion::IsFirmwareVersionPedalsUpdated LatestFwVersionUsbAdapter: " + LatestFwVersionUsbAdapter);
                }
            }
            return ret;
        }

        /* Returns false if CurrentVersion is lower than the LatestVersion.
        */
        public static bool IsLatestFirmwareVersion(FS_FIRMWARE_VERSION CurrentVersion, FS_FIRMWARE_VERSION LatestVersion, bool IsSemanticVersion, bool IsWheelBasePodiumDD = false )
        { // x.y.p.s
            // Compares Major, then Minor, Patch and Revision, and returns at the first part that
            // differs. The result is true when current is equal to or newer than latest.
            // IsSemanticVersion changes the result only together with IsWheelBasePodiumDD.
            if (CurrentVersion.Major < LatestVersion.Major)
            {
                return false;
            }
            else if (CurrentVersion.Major > LatestVersion.Major)
            {
                // For Podium DD, x.y.p.0 (Release version) is less than the latest version! but x.y.p.r (r>=1) cases bigger than any latest version. 
                if (true == IsWheelBasePodiumDD &&
                    (true == IsSemanticVersion) &&
                    (0 == CurrentVersion.Revision))
                {
                    return false;
                }
                return true;
            }
            else
            {
                if (CurrentVersion.Minor < LatestVersion.Minor)
                {
                    return false;
                }
                else if (CurrentVersion.Minor > LatestVersion.Minor)
                {
                    return true;
                }
                else
                {
                    if (CurrentVersion.Patch < LatestVersion.Patch)
                    {
                        return false;
                    }
                    else if (CurrentVersion.Patch > LatestVersion.Patch)
                    {
                        return true;
                    }
                    else
                    {
                        if (CurrentVersion.Revision < LatestVersion.Revision)
                        {
                            return false;
                        }
                        else if (CurrentVersion.Revision > LatestVersion.Revision)
                        {
                            return true;
                        }
                        else // All eqaly
                        {
                            // Identical versions count as the latest.
                            return true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns TRUE if parameter is the 1st version that has semantic version.
        /// </summary>
        /// <param name="Version"></param>
        /// <returns></returns>
        public static bool IsFirstSemanticVersionedFirmware(FS_FIRMWARE_VERSION Version)
        {
            if (1 == Version.Major && 0 == Version.Minor && 0 == Version.Patch && 1 == Version.Revision)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns TRUE if QR update is allowed for the current device, otherwise -> false.
        /// </summary>
        /// <param name="WheelType"></param>
        /// <param name="BaseType"></param>
        /// <param name="CurrentFirmwareVersionWheelBase"></param>
        /// <returns></returns>
        public static bool IsQRUpdateAllowed(uint WheelType, uint BaseType, FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBase)
        {
            // Reports whether the wheel base firmware is at or above a fixed minimum for its wheel
            // type. GENERIC on CSDD or CSDDPLUS bases is always allowed, and everything else is
            // refused.
            FS_FIRMWARE_VERSION minVer = new FS_FIRMWARE_VERSION();
            if((uint)FS_WHEEL_TYPE.DDCSL == WheelType || (uint)FS_WHEEL_TYPE.GTDDPRO == WheelType)
            {
                minVer.Major = 1;
                minVer.Minor = 1;
                minVer.Patch = 9;
                minVer.Revision = 1;
                // Devices below min firmware are not able to restart into QR / MSD. With the only exception GT1.
                // (One exception for Semantic, the 1st firmware above min can upgrade below min, but nothing below min can upgrade later).
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBase, minVer, true);
            }
            else if((uint)FS_WHEEL_TYPE.DD10 == WheelType || (uint)FS_WHEEL_TYPE.DD20 == WheelType || (uint)FS_WHEEL_TYPE.DD10_PS4 == WheelType)
            {
                minVer.Major = 3;
                minVer.Minor = 0;
                minVer.Patch = 2;
                minVer.Revision = 1;
                // Devices below min firmware are not able to restart into QR / MSD.
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBase, minVer, true);
            }
            else if ((uint)FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if ((uint)FS_WHEEL_BASETYPE.CSDD == BaseType ||
                    (uint)FS_WHEEL_BASETYPE.CSDDPLUS == BaseType)
                {
                    // PODIUM WB cannot update QR/MSD to a firmware version below 3.0.1.r
                    // The lowest version is taken as minimum here (the 1st release was not semantic version though).
                    return true;
                }
            }
            // Wheel types not handled above, and GENERIC on any other base type, are refused.
            return false;
        }


        /// <summary>
        /// Latest firmware versions are defined in versions.xml.
        /// </summary>
        public static void LatestFirmwareVersionRead()
        {
            // Fields are assigned one after another. A failure part way through leaves the earlier
            // fields updated and the later ones with their previous values, DUMMY_VER included.
            try
            {
                // Load XML file.
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, the document load does not fetch external DTDs or entities
                // referenced by the file.
                xmlDocument.XmlResolver = null;
                // A relative path, so the file is looked up from the process's current working
                // directory.
                xmlDocument.Load("versions.xml");

                // WheelBase.
                XmlNode xmlNodeWheelBase = xmlDocument.DocumentElement.SelectSingleNode("WheelBase");
                // Required element: if it is missing, SelectSingleNode returns null and InnerText
                // throws, which lands in the catch below. Non-numeric text also throws there.
                LATEST_WB_FW_BELT.Major = Convert.ToUInt16(xmlNodeWheelBase.SelectSingleNode("BELT").InnerText);


                // Four-part entries need at least four dot-separated numbers, or indexing throws
                // an IndexOutOfRangeException. Any extra parts are ignored.
                string[] versionPDD = xmlNodeWheelBase.SelectSingleNode("PDD").InnerText.Split('.');
                LATEST_WB_FW_PDD.Major = Convert.ToUInt16(versionPDD[0]);
                LATEST_WB_FW_PDD.Minor = Convert.ToUInt16(versionPDD[1]);
                LATEST_WB_FW_PDD.Patch = Convert.ToUInt16(versionPDD[2]);
                LATEST_WB_FW_PDD.Revision = Convert.ToUInt16(versionPDD[3]);

                string[] versionCSLDD = xmlNodeWheelBase.SelectSingleNode("CSLDD").InnerText.Split('.');
                LATEST_WB_DDCSL_FW.Major = Convert.ToUInt16(versionCSLDD[0]);
                LATEST_WB_DDCSL_FW.Minor = Convert.ToUInt16(versionCSLDD[1]);
                LATEST_WB_DDCSL_FW.Patch = Convert.ToUInt16(versionCSLDD[2]);
                LATEST_WB_DDCSL_FW.Revision = Convert.ToUInt16(versionCSLDD[3]);

                string[] versionCSDD = xmlNodeWheelBase.SelectSingleNode("CSDD").InnerText.Split('.');
                LATEST_WB_P1920_FW.Major = Convert.ToUInt16(versionCSDD[0]);
                LATEST_WB_P1920_FW.Minor = Convert.ToUInt16(versionCSDD[1]);
                LATEST_WB_P1920_FW.Patch = Convert.ToUInt16(versionCSDD[2]);
                LATEST_WB_P1920_FW.Revision = Convert.ToUInt16(versionCSDD[3]);

                XmlNode xmlNodeWheelBaseMotor = xmlDocument.DocumentElement.SelectSingleNode("WheelBaseMotor");
                LATEST_EBLDC_FW.Major = Convert.ToUInt16(xmlNodeWheelBaseMotor.SelectSingleNode("EBLDC").InnerText);

                string[] versionEBLDC_DD = xmlNodeWheelBaseMotor.SelectSingleNode("EBLDC_DD").InnerText.Split('.');
                LATEST_EBLDC_DD_FW.Major = Convert.ToUInt16(versionEBLDC_DD[0]);
                LATEST_EBLDC_DD_FW.Minor = Convert.ToUInt16(versionEBLDC_DD[1]);
                LATEST_EBLDC_DD_FW.Patch = Convert.ToUInt16(versionEBLDC_DD[2]);
                LATEST_EBLDC_DD_FW.Revision = Convert.ToUInt16(versionEBLDC_DD[3]);

                // RESERVED_1 supplies the motor version shared by DDCSL, GTDDPRO and GENERIC
                // wheels.
                string[] versionEBLDC_DDCSL = xmlNodeWheelBaseMotor.SelectSingleNode("RESERVED_1").InnerText.Split('.');
                LATEST_EBLDC_DDCSL_FW.Major = Convert.ToUInt16(versionEBLDC_DDCSL[0]);
                LATEST_EBLDC_DDCSL_FW.Minor = Convert.ToUInt16(versionEBLDC_DDCSL[1]);
                LATEST_EBLDC_DDCSL_FW.Patch = Convert.ToUInt16(versionEBLDC_DDCSL[2]);
                LATEST_EBLDC_DDCSL_FW.Revision = Convert.ToUInt16(versionEBLDC_DDCSL[3]);

                // SteeringWheels.
                XmlNode xmlNodeSteeringWheels = xmlDocument.DocumentElement.SelectSingleNode("SteeringWheels");
                // Steering wheel entries up to RESERVED_2 are required and major-only. Element
                // names differ from field names (P2013 feeds LATEST_CSSWRS_FW, for example), so
                // renaming either side needs both changed.
                LATEST_RMCL_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("CSLRMCL").InnerText);
                LATEST_RMCLV2_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("CSLRMCLV2").InnerText);
                LATEST_RFORMV2_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("CSWRFORMV2").InnerText);
                LATEST_PHUB_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("PHUB").InnerText);
                LATEST_PBME_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("PBME").InnerText);
                LATEST_RWRC_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("CSLRWRC").InnerText);
                LATEST_RUH_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("CSLRUH").InnerText);
                LATEST_CSSWRS_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("P2013").InnerText);
                LATEST_CSSWBMWV2_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("P2014").InnerText);
                LATEST_CSUHV2_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("P2015").InnerText);
                LATEST_CSSWF1ESV2_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("P2017").InnerText);
                // RESERVED_1 feeds the non-semantic RGT rim version, and RESERVED_2 feeds the
                // PSWBMW rim version.
                LATEST_RGT_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("RESERVED_1").InnerText);
                LATEST_PSWBMW_FW.Major = Convert.ToUInt16(xmlNodeSteeringWheels.SelectSingleNode("RESERVED_2").InnerText);
                // The remaining steering wheel entries are optional. When an element is absent,
                // its field is not touched, but when it is present it must have four parts.
                if (null != xmlNodeSteeringWheels.SelectSingleNode("P1705"))
                {
                    string[] versionPswb = xmlNodeSteeringWheels.SelectSingleNode("P1705").InnerText.Split('.');
                    LATEST_PSWBENT_FW.Major = Convert.ToUInt16(versionPswb[0]);
                    LATEST_PSWBENT_FW.Minor = Convert.ToUInt16(versionPswb[1]);
                    LATEST_PSWBENT_FW.Patch = Convert.ToUInt16(versionPswb[2]);
                    LATEST_PSWBENT_FW.Revision = Convert.ToUInt16(versionPswb[3]);
                }
                if (null != xmlNodeSteeringWheels.SelectSingleNode("P1705_VIDEO"))
                {
                    string[] versionPswb = xmlNodeSteeringWheels.SelectSingleNode("P1705_VIDEO").InnerText.Split('.');
                    LATEST_PSWBENT_VIDEO_FW.Major = Convert.ToUInt16(versionPswb[0]);
                    LATEST_PSWBENT_VIDEO_FW.Minor = Convert.ToUInt16(versionPswb[1]);
                    LATEST_PSWBENT_VIDEO_FW.Patch = Convert.ToUInt16(versionPswb[2]);
                    LATEST_PSWBENT_VIDEO_FW.Revision = Convert.ToUInt16(versionPswb[3]);
                }
                if (null != xmlNodeSteeringWheels.SelectSingleNode("M1"))
                {
                    string[] m1version = xmlNodeSteeringWheels.SelectSingleNode("M1").InnerText.Split('.');
                    LATEST_Z_RFORMV2_FW.Major = Convert.ToUInt16(m1version[0]);
                    LATEST_Z_RFORMV2_FW.Minor = Convert.ToUInt16(m1version[1]);
                    LATEST_Z_RFORMV2_FW.Patch = Convert.ToUInt16(m1version[2]);
                    LATEST_Z_RFORMV2_FW.Revision = Convert.ToUInt16(m1version[3]);
                }
                if (null != xmlNodeSteeringWheels.SelectSingleNode("M2"))
                {
                    string[] m2version = xmlNodeSteeringWheels.SelectSingleNode("M2").InnerText.Split('.');
                    LATEST_Z_RGT_FW.Major = Convert.ToUInt16(m2version[0]);
                    LATEST_Z_RGT_FW.Minor = Convert.ToUInt16(m2version[1]);
                    LATEST_Z_RGT_FW.Patch = Convert.ToUInt16(m2version[2]);
                    LATEST_Z_RGT_FW.Revision = Convert.ToUInt16(m2version[3]);
                }
                if (null != xmlNodeSteeringWheels.SelectSingleNode("M3"))
                {
                    string[] m3version = xmlNodeSteeringWheels.SelectSingleNode("M3").InnerText.Split('.');
                    LATEST_Z_GTSWX_FW.Major = Convert.ToUInt16(m3version[0]);
                    LATEST_Z_GTSWX_FW.Minor = Convert.ToUInt16(m3version[1]);
                    LATEST_Z_GTSWX_FW.Patch = Convert.ToUInt16(m3version[2]);
                    LATEST_Z_GTSWX_FW.Revision = Convert.ToUInt16(m3version[3]);
                }
                // M4 supplies the PBMR button module version, and M5 supplies the PVGT rim
                // version.
                if (null != xmlNodeSteeringWheels.SelectSingleNode("M4"))
                {
                    string[] m4version = xmlNodeSteeringWheels.SelectSingleNode("M4").InnerText.Split('.');
                    LATEST_PBMR_FW.Major = Convert.ToUInt16(m4version[0]);
                    LATEST_PBMR_FW.Minor = Convert.ToUInt16(m4version[1]);
                    LATEST_PBMR_FW.Patch = Convert.ToUInt16(m4version[2]);
                    LATEST_PBMR_FW.Revision = Convert.ToUInt16(m4version[3]);
                }
                if (null != xmlNodeSteeringWheels.SelectSingleNode("M5"))
                {
                    string[] m5version = xmlNodeSteeringWheels.SelectSingleNode("M5").InnerText.Split('.');
                    LATEST_PVGT_FW.Major = Convert.ToUInt16(m5version[0]);
                    LATEST_PVGT_FW.Minor = Convert.ToUInt16(m5version[1]);
                    LATEST_PVGT_FW.Patch = Convert.ToUInt16(m5version[2]);
                    LATEST_PVGT_FW.Revision = Convert.ToUInt16(m5version[3]);
                }

                // Pedals.
                XmlNode xmlNodePedals = xmlDocument.DocumentElement.SelectSingleNode("Pedals");
                // Pedal versions are stored as raw text with no validation here. Bad text only
                // shows up later, when IsFirmwareVersionPedalsUpdated converts it.
                LATEST_CSPV3_FW = Convert.ToString(xmlNodePedals.SelectSingleNode("CSPV3").InnerText);
                LATEST_CSLP_FW = Convert.ToString(xmlNodePedals.SelectSingleNode("CSLEPLC").InnerText);
				LATEST_CSLP_LCK_FW = Convert.ToString(xmlNodePedals.SelectSingleNode("RESERVED_1").InnerText);
				LATEST_CSL_EP_V2_FW = Convert.ToString(xmlNodePedals.SelectSingleNode("RESERVED_2").InnerText);

                // USBAdapter.
                XmlNode xmlNodeUSBAdapter = xmlDocument.DocumentElement.SelectSingleNode("USBAdapter");
                // Element names map to the product ids in LatestFirmwareVersionUsbAdapter: Shifter
                // to 6802, Handbrake to 6803, Pedals to 6805.
                LATEST_CSUSB_P_FW = Convert.ToString(xmlNodeUSBAdapter.SelectSingleNode("Pedals").InnerText);
                LATEST_CSUSB_GS_FW = Convert.ToString(xmlNodeUSBAdapter.SelectSingleNode("Shifter").InnerText);
                LATEST_CSUSB_HB_FW = Convert.ToString(xmlNodeUSBAdapter.SelectSingleNode("Handbrake").InnerText);
                
                // Others.
                XmlNode xmlNodeOthers = xmlDocument.DocumentElement.SelectSingleNode("Others");

                // The plain WQR element is major-only and serves every wheel type not given its
                // own quick-release entry.
                LATEST_WQR_PDD_FW.Major = Convert.ToUInt16(xmlNodeOthers.SelectSingleNode("WQR").InnerText);

                string[] versionWQRDDCSL = xmlNodeOthers.SelectSingleNode("RESERVED_1").InnerText.Split('.');
                LATEST_WQR_DDCSL_FW.Major = Convert.ToUInt16(versionWQRDDCSL[0]);
                LATEST_WQR_DDCSL_FW.Minor = Convert.ToUInt16(versionWQRDDCSL[1]);
                LATEST_WQR_DDCSL_FW.Patch = Convert.ToUInt16(versionWQRDDCSL[2]);
                LATEST_WQR_DDCSL_FW.Revision = Convert.ToUInt16(versionWQRDDCSL[3]);

                string[] versionWQRCSDD = xmlNodeOthers.SelectSingleNode("WQR_CSDD").InnerText.Split('.');
                LATEST_WQR_P1920_FW.Major = Convert.ToUInt16(versionWQRCSDD[0]);
                LATEST_WQR_P1920_FW.Minor = Convert.ToUInt16(versionWQRCSDD[1]);
                LATEST_WQR_P1920_FW.Patch = Convert.ToUInt16(versionWQRCSDD[2]);
                LATEST_WQR_P1920_FW.Revision = Convert.ToUInt16(versionWQRCSDD[3]);

                // Placed last, so DUMMY_VER is explicitly zeroed only when every required element
                // above has parsed.
                DUMMY_VER.Major = 0;
                DUMMY_VER.Minor = 0;
                DUMMY_VER.Patch = 0;
                DUMMY_VER.Revision = 0;
                DUMMY_VER.Status = 0;
            }
            catch (Exception ex)
            {
                // Every failure is logged in full and shown as a modal error box, then swallowed.
                // Callers carry on with whatever mix of old and new values the fields hold.
                UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionRead error: " + Environment.NewLine + ex.ToString());
                MessageBox.Show("A problem has been encountered while reading versions.xml!" + Environment.NewLine +
                                "Please contact JALNERIO support for help.", "RalvaTia",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
