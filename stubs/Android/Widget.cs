// Stand-in for Android.Widget: the widgets the project's screens use, with their layout rules,
// text, images, scrolling, the sliding drawer and the view flipper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using SkiaSharp;

namespace Android.Widget
{
    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

    public class TextView : View
    {
        string text = "";
        Color textColor = Color.Black;

        public TextView(Context context) : base(context) { TextSize = 14; }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TextSize = 14;
            if (attrs == null) { return; }
            // The text is taken as written, so a @string/ reference shows literally here, where
            // Android resolves it to the string resource.
            text = attrs.GetAttributeValue(null, "text") ?? "";
            string size = attrs.GetAttributeValue(null, "textSize");
            if (size != null) { TextSize = LayoutInflater.Dimension(size); }
            string color = attrs.GetAttributeValue(null, "textColor");
            if (color != null) { textColor = Color.ParseColor(color); }
        }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public TextView(IntPtr javaReference, JniHandleOwnership transfer) : this(Android.App.Application.Context) { }

        public virtual string Text { get { return text; } set { text = value ?? ""; } }
        public float TextSize { get; set; }

        public void SetTextColor(Color color) { textColor = color; }
        /// <summary>
        /// Empty, so drawn text gets no shadow here, unlike Android.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }

        float CharWidth { get { return TextSize * 0.6f; } }
        float LineHeight { get { return TextSize * 1.25f; } }

        /// <summary>The text wrapped at whole characters to the view's width.</summary>
        List<string> Lines(int width)
        {
            // Android breaks lines at word boundaries using real glyph widths; here each character
            // counts as 0.6 of the text size, so a 168-pixel view at TextSize 14 (8.4 each) fits
            // 20 characters per line, cut mid-word.
            int perLine = Math.Max(1, (int)(width / CharWidth));
            List<string> lines = new List<string>();
            foreach (string paragraph in Text.Split('\n'))
            {
                for (int i = 0; i == 0 || i < paragraph.Length; i += perLine) { lines.Add(paragraph.Substring(i, Math.Min(perLine, paragraph.Length - i))); }
            }
            return lines;
        }

        protected override int MeasureWidth(int available)
        {
            using (SKFont font = new SKFont(SKTypeface.Default, TextSize))
            {
                return Math.Min(available, (int)Math.Ceiling(Text.Split('\n').Max(l => font.MeasureText(l))));
            }
        }
        protected override int MeasureHeight(int width) { return (int)Math.Ceiling(Lines(width).Count * LineHeight); }

        protected override void OnDraw(Canvas canvas)
        {
            using (SKPaint paint = new SKPaint { Color = textColor.ToSKColor(), IsAntialias = true })
            using (SKFont font = new SKFont(SKTypeface.Default, TextSize))
            {
                float y = TextSize;
                foreach (string line in Lines(Width))
                {
                    canvas.SKCanvas.DrawText(line, 0, y, font, paint);
                    y += LineHeight;
                }
            }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A touch focuses the field and brings up the keyboard.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (Enabled && e.ActionMasked == MotionEventActions.Up)
            {
                RequestFocus();
                Android.Views.InputMethods.InputMethodManager.KeyboardShown = true;
            }
            return true;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            string src = attrs == null ? null : attrs.GetAttributeValue(null, "src");
            if (src != null) { Drawable = ResourceTable.LoadDrawable(src); }
        }

        public Drawable Drawable { get; private set; }


        protected override int MeasureWidth(int available) { return Drawable != null ? Math.Min(available, Drawable.IntrinsicWidth) : base.MeasureWidth(available); }
        protected override int MeasureHeight(int width) { return Drawable != null ? Drawable.IntrinsicHeight : base.MeasureHeight(width); }

        protected override void OnDraw(Canvas canvas)
        {
            if (Drawable == null) { return; }
            Drawable.SetBounds(0, 0, Width, Height);
            Drawable.Draw(canvas);
        }
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual int Max { get; set; } = 100;

        /// <summary>Kept within 0..Max, as a device's progress bar keeps it.</summary>
        public virtual int Progress
        {
            get { return progress; }
            set { progress = Math.Max(0, Math.Min(value, Max)); }
        }

        protected override void OnDraw(Canvas canvas)
        {
            using (SKPaint paint = new SKPaint { Color = SKColors.SteelBlue })
            {
                canvas.SKCanvas.DrawRect(0, 0, Max > 0 ? Width * (float)Progress / Max : 0, Height, paint);
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public GravityFlags Gravity { get; set; }
        }

        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override MarginLayoutParams MakeLayoutParams(ViewGroup.LayoutParams source)
        {
            if (source is LayoutParams) { return (LayoutParams)source; }
            LayoutParams lp = new LayoutParams(source);
            XElement element = (source as MarginLayoutParams)?.Element;
            string gravity = element == null ? null : new XmlAttributeSet(element).GetAttributeValue(null, "layout_gravity");
            if (gravity != null)
            {
                foreach (string part in gravity.Split('|'))
                {
                    // Each part must name a GravityFlags member once underscores are dropped, so
                    // values Android accepts such as fill, start or end throw ArgumentException
                    // here.
                    lp.Gravity |= (GravityFlags)Enum.Parse(typeof(GravityFlags), part.Replace("_", ""), true);
                }
            }
            return lp;
        }

        internal override int ChildLeft(View child)
        {
            LayoutParams lp = (LayoutParams)child.LayoutParameters;
            if (((int)lp.Gravity & 7) == (int)GravityFlags.Right) { return Width - child.Width - lp.RightMargin; }
            if (((int)lp.Gravity & 7) == (int)GravityFlags.CenterHorizontal) { return (Width - child.Width) / 2; }
            return lp.LeftMargin;
        }

        internal override int ChildTop(View child)
        {
            LayoutParams lp = (LayoutParams)child.LayoutParameters;
            if (((int)lp.Gravity & 0x70) == (int)GravityFlags.Bottom) { return Height - child.Height - lp.BottomMargin; }
            if (((int)lp.Gravity & 0x70) == (int)GravityFlags.CenterVertical) { return (Height - child.Height) / 2; }
            return lp.TopMargin;
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            internal readonly Dictionary<string, string> Rules = new Dictionary<string, string>();

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }

        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override MarginLayoutParams MakeLayoutParams(ViewGroup.LayoutParams source)
        {
            if (source is LayoutParams) { return (LayoutParams)source; }
            LayoutParams lp = new LayoutParams(source);
            XElement element = (source as MarginLayoutParams)?.Element;
            if (element != null)
            {
                foreach (XAttribute rule in element.Attributes().Where(a => a.Name.LocalName.StartsWith("layout_") && !a.Name.LocalName.StartsWith("layout_margin")))
                {
                    lp.Rules[rule.Name.LocalName] = rule.Value;
                }
            }
            return lp;
        }

        View Sibling(LayoutParams lp, string rule)
        {
            string value;
            if (!lp.Rules.TryGetValue(rule, out value)) { return null; }
            int id = ResourceTable.Id(value.Substring(value.IndexOf('/') + 1));
            for (int i = 0; i < ChildCount; i++) { if (GetChildAt(i).Id == id) { return GetChildAt(i); } }
            return null;
        }

        bool Rule(LayoutParams lp, string rule) { string value; return lp.Rules.TryGetValue(rule, out value) && value == "true"; }

        /// <summary>
        /// Only toRightOf, alignParentRight and the centring rules place a child horizontally here,
        /// and only below, alignParentBottom and centring vertically; rules such as layout_above,
        /// layout_toLeftOf or layout_alignTop are stored but ignored, though Android honours them.
        /// </summary>
        internal override int ChildLeft(View child)
        {
            LayoutParams lp = (LayoutParams)child.LayoutParameters;
            View left = Sibling(lp, "layout_toRightOf");
            if (left != null) { return left.Right + ((MarginLayoutParams)left.LayoutParameters).RightMargin + lp.LeftMargin; }
            if (Rule(lp, "layout_alignParentRight")) { return Width - child.Width - lp.RightMargin; }
            if (Rule(lp, "layout_centerHorizontal") || Rule(lp, "layout_centerInParent")) { return (Width - child.Width) / 2; }
            return lp.LeftMargin;
        }

        internal override int ChildTop(View child)
        {
            LayoutParams lp = (LayoutParams)child.LayoutParameters;
            View above = Sibling(lp, "layout_below");
            if (above != null) { return above.Bottom + ((MarginLayoutParams)above.LayoutParameters).BottomMargin + lp.TopMargin; }
            if (Rule(lp, "layout_alignParentBottom")) { return Height - child.Height - lp.BottomMargin; }
            if (Rule(lp, "layout_centerVertical") || Rule(lp, "layout_centerInParent")) { return (Height - child.Height) / 2; }
            return lp.TopMargin;
        }
    }

    /// <summary>Shows its one child from ScrollY down; scrolling stops at the child's end.</summary>
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// There is no drag or fling scrolling here: ScrollY changes only through ScrollTo and
        /// ScrollBy, where a device's ScrollView also scrolls when dragged.
        /// </summary>
        public int ScrollY { get; private set; }

        public void ScrollBy(int x, int y) { ScrollTo(0, ScrollY + y); }

        public void ScrollTo(int x, int y)
        {
            View child = GetChildAt(0);
            int max = child == null ? 0 : Math.Max(0, child.Height - Height);
            int old = ScrollY;
            ScrollY = Math.Max(0, Math.Min(y, max));
            if (ScrollY != old) { OnScrollChanged(0, ScrollY, 0, old); }
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        protected override void DispatchDraw(Canvas canvas)
        {
            int saved = canvas.SKCanvas.Save();
            canvas.SKCanvas.Translate(0, -ScrollY);
            base.DispatchDraw(canvas);
            canvas.SKCanvas.RestoreToCount(saved);
        }
    }

    /// <summary>A drawer of a handle and a content view: a tap on the handle opens or closes it.</summary>
    public class SlidingDrawer : ViewGroup
    {
        readonly int handleId;
        readonly int contentId;
        View handle;
        View content;

        public SlidingDrawer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            string handleName = attrs.GetAttributeValue(null, "handle");
            string contentName = attrs.GetAttributeValue(null, "content");
            handleId = ResourceTable.Id(handleName.Substring(handleName.IndexOf('/') + 1));
            contentId = ResourceTable.Id(contentName.Substring(contentName.IndexOf('/') + 1));
        }

        public event EventHandler DrawerOpen;
        public event EventHandler DrawerClose;

        public bool IsOpened { get; private set; }

        protected override void OnFinishInflate()
        {
            handle = FindViewById(handleId);
            content = FindViewById(contentId);
            content.Visibility = ViewStates.Gone;
            handle.Click += delegate { AnimateToggle(); };
        }

        /// <summary>
        /// Opening and closing take effect at once with no sliding here; Android animates the
        /// drawer and raises DrawerOpen or DrawerClose when it settles.
        /// </summary>
        public void AnimateToggle() { if (IsOpened) { AnimateClose(); } else { AnimateOpen(); } }
        public void AnimateOpen() { Open(); }
        public void AnimateClose() { Close(); }

        public void Open()
        {
            if (IsOpened) { return; }
            IsOpened = true;
            content.Visibility = ViewStates.Visible;
            if (DrawerOpen != null) { DrawerOpen(this, EventArgs.Empty); }
        }

        public void Close()
        {
            if (!IsOpened) { return; }
            IsOpened = false;
            content.Visibility = ViewStates.Gone;
            if (DrawerClose != null) { DrawerClose(this, EventArgs.Empty); }
        }

        internal override MarginLayoutParams MakeLayoutParams(ViewGroup.LayoutParams source) { return source as MarginLayoutParams ?? new MarginLayoutParams(source); }

        internal override int ChildLeft(View child) { return 0; }

        /// <summary>Closed, the handle sits at the drawer's bottom; open, at its top with the content below.</summary>
        internal override int ChildTop(View child)
        {
            if (child == handle) { return IsOpened ? 0 : Height - handle.Height; }
            return handle.Height;
        }
    }

    /// <summary>Shows one child at a time; ShowNext moves on with the in and out animations.</summary>
    public class ViewAnimator : FrameLayout
    {
        int displayed;

        public ViewAnimator(Context context) : base(context) { }
        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Animation InAnimation { get; set; }
        public Animation OutAnimation { get; set; }
        public View CurrentView { get { return GetChildAt(displayed); } }

        public int DisplayedChild
        {
            get { return displayed; }
            set
            {
                View old = CurrentView;
                displayed = ChildCount == 0 ? 0 : (value + ChildCount) % ChildCount;
                if (old != null && old != CurrentView)
                {
                    old.Visibility = ViewStates.Gone;
                    // The outgoing view is already Gone when its out animation starts, and this
                    // stub draws only Visible children, so the animation is never seen; on Android
                    // the animating child is still drawn.
                    if (OutAnimation != null) { old.StartAnimation(OutAnimation); }
                }
                if (CurrentView != null)
                {
                    CurrentView.Visibility = ViewStates.Visible;
                    if (InAnimation != null) { CurrentView.StartAnimation(InAnimation); }
                }
            }
        }

        public override void AddView(View child, ViewGroup.LayoutParams lp)
        {
            base.AddView(child, lp);
            if (ChildCount - 1 != displayed) { child.Visibility = ViewStates.Gone; }
        }

        public void ShowNext() { DisplayedChild = displayed + 1; }
    }

    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper(Context context) : base(context) { }
        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
