/*
 * Renders a NativeDetailsTrackHeader on Android by inflating a native layout and filling it from
 * the element's Details. It fills a styled date and hour label, temperature, wind, pressure and
 * distance texts in the Lato typeface, and three images loaded by name. The view is built only
 * while no native control exists, so later element changes do not refresh it. ToAttributed and
 * FontSpan turn span sequences into Android styled text, and LoadImage frees the previous bitmap
 * before each load.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Text;
using DalleNo.Droid.Renderers;
using System.Collections.Generic;
using System.Linq;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(NativeDetailsTrackHeader), typeof(NativeDetailsTrackHeaderRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class NativeDetailsTrackHeaderRenderer : ViewRenderer
    {
        /// <summary>
        /// Loaded from the app's assets through Forms.Context, so Forms must be initialized before
        /// this type's static fields are first used. All instances share this Typeface.
        /// </summary>
        private static readonly Typeface font = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");

        private Android.Views.View nativeView;

        /// <summary>
        /// Joins all span texts into one string, then walks the spans again with a running offset
        /// to find each span's range. For spans "12" and ":00" the text is "12:00" and the ranges
        /// are 0–2 and 2–5. A FontSpan is attached only when defaultFont is not Font.Default.
        /// Returns null for a null sequence.
        /// </summary>
        public static SpannableString ToAttributed(IEnumerable<Meteogram.UI.Span> formattedString,
                                                   Font defaultFont,
                                                   Color defaultForegroundColor,
                                                   TextView view)
        {
            if (formattedString == null)
                return null;

            var sb = new StringBuilder();

            foreach (var span in formattedString)
                sb.Append(span.Text);

            var attrString = new SpannableString(sb.ToString());

            var start = 0;

            foreach (var span in formattedString)
            {
                // A null Text added nothing to the string, so skipping it keeps the offsets
                // aligned.
                if (span.Text == null)
                    continue;

                int end = start + span.Text.Length;
                if (defaultFont != Font.Default){
                    attrString.SetSpan(new FontSpan(defaultFont, view), start, end, SpanTypes.InclusiveInclusive);}
                start = end;
            }
            return attrString;
        }

        /// <summary>
        /// Applies the same typeface and size for measuring and for drawing, so the text is laid
        /// out the same way it is painted.
        /// </summary>
        private class FontSpan : Android.Text.Style.MetricAffectingSpan
        {
            public Font Font { get; }

            public TextView TextView { get; }

            public FontSpan(Font font, TextView view)
            {
                Font = font;
                TextView = view;
            }

            public override void UpdateDrawState(TextPaint tp)
            {
                Apply(tp);
            }

            public override void UpdateMeasureState(TextPaint p)
            {
                Apply(p);
            }

            private void Apply(Paint paint)
            {
                paint.SetTypeface(Font.ToTypeface());

                var size = Font.ToScaledPixel();
                // The font size is read as sp and turned into pixels with the TextView's display
                // metrics.
                paint.TextSize = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp, size, TextView.Resources.DisplayMetrics);
            }
        }


        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            if (Control == null) {
                nativeView = BuildNativeControl((NativeDetailsTrackHeader)e.NewElement, Context);

                SetNativeControl(nativeView);
            }
        }

        private Android.Views.View BuildNativeControl(NativeDetailsTrackHeader item, Context context)
        {
            var details = item.Details;

            // Requires an Activity context for its LayoutInflater. With no parent given, the
            // root's layout parameters from the XML are not applied.
            var view = (context as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.MeteogramUITrackHeader, null);

            var layout = view.FindViewById<LinearLayout>(Resource.Id.DayContainer);
            layout.SetBackgroundColor(Color.FromHex("#b2dce6").ToAndroid());

            var date = view.FindViewById<TextView>(Resource.Id.date);
            date.Typeface = font;
            IEnumerable<Meteogram.UI.Span> formattedText = details.Date.Hour;
            // Only a two-span hour gets the date prepended as a size-12 first line. Union yields
            // the date span first, then the hour spans, skipping any span equal to one already
            // yielded.
            if (formattedText.Count() == 2)
            {
                formattedText = Enumerable.Union(new Meteogram.UI.Span[] { 
                    new Meteogram.UI.Span(String.Format("{0}\r\n",details.Date.Date), 12),
                },details.Date.Hour);
            }
            date.TextFormatted = ToAttributed(formattedText, Font.Default, Color.Black, date);

            LoadImage(context, view, Resource.Id.weatherImage, details.WeatherImage);

            var temperature = view.FindViewById<TextView>(Resource.Id.temperature);
            temperature.Text = details.Temperature.TemperatureText;
            temperature.Typeface = font;
            temperature.SetTextColor(ConvertColor(details.Temperature.TemperatureColor).ToAndroid());

            var wind = view.FindViewById<TextView>(Resource.Id.wind);
            // The cast truncates toward zero, so a speed of 4.7 shows as "4". Distance below is
            // truncated the same way.
            wind.Text = ((int)details.Record.WindSpeed.GetValue()).ToString();
            wind.Typeface = font;

            LoadImage(context, view, Resource.Id.windImage, details.WindImage);

            var pressure = view.FindViewById<TextView>(Resource.Id.pressure);
            pressure.Text = details.PressureText;
            pressure.Typeface = font;

            LoadImage(context, view, Resource.Id.expect, details.Expect);

            var distance = view.FindViewById<TextView>(Resource.Id.distance);
            distance.Text = ((int)details.Record.Distance.Item1).ToString();
            distance.Typeface = font;

            return view;
        }

        /// <summary>
        /// Passes hue, saturation, luminosity and alpha through unchanged, so the shared color must
        /// already use the scale Forms expects.
        /// </summary>
        private static Color ConvertColor(DalleNo.SharedKernel.Color color)
        {
            return Color.FromHsla(color.Hue,color.Saturation,color.Luminosity,color.A);
        }

        /// <summary>
        /// Disposes the current drawable's bitmap, then requests the named bitmap and sets it in a
        /// continuation on the caller's synchronization context. Disposing after SetImageBitmap
        /// releases only the managed wrapper, and the view keeps its own reference. A blank name
        /// clears the image.
        /// </summary>
        private void LoadImage(Context context, Android.Views.View view, int resourceId, string imageName)
        {
            var imageView = view.FindViewById<ImageView>(resourceId);
            
            if (imageView.Drawable != null)
            {
                using (var image = (imageView.Drawable as Android.Graphics.Drawables.BitmapDrawable))
                {
                    if (image != null && image.Bitmap != null)
                        image.Bitmap.Dispose();
                }
            }
            
            if (!string.IsNullOrWhiteSpace(imageName))
            {
                ResourceManager.GetBitmapAsync(context.Resources, imageName)
                               .ContinueWith(t =>
                                             {
                        var bitmap = t.Result;

                        if (bitmap != null)
                        {
                            imageView.SetImageBitmap(bitmap);
                            bitmap.Dispose();
                        }
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                imageView.SetImageBitmap(null);
            }
        }
    }
}
