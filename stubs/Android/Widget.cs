// Stand-in for Android's API (Android.Widget, Android.Support.V4/V7), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public float Weight { get; set; }
        }
        public LinearLayout(Context context) : base(context) { }
        public virtual Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; private set; }
        public virtual void SetGravity(GravityFlags gravity) => Gravity = gravity;
        protected override bool? Stacking => Orientation == Orientation.Vertical;
    }

    public class TextView : View
    {
        string text = "";
        ICharSequence formatted;
        public TextView(Context context) : base(context) { }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public virtual string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                formatted = null;
                if (old != text) TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
            }
        }
        public virtual ICharSequence TextFormatted { get => formatted ?? new CharSequence(text); set { Text = value?.ToString(); formatted = value; } }
        public virtual float TextSize { get; set; } = 14f;
        public virtual GravityFlags Gravity { get; set; }
        public Color TextColor { get; private set; } = Color.Black;
        public virtual void SetTextColor(Color color) => TextColor = color;
        public virtual Typeface Typeface { get; set; } = Typeface.Default;
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public virtual string Hint { get; set; }
        Drawable[] compound = new Drawable[4];
        /// <summary>The images beside the text: left, top, right, bottom.</summary>
        public Drawable[] GetCompoundDrawables() => (Drawable[])compound.Clone();
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => compound = new[] { left, top, right, bottom };
        public virtual InputTypes InputType { get; set; }
        public virtual ImeAction ImeOptions { get; set; }
        protected override (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec)
        {
            var lines = text.Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = System.Math.Max(longest, l.Length);
            return ((int)(longest * TextSize * 0.55f), (int)(lines.Length * TextSize * 1.25f));
        }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    /// <summary>Typing (setting Text) runs the adapter's filter from Threshold characters on; the suggestions the adapter then
    /// announces are shown in a drop-down list (DropDown, while IsPopupShowing), whose item click (PerformItemClick) picks one.</summary>
    public class AutoCompleteTextView : EditText
    {
        bool completing;
        IListAdapter adapter;
        public AutoCompleteTextView(Context context) : base(context)
        {
            TextChanged += (s, e) =>
            {
                if (!completing && Adapter is IFilterable f && Text.Length >= Threshold) f.Filter?.InvokeFilter(new CharSequence(Text));
            };
            DropDown = new ListView(context);
            DropDown.ItemClick += (s, e) => PerformItemClick(e.Position);
        }
        public int Threshold { get; set; } = 2;
        public virtual IListAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                if (!(value is BaseAdapter announcing)) return;
                announcing.DataSetChanged += (s, e) => ShowDropDown();
                announcing.DataSetInvalidated += (s, e) => DismissDropDown();
            }
        }
        /// <summary>The drop-down list of suggestions, a row per adapter item.</summary>
        public ListView DropDown { get; }
        public bool IsPopupShowing { get; private set; }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        public event EventHandler<AdapterView.ItemSelectedEventArgs> ItemSelected;
        public void ShowDropDown()
        {
            DropDown.RemoveAllViews();
            for (int i = 0; i < Adapter.Count; i++) DropDown.AddView(Adapter.GetView(i, null, DropDown));
            IsPopupShowing = Adapter.Count > 0;
        }
        public void DismissDropDown() { IsPopupShowing = false; DropDown.RemoveAllViews(); }
        public void PerformItemClick(int position)
        {
            completing = true;
            try { Text = Adapter.GetItem(position)?.ToString(); } finally { completing = false; }
            DismissDropDown();
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, position, position));
        }
    }

    /// <summary>A slider: Progress from 0 to Max; the user's moves are announced.</summary>
    public class SeekBar : View
    {
        public SeekBar(Context context) : base(context) { }
        public int Max { get; set; } = 100;
        public int Progress { get; private set; }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public void SetProgress(int progress, bool fromUser)
        {
            Progress = System.Math.Clamp(progress, 0, Max);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }
        public sealed class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public virtual Drawable Drawable { get; private set; }
        public virtual void SetImageResource(int resId) => Drawable = Resources.GetDrawable(resId);
        public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);
        protected override (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec) =>
            Drawable == null ? (0, 0) : (Drawable.IntrinsicWidth, Drawable.IntrinsicHeight);
        protected override void OnDraw(Canvas canvas)
        {
            Drawable?.SetBounds(PaddingLeft, PaddingTop, Width - PaddingRight, Height - PaddingBottom);
            Drawable?.Draw(canvas);
        }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface IFilterable { Filter Filter { get; } }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public event EventHandler DataSetChanged, DataSetInvalidated;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
        public virtual void NotifyDataSetInvalidated() => DataSetInvalidated?.Invoke(this, EventArgs.Empty);
    }

    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly Context context;
        public ArrayAdapter(Context context, int textViewResourceId) { this.context = context; }
        public override int Count => 0;
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? new TextView(context);
            view.Text = GetItem(position)?.ToString();
            return view;
        }
        public virtual Filter Filter => null;
    }

    /// <summary>InvokeFilter runs PerformFiltering on a worker thread and PublishResults back on the caller's thread.</summary>
    public abstract class Filter : Java.Lang.Object
    {
        public class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
        protected abstract FilterResults PerformFiltering(ICharSequence constraint);
        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);
        public void InvokeFilter(ICharSequence constraint)
        {
            var ui = SynchronizationContext.Current;
            Task.Run(() => PerformFiltering(constraint)).ContinueWith(t =>
            {
                var results = t.IsCompletedSuccessfully ? t.Result : null;
                if (ui == null) PublishResults(constraint, results); else ui.Post(_ => PublishResults(constraint, results), null);
            }, TaskScheduler.Default);
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public sealed class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public sealed class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        protected AdapterView(Context context) : base(context) { }
        public virtual IListAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }
    }

    public class ListView : AdapterView { public ListView(Context context) : base(context) { } }

    /// <summary>A widget's views as the app describes them (layout, texts, colours, images, click intents); Apply builds them.</summary>
    public class RemoteViews : Java.Lang.Object
    {
        public RemoteViews(string packageName, int layoutId) { Package = packageName; LayoutId = layoutId; }
        public string Package { get; }
        public int LayoutId { get; }
        public IDictionary<int, string> Texts { get; } = new Dictionary<int, string>();
        public IDictionary<int, Color> TextColors { get; } = new Dictionary<int, Color>();
        public IDictionary<int, int> ImageResources { get; } = new Dictionary<int, int>();
        public IDictionary<int, PendingIntent> ClickIntents { get; } = new Dictionary<int, PendingIntent>();
        public void SetTextViewText(int viewId, string text) => Texts[viewId] = text;
        public virtual void SetTextColor(int viewId, Color color) => TextColors[viewId] = color;
        public virtual void SetImageViewResource(int viewId, int srcId) => ImageResources[viewId] = srcId;
        public virtual void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) => ClickIntents[viewId] = pendingIntent;
        public View Apply(Context context, ViewGroup parent)
        {
            var root = LayoutInflater.From(context).Inflate(LayoutId, null);
            foreach (var t in Texts) root.FindViewById<TextView>(t.Key).Text = t.Value;
            foreach (var c in TextColors) root.FindViewById<TextView>(c.Key).SetTextColor(c.Value);
            foreach (var i in ImageResources) root.FindViewById<ImageView>(i.Key).SetImageResource(i.Value);
            foreach (var p in ClickIntents) root.FindViewById(p.Key).SetOnClickListener(new SendOnClick(p.Value));
            return root;
        }
        sealed class SendOnClick : Java.Lang.Object, View.IOnClickListener
        {
            readonly PendingIntent intent;
            public SendOnClick(PendingIntent intent) { this.intent = intent; }
            public void OnClick(View v) => intent.Send();
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public string Title { get; set; }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity { }
}

namespace Android.Support.V4.Widget
{
    /// <summary>A layout whose drawer (its last child) slides in over the content; opening and closing are announced.</summary>
    public class DrawerLayout : ViewGroup
    {
        bool open;
        public DrawerLayout(Context context) : base(context) { }
        public event EventHandler DrawerOpened, DrawerClosed;
        public bool IsDrawerOpen(int drawerGravity) => open;
        public void OpenDrawer(int gravity) { if (open) return; open = true; DrawerOpened?.Invoke(this, EventArgs.Empty); }
        public void CloseDrawer(int gravity) { if (!open) return; open = false; DrawerClosed?.Invoke(this, EventArgs.Empty); }
    }
}
