using System;
using WelmeniaJalnerioSdkDll;
using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;


namespace RalvaTia
{
    /// <summary>
    /// Static class for returning device properties
    /// </summary>
    public static class UtilDevice
    {
        /// <summary>
        /// returns if a steering wheel rim is connected or not
        /// </summary>
        /// <param name="RimType"></param>
        /// <returns>bool</returns>
        static public bool IsWheelRimConnected(uint RimType)
        {
            bool bRet = false;
            // Both bounds are exclusive, so UNKNOWN, MAX and any value at or beyond MAX count as
            // no rim connected.
            if ((RimType > FS_WHEEL_SWTYPE.UNKNOWN) &&
                (RimType < FS_WHEEL_SWTYPE.MAX))
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// returns if a steering wheel rim has rumble motors
        /// </summary>
        static public bool IsWheelRimRumbleMotorsActive(uint RimType)
        {
            bool bRet = false;
            // Only CSWRFORMV2 reports rumble motors. Every other rim type, including unknown ones,
            // returns false.
            if (RimType == FS_WHEEL_SWTYPE.CSWRFORMV2)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// returns if a shifter H is installed
        /// </summary>
        /// <param name="WheelBaseShifterState"></param>
        /// <returns>bool</returns>
        static public bool IsShifterModeHConnected(uint WheelBaseShifterState)
        {
            bool bRet = false;
            if (FS_SHIFTERSTATE.MODE_HPATTERN == WheelBaseShifterState)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Handle the case that pedals are connected via USB
        /// this is the case, rudimentary case is only;
        /// CSP V3
        /// ACCOCRDING TO ER_USB_Device_Descriptors_v13.pdf
        /// about table 2: Summary CSL 2017 to 2019.1 Firmware_v1.0
        /// pid = USB_ProductID_CSL_Elite & USB_ProductID_CSL_CS_V2
        /// if(USB_Product_ID == USB_ProductID_CSL_Elite ||
        ///    USB_Product_ID == USB_ProductID_CSL_CS_V2 )
        /// this would be a case for CSP V3 only
        /// even if not used in USB mode but WB mode is CSL mode
        /// wb.FS_Device_Wheelbase_Type == FS_DEVICE_TYPE_WSS
        /// wb.FS_Device_Wheelbase_pedals_Type = OPERATION_MODE_PRODUCT_ID_CSL_ELITE
        /// pedals adapter is not recognized within WB in CSL mode
        /// </summary>
        static public bool IsPedalsConnected(bool IsDevicePedalsViaUsbFound,
                                                  uint WheelBasePedalsType,
                                                  uint UsbPedalsType)
        {
            uint nPedalsType = FS_PEDALSTYPE.ANALOG;
            // When pedals are found over USB, the USB type wins and the type reported by the wheel
            // base is ignored. The ANALOG start value is always overwritten by one of the two
            // branches.
            if (false == IsDevicePedalsViaUsbFound)
            {
                nPedalsType = WheelBasePedalsType;
            }
            else
            {
                nPedalsType = UsbPedalsType;
            }
            // Only these three load-cell types count as connected. ANALOG, CSLEP and any unlisted
            // type return false, even though PicPedalsGet has a picture for CSLEP.
            if ((FS_PEDALSTYPE.CSPV3 == nPedalsType) ||
                (FS_PEDALSTYPE.CSLEPLC == nPedalsType) || 
                (FS_PEDALSTYPE.CSLPLCK == nPedalsType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// returns the wheel base product name
        /// </summary>
        /// <param name="WheelType"></param>
        /// <returns></returns>
        static public string WheelBaseProductNameGet(uint WheelType)
        {
            // A 512-character buffer of NUL characters is handed to the adapter by ref, and the
            // string it holds afterwards is returned to the caller unchanged.
            string strRet = new string('\0',512);
            JalnerioSdkLibAdapter.FSUtilWheelBaseProductNameGet(WheelType,
                 ref strRet);
            return strRet;
        }

        /// <summary>
        /// returns the wheel rim product name
        /// </summary>
        /// <param name="RimType"></param>
        /// <param name="byteButtonModuleConnected"></param>
        /// <param name="bModuleOnly"></param>
        /// <param name="bSteeringWheelOnly"></param>
        /// <returns></returns>
        static public string WheelRimProductNameGet(uint RimType,
                                                      byte byteButtonModuleConnected,
                                                      bool bModuleOnly, 
                                                      bool bSteeringWheelOnly)
        {
            // Any non-zero byte means a button module is present, e.g. 1 and 255 both give true.
            bool bModuleConnected = Convert.ToBoolean(byteButtonModuleConnected);
            // A steering-wheel-only request suppresses the module, whatever the module byte says,
            // so the adapter names the rim alone.
            if (bSteeringWheelOnly)
            {
                bModuleConnected = false;
            }
            
            // With no module present, a module-only request returns the literal "Module" and skips
            // the adapter. If both bModuleOnly and bSteeringWheelOnly are set, the module has just
            // been forced off, so the result is always "Module".
            if (true == bModuleOnly)
            {
               if(false == bModuleConnected)
               {
                   return "Module";
               }
            }

            string strRet = new string('\0', 512);
            JalnerioSdkLibAdapter.FSUtilWheelRimProductNameGet(RimType,
                                              ref strRet,
                                              bModuleConnected);
            return strRet;
        }

        /// <summary>
        /// returns the pedals product name
        /// </summary>
        /// <param name="IsDevicePedalsViaUsbFound"></param>
        /// <param name="WheelBasePedalsType"></param>
        /// <param name="UsbPedalsType"></param>
        /// <returns></returns>
        static public string PedalsProductNameGet(bool IsDevicePedalsViaUsbFound,
                                                  uint WheelBasePedalsType,
                                                  int UsbPedalsType)
        {
            uint nPedalsType = FS_PEDALSTYPE.ANALOG;
            if (false == IsDevicePedalsViaUsbFound)
            {
                nPedalsType = WheelBasePedalsType;
            }
            else
            {
                // A negative USB type wraps on the cast, e.g. -1 becomes 4294967295, and the
                // adapter receives that as an ordinary type value.
                nPedalsType = (uint)UsbPedalsType;
            }
            string strRet = new string('\0', 512);
            JalnerioSdkLibAdapter.FSUtilPedalsProductNameGet(nPedalsType, ref strRet);
            return strRet;
        }

        /// <summary>
        /// returns static resource image path for printing wheel base image
        /// </summary>
        /// <param name="WheelType"></param>
        /// <returns></returns>
        static public string PicWheelBaseGet(uint WheelType)
        {
            // CSW and CSWV2 share one picture.
            if ((FS_WHEEL_TYPE.CSW == WheelType) ||
                (FS_WHEEL_TYPE.CSWV2 == WheelType))
            {
                return "Image/DEVICE_BASE/CSWV2.jpg";
            }
            if (FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                return "Image/DEVICE_BASE/CSWV25.jpg";
            }
            if (FS_WHEEL_TYPE.CSLE == WheelType)
            {
                return "Image/DEVICE_BASE/CSLE.jpg";
            }
            if (FS_WHEEL_TYPE.CSLEPS4 == WheelType)
            {
                return "Image/DEVICE_BASE/CSLEPS4.jpg";
            }
            if (FS_WHEEL_TYPE.DD10 == WheelType)
            {
                return "Image/DEVICE_BASE/DD10.jpg";
            }
            if (FS_WHEEL_TYPE.DD20 == WheelType)
            {
                return "Image/DEVICE_BASE/DD20.jpg";
            }
            if (FS_WHEEL_TYPE.DDCSL == WheelType)
            {
                // DDCSL uses the WB1 picture rather than one named after its type.
                return "Image/DEVICE_BASE/WB1.jpg";
            }
            // Unknown types fall back to a PNG, while every matched type uses a JPG.
            return "Image/DEVICE_BASE/BLANK.png";
        }

        /// <summary>
        /// returns the image for the wheel base motor
        /// </summary>
        /// <param name="bCanFirmwareUpdateWheelMotor"></param>
        /// <param name="WheelType"></param>
        /// <returns></returns>
        static public string PicWheelBaseMotorGet(bool bCanFirmwareUpdateWheelMotor,
                                                  uint WheelType)
        {
            //SET DEFAULT TO DD (BLANK VARIANTE)
            if (false == bCanFirmwareUpdateWheelMotor)
            {
                // Blank motor pictures are used when the motor firmware cannot be updated. In this
                // branch CSLEPS4, CSWV25 and the DD types all fall through to the DD blank
                // picture.
                if ((FS_WHEEL_TYPE.CSW == WheelType) ||
                    (FS_WHEEL_TYPE.CSWV2 == WheelType))
                {
                    return "Image/DEVICE_MOTOR/MOTOR_CSW_BLANK.jpg";
                }
                if (FS_WHEEL_TYPE.CSLE == WheelType)
                {
                    return "Image/DEVICE_MOTOR/MOTOR_CSL_BLANK.jpg";
                }
                //default per wheelbases is DD
                return "Image/DEVICE_MOTOR/MOTOR_DD_BLANK.jpg";
            }
            // In the updatable branch CSW and CSWV2 are not listed, so they get the DD picture
            // here, unlike in the blank branch above.
            if (FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                return "Image/DEVICE_MOTOR/MOTOR_CSW.jpg";
            }
            if ((FS_WHEEL_TYPE.CSLEPS4 == WheelType) ||
                (FS_WHEEL_TYPE.CSLE == WheelType))
            {
                return "Image/DEVICE_MOTOR/MOTOR_CSL.jpg";
            }
            //default per wheelbases is DD image
            return "Image/DEVICE_MOTOR/MOTOR_DD.jpg";
        }

        /// <summary>
        /// returns PictureBoxSteeringWheelImage
        /// </summary>
        /// <param name="RimType"></param>
        /// <returns></returns>
        static public string PicWheelRimGet(uint RimType,
                                              byte IsRimButtonModuleConnected,
                                              bool bButtonModuleIgnore=false)
        {
            //in case button module is connected return button module image
            if ((0 != IsRimButtonModuleConnected) && (!bButtonModuleIgnore))
            {
                // A connected button module takes precedence over the rim type unless
                // bButtonModuleIgnore is set. Any non-zero byte counts as connected.
                return "Image/DEVICE_RIM/PBME.jpg";
            }

            if (FS_WHEEL_SWTYPE.CSWRFORM == RimType)
            {
                return "Image/DEVICE_RIM/CSWRFORMBLACK.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSWRPORSCHE == RimType)
            {
                return "Image/DEVICE_RIM/CSWRPORSCHE.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSWRBMW == RimType)
            {
                return "Image/DEVICE_RIM/CSWRBMW.jpg";
            }
            // CSWRUHX and CSWRUH share one picture.
            if ((FS_WHEEL_SWTYPE.CSWRUHX == RimType) ||
                (FS_WHEEL_SWTYPE.CSWRUH == RimType))
            {
                return "Image/DEVICE_RIM/CSWRUH.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSLRP1X == RimType)
            {
                return "Image/DEVICE_RIM/CSLRP1X_ALCANTARA.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSLRP1PS4 == RimType)
            {
                return "Image/DEVICE_RIM/CSLRP1PS4.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSLRMCL == RimType)
            {
                return "Image/DEVICE_RIM/CSLRMCL.jpg";
            }
            // CSLRMCLV1_1 is shown with the CSLRMCL_V2 picture.
            if (FS_WHEEL_SWTYPE.CSLRMCLV1_1 == RimType)
            {
                return "Image/DEVICE_RIM/CSLRMCL_V2.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSWRFORMV2 == RimType)
            {
                return "Image/DEVICE_RIM/CSWRFORMV2_CAD.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSLRWRC == RimType)
            {
                return "Image/DEVICE_RIM/CSLRWRC.jpg";
            }
            if (FS_WHEEL_SWTYPE.PHUB == RimType)
            {
                return "Image/DEVICE_RIM/PRH.jpg";
            }       
            if (FS_WHEEL_SWTYPE.CSLRUH == RimType)
            {
                return "Image/DEVICE_RIM/SW2.jpg";
            }
            if (FS_WHEEL_SWTYPE.DDRGT == RimType)
            {
                return "Image/DEVICE_RIM/SW1.jpg";
            }

            // Unlisted rim types, including UNKNOWN, get the blank picture.
            return "Image/DEVICE_RIM/BLANK.jpg";
        }

        /// <summary>
        /// returns rim button module pciture
        /// </summary>
        /// <param name="IsRimButtonModuleConnected"></param>
        /// <returns></returns>
        static public string PicWheelRimModuleGet(byte IsRimButtonModuleConnected)
        {
            if (0 != IsRimButtonModuleConnected)
            {
                return "Image/DEVICE_RIM/PBME.jpg";
            }
            return "Image/DEVICE_RIM/PBME_BLANK.jpg";
        }

        /// <summary>
        /// returns the picture of the connected pedals
        /// </summary>
        /// <param name="IsDevicePedalsViaUsbFound"></param>
        /// <param name="WheelBasePedalsType"></param>
        /// <param name="UsbPedalsType"></param>
        /// <returns></returns>
        static public string PicPedalsGet(bool IsDevicePedalsViaUsbFound,
                                          uint WheelBasePedalsType,
                                          uint UsbPedalsType)
        {
            string strRet;
            uint nPedalsType = FS_PEDALSTYPE.ANALOG;
            if (false == IsDevicePedalsViaUsbFound)
            {
                nPedalsType = WheelBasePedalsType;
            }
            else
            {
                nPedalsType = UsbPedalsType;
            }
           
            // ANALOG and any unlisted pedal type both map to the blank picture.
            if (FS_PEDALSTYPE.ANALOG == nPedalsType)
            {
                strRet = "Image/DEVICE_PEDALS/BLANK.jpg";
            }
            else if (FS_PEDALSTYPE.CSPV3 == nPedalsType)
            {
                strRet = "Image/DEVICE_PEDALS/CSPV3.jpg";
            }
            else if (FS_PEDALSTYPE.CSLEPLC == nPedalsType)
            {
                strRet = "Image/DEVICE_PEDALS/CSLEPLC.jpg";
            }
            else if (FS_PEDALSTYPE.CSLPLCK == nPedalsType)
            {
                strRet = "Image/DEVICE_PEDALS/CSLPLCK.jpg";
            }
            else if (FS_PEDALSTYPE.CSLEP == nPedalsType)
            {
                strRet = "Image/DEVICE_PEDALS/CSLEP.jpg";
            }
            else
            {
                strRet = "Image/DEVICE_PEDALS/BLANK.jpg";
            }
            return strRet;
        }

      
        /// <summary>
        /// returns static resource image path for printing wqr
        /// </summary>
        /// <returns></returns>
        static public string PicWQRGet(uint WheelType)
        {
            // Only bases the adapter reports as direct drive show the quick-release picture. All
            // others get the blank one.
            if (false != JalnerioSdkLibAdapter.FSUtilIsWheelBaseDirectDrive(WheelType))
            {
                return "Image/DEVICE_OTHERS/OTHERS_WQR.jpg";
            }
            return "Image/DEVICE_OTHERS/OTHERS_WQR_BLANK.jpg";
        }

        /// <summary>
        /// return picture for an xbox attached steering wheel
        /// These are always wheel rims
        /// </summary>
        /// <param name="XboModeSwType"></param>
        /// <returns></returns>
        static public string PicXboxToPcWheelRimGet(uint XboModeSwType)
        {
            // CSLRMCL and CSLRMCLV1_1 share one tip picture. Unlisted types fall back to the
            // CSWRUHX picture, the same one CSWRUHX gets.
            if ((FS_WHEEL_SWTYPE.CSLRMCL == XboModeSwType) ||
                (FS_WHEEL_SWTYPE.CSLRMCLV1_1 == XboModeSwType))
            {
                return "Image/XBO_TO_PC/TIP_RMCL_XBO.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSLRP1X == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RP1X_XBO.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSWRUHX == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RUHX_XBO.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSLRWRC == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RWRC_XBO.jpg";
            }
            if (FS_WHEEL_SWTYPE.CSWRFORMV2 == XboModeSwType)
            {
                return "Image/XBO_TO_PC/TIP_RFORMV2_XBO.jpg";
            }
            //default CSWRUHX is selected
            return "Image/XBO_TO_PC/TIP_RUHX_XBO.jpg";
        }

        /// <summary>
        /// return picture for an ps4 attached wheel base
        /// </summary>
        /// <returns></returns>
        static public string PicPs4ToPcWheelRimGet(uint WheelType)
        {
            // Every branch, including the fallback, returns the same CSL tip picture, so the
            // result does not depend on WheelType.
            if (FS_WHEEL_TYPE.CSLEPS4 == WheelType)
            {
                return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
            }
            if (FS_WHEEL_TYPE.DD10 == WheelType)
            {
                return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
            }
            if (FS_WHEEL_TYPE.DD_GT == WheelType)
            {
                return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
            }
            return "Image/PS4_TO_PC/TIP_PS4_TO_PC_MODE_CSL.jpg";
        }

        /// <summary>
        /// returns the shifter calibration picture
        /// this is shared for ShowMessageContinuous and ShowProgress
        /// </summary>
        /// <param name="gear">gear==-1 finished 0==next etc.</param>
        /// <returns></returns>
        static public string PicShifterCalGet(int gear)
        {
            //next initial position neutral
            if (-1 == gear)
            {
                // The sequence is -1 neutral, 0 reverse, then 1 to 7. Any other value, e.g. 8 or
                // -2, falls through to the finished picture.
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_N.jpg";
            }
            //gear 0 means RM
            if (0 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_R.jpg";
            }
            //gear 1 all the way to 7
            if (1 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_1.jpg";
            }
            if (2 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_2.jpg";
            }
            if (3 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_3.jpg";
            }
            if (4 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_4.jpg";
            }
            if (5 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_5.jpg";
            }
            if (6 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_6.jpg";
            }
            if (7 == gear)
            {
                return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_7.jpg";
            }
            //finished with gear calculation
            return "Image/SHIFTER_CAL/TIP_SHIFTER_CAL_FINISHED.jpg";
        }
    }
}
