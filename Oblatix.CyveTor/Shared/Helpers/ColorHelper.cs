using System;
using System.Globalization;

namespace Oblatix.CyveTor.Shared.Helpers
{
    /// <summary>
    /// Colours are kept as RGB integers: 0xRRGGBB.
    /// </summary>
    public static class ColorHelper
    {
        public static int RgbValuesToColor(byte red, byte green, byte blue)
        {
            return (red << 16) | (green << 8) | blue;
        }

        /// <summary>The colour of an HTML colour text, "#RRGGBB" or "#AARRGGBB" (the alpha is dropped).</summary>
        public static int ToRgb(string color)
        {
            var hex = color.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                throw new FormatException($"'{color}' is not a colour of the form #RRGGBB.");
            }

            return int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture) & 0xFFFFFF;
        }

        /// <summary>The colour of an HTML colour text with its alpha, 0xAARRGGBB; "#RRGGBB" is opaque.</summary>
        public static int ToArgb(string color)
        {
            var hex = color.TrimStart('#');
            var alpha = hex.Length == 8 ? int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) : 0xFF;
            return (alpha << 24) | ToRgb(color);
        }
    }
}
