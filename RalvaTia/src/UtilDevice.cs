/*
 * Maps raw device codes (wheel base, rim, pedal, shifter and USB adapter types from the Jalnerio
 * SDK adapter) to yes/no capability checks, display names and image paths for the UI. The methods
 * are stateless static helpers, each comparing its numeric input against the adapter's type
 * constants in a fixed order and returning at the first match. Three methods resolve a pedal type
 * the same way: the USB-reported type when USB pedals were found, otherwise the type reported
 * through the wheel base. Product names come from the adapter, which is handed a 512-character
 * string by reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace RalvaTia
{
public static class UtilDevice
{
/// <summary>
/// True only for the two rim types PSWBMW and PSWBENT; every other code, including UNKNOWN, gives
/// false.
/// </summary>
public static bool IsSteeringWheelUpdateViaUsb(uint RimType)
{
    if (RimType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW || RimType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT)
    {
        return true;
    }
    return false;

}

public static bool IsWheelRimConnected(uint RimType)
{
    // Both bounds are exclusive, so this relies on the numeric order of the rim constants. A code
    // equal to UNKNOWN or MAX, or any code past MAX, counts as not connected.
    if (RimType > WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.UNKNOWN && RimType < WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.MAX)
    {
        return true;
    }
    return false;

}

/// <summary>
/// True for CSWRFORMV2 alone; other rims, even ones in the same family, report false.
/// </summary>
public static bool IsWheelRimRumbleMotorsActive(uint RimType)
{
    if (RimType == WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2)
    {
        return true;
    }
    return false;

}

/// <summary>
/// Podium DD bases: base type PDD1 to PDD2 (by enum order), or wheel type DD10, DD10_PS4 or DD20.
/// </summary>
public static bool IsWheelBasePodiumDD(uint BaseType, uint WheelType)
{
    // The base-type range test runs first, so a base in PDD1..PDD2 returns true whatever the wheel
    // type is.
    if (BaseType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD1 && BaseType <= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_BASETYPE.PDD2)
    {
        return true;
    }
    // Only reached when the base type is outside the range, so a matching wheel type alone is
    // enough.
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == WheelType ||
        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10_PS4 == WheelType ||
        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == WheelType)
    {
        return true;
    }
    return false;

}

/// <summary>
/// Exact match against MODE_HPATTERN; any other shifter state, including unknown values, gives
/// false.
/// </summary>
public static bool IsShifterModeHConnected(uint WheelBaseShifterState)
{
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_SHIFTERSTATE.MODE_HPATTERN == WheelBaseShifterState)
    {
        return true;
    }
    return false;

}
/// <summary>
/// UsbPedalsType is already a uint here, so the cast on the USB branch changes nothing; the other
/// two pedal helpers take the USB type as an int and depend on that cast.
/// </summary>
public static bool IsPedalsConnected(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
{
    uint PedalsType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;
    // The USB flag decides which reported type is trusted. For example, with the flag false and
    // the base reporting CSPV3, the method returns true even if the USB type holds another value.
    if (false == IsDevicePedalsViaUsbFound)
    {
        PedalsType = WheelBasePedalsType;
    }
    else
    {
        PedalsType = (uint)UsbPedalsType;
    }
    // Only these four pedal types count as connected. ANALOG and CSLEP return false, although
    // PicPedalsGet still shows a picture for CSLEP.
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType
        || WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == PedalsType
        || WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == PedalsType
        || WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == PedalsType)
    {
        return true;
    }
    return false;

}

/// <summary>
/// Returns whatever string reference the adapter leaves in the by-ref argument; this method adds no
/// fallback of its own.
/// </summary>
public static string WheelBaseProductNameGet(uint WheelType)
{

    // Builds a 512-character string of null characters as the buffer handed to the adapter.
    String NameBuilder = new string(new char[512]);
    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilWheelBaseProductNameGet(WheelType, ref NameBuilder);
    return NameBuilder;
}
/// <summary>
/// The two bool flags narrow the lookup: bSteeringWheelOnly hides an attached module from the name
/// lookup, and bModuleOnly asks for the module name on its own.
/// </summary>
public static string WheelRimProductNameGet(uint RimType, byte byteButtonModuleConnected, bool bModuleOnly, bool bSteeringWheelOnly)
{
    // Convert.ToBoolean on a byte is true for any nonzero value. Example: byte 1 with
    // bSteeringWheelOnly false gives true, and the same byte with bSteeringWheelOnly true gives
    // false.
    bool bButtonModuleConnected = (((!bSteeringWheelOnly) && (System.Convert.ToBoolean(byteButtonModuleConnected))));

    // Returns the literal "Module" without calling the adapter whenever only the module is wanted
    // but the effective module flag is false, for example because bSteeringWheelOnly cleared it.
    if (true == (bModuleOnly) && (false == bButtonModuleConnected))
    {
        return "Module";
    }

    String NameBuilder = new string(new char[512]);
    // The effective module flag goes to the adapter, so the name it returns can differ for the
    // same rim with and without a module.
    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilWheelRimProductNameGet(RimType, ref NameBuilder, bButtonModuleConnected);

    return NameBuilder;
}

/// <summary>
/// UsbPedalsType is an int here and is cast to uint on the USB branch, so a negative value wraps to
/// a large code.
/// </summary>
public static string PedalsProductNameGet(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, int UsbPedalsType)
{
    uint PedalsType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;
    if (false == IsDevicePedalsViaUsbFound)
    {
        PedalsType = WheelBasePedalsType;
    }
    else
    {
        PedalsType = (uint)UsbPedalsType;
    }

    // Same 512-character buffer convention as the other name getters.
    String NameBuilder = new string(new char[512]);
    WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilPedalsProductNameGet(PedalsType, ref NameBuilder);

    return NameBuilder;
}

/// <summary>
/// Every result starts with the same base text, and a known product id adds a mode suffix.
/// </summary>
public static string UsbAdapterProductNameGet(int ProductId)
{
    string sUsbAdapterProductName = "ClubSport USB Adapter ";

    // Ids 6802, 6803 and 6805 each add their own suffix. Any other id returns the base text
    // unchanged, including its trailing space.
    if (6802 == ProductId)
    {
        sUsbAdapterProductName += "(Shifter mode)";
    }
    else if (6803 == ProductId)
    {
        sUsbAdapterProductName += "(Handbrake mode)";
    }
    else if (6805 == ProductId)
    {
        sUsbAdapterProductName += "(Pedals mode)";
    }
    return sUsbAdapterProductName;
}

/// <summary>
/// BaseType is not needed for the picture: DeviceInfoGet already maps the wheel type of a CSWV25
/// report from its base type.
/// </summary>
public static string PicWheelBaseGet(uint WheelType, uint BaseType)
{

    string sImage;

    // The uint casts are no-ops because WheelType is already a uint. CSW and CSWV2 share one
    // picture.
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == ((uint)WheelType) ||
        WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV2 == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/CSWV2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/CSWV25.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/CSLE.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/CSLEPS4.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/DD10.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD20 == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/DD20.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DDCSL == ((uint)WheelType) ||
             WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GENERIC == ((uint)WheelType))
    {
        // DDCSL and GENERIC share the WB1 picture.
        sImage = "Image/DEVICE_BASE/WB1.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == ((uint)WheelType))
    {
        sImage = "Image/DEVICE_BASE/WB2.jpg";
    }
    else
    {
        // Any unlisted wheel type falls back to the blank base picture.
        sImage = "Image/DEVICE_BASE/BLANK.png";
    }
    return sImage;
}
/// <summary>
/// The update flag is checked before the wheel type and selects either the blank or the normal set
/// of motor pictures.
/// </summary>
public static string PicWheelBaseMotorGet(bool bCanFirmwareUpdateWheelMotor, uint WheelType)
{
    string sImage;

    // Without the update flag, only CSW, CSWV2 and CSLE get their own blank pictures, and every
    // other type gets the DD blank.
    if (false == (bCanFirmwareUpdateWheelMotor))
    {
        if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSW == ((uint)WheelType) ||
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV2 == ((uint)WheelType))
        {
            sImage = "Image/DEVICE_MOTOR/MOTOR_CSW_BLANK.jpg";
        }
        else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == ((uint)WheelType))
        {
            sImage = "Image/DEVICE_MOTOR/MOTOR_CSL_BLANK.jpg";
        }
        else
        {
            sImage = "Image/DEVICE_MOTOR/MOTOR_DD_BLANK.jpg";
        }
    }
    else
    {
        // With the flag set, CSWV25 gets the CSW picture, CSLE and CSLEPS4 share the CSL picture,
        // and all others, including CSW and CSWV2, get the DD picture.
        if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == ((uint)WheelType))
        {
            sImage = "Image/DEVICE_MOTOR/MOTOR_CSW.jpg";
        }
        else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == ((uint)WheelType) ||
                 WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLE == ((uint)WheelType))
        {
            sImage = "Image/DEVICE_MOTOR/MOTOR_CSL.jpg";
        }
        else
        {
            sImage = "Image/DEVICE_MOTOR/MOTOR_DD.jpg";
        }
    }
    return sImage;
}
public static string PicWheelRimGet(uint RimType, byte IsRimButtonModuleConnected, bool IsRimButtonModuleCompatible, bool bButtonModuleIgnore = false)
{
    string sImage;

    // The module test comes before every rim type, so an attached button module on a rim that
    // takes one replaces the rim picture unless bButtonModuleIgnore is set.
    if ((0 != (IsRimButtonModuleConnected)) && IsRimButtonModuleCompatible && false == bButtonModuleIgnore)
    {
        sImage = "Image/DEVICE_RIM/PBME.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORM == RimType)
    {
        // The rim type is only compared when the module branch above did not match, so the first
        // equal constant in this chain decides the picture.
        sImage = "Image/DEVICE_RIM/CSWRFORMBLACK.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWF1ESV2 == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSSWF1ESV2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRPORSCHE == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSWRPORSCHE.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWRS == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSWRPORSCHEV2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRBMW == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSWRBMW.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSSWBMWV2 == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSWRBMWV2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == RimType ||
             WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUH == RimType)
    {
        // CSWRUHX and CSWRUH share one picture.
        sImage = "Image/DEVICE_RIM/CSWRUH.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSUHV2 == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSWRUHV2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSLRP1X_ALCANTARA.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1PS4 == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSLRP1PS4.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSLRMCL.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSLRMCL_V2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSWRFORMV2_CAD.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == RimType)
    {
        sImage = "Image/DEVICE_RIM/CSLRWRC.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PHUB == RimType)
    {
        sImage = "Image/DEVICE_RIM/PRH.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRUH == RimType)
    {
        sImage = "Image/DEVICE_RIM/SW2.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.DDRGT == RimType)
    {
        sImage = "Image/DEVICE_RIM/SW1.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBMW == RimType)
    {
        sImage = "Image/DEVICE_RIM/PSWBMW.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.PSWBENT == RimType)
    {
        sImage = "Image/DEVICE_RIM/SW3.jpg";
    }
    else
    {
        // Unknown rim codes, UNKNOWN included, show the blank rim picture.
        sImage = "Image/DEVICE_RIM/BLANK.jpg";
    }
    return sImage;
}
/// <summary>
/// Any nonzero byte counts as a connected module, matching the zero test used in PicWheelRimGet.
/// </summary>
public static string PicWheelRimModuleGet(byte IsRimButtonModuleConnected)
{
    string sImage;

    if (0 != (IsRimButtonModuleConnected))
    {
        sImage = "Image/DEVICE_RIM/PBME.jpg";
    }
    else
    {
        sImage = "Image/DEVICE_RIM/PBME_BLANK.jpg";
    }
    return sImage;
}
/// <summary>
/// Picks the pedal type from the USB or base report in the same way as IsPedalsConnected.
/// </summary>
public static string PicPedalsGet(bool IsDevicePedalsViaUsbFound, uint WheelBasePedalsType, uint UsbPedalsType)
{
    string sImage;

    uint PedalsType = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG;
    if (false == IsDevicePedalsViaUsbFound)
    {
        PedalsType = WheelBasePedalsType;
    }
    else
    {
        PedalsType = (uint)UsbPedalsType;
    }

    // ANALOG and unlisted types both end on the blank pedal picture. CSLEPLC and CSLEPV2 share one
    // picture.
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.ANALOG == PedalsType)
    {
        sImage = "Image/DEVICE_PEDALS/BLANK.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSPV3 == PedalsType)
    {
        sImage = "Image/DEVICE_PEDALS/CSPV3.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPLC == PedalsType ||
             WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEPV2 == PedalsType)
    {
        sImage = "Image/DEVICE_PEDALS/CSLEPLC.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLPLCK == PedalsType)
    {
        sImage = "Image/DEVICE_PEDALS/CSLPLCK.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_PEDALSTYPE.CSLEP == PedalsType)
    {
        sImage = "Image/DEVICE_PEDALS/CSLEP.jpg";
    }
    else
    {
        sImage = "Image/DEVICE_PEDALS/BLANK.jpg";
    }
    return sImage;
}
/// <summary>
/// Uses the same three product ids as UsbAdapterProductNameGet. Id 6805 returns a picture from the
/// pedal folder, and other ids get the blank adapter picture.
/// </summary>
public static string PicUsbAdapterGet(int ProductId)
{
    string sImage;

    if (6802 == ProductId)
    {
        sImage = "Image/DEVICE_OTHERS/OTHERS_USB_ADAPTER_SHIFTER.jpg";
    }
    else if (6803 == ProductId)
    {
        sImage = "Image/DEVICE_OTHERS/OTHERS_USB_ADAPTER_HANDBRAKE.jpg";
    }
    else if (6805 == ProductId)
    {
        sImage = "Image/DEVICE_PEDALS/BLANK.jpg";
    }
    else
    {
        sImage = "Image/DEVICE_OTHERS/OTHERS_USB_ADAPTER_BLANK.jpg";
    }
    return sImage;
}

/// <summary>
/// The direct-drive test is left to the adapter's FSUtilIsWheelBaseDirectDrive, so which wheel
/// types qualify is decided there, not here.
/// </summary>
public static string PicWQRGet(uint WheelType)
{
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(WheelType))
    {
        return "Image/DEVICE_OTHERS/OTHERS_WQR.jpg";
    }
    else
    {
        return "Image/DEVICE_OTHERS/OTHERS_WQR_BLANK.jpg";
    }
}
/// <summary>
/// Returns the tip picture for a rim type in the mode the method name describes.
/// </summary>
public static string PicXboxToPcWheelRimGet(uint XboModeSwType, bool IsBMEPreviouslyConnected)
{
    // The earlier-connection flag overrides the rim type, so the module tip is shown whatever
    // XboModeSwType holds.
    if (IsBMEPreviouslyConnected)
    {
        return "Image/XBO_TO_PC/TIP_RBME_XBO.jpg";
    }
    else if ((WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCL == ((uint)XboModeSwType)) ||
             (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRMCLV1_1 == XboModeSwType))
    {
        return "Image/XBO_TO_PC/TIP_RMCL_XBO.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRP1X == ((uint)XboModeSwType))
    {
        return "Image/XBO_TO_PC/TIP_RP1X_XBO.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRUHX == ((uint)XboModeSwType))
    {
        return "Image/XBO_TO_PC/TIP_RUHX_XBO.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSLRWRC == ((uint)XboModeSwType))
    {
        return "Image/XBO_TO_PC/TIP_RWRC_XBO.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_SWTYPE.CSWRFORMV2 == ((uint)XboModeSwType))
    {
        return "Image/XBO_TO_PC/TIP_RFORMV2_XBO.jpg";
    }
    else
    {
        // Unlisted rim types reuse the CSWRUHX tip picture.
        return "Image/XBO_TO_PC/TIP_RUHX_XBO.jpg";
    }
}
/// <summary>
/// BaseType is not needed for the picture, for the same reason as in PicWheelBaseGet.
/// </summary>
public static string PicPs4ToPcWheelRimGet(uint WheelType, uint BaseType)
{
    // Only the wheel type is compared. CSLEPS4 and every unlisted type give the CSL tip picture.
    if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == ((uint)WheelType))
    {
        return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10 == ((uint)WheelType))
    {
        return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_DD.jpg";
    }
    else if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.GTDDPRO == ((uint)WheelType))
    {
        return "Image/PS4_TO_PC/TIP_PS_TO_PC_MODE_P1904B.jpg";
    }
    else
    {
        return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
    }
}

/// <summary>
/// The video rim (PSWBENT) shows its rim picture while it is attached by USB.
/// </summary>
public static string PicWheelRimVideoGet(bool IsWheelRimVideoConnected)
{
    if (IsWheelRimVideoConnected)
    {
        return "Image/DEVICE_RIM/SW3.jpg";
    }
    return "Image/DEVICE_RIM/BLANK.jpg";
}

/// <summary>
/// Gear codes: -1 is neutral, 0 is reverse, and 1 to 7 are the numbered gears.
/// </summary>
public static string PicShifterCalGet(int gear)
{
    if (-1 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_N.jpg";
    }
    else if (0 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_R.jpg";
    }
    else if (1 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_1.jpg";
    }
    else if (2 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_2.jpg";
    }
    else if (3 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_3.jpg";
    }
    else if (4 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_4.jpg";
    }
    else if (5 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_5.jpg";
    }
    else if (6 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_6.jpg";
    }
    else if (7 == gear)
    {
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_7.jpg";
    }
    else
    {
        // Any other value, such as 8 or -2, shows the finished picture, so a caller can step the
        // gear past 7 to end the calibration sequence.
        return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_FINISHED.jpg";
    }
}
}
}
