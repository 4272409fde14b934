/*
 * Renders NativePointCell list rows on Android. Each row gets a styled date and hour label,
 * temperature, wind and pressure texts in the Lato typeface, and three images loaded by name.
 * GetCellCore sets every field on each call, because a reused convertView still holds the previous
 * row's values. ToAttributed and FontSpan turn span sequences into Android styled text. LoadImage
 * tags each ImageView with its requested name.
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
using System.Collections.Generic;
using System.Linq;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(NativePointCell), typeof(DalleNo.Droid.Renderers.NativePointCellRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class NativePointCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Loaded through Forms.Context, so Forms must be initialized before this type's static
        /// fields are first used. All rows share it.
        /// </summary>
        private static readonly Typeface font = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");

        /// <summary>
        /// Joins the span texts, then marks each span's range with a running offset. For "Mon\r\n"
        /// and "14" the text is "Mon\r\n14" and the ranges are 0–5 and 5–7. A FontSpan is added
        /// only when defaultFont is not Font.Default. A null sequence gives null.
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
                // A null Text added no characters, so skipping it keeps later offsets correct.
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
        /// Sets the same typeface and size in both the measure and the draw pass, so wrapping
        /// matches the painted text.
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
                // The size is read as sp and converted to pixels with the TextView's display
                // metrics.
                paint.TextSize = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp, size, TextView.Resources.DisplayMetrics);
            }
        }

        /// <summary>
        /// The item must be a NativePointCell. A given convertView is reused, and otherwise the row
        /// layout is inflated with no parent.
        /// </summary>
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, Android.Views.ViewGroup parent, Context context)
        {
            var cell = (NativePointCell)item;
            var view = convertView;

            if (view == null) {
                // Assumes an Activity context.
                view = (context as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.NativePointCellLayout, null);}

            var layout = view.FindViewById<LinearLayout>(Resource.Id.DayContainer);
            // Set on every bind so a reused row does not keep the previous row's color.
            layout.SetBackgroundColor(cell.Background.ToAndroid());

            var date = view.FindViewById<TextView>(Resource.Id.date);
            date.Typeface = font;
            // This writes the prefixed sequence back into cell.Hour. After that the count is no
            // longer 2, so a recycled cell does not prefix the date twice.
            if (cell.Hour.Count() == 2)
            {
                // Union yields the size-12 date span first, then the hour spans, skipping any span
                // equal to one already yielded.
                cell.Hour = Enumerable.Union(new Meteogram.UI.Span[] { 
                    new Meteogram.UI.Span(String.Format("{0}\r\n",cell.Date), 12),
                },cell.Hour);
            }
            date.TextFormatted = ToAttributed(cell.Hour, Font.Default, Color.Black, date);

            LoadImage(context, view, Resource.Id.weatherImage, cell.WeatherImage);

            var temperature = view.FindViewById<TextView>(Resource.Id.temperature);
            temperature.Text = cell.TemperatureText;
            temperature.Typeface = font;
            temperature.SetTextColor(cell.TemperatureColor.ToAndroid());

            var wind = view.FindViewById<TextView>(Resource.Id.wind);
            // The cell's wind text is shown as is, with no numeric conversion here.
            wind.Text = cell.WindSpeed;
            wind.Typeface = font;

            LoadImage(context, view, Resource.Id.windImage, cell.WindImage);

            var pressure = view.FindViewById<TextView>(Resource.Id.pressure);
            pressure.Text = cell.PressureText;
            pressure.Typeface = font;

            LoadImage(context, view, Resource.Id.expect, cell.ExpectImage);

            return view;
        }

        /// <summary>
        /// Disposes the current drawable's bitmap, then requests the named bitmap and sets it on
        /// the caller's synchronization context. Disposing after SetImageBitmap releases only the
        /// managed wrapper. A blank name clears the image.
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
            
            // A load still pending for the row this view showed before sees another tag and is dropped.
            imageView.Tag = imageName;
            if (!string.IsNullOrWhiteSpace(imageName))
            {
                // Completion runs on the current synchronization context. By the time it runs, a
                // recycled row may have been rebound to other data, and then the tag differs.
                ResourceManager.GetBitmapAsync(context.Resources, imageName)
                               .ContinueWith(t =>
                                             {
                        var bitmap = t.Result;

                        // If a row requested "A" and was rebound to "B" before "A" arrived, the
                        // tag reads "B" and the late "A" bitmap is ignored.
                        if (bitmap != null && imageView.Tag?.ToString() == imageName)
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
