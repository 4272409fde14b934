// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init (which also registers the
// renderers named by [ExportRenderer] in the loaded assemblies) and Forms.Context, ExportRendererAttribute, and the
// activity base that loads the app's Application, shows its main page (its renderers made when loaded, the page appearing
// when the activity first resumes and disappearing when it is destroyed) and passes the activity's lifecycle on to it
// (start, sleep, resume, back key); written from DalleNo.Droid's calls.
using System;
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

        /// <summary>The activity's content: the toolbar (ToolbarResource) above the area for the app's pages.</summary>
        public LinearLayout ContentLayout { get; private set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            ContentLayout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            if (ToolbarResource != 0) ContentLayout.AddView(LayoutInflater.Inflate(ToolbarResource, null));
            ContentLayout.AddView(Platform.CreateRenderer(application.MainPage).View);
            SetContentView(ContentLayout);
        }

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
