using System.Windows.Media;

namespace Oblatix.CyveTor.Client.Main.Logic
{
    /// <summary>
    /// Colours of the client's WPF views as integers.
    /// </summary>
    public static class ClientColorHelper
    {
        /// <summary>The colour as 0xAARRGGBB.</summary>
        public static int ToArgb(Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }
    }
}
