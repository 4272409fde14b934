// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init (which also registers the
// renderers named by [ExportRenderer] in the loaded assemblies) and Forms.Context, ExportRendererAttribute, and the
// activity base that loads the app's Application, shows its main page (its renderers made when loaded, the page appearing
// when the activity first resumes and disappearing when it is destroyed) and the shown page's toolbar items in the toolbar,
// and passes the activity's lifecycle on to it (start, sleep, resume, back key); written from DalleNo.Droid's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        /// <summary>The activity given to the last Init.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            var metrics = (activity ?? global::Android.App.Application.Context).Resources.DisplayMetrics;
            InstallRuntime(new AndroidDeviceInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density));
            PlatformServices.Quit = () => (Context as Activity)?.Finish();
            Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        /// <summary>The layouts of the toolbar and of the tabs; set before OnCreate.</summary>
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        Application application;
        bool started, paused, appeared;
        LinearLayout toolbarItems;
        readonly List<ToolbarItem> shownItems = new List<ToolbarItem>();

        /// <summary>The activity's content: the toolbar (ToolbarResource) above the area for the app's pages.</summary>
        public LinearLayout ContentLayout { get; private set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            ContentLayout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            if (ToolbarResource != 0)
            {
                var toolbar = (global::Android.Views.ViewGroup)LayoutInflater.Inflate(ToolbarResource, null);
                toolbar.AddView(toolbarItems = new LinearLayout(this));
                ContentLayout.AddView(toolbar);
                if (application.MainPage is NavigationPage pages)
                    pages.PropertyChanged += (s, e) => { if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName) ShowToolbarItems(); };
                ShowToolbarItems();
            }
            ContentLayout.AddView(Platform.CreateRenderer(application.MainPage).View);
            SetContentView(ContentLayout);
        }

        /// <summary>The shown page's toolbar items (a master-detail page's and its detail's), each as its icon, else its text;
        /// a click activates the item, and a change of an item is shown.</summary>
        void ShowToolbarItems()
        {
            static IEnumerable<ToolbarItem> Of(Page page) => page is NavigationPage n ? Of(n.CurrentPage)
                : page is MasterDetailPage m ? m.ToolbarItems.Concat(Of(m.Detail)) : page?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>();
            foreach (var item in shownItems) item.PropertyChanged -= OnToolbarItemChanged;
            shownItems.Clear();
            shownItems.AddRange(Of(application.MainPage));
            toolbarItems.RemoveAllViews();
            foreach (var item in shownItems)
            {
                item.PropertyChanged += OnToolbarItemChanged;
                var icon = new ImageView(this);
                ImageRenderer.Show(icon, item.IconImageSource);
                global::Android.Views.View view = icon.Drawable != null ? icon : new TextView(this) { Text = item.Text };
                view.Click += (s, e) => ((IMenuItemController)item).Activate();
                toolbarItems.AddView(view);
            }
        }

        void OnToolbarItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => ShowToolbarItems();

        protected override void OnStart()
        {
            base.OnStart();
            if (started) return;
            started = true;
            application?.SendStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application != null && !appeared) ((IPageController)application.MainPage).SendAppearing();
            appeared = application != null;
            if (!paused) return;
            paused = false;
            application?.SendResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!appeared) return;
            ((IPageController)application.MainPage).SendDisappearing();
            Platform.Dispose(application.MainPage);
        }

        /// <summary>The back key goes to the shown page first (a navigation page pops); only unhandled does it leave.</summary>
        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true) base.OnBackPressed();
        }
    }
}
