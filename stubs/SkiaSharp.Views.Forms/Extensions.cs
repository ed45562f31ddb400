// Stand-in for SkiaSharp.Views.Forms (not served by the registry): only the members TrainMemory calls.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// Conversions between Xamarin.Forms and SkiaSharp colours.
    /// </summary>
    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
