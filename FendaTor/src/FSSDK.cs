/*
 * Declares the enumerations and callback delegate types shared across the namespace, with no logic
 * of their own.
 */
namespace FendaTor
{
    #region Enumerations

    public enum Skin
    {
        DarkRound     = 0,
        DarkSquare    = 1,
        LightRound    = 2,
        LightSquare   = 3
    }

    /// <summary>
    /// Shares member names with MpsEnum but not values: MpsPulse is 2 here and 3 there, and
    /// MpsConst is 1 here and 2 there, so casting one to the other by integer picks the wrong
    /// member.
    /// </summary>
    public enum MpsEnumAS
    {
        MpsPulse      = 2,
        MpsConst      = 1,
        MpsAuto       = 3
    }

    public enum MpsEnum
    {
        MpsAuto       = 0,
        MpsEnc        = 1,
        MpsConst      = 2,
        MpsPulse      = 3,
    }

    public enum FullForceTestEnum
    {
        EngineVibration     = 0,
        RoadTexture         = 1,
        ShifterCLunks       = 2,
        BreakingVibrations  = 3,
    }

    public enum ForceFeedbackTestEnum
    {
        OnlyForce           = 0,
        WithDampers         = 1,
    }

    public enum SetEnum
    {
        SetAA               = 0,
        SetA1               = 1,
        SetA2               = 2,
        SetA3               = 3,
        SetA4               = 4,
        SetA5               = 5,
        SetSA               = 6,
        SetSC               = 7,
    }

    /// <summary>
    /// Numbering starts at 1, so default(ApmEnum) is 0, which matches no named member.
    /// </summary>
    public enum ApmEnum
    {
        ClutchBitePoint    = 1,
        ClutchHandbrake    = 2,
        BrakeThrottle      = 3,
        MappabelAxes       = 4,
    }

    #endregion

    #region Delegates of Callbacks

    /// <summary>
    /// The only callback delegate here with a return value, so every handler must return a bool.
    /// </summary>
    public delegate bool DelegateSdkEventDataArrival();

    public delegate void DelegateDeviceSettingsChanged();

    public delegate void DelegateDriverUpdateDetected();

    public delegate void DelegateDriverUpdateCheckFailed();

    #endregion

    public delegate void FSCplDelegateUpdateGui();
    public delegate void FSFfbDelegateUpdateGui();
    public delegate void FSMouseEmulationDelegateUpdateGui();
    public delegate void FSTuningDelegateUpdateGui();

    /// <summary>
    /// Has the same signature as RoutedEventHandler, so a method written for that handler type also
    /// fits here. Instances of the two delegate types still cannot be assigned to each other
    /// directly.
    /// </summary>
    public delegate void DelegatePageHelpEventLinkClick(object sender, System.Windows.RoutedEventArgs e);
}
