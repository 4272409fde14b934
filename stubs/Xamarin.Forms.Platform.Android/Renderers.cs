// Stand-in for Xamarin.Forms' Android renderers (Xamarin.Forms.Platform.Android and .AppCompat), written from the bases
// that DalleNo.Droid's renderers extend: an Android view that follows one Forms element (SetElement calls OnElementChanged,
// the element's property changes call OnElementPropertyChanged), holds its children's renderers and shows a native control;
// a list whose rows its cells' renderers make (GetCell); the drawer of a master-detail page; and the colour, font and
// bitmap helpers the renderers call.
using System;
using System.ComponentModel;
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

    /// <summary>A native button: its text follows the element's, and its click is the element's Clicked.</summary>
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
            if (e.NewElement != null) Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName) Control.Text = Element.Text;
        }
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
        /// <summary>The drawable of that file name (e.g. "sun.png"), made off the calling thread; null if the app has none.
        /// The app's drawables are blank here, so the bitmap is a blank pixel.</summary>
        public static Task<Bitmap> GetBitmapAsync(Resources resource, string name) => Task.Run(() =>
            resource.GetIdentifier(Path.GetFileNameWithoutExtension(name), "drawable", null) == 0 ? null : Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888));
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>The drawer showing a master-detail page: child 0 holds the master page, child 1 the detail; both start
    /// below the status bar (TopPadding).</summary>
    public class MasterDetailPageRenderer : global::Android.Support.V4.Widget.DrawerLayout, IVisualElementRenderer
    {
        public MasterDetailPageRenderer() : base(Forms.Context)
        {
            AddView(new MasterDetailContainer(Context));
            AddView(new MasterDetailContainer(Context));
        }

        public VisualElement Element { get; private set; }
        public AView View => this;

        /// <summary>The master page's renderer goes in child 0, the detail page's in child 1.</summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            if (element is MasterDetailPage page)
                for (int i = 0; i < 2; i++) ((ViewGroup)GetChildAt(i)).AddView(Platform.CreateRenderer(i == 0 ? page.Master : page.Detail).View);
            OnElementChanged(old, element);
        }

        protected virtual void OnElementChanged(VisualElement oldElement, VisualElement newElement) { }
    }

    public class MasterDetailContainer : ViewGroup
    {
        public MasterDetailContainer(Context context) : base(context) { TopPadding = (int)(24 * context.Resources.DisplayMetrics.Density); }
        public int TopPadding { get; set; }
    }
}
