using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using DalleNo.Meteogram.UI;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Span = DalleNo.Meteogram.UI.Span;

[assembly: ExportRenderer(typeof(NativeCell), typeof(DalleNo.Droid.Renderers.NativeAndroidCellRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class NativeAndroidCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Loaded once, when the type is first used, so Forms.Context must already be set by then.
        /// </summary>
        private static Typeface font = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");


        /// <summary>
        /// Joins the span texts into one string and gives each non-null span a font span over its
        /// own range. With Font.Default no spans are set and the text is returned plain.
        /// </summary>
        public static SpannableString ToAttributed(IEnumerable<Span> formattedString,
            Font defaultFont,
            Color defaultForegroundColor,
            TextView view)
        {
            if (formattedString == null)
            {
                return null;
            }

            var workingString = new Java.Lang.StringBuilder();
            foreach (var span in formattedString)
            {
                workingString.Append(span.Text ?? string.Empty);
            }

            var result = new SpannableString(workingString.ToString());

            var start = 0;
            // The sequence is enumerated a second time, so it must yield the same spans on both
            // passes for the offsets to match the joined text.
            foreach (var span in formattedString)
            {
                if (span.Text == null)
                    continue;

                // Offsets advance only for non-null texts. For example, "12" then ":00" cover 0–2
                // and 2–5.
                var spanStart = start;
                var end = start + span.Text.Length;
                start = end;

                if (defaultFont != Font.Default)
                {
                    result.SetSpan(new FontSpan(defaultFont, view), spanStart, end, SpanTypes.InclusiveInclusive);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets both typeface and size on the paint, so text is measured and drawn with the same
        /// metrics.
        /// </summary>
        private class FontSpan : MetricAffectingSpan
        {
            public FontSpan(Font font, TextView view)
            {
                Font = font;
                TextView = view;
            }

            public Font Font { get; }
            public TextView TextView { get; }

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
                var scaledSize = Font.ToScaledPixel();
                // Converts the Font's scaled size from sp to pixels using this view's display
                // metrics, so the result follows the user's text-size setting.
                paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, scaledSize, TextView.Resources.DisplayMetrics);
            }
        }

        /// <summary>
        /// A recycled convertView still holds the previous row's values, so every field below is
        /// set again on each call.
        /// </summary>
        protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView, ViewGroup parent, Android.Content.Context context)
        {
            var nativeCell = (NativeCell)item;
            var cView = convertView;

            if (cView == null)
            {
                cView = (context as Activity).LayoutInflater.Inflate(Resource.Layout.NativeCellLayout, null);
            }
			
			var layout = cView.FindViewById<LinearLayout>(Resource.Id.linearLayoutWeatherData);
			layout.SetBackgroundColor(nativeCell.Background.ToAndroid());

			TextView cellHour = cView.FindViewById<TextView>(Resource.Id.cellHour);
            cellHour.Typeface = font;
            // Two hour spans mean no date line yet, so one is prepended. It is written back to the
            // cell, so later rebinds see three spans and do not add it again.
            if (nativeCell.Hour.Count() == 2)
                nativeCell.Hour = new DalleNo.Meteogram.UI.Span[]{new DalleNo.Meteogram.UI.Span($"{nativeCell.Date}\r\n", 12)}.Union(nativeCell.Hour);

			cellHour.TextFormatted = ToAttributed(nativeCell.Hour, Font.Default, Color.Black, cellHour);

            LoadImage(context, cView, Resource.Id.imgWeatherIcon, nativeCell.WeatherImage);

            var textTemperature = cView.FindViewById<TextView>(Resource.Id.textTemperature);
            textTemperature.Text = nativeCell.TemperatureText;
            textTemperature.Typeface = font;
            textTemperature.SetTextColor(nativeCell.TemperatureColor.ToAndroid());

			TextView wind = cView.FindViewById<TextView>(Resource.Id.textWind);
			wind.Text = nativeCell.WindSpeed;
            wind.Typeface = font;

			LoadImage(context, cView, Resource.Id.imgWind, nativeCell.WindImage);

            TextView textPressure = cView.FindViewById<TextView>(Resource.Id.textPressure);
            textPressure.Text = nativeCell.PressureText;
            textPressure.Typeface = font;

            LoadImage(context, cView, Resource.Id.imgPrecipitation, nativeCell.ExpectImage);

            TextView textExpect = cView.FindViewById<TextView>(Resource.Id.textExpect);
            textExpect.Text = nativeCell.Distance;
            textExpect.Typeface = font;

			return cView;
        }

        /// <summary>
        /// Frees the bitmap currently shown before requesting a new one. An empty or whitespace
        /// name only clears the image.
        /// </summary>
        void LoadImage(Context context, Android.Views.View view, int resourceId, string imageName)
        {
            var imageView = view.FindViewById<ImageView>(resourceId);

            if (imageView.Drawable != null)
            {
                using (var bitmapDrawable = imageView.Drawable as BitmapDrawable)
                {
                    if ((bitmapDrawable != null) && (bitmapDrawable.Bitmap != null))
                    {
                        bitmapDrawable.Bitmap.Dispose();
                    }
                }
            }

            // A load still pending for the row this view showed before sees another tag and is dropped.
            imageView.Tag = imageName;
            if (!String.IsNullOrWhiteSpace(imageName))
            {
                // The continuation runs on the captured UI context because the ImageView may only
                // be touched on that thread.
                ResourceManager
                    .GetBitmapAsync(context.Resources, imageName)
                    .ContinueWith(t =>
                    {
                        var bitmap = t.Result;

                        if (bitmap != null && imageView.Tag?.ToString() == imageName)
                        {
                            imageView.SetImageBitmap(bitmap);
                            // Disposing here releases only the managed wrapper. The Java bitmap
                            // stays referenced by the ImageView.
                            bitmap.Dispose();
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                imageView.SetImageBitmap(null);
            }
        }
    }

}
