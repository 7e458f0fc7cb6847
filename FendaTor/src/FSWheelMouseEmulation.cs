/*
 * Lets the inputs of a steering wheel drive the mouse. It offers bindable lists of the wheel
 * inputs that can act as hotkey, left, right or middle click, X and Y axis and scroll wheel. It
 * reads the stored mouse settings from the device through the SDK and writes each change back. The
 * constructor first fills the choice lists for the given wheel type, then reads the device record:
 * an all-zero record gets defaults, otherwise the app's saved copy is reconciled once per wheel
 * type and then shown. UI commands run the Private*Changed handlers, which map the chosen name
 * back to a list entry, update the cached record in m_MouseSettings and send it to the device only
 * when it changed. Each call to PrivateMouseSettingsSet that passes its wheel-type check also
 * saves the record as a space-separated byte string in the user settings, which is what the
 * reconcile step later reads back.
 */
namespace FendaTor
{
    using WelmeniaJalnerioSdkDll;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using static WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter;

    /// <summary>
    /// View model bound by the UI. All device traffic goes through the handle passed to the
    /// constructor, and all edits go through the single cached settings record.
    /// </summary>
    public class FSWheelMouseEmulation : INotifyPropertyChanged
    {
        public event FSMouseEmulationDelegateUpdateGui updateGuiMouse;
        /// <summary>
        /// Reassigned by FillButtons, FillAxis and FillWheel in turn. After the constructor runs,
        /// it refers to the same collection as WheelAxis.
        /// </summary>
        public ObservableCollection<InputModel> Input { get; set; }
        /// <summary>
        /// Each choice list is paired with a Selected object. The handlers and
        /// PrivateMouseSettingsLoad mutate that object in place instead of replacing it, so its
        /// setter only fires when the UI assigns a new item.
        /// </summary>
        private ObservableCollection<InputModel> m_Hotkey = new ObservableCollection<InputModel>();
        private InputModel m_SelectedHotkey = new InputModel();
        private ObservableCollection<InputModel> m_LeftClick = new ObservableCollection<InputModel>();
        private InputModel m_SelectedLeftClick = new InputModel();
        private ObservableCollection<InputModel> m_RightClick = new ObservableCollection<InputModel>();
        private InputModel m_SelectedRightClick = new InputModel();
        private ObservableCollection<InputModel> m_MiddleClick = new ObservableCollection<InputModel>();
        private InputModel m_SelectedMiddleClick = new InputModel();
        private ObservableCollection<InputModel> m_XAxis = new ObservableCollection<InputModel>();
        private InputModel m_SelectedXAxis = new InputModel();
        private ObservableCollection<InputModel> m_YAxis = new ObservableCollection<InputModel>();
        private InputModel m_SelectedYAxis = new InputModel();
        private ObservableCollection<InputModel> m_WheelAxis = new ObservableCollection<InputModel>();
        private InputModel m_SelectedWheelAxis = new InputModel();
        /// <summary>
        /// Written directly by PrivateEmulateMouseToggle, which bypasses the
        /// IsMouseEmulationEnabled setter and so raises no PropertyChanged for that change.
        /// </summary>
        private bool m_IsMouseEmulationEnabled;
        private bool m_IsHotkeyEnabled;
        private int m_MouseSpeed;

        /// <summary>
        /// Replaced in the constructor by the caller's value before any list is filled. When true,
        /// every report byte index except the 0xFF "none" marker is shifted up by one.
        /// </summary>
        private bool m_HasWheelBaseMultipleTopLevelCollection = true;

        /// <summary>
        /// Native wheel handle, passed unchanged to every FSWheelMouseSettingsGet and
        /// FSWheelMouseSettingsSet call.
        /// </summary>
        IntPtr m_pCmdWheel;
        /// <summary>
        /// Cached copy of the device mouse record. Every handler edits this struct, and
        /// PrivateMouseSettingsSet marshals the whole struct back to the device, so fields not
        /// touched by a handler are resent with their cached values.
        /// </summary>
        FS_REG_MOUSE_SETTINGS m_MouseSettings;
        /// <summary>
        /// Selects the button table in FillButtons, the default hotkey in PrivateSetDefault and the
        /// user-settings slot used by the app-data methods.
        /// </summary>
        uint m_SteeringWheelType;
        /// <summary>
        /// Only consulted for the PBME module type, which picks its own button table, default
        /// hotkey and, together with the PHUB wheel type, its own settings slot.
        /// </summary>
        uint m_SteeringWheelModuleType;

        /// <summary>
        /// The wheel type and top-level-collection flag must be stored before the Fill calls below,
        /// because those calls read the fields to build the byte indices.
        /// </summary>
        public FSWheelMouseEmulation(IntPtr pCmdWheel, uint SteeringWheelType, uint SteeringWheelModuleType, bool HasWheelBaseMultipleTopLevelCollection)
        {
            m_pCmdWheel = pCmdWheel;
            m_SteeringWheelType = SteeringWheelType;
            m_SteeringWheelModuleType = SteeringWheelModuleType;
            m_HasWheelBaseMultipleTopLevelCollection = HasWheelBaseMultipleTopLevelCollection;
            // Each relay ignores its parameter and calls the matching private handler.
            CmdEmulateMouseToggle = new FSUiCommandRelay(
                                   (param) => PrivateEmulateMouseToggle());
            CmdHotkeyChanged = new FSUiCommandRelay(
                                   (param) => PrivateHotkeyChanged());
            CmdLeftClickChanged = new FSUiCommandRelay(
                                   (param) => PrivateLeftCLickChanged());
            CmdRightClickChanged = new FSUiCommandRelay(
                                   (param) => PrivateRightClickChanged());
            CmdMiddleClickChanged = new FSUiCommandRelay(
                                   (param) => PrivateMiddleClickChanged());
            CmdXAxisChanged = new FSUiCommandRelay(
                                   (param) => PrivateXAxisChanged());
            CmdYAxisChanged = new FSUiCommandRelay(
                                   (param) => PrivateYAxisChanged());
            CmdMiddleAxisChanged = new FSUiCommandRelay(
                                   (param) => PrivateMiddleAxisChanged());
            CmdMouseSpeedChanged = new FSUiCommandRelay(
                                   (param) => PrivateSetMouseSpeed());
            CmdSetDefault = new FSUiCommandRelay(
                                   (param) => PrivateSetDefault());

            // The lists are built before the settings are read, because PrivateMouseSettingsLoad
            // indexes into them. An unrecognised wheel type leaves the button lists empty, which
            // makes the load and the button handlers return early.
            this.Hotkey = FillButtons();
            this.LeftClick = FillButtons();
            this.RightClick = FillButtons();
            this.MiddleClick = FillButtons();
            this.XAxis = FillAxis();
            this.YAxis = FillAxis();
            this.WheelAxis = FillWheel();

            // If the device read fails, nothing is loaded or written. The lists stay filled, but
            // the Selected objects keep their freshly constructed values.
            if (true == PrivateMouseSettingsGet(ref m_MouseSettings))
            {
                // An all-zero record is treated as never configured. PrivateSetDefault then writes
                // defaults to the device and loads them into the UI.
                if (HasNoDefaultValues(m_MouseSettings))
                {
                    PrivateSetDefault();
                }
                else
                {
                    // The reconcile step must run before the load so that the UI shows the
                    // reconciled record rather than the raw device record.
                    MouseSettingSyncOnFreshInstall();
                    PrivateMouseSettingsLoad();
                }
            }
        }

        /// <summary>
        /// Finds the list entry for a stored button. The byte index must be equal and the stored
        /// value must share at least one bit with the entry's mask. The first such entry wins.
        /// Example: BufIndex 4 with value 0x20, multiple collections on, matches "Joy-Btn" (3+1,
        /// 0x20).
        /// </summary>
        private int MouseButtonComboBoxIndexGet(
            ObservableCollection<InputModel> pButtonDescArray, FS_MOUSE_BTN ButtonValue)
        {
            for (int i = 0, e = pButtonDescArray.Count; i < e; ++i)
            {
                // The "--- None ---" entry has value 0, so the AND is never positive for it. It is
                // only reached through the fallback below.
                if ((pButtonDescArray[i].BufIndex == ButtonValue.BufIndex) &&
                    (pButtonDescArray[i].Value & ButtonValue.Value) > 0)
                {
                    return i;
                }
            }
            // No match falls back to index 0, which is "--- None ---" in every non-empty list
            // built here. An empty list would make the callers' indexing throw, which is why they
            // check Count first.
            return 0;
        }
        /// <summary>
        /// Looks up an entry by its display name, using an exact, case-sensitive string comparison.
        /// An unknown name falls back to index 0, the "none" entry.
        /// </summary>
        private int MouseButtonComboBoxIndexGet(
            ObservableCollection<InputModel> pButtonDescArray, string ButtonName)
        {
            for (int i = 0, e = pButtonDescArray.Count; i < e; ++i)
            {
                if (string.Equals(ButtonName, pButtonDescArray[i].Button))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Axis entries are matched on byte index alone. A stored 0xFF maps to "--- None ---", and
        /// so does any index not in the list.
        /// </summary>
        private int MouseAxisComboBoxIndexGet(
            ObservableCollection<InputModel> pAxisDescArray, int AxisIndex)
        {
            for (int i = 0, e = pAxisDescArray.Count; i < e; ++i)
            {
                if (pAxisDescArray[i].BufIndex == AxisIndex)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Name-based axis lookup, used when the UI selection changes. Falls back to index 0.
        /// </summary>
        private int MouseAxisComboBoxIndexGet(
            ObservableCollection<InputModel> pAxisDescArray, string AxisName)
        {
            for (int i = 0, e = pAxisDescArray.Count; i < e; ++i)
            {
                if (string.Equals(AxisName, pAxisDescArray[i].Button))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same index lookup as the axis version, applied to the scroll-wheel list.
        /// </summary>
        private int MouseWheelComboBoxIndexGet(
            ObservableCollection<InputModel> pRotaryEncoderDescArray, int RotaryEncoderIndex)
        {
            for (int i = 0, e = pRotaryEncoderDescArray.Count; i < e; ++i)
            {
                if (pRotaryEncoderDescArray[i].BufIndex == RotaryEncoderIndex)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Name-based scroll-wheel lookup, with the same index-0 fallback.
        /// </summary>
        private int MouseWheelComboBoxIndexGet(
            ObservableCollection<InputModel> pRotaryEncoderDescArray, string RotaryEncoderName)
        {
            for (int i = 0, e = pRotaryEncoderDescArray.Count; i < e; ++i)
            {
                if (string.Equals(RotaryEncoderName, pRotaryEncoderDescArray[i].Button))
                {
                    return i;
                }
            }
            return 0;
        }



        /// <summary>
        /// Builds a fresh button list for the current wheel type. Each entry pairs a display name
        /// with the report byte index and the bit mask that the device record stores for that
        /// input. Types matching no branch get an empty list.
        /// </summary>
        private ObservableCollection<InputModel> FillButtons()
        {
            Input = new ObservableCollection<InputModel>();

            // Offset added to each real byte index. Example: "Button 1" with base index 1 becomes
            // 2 when the wheel base has multiple top-level collections, and stays 1 otherwise.
            int HasMultipleTopLevelCollection = m_HasWheelBaseMultipleTopLevelCollection ? 1 : 0;
            if ((FS_WHEEL_SWTYPE.CSWRBMW == m_SteeringWheelType) || (FS_WHEEL_SWTYPE.CSSWBMWV2 == m_SteeringWheelType))
            {
                // The "none" entry is always first and keeps 0xFF without the offset. The index-0
                // fallbacks in the lookup methods rely on this position.
                Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF, Value = 0x00 });   // 0xFF=255             
                Input.Add(new InputModel() { Button = "Button 1", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x08 });
                Input.Add(new InputModel() { Button = "Button 2", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x04 });
                Input.Add(new InputModel() { Button = "Button 3", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Button 4", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 5", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 6", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 7", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 8", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 9", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Button 10", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 11", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Joy-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "DPad-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Paddle-Left", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Paddle-Right", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x01 });
            }
            else if ((FS_WHEEL_SWTYPE.CSWRFORM == m_SteeringWheelType) || (FS_WHEEL_SWTYPE.CSSWF1ESV2 == m_SteeringWheelType))
            {
                Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF, Value = 0x00 });   // 0xFF=255             
                Input.Add(new InputModel() { Button = "Button 1", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x08 });
                Input.Add(new InputModel() { Button = "Button 2", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 3", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x04 });
                Input.Add(new InputModel() { Button = "Button 4", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 5", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 6", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 7", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 8", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Button 9", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Button 10", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 11", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Joy-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "DPad-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Paddle-Left", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Paddle-Right", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x01 });
            }
            else if ((FS_WHEEL_SWTYPE.CSWRPORSCHE == m_SteeringWheelType) || (FS_WHEEL_SWTYPE.CSSWRS == m_SteeringWheelType))
            {
                Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF, Value = 0x00 });   // 0xFF=255             
                Input.Add(new InputModel() { Button = "Button 1", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x08 });
                Input.Add(new InputModel() { Button = "Button 2", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x04 });
                Input.Add(new InputModel() { Button = "Button 3", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 4", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 5", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 6", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 7", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Button 8", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 9", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 10", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Button 11", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Joy-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "DPad-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Paddle-Left", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Paddle-Right", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x01 });
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORMV2 == m_SteeringWheelType)
            {
                Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF, Value = 0x00 });   // 0xFF=255             
                Input.Add(new InputModel() { Button = "Button 1", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x04 });
                Input.Add(new InputModel() { Button = "Button 2", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 3", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x08 });
                Input.Add(new InputModel() { Button = "Button 4", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 5", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 6", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 7", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 8", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 9", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Button 10", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Button 11", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Joy-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "DPad-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Paddle-Left", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Paddle-Right", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x01 });
            }
            else if (FS_WHEEL_SW_MODULETYPE.PBME == m_SteeringWheelModuleType)
            {
                // This branch tests only the module type, so it is reached for any wheel type not
                // matched above whose module is PBME.
                Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF, Value = 0x00 });   // 0xFF=255             
                Input.Add(new InputModel() { Button = "Button 1", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x08 });
                Input.Add(new InputModel() { Button = "Button 2", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 3", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 4", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x80 });
                Input.Add(new InputModel() { Button = "Button 5", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x04 });
                Input.Add(new InputModel() { Button = "Button 6", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 7", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x40 });
                Input.Add(new InputModel() { Button = "Button 8", BufIndex = (byte)(0 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Button 9", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Button 10", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "Button 11", BufIndex = (byte)(0xFF + HasMultipleTopLevelCollection), Value = 0x00 });  // 0xFF=255             
                Input.Add(new InputModel() { Button = "Joy-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x20 });
                Input.Add(new InputModel() { Button = "DPad-Btn", BufIndex = (byte)(3 + HasMultipleTopLevelCollection), Value = 0x10 });
                Input.Add(new InputModel() { Button = "Paddle-Left", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x02 });
                Input.Add(new InputModel() { Button = "Paddle-Right", BufIndex = (byte)(1 + HasMultipleTopLevelCollection), Value = 0x01 });
            }

            // The returned collection is also left in Input. Each call builds a new instance, so
            // the lists assigned in the constructor never share a collection.
            return Input;
        }

        /// <summary>
        /// Joystick axes sit at base bytes 24 and 25. For example, with multiple collections these
        /// become 25 and 26, which is what PrivateSetDefault stores for X and Y.
        /// </summary>
        private ObservableCollection<InputModel> FillAxis()
        {
            Input = new ObservableCollection<InputModel>();
            int HasMultipleTopLevelCollection = m_HasWheelBaseMultipleTopLevelCollection ? 1 : 0;

            Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF }); // 0xFF = 255
            Input.Add(new InputModel() { Button = "Joystick X", BufIndex = (byte)(24 + HasMultipleTopLevelCollection) });
            Input.Add(new InputModel() { Button = "Joystick Y", BufIndex = (byte)(25 + HasMultipleTopLevelCollection) });


            return Input;
        }

        /// <summary>
        /// Single real choice: the rotary encoder at base byte 27, or 28 with the offset.
        /// PrivateSetDefault stores 0xFF here, so the default scroll source is "none".
        /// </summary>
        private ObservableCollection<InputModel> FillWheel()
        {
            Input = new ObservableCollection<InputModel>();
            int HasMultipleTopLevelCollection = m_HasWheelBaseMultipleTopLevelCollection ? 1 : 0;

            Input.Add(new InputModel() { Button = "--- None ---", BufIndex = 0xFF });    // 0xFF = 255             
            Input.Add(new InputModel() { Button = "Rotary Encoder", BufIndex = (byte)(27 + HasMultipleTopLevelCollection) });

            return Input;
        }

        /// <summary>
        /// Replacing the list raises PropertyChanged with the explicit property name, so bound
        /// controls reload their items.
        /// </summary>
        public ObservableCollection<InputModel> Hotkey
        {
            get { return this.m_Hotkey; }
            set
            {
                this.m_Hotkey = value;
                NotifyPropertyChanged("Hotkey");
            }
        }

        /// <summary>
        /// Bound to the hotkey selection. PrivateHotkeyChanged reads its Button name and then
        /// overwrites its fields in place.
        /// </summary>
        public InputModel SelectedHotkey
        {
            get { return this.m_SelectedHotkey; }
            set
            {
                this.m_SelectedHotkey = value;
                NotifyPropertyChanged("SelectedHotkey");
            }
        }

        /// <summary>
        /// Shown as the emulation state. PrivateMouseSettingsLoad sets it to true for any non-zero
        /// CPLEnabled.
        /// </summary>
        public bool IsMouseEmulationEnabled
        {
            get { return this.m_IsMouseEmulationEnabled; }
            set
            {
                this.m_IsMouseEmulationEnabled = value;
                NotifyPropertyChanged("IsMouseEmulationEnabled");
            }
        }

        /// <summary>
        /// True only when PrivateMouseSettingsLoad sees both CPLEnabled and HotkeyEnabled equal to
        /// 1, or when HotKeyStateUpdate sees both non-zero.
        /// </summary>
        public bool IsHotkeyEnabled
        {
            get { return this.m_IsHotkeyEnabled; }
            set
            {
                this.m_IsHotkeyEnabled = value;
                NotifyPropertyChanged("IsHotkeyEnabled");
            }
        }

        public ObservableCollection<InputModel> LeftClick
        {
            get { return this.m_LeftClick; }
            set
            {
                this.m_LeftClick = value;
                NotifyPropertyChanged("LeftClick");
            }
        }

        public InputModel SelectedLeftClick
        {
            get { return this.m_SelectedLeftClick; }
            set
            {
                this.m_SelectedLeftClick = value;
                NotifyPropertyChanged("SelectedLeftClick");
            }
        }

        public ObservableCollection<InputModel> RightClick
        {
            get { return this.m_RightClick; }
            set
            {
                this.m_RightClick = value;
                NotifyPropertyChanged("RightClick");
            }
        }

        public InputModel SelectedRightClick
        {
            get { return this.m_SelectedRightClick; }
            set
            {
                this.m_SelectedRightClick = value;
                NotifyPropertyChanged("SelectedRightClick");
            }
        }

        public ObservableCollection<InputModel> MiddleClick
        {
            get { return this.m_MiddleClick; }
            set
            {
                this.m_MiddleClick = value;
                NotifyPropertyChanged("MiddleClick");
            }
        }

        public InputModel SelectedMiddleClick
        {
            get { return this.m_SelectedMiddleClick; }
            set
            {
                this.m_SelectedMiddleClick = value;
                NotifyPropertyChanged("SelectedMiddleClick");
            }
        }

        public ObservableCollection<InputModel> XAxis
        {
            get { return this.m_XAxis; }
            set
            {
                this.m_XAxis = value;
                NotifyPropertyChanged("XAxis");
            }
        }

        public InputModel SelectedXAxis
        {
            get { return this.m_SelectedXAxis; }
            set
            {
                this.m_SelectedXAxis = value;
                NotifyPropertyChanged("SelectedXAxis");
            }
        }

        public ObservableCollection<InputModel> YAxis
        {
            get { return this.m_YAxis; }
            set
            {
                this.m_YAxis = value;
                NotifyPropertyChanged("YAxis");
            }
        }

        public InputModel SelectedYAxis
        {
            get { return this.m_SelectedYAxis; }
            set
            {
                this.m_SelectedYAxis = value;
                NotifyPropertyChanged("SelectedYAxis");
            }
        }

        public ObservableCollection<InputModel> WheelAxis
        {
            get { return this.m_WheelAxis; }
            set
            {
                this.m_WheelAxis = value;
                NotifyPropertyChanged("WheelAxis");
            }
        }

        public InputModel SelectedWheelAxis
        {
            get { return this.m_SelectedWheelAxis; }
            set
            {
                this.m_SelectedWheelAxis = value;
                NotifyPropertyChanged("SelectedWheelAxis");
            }
        }

        /// <summary>
        /// Bound to the speed control. PrivateSetMouseSpeed narrows it to a byte before sending it.
        /// </summary>
        public int MouseSpeed
        {
            get { return this.m_MouseSpeed; }
            set
            {
                this.m_MouseSpeed = value;
                NotifyPropertyChanged("MouseSpeed");
            }
        }

        System.Windows.Input.ICommand m_CmdEmulateMouse;
        public System.Windows.Input.ICommand CmdEmulateMouse
        {
            get
            {
                return m_CmdEmulateMouse;
            }
            set
            {
                m_CmdEmulateMouse = value;
            }
        }

        System.Windows.Input.ICommand m_CmdEmulateMouseToggle;
        /// <summary>
        /// Assigned in the constructor. Runs PrivateEmulateMouseToggle, which flips the cached
        /// enable byte rather than reading this object's bool.
        /// </summary>
        public System.Windows.Input.ICommand CmdEmulateMouseToggle
        {
            get
            {
                return m_CmdEmulateMouseToggle;
            }
            set
            {
                m_CmdEmulateMouseToggle = value;
            }
        }

        System.Windows.Input.ICommand m_CmdHotkeyChanged;
        public System.Windows.Input.ICommand CmdHotkeyChanged
        {
            get
            {
                return m_CmdHotkeyChanged;
            }
            set
            {
                m_CmdHotkeyChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdLeftClickChanged;
        public System.Windows.Input.ICommand CmdLeftClickChanged
        {
            get
            {
                return m_CmdLeftClickChanged;
            }
            set
            {
                m_CmdLeftClickChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdRightClickChanged;
        public System.Windows.Input.ICommand CmdRightClickChanged
        {
            get
            {
                return m_CmdRightClickChanged;
            }
            set
            {
                m_CmdRightClickChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdMiddleClickChanged;
        public System.Windows.Input.ICommand CmdMiddleClickChanged
        {
            get
            {
                return m_CmdMiddleClickChanged;
            }
            set
            {
                m_CmdMiddleClickChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdXAxisChanged;
        public System.Windows.Input.ICommand CmdXAxisChanged
        {
            get
            {
                return m_CmdXAxisChanged;
            }
            set
            {
                m_CmdXAxisChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdYAxisChanged;
        public System.Windows.Input.ICommand CmdYAxisChanged
        {
            get
            {
                return m_CmdYAxisChanged;
            }
            set
            {
                m_CmdYAxisChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdMiddleAxisChanged;
        public System.Windows.Input.ICommand CmdMiddleAxisChanged
        {
            get
            {
                return m_CmdMiddleAxisChanged;
            }
            set
            {
                m_CmdMiddleAxisChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdMouseSpeedChanged;
        public System.Windows.Input.ICommand CmdMouseSpeedChanged
        {
            get
            {
                return m_CmdMouseSpeedChanged;
            }
            set
            {
                m_CmdMouseSpeedChanged = value;
            }
        }

        System.Windows.Input.ICommand m_CmdSetDefault;
        public System.Windows.Input.ICommand CmdSetDefault
        {
            get
            {
                return m_CmdSetDefault;
            }
            set
            {
                m_CmdSetDefault = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property setters pass their names explicitly, so the CallerMemberName default is not
        /// used by the setters in this class.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Flips emulation based on the cached record, not the UI state. For example, CPLEnabled 0
        /// becomes 1 and is sent, while any non-zero value becomes 0.
        /// </summary>
        private void PrivateEmulateMouseToggle()
        {
            // The assignment goes to the backing field, so the bound checkbox is not notified by
            // this method.
            m_IsMouseEmulationEnabled = (0 == m_MouseSettings.CPLEnabled) ? true : false;
            m_MouseSettings.CPLEnabled = (byte)(m_IsMouseEmulationEnabled ? 1 : 0 );
            PrivateMouseSettingsSet();
        }

        /// <summary>
        /// Handles a hotkey selection change. It resolves the chosen name to a table entry, copies
        /// that entry into SelectedHotkey and writes to the device only if the byte index or mask
        /// differ from the cached record.
        /// </summary>
        private void PrivateHotkeyChanged()
        {
            // An empty list means the wheel type had no button table, and indexing below would
            // throw.
            if (Hotkey.Count == 0)
                return;

            // Changes are ignored unless the steering-wheel side panel is highlighted, and also
            // while the selection has no name, as with the freshly constructed InputModel.
            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedHotkey.Button)))
            {
                return;
            }

            // A name missing from the list resolves to index 0, so it is stored as "none" (0xFF,
            // 0x00).
            int iCboHighlighNewItem = MouseButtonComboBoxIndexGet(Hotkey, SelectedHotkey.Button);
            
            // PrivateMouseSettingsLoad restores only the Button name, so this step also fills
            // BufIndex and Value, which the comparison below needs.
            SelectedHotkey.BufIndex = Hotkey[iCboHighlighNewItem].BufIndex;
            SelectedHotkey.Button = Hotkey[iCboHighlighNewItem].Button;
            SelectedHotkey.Value = Hotkey[iCboHighlighNewItem].Value;

            // Skipping an unchanged selection avoids a device write and a user-settings save, for
            // example when the load step re-selects the same item.
            if ((m_MouseSettings.BtnHotkey.BufIndex != SelectedHotkey.BufIndex) ||
                (m_MouseSettings.BtnHotkey.Value != SelectedHotkey.Value))
            {
                m_MouseSettings.BtnHotkey.BufIndex = SelectedHotkey.BufIndex;
                m_MouseSettings.BtnHotkey.Value = SelectedHotkey.Value;                
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Same flow as the hotkey handler, applied to the left-click mapping stored in BtnLeft.
        /// </summary>
        private void PrivateLeftCLickChanged()
        {
            if (LeftClick.Count == 0)
                return;

            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedLeftClick.Button)))
            {
                return;
            }

            int iCboHighlighNewItem = MouseButtonComboBoxIndexGet(LeftClick, SelectedLeftClick.Button);

            SelectedLeftClick.BufIndex = LeftClick[iCboHighlighNewItem].BufIndex;
            SelectedLeftClick.Button = LeftClick[iCboHighlighNewItem].Button;
            SelectedLeftClick.Value = LeftClick[iCboHighlighNewItem].Value;

            if ((m_MouseSettings.BtnLeft.BufIndex != SelectedLeftClick.BufIndex) ||
                (m_MouseSettings.BtnLeft.Value != SelectedLeftClick.Value))
            {
                m_MouseSettings.BtnLeft.BufIndex = SelectedLeftClick.BufIndex;
                m_MouseSettings.BtnLeft.Value = SelectedLeftClick.Value;
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Same flow as the hotkey handler, applied to BtnRight.
        /// </summary>
        private void PrivateRightClickChanged()
        {
            if (RightClick.Count == 0)
                return;

            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedRightClick.Button)))
            {
                return;
            }

            int iCboHighlighNewItem = MouseButtonComboBoxIndexGet(RightClick, SelectedRightClick.Button);

            SelectedRightClick.BufIndex = RightClick[iCboHighlighNewItem].BufIndex;
            SelectedRightClick.Button = RightClick[iCboHighlighNewItem].Button;
            SelectedRightClick.Value = RightClick[iCboHighlighNewItem].Value;

            if ((m_MouseSettings.BtnRight.BufIndex != SelectedRightClick.BufIndex) ||
                (m_MouseSettings.BtnRight.Value != SelectedRightClick.Value))
            {
                m_MouseSettings.BtnRight.BufIndex = SelectedRightClick.BufIndex;
                m_MouseSettings.BtnRight.Value = SelectedRightClick.Value;
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Same flow as the hotkey handler, applied to BtnMiddle.
        /// </summary>
        private void PrivateMiddleClickChanged()
        {
            if (MiddleClick.Count == 0)
                return;

            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedMiddleClick.Button)))
            {
                return;
            }

            int iCboHighlighNewItem = MouseButtonComboBoxIndexGet(MiddleClick, SelectedMiddleClick.Button);

            SelectedMiddleClick.BufIndex = MiddleClick[iCboHighlighNewItem].BufIndex;
            SelectedMiddleClick.Button = MiddleClick[iCboHighlighNewItem].Button;
            SelectedMiddleClick.Value = MiddleClick[iCboHighlighNewItem].Value;

            if ((m_MouseSettings.BtnMiddle.BufIndex != SelectedMiddleClick.BufIndex) ||
                (m_MouseSettings.BtnMiddle.Value != SelectedMiddleClick.Value))
            {
                 m_MouseSettings.BtnMiddle.BufIndex = SelectedMiddleClick.BufIndex;
                m_MouseSettings.BtnMiddle.Value = SelectedMiddleClick.Value;
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Axis version of the handler flow. Only the byte index is kept in the record, so there is
        /// no mask to copy or compare.
        /// </summary>
        private void PrivateXAxisChanged()
        {
            if (XAxis.Count == 0)
                return;

            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedXAxis.Button)))
            {
                return;
            }

            int iCboHighlighNewItem = MouseAxisComboBoxIndexGet(XAxis, SelectedXAxis.Button);

            SelectedXAxis.BufIndex = XAxis[iCboHighlighNewItem].BufIndex;
            SelectedXAxis.Button = XAxis[iCboHighlighNewItem].Button;
            
            // Writes AxisX_BufIndex only when the index actually changed, which avoids a needless
            // device write.
            if (m_MouseSettings.AxisX_BufIndex != SelectedXAxis.BufIndex)
            {
                m_MouseSettings.AxisX_BufIndex = SelectedXAxis.BufIndex;
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Same flow as the X-axis handler, applied to AxisY_BufIndex.
        /// </summary>
        private void PrivateYAxisChanged()
        {
            if (YAxis.Count == 0)
                return;

            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedYAxis.Button)))
            {
                return;
            }

            int iCboHighlighNewItem = MouseAxisComboBoxIndexGet(YAxis, SelectedYAxis.Button);

            SelectedYAxis.BufIndex = YAxis[iCboHighlighNewItem].BufIndex;
            SelectedYAxis.Button = YAxis[iCboHighlighNewItem].Button;

            if (m_MouseSettings.AxisY_BufIndex != SelectedYAxis.BufIndex)
            {
                m_MouseSettings.AxisY_BufIndex = SelectedYAxis.BufIndex;
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Scroll-wheel handler, bound as CmdMiddleAxisChanged. It maps the chosen name to a byte
        /// index stored in Wheel_BufIndex.
        /// </summary>
        private void PrivateMiddleAxisChanged()
        {
            if (WheelAxis.Count == 0)
                return;

            if ((!MainWindow.m_sidepanel.IsSteeringWheelHighlight) || (string.IsNullOrEmpty(SelectedWheelAxis.Button)))
            {
                return;
            }

            int iCboHighlighNewItem = MouseWheelComboBoxIndexGet(WheelAxis, SelectedWheelAxis.Button);

            SelectedWheelAxis.BufIndex = WheelAxis[iCboHighlighNewItem].BufIndex;
            SelectedWheelAxis.Button = WheelAxis[iCboHighlighNewItem].Button;

            if (m_MouseSettings.Wheel_BufIndex != SelectedWheelAxis.BufIndex)
            {
                m_MouseSettings.Wheel_BufIndex = SelectedWheelAxis.BufIndex;
                PrivateMouseSettingsSet();
            }
        }

        /// <summary>
        /// Writes on every invocation, without a change check. The int is cast to a byte, so values
        /// above 255 wrap, for example 300 becomes 44.
        /// </summary>
        private void PrivateSetMouseSpeed()
        {
            m_MouseSettings.CursorSensitivity = (byte)MouseSpeed;
            PrivateMouseSettingsSet();
        }

        /// <summary>
        /// Rebuilds the whole record from fixed defaults. Emulation off, hotkey flag on, left click
        /// on "Joy-Btn", right and middle click "none", X and Y on the joystick axes, no scroll
        /// source, sensitivity 15. The record is then sent to the device and shown in the UI.
        /// </summary>
        private void PrivateSetDefault()
        {
            UtilLogger.Log("FSWheelMouseEmulation::PrivateSetDefault");
            int HasMultipleTopLevelCollection = m_HasWheelBaseMultipleTopLevelCollection ? 1 : 0;
            m_MouseSettings.CPLEnabled = 0;
            m_MouseSettings.HotkeyEnabled = 1;
            // With multiple collections this is byte 4 and mask 0x20, the same pair as "Joy-Btn"
            // in every button table.
            m_MouseSettings.BtnLeft.BufIndex = (byte)(3 + HasMultipleTopLevelCollection);
            m_MouseSettings.BtnLeft.Value = 0x20;
            m_MouseSettings.BtnRight.BufIndex = 0xFF;
            m_MouseSettings.BtnRight.Value = 0x00;
            m_MouseSettings.BtnMiddle.BufIndex = 0xFF;
            m_MouseSettings.BtnMiddle.Value = 0x00;
            m_MouseSettings.AxisX_BufIndex = (byte)(24 + HasMultipleTopLevelCollection);
            m_MouseSettings.AxisY_BufIndex = (byte)(25 + HasMultipleTopLevelCollection);
            m_MouseSettings.Wheel_BufIndex = 0xFF;
            m_MouseSettings.CursorSensitivity = 15;

            // The hotkey default depends on the wheel type. For example, byte 0+offset with mask
            // 0x80 is "Button 5" in the first table, while the Porsche-type branch's identical
            // pair is "Button 4" there. If no branch matches, BtnHotkey keeps its previous cached
            // values.
            if ((FS_WHEEL_SWTYPE.CSWRBMW == m_SteeringWheelType) || (FS_WHEEL_SWTYPE.CSSWBMWV2 == m_SteeringWheelType))
            {
                m_MouseSettings.BtnHotkey.BufIndex = (byte)(0 + HasMultipleTopLevelCollection);
                m_MouseSettings.BtnHotkey.Value = 0x80;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRFORM == m_SteeringWheelType) || (FS_WHEEL_SWTYPE.CSSWF1ESV2 == m_SteeringWheelType))
            {
                m_MouseSettings.BtnHotkey.BufIndex = (byte)(1 + HasMultipleTopLevelCollection);
                m_MouseSettings.BtnHotkey.Value = 0x40;
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORMV2 == m_SteeringWheelType)
            {
                m_MouseSettings.BtnHotkey.BufIndex = (byte)(1 + HasMultipleTopLevelCollection);
                m_MouseSettings.BtnHotkey.Value = 0x40;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRPORSCHE == m_SteeringWheelType) || (FS_WHEEL_SWTYPE.CSSWRS == m_SteeringWheelType))
            {
                m_MouseSettings.BtnHotkey.BufIndex = (byte)(0 + HasMultipleTopLevelCollection);
                m_MouseSettings.BtnHotkey.Value = 0x80;
            }
            else if (FS_WHEEL_SW_MODULETYPE.PBME == m_SteeringWheelModuleType)
            {
                m_MouseSettings.BtnHotkey.BufIndex = (byte)(0 + HasMultipleTopLevelCollection);
                m_MouseSettings.BtnHotkey.Value = 0x20;
            }

            // The write must come first. Set may refuse uninitialised or unknown wheel types, but
            // the load still pushes the new cached values into the UI either way.
            PrivateMouseSettingsSet();
            PrivateMouseSettingsLoad();
        }

        /// <summary>
        /// Public entry point for restoring the defaults, with the same effect as CmdSetDefault.
        /// </summary>
        public void SetDefault()
        {
            PrivateSetDefault();
            return;
        }
        /// <summary>
        /// Copies the caller's struct into an unmanaged buffer sized by Marshal.SizeOf, lets the
        /// SDK fill it and copies it back. Returns true only when the SDK returns 0.
        /// </summary>
        private bool PrivateMouseSettingsGet(ref FS_REG_MOUSE_SETTINGS MouseSettings)
        {
            UtilLogger.Log("FSWheelMouseEmulation::PrivateMouseSettingsGet");

            // The buffer size is also passed to the SDK, so the managed layout of
            // FS_REG_MOUSE_SETTINGS must match what the native side expects.
            int iBufferSize = Marshal.SizeOf(MouseSettings);
            IntPtr pBuffer = Marshal.AllocHGlobal(iBufferSize);
            Marshal.StructureToPtr(MouseSettings, pBuffer, true);
            int iRet = JalnerioSdkLibAdapter.FSWheelMouseSettingsGet(m_pCmdWheel, pBuffer, iBufferSize);
            // On failure the ref struct keeps whatever it held before the call.
            if (0 != iRet)
            {
                UtilLogger.Log("PrivateMouseSettingsGet::FSWheelMouseSettingsGet failed!");
            }
            else
            {
                MouseSettings = (FS_REG_MOUSE_SETTINGS)Marshal.PtrToStructure(pBuffer, typeof(FS_REG_MOUSE_SETTINGS));
            }
            // The buffer is freed on both paths, after the struct has been copied out.
            if (pBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;
            }
            return (0 == iRet);
        }

        /// <summary>
        /// Sends the whole cached record to the device, then saves it to user settings. Returns
        /// false for the placeholder wheel types or when the SDK reports a non-zero result.
        /// </summary>
        private bool PrivateMouseSettingsSet()
        {
            UtilLogger.Log("FSWheelMouseEmulation::PrivateMouseSettingsSet");

            // These wheel-type values stop the method before any SDK call and before the
            // user-settings save, so nothing is persisted for them.
            if ((FS_WHEEL_SWTYPE.UNINITIALIZED == m_SteeringWheelType) ||
                (FS_WHEEL_SWTYPE.UNKNOWN == m_SteeringWheelType) ||
                (FS_WHEEL_SWTYPE.MAX == m_SteeringWheelType))
            {
                return false;
            }

            int iBufferSize = Marshal.SizeOf(m_MouseSettings);
            IntPtr pBuffer = Marshal.AllocHGlobal(iBufferSize);
            Marshal.StructureToPtr(m_MouseSettings, pBuffer, true);
            bool bRes = true;
            // A non-zero return from the SDK is reported as failure.
            if (0 != JalnerioSdkLibAdapter.FSWheelMouseSettingsSet(m_pCmdWheel, pBuffer, iBufferSize))
            {
                UtilLogger.Log("PrivateMouseSettingsGet::PrivateMouseSettingsSet FSWheelMouseSettingsSet failed!");
                bRes = false;
            }

            if (pBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;
            }

            // This save runs even after a failed device write, so the saved copy follows the cache
            // rather than the device.
            MouseSettingAppDataSet();

            return bRes;
        }

        /// <summary>
        /// Pushes the cached record into the bound properties. Only the Button names of the
        /// Selected objects are set; their BufIndex and Value are filled later by the change
        /// handlers.
        /// </summary>
        private bool PrivateMouseSettingsLoad()
        {
            // Returns true without touching the UI when the wheel type produced no button table.
            if (Hotkey.Count == 0)
            {
                UtilLogger.Log("PrivateMouseSettingsLoad 0 == Hotkey.Count");
                return true;
            }

            // The two flags use different rules. For example, CPLEnabled 2 shows emulation as on,
            // but the hotkey as off, because the hotkey needs both bytes to equal exactly 1.
            IsMouseEmulationEnabled = (0 != m_MouseSettings.CPLEnabled) ? true : false;
            IsHotkeyEnabled = 
                ((1 == m_MouseSettings.CPLEnabled) &&
                (1 == m_MouseSettings.HotkeyEnabled)) 
                ? true : false;

            // If the stored pair matches no entry, the selection shows "--- None ---".
            int iCboHighlighNewItem = MouseButtonComboBoxIndexGet(Hotkey, m_MouseSettings.BtnHotkey);
            SelectedHotkey.Button = Hotkey[iCboHighlighNewItem].Button;

            iCboHighlighNewItem = MouseButtonComboBoxIndexGet(LeftClick, m_MouseSettings.BtnLeft);
            SelectedLeftClick.Button = LeftClick[iCboHighlighNewItem].Button;

            iCboHighlighNewItem = MouseButtonComboBoxIndexGet(RightClick, m_MouseSettings.BtnRight);
            SelectedRightClick.Button = RightClick[iCboHighlighNewItem].Button;

            iCboHighlighNewItem = MouseButtonComboBoxIndexGet(MiddleClick, m_MouseSettings.BtnMiddle);
            SelectedMiddleClick.Button = MiddleClick[iCboHighlighNewItem].Button;

            iCboHighlighNewItem = MouseAxisComboBoxIndexGet(XAxis, m_MouseSettings.AxisX_BufIndex);
            SelectedXAxis.Button = XAxis[iCboHighlighNewItem].Button;

            iCboHighlighNewItem = MouseAxisComboBoxIndexGet(YAxis, m_MouseSettings.AxisY_BufIndex);
            SelectedYAxis.Button = YAxis[iCboHighlighNewItem].Button;

            iCboHighlighNewItem = MouseWheelComboBoxIndexGet(WheelAxis, m_MouseSettings.Wheel_BufIndex);
            SelectedWheelAxis.Button = WheelAxis[iCboHighlighNewItem].Button;

            // Goes through the setter, so the speed control is notified.
            MouseSpeed = m_MouseSettings.CursorSensitivity;

            return true;
        }

        /// <summary>
        /// Returns true only when every button byte index and mask, every axis and scroll index,
        /// and the sensitivity are all zero. CPLEnabled and HotkeyEnabled are not examined.
        /// </summary>
        private bool HasNoDefaultValues(FS_REG_MOUSE_SETTINGS MouseSettings)
        {
            if ((0x00 == MouseSettings.BtnHotkey.Value) &&
                (0x00 == MouseSettings.BtnHotkey.BufIndex) &&
                (0x00 == MouseSettings.BtnLeft.Value) &&
                (0x00 == MouseSettings.BtnLeft.BufIndex) &&
                (0x00 == MouseSettings.BtnRight.Value) &&
                (0x00 == MouseSettings.BtnRight.BufIndex) &&
                (0x00 == MouseSettings.BtnMiddle.Value) &&
                (0x00 == MouseSettings.BtnMiddle.BufIndex) &&
                (0x00 == MouseSettings.AxisX_BufIndex) &&
                (0x00 == MouseSettings.AxisY_BufIndex) &&
                (0x00 == MouseSettings.Wheel_BufIndex) &&
                (0x00 == MouseSettings.CursorSensitivity))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-reads the device record to refresh the hotkey state and returns the resulting
        /// IsHotkeyEnabled. Only HotkeyEnabled is copied into the cache; the device's CPLEnabled is
        /// used for the result alone.
        /// </summary>
        public bool HotKeyStateUpdate()
        {
            FS_REG_MOUSE_SETTINGS MouseSettings = new FS_REG_MOUSE_SETTINGS();
            // The result is not checked. If the read fails, the local stays zeroed, so the cached
            // HotkeyEnabled becomes 0 and the method returns false.
            PrivateMouseSettingsGet(ref MouseSettings);

            if (MouseSettings.HotkeyEnabled != m_MouseSettings.HotkeyEnabled)
            {
                m_MouseSettings.HotkeyEnabled = MouseSettings.HotkeyEnabled;
            }

            // Here any non-zero values count, unlike the equal-to-1 rule in
            // PrivateMouseSettingsLoad.
            IsHotkeyEnabled = (0 != MouseSettings.HotkeyEnabled) ? true : false;

            if (0 == MouseSettings.CPLEnabled)
            {
                IsHotkeyEnabled = false;
            }

            return IsHotkeyEnabled;
        }

        /// <summary>
        /// Runs once per wheel type, as marked by a registry value. The app's saved byte string is
        /// laid over the device record read at startup; if any byte differs, the merged record is
        /// written back to the device.
        /// </summary>
        private void MouseSettingSyncOnFreshInstall()
        {
            // The marker name includes the wheel type's string form, so each wheel type is
            // reconciled separately.
            string RegKeyName = "IsMouseSettingSynched_" + m_SteeringWheelType.ToString();
            object RegistryKeyValue = Util.RegistryValueGet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", RegKeyName);
            // An existing marker, whatever its value, skips the reconcile step entirely.
            if (RegistryKeyValue != null)
            {
                return;
            }

            try
            {
                // The marker is written before any comparison, so a parse error further down still
                // prevents a retry on later starts.
                Util.RegistryValueSet("SOFTWARE\\Jalnerio Welmenia AG\\JalnerioWheel", RegKeyName, 1, Microsoft.Win32.RegistryValueKind.DWord);
                // Device record as raw bytes. Its length is the reference the saved string must
                // match.
                byte[] RegSettingBytes = Util.StructureToByteArray(m_MouseSettings);
                string AppSettingStr = MouseSettingAppDataGet();
                // When nothing is saved for this wheel type, the current device record becomes the
                // saved copy and the device is left unchanged.
                if (String.IsNullOrEmpty(AppSettingStr))
                {
                    MouseSettingAppDataSet();
                    return;
                }
                // The saved format is decimal byte values separated by single spaces, as written
                // by MouseSettingAppDataSet.
                string[] MouseByteArray = AppSettingStr.Split(' ');

                bool IsSynched = true;
                // A length mismatch means the saved string does not fit the current record layout,
                // so it is overwritten with the device record instead of being merged.
                if (MouseByteArray.Length != RegSettingBytes.Length)
                {
                    MouseSettingAppDataSet();
                    return;
                }
                else
                {
                    for (int i = 0; i < MouseByteArray.Length; i++)
                    {
                        // The saved value always wins. For example, device byte 0 and saved token
                        // "1" leave 1 in the merged array. A token that is not a 0–255 number
                        // throws and is handled by the catch below.
                        if (byte.Parse(MouseByteArray[i]) != RegSettingBytes[i])
                        {
                            // Sync user settings with factory settings.
                            RegSettingBytes[i] = byte.Parse(MouseByteArray[i]);
                            IsSynched = false;
                        }
                    }
                }

                // When every byte already agrees, there is nothing to write.
                if (IsSynched)
                {
                    return;
                }

                // Rebuilds the cached struct from the merged bytes. The write that follows uses
                // this cache.
                Util.ByteArrayToStructure(RegSettingBytes, ref m_MouseSettings);
            }
            catch (Exception e)
            {
                // Any failure is logged and the device is left untouched, but the marker set
                // earlier stays in place.
                UtilLogger.Log("FSWheelMouseEmulation::MouseSettingSyncOnFreshInstall failed! " + e.ToString());
                return;
            }

            // Sends the merged record to the device, which also re-saves the same bytes to user
            // settings.
            PrivateMouseSettingsSet();
            UtilLogger.Log("FSWheelMouseEmulation::MouseSettingSyncOnFreshInstall SW:" + m_SteeringWheelType.ToString() + " synched");
        }

        /// <summary>
        /// Maps the wheel type to one user-settings string. Several types share a slot, and the
        /// PHUB slot requires the PBME module too. Returns null for any other combination, which
        /// the reconcile step treats as nothing saved.
        /// </summary>
        private string MouseSettingAppDataGet()
        {
            if ((FS_WHEEL_SWTYPE.CSWRBMW == m_SteeringWheelType) ||
                (FS_WHEEL_SWTYPE.CSSWBMWV2 == m_SteeringWheelType))
            {
                return FendaTor.Properties.Settings.Default.CSWRBMWMouseSettings;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRFORM == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSSWF1ESV2 == m_SteeringWheelType))
            {
                return FendaTor.Properties.Settings.Default.CSWRFormMouseSettings;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRPORSCHE == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSSWRS == m_SteeringWheelType))
            {
                return FendaTor.Properties.Settings.Default.CSWRPorscheMouseSettings;
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORMV2 == m_SteeringWheelType)
            {
                return FendaTor.Properties.Settings.Default.CSWRFormV2MouseSettings;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRUH == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSWRUHX == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSUHV2 == m_SteeringWheelType))
            {
                return FendaTor.Properties.Settings.Default.CSWRUHXMouseSettings;
            }
            else if ((FS_WHEEL_SWTYPE.PHUB == m_SteeringWheelType) &&
                     (FS_WHEEL_SW_MODULETYPE.PBME == m_SteeringWheelModuleType))
            {
                return FendaTor.Properties.Settings.Default.PodiumHubMouseSettings;
            }

            return null;
        }

        /// <summary>
        /// Serialises the cached record into user settings, using the same type-to-slot mapping as
        /// MouseSettingAppDataGet.
        /// </summary>
        private void MouseSettingAppDataSet()
        {
            byte[] m_ByteArray = Util.StructureToByteArray(m_MouseSettings);

            string m_ByteArrayStr = String.Empty;
            foreach (var bytes in m_ByteArray)
            {
                // Each byte becomes its decimal text plus a space. For example, bytes {1, 0, 255}
                // become "1 0 255 " before trimming.
                m_ByteArrayStr += bytes.ToString() + " ";
            }
            // Trimming removes the final space, so splitting on ' ' gives exactly one token per
            // byte.
            m_ByteArrayStr = m_ByteArrayStr.Trim();

            if ((FS_WHEEL_SWTYPE.CSWRBMW == m_SteeringWheelType) ||
                (FS_WHEEL_SWTYPE.CSSWBMWV2 == m_SteeringWheelType))
            {
                FendaTor.Properties.Settings.Default.CSWRBMWMouseSettings = m_ByteArrayStr;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRFORM == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSSWF1ESV2 == m_SteeringWheelType))
            {
                FendaTor.Properties.Settings.Default.CSWRFormMouseSettings = m_ByteArrayStr;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRPORSCHE == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSSWRS == m_SteeringWheelType))
            {
                FendaTor.Properties.Settings.Default.CSWRPorscheMouseSettings = m_ByteArrayStr;
            }
            else if (FS_WHEEL_SWTYPE.CSWRFORMV2 == m_SteeringWheelType)
            {
                FendaTor.Properties.Settings.Default.CSWRFormV2MouseSettings = m_ByteArrayStr;
            }
            else if ((FS_WHEEL_SWTYPE.CSWRUH == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSWRUHX == m_SteeringWheelType) ||
                     (FS_WHEEL_SWTYPE.CSUHV2 == m_SteeringWheelType))
            {
                FendaTor.Properties.Settings.Default.CSWRUHXMouseSettings = m_ByteArrayStr;
            }
            else if ((FS_WHEEL_SWTYPE.PHUB == m_SteeringWheelType) &&
                     (FS_WHEEL_SW_MODULETYPE.PBME == m_SteeringWheelModuleType))
            {
                FendaTor.Properties.Settings.Default.PodiumHubMouseSettings = m_ByteArrayStr;
            }
            else
            {
                // Wheel types without a slot skip the save, so no settings file is written for
                // them.
                return;
            }

            // Persists the user settings; without this call the new string would last only for the
            // running process.
            FendaTor.Properties.Settings.Default.Save();
        }
    }
}
