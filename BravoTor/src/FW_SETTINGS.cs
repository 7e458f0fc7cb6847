/*
 * Groups the force-feedback settings in a value type: an enable flag, a flag that allows games to
 * change the effects, and four strengths. Each strength setter caps its input at 100, so 150 is
 * stored as 100 and 40 stays 40. A ushort cannot be negative, so a strength set through its setter
 * stays between 0 and 100. A default instance has every strength at 0 and both flags false.
 */
using System;
using System.Linq;
using BravoTor;

namespace BravoTor
{
    /// <summary>
    /// Wrapper for all parameters that need to be sent to the driver
    /// </summary>
    public struct FW_SETTINGS
    {
        /// <summary>
        /// This is a struct field inside a struct, so copying FW_SETTINGS copies these values, and
        /// changes to a copy do not reach the original.
        /// </summary>
        public FW_SETTINGS_FFB ForceFeedback;
        
        public struct FW_SETTINGS_FFB
        {
          
            bool enable;
            public bool Enable
            {
                get { return enable; }
                set { enable = value; }
            }

            ushort overallStrength;
            public ushort OverallStrength
            {
                get { return overallStrength; }
                set
                {
                    // Math.Min uses its ushort overload here, so the result is already in range
                    // and the cast loses no data.
                    overallStrength = (ushort)Math.Min(value,(ushort)100);
                }
            }


            ushort damperStrength;
            public ushort DamperStrength
            {
                get { return damperStrength; }
                set
                {
                    damperStrength = (ushort)Math.Min(value, (ushort)100); ;
                }
            }

            ushort springStrength;
            public ushort SpringStrength
            {
                get { return springStrength; }
                set
                {
                    springStrength = (ushort)Math.Min(value, (ushort)100); ;
                }
            }

            ushort constantStrength;
            public ushort ConstantStrength
            {
                get { return constantStrength; }
                set
                {
                    constantStrength = (ushort)Math.Min(value, (ushort)100); ;
                }
            }


            bool allowGames;
            public bool AllowGames
            {
                get { return allowGames; }
                set { allowGames = value; }
            }
        }

    }
}
