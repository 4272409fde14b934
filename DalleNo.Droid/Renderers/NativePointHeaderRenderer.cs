/*
 * Registers NativePointHeaderRenderer for NativePointHeader on Android. OnElementChanged only runs
 * the base ViewRenderer, and the static Lato typeface is loaded from assets through Forms.Context.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DalleNo.Droid.Renderers;

[assembly: ExportRenderer(typeof(NativePointHeader), typeof(NativePointHeaderRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class NativePointHeaderRenderer : ViewRenderer
    {
        private static readonly Typeface font = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
        }
    }
}
