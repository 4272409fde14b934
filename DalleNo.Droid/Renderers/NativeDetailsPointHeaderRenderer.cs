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
using System.Text;
using Color = Xamarin.Forms.Color;
using Span = DalleNo.Meteogram.UI.Span;

[assembly: ExportRenderer(typeof(NativeDetailsPointHeader), typeof(DalleNo.Droid.Renderers.NativeDetailsPointHeaderRenderer))]

namespace DalleNo.Droid.Renderers
{
    /// <summary>
    /// Builds the header view once. Its content reflects Details as they were when the element was
    /// attached.
    /// </summary>
    public class NativeDetailsPointHeaderRenderer : ViewRenderer
	{
        /// <summary>
        /// Created on first use of this type, so Forms.Context must be ready.
        /// </summary>
        private static Typeface font = Typeface.CreateFromAsset(Forms.Context.Assets, "Lato-Regular.ttf");
        private Android.Views.View nativeView;

		public NativeDetailsPointHeaderRenderer()
        {
		}

		/// <summary>
		/// Same joining and offset rules as the cell renderer: the spans are enumerated twice, and
		/// null texts are skipped without moving the offset.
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

			var workingString = new StringBuilder();
			foreach (var span in formattedString)
			{
				workingString.Append(span.Text);
			}

			var result = new SpannableString(workingString.ToString());

			var start = 0;
			foreach (var span in formattedString)
			{
				if (span.Text == null)
					continue;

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
				paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, scaledSize, TextView.Resources.DisplayMetrics);
			}
		}


		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
		{
			base.OnElementChanged(e);

			// Builds only when no native control exists yet, so a changed element does not rebuild
			// the view.
			if (Control == null)
			{
				nativeView = BuildNativeControl((NativeDetailsPointHeader)e.NewElement, Context);
				SetNativeControl(nativeView);
			}
		}
		private Android.Views.View BuildNativeControl(NativeDetailsPointHeader item, Android.Content.Context context)
		{
			var details = item.Details;

			var nativeView = (context as Activity).LayoutInflater.Inflate(Resource.Layout.NativeDetailsPointHeaderLayout, null);
			var layout = nativeView.FindViewById<LinearLayout>(Resource.Id.linearLayoutWeatherData);
			layout.SetBackgroundColor(Color.FromHex("#b2dce6").ToAndroid());

            var txtHourDate = nativeView.FindViewById<TextView>(Resource.Id.cellHour);
            txtHourDate.Typeface = font;


            // Kept in a local variable so the date line is prepended without modifying Details.
            IEnumerable<Span> hourDate = details.Date.Hour;
            if (details.Date.Hour.Count() == 2)
                hourDate = new DalleNo.Meteogram.UI.Span[] { new DalleNo.Meteogram.UI.Span($"{details.Date.Date}\r\n", 12) }.Union(details.Date.Hour);

			txtHourDate.TextFormatted = ToAttributed(hourDate, Font.Default, Color.Black, txtHourDate);

			LoadImage(context, nativeView, Resource.Id.imgWeatherIcon, details.WeatherImage);

			var textTemperature = nativeView.FindViewById<TextView>(Resource.Id.textTemperature);
			textTemperature.Text = details.Temperature.TemperatureText;
            textTemperature.Typeface = font;
            textTemperature.SetTextColor(ConvertColor(details.Temperature.TemperatureColor).ToAndroid());

			TextView textWind = nativeView.FindViewById<TextView>(Resource.Id.textWind);
            // The cast truncates toward zero: 7.9 is shown as "7".
            textWind.Text = ((int)details.Record.WindSpeed.GetValue()).ToString();
            textWind.Typeface = font;

			LoadImage(context, nativeView, Resource.Id.imgWind, details.WindImage);

			TextView textPressure = nativeView.FindViewById<TextView>(Resource.Id.textPressure);
            textPressure.Text = details.PressureText;
            textPressure.Typeface = font;

			LoadImage(context, nativeView, Resource.Id.imgPrecipitation, details.Expect);

            return nativeView;
        }

        private static Xamarin.Forms.Color ConvertColor(DalleNo.SharedKernel.Color color)
        {
            // Passes the HSLA components through unchanged. FromHsla expects each one in the range
            // 0 to 1.
            return Xamarin.Forms.Color.FromHsla(color.Hue, color.Saturation, color.Luminosity, color.A);
        }

		/// <summary>
		/// Frees any previous bitmap, then loads the named one asynchronously and sets it on the UI
		/// context. An empty name clears the image.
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

			if (!String.IsNullOrWhiteSpace(imageName))
			{
				ResourceManager
					.GetBitmapAsync(context.Resources, imageName)
					.ContinueWith(t =>
					{
						var bitmap = t.Result;

						if (bitmap != null)
						{
							imageView.SetImageBitmap(bitmap);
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
