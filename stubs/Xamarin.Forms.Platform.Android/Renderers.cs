// Stand-in for Xamarin.Forms' Android renderers (Xamarin.Forms.Platform.Android and .AppCompat), written from the bases
// that DalleNo.Droid's renderers extend: an Android view that follows one Forms element (SetElement calls OnElementChanged,
// the element's property changes call OnElementPropertyChanged), holds its children's renderers and shows a native control;
// a list whose rows its cells' renderers make (GetCell); the drawer of a master-detail page; and the colour, font and
// bitmap helpers the renderers call. The plain Forms controls the app's pages hold get native views that take the user's
// touches as the platform's do: images and image buttons, text entries, pickers, sliders, text cells, and a tap on an
// element with a TapGestureRecognizer.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using AView = Android.Views.View;
using AColor = Android.Graphics.Color;
using ATextView = Android.Widget.TextView;
using AButton = Android.Widget.Button;
using AListView = Android.Widget.ListView;
using AImageView = Android.Widget.ImageView;
using AEditText = Android.Widget.EditText;
using ASeekBar = Android.Widget.SeekBar;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>What the platform holds of a renderer: the element it follows and the Android view that shows it.</summary>
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;
        /// <summary>Whether the renderers of the element's children are made and put in this view.</summary>
        protected bool AutoPackage { get; set; } = true;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= ElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += ElementPropertyChanged;
                Visibility = Element.IsVisible ? ViewStates.Visible : ViewStates.Gone;
                if (AutoPackage && old == null) Platform.Package(Element, this, this);
                if (old == null && Element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    Click += (s, a) => { foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(view); };
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName) Visibility = Element.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            OnElementPropertyChanged(sender, e);
        }
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) Element.PropertyChanged -= ElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control != null) AddView(control);
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView> { }

    public class LabelRenderer : ViewRenderer<Label, ATextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new ATextView(Context));
            if (e.NewElement != null) Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName) Control.Text = Element.Text;
        }
    }

    /// <summary>A native button: its text and image follow the element's, and its click is the element's Clicked.</summary>
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new AButton(Context));
                Control.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
            }
            if (e.NewElement != null) Show();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName || e.PropertyName == Button.ImageSourceProperty.PropertyName) Show();
        }

        void Show()
        {
            Control.Text = Element.Text;
            var id = ResourceManager.DrawableOf(Resources, Element.ImageSource);
            Control.SetCompoundDrawablesWithIntrinsicBounds(id == 0 ? null : Resources.GetDrawable(id), null, null, null);
        }
    }

    /// <summary>A native image showing the app's drawable named by the source's file ("sun.png" shows sun).</summary>
    public class ImageRenderer : ViewRenderer<Image, AImageView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new AImageView(Context));
            if (e.NewElement != null) Show(Control, e.NewElement.Source);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Image.SourceProperty.PropertyName) Show(Control, Element.Source);
        }

        internal static void Show(AImageView view, ImageSource source)
        {
            var id = ResourceManager.DrawableOf(view.Resources, source);
            if (id != 0) view.SetImageResource(id); else view.SetImageBitmap(null);
        }
    }

    /// <summary>A native image whose click is the image button's Clicked.</summary>
    public class ImageButtonRenderer : ViewRenderer<ImageButton, AImageView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ImageButton> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new AImageView(Context));
                Control.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
            }
            if (e.NewElement != null) ImageRenderer.Show(Control, e.NewElement.Source);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ImageButton.SourceProperty.PropertyName) ImageRenderer.Show(Control, Element.Source);
        }
    }

    /// <summary>A native text box: what the user types is the entry's Text, and the entry's Text is shown.</summary>
    public class EntryRenderer : ViewRenderer<Entry, AEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new AEditText(Context));
                Control.TextChanged += (s, a) => { if (Element != null && Element.Text != Control.Text) Element.Text = Control.Text; };
            }
            if (e.NewElement == null) return;
            Control.Text = e.NewElement.Text;
            Control.Hint = e.NewElement.Placeholder;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control.Text != (Element.Text ?? "")) Control.Text = Element.Text;
        }
    }

    /// <summary>A native box showing the picker's selected item; the picker's list dialog sets SelectedIndex (Select).</summary>
    public class PickerRenderer : ViewRenderer<Picker, AEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new AEditText(Context));
            if (e.NewElement == null) return;
            ((INotifyCollectionChanged)e.NewElement.Items).CollectionChanged += (s, a) => ShowSelected();
            ShowSelected();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName) ShowSelected();
        }

        void ShowSelected()
        {
            Control.Hint = Element.Title;
            Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : "";
        }

        /// <summary>The user chooses the item in the picker's list dialog; false if the picker has no such item.</summary>
        public bool Select(string item)
        {
            var index = Element.Items.IndexOf(item);
            if (index < 0) return false;
            Element.SelectedIndex = index;
            return true;
        }
    }

    /// <summary>A native slider: moving it sets the slider's Value, and the Value sets its position (0..1000 over Minimum..Maximum).</summary>
    public class SliderRenderer : ViewRenderer<Slider, ASeekBar>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                SetNativeControl(new ASeekBar(Context) { Max = 1000 });
                Control.ProgressChanged += (s, a) => { if (a.FromUser) Element.Value = Element.Minimum + (Element.Maximum - Element.Minimum) * a.Progress / Control.Max; };
            }
            if (e.NewElement != null) ShowValue();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Slider.ValueProperty.PropertyName || e.PropertyName == Slider.MinimumProperty.PropertyName || e.PropertyName == Slider.MaximumProperty.PropertyName) ShowValue();
        }

        void ShowValue() => Control.SetProgress((int)Math.Round(Element.Maximum > Element.Minimum ? (Element.Value - Element.Minimum) / (Element.Maximum - Element.Minimum) * Control.Max : 0), false);
    }

    /// <summary>A native list whose adapter makes the header, a row per cell and the footer; the rows shown follow the cells.</summary>
    public class ListViewRenderer : ViewRenderer<ListView, AListView>
    {
        public ListViewRenderer() { AutoPackage = false; }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            if (Control == null) SetNativeControl(new AListView(Context));
            if (e.NewElement == null) return;
            var adapter = new ListViewAdapter(Context, e.NewElement);
            Control.Adapter = adapter;
            Control.ItemClick += adapter.OnItemClick;
            ((ITemplatedItemsView<Cell>)e.NewElement).TemplatedItems.CollectionChanged += adapter.OnCellsChanged;
            adapter.DataSetChanged += (s, a) => ShowRows();
            ShowRows();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName != "HeaderElement" && e.PropertyName != "FooterElement") return;
            ((ListViewAdapter)Control.Adapter).UpdateHeaderAndFooter();
            ShowRows();
        }

        void ShowRows()
        {
            Control.RemoveAllViews();
            for (int i = 0; i < Control.Adapter.Count; i++) Control.AddView(Control.Adapter.GetView(i, null, Control));
        }
    }

    /// <summary>Makes the Android row of a list cell: GetCell is what a list's adapter calls for each row.</summary>
    public class CellRenderer : IRegisterable
    {
        protected Cell Cell { get; private set; }

        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            Cell = item;
            return GetCellCore(item, convertView, parent, context);
        }

        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context) =>
            convertView ?? new ViewGroup(context);
    }

    /// <summary>The row of a ViewCell: a container for the renderer of the cell's view, reused when the list hands it back.</summary>
    public class ViewCellRenderer : CellRenderer
    {
        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var container = convertView as ViewCellContainer ?? new ViewCellContainer(context);
            container.RemoveAllViews();
            if (((ViewCell)item).View is View view) container.AddView(Platform.CreateRenderer(view).View);
            return container;
        }

        public sealed class ViewCellContainer : ViewGroup
        {
            public ViewCellContainer(Context context) : base(context) { }
        }
    }

    /// <summary>The row of a TextCell: its Text above its Detail.</summary>
    public class TextCellRenderer : CellRenderer
    {
        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var cell = (TextCell)item;
            var row = new global::Android.Widget.LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Vertical };
            ATextView text = new ATextView(context), detail = new ATextView(context);
            void Show() { text.Text = cell.Text; detail.Text = cell.Detail; }
            cell.PropertyChanged += (s, e) => Show();
            Show();
            row.AddView(text);
            row.AddView(detail);
            return row;
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }

    public static class FontExtensions
    {
        public static Typeface ToTypeface(this Font self) =>
            Typeface.Create(self.FontFamily ?? Typeface.Default.FamilyName, (TypefaceStyle)(int)self.FontAttributes);

        /// <summary>The font's size in scaled pixels; the default font has the default text size.</summary>
        public static float ToScaledPixel(this Font self) => (float)(self.IsDefault ? Device.GetNamedSize(NamedSize.Default, typeof(Label), false)
            : self.UseNamedSize ? Device.GetNamedSize(self.NamedSize, typeof(Label), false) : self.FontSize);
    }

    public static class ResourceManager
    {
        /// <summary>The drawable of that file name (e.g. "sun.png"), decoded off the calling thread; null if the app has none.</summary>
        public static Task<Bitmap> GetBitmapAsync(Resources resource, string name) => Task.Run(() =>
            DrawableOf(resource, name) is int id && id != 0 ? BitmapFactory.DecodeResource(resource, id) : null);

        /// <summary>The id of the app's drawable named by the file ("sun.png" is sun), 0 if it has none.</summary>
        internal static int DrawableOf(Resources resource, string file) => resource.GetIdentifier(Path.GetFileNameWithoutExtension(file), "drawable", null);
        internal static int DrawableOf(Resources resource, ImageSource source) => source is FileImageSource file ? DrawableOf(resource, file.File) : 0;
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>The drawer showing a master-detail page: child 0 holds the detail page, child 1 the master page, which is the
    /// drawer, shown while the page IsPresented; both start below the status bar (TopPadding). Opening or closing the drawer
    /// (the toolbar's menu button, a swipe) sets IsPresented.</summary>
    public class MasterDetailPageRenderer : global::Android.Support.V4.Widget.DrawerLayout, IVisualElementRenderer
    {
        public MasterDetailPageRenderer() : base(Forms.Context)
        {
            AddView(new MasterDetailContainer(Context));
            AddView(new MasterDetailContainer(Context));
            DrawerOpened += (s, e) => { if (Element is MasterDetailPage page) page.IsPresented = true; };
            DrawerClosed += (s, e) => { if (Element is MasterDetailPage page) page.IsPresented = false; };
        }

        public VisualElement Element { get; private set; }
        public AView View => this;

        /// <summary>The detail page's renderer goes in child 0, the master page's in child 1.</summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            if (element is MasterDetailPage page)
            {
                for (int i = 0; i < 2; i++) ((ViewGroup)GetChildAt(i)).AddView(Platform.CreateRenderer(i == 0 ? page.Detail : page.Master).View);
                page.PropertyChanged += (s, e) => { if (e.PropertyName == MasterDetailPage.IsPresentedProperty.PropertyName) ShowMaster(page); };
                ShowMaster(page);
            }
            OnElementChanged(old, element);
        }

        void ShowMaster(MasterDetailPage page)
        {
            GetChildAt(1).Visibility = page.IsPresented ? ViewStates.Visible : ViewStates.Gone;
            if (page.IsPresented) OpenDrawer((int)GravityFlags.Left); else CloseDrawer((int)GravityFlags.Left);
        }

        protected virtual void OnElementChanged(VisualElement oldElement, VisualElement newElement) { }
    }

    public class MasterDetailContainer : ViewGroup
    {
        public MasterDetailContainer(Context context) : base(context) { TopPadding = (int)(24 * context.Resources.DisplayMetrics.Density); }
        public int TopPadding { get; set; }
    }
}
