// Stand-in for SkiaSharp.Views.Forms (not served by the registry): only the members TrainMemory calls.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// An image source that holds a drawn SKBitmap.
    /// </summary>
    public sealed class SKBitmapImageSource : ImageSource
    {
        public static readonly BindableProperty BitmapProperty =
            BindableProperty.Create(nameof(Bitmap), typeof(SKBitmap), typeof(SKBitmapImageSource));

        public SKBitmap Bitmap
        {
            get => (SKBitmap)GetValue(BitmapProperty);
            set => SetValue(BitmapProperty, value);
        }

        public override bool IsEmpty => Bitmap == null;

        public static explicit operator SKBitmapImageSource(SKBitmap bitmap)
        {
            return new SKBitmapImageSource { Bitmap = bitmap };
        }
    }
}
