// Stand-in for Windows.Graphics.Imaging: decodes, scales and encodes images with SkiaSharp.
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SkiaSharp;
using Windows.Storage.Streams;

namespace Windows.Graphics.Imaging
{
    public enum BitmapPixelFormat { Bgra8 = 87 }
    public enum BitmapAlphaMode { Straight = 1 }
    public enum ExifOrientationMode { IgnoreExifOrientation = 0 }
    public enum ColorManagementMode { DoNotColorManage = 0 }
    public enum BitmapInterpolationMode { Fant = 3 }

    public sealed class BitmapTransform
    {
        public uint ScaledWidth { get; set; }
        public uint ScaledHeight { get; set; }
        public BitmapInterpolationMode InterpolationMode { get; set; }
    }

    public sealed class PixelDataProvider
    {
        readonly byte[] _pixels;
        internal PixelDataProvider(byte[] pixels) { _pixels = pixels; }
        public byte[] DetachPixelData() => _pixels;
    }

    public sealed class BitmapDecoder
    {
        readonly SKBitmap _bitmap;

        BitmapDecoder(SKBitmap bitmap) { _bitmap = bitmap; }

        /// <summary>Throws when the stream holds no readable image.</summary>
        public static Task<BitmapDecoder> CreateAsync(IRandomAccessStream stream) => Task.FromResult(new BitmapDecoder(
            SKBitmap.Decode(((FileRandomAccessStream)stream).Stream) ?? throw new ArgumentException("The stream holds no image that can be decoded.")));

        public uint PixelWidth => (uint)_bitmap.Width;
        public uint PixelHeight => (uint)_bitmap.Height;

        /// <summary>Bgra8 pixels with straight alpha, scaled to the transform's size.</summary>
        public Task<PixelDataProvider> GetPixelDataAsync(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, BitmapTransform transform,
            ExifOrientationMode exifOrientationMode, ColorManagementMode colorManagementMode)
        {
            // The pixel format, alpha mode, orientation and colour arguments and the transform's
            // InterpolationMode are ignored, so the output is always Bgra8 with straight alpha and
            // linear sampling.
            var info = new SKImageInfo((int)transform.ScaledWidth, (int)transform.ScaledHeight, SKColorType.Bgra8888, SKAlphaType.Unpremul);
            using var scaled = _bitmap.Resize(info, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
            return Task.FromResult(new PixelDataProvider(scaled.Bytes));
        }
    }

    public sealed class BitmapEncoder
    {
        readonly IRandomAccessStream _stream;
        SKBitmap _bitmap;

        BitmapEncoder(IRandomAccessStream stream) { _stream = stream; }

        public static Guid PngEncoderId { get; } = new Guid("27949969-876a-41d7-9447-568f6a35a4dc");

        /// <summary>
        /// Encoders other than PNG throw here, while UWP also offers JPEG, BMP, GIF and TIFF
        /// encoders.
        /// </summary>
        public static Task<BitmapEncoder> CreateAsync(Guid encoderId, IRandomAccessStream stream) => encoderId == PngEncoderId
            ? Task.FromResult(new BitmapEncoder(stream))
            : throw new ArgumentException("Only the PNG encoder is known here.", nameof(encoderId));

        public void SetPixelData(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, uint width, uint height, double dpiX, double dpiY, byte[] pixels)
        {
            _bitmap = new SKBitmap(new SKImageInfo((int)width, (int)height, SKColorType.Bgra8888, SKAlphaType.Unpremul));
            Marshal.Copy(pixels, 0, _bitmap.GetPixels(), (int)(width * height * 4));
        }

        /// <summary>Writes the pixels as a PNG to the stream.</summary>
        public Task FlushAsync()
        {
            var stream = ((FileRandomAccessStream)_stream).Stream;
            _bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
            stream.Flush();
            return Task.CompletedTask;
        }
    }
}
