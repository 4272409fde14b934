using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DalleNo.Views.Controls.MyLabelLato), typeof(DalleNo.Droid.Renderers.MyLabelLatoRenderer))]

namespace DalleNo.Droid.Renderers
{
    /// <summary>
    /// Applies the bundled Lato font to every Forms Label this renderer handles.
    /// </summary>
    public class MyLabelLatoRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Loads the typeface from the app assets each time an element is attached, so
            // Lato-Regular.ttf must be bundled as an asset.
            Typeface font = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");
            Control.Typeface = font;
        }
    }
}
