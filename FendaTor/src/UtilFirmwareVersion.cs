/*
 * Keeps a table of the newest firmware versions per device kind and answers whether a device's
 * current version has reached them. LatestFirmwareVersionRead fills the private static fields from
 * versions.xml and must run before any lookup; until then every field holds its default value. The
 * LatestFirmwareVersion... methods map SDK type codes (wheel, base, rim, module, pedal type or USB
 * product ID) to one of those fields. Each IsFirmwareVersion...Updated method fetches that target
 * and compares it, either on Major alone or through IsLatestFirmwareVersion, which walks Major,
 * Minor, Patch, Revision and Status in that order. The remaining methods turn versions into dotted
 * strings and test their shape or equality.
 */
namespace FendaTor
{
    using WelmeniaJalnerioSdkDll;
    using System;
    using static System.Environment;
    using System.Windows;
    using System.Xml;

    public static class UtilFirmwareVersion
    {
        /// <summary>
        /// Each field holds the newest version for one device family and is written only by
        /// LatestFirmwareVersionRead, except LATEST_PANALOG_FW. Fields read from a single-number
        /// XML node get only Major set, and fields read from two-part nodes get only Major and
        /// Minor. Their other parts keep whatever they held before, which matters when the full
        /// comparison in IsLatestFirmwareVersion looks at them.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_DDCSL_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_P1920_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_BELT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WB_PDD_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_DD_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_EBLDC_DDCSL_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RMCL_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RMCLV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RFORMV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PHUB_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PBME_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RWRC_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RUH_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RGT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWBMWV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWRS_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUHV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSSWF1ESV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBENT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBENT_VIDEO_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PSWBMW_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_RESERVED_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_M_RFORMV2_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_M_RGT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_M_GTSWX_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_M_PBMR_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PVGT_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_PDD_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_DDCSL_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_WQR_P1920_FW;
        /// <summary>
        /// Nothing in this class assigns this field. Every lookup returns it for a type code or
        /// product ID it does not recognise, so such devices are compared against its default
        /// value.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION DUMMY_VER;
        /// <summary>
        /// Written only by LatestFirmwareVersionPedals, which zeroes Major and Minor on each analog
        /// lookup. Nothing ever writes its Patch, Revision or Status.
        /// </summary>
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_PANALOG_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSPV3_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSLP_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSLP_LCK_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSLEP_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUSB_P_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUSB_GS_FW;
        private static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LATEST_CSUSB_HB_FW;

        /// <summary>
        /// Picks the wheel base target by wheel type. BaseType is read only for GENERIC wheels, and
        /// both of its branches give the same field, so every GENERIC wheel gets the version from
        /// the CSDD node. For example, WheelType DD20 returns LATEST_WB_PDD_FW, whatever BaseType
        /// is.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBase(uint WheelType, uint BaseType)
        {
            // DDCSL and GTDDPRO share the four-part version read from the CSLDD node.
            if ((JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType))
            {
                return LATEST_WB_DDCSL_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if ((JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == BaseType) || (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == BaseType))
                {
                    return LATEST_WB_P1920_FW;
                }
                else
                {
                    return LATEST_WB_P1920_FW;
                }
            }
            else if ((JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType))
            {
                // The three DD wheel types share the four-part version read from the PDD node.
                return LATEST_WB_PDD_FW;
            }
            else
            {
                // Every other wheel type lands here, including values this method does not name.
                // The belt entry carries only a Major, so its Minor, Patch and Revision stay at
                // their prior values.
                return LATEST_WB_BELT_FW;
            }
        }

        /// <summary>
        /// Chooses the motor target by wheel type alone; BaseType is not read. The DD group is
        /// tested before DDCSL/GTDDPRO, and every other type, GENERIC included, falls back to the
        /// Major-only EBLDC entry.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseMotor(uint WheelType, uint BaseType)
        {
            if ((JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType))
            {
                return LATEST_EBLDC_DD_FW;
            }
            else if ((JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType))
            {
                return LATEST_EBLDC_DDCSL_FW;
            }
            else
            {
                return LATEST_EBLDC_FW;
            }
        }

        /// <summary>
        /// Mirrors LatestFirmwareVersionWheelBase for the WQR entries, with one difference in the
        /// last branch. Here every type that is not DDCSL, GTDDPRO or GENERIC, belt types included,
        /// falls to LATEST_WQR_PDD_FW, which carries only a Major read from the WQR node.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelBaseWQR(uint WheelType, uint BaseType)
        {
            if ((JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == WheelType) || (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == WheelType))
            {
                return LATEST_WQR_DDCSL_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if ((JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == BaseType) || (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == BaseType))
                {
                    return LATEST_WQR_P1920_FW;
                }
                else
                {
                    return LATEST_WQR_P1920_FW;
                }
            }
            else
            {
                return LATEST_WQR_PDD_FW;
            }
        }

        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRim(uint RimType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsEufe)
        {
            // The comparison against GTSWX depends on the numeric order of the SDK rim type
            // constants. A type above GTSWX enters this block but matches none of its three
            // checks, so it continues to the table below.
            if ((0 < CurrentFirmwareVersion.Minor)
                || (0 < CurrentFirmwareVersion.Patch)
                || (0 < CurrentFirmwareVersion.Revision)
                || IsEufe
                || (RimType >= JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX))
            {
                if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
                {
                    return LATEST_M_RFORMV2_FW;
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == RimType)
                {
                    return LATEST_M_RGT_FW;
                }
                else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.GTSWX == RimType)
                {
                    return LATEST_M_GTSWX_FW;
                }
            }

            // Second-stage table. CSLRMCLV1_1 maps to the RMCLV2 entry, and CSWRFORMV2 and DDRGT
            // reach here only when the first stage did not apply.
            if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType)
            {
                return LATEST_RMCL_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
            {
                return LATEST_RMCLV2_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
            {
                return LATEST_RFORMV2_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == RimType)
            {
                return LATEST_PHUB_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == RimType)
            {
                return LATEST_RWRC_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == RimType)
            {
                return LATEST_RUH_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == RimType)
            {
                return LATEST_RGT_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType)
            {
                return LATEST_CSSWBMWV2_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType)
            {
                return LATEST_CSSWRS_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType)
            {
                return LATEST_CSUHV2_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
            {
                return LATEST_CSSWF1ESV2_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == RimType)
            {
                return LATEST_PSWBMW_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == RimType)
            {
                return LATEST_PSWBENT_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWPVGT == RimType)
            {
                return LATEST_PVGT_FW;
            }
            else
            {
                // An unknown rim type yields DUMMY_VER. The caller,
                // IsFirmwareVersionWheelRimUpdated, then compares against that field's default
                // value.
                return DUMMY_VER;
            }
        }

        /// <summary>
        /// Only PBMR gets its own four-part entry, read from node M4. Every other module type code,
        /// known or not, gets the Major-only PBME entry.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionWheelRimButtonModule(uint SteeringWheelModuleType)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                return LATEST_M_PBMR_FW;
            }
            else
            {
                return LATEST_PBME_FW;
            }
        }

        /// <summary>
        /// The pedal type comes from the USB-reported value when pedals were found over USB, and
        /// from the wheel-base-reported value otherwise. The other value is ignored.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionPedals(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            uint PedalsType = (IsDevicePedalsViaUsbFound ? UsbPedalsType : WheelBasePedalsType);
            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == PedalsType)
            {
                // Analog pedals have no entry in versions.xml. The target is forced to 0.0 on each
                // call, so any current version meets it on Major and Minor.
                LATEST_PANALOG_FW.Major = 0;
                LATEST_PANALOG_FW.Minor = 0;
                return LATEST_PANALOG_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType)
            {
                return LATEST_CSPV3_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == PedalsType)
            {
                return LATEST_CSLP_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == PedalsType)
            {
                return LATEST_CSLP_LCK_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == PedalsType)
            {
                // CSLEP and CSLEPV2 share one target, read from the RESERVED_2 node of Pedals. The
                // pedal entries carry only Major and Minor.
                return LATEST_CSLEP_FW;
            }
            else if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == PedalsType)
            {
                return LATEST_CSLEP_FW;
            }
            else
            {
                return DUMMY_VER;
            }
        }

        /// <summary>
        /// Only three USB product IDs are mapped, each to an entry of the USBAdapter section. Any
        /// other ID returns DUMMY_VER.
        /// </summary>
        public static JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFirmwareVersionUsbAdapter(Int32 ProductId)
        {
            if (6802 == ProductId)
            {
                return LATEST_CSUSB_GS_FW;
            }
            else if (6803 == ProductId)
            {
                return LATEST_CSUSB_HB_FW;
            }
            else if (6805 == ProductId)
            {
                return LATEST_CSUSB_P_FW;
            }
            else
            {
                return DUMMY_VER;
            }
        }

        public static bool IsFirmwareVersionWheelBaseUpdated(uint WheelType, uint BaseType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic)
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFwVer = LatestFirmwareVersionWheelBase(WheelType, BaseType);
            if (true == IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersion, LatestFwVer, IsVersionSemantic, UtilDevice.IsWheelBasePodiumDD(BaseType, WheelType));
            }
            else
            {
                if (CurrentFirmwareVersion.Major >= LatestFwVer.Major)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsFirmwareVersionWheelBaseMotorUpdated(uint WheelType, uint BaseType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseMotor, bool IsVersionSemantic)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == WheelType)
            {
                if ((JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD == BaseType) || (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS == BaseType))
                {
                    return true;//P1920 doesn't contain motor fw
                }
            }

            // Reached for every wheel/base pair except GENERIC with CSDD or CSDDPLUS. It then
            // follows the same semantic-or-Major-only split as IsFirmwareVersionWheelBaseUpdated,
            // using the motor target.
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFwVer = LatestFirmwareVersionWheelBaseMotor(WheelType, BaseType);
            if (true == IsVersionSemantic)
            {
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseMotor, LatestFwVer, IsVersionSemantic, UtilDevice.IsWheelBasePodiumDD(BaseType, WheelType));
            }
            else
            {
                if (CurrentFirmwareVersionWheelBaseMotor.Major >= LatestFwVer.Major)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsFirmwareVersionWheelBaseWQRUpdated(uint WheelType, uint BaseType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelBaseWQR, bool IsVersionSemantic)
        {
            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFwVer = LatestFirmwareVersionWheelBaseWQR(WheelType, BaseType);
            if (true == IsVersionSemantic)
            {
                // The podium flag is always false here, so a higher current Major counts as up to
                // date without looking at Revision.
                return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelBaseWQR, LatestFwVer, IsVersionSemantic, false);
            }
            else
            {
                // This reduces to "Major is 0, or Major is at least the latest Major". A device
                // reporting Major 0 therefore always counts as up to date. For example, current 0
                // against latest 4 gives true, and current 3 against latest 4 gives false.
                if ((0 == CurrentFirmwareVersionWheelBaseWQR.Major) || ((0 != CurrentFirmwareVersionWheelBaseWQR.Major) && (LatestFwVer.Major <= CurrentFirmwareVersionWheelBaseWQR.Major)))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs its checks in order. An all-zero version counts as current, then some rim types
        /// with Major 41 or 42 count as outdated, and only after that is the version compared
        /// against the target from LatestFirmwareVersionWheelRim.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimUpdated(UInt32 BaseType, uint RimType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersionWheelRim, bool IsEufe)
        {
            // An all-zero reported version returns true before any lookup, so no target is ever
            // fetched for it.
            if ((0 == CurrentFirmwareVersionWheelRim.Major) &&
                (0 == CurrentFirmwareVersionWheelRim.Minor) &&
                (0 == CurrentFirmwareVersionWheelRim.Patch) &&
                (0 == CurrentFirmwareVersionWheelRim.Revision))
            {
                return true;
            }

            if ((JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType) ||
                (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType))
            {
                // For these four rim types, a Major of 41 or 42 reports not updated before any
                // comparison with the latest version.
                if ((41 == CurrentFirmwareVersionWheelRim.Major) ||
                    (42 == CurrentFirmwareVersionWheelRim.Major))
                {
                    return false;
                }
            }

            JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFwVer;
            LatestFwVer = LatestFirmwareVersionWheelRim(RimType, CurrentFirmwareVersionWheelRim, IsEufe);

            // IsEufe is passed as the semantic flag. Because the podium flag is false, that flag
            // cannot change the result, so the outcome is the plain part-by-part comparison.
            return IsLatestFirmwareVersion(CurrentFirmwareVersionWheelRim, LatestFwVer, IsEufe, false);
        }

        /// <summary>
        /// PBME compares Major only against its Major-only target. PBMR uses the full comparison,
        /// and any other module type code keeps the initial true.
        /// </summary>
        public static bool IsFirmwareVersionWheelRimButtonModuleUpdated(uint SteeringWheelModuleType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION FirmwareVersionWheelRimButtonModule)
        {
            bool bIsVerUpdated = true;

            if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == SteeringWheelModuleType)
            {
                bIsVerUpdated = (LATEST_PBME_FW.Major <= FirmwareVersionWheelRimButtonModule.Major);
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == SteeringWheelModuleType)
            {
                // The flag records whether the reported version uses any part beyond Major. With
                // the podium flag false, IsLatestFirmwareVersion returns the same result either
                // way.
                bool bIsVersionSemantic = false;
                if ((0 < FirmwareVersionWheelRimButtonModule.Minor) ||
                    (0 < FirmwareVersionWheelRimButtonModule.Patch) ||
                    (0 < FirmwareVersionWheelRimButtonModule.Revision))
                {
                    bIsVersionSemantic = true;
                }

                bIsVerUpdated = IsLatestFirmwareVersion(FirmwareVersionWheelRimButtonModule, LatestFirmwareVersionWheelRimButtonModule(SteeringWheelModuleType), bIsVersionSemantic, false);
            }

            return bIsVerUpdated;
        }

        /// <summary>
        /// Only pedals found over USB are checked. In every other case the result stays true,
        /// whatever version was reported.
        /// </summary>
        public static bool IsFirmwareVersionPedalsUpdated(bool IsDevicePedalsViaUsbFound, UInt32 PedalType, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentFirmwareVersion, bool IsVersionSemantic)
        {
            bool bIsVerUpdated = true;

            if (true == IsDevicePedalsViaUsbFound)
            {
                // This value only fills the wheel base pedal type parameter. Because the USB flag
                // passed along is true, LatestFirmwareVersionPedals picks PedalType and never
                // reads this one.
                UInt32 WheelBasePedalsType = 0;
                JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFwVer;
                LatestFwVer = LatestFirmwareVersionPedals(IsDevicePedalsViaUsbFound, WheelBasePedalsType, (UInt32)PedalType);
                return IsLatestFirmwareVersion(CurrentFirmwareVersion, LatestFwVer, IsVersionSemantic, false);

            }

            return bIsVerUpdated;
        }

        /// <summary>
        /// Checked only when the handbrake was found over USB; otherwise the result is true. The
        /// adapter's product ID selects the target, and its reported version is compared with the
        /// semantic flag on and the podium flag off.
        /// </summary>
        public static bool IsFirmwareVersionUsbAdapterUpdated(bool IsDeviceHandbrakeViaUsbFound, JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceUsbAdapterInfo)
        {
            bool bIsVerUpdated = true;

            if (true == IsDeviceHandbrakeViaUsbFound)
            {
                JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestFwVer;
                LatestFwVer = LatestFirmwareVersionUsbAdapter(DeviceUsbAdapterInfo.ProductId);
                return IsLatestFirmwareVersion(DeviceUsbAdapterInfo.FirmwareVersion, LatestFwVer, true, false);

            }

            return bIsVerUpdated;
        }

        /// <summary>
        /// Returns true when the current version is at or above the latest one. Parts are compared
        /// in order Major, Minor, Patch, Revision, and the first part that differs decides. Status
        /// is compared only when all four numbers match. A higher current Major has its own rule,
        /// set out at the next branch.
        /// </summary>
        public static bool IsLatestFirmwareVersion(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION CurrentVersion, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION LatestVersion, bool IsSemanticVersion, bool IsWheelBasePodiumDD = false)
        {
            if (CurrentVersion.Major < LatestVersion.Major)
            {
                return false;
            }
            else if (CurrentVersion.Major > LatestVersion.Major)
            {
                return !IsWheelBasePodiumDD || (!IsSemanticVersion || CurrentVersion.Revision != 0);
            }

            if (CurrentVersion.Major == LatestVersion.Major)
            {
                if (CurrentVersion.Minor < LatestVersion.Minor)
                {
                    return false;
                }
                else if (CurrentVersion.Minor > LatestVersion.Minor)
                {
                    return true;
                }

                if (CurrentVersion.Minor == LatestVersion.Minor)
                {
                    if (CurrentVersion.Patch < LatestVersion.Patch)
                    {
                        return false;
                    }
                    else if (CurrentVersion.Patch > LatestVersion.Patch)
                    {
                        return true;
                    }

                    if (CurrentVersion.Patch == LatestVersion.Patch)
                    {
                        if (CurrentVersion.Revision < LatestVersion.Revision)
                        {
                            return false;
                        }
                        else if (CurrentVersion.Revision > LatestVersion.Revision)
                        {
                            return true;
                        }
                        else if (CurrentVersion.Revision == LatestVersion.Revision)
                        {
                            // All four numbers match here, so an equal or higher Status counts as
                            // up to date.
                            if (CurrentVersion.Status == LatestVersion.Status)
                            {
                                return true;
                            }
                            else if (CurrentVersion.Status > LatestVersion.Status)
                            {
                                return true;
                            }
                        }

                    }

                }

            }

            return true;
        }

        public static bool IsFirstSemanticVersionedFirmware(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION Version)
        {
            return Version.Major == 1 && Version.Minor == 0 && Version.Patch == 0 && Version.Revision == 1;
        }

        /// <summary>
        /// Loads versions.xml from a path relative to the process working directory and fills the
        /// static fields in the order shown. Everything runs in one try block, so the first failure
        /// stops the rest. Such failures include a missing file or node (null dereference), a
        /// non-numeric part, a value above 65535, or too few dot-separated parts. Fields written
        /// before the failure keep their new values, and later ones keep what they held.
        /// </summary>
        public static void LatestFirmwareVersionRead()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(@"..\fw\versions.xml");

                XmlNode rootNode = doc.DocumentElement.SelectSingleNode("WheelBase");
                // A single-number node sets only Major, so text such as "1.2" would fail to
                // convert and end the whole read.
                LATEST_WB_BELT_FW.Major = Convert.ToUInt16((rootNode.SelectSingleNode("BELT")).InnerText);

                string[] PDD_Ver = rootNode.SelectSingleNode("PDD").InnerText.Split('.');
                LATEST_WB_PDD_FW.Major = Convert.ToUInt16(PDD_Ver[0]);
                LATEST_WB_PDD_FW.Minor = Convert.ToUInt16(PDD_Ver[1]);
                LATEST_WB_PDD_FW.Patch = Convert.ToUInt16(PDD_Ver[2]);
                LATEST_WB_PDD_FW.Revision = Convert.ToUInt16(PDD_Ver[3]);

                string[] DDCSL_Ver = rootNode.SelectSingleNode("CSLDD").InnerText.Split('.');
                LATEST_WB_DDCSL_FW.Major = Convert.ToUInt16(DDCSL_Ver[0]);
                LATEST_WB_DDCSL_FW.Minor = Convert.ToUInt16(DDCSL_Ver[1]);
                LATEST_WB_DDCSL_FW.Patch = Convert.ToUInt16(DDCSL_Ver[2]);
                LATEST_WB_DDCSL_FW.Revision = Convert.ToUInt16(DDCSL_Ver[3]);

                string[] P1920_Ver = rootNode.SelectSingleNode("CSDD").InnerText.Split('.');
                LATEST_WB_P1920_FW.Major = Convert.ToUInt16(P1920_Ver[0]);
                LATEST_WB_P1920_FW.Minor = Convert.ToUInt16(P1920_Ver[1]);
                LATEST_WB_P1920_FW.Patch = Convert.ToUInt16(P1920_Ver[2]);
                LATEST_WB_P1920_FW.Revision = Convert.ToUInt16(P1920_Ver[3]);

                XmlNode rootNodeMotor = doc.DocumentElement.SelectSingleNode("WheelBaseMotor");

                LATEST_EBLDC_FW.Major = Convert.ToUInt16((rootNodeMotor.SelectSingleNode("EBLDC")).InnerText);

                string[] EBLDC_DD = (rootNodeMotor.SelectSingleNode("EBLDC_DD")).InnerText.Split('.');
                LATEST_EBLDC_DD_FW.Major = Convert.ToUInt16(EBLDC_DD[0]);
                LATEST_EBLDC_DD_FW.Minor = Convert.ToUInt16(EBLDC_DD[1]);
                LATEST_EBLDC_DD_FW.Patch = Convert.ToUInt16(EBLDC_DD[2]);
                LATEST_EBLDC_DD_FW.Revision = Convert.ToUInt16(EBLDC_DD[3]);

                // The DDCSL motor target comes from the RESERVED_1 node of WheelBaseMotor.
                // RESERVED_1 appears in several sections, and each one feeds a different field.
                string[] EBLDC_DD_CSL = (rootNodeMotor.SelectSingleNode("RESERVED_1")).InnerText.Split('.');
                LATEST_EBLDC_DDCSL_FW.Major = Convert.ToUInt16(EBLDC_DD_CSL[0]);
                LATEST_EBLDC_DDCSL_FW.Minor = Convert.ToUInt16(EBLDC_DD_CSL[1]);
                LATEST_EBLDC_DDCSL_FW.Patch = Convert.ToUInt16(EBLDC_DD_CSL[2]);
                LATEST_EBLDC_DDCSL_FW.Revision = Convert.ToUInt16(EBLDC_DD_CSL[3]);

                XmlNode rootNodeSteeringWheels = doc.DocumentElement.SelectSingleNode("SteeringWheels");

                // Each of these steering wheel entries is a single number and sets Major only. A
                // rim matched against these targets by LatestFirmwareVersionWheelRim is compared
                // on Major, and on any other parts the field already held.
                LATEST_RMCL_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("CSLRMCL")).InnerText);
                LATEST_RMCLV2_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("CSLRMCLV2")).InnerText);
                LATEST_RFORMV2_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("CSWRFORMV2")).InnerText);
                LATEST_PHUB_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("PHUB")).InnerText);
                LATEST_PBME_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("PBME")).InnerText);
                LATEST_RWRC_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("CSLRWRC")).InnerText);
                LATEST_RUH_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("CSLRUH")).InnerText);

                // The node names in these lines differ from the field names, and these assignments
                // are the only link between each XML node and its rim type.
                LATEST_CSSWRS_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("P2013")).InnerText);
                LATEST_CSSWBMWV2_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("P2014")).InnerText);
                LATEST_CSUHV2_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("P2015")).InnerText);
                LATEST_CSSWF1ESV2_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("P2017")).InnerText);

                LATEST_RGT_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("RESERVED_1")).InnerText);
                LATEST_PSWBMW_FW.Major = Convert.ToUInt16((rootNodeSteeringWheels.SelectSingleNode("RESERVED_2")).InnerText);

                // This entry and the M nodes below are optional. When a node is absent, its field
                // keeps its previous value, which is the default value if nothing has written it
                // before.
                if (rootNodeSteeringWheels.SelectSingleNode("P1705") != null)
                {
                    string[] PSWBENT_Ver = (rootNodeSteeringWheels.SelectSingleNode("P1705")).InnerText.Split('.');
                    LATEST_PSWBENT_FW.Major = Convert.ToUInt16(PSWBENT_Ver[0]);
                    LATEST_PSWBENT_FW.Minor = Convert.ToUInt16(PSWBENT_Ver[1]);
                    LATEST_PSWBENT_FW.Patch = Convert.ToUInt16(PSWBENT_Ver[2]);
                    LATEST_PSWBENT_FW.Revision = Convert.ToUInt16(PSWBENT_Ver[3]);
                }

                if (rootNodeSteeringWheels.SelectSingleNode("P1705_VIDEO") != null)
                {
                    string[] PSWBENT_VIDEO_Ver = (rootNodeSteeringWheels.SelectSingleNode("P1705_VIDEO")).InnerText.Split('.');
                    LATEST_PSWBENT_VIDEO_FW.Major = Convert.ToUInt16(PSWBENT_VIDEO_Ver[0]);
                    LATEST_PSWBENT_VIDEO_FW.Minor = Convert.ToUInt16(PSWBENT_VIDEO_Ver[1]);
                    LATEST_PSWBENT_VIDEO_FW.Patch = Convert.ToUInt16(PSWBENT_VIDEO_Ver[2]);
                    LATEST_PSWBENT_VIDEO_FW.Revision = Convert.ToUInt16(PSWBENT_VIDEO_Ver[3]);
                }

                // Nodes M1 to M5 feed the four-part targets chosen by the first stage of
                // LatestFirmwareVersionWheelRim, by PBMR in the button module lookup, and by
                // CSSWPVGT in the rim table.
                if (rootNodeSteeringWheels.SelectSingleNode("M1") != null)
                {
                    string[] M1_Ver = (rootNodeSteeringWheels.SelectSingleNode("M1")).InnerText.Split('.');
                    LATEST_M_RFORMV2_FW.Major = Convert.ToUInt16(M1_Ver[0]);
                    LATEST_M_RFORMV2_FW.Minor = Convert.ToUInt16(M1_Ver[1]);
                    LATEST_M_RFORMV2_FW.Patch = Convert.ToUInt16(M1_Ver[2]);
                    LATEST_M_RFORMV2_FW.Revision = Convert.ToUInt16(M1_Ver[3]);
                }

                if (rootNodeSteeringWheels.SelectSingleNode("M2") != null)
                {
                    string[] M2_Ver = (rootNodeSteeringWheels.SelectSingleNode("M2")).InnerText.Split('.');
                    LATEST_M_RGT_FW.Major = Convert.ToUInt16(M2_Ver[0]);
                    LATEST_M_RGT_FW.Minor = Convert.ToUInt16(M2_Ver[1]);
                    LATEST_M_RGT_FW.Patch = Convert.ToUInt16(M2_Ver[2]);
                    LATEST_M_RGT_FW.Revision = Convert.ToUInt16(M2_Ver[3]);
                }

                if (rootNodeSteeringWheels.SelectSingleNode("M3") != null)
                {
                    string[] M3_Ver = (rootNodeSteeringWheels.SelectSingleNode("M3")).InnerText.Split('.');
                    LATEST_M_GTSWX_FW.Major = Convert.ToUInt16(M3_Ver[0]);
                    LATEST_M_GTSWX_FW.Minor = Convert.ToUInt16(M3_Ver[1]);
                    LATEST_M_GTSWX_FW.Patch = Convert.ToUInt16(M3_Ver[2]);
                    LATEST_M_GTSWX_FW.Revision = Convert.ToUInt16(M3_Ver[3]);
                }

                if (rootNodeSteeringWheels.SelectSingleNode("M4") != null)
                {
                    string[] M4_Ver = (rootNodeSteeringWheels.SelectSingleNode("M4")).InnerText.Split('.');
                    LATEST_M_PBMR_FW.Major = Convert.ToUInt16(M4_Ver[0]);
                    LATEST_M_PBMR_FW.Minor = Convert.ToUInt16(M4_Ver[1]);
                    LATEST_M_PBMR_FW.Patch = Convert.ToUInt16(M4_Ver[2]);
                    LATEST_M_PBMR_FW.Revision = Convert.ToUInt16(M4_Ver[3]);
                }

                if (rootNodeSteeringWheels.SelectSingleNode("M5") != null)
                {
                    string[] M5_Ver = (rootNodeSteeringWheels.SelectSingleNode("M5")).InnerText.Split('.');
                    LATEST_PVGT_FW.Major = Convert.ToUInt16(M5_Ver[0]);
                    LATEST_PVGT_FW.Minor = Convert.ToUInt16(M5_Ver[1]);
                    LATEST_PVGT_FW.Patch = Convert.ToUInt16(M5_Ver[2]);
                    LATEST_PVGT_FW.Revision = Convert.ToUInt16(M5_Ver[3]);
                }

                // Pedal entries are two-part Major.Minor values. Their Patch and Revision are
                // never written, so the full comparison checks reported Patch and Revision against
                // those unwritten values.
                XmlNode rootNodePedals = doc.DocumentElement.SelectSingleNode("Pedals");

                string[] CSPV3_Ver = (rootNodePedals.SelectSingleNode("CSPV3")).InnerText.Split('.');
                LATEST_CSPV3_FW.Major = Convert.ToUInt16(CSPV3_Ver[0]);
                LATEST_CSPV3_FW.Minor = Convert.ToUInt16(CSPV3_Ver[1]);

                string[] CSLP_Ver = (rootNodePedals.SelectSingleNode("CSLEPLC")).InnerText.Split('.');
                LATEST_CSLP_FW.Major = Convert.ToUInt16(CSLP_Ver[0]);
                LATEST_CSLP_FW.Minor = Convert.ToUInt16(CSLP_Ver[1]);

                string[] CSLP_LCK_Ver = (rootNodePedals.SelectSingleNode("RESERVED_1")).InnerText.Split('.');
                LATEST_CSLP_LCK_FW.Major = Convert.ToUInt16(CSLP_LCK_Ver[0]);
                LATEST_CSLP_LCK_FW.Minor = Convert.ToUInt16(CSLP_LCK_Ver[1]);

                string[] CSLEP_Ver = (rootNodePedals.SelectSingleNode("RESERVED_2")).InnerText.Split('.');
                LATEST_CSLEP_FW.Major = Convert.ToUInt16(CSLEP_Ver[0]);
                LATEST_CSLEP_FW.Minor = Convert.ToUInt16(CSLEP_Ver[1]); 
                   
                XmlNode rootNodeOthers = doc.DocumentElement.SelectSingleNode("Others");

                // WQR is a single number and sets Major only. The two entries after it are
                // four-part values.
                LATEST_WQR_PDD_FW.Major = Convert.ToUInt16((rootNodeOthers.SelectSingleNode("WQR")).InnerText);

                string[] WQR_DD_CSL_Ver = (rootNodeOthers.SelectSingleNode("RESERVED_1")).InnerText.Split('.');
                LATEST_WQR_DDCSL_FW.Major = Convert.ToUInt16(WQR_DD_CSL_Ver[0]);
                LATEST_WQR_DDCSL_FW.Minor = Convert.ToUInt16(WQR_DD_CSL_Ver[1]);
                LATEST_WQR_DDCSL_FW.Patch = Convert.ToUInt16(WQR_DD_CSL_Ver[2]);
                LATEST_WQR_DDCSL_FW.Revision = Convert.ToUInt16(WQR_DD_CSL_Ver[3]);

                string[] WQR_P1920_Ver = (rootNodeOthers.SelectSingleNode("WQR_CSDD")).InnerText.Split('.');
                LATEST_WQR_P1920_FW.Major = Convert.ToUInt16(WQR_P1920_Ver[0]);
                LATEST_WQR_P1920_FW.Minor = Convert.ToUInt16(WQR_P1920_Ver[1]);
                LATEST_WQR_P1920_FW.Patch = Convert.ToUInt16(WQR_P1920_Ver[2]);
                LATEST_WQR_P1920_FW.Revision = Convert.ToUInt16(WQR_P1920_Ver[3]);

                XmlNode rootNodeUSBperiph = doc.DocumentElement.SelectSingleNode("USBAdapter");

                // The handbrake entry is a two-part value and is the only USB adapter entry this
                // method reads.
                string[] CSUSB_HB_Ver = (rootNodeUSBperiph.SelectSingleNode("Handbrake")).InnerText.Split('.');
                LATEST_CSUSB_HB_FW.Major = Convert.ToUInt16(CSUSB_HB_Ver[0]);
                LATEST_CSUSB_HB_FW.Minor = Convert.ToUInt16(CSUSB_HB_Ver[1]);
            }
            catch (Exception e)
            {
                // The full exception goes to the log and the user sees a message box. The method
                // then returns normally, so callers get no signal that some fields may not have
                // been loaded.
                UtilLogger.Log("UtilFirmwareVersion::LatestFirmwareVersionRead error: " + NewLine + e.ToString());
                MessageBox.Show("A problem has been encountered while reading versions.xml!" + NewLine + "Please contact JALNERIO support for help.", "FendaTor", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static string SemanticVerStringFormatGet(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version)
        {
            return version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Patch.ToString() + "." + version.Revision.ToString();
        }

        public static bool IsOldVersioningFormat(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version)
        {
            string major = version.Major.ToString();
            if ((1 < major.Length) ||
                ((0 == version.Minor) && (0 == version.Patch) && (0 == version.Revision)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Two-part form matching the Major.Minor entries read for pedals and the USB adapter. For
        /// example, 3.4.x.x gives "3.4".
        /// </summary>
        public static string UsbPeripheralVerStringFormatGet(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION version)
        {
            return version.Major.ToString() + "." + version.Minor.ToString();
        }

        /// <summary>
        /// Compares all five parts, Status included. A version that differs only in Status is
        /// therefore not equal here, even though IsLatestFirmwareVersion would call it current when
        /// its Status is higher.
        /// </summary>
        public static bool IsVersionEqual(JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION versionA, JalnerioSdkLibAdapter.FS_FIRMWARE_VERSION versionB)
        {
            if ((versionA.Major == versionB.Major) &&
                (versionA.Minor == versionB.Minor) &&
                (versionA.Patch == versionB.Patch) &&
                (versionA.Revision == versionB.Revision) &&
                (versionA.Status == versionB.Status))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
