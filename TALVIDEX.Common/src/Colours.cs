using System;
using System.Drawing;

namespace TALVIDEX.Common
{
    /// <summary>
    /// Colour helpers: the application-rate colour ramp and known-colour names.
    /// </summary>
    public static class Colours
    {
        // Ramp stops from 0 to 100 percent: pale yellow, green, teal, dark blue.
        private static readonly Color[] rampColours = new Color[] {
            Color.FromArgb(255, 255, 204),
            Color.FromArgb(120, 198, 121),
            Color.FromArgb(65, 182, 196),
            Color.FromArgb(8, 29, 88)
        };

        /// <summary>
        /// Colour for a percentage 0 to 100, blended between the ramp stops; values outside the range
        /// (or NaN) take the nearer end.
        /// </summary>
        public static Color GetBlendedColor(double percent)
        {
            if (double.IsNaN(percent) || percent < 0)
                percent = 0;
            if (percent > 100)
                percent = 100;

            double pos = percent / 100.0 * (rampColours.Length - 1);
            int i = (int)Math.Floor(pos);
            if (i >= rampColours.Length - 1)
                return rampColours[rampColours.Length - 1];
            double t = pos - i;
            Color a = rampColours[i];
            Color b = rampColours[i + 1];
            return Color.FromArgb(
                (int)Math.Round(a.R + (b.R - a.R) * t),
                (int)Math.Round(a.G + (b.G - a.G) * t),
                (int)Math.Round(a.B + (b.B - a.B) * t));
        }

        /// <summary>
        /// Name of the first named (non-system) colour whose ARGB value is argb, or "" when none is.
        /// </summary>
        public static string GetKnownColor(int argb)
        {
            foreach (KnownColor kc in Enum.GetValues(typeof(KnownColor)))
            {
                Color c = Color.FromKnownColor(kc);
                if (!c.IsSystemColor && c.ToArgb() == argb)
                    return c.Name;
            }
            return "";
        }
    }
}
