using System;

namespace Oblatix.CyveTor.Shared.Helpers
{
    /// <summary>
    /// A random colour drawn from a seed made of a text: the same text gets the same colour in every run.
    /// </summary>
    public static class RandomColorGenerator
    {
        public static int GetRandomColor(string seedText)
        {
            var seed = 17;
            foreach (var character in seedText ?? string.Empty)
            {
                seed = unchecked(seed * 31 + character);
            }

            var random = new Random(seed);
            return ColorHelper.RgbValuesToColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
        }
    }
}
