// Stand-in for Android's API (Android.Views, .InputMethods, .Animations, Android.Animation), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object { }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }
}

namespace Android.Views
{
    [Flags] public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80 }
    public enum WindowFeatures { NoTitle = 1 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;
        public MotionEventActions Action { get; private set; }
        public float GetX() => x;
        public float GetY() => y;
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { Action = action, x = x, y = y };
    }

    /// <summary>
    /// A view. It keeps what the app sets on it (id, tag, colours, padding, listeners, visibility), and
    /// PerformClick / PerformLongClick / DispatchTouchEvent act as the user's touch.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public interface IOnClickListener { void OnClick(View v); }
        public sealed class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }

        IOnClickListener onClick;
        bool focused;
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public virtual Resources Resources => Context?.Resources ?? Android.Content.Res.Resources.Current;
        public virtual int Id { get; set; } = -1;
        public virtual Java.Lang.Object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public View RootView => Parent?.RootView ?? this;
        public virtual ViewStates Visibility { get; set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual Drawable Background { get; set; }
        public virtual Android.Animation.StateListAnimator StateListAnimator { get; set; }
        public bool WillNotDraw { get; private set; }
        public virtual int PaddingLeft { get; private set; }
        public virtual int PaddingTop { get; private set; }
        public virtual int PaddingRight { get; private set; }
        public virtual int PaddingBottom { get; private set; }
        public virtual bool Clickable { get; set; }
        public virtual bool LongClickable { get; set; }
        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public virtual bool HasOnClickListeners => onClick != null || Click != null;
        public virtual IBinder WindowToken => null;

        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public virtual void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid);
        public virtual void SetOnClickListener(IOnClickListener l) { onClick = l; Clickable = true; }
        public virtual void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
        public virtual bool PerformClick()
        {
            if (!HasOnClickListeners) return false;
            onClick?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }
        public virtual bool PerformLongClick()
        {
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return LongClick != null && e.Handled;
        }
        /// <summary>A touch: goes to OnTouchEvent; a clickable view clicks on the finger's release.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && Clickable) PerformClick();
            return Clickable || LongClickable;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
        public View FindViewById(int id) => FindViewTraversal(id);
        protected internal virtual View FindViewTraversal(int id) => Id == id && id != -1 ? this : null;
        public virtual View FindFocus() => focused ? this : null;
        public virtual void ClearFocus() => focused = false;

        // Size and place: a stand-in layout (sizes from layout params, padding and content).
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var (w, h) = MeasureContent(widthMeasureSpec, heightMeasureSpec);
            int lw = LayoutParameters?.Width ?? -1, lh = LayoutParameters?.Height ?? -2; // no params: as wide as the parent (see OnLayout)
            SetMeasuredDimension(Resolve(lw >= 0 ? lw : w + PaddingLeft + PaddingRight, widthMeasureSpec, lw == -1),
                Resolve(lh >= 0 ? lh : h + PaddingTop + PaddingBottom, heightMeasureSpec, lh == -1));
        }
        static int Resolve(int size, int spec, bool fill) => MeasureSpec.GetMode(spec) switch
        {
            MeasureSpecMode.Exactly => MeasureSpec.GetSize(spec),
            MeasureSpecMode.AtMost => fill ? MeasureSpec.GetSize(spec) : Math.Min(size, MeasureSpec.GetSize(spec)),
            _ => size,
        };
        /// <summary>The size the view's content asks for (without padding).</summary>
        protected virtual (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec) => (0, 0);
        public virtual void Layout(int l, int t, int r, int b) { Left = l; Top = t; Right = r; Bottom = b; OnLayout(true, l, t, r, b); }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        public virtual void Invalidate() { }

        /// <summary>Draws the background, then OnDraw, then the children.</summary>
        public virtual void Draw(Canvas canvas)
        {
            if (Visibility != ViewStates.Visible) return;
            Background?.SetBounds(0, 0, Width, Height);
            Background?.Draw(canvas);
            OnDraw(canvas);
            DispatchDraw(canvas);
        }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }
    }

    public class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
        }

        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public virtual View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            child.Parent = this;
            if (index < 0) children.Add(child); else children.Insert(index, child);
        }
        public virtual void RemoveView(View view) { if (children.Remove(view)) view.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }
        protected internal override View FindViewTraversal(int id) =>
            base.FindViewTraversal(id) ?? children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);
        public override View FindFocus() => base.FindFocus() ?? children.Select(c => c.FindFocus()).FirstOrDefault(v => v != null);
        public override void ClearFocus() { base.ClearFocus(); foreach (var c in children) c.ClearFocus(); }

        protected IEnumerable<View> Shown => children.Where(c => c.Visibility != ViewStates.Gone);
        /// <summary>Whether children are stacked (true: top to bottom, false: left to right) or laid over each other (null).</summary>
        protected virtual bool? Stacking => null;
        protected override (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec)
        {
            int Inner(int spec, int padding) => MeasureSpec.GetMode(spec) == MeasureSpecMode.Unspecified ? spec
                : MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(spec) - padding), MeasureSpecMode.AtMost);
            int w = 0, h = 0;
            foreach (var c in Shown)
            {
                c.Measure(Stacking == false ? 0 : Inner(widthMeasureSpec, PaddingLeft + PaddingRight), Stacking == true ? 0 : Inner(heightMeasureSpec, PaddingTop + PaddingBottom));
                w = Stacking == false ? w + c.MeasuredWidth : Math.Max(w, c.MeasuredWidth);
                h = Stacking == true ? h + c.MeasuredHeight : Math.Max(h, c.MeasuredHeight);
            }
            return (w, h);
        }
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int x = PaddingLeft, y = PaddingTop;
            foreach (var c in Shown)
            {
                var fill = c.LayoutParameters == null || c.LayoutParameters.Width == LayoutParams.MatchParent;
                c.Layout(x, y, fill && Stacking != false ? Width - PaddingRight : x + c.MeasuredWidth, y + c.MeasuredHeight);
                if (Stacking == true) y += c.MeasuredHeight; else if (Stacking == false) x += c.MeasuredWidth;
            }
        }
        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var c in Shown)
            {
                canvas.Translate(c.Left, c.Top);
                c.Draw(canvas);
                canvas.Translate(-c.Left, -c.Top);
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
    }

    /// <summary>An activity's or dialog's window; DecorView holds its content.</summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context) { Context = context; DecorView = new ViewGroup(context); }
        public Context Context { get; }
        public ViewGroup DecorView { get; }
        public WindowManagerFlags Flags { get; private set; }
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public virtual void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public virtual void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public virtual void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
    }

    /// <summary>
    /// Builds views from the app's layout XML: element names are view classes (by full name, or by simple name
    /// among these stand-ins; unknown ones become a plain View or ViewGroup), and android:id="@+id/name" takes
    /// the id of that name from the app's Resource class.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static readonly Type[] viewTypes = typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }
        public Context Context => context;
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Resources.NameOf(resource) ?? throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            var view = Build(XElement.Parse(Resources.ReadFile("layout", name)));
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Build(XElement e)
        {
            if (e.Name.LocalName == "include")
                return Build(XElement.Parse(Resources.ReadFile("layout", Ref(e.Attribute("layout").Value))));
            var name = e.Name.LocalName;
            var type = (name.Contains('.') ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null) : null)
                ?? viewTypes.FirstOrDefault(t => t.Name == name.Substring(name.LastIndexOf('.') + 1));
            var view = type != null ? (View)Activator.CreateInstance(type, context) : e.HasElements ? new ViewGroup(context) : new View(context);
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == android))
                Apply(view, a.Name.LocalName, a.Value);
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child));
            return view;
        }

        static string Ref(string value) => value.Substring(value.IndexOf('/') + 1);
        static int Dim(string v) => v switch
        {
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            _ => (int)Number(v),
        };
        static float Number(string v) => float.Parse(new string(v.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), CultureInfo.InvariantCulture);

        static void Apply(View view, string attribute, string value)
        {
            var text = view as Android.Widget.TextView;
            var lp = view.LayoutParameters as Android.Widget.LinearLayout.LayoutParams;
            if (attribute.StartsWith("layout_") && lp == null)
                view.LayoutParameters = lp = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            switch (attribute)
            {
                case "id": view.Id = Resources.IdOf("id", Ref(value), true); break;
                case "layout_width": lp.Width = Dim(value); break;
                case "layout_height": lp.Height = Dim(value); break;
                case "layout_weight": lp.Weight = Number(value); break;
                case "padding": var p = Dim(value); view.SetPadding(p, p, p, p); break;
                case "visibility": view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                case "background" when value.StartsWith("#"): view.SetBackgroundColor(Color.ParseColor(value)); break;
                case "background" when value.StartsWith("@drawable/"): view.SetBackgroundResource(Resources.IdOf("drawable", Ref(value), true)); break;
                case "src" when view is Android.Widget.ImageView image && value.StartsWith("@drawable/"): image.SetImageResource(Resources.IdOf("drawable", Ref(value), true)); break;
                case "orientation" when view is Android.Widget.LinearLayout linear:
                    linear.Orientation = value == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal; break;
                case "text" when text != null: text.Text = value; break;
                case "hint" when text != null: text.Hint = value; break;
                case "textSize" when text != null: text.TextSize = Number(value); break;
                case "textColor" when text != null && value.StartsWith("#"): text.SetTextColor(Color.ParseColor(value)); break;
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }
    public enum ImeAction { None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        public static InputMethodManager FromContext(Context context) => (InputMethodManager)context.GetSystemService(Context.InputMethodService);
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
