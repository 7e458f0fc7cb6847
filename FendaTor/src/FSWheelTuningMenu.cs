/*
 * Mirrors a wheel base's tuning menu, held by a native SDK behind an IntPtr handle, as int
 * properties that WPF can bind to. All values live in one marshalled record, m_TuningMenuData.
 * Property setters change only that local copy. Command handlers send the whole record to the
 * device with FSTmDataSet. PrivateTuningMenuDataArrivalHandler refreshes it in this order: setup
 * mode, range limits, then the data itself. That handler runs once in the constructor and again
 * whenever the worker started by TuningMenuEventListenerStart raises UpdateUiTuningMenu from the
 * native change callback.
 */
namespace FendaTor
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Input;
    using System.Windows.Media;
    using FendaTor;

    /// <summary>
    /// Shared view model for the tuning page; raising PropertyChanged with an empty name after each
    /// read refreshes every binding at once.
    /// </summary>
    public class FSWheelTuningMenu : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of WheelType, BaseType and SteeringWheelType for the auto SEN value, ACP
        /// correction and UI layout; UpdateDeviceInfo replaces it, and the new value is used on the
        /// next data arrival.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO m_DeviceInfo;
        /// <summary>
        /// Null while not listening; a non-null value makes TuningMenuEventListenerStart return at
        /// once, so it never creates a second worker.
        /// </summary>
        private FSThreadSdkEventHandler m_ThreadSdkEventHandler;
        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as native code may call it;
        /// a delegate held only in a local could be garbage-collected while the SDK still holds its
        /// pointer.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.CallbackTmDataChanged m_CallbackTmDataChanged;
        private FSUIElementsProperties m_UIElementsProperty = null;
        /// <summary>
        /// Set by the FFB, FFS, FFSUI and FOR setters; read and cleared only in
        /// PrivateTuningMenuDataArrivalHandler, where it forces a max-torque re-read.
        /// </summary>
        private bool m_hasFFBSettingsChanged = false;
        /// <summary>
        /// Set by the mode toggle; ValueNormalized clears it instead of copying FFSUI into FFS for
        /// that one send.
        /// </summary>
        public bool ModeChanged;
        /// <summary>
        /// Native tuning-menu handle; methods that talk to the device return early when it is
        /// IntPtr.Zero.
        /// </summary>
        private IntPtr m_pCmdWheelTuningMenu = IntPtr.Zero;
        /// <summary>
        /// Every bound property reads and writes this record. Sends marshal the whole record, and
        /// each read overwrites all of its fields.
        /// </summary>
        private WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA m_TuningMenuData = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling property's name, as
        /// IsOnHighTorqueMode relies on.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Order matters here: commands exist before any binding, and the first data read sets
        /// SimplifiedMode before SteeringWheelSenAutoGet uses it. m_UIElementsProperty is assigned
        /// last, so that first read skips SetPropertiesWheelBase.
        /// </summary>
        public FSWheelTuningMenu(IntPtr InterfaceCmdWheelTuningMenu, WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo, FSUIElementsProperties UIElementsProperty)
        {
            this.m_DeviceInfo = DeviceInfo;
            this.m_pCmdWheelTuningMenu = InterfaceCmdWheelTuningMenu;

            CommandRelaySet();

            int LastError = 0;
            // Any nonzero result counts as available; LastError is only logged.
            this.IsAutoSetupAvailable = (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmIsAutoSetupAvailable(this.m_pCmdWheelTuningMenu, ref LastError) != 0) ? true : false;
            UtilLogger.Log("FSWheelTuningMenu::FSWheelTuningMenu FSTmIsAutoSetupAvailable:" + this.IsAutoSetupAvailable + " errorCode:" + LastError);

            // Initial read of mode, range limits and values; failures are logged inside, not
            // thrown.
            this.PrivateTuningMenuDataArrivalHandler();

            this.SENTickFrequency = UtilDevice.SENTickFrequencyGet();
            this.SteeringWheelSenAuto = SteeringWheelSenAutoGet(this.m_DeviceInfo.u.Wheel.WheelType);
            this.m_UIElementsProperty = UIElementsProperty;
        }

        #region CommandRelay

        /// <summary>
        /// command binding
        /// </summary>
        public ICommand CmdParamSliderChanged { get; private set; }
        /// <summary>
        /// The MPS and APM commands send the value passed as the command parameter, while the
        /// slider, FFS and SHO commands send the record as the setters left it.
        /// </summary>
        public ICommand CmdMpsChanged { get; private set; }
        public ICommand CmdApmChanged { get; private set; }
        public ICommand CmdModeClick { get; private set; }
        public ICommand CmdFFSChecked { get; private set; }
        public ICommand CmdFFSUnchecked { get; private set; }
        public ICommand CmdSHOChecked { get; private set; }
        public ICommand CmdUserSetupIndexChanged { get; private set; }

        private void CommandRelaySet()
        {
            // The FFS checkbox and the sliders share one handler, because both only need the
            // current record normalized and sent.
            this.CmdModeClick = new FSUiCommandRelay(param => { this.PrivateTuningMenuModeClick(); });
            this.CmdUserSetupIndexChanged = new FSUiCommandRelay(param => { this.PrivateUserSetupIndexChanged(param); });
            this.CmdParamSliderChanged = new FSUiCommandRelay(param => { this.PrivateParamSliderValueChanged(); });
            this.CmdFFSChecked = new FSUiCommandRelay(param => { this.PrivateParamSliderValueChanged(); });
            this.CmdSHOChecked = new FSUiCommandRelay(param => { this.PrivateSHOValueChanged(); });
            this.CmdApmChanged = new FSUiCommandRelay(param => { this.PrivateApmIndexChanged(param); });
            this.CmdMpsChanged = new FSUiCommandRelay(param => { this.PrivateMpsIndexChanged(param); });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Stored as a byte, so the setter keeps only the low 8 bits (256 becomes 0) and raises no
        /// change notification.
        /// </summary>
        public int UserSetupIndex
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.UserSetupIndex); }
            set
            {
                this.m_TuningMenuData.UserSetupIndex = (byte)value;
            }
        }

        #region UserSetup
        /// <summary>
        /// Offsets the stored index by 6 for the standard list: stored 0 shows as 6 and stored 1 as
        /// 7; setting 7 stores 1. Inputs below 6 wrap as a byte, so 5 stores 255.
        /// </summary>
        public int StandardUserSetupIndex
        {
            get { return UserSetupIndex + 6; }
            set { this.m_TuningMenuData.UserSetupIndex = (byte)(value - 6); }
        }

        public int AdvancedUserSetupIndex
        {
            get { return UserSetupIndex; }
            set { this.m_TuningMenuData.UserSetupIndex = (byte)value; }
        }
        #endregion

        #region SEN

        /// <summary>
        /// The device keeps SEN in tens: a stored 90 reads as 900. Setting 905 stores 90 because
        /// integer division drops the remainder, so it reads back as 900.
        /// </summary>
        public int SEN
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.SEN) * 10; }
            set
            {
                this.m_TuningMenuData.SEN = (byte)(value / 10);
                this.NotifyPropertyChanged("SEN");
            }
        }

        #endregion

        #region FFB

        /// <summary>
        /// Besides storing the value, marks the force settings as changed so the next data arrival
        /// re-reads the maximum torque.
        /// </summary>
        public int FFB
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.FF); }
            set
            {
                this.m_TuningMenuData.FF = (byte)value;
                this.m_hasFFBSettingsChanged = true;
                this.NotifyPropertyChanged("FFB");
            }
        }

        #endregion

        #region SHO

        public int SHO
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.SHO); }
            set
            {
                this.m_TuningMenuData.SHO = (byte)value;
                this.NotifyPropertyChanged("SHO");
            }
        }

        #endregion

        #region BLI

        public int BLI
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.BLI); }
            set
            {
                this.m_TuningMenuData.BLI = (byte)value;
                this.NotifyPropertyChanged("BLI");
            }
        }

        #endregion

        #region FFS

        public int FFS
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.FFS); }
            set
            {
                this.m_TuningMenuData.FFS = (byte)value;
                this.m_hasFFBSettingsChanged = true;
                this.NotifyPropertyChanged("FFS");
            }
        }
        #endregion

        #region FFSUI
        /// <summary>
        /// UI-side copy of FFS. It is never sent directly; ValueNormalized copies it into the
        /// record's FFS in advanced mode. The byte cast wraps large values, so 300 is stored as 44.
        /// </summary>
        private int m_FFSUI = 0;
        public int FFSUI
        {
            get { return Convert.ToInt32(this.m_FFSUI); }
            set
            {
                this.m_FFSUI = (byte)value;
                this.m_hasFFBSettingsChanged = true;
                this.NotifyPropertyChanged("FFSUI");
            }
        }
        #endregion

        #region DEA

        public int DEA
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.DEA); }
            set
            {
                this.m_TuningMenuData.DEA = (byte)value;
                this.NotifyPropertyChanged("DEA");
            }
        }

        #endregion

        #region DRI

        public int DRI
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.DRI); }
            set
            {
                // DRI is a signed byte, so negative levels such as -2 survive the round trip.
                this.m_TuningMenuData.DRI = (sbyte)value;
                this.NotifyPropertyChanged("DRI");
            }
        }

        /// <summary>
        /// Upper bound for DRI, set by ParameterRangeLimitSet: 3 in advanced mode and 0 in
        /// simplified mode.
        /// </summary>
        public int DRIMax {get; private set; }

        #endregion

        #region FOR

        public int FOR
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.FOR); }
            set
            {
                this.m_TuningMenuData.FOR = (byte)value;
                this.m_hasFFBSettingsChanged = true;
                this.NotifyPropertyChanged("FOR");
            }
        }

        #endregion

        #region SPR

        public int SPR
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.SPR); }
            set
            {
                this.m_TuningMenuData.SPR = (byte)value;
                this.NotifyPropertyChanged("SPR");
            }
        }

        #endregion

        #region DPR

        public int DPR
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.DPR); }
            set
            {
                this.m_TuningMenuData.DPR = (byte)value;
                this.NotifyPropertyChanged("DPR");
            }
        }

        #endregion

        #region NDP

        public int NDP
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.NDP); }
            set
            {
                this.m_TuningMenuData.NDP = (byte)value;
                this.NotifyPropertyChanged("NDP");
            }
        }

        #endregion

        #region NFR

        public int NFR
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.NFR); }
            set
            {
                this.m_TuningMenuData.NFR = (byte)value;
                this.NotifyPropertyChanged("NFR");
            }
        }

        #endregion

        #region BRF

        public int BRF
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.BRF); }
            set
            {
                this.m_TuningMenuData.BRF = (byte)value;
                this.NotifyPropertyChanged("BRF");
            }
        }

        #endregion

        #region BRG

        public int BRG
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.BRG); }
            set
            {
                this.m_TuningMenuData.BRG = (byte)value;
                this.NotifyPropertyChanged("BRG");
            }
        }

        #endregion

        #region FEI

        public int FEI
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.FEI); }
            set
            {
                this.m_TuningMenuData.FEI = (byte)value;
                this.NotifyPropertyChanged("FEI");
            }
        }

        #endregion

        #region MPS

        public int MPS
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.MPS); }
            set
            {
                this.m_TuningMenuData.MPS = (byte)value;
                this.NotifyPropertyChanged("MPS");
            }
        }

        #endregion

        #region APM
        /// <summary>
        /// Written by PrivateApmIndexChanged and by AcpCorrectionSet, which may overwrite it with
        /// the SDK's value after each read.
        /// </summary>
        public int ACP
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.ACP); }
            set
            {
                this.m_TuningMenuData.ACP = (byte)value;
                this.NotifyPropertyChanged("ACP");
            }
        }
        #endregion
        #region INT

        public int INT
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.INT); }
            set
            {
                this.m_TuningMenuData.INT = (byte)value;
                this.NotifyPropertyChanged("INT");
            }
        }

        #endregion

        #region NIN

        public int NIN
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.NIN); }
            set
            {
                this.m_TuningMenuData.NIN = (byte)value;
                this.NotifyPropertyChanged("NIN");
            }
        }

        #endregion

        #region FUL

        public int FUL
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.FUL); }
            set
            {
                this.m_TuningMenuData.FUL = (byte)value;
                this.NotifyPropertyChanged("FUL");
            }
        }

        #endregion

        #region ROT

        public int ROT
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.ROT); }
            set
            {
                this.m_TuningMenuData.ROT = (byte)value;
                this.NotifyPropertyChanged("ROT");
            }
        }

        #endregion

        #region BIL

        public int BIL
        {
            get { return Convert.ToInt32(this.m_TuningMenuData.BIL); }
            set
            {
                this.m_TuningMenuData.BIL = (byte)value;
                this.NotifyPropertyChanged("BIL");
            }
        }

        #endregion

        /// <summary>
        /// Starts true; while true and a device exists, each read copies the device FFS into FFSUI.
        /// </summary>
        private bool m_IsOnHighTorqueMode = true;
        public bool IsOnHighTorqueMode
        {
            get
            {
                return this.m_IsOnHighTorqueMode;
            }
            set
            {
                this.m_IsOnHighTorqueMode = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Placeholder until the constructor computes the value from the wheel type.
        /// </summary>
        public int SteeringWheelSenAuto { get; private set; } = 1090;

        public bool IsAutoSetupAvailable { get; private set; }

        /// <summary>
        /// 1 when the device reports standard setup mode and 0 otherwise; written only by
        /// CurrentTuningMenuModeGet, so a failed query keeps the previous value.
        /// </summary>
        public int SimplifiedMode { get; private set; }

        public bool IsSimplifiedMode { get { return Convert.ToBoolean(SimplifiedMode); } }

        /// <summary>
        /// These initial minima are overwritten by ParameterRangeLimitSet on every data arrival,
        /// including the one in the constructor.
        /// </summary>
        public int SENMin { get; private set; } = 90;

        public int FFBMin { get; private set; } = 5;

        public int NDPMin { get; private set; } = 25;

        public DoubleCollection SENTickFrequency { get; private set; }

        #endregion

        #region Methods


        /// <summary>
        /// Registers the UI handler and starts the worker before subscribing the native callback,
        /// so a change reported straight after subscription already has a handler. The callback
        /// feeds the worker, which raises UpdateUiTuningMenu.
        /// </summary>
        public void TuningMenuEventListenerStart()
        {
            if (this.m_ThreadSdkEventHandler != null)
            {
                return;
            }

            this.m_ThreadSdkEventHandler = new FSThreadSdkEventHandler();
            this.m_ThreadSdkEventHandler.UpdateUiTuningMenu += PrivateTuningMenuDataArrivalHandler;
            if (this.m_ThreadSdkEventHandler.IsRunning() == false)
            {
                this.m_ThreadSdkEventHandler.Start();
            }

            this.m_CallbackTmDataChanged = new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.CallbackTmDataChanged(this.m_ThreadSdkEventHandler.SdkEventTuningMenuDataChanged);
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataChangeEventSubscribe(this.m_pCmdWheelTuningMenu, this.m_CallbackTmDataChanged);
        }

        /// <summary>
        /// Unhooks and stops the worker, then clears the field so a later
        /// TuningMenuEventListenerStart can build a fresh one.
        /// </summary>
        public void TuningMenuEventListenerEnd()
        {
            if (this.m_ThreadSdkEventHandler != null)
            {
                this.m_ThreadSdkEventHandler.UpdateUiTuningMenu -= PrivateTuningMenuDataArrivalHandler;
                this.m_ThreadSdkEventHandler.ExitNow();
                this.m_ThreadSdkEventHandler = null;
            }
        }

        public void UpdateDeviceInfo(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_DEVICE_INFO DeviceInfo)
        {
            this.m_DeviceInfo = DeviceInfo;
        }

        /// <summary>
        /// Calls FSTmDataSave on the handle; without a handle this does nothing.
        /// </summary>
        public void SaveToMemory()
        {
            if (IntPtr.Zero == this.m_pCmdWheelTuningMenu)
            {
                return;
            }

            int ret = 0;
            ret = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataSave(this.m_pCmdWheelTuningMenu);
        }

        /// <summary>
        /// Calls FSTmDataReset on the handle; without a handle this does nothing.
        /// </summary>
        public void FactoryDefaultReset()
        {
            if (IntPtr.Zero == this.m_pCmdWheelTuningMenu)
            {
                return;
            }

            int ret = 0;
            ret = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataReset(this.m_pCmdWheelTuningMenu);
        }

        #endregion

        #region private methods

        /// <summary>
        /// CurrentTuningMenuModeGet
        /// </summary>
        /// <returns></returns>
        private bool CurrentTuningMenuModeGet()
        {
            // Passed by ref for the SDK to fill; true from the SDK means standard setup mode.
            bool currentTMMode = true;

            // On failure returns false and leaves SimplifiedMode at its previous value.
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmIsSetupModeStandard(this.m_pCmdWheelTuningMenu, ref currentTMMode))
            {
                UtilLogger.Log("FSWheelTuningMenu::CurrentTuningMenuModeGet FSTmIsSimplifiedMode failed!");
                return false;
            }

            this.SimplifiedMode = currentTMMode ? 1 : 0;
            return true;
        }

        /// <summary>
        /// toggles the setup mode on the device
        /// </summary>
        private void PrivateTuningMenuModeClick()
        {
            this.ModeChanged = true;    // Flag that the mode has changed so that the UI settings will not override the saved settings.
            // The result of the toggle is not read here; the new mode is picked up by
            // CurrentTuningMenuModeGet on the next data arrival.
            WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmSetupModeToggle(this.m_pCmdWheelTuningMenu);
        }

        /// <summary>
        /// to get all parameter data
        /// </summary>
        public void TMDataGet()
        {
            // Re-reads the values only; unlike the arrival handler it does not refresh the mode,
            // range limits or max torque.
            CurrentTuningMenuDataGet();
        }

        /// <summary>
        /// deal the device parameter data arrival
        /// </summary>
        /// <returns></returns>
        private bool PrivateTuningMenuDataArrivalHandler()
        {
            // Keeps going after either failure and returns false if any step failed. The mode is
            // queried first so ParameterRangeLimitSet and SteeringWheelSenAutoGet see the current
            // SimplifiedMode.
            bool ret = true;

            if (CurrentTuningMenuModeGet() == false)
            {
                UtilLogger.Log("FSWheelTuningMenu::CurrentTuningMenuDataShow PrivateCurrentModeGet failed!");
                ret = false;
            }

            ParameterRangeLimitSet();

            // Snapshots taken before the read overwrites the record; for example, FF 80 before and
            // 70 after counts as a change and triggers CurrentMaxTorqueGet.
            int currentFFfromDevice = this.m_TuningMenuData.FF;
            int currentForfromDevice = this.m_TuningMenuData.FOR;
            int currentFFSfromDevice = this.m_TuningMenuData.FFS;

            if (CurrentTuningMenuDataGet() == false)
            {
                UtilLogger.Log("FSWheelTuningMenu::CurrentTuningMenuDataShow CurrentTuningMenuDataGet failed!");
                ret = false;
            }

            // Recomputed each time because the wheel type and mode can change between arrivals.
            int newSteeringWheelSenAuto = SteeringWheelSenAutoGet(this.m_DeviceInfo.u.Wheel.WheelType);
            if (this.SteeringWheelSenAuto != newSteeringWheelSenAuto)
            {
                this.SteeringWheelSenAuto = newSteeringWheelSenAuto;
            }
            
            // Max torque is re-read when FF, FOR or FFS changed on the device or a setter raised
            // the flag; the flag is cleared only here, and only when a device exists.
            if (MainWindow.m_device != null)
            {
                if (currentFFfromDevice != this.m_TuningMenuData.FF ||
                    currentForfromDevice != this.m_TuningMenuData.FOR ||
                    currentFFSfromDevice != this.m_TuningMenuData.FFS ||
                    this.m_hasFFBSettingsChanged)
                {
                    MainWindow.m_device.Sdk.CurrentMaxTorqueGet();
                    this.m_hasFFBSettingsChanged = false;
                }
            }

            return ret;
        }
        
        private bool CurrentTuningMenuDataGet()
        {
            bool ret = true;
            // Allocates an unmanaged buffer sized to the record and fills it with a default record
            // before handing it to the SDK.
            int MyStructSize = Marshal.SizeOf(typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA));
            IntPtr pMem = Marshal.AllocHGlobal(MyStructSize);
            Marshal.StructureToPtr(new WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA(), pMem, true);
            // Without a handle the buffer is freed at once and nothing is read, so the record
            // keeps its old values.
            if (IntPtr.Zero == this.m_pCmdWheelTuningMenu || IntPtr.Zero == pMem)
            {
                UtilLogger.Log("FSWheelTuningMenu::CurrentTuningMenuDataLoad failed! IntPtr.Zero");
                if (IntPtr.Zero != pMem)
                {
                    Marshal.FreeHGlobal(pMem);
                }
                return false;
            }

            // A failed read is logged and sets the return value to false, but processing
            // continues: the buffer is still copied into the record and notifications still fire.
            int ret1 = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataReportRead(this.m_pCmdWheelTuningMenu, pMem);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != ret1)
            {
                UtilLogger.Log("FSWheelTuningMenu::CurrentTuningMenuDataLoad FSTmDataReportRead failed!");
                ret = false;
            }
          
            if (IntPtr.Zero != pMem)
            {
                // Copies the buffer into the existing record object, so the bound properties read
                // the new values without the object being replaced.
                Marshal.PtrToStructure(pMem, this.m_TuningMenuData);

                Marshal.FreeHGlobal(pMem);
                pMem = IntPtr.Zero;
            }

            // Going through the FFSUI setter also sets m_hasFFBSettingsChanged, so every such read
            // leads the arrival handler to call CurrentMaxTorqueGet.
            if (MainWindow.m_device != null && IsOnHighTorqueMode)
            {
                FFSUI = this.m_TuningMenuData.FFS;
            }

            #region ACP Correction
            AcpCorrectionSet();
            #endregion ACP Correction

            // An empty property name tells WPF that every property may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));

            if (this.m_UIElementsProperty != null)
            {
                // Skipped during construction, because this reference is assigned only after the
                // first read.
                this.m_UIElementsProperty.SetPropertiesWheelBase(this.m_DeviceInfo.u.Wheel.WheelType, this.m_DeviceInfo.u.Wheel.BaseType);
            }

            return ret;
        }

        /// <summary>
        /// Decides which side wins for ACP when the rim has clutch paddles. With a fixed hardware
        /// knob, the SDK's value is written into the record; otherwise the record's value is pushed
        /// to the SDK. With no device or no paddles, nothing changes.
        /// </summary>
        public void AcpCorrectionSet()
        {
            if (MainWindow.m_device != null && MainWindow.m_device.Sdk.HasWheelRimClutchPaddles)
            {
                if (UtilDevice.HasFixedAcpHardwareKnob(this.m_DeviceInfo.u.Wheel.SteeringWheelType))
                {
                    this.ACP = (byte)MainWindow.m_device.Sdk.ACP;
                }
                else
                {
                    MainWindow.m_device.Sdk.ACP = (byte)this.ACP;
                }
            }
        }

        /// <summary>
        /// Writes MPS straight into the record, bypassing the setter, so no MPS change notification
        /// is raised. Convert.ToByte throws for values outside 0–255. The whole record is sent, so
        /// any other pending edits go with it; ValueNormalized is not applied here.
        /// </summary>
        private bool PrivateMpsIndexChanged(Object param)
        {
            if (IntPtr.Zero == this.m_pCmdWheelTuningMenu || param == null)
            {
                return false;
            }

            this.m_TuningMenuData.MPS = Convert.ToByte(param);
         
            bool ret = true;
            int MyStructSize = Marshal.SizeOf(typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA));
            IntPtr pMem = Marshal.AllocHGlobal(MyStructSize);
            Marshal.StructureToPtr(this.m_TuningMenuData, pMem, true);
            int ret2 = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataSet(this.m_pCmdWheelTuningMenu, pMem);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != ret2)
            {
                ret = false;
            }

            if (pMem != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pMem);
                pMem = IntPtr.Zero;
            }

            return ret;
        }

        /// <summary>
        /// Public entry point that lets other code apply an APM selection through the same path as
        /// the command.
        /// </summary>
        public bool PublicApmIndexChanged(Object param)
        {
            return PrivateApmIndexChanged(param);
        }

        /// <summary>
        /// Same send path as MPS, but it goes through the ACP setter, so bindings are notified
        /// before the record is sent.
        /// </summary>
        private bool PrivateApmIndexChanged(Object param)
        {
            if (IntPtr.Zero == this.m_pCmdWheelTuningMenu || param == null)
            {
                return false;
            }

            this.ACP = Convert.ToByte(param);
         
            bool ret = true;
            int MyStructSize = Marshal.SizeOf(typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA));
            IntPtr pMem = Marshal.AllocHGlobal(MyStructSize);
            Marshal.StructureToPtr(this.m_TuningMenuData, pMem, true);
            int ret2 = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataSet(this.m_pCmdWheelTuningMenu, pMem);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != ret2)
            {
                ret = false;
            }

            if (pMem != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pMem);
                pMem = IntPtr.Zero;
            }

            return ret;
        }

        /// <summary>
        /// With auto setup available, a stored 1 is replaced by 100 before sending; other values
        /// are sent as they are. The field is set directly, so no SHO notification is raised.
        /// </summary>
        private void PrivateSHOValueChanged()
        {
            if (this.IsAutoSetupAvailable && this.m_TuningMenuData.SHO == 1)
            {
                this.m_TuningMenuData.SHO = 100;
            }


            PrivateParamSliderValueChanged();
        }

        /// <summary>
        /// If standard selected, change SetupIndex to proper value
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        private bool PrivateUserSetupIndexChanged(Object Index)
        {
            // A null parameter or a missing handle returns false with no change.
            if (IntPtr.Zero == this.m_pCmdWheelTuningMenu || Index == null)
            {
                return false;
            }
            int index = Convert.ToInt32(Index);

            // Simplified-mode mapping: 1 through 6 become 0 and 7 becomes 1; 0 stays 0, and values
            // above 7 pass unchanged. In advanced mode the index is used as given.
            if (SimplifiedMode == 1 && index >= 1 && SimplifiedMode == 1 && index <= 5) index = 0;
            if (SimplifiedMode == 1 && index == 6) index = 0;
            if (SimplifiedMode == 1 && index == 7) index = 1;

            // The record is updated before the device call, so the local index changes even if
            // FSTmUserSetupSet fails.
            m_TuningMenuData.UserSetupIndex = (byte)index;

            int ret = 0;
            ret = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmUserSetupSet(m_pCmdWheelTuningMenu, index);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != ret)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the values sent to the Device are within the Range.
        /// </summary>
        private bool ValueNormalized()
        {
            // variables for SEN mode conversion needs to be left as is, to preserve magic numbers during mode changes.
            // checks should not override values after being clamped to proper values and in range.

            if (MainWindow.m_device == null)
            {
                // Without a device nothing is normalized; PrivateParamSliderValueChanged already
                // returns before calling this in that case.
                return false;
            }

            // Ignore if FFS is 0 and it is a Wheel. Also when mode changes.
            if (MainWindow.m_device.Sdk.IsWheelRimConnected || !MainWindow.m_device.Sdk.IsWheelBasePodiumDD)
                if (SimplifiedMode == 0 && ModeChanged == false)
                    m_TuningMenuData.FFS = Convert.ToByte(this.FFSUI);
                else
                    this.ModeChanged = false;

            // Translate variables from advanced back into values = 253 X Mode variables invalid
            if (m_TuningMenuData.SEN == 117 && SimplifiedMode == 1) { m_TuningMenuData.SEN = 253; }
            else if (m_TuningMenuData.SEN == 109 && SimplifiedMode == 1) { m_TuningMenuData.SEN = 253; }

            // Above, the else pairs with the inner if, so ModeChanged is cleared only when the rim
            // or base test passes and the mode test fails. In simplified mode a stored SEN of 117
            // or 109 has been replaced by 253.
            return true;
        }

        ///Checks if the value has been changed on the Sliders.
        private bool PrivateParamSliderValueChanged()
        {
            // Needs both the device and the handle; the result of ValueNormalized is not checked
            // because its only false case is excluded here.
            if (MainWindow.m_device == null || IntPtr.Zero == this.m_pCmdWheelTuningMenu)
            {
                return false;
            }
            ValueNormalized();

            bool ret = true;
            int MyStructSize = Marshal.SizeOf(typeof(WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TUNING_MENU_DATA));
            IntPtr pMem = Marshal.AllocHGlobal(MyStructSize);
            // Marshals the whole normalized record, so this send carries every setting, not only
            // the slider that moved.
            Marshal.StructureToPtr(this.m_TuningMenuData, pMem, true);
            int ret2 = WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSTmDataSet(this.m_pCmdWheelTuningMenu, pMem);
            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_ERROR.SUCCESS != ret2)
            {
                ret = false;
            }

            if (pMem != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pMem);
                pMem = IntPtr.Zero;
            }

            return ret;
        }

        /// <summary>
        /// In simplified mode, CSLEPS4 and types from DD10 up to but not including MAX give 1090.
        /// CSWV25 gives 910. Every other case adds 10 to the SDK's maximum rotation, so a base
        /// reporting 900 gives 910.
        /// </summary>
        private int SteeringWheelSenAutoGet(uint WheelType)
        {
            if (SimplifiedMode == 1)
            {
                if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSLEPS4 == WheelType || (WheelType >= WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.DD10) && (WheelType < WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.MAX))
                {
                    return 1090;
                }
            }

            if (WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FS_WHEEL_TYPE.CSWV25 == WheelType)
            {
                return 910;
            }

            return WelmeniaJalnerioSdkDll.JalnerioSdkLibAdapter.FSUtilWheelBaseMaxRotationGet(WheelType) + 10;
        }

        private void ParameterRangeLimitSet()
        {
            // Advanced mode gives SEN min 90, FFB min 0, NDP min 0 and DRI max 3; simplified mode
            // gives 180, 5, 25 and 0.
            SENMin = (SimplifiedMode == 0) ? 90 : 180;
            FFBMin = (SimplifiedMode == 0) ? 0 : 5;
            NDPMin = (SimplifiedMode == 0) ? 0 : 25;
            DRIMax = (SimplifiedMode == 0) ? 3 : 0;
        }



        private void TMModePrint()
        {
        }

        private void TMDataPrint()
        {

        }

        #endregion
    }
}
