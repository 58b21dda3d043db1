// Stand-in for Android.Graphics: bitmaps, decoding, canvas, matrix and colours, handed on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { argb = (uint)((a << 24) | (r << 16) | (g << 8) | b); }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red", which Android accepts, fail here, and a string of any
            // length other than 7 is read as given, where Android throws.
            uint value = Convert.ToUInt32(colorString.TrimStart('#'), 16);
            if (colorString.Length == 7) { value |= 0xFF000000; }
            return new Color((int)(value >> 16) & 255, (int)(value >> 8) & 255, (int)value & 255, (int)(value >> 24));
        }

        public SKColor ToSKColor() { return new SKColor(argb); }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
        public float X;
        public float Y;
    }

    public class Paint : Java.Lang.Object
    {
        [Flags]
        public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2 }

        public Paint() { }
        /// <summary>
        /// Only FilterBitmap is kept, and ToSKPaint turns it into anti-aliasing, so the AntiAlias
        /// flag is ignored, unlike Android.
        /// </summary>
        public Paint(PaintFlags flags) { FilterBitmap = (flags & PaintFlags.FilterBitmap) != 0; }

        public bool FilterBitmap { get; set; }
        internal SKPaint ToSKPaint() { return new SKPaint { IsAntialias = FilterBitmap }; }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value = SKMatrix.Identity;

        public Matrix() { }
        public Matrix(Matrix source) { Value = source.Value; }

        public void Set(Matrix source) { Value = source.Value; }
        public bool PostTranslate(float dx, float dy) { Value = Value.PostConcat(SKMatrix.CreateTranslation(dx, dy)); return true; }
        public bool PostScale(float sx, float sy, float px, float py) { Value = Value.PostConcat(SKMatrix.CreateScale(sx, sy, px, py)); return true; }
        public bool PreScale(float sx, float sy, float px, float py) { Value = Value.PreConcat(SKMatrix.CreateScale(sx, sy, px, py)); return true; }
        public void SetScale(float sx, float sy) { Value = SKMatrix.CreateScale(sx, sy); }
        public void SetRotate(float degrees, float px, float py) { Value = SKMatrix.CreateRotationDegrees(degrees, px, py); }

    }

    public class Bitmap : Java.Lang.Object
    {
        public class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            internal readonly SKEncodedImageFormat Format;
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
        }

        internal SKBitmap Sk;

        internal Bitmap(SKBitmap bitmap) { Sk = bitmap; }

        public int Width { get { return Sk.Width; } }
        public int Height { get { return Sk.Height; } }
        public bool IsRecycled { get; private set; }

        SKBitmap Live { get { if (IsRecycled) { throw new InvalidOperationException("Canvas: trying to use a recycled bitmap"); } return Sk; } }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)));
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.Live.Resize(new SKImageInfo(dstWidth, dstHeight, SKColorType.Rgba8888, SKAlphaType.Premul),
                filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest)));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (SKData data = Live.Encode(format.Format, quality))
            {
                data.SaveTo(stream);
            }
            return true;
        }

        public void Recycle()
        {
            // This only marks the bitmap and its pixels stay; later use through Live or DrawBitmap
            // throws. Android frees the pixels.
            IsRecycled = true;
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize = 1;
            public int OutWidth;
            public int OutHeight;
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) { return DecodeByteArray(data, offset, length, null); }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            using (MemoryStream stream = new MemoryStream(data, offset, length)) { return Decode(stream, opts); }
        }

        public static Bitmap DecodeFile(string pathName) { return DecodeFile(pathName, null); }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName)) { return null; }
            using (Stream stream = File.OpenRead(pathName)) { return Decode(stream, opts); }
        }

        public static Bitmap DecodeStream(Stream stream) { return Decode(stream, null); }

        /// <summary>null for what is no image; with InJustDecodeBounds only the size; InSampleSize takes every Nth pixel.</summary>
        static Bitmap Decode(Stream stream, Options opts)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            using (SKCodec codec = SKCodec.Create(copy))
            {
                if (codec == null) { return null; }
                int sample = Math.Max(1, opts == null ? 1 : opts.InSampleSize);
                SKImageInfo info = codec.Info;
                if (opts != null)
                {
                    // Any sample size is used as it is, where Android rounds it down to a power of
                    // two. The bounds are scaled even with InJustDecodeBounds, where Android
                    // reports the full size. A width of 1000 with a sample of 3 gives (1000 + 2) /
                    // 3 = 334 here, against 1000 for bounds alone and 500 for a decoded bitmap on
                    // Android.
                    opts.OutWidth = (info.Width + sample - 1) / sample;
                    opts.OutHeight = (info.Height + sample - 1) / sample;
                    if (opts.InJustDecodeBounds) { return null; }
                }
                SKBitmap full = SKBitmap.Decode(codec, new SKImageInfo(info.Width, info.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
                if (sample == 1) { return new Bitmap(full); }
                using (full)
                {
                    return new Bitmap(full.Resize(new SKImageInfo((info.Width + sample - 1) / sample, (info.Height + sample - 1) / sample, SKColorType.Rgba8888, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Nearest)));
                }
            }
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
        public int Width() { return Right - Left; }
        public int Height() { return Bottom - Top; }
    }

    public class Canvas : Java.Lang.Object
    {
        internal readonly SKCanvas SKCanvas;

        public Canvas(Bitmap bitmap) { SKCanvas = new SKCanvas(bitmap.Sk); }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            if (bitmap.IsRecycled) { throw new InvalidOperationException("Canvas: trying to use a recycled bitmap"); }
            int saved = SKCanvas.Save();
            SKCanvas.Concat(in matrix.Value);
            using (SKPaint sk = (paint ?? new Paint()).ToSKPaint())
            {
                SKCanvas.DrawImage(SKImage.FromBitmap(bitmap.Sk), 0, 0, new SKSamplingOptions(SKFilterMode.Linear), sk);
            }
            SKCanvas.RestoreToCount(saved);
            SKCanvas.Flush();
        }

    }
}
