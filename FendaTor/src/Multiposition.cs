namespace FendaTor
{
    // This renders a naïve interpretation of the Multiposition Switch (MPS) device status
    // as mode switch (A, B, C, D) or mode input (e.g. ENC, PULSE, CONST, ...)
    public struct MultiPositionSwitch 
    {
        public int ModeSwitch { get; private set; }
        public int ModeInput { get; private set; }
        public bool HasModeSwitchChanged { get; private set; }
        public bool HasModeInputChanged { get; private set; }

        public MultiPositionSwitch(int MpsModeSwitch, int MpsModeInput)
        {
            ModeSwitch = MpsModeSwitch;
            ModeInput = MpsModeInput;
            HasModeSwitchChanged = false;
            HasModeInputChanged = false;
        }
        /// <summary>
        /// Both flags describe only the most recent call, and each call resets them.
        /// </summary>
        public void ModeUpdate(int CurrentMpsModeSwitch, int CurrentMpsModeInput)
        {
            // An unset reading of 0 leaves the last mode letter in place and reports no change, so
            // a dropout never clears ModeSwitch.
            if (CurrentMpsModeSwitch != ModeSwitch && CurrentMpsModeSwitch != MULTIPOSITION_MODE_SWITCH.UNINITIALIZED)
            {
                // Update complete mode switch status
                ModeSwitch = CurrentMpsModeSwitch;
                HasModeSwitchChanged = true;
            }
            else
            {
                HasModeSwitchChanged = false;
            }

            // Input has no unset filter because 0 is a real input value; a move from ENC to AUTO
            // is not flagged, since both are 0.
            if ( CurrentMpsModeInput != ModeInput)
            {
                // Update complete mode input status
                ModeInput = CurrentMpsModeInput;
                HasModeInputChanged = true;
            }
            else
            {
                HasModeInputChanged = false;
            }
        }
    }

    // UNINITIALIZED = 0, A = 1, B = 2, C = 4, D = 8
    public struct MULTIPOSITION_MODE_SWITCH
    {
        public static int UNINITIALIZED = 0;
        public static int A = 1;
        public static int B = 2;
        public static int C = 4;
        public static int D = 8;
    }
  
    // ENC = 0, PULSE = 16, CONST = 32, AUTO = 0
    public struct MULTIPOSITION_MODE_INPUT
    {
        public static int ENC = 0;
        public static int PULSE = 16;
        public static int CONST = 32;
        public static int AUTO = 0;
    }
}
