// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init and Forms.Context,
// ExportRendererAttribute, and the activity base that loads the app's Application and passes the activity's
// lifecycle on to it (start, sleep, resume, back key); written from DalleNo.Droid's calls.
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
        bool started, paused;

        /// <summary>The activity's content: the toolbar (ToolbarResource) above the area for the app's pages.</summary>
        public LinearLayout ContentLayout { get; private set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            ContentLayout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            if (ToolbarResource != 0) ContentLayout.AddView(LayoutInflater.Inflate(ToolbarResource, null));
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

        /// <summary>The back key goes to the shown page first (a navigation page pops); only unhandled does it leave.</summary>
        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true) base.OnBackPressed();
        }
    }
}
