/*
 * Registers NativeHeaderRenderer as the Android renderer for NativeHeader. Its OnElementChanged
 * only runs the base ViewRenderer, so this class sets up no native control itself.
 */
using System.Diagnostics;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using DalleNo.Subscriptions;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Text;
using Android.Views.Animations;
using DalleNo.SharedKernel;
using DalleNo.ViewModel;
using Switch = Xamarin.Forms.Switch;

[assembly: ExportRenderer(typeof(NativeHeader), typeof(DalleNo.Droid.Renderers.NativeHeaderRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class NativeHeaderRenderer : Xamarin.Forms.Platform.Android.ViewRenderer
    {
        /// <summary>
        /// Loaded from assets through Forms.Context, so Forms must be initialized before this
        /// type's static fields are first used.
        /// </summary>
        private static readonly Typeface font = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "Lato-Regular.ttf");

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
        }
    }
}
