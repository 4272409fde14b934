/*
 * For the CustomButton Forms control on Lollipop and later, removes the native button's state list
 * animator. Pressing the button then skips the default press animation that raises its elevation.
 */
using Xamarin.Forms.Platform.Android;
using DalleNo.Droid.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DalleNo.Views.Controls.CustomButton), typeof(CustomButtonRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                Control.StateListAnimator = null;
            }
        }
    }

}
