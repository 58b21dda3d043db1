// Stand-in for Android.Graphics.Drawables: bitmap, colour and frame-animation drawables.
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; private set; } = new Rect();
        public virtual int IntrinsicWidth { get { return -1; } }
        public virtual int IntrinsicHeight { get { return -1; } }
        public object Callback { get; private set; }

        public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); }
        public void SetCallback(object callback) { Callback = callback; }

        public virtual void Draw(Canvas canvas) { }

        /// <summary>A bitmap drawable of the decoded stream, or null when it holds no image.</summary>
        public static Drawable CreateFromStream(Stream stream, string srcName)
        {
            Bitmap bitmap = BitmapFactory.DecodeStream(stream);
            return bitmap == null ? null : new BitmapDrawable(bitmap);
        }
    }

    /// <summary>Its bitmap stretched over its bounds.</summary>
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; private set; }
        public override int IntrinsicWidth { get { return Bitmap == null ? -1 : Bitmap.Width; } }
        public override int IntrinsicHeight { get { return Bitmap == null ? -1 : Bitmap.Height; } }

        public override void Draw(Canvas canvas)
        {
            if (Bitmap == null) { return; }
            Matrix matrix = new Matrix();
            matrix.SetScale(Bounds.Width() / (float)Bitmap.Width, Bounds.Height() / (float)Bitmap.Height);
            matrix.PostTranslate(Bounds.Left, Bounds.Top);
            canvas.DrawBitmap(Bitmap, matrix, new Paint(Paint.PaintFlags.FilterBitmap));
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; private set; }

        public override void Draw(Canvas canvas)
        {
            using (SKPaint paint = new SKPaint { Color = Color.ToSKColor() })
            {
                canvas.SKCanvas.DrawRect(Bounds.Left, Bounds.Top, Bounds.Width(), Bounds.Height(), paint);
            }
        }
    }

    /// <summary>Frames shown one after another, each for its duration, while running.</summary>
    public class AnimationDrawable : Drawable
    {
        readonly List<KeyValuePair<Drawable, int>> frames = new List<KeyValuePair<Drawable, int>>();
        DateTime started;

        public bool OneShot { get; set; }
        public bool IsRunning { get; private set; }

        public void AddFrame(Drawable frame, int duration) { frames.Add(new KeyValuePair<Drawable, int>(frame, duration)); }

        public void Start() { started = DateTime.UtcNow; IsRunning = true; }
        public void Stop() { IsRunning = false; }

        /// <summary>The frame showing now: the first one when stopped.</summary>
        public Drawable Current
        {
            get
            {
                if (frames.Count == 0) { return null; }
                // A stopped animation shows its first frame here, while Android's stop keeps
                // whichever frame was showing.
                if (!IsRunning) { return frames[0].Key; }
                int total = 0;
                foreach (var frame in frames) { total += frame.Value; }
                // The frame comes from wall-clock time at each read, and nothing asks the callback
                // to redraw, whereas Android advances frames by scheduling through the callback.
                // With frames of 100 and 200 ms, a read 250 ms after Start gives the second frame.
                double elapsed = (DateTime.UtcNow - started).TotalMilliseconds;
                elapsed = OneShot ? Math.Min(elapsed, total - 1) : elapsed % Math.Max(1, total);
                foreach (var frame in frames)
                {
                    if (elapsed < frame.Value) { return frame.Key; }
                    elapsed -= frame.Value;
                }
                return frames[frames.Count - 1].Key;
            }
        }

        public override int IntrinsicWidth { get { return Current == null ? -1 : Current.IntrinsicWidth; } }
        public override int IntrinsicHeight { get { return Current == null ? -1 : Current.IntrinsicHeight; } }

        public override void Draw(Canvas canvas)
        {
            Drawable frame = Current;
            if (frame == null) { return; }
            frame.SetBounds(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
            frame.Draw(canvas);
        }
    }
}
