using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace FendaTor
{
    /// <summary>
    /// D-pad hat values as the device reports them (8 = released), and the thumb encoder
    /// directions between them.
    /// </summary>
    public static class DIRECTION
    {
        public const int NORTH              = 0;
        public const int NORTH_EAST         = 1;
        public const int EAST               = 2;
        public const int SOUTH_EAST         = 3;
        public const int SOUTH              = 4;
        public const int SOUTH_WEST         = 5;
        public const int WEST               = 6;
        public const int NORTH_WEST         = 7;
        public const int NONE               = 8;
        public const int NORTH_EAST_EAST    = 9;
        public const int SOUTH_EAST_EAST    = 10;
        public const int SOUTH_WEST_WEST    = 11;
        public const int NORTH_WEST_WEST    = 12;
    }

    /// <summary>
    /// Radii of the joystick rings, on axes centred to about -127..127.
    /// </summary>
    public static class CIRCLES
    {
        public const double CENTER  = 20.0;
        public const double CIRCLE1 = 80.0;
    }

    /// <summary>
    /// Angle bounds {upper, lower} in degrees of the eight segments of the inner ring, counted
    /// counter-clockwise from north. SEGMENT03 spans the +-180 degree seam.
    /// </summary>
    public static class SEGMENTS_CIRCLE1
    {
        public static readonly double[] SEGMENT01 = { 112.5, 67.5 };
        public static readonly double[] SEGMENT02 = { 157.5, 112.5 };
        public static readonly double[] SEGMENT03 = { -157.5, 157.5 };
        public static readonly double[] SEGMENT04 = { -112.5, -157.5 };
        public static readonly double[] SEGMENT05 = { -67.5, -112.5 };
        public static readonly double[] SEGMENT06 = { -22.5, -67.5 };
        public static readonly double[] SEGMENT07 = { 22.5, -22.5 };
        public static readonly double[] SEGMENT08 = { 67.5, 22.5 };
    }

    /// <summary>
    /// The sixteen segments of the outer ring, the same way; SEGMENT05 spans the seam.
    /// </summary>
    public static class SEGMENTS_CIRCLE2
    {
        public static readonly double[] SEGMENT01 = { 101.25, 78.75 };
        public static readonly double[] SEGMENT02 = { 123.75, 101.25 };
        public static readonly double[] SEGMENT03 = { 146.25, 123.75 };
        public static readonly double[] SEGMENT04 = { 168.75, 146.25 };
        public static readonly double[] SEGMENT05 = { -168.75, 168.75 };
        public static readonly double[] SEGMENT06 = { -146.25, -168.75 };
        public static readonly double[] SEGMENT07 = { -123.75, -146.25 };
        public static readonly double[] SEGMENT08 = { -101.25, -123.75 };
        public static readonly double[] SEGMENT09 = { -78.75, -101.25 };
        public static readonly double[] SEGMENT10 = { -56.25, -78.75 };
        public static readonly double[] SEGMENT11 = { -33.75, -56.25 };
        public static readonly double[] SEGMENT12 = { -11.25, -33.75 };
        public static readonly double[] SEGMENT13 = { 11.25, -11.25 };
        public static readonly double[] SEGMENT14 = { 33.75, 11.25 };
        public static readonly double[] SEGMENT15 = { 56.25, 33.75 };
        public static readonly double[] SEGMENT16 = { 78.75, 56.25 };
    }

    public class PolarCoord
    {
        public double Radius { get; set; }
        /// <summary>
        /// Degrees, -180 to 180, 0 pointing east.
        /// </summary>
        public double Angle { get; set; }
    }

    public class CartesianCoord
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PolarCoord ToPolarCoord()
        {
            return new PolarCoord()
            {
                Radius = Math.Sqrt((X * X) + (Y * Y)),
                Angle = Math.Atan2(Y, X) * 180.0 / Math.PI
            };
        }
    }

    public static class FSVisualExtensions
    {
        /// <summary>
        /// The visual children of a visual; with Recursive also theirs.
        /// </summary>
        public static IEnumerable<Visual> GetChildren(this Visual Parent, bool Recursive)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(Parent); i++)
            {
                Visual child = VisualTreeHelper.GetChild(Parent, i) as Visual;
                if (null == child)
                {
                    continue;
                }

                yield return child;

                if (Recursive)
                {
                    foreach (Visual grandChild in child.GetChildren(true))
                    {
                        yield return grandChild;
                    }
                }
            }
        }
    }
}
