// Stand-in for how Xamarin.Forms' Android platform shows pages: each element gets the renderer registered for its type
// by [ExportRenderer] (else a plain container), set to the element; the children follow, also those added later; a
// navigation page shows its current page; a list's rows come from its cells' renderers (GetCell). The platform's own
// renderers for the plain Forms types are registered below, under the app's.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(ButtonRenderer))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(ListViewRenderer))]
[assembly: ExportRenderer(typeof(NavigationPage), typeof(NavigationPageRenderer))]
[assembly: ExportRenderer(typeof(Cell), typeof(CellRenderer))]
[assembly: ExportRenderer(typeof(ViewCell), typeof(ViewCellRenderer))]
[assembly: ExportRenderer(typeof(TextCell), typeof(TextCellRenderer))]
[assembly: ExportRenderer(typeof(Image), typeof(ImageRenderer))]
[assembly: ExportRenderer(typeof(ImageButton), typeof(ImageButtonRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Picker), typeof(PickerRenderer))]
[assembly: ExportRenderer(typeof(Slider), typeof(SliderRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);
        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        /// <summary>The renderer registered for the element's type (or a plain container), set to the element.</summary>
        public static IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element) ?? new DefaultRenderer();
            SetRenderer(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>Disposes the renderers of the element and of all below it.</summary>
        public static void Dispose(VisualElement element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>()) Dispose(child);
            GetRenderer(element)?.Dispose();
            SetRenderer(element, null);
        }

        /// <summary>Puts the renderers of the element's children into the container, and those of children added later
        /// while the owner renders the element; a removed child's renderer goes.</summary>
        internal static void Package(VisualElement element, ViewGroup container, IVisualElementRenderer owner)
        {
            void Add(Element child) { if (child is VisualElement v) container.AddView(CreateRenderer(v).View); }
            foreach (var child in ((IElementController)element).LogicalChildren) Add(child);
            element.ChildAdded += (s, e) => { if (GetRenderer(element) == owner) Add(e.Element); };
            element.ChildRemoved += (s, e) =>
            {
                if (GetRenderer(element) != owner || !(e.Element is VisualElement v) || GetRenderer(v) == null) return;
                container.RemoveView(GetRenderer(v).View);
                Dispose(v);
            };
        }
    }

    /// <summary>An element with no renderer of its own: a container for its children's.</summary>
    public class DefaultRenderer : VisualElementRenderer<VisualElement> { }

    /// <summary>Shows the navigation page's current page only; the page left disappears, the page shown appears.</summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        Page current;

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            current = e.NewElement?.CurrentPage;
            ShowCurrent();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName != NavigationPage.CurrentPageProperty.PropertyName) return;
            var old = current;
            current = Element.CurrentPage;
            ShowCurrent();
            (old as IPageController)?.SendDisappearing();
            ((IPageController)current).SendAppearing();
        }

        void ShowCurrent()
        {
            foreach (var page in ((IElementController)Element).LogicalChildren.OfType<Page>())
                if (Platform.GetRenderer(page) is IVisualElementRenderer r) r.View.Visibility = page == current ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    /// <summary>The rows of a list as Android's list asks for them: the header, a row per cell made by the cell's
    /// renderer (GetCell), the footer.</summary>
    public sealed class ListViewAdapter : global::Android.Widget.BaseAdapter
    {
        readonly Xamarin.Forms.ListView list;
        readonly ViewGroup header, footer;

        public ListViewAdapter(Context context, Xamarin.Forms.ListView list)
        {
            this.list = list;
            header = new ViewGroup(context);
            footer = new ViewGroup(context);
            UpdateHeaderAndFooter();
        }

        ITemplatedItemsList<Cell> Cells => ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        public override int Count => Cells.Count + 2;
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;

        public override AView GetView(int position, AView convertView, ViewGroup parent)
        {
            if (position == 0) return header;
            if (position == Count - 1) return footer;
            var cell = Cells[position - 1];
            return Registrar.Registered.GetHandlerForObject<CellRenderer>(cell).GetCell(cell, convertView, parent, parent.Context);
        }

        public void UpdateHeaderAndFooter()
        {
            static void Show(ViewGroup box, Element element)
            {
                box.RemoveAllViews();
                if (element is VisualElement v) box.AddView(Platform.CreateRenderer(v).View);
            }
            Show(header, ((IListViewController)list).HeaderElement);
            Show(footer, ((IListViewController)list).FooterElement);
        }

        /// <summary>A tap on a row (not on the header or footer) is the list's ItemTapped.</summary>
        internal void OnItemClick(object sender, global::Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            if (e.Position > 0 && e.Position < Count - 1) ((IListViewController)list).NotifyRowTapped(e.Position - 1, Cells[e.Position - 1]);
        }

        internal void OnCellsChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
    }
}
