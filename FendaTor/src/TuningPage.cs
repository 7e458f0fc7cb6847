using System.Windows.Controls;

namespace FendaTor
{
    #region Variables

    // enum for combobox strings of item BitePoint or Handbrake
    public enum ApmEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(ApmEnum) is 0 and matches no member.
        /// </summary>
        ClutchBitePoint = 1,
        ClutchHandbrake,
        BrakeThrottle,
        MappabelAxes
    }

    // enum for combobox strings of item Wheel Setting A or Wheel Setting 1..5 or actuator feedback
    public enum SetEnum
    {
        SetAA = 0,
        SetA1,
        SetA2,
        SetA3,
        SetA4,
        SetA5,
        SetSA,  // spring & actuator feedback
        SetSC   // scale stick casing
    }

    // enum for the combobox strings of item Display Type
    public enum MpsEnum
    {
        MpsAuto = 0, // end of stroke detection needed for display of actual shift direction
        MpsEnc,      // encoder; did not need motion to get actual position in range of one rotation eg. 45900
        MpsConst,    // constant or absolute value display
        MpsPulse     // pulsing delta value...fading away
    }

    /// <summary>
    /// The names match MpsEnum but the numbers differ: MpsConst is 2 there and 1 here. Convert by
    /// name, not by casting. No member is 0.
    /// </summary>
    public enum MpsEnumAS
    {
        MpsPulse = 2,
        MpsConst = 1,
        MpsAuto = 3 // detect left and right end of stroke, displays actual shift direction
    }

    public enum Skin
    {
        DarkRound = 0,
        DarkSquare,
        LightRound,
        LightSquare
    }
    #endregion

    public delegate void FSTuningDelegateUpdateGui();
}
