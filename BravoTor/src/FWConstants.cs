/*
 * Holds the fixed names and numbers the program shares: the resource folder and file names for the
 * default profile and its schema, the element and attribute names for profile XML, USB hardware ID
 * strings and numeric IDs for wheel models, button counts per model, key-mapping and
 * device-control codes, registry value names, and the highlight colors for profile views.
 * Everything is static, so no instance is ever created. Most members are compile-time constants,
 * while the control codes and colors are static fields that are set when the class is first used.
 */
using System;
using System.Linq;
using System.Drawing;

namespace BravoTor
{
    public static class FWConstants
    {
        public const String RESOURCE_DIR_TXT = @"FWProfiler.XML"; //directory under current directory
        public const String DEFAULT_PROFILE_XML_FILENAME_TXT = @"DefaultProfile.xml";
        public const String DEFAULT_PROFILE_SCHEMA_TXT = @"DefaultProfile.xsd";

        // xml strings; must match the DefaultProfile.xsd file exactly.
        public const string XMNLS = "http://www.jalnerio.com";

        /// <summary>
        /// XML names are case-sensitive. A change here must also be made in the schema and in
        /// existing profile files, or they will no longer match.
        /// </summary>
        public const string XML_ELEMENT_GAMEPROFILE_TXT = "GameProfile";
        public const string XML_ELEMENT_PROFILE_TXT = "Profile";
        public const string XML_ELEMENT_NAME_TXT = "Name";
        public const string XML_ELEMENT_TARGET_TXT = "Target";
        public const string XML_ELEMENT_PATH_TXT = "Path";
        public const string XML_ELEMENT_SETTINGS_TXT = "Settings";
        public const string XML_ELEMENT_FORCEFEEDBACK_TXT = "ForceFeedback";
        public const string XML_ELEMENT_ASSIGNMENTS_TXT = "Assignments";
        public const string XML_ELEMENT_DEVCONFIG_TXT = "DeviceConfig";
        public const string XML_ELEMENT_MACROS_TXT = "Macros";
        public const string XML_ELEMENT_COMMAND_TXT = "Command";
        public const string XML_ELEMENT_EVENT_TXT = "Event";


        //XML ATTRIBUES
        public const string XML_ATTRIBUTE_MODEL_TXT = "WheelModel";
        public const string XML_ATTRIBUTE_BUTTONID_TXT = "ButtonId";
        public const string XML_ATTRIBUTE_REFID_TXT = "RefId";
        public const string XML_ATTRIBUTE_CMDTYPE_TXT = "CommandType";
        public const string XML_ATTRIBUTE_KEYVAL_TXT = "KeyValue";
        public const string XML_ATTRIBUTE_KEYUP_TXT = "KeyUp";
        /// <summary>
        /// The text "Name" appears both here and as XML_ELEMENT_NAME_TXT. The two constants mark
        /// different positions in the document, an attribute versus an element.
        /// </summary>
        public const string XML_ATTRIBUTE_NAME_TXT = "Name";
        public const string XML_ATTRIBUTE_WHEELTYPE_TXT = "WheelType";
        public const string XML_ATTRIBUTE_RIMTYPE_TXT = "RimType";
        public const string XML_ATTRIBUTE_AUTHOR_TXT = "Author";
        public const string XML_ATTRIBUTE_REVISION_TXT = "Revision";
        public const string XML_ATTRIBUTE_GUID_TXT = "GUID";
        public const string XML_ATTRIBUTE_ICONINDEX_TXT = "IconIndex";
        public const string XML_ATTRIBUTE_ENABLE_TXT = "Enable";
        public const string XML_ATTRIBUTE_OVERALL_TXT = "Overall";
        public const string XML_ATTRIBUTE_DAMPER_TXT = "Damper";
        public const string XML_ATTRIBUTE_SPRING_TXT = "Spring";
        public const string XML_ATTRIBUTE_CONSTANT_TXT = "Constant";
        public const string XML_ATTRIBUTE_ALLOW_TXT = "Allow";

        #region FFB Settings
        /// <summary>
        /// This equals the cap of 100 that the FW_SETTINGS_FFB strength setters clamp to, so a
        /// default strength is the largest value allowed.
        /// </summary>
        public const int SETTINGS_DEFAULT_FFB_STRENGTH = 100;

        #endregion


        #region Hardware ID

        /// <summary>
        /// These strings follow the Windows hardware ID form of a hex vendor ID and product ID. All
        /// six share one vendor ID and differ only in the product ID.
        /// </summary>
        public const string WHEEL_CSW_HW_ID = "VID_0EB7&PID_038E";
        public const string WHEEL_CSR_HW_ID = "VID_0EB7&PID_0011";
        public const string WHEEL_PWX_HW_ID = "VID_0EB7&PID_0197";
        public const string WHEEL_CSP_HW_ID = "VID_0EB7&PID_1839";
        public const string CSUSB_GS_HW_ID = "VID_0EB7&PID_1A92";
        public const string CSUSB_HB_HW_ID = "VID_0EB7&PID_1A93";

        public const int WHEEL_CSR_VID_PID = 1117879;
        public const int WHEEL_CSW_VID_PID = 59641527;
        public const int WHEEL_PW_VID_PID = 26676919;
        public const int WHEEL_CSP_VID_PID = 406392503;

        #endregion

        #region HidCode
        // max number of buttons on single firmware device
        public const ushort MAX_BUTTON = 128;

        /// <summary>
        /// These are button counts per wheel or rim model. Each one is below MAX_BUTTON (128), so
        /// an array sized by MAX_BUTTON can hold any of them.
        /// </summary>
        public const ushort MAX_BUTTONSPW = 12;
        public const ushort MAX_BUTTONSCSR_OLD = 14;
        public const ushort MAX_BUTTONSCSR = 13;
        public const ushort MAX_BUTTONSCSRE = 13;
        public const ushort MAX_BUTTONSCSREADVANCERIM = 15;
        public const ushort MAX_BUTTONSCSW = 15;

        /// <summary>
        /// These are the uMapType values of the Win32 MapVirtualKey function. They choose between
        /// virtual-key, scan-code and character translations.
        /// </summary>
        public const uint MAPVK_VK_TO_VSC = 0x00;
        public const uint MAPVK_VSC_TO_VK = 0x01;
        public const uint MAPVK_VK_TO_CHAR = 0x02;
        public const uint MAPVK_VSC_TO_VK_EX = 0x03;
        public const uint MAPVK_VK_TO_VSC_EX = 0x04;
        
        // Given from the CSW driver IOCTL.h file
        public const uint IOCTL_INDEX = 0x800;
        /// <summary>
        /// These are static fields rather than const because their values come from a method call,
        /// which runs when the class is first initialized. They can also be reassigned at run time.
        /// </summary>
        public static uint IOCTL_SIOCTL_METHOD_BUFFERED = FWUtil.CTL_CODE(40000, 0x902, (uint)0, (uint)0); 

        /// <summary>
        /// The function codes are offsets from IOCTL_INDEX, cast to ushort for the call: 0x800 + 10
        /// = 0x80A here and 0x800 + 11 = 0x80B on the next line.
        /// </summary>
        public static uint IOCTL_FW_FILTER_USB_REGISTRY_HARDWARE_KEYNAME_GET = FWUtil.CTL_CODE(34, (ushort)(IOCTL_INDEX + 10), (uint)0, (uint)1); 
        public static uint IOCTL_FW_FILTER_USB_REGISTRY_SETTINGS_RELOAD = FWUtil.CTL_CODE(34, (ushort)(IOCTL_INDEX + 11), (uint)0, (uint)1);

       

        #endregion

        #region Registry 
        /// <summary>
        /// This is the native registry path form for the local-machine hive, not the
        /// HKEY_LOCAL_MACHINE name used by the managed registry API.
        /// </summary>
        public const string REG_KEY_LOCAL_MACHINE = @"\REGISTRY\MACHINE\";

        /// <summary>
        /// Registry value names ignore case, but their spelling must still match the values already
        /// stored.
        /// </summary>
        public const string REG_VALUE_WHEEL_TYPE = "WheelType";
        public const string REG_VALUE_RIM_TYPE = "RimType";
        public const string REG_VALUE_DAMPER_STRENGTH = "DampeningStrength";
        public const string REG_VALUE_OVERALL_STRENGTH = "OverallStrength";
        public const string REG_VALUE_SPRING_STRENGTH = "SpringStrength";
        public const string REG_VALUE_CONSTANT_STRENGTH = "ConstantStrength";
        public const string REG_VALUE_ENABLE_FFB = "EnableFFB";
        public const string REG_VALUE_ALLOW_GAMES = "AllowGamesToModifyFFB";

        public const string REG_VALUE_WHEEL_ROTATION = "WheelRotation";
        #endregion

        #region FWProfile
        // Colors
         public static Color ColorFocused = Color.Chartreuse;
        /// <summary>
        /// These colors are public static and not readonly, so any code can change them for the
        /// whole process.
        /// </summary>
        public static Color ColorUnfocused = Color.Snow; 
        #endregion
    }
}
