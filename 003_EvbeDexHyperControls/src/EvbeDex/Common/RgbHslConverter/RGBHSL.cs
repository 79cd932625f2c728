using System;
using System.Drawing;

namespace EvbeDex.Common.RgbHslConverter
{
    /// <summary>
    /// Changes a colour's brightness (HSL lightness) and keeps its hue and saturation.
    /// </summary>
    public static class RGBHSL
    {
        /// <summary>
        /// The colour with its lightness set to brightness, from 0 (black) to 1 (white).
        /// </summary>
        public static Color SetBrightness(Color color, double brightness)
        {
            return FromHsl(color.A, color.GetHue() / 360.0, color.GetSaturation(), Clamp(brightness));
        }

        /// <summary>
        /// The colour with its lightness multiplied by factor.
        /// </summary>
        public static Color ModifyBrightness(Color color, double factor)
        {
            return FromHsl(color.A, color.GetHue() / 360.0, color.GetSaturation(), Clamp(color.GetBrightness() * factor));
        }

        private static double Clamp(double value)
        {
            return Math.Max(0, Math.Min(1, value));
        }

        private static Color FromHsl(int alpha, double hue, double saturation, double lightness)
        {
            if (saturation == 0)
            {
                int grey = (int)Math.Round(lightness * 255);
                return Color.FromArgb(alpha, grey, grey, grey);
            }
            double q = lightness < 0.5 ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
            double p = 2 * lightness - q;
            return Color.FromArgb(alpha, Channel(p, q, hue + 1 / 3.0), Channel(p, q, hue), Channel(p, q, hue - 1 / 3.0));
        }

        private static int Channel(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            double value = t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p;
            return (int)Math.Round(value * 255);
        }
    }
}
