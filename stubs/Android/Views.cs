// Stand-in for Android.Views: views laid out from their layout params, drawn through SkiaSharp,
// with touch, key and click dispatch; the inflater that builds them from Resources/layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using SkiaSharp;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum SoftInput { AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6 }

    public enum Keycode { Back = 4, Enter = 66 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; private set; }
        public Keycode KeyCode { get; private set; }
    }

    /// <summary>A touch with one or more pointers, in the coordinates of the view it is given to.</summary>
    public class MotionEvent : Java.Lang.Object
    {
        readonly PointF[] points;

        MotionEvent(MotionEventActions action, int actionIndex, PointF[] points)
        {
            ActionMasked = action;
            ActionIndex = actionIndex;
            this.points = points;
        }

        /// <summary>
        /// The down time, event time and meta state are dropped here, and the event always holds
        /// one pointer at index 0; Android keeps those times and the meta state for its getters.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(action, 0, new[] { new PointF(x, y) });
        }

        /// <summary>The stand-in's way to make a touch of several fingers.</summary>
        public static MotionEvent ObtainPointers(MotionEventActions action, int actionIndex, params PointF[] points)
        {
            return new MotionEvent(action, actionIndex, points);
        }

        public MotionEventActions ActionMasked { get; private set; }
        public MotionEventActions Action { get { return (MotionEventActions)((int)ActionMasked | (ActionIndex << 8)); } }
        public int ActionIndex { get; private set; }
        public int PointerCount { get { return points.Length; } }
        public float GetX() { return points[0].X; }
        public float GetY() { return points[0].Y; }
        public float GetX(int pointerIndex) { return points[pointerIndex].X; }
        public float GetY(int pointerIndex) { return points[pointerIndex].Y; }

        internal MotionEvent Offset(float dx, float dy)
        {
            return new MotionEvent(ActionMasked, ActionIndex, points.Select(p => new PointF(p.X + dx, p.Y + dy)).ToArray());
        }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        EventHandler click;
        IOnTouchListener touchListener;
        int? topOverride;
        ViewGroup.LayoutParams layoutParameters;

        public View(Context context) { Context = context; Id = NoId; Enabled = true; Alpha = 1; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs == null) { return; }
            string id = attrs.GetAttributeValue(null, "id");
            if (id != null) { Id = ResourceTable.Id(id.Substring(id.IndexOf('/') + 1)); }
            string visibility = attrs.GetAttributeValue(null, "visibility");
            if (visibility == "invisible") { Visibility = ViewStates.Invisible; }
            if (visibility == "gone") { Visibility = ViewStates.Gone; }
            if (attrs.GetAttributeValue(null, "enabled") == "false") { Enabled = false; }
            string background = attrs.GetAttributeValue(null, "background");
            if (background != null) { Background = ResourceTable.LoadDrawable(background); }
        }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        /// <summary>
        /// The Java handle and ownership are ignored and the view takes the application's context,
        /// where Xamarin.Android would wrap the existing Java object.
        /// </summary>
        public View(IntPtr javaReference, JniHandleOwnership transfer) : this(Android.App.Application.Context) { }

        public Context Context { get; private set; }
        public int Id { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; }
        public bool Clickable { get; set; }
        public float Alpha { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public Drawable Background { get; private set; }
        public Animation Animation { get; private set; }
        public ViewGroup Parent { get; internal set; }

        /// <summary>The focused view of the phone's window, the one keys go to.</summary>
        public static View FocusedView { get; private set; }

        /// <summary>
        /// Here any view with a parent reports its root's token and a root view itself gives null,
        /// while Android gives the token of the window the view is attached to, or null when it is
        /// not attached.
        /// </summary>
        public IBinder WindowToken { get { return Parent != null ? RootView.windowToken : null; } }
        readonly IBinder windowToken = new Binder();

        public View RootView { get { View v = this; while (v.Parent != null) { v = v.Parent; } return v; } }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParameters; }
            set { layoutParameters = value; topOverride = null; }
        }

        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        public bool PerformClick()
        {
            if (click == null) { return false; }
            click(this, EventArgs.Empty);
            return true;
        }

        public void SetOnTouchListener(IOnTouchListener listener) { touchListener = listener; }

        /// <summary>Shown: this view and every parent visible.</summary>
        public bool IsShown
        {
            get { for (View v = this; v != null; v = v.Parent) { if (v.Visibility != ViewStates.Visible) { return false; } } return true; }
        }

        #region Layout

        int ParentWidth { get { return Parent != null ? Parent.Width : StandIn.ScreenWidth; } }
        int ParentHeight { get { return Parent != null ? Parent.Height : StandIn.ScreenHeight; } }
        ViewGroup.MarginLayoutParams Margins { get { return layoutParameters as ViewGroup.MarginLayoutParams ?? new ViewGroup.MarginLayoutParams(0, 0); } }

        /// <summary>
        /// On Android, Width is the size from the last layout pass and is 0 before one; this stub
        /// works it out from the layout params and the parent on every read.
        /// </summary>
        public int Width
        {
            get
            {
                if (layoutParameters == null || layoutParameters.Width == ViewGroup.LayoutParams.MatchParent) { return Math.Max(0, ParentWidth - Margins.LeftMargin - Margins.RightMargin); }
                if (layoutParameters.Width == ViewGroup.LayoutParams.WrapContent) { return MeasureWidth(ParentWidth - Margins.LeftMargin - Margins.RightMargin); }
                return layoutParameters.Width;
            }
        }

        public int Height
        {
            get
            {
                if (layoutParameters == null || layoutParameters.Height == ViewGroup.LayoutParams.MatchParent) { return Math.Max(0, ParentHeight - Margins.TopMargin - Margins.BottomMargin); }
                if (layoutParameters.Height == ViewGroup.LayoutParams.WrapContent) { return MeasureHeight(Width); }
                return layoutParameters.Height;
            }
        }

        public int Left { get { return Parent != null ? Parent.ChildLeft(this) : 0; } }

        /// <summary>Set directly, it holds until the layout params change, as until a layout pass.</summary>
        public int Top
        {
            get { return topOverride ?? (Parent != null ? Parent.ChildTop(this) : 0); }
            set { topOverride = value; }
        }

        public int Right { get { return Left + Width; } }
        public int Bottom { get { return Top + Height; } }

        protected virtual int MeasureWidth(int available) { return Background != null ? Math.Min(available, Background.IntrinsicWidth) : 0; }
        protected virtual int MeasureHeight(int width) { return Background != null ? Math.Max(0, Background.IntrinsicHeight) : 0; }

        /// <summary>
        /// Empty here, whereas Android schedules a redraw; in this stub a view is painted only when
        /// Draw is called on it or an ancestor.
        /// </summary>
        public void Invalidate() { }

        #endregion

        #region Background and animation

        public void SetBackgroundDrawable(Drawable background) { Background = background; }
        public void SetBackgroundResource(int resid) { Background = ResourceTable.LoadDrawable(resid); }

        public void StartAnimation(Animation animation)
        {
            Animation = animation;
            // The animation is sized at once from the current width and height, where Android
            // initializes it when the view is next drawn.
            animation.Initialize(Width, Height, ParentWidth, ParentHeight);
            animation.Start();
        }

        public void ClearAnimation()
        {
            if (Animation != null) { Animation.Cancel(); }
            Animation = null;
        }

        #endregion

        #region Drawing

        /// <summary>Draws the background (with Alpha and a running animation), OnDraw, then the children.</summary>
        public virtual void Draw(Canvas canvas)
        {
            SKCanvas sk = canvas.SKCanvas;
            int saved = sk.Save();
            if (Animation != null)
            {
                Transformation t = new Transformation();
                Animation.GetTransformation(System.Environment.TickCount64, t);
                sk.Concat(in t.Matrix.Value);
            }
            if (Alpha < 1) { sk.SaveLayer(new SKPaint { Color = SKColors.White.WithAlpha((byte)(Alpha * 255)) }); }
            if (Background != null)
            {
                Background.SetBounds(0, 0, Width, Height);
                Background.Draw(canvas);
            }
            OnDraw(canvas);
            DispatchDraw(canvas);
            sk.RestoreToCount(saved);
        }

        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }

        #endregion

        #region Input

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && Enabled && touchListener.OnTouch(this, e)) { return true; }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Any Up on a clickable, enabled view clicks it here, wherever the touch began or
            // moved; Android clicks only when the down pressed the view and the touch stayed
            // within it.
            if (Clickable && Enabled && e.ActionMasked == MotionEventActions.Up) { PerformClick(); }
            return Clickable;
        }

        /// <summary>
        /// Always false here; Android's View takes Enter and the D-pad centre key on a clickable,
        /// enabled view, pressing it on key down and clicking on key up.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }

        /// <summary>
        /// Every key event goes to OnKeyDown here, an Up included, while Android sends up events to
        /// OnKeyUp.
        /// </summary>
        public bool DispatchKeyEvent(KeyEvent e) { return OnKeyDown(e.KeyCode, e); }

        /// <summary>
        /// Always succeeds and sets the static focused view; Android returns false and leaves focus
        /// alone for a view that is not focusable or not shown.
        /// </summary>
        public bool RequestFocus()
        {
            FocusedView = this;
            return true;
        }

        #endregion

        public T FindViewById<T>(int id) where T : View { return (T)FindViewTraversal(id); }
        public View FindViewById(int id) { return FindViewTraversal(id); }

        internal virtual View FindViewTraversal(int id) { return Id == id ? this : null; }

        internal void FinishInflate() { OnFinishInflate(); }
        protected virtual void OnFinishInflate() { }
    }

    public abstract class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        View touchTarget;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                MarginLayoutParams margins = source as MarginLayoutParams;
                if (margins != null) { SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin); }
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }

            internal XElement Element { get; set; }
        }

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount { get { return children.Count; } }
        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

        public void AddView(View child) { AddView(child, child.LayoutParameters ?? new MarginLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)); }

        /// <summary>
        /// A child that already has a parent is taken here without a check and stays listed in its
        /// old parent, while Android throws IllegalStateException for it.
        /// </summary>
        public virtual void AddView(View child, LayoutParams lp)
        {
            child.LayoutParameters = MakeLayoutParams(lp);
            child.Parent = this;
            children.Add(child);
        }

        public virtual void RemoveView(View child)
        {
            if (children.Remove(child)) { child.Parent = null; }
        }

        public virtual void RemoveAllViews()
        {
            foreach (View child in children) { child.Parent = null; }
            children.Clear();
        }

        /// <summary>The layout params of this group's own type, read from a layout element.</summary>
        internal abstract MarginLayoutParams MakeLayoutParams(LayoutParams source);

        internal virtual int ChildLeft(View child) { return ((MarginLayoutParams)child.LayoutParameters).LeftMargin; }
        internal virtual int ChildTop(View child) { return ((MarginLayoutParams)child.LayoutParameters).TopMargin; }

        protected override int MeasureWidth(int available)
        {
            int width = base.MeasureWidth(available);
            foreach (View child in children.Where(c => c.Visibility != ViewStates.Gone && c.LayoutParameters.Width != LayoutParams.MatchParent))
            {
                width = Math.Max(width, child.Right + ((MarginLayoutParams)child.LayoutParameters).RightMargin);
            }
            return Math.Min(width, available);
        }

        protected override int MeasureHeight(int width)
        {
            int height = base.MeasureHeight(width);
            foreach (View child in children.Where(c => c.Visibility != ViewStates.Gone && c.LayoutParameters.Height != LayoutParams.MatchParent))
            {
                height = Math.Max(height, ChildTop(child) + child.Height + ((MarginLayoutParams)child.LayoutParameters).BottomMargin);
            }
            return height;
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            SKCanvas sk = canvas.SKCanvas;
            // Only Visible children are drawn here; Android also draws a child that is not visible
            // while it has an animation, so an out animation on a hidden view shows there but not
            // here.
            foreach (View child in children.Where(c => c.Visibility == ViewStates.Visible).ToList())
            {
                int saved = sk.Save();
                sk.Translate(child.Left, child.Top);
                sk.ClipRect(new SKRect(0, 0, child.Width, child.Height));
                child.Draw(canvas);
                sk.RestoreToCount(saved);
            }
        }

        /// <summary>A touch goes to the topmost shown child under it that takes the down, else to this group.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // No onInterceptTouchEvent step runs here, so a group never takes a gesture back from
            // the child that accepted the down, as Android lets it.
            if (e.ActionMasked == MotionEventActions.Down)
            {
                touchTarget = null;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    View child = children[i];
                    if (child.Visibility == ViewStates.Visible && e.GetX() >= child.Left && e.GetX() < child.Right && e.GetY() >= child.Top && e.GetY() < child.Bottom
                        && child.DispatchTouchEvent(e.Offset(-child.Left, -child.Top)))
                    {
                        touchTarget = child;
                        return true;
                    }
                }
                return base.DispatchTouchEvent(e);
            }
            View target = touchTarget;
            if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel) { touchTarget = null; }
            return target != null ? target.DispatchTouchEvent(e.Offset(-target.Left, -target.Top)) : base.DispatchTouchEvent(e);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) { return this; }
            foreach (View child in children)
            {
                View found = child.FindViewTraversal(id);
                if (found != null) { return found; }
            }
            return null;
        }
    }

    public class Window : Java.Lang.Object
    {
        public SoftInput SoftInputMode { get; private set; }
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
    }

    /// <summary>Builds views from Resources/layout/NAME.axml beside the app, NAME found from its Resource.Layout id.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // Layouts are read here as XML source from the app's Resources folder, where Android
            // inflates the compiled binary resource.
            string file = System.IO.Path.Combine(StandIn.AppDirectory, "Resources", "layout", ResourceTable.LayoutName(resource) + ".axml");
            XElement element = XDocument.Load(file).Root;
            View view = Build(element, root);
            if (root != null && attachToRoot) { root.AddView(view, view.LayoutParameters); return root; }
            return view;
        }

        View Build(XElement element, ViewGroup parent)
        {
            XmlAttributeSet attrs = new XmlAttributeSet(element);
            Type type = ViewType(element.Name.LocalName);
            View view = (View)Activator.CreateInstance(type, context, (IAttributeSet)attrs);
            if (parent != null) { view.LayoutParameters = parent.MakeLayoutParams(ReadLayoutParams(element)); }
            else { view.LayoutParameters = ReadLayoutParams(element); }

            ViewGroup group = view as ViewGroup;
            foreach (XElement child in element.Elements())
            {
                View childView = Build(child, group);
                group.AddView(childView, childView.LayoutParameters);
            }
            view.FinishInflate();
            return view;
        }

        static ViewGroup.MarginLayoutParams ReadLayoutParams(XElement element)
        {
            XmlAttributeSet attrs = new XmlAttributeSet(element);
            ViewGroup.MarginLayoutParams lp = new ViewGroup.MarginLayoutParams(
                Dimension(attrs.GetAttributeValue(null, "layout_width")), Dimension(attrs.GetAttributeValue(null, "layout_height")));
            int margin = Dimension(attrs.GetAttributeValue(null, "layout_margin") ?? "0px");
            lp.SetMargins(
                Dimension(attrs.GetAttributeValue(null, "layout_marginLeft") ?? margin + "px"),
                Dimension(attrs.GetAttributeValue(null, "layout_marginTop") ?? margin + "px"),
                Dimension(attrs.GetAttributeValue(null, "layout_marginRight") ?? margin + "px"),
                Dimension(attrs.GetAttributeValue(null, "layout_marginBottom") ?? margin + "px"));
            lp.Element = element;
            return lp;
        }

        /// <summary>match_parent, fill_parent, wrap_content, or a size in px, dp or sp (one pixel each here).</summary>
        internal static int Dimension(string value)
        {
            // A missing layout_width or layout_height counts as wrap_content here, while Android's
            // inflater throws when either is not supplied.
            if (value == null || value == "wrap_content") { return ViewGroup.LayoutParams.WrapContent; }
            if (value == "match_parent" || value == "fill_parent") { return ViewGroup.LayoutParams.MatchParent; }
            return (int)float.Parse(value.TrimEnd('p', 'x', 'd', 's'), System.Globalization.CultureInfo.InvariantCulture);
        }

        static Type ViewType(string name)
        {
            string[] names = name.Contains('.') ? new[] { name } : new[] { "Android.Widget." + name, "Android.Views." + name };
            foreach (string full in names)
            {
                Type type = typeof(View).Assembly.GetType(full) ?? StandIn.AppAssembly.GetType(full)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
                if (type != null) { return type; }
            }
            throw new InflateException("Binary XML file: Error inflating class " + name);
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    /// <summary>The app's Resource class read by reflection: ids to names and back, and resource files.</summary>
    public static class ResourceTable
    {
        static Type Table(string kind)
        {
            return StandIn.AppAssembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null).GetNestedType(kind);
        }

        static int Field(string kind, string name)
        {
            System.Reflection.FieldInfo field = Table(kind).GetField(name);
            if (field == null) { throw new Resources.NotFoundException("Resource " + kind + "/" + name + " not found"); }
            return (int)field.GetValue(null);
        }

        static string Name(string kind, int id)
        {
            System.Reflection.FieldInfo field = Table(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id);
            if (field == null) { throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x")); }
            return field.Name;
        }

        public static int Id(string name) { return Field("Id", name); }
        public static string IdName(int id) { return Name("Id", id); }
        public static string LayoutName(int id) { return Name("Layout", id); }

        public static Drawable LoadDrawable(int id) { return LoadDrawable("@drawable/" + Name("Drawable", id)); }

        /// <summary>A "#RRGGBB" colour, or "@drawable/NAME": NAME.png, or NAME.xml holding an animation-list.</summary>
        public static Drawable LoadDrawable(string value)
        {
            if (value.StartsWith("#")) { return new ColorDrawable(Color.ParseColor(value)); }
            string name = value.Substring(value.IndexOf('/') + 1);
            string folder = System.IO.Path.Combine(StandIn.AppDirectory, "Resources", "drawable");
            string xml = System.IO.Path.Combine(folder, name + ".xml");
            if (File.Exists(xml))
            {
                AnimationDrawable animation = new AnimationDrawable();
                XElement list = XDocument.Load(xml).Root;
                animation.OneShot = list.Attributes().Any(a => a.Name.LocalName == "oneshot" && a.Value == "true");
                foreach (XElement item in list.Elements())
                {
                    XmlAttributeSet attrs = new XmlAttributeSet(item);
                    animation.AddFrame(LoadDrawable(attrs.GetAttributeValue(null, "drawable")), int.Parse(attrs.GetAttributeValue(null, "duration")));
                }
                return animation;
            }
            using (Stream stream = File.OpenRead(System.IO.Path.Combine(folder, name + ".png")))
            {
                return new BitmapDrawable(BitmapFactory.DecodeStream(stream));
            }
        }
    }

    namespace InputMethods
    {
        [Flags]
        public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

        /// <summary>The soft keyboard: shown or hidden, nothing more on this phone.</summary>
        public class InputMethodManager : Java.Lang.Object
        {
            public static bool KeyboardShown { get; set; }

            /// <summary>
            /// Both arguments are ignored here, so the keyboard is hidden whatever window the token
            /// names; Android acts only when the token belongs to the window the keyboard serves.
            /// </summary>
            public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
            {
                bool wasShown = KeyboardShown;
                KeyboardShown = false;
                return wasShown;
            }
        }
    }
}
