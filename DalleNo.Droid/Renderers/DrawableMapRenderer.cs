/*
 * Bridges a DrawableBoxView to a native DrawView. On first attach, the DrawView is created with
 * the element's drawing-finished listener and handed back to the element as its erase listener.
 * After that, changes to drawing permission, the two thumbs and the listener are copied onto it.
 */
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using DalleNo.Droid.Controls;
using DalleNo.Droid.Renderers;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DrawableBoxView), typeof(DrawableMapRenderer))]

namespace DalleNo.Droid.Renderers{
    public class DrawableMapRenderer : ViewRenderer<DrawableBoxView, DrawView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DrawableBoxView> e)
        {
            base.OnElementChanged(e);
            // The native DrawView is only created on first attach, and the element's erase
            // listener is pointed at it so shared code can clear the drawing.
            if (e.OldElement == null)
            {
                SetNativeControl(new DrawView(Context, e.NewElement.DrawingFinishedListener));
                e.NewElement.EraseDrawingListener = Control;
            }
        }

        /// <summary>
        /// Runs on every property change, so the red line colour is set again each time, whatever
        /// property changed.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

//            Have to set manually
            Control.CurrentLineColor = Android.Graphics.Color.Red;
            if (e.PropertyName == "AllowDrawing")
            {
                Control.AllowDrawing = Element.AllowDrawing;
            }
            if (e.PropertyName == "LeftThumb")
                Control.LeftThumb = Element.LeftThumb;
            if (e.PropertyName == "RightThumb")
                Control.RightThumb = Element.RightThumb;
            // This listener's property is matched by the bindable property's own name, while the
            // others are matched by literal strings.
            if (e.PropertyName == DrawableBoxView.DrawingFinishedListenerProperty.PropertyName) 
                Control.DrawingFinishedListener = Element.DrawingFinishedListener;
        }
    }
}
