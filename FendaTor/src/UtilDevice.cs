using WelmeniaJalnerioSdkDll;
using System;
using System.Windows.Media;

namespace FendaTor
{
    /// <summary>
    /// Stateless helpers that turn product ids and SDK type codes into device kinds, flags, tick
    /// frequencies and product names.
    /// </summary>
    public static class UtilDevice
    {
        #region Product id

        /// <summary>
        /// Reads the four hex digits after "pid_" in a symbolic link name. A name without them
        /// gives 0.
        /// </summary>
        public static int ProductIdGet(string SymbolicLinkName)
        {
            int ipos = SymbolicLinkName.ToLower().IndexOf("pid_");
            int iPid = 0;

            if ((ipos < 0) || (SymbolicLinkName.Length < ipos + 8))
            {
                return 0;
            }

            Int32.TryParse(SymbolicLinkName.Substring(ipos + 4, 4), System.Globalization.NumberStyles.HexNumber, null, out iPid);
            return iPid;
        }

        /// <summary>
        /// An interface without a product id cannot be told apart and is skipped.
        /// </summary>
        public static bool ProductIdSkip(int ProductId)
        {
            return (0 == ProductId);
        }

        /// <summary>
        /// Legacy USB pedals (0x1839) and pedals via the USB adapter in pedals mode (0x1A95, 6805).
        /// </summary>
        public static bool IsProductIdUsbPedals(int ProductId)
        {
            return (0x1839 == ProductId) || (0x1A95 == ProductId);
        }

        /// <summary>
        /// USB adapter in shifter mode (0x1A92, 6802).
        /// </summary>
        public static bool IsProductIdUsbShifter(int ProductId)
        {
            return (0x1A92 == ProductId);
        }

        /// <summary>
        /// USB adapter in handbrake mode (0x1A93, 6803).
        /// </summary>
        public static bool IsProductIdUsbHandbrake(int ProductId)
        {
            return (0x1A93 == ProductId);
        }

        /// <summary>
        /// Generic USB steering wheels (Wii U compatibility mode) use 0xA700 to 0xA702.
        /// </summary>
        public static bool IsProductIdUsbSteeringWheel(int ProductId)
        {
            return (ProductId >= 0xA700) && (ProductId <= 0xA702);
        }

        /// <summary>
        /// Every other product id is a wheel base.
        /// </summary>
        public static bool IsProductIdWheel(int ProductId)
        {
            if (ProductIdSkip(ProductId) || IsProductIdUsbPedals(ProductId) || IsProductIdUsbShifter(ProductId) ||
                IsProductIdUsbHandbrake(ProductId) || IsProductIdUsbSteeringWheel(ProductId))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Tick frequencies and angles

        /// <summary>
        /// SEN slider ticks: every 90 degrees from 90 to 1080, then the AUTO position 1090.
        /// </summary>
        public static DoubleCollection SENTickFrequencyGet()
        {
            DoubleCollection ticks = new DoubleCollection();
            for (int sen = 90; sen <= 1080; sen += 90)
            {
                ticks.Add(sen);
            }
            ticks.Add(1090);
            return ticks;
        }

        /// <summary>
        /// The load cell of the CSP V3 takes the brake force in single steps, other pedals in
        /// steps of 5.
        /// </summary>
        public static int BRFTickFrequencyGet(uint PedalsType)
        {
            return (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType) ? 1 : 5;
        }

        public static int BRGTickFrequencyGet(uint PedalsType)
        {
            return (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType) ? 5 : 10;
        }

        /// <summary>
        /// A SEN above the base's maximum rotation (AUTO, e.g. 1090) or none stands for the maximum
        /// rotation itself.
        /// </summary>
        public static int CurrentMaxWheelAngleGet(uint WheelType, int SEN)
        {
            int maxRotation = JalnerioSdkLibAdapter.FSUtilWheelBaseMaxRotationGet(WheelType);
            if ((SEN <= 0) || (SEN > maxRotation))
            {
                return maxRotation;
            }
            return SEN;
        }

        #endregion

        #region Wheel base

        /// <summary>
        /// Podium DD bases by base type; with no base type known, by the wheel type (DD1, DD1 PS4,
        /// DD2). WheelType 0 asks by the base type alone.
        /// </summary>
        public static bool IsWheelBasePodiumDD(uint BaseType, uint WheelType = 0)
        {
            if ((BaseType >= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1) && (BaseType <= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2))
            {
                return true;
            }

            if (JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
                JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return true;
            }
            return false;
        }

        public static bool IsWheelBaseCSDD(uint BaseType)
        {
            return (BaseType >= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDD) && (BaseType <= JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSDDPLUS);
        }

        /// <summary>
        /// Torque level 0 is the low torque mode, any other level the high torque mode.
        /// </summary>
        public static bool IsHighTorqueMode(uint WheelBaseTorqueLevel)
        {
            return (0 != WheelBaseTorqueLevel);
        }

        /// <summary>
        /// The wheel type of the real hardware behind a base running in CSW V2.5 compatibility mode.
        /// </summary>
        public static uint CompModeBaseTypeGet(uint BaseType)
        {
            if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSWV25 == BaseType)
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1 == BaseType)
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1_PS4 == BaseType)
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2 == BaseType)
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.CSLDD == BaseType)
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL;
            }
            else if (JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.GTDDPRO == BaseType)
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO;
            }
            else if (IsWheelBaseCSDD(BaseType))
            {
                return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC;
            }
            return JalnerioSdkLibAdapter.FS_WHEEL_TYPE.UNKNOWN;
        }

        public static bool IsBoostKitConnected(byte bWheelBaseBoostKitConnected)
        {
            return (0 != bWheelBaseBoostKitConnected);
        }

        public static string WheelBaseProductNameGet(uint WheelType)
        {
            string Name = string.Empty;
            JalnerioSdkLibAdapter.FSUtilWheelBaseProductNameGet(WheelType, ref Name);
            return Name;
        }

        #endregion

        #region Steering wheel

        /// <summary>
        /// UNKNOWN and MAX themselves count as no rim.
        /// </summary>
        public static bool IsWheelRimConnected(uint RimType)
        {
            return (RimType > JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN) && (RimType < JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.MAX);
        }

        /// <summary>
        /// Only CSWRFORMV2 reports active rumble motors.
        /// </summary>
        public static bool IsWheelRimRumbleMotorsActive(uint RimType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType);
        }

        /// <summary>
        /// Rims with built-in analog paddles choose the paddle mode with a knob on the rim.
        /// </summary>
        public static bool HasFixedAcpHardwareKnob(uint RimType)
        {
            return JalnerioSdkLibAdapter.FSUtilHasWheelRimBuiltInAnalogPaddle(RimType);
        }

        public static bool HasClutchPaddles(uint RimType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType ||
                    HasFixedAcpHardwareKnob(RimType));
        }

        /// <summary>
        /// Rims whose multi-position switch has no encoder mode (MPS codes as MpsEnumAS).
        /// </summary>
        public static bool IsMPSEncMissing(uint RimType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType || JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType);
        }

        /// <summary>
        /// The rims FSDevice.SteeringWheelVariantUpdate lists variants for, without a button module.
        /// </summary>
        public static bool HasSteeringWheelVariant(uint RimType, uint ModuleType)
        {
            if (0 != ModuleType)
            {
                return false;
            }

            return (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == RimType);
        }

        public static bool HasWheelRim3RotariesCheck(uint RimType, uint ModuleType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBME == ModuleType || JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType);
        }

        public static bool HasWheelRim4RotariesCheck(uint RimType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == RimType);
        }

        /// <summary>
        /// The CSL rims fit the plastic quick release.
        /// </summary>
        public static bool IsSteeringWheelPlasticQrCompatible(uint RimType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == RimType ||
                    JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == RimType);
        }

        /// <summary>
        /// The button module that updates through the EUFE updater.
        /// </summary>
        public static bool IsWheelModuleEufe(uint ModuleType)
        {
            return (JalnerioSdkLibAdapter.FS_WHEEL_SW_MODULETYPE.PBMR == ModuleType);
        }

        /// <summary>
        /// With bModuleOnly the name of the button module alone; "Module" when none is attached.
        /// </summary>
        public static string WheelRimProductNameGet(uint RimType, uint ModuleType, bool bModuleOnly)
        {
            bool bButtonModuleConnected = (0 != ModuleType);

            if (bModuleOnly && (false == bButtonModuleConnected))
            {
                return "Module";
            }

            string Name = string.Empty;
            JalnerioSdkLibAdapter.FSUtilWheelRimProductNameGet(RimType, ref Name, bButtonModuleConnected);
            return Name;
        }

        /// <summary>
        /// Both P1 types (original, Alcantara) are CSLRP1X rims; the caller adds the type.
        /// </summary>
        public static string WheelRimP1TypeProductNameGet(uint P1Type)
        {
            return WheelRimProductNameGet(JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X, 0, false);
        }

        #endregion

        #region Pedals and shifter

        public static bool IsShifterModeHConnected(uint WheelBaseShifterState)
        {
            return (JalnerioSdkLibAdapter.FS_SHIFTERSTATE.MODE_HPATTERN == WheelBaseShifterState);
        }

        /// <summary>
        /// USB pedals, when found, take priority over the pedals reported by the wheel base. Only
        /// pedals that report themselves count as connected.
        /// </summary>
        public static bool IsPedalsConnected(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
        {
            uint PedalsType = (IsDevicePedalsViaUsbFound) ? UsbPedalsType : WheelBasePedalsType;

            if (JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == PedalsType ||
                JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == PedalsType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// All pedals but the two-pedal CSL P load cell kit and unknown ones have a clutch.
        /// </summary>
        public static bool HasClutchPedal(uint PedalsType)
        {
            return (JalnerioSdkLibAdapter.FS_PEDALSTYPE.UNKNOWN != PedalsType &&
                    JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK != PedalsType &&
                    PedalsType < JalnerioSdkLibAdapter.FS_PEDALSTYPE.MAX);
        }

        /// <summary>
        /// The tuning menu has BRF for pedals with a brake load cell.
        /// </summary>
        public static bool HasTuningMenuBRF(uint PedalsType)
        {
            return JalnerioSdkLibAdapter.FSUtilIsPedalBrakeForceSupported(PedalsType);
        }

        /// <summary>
        /// Analog pedals do not report themselves, so the user shows or hides them.
        /// </summary>
        public static bool IsPedalsToggleVisibleCheck(uint PedalsType)
        {
            return (JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == PedalsType);
        }

        public static string PedalsProductNameGet(uint PedalsType)
        {
            string Name = string.Empty;
            JalnerioSdkLibAdapter.FSUtilPedalsProductNameGet(PedalsType, ref Name);
            return Name;
        }

        #endregion
    }
}
