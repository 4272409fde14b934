/*
 * A ViewCell that copies fields from a PointWeatherEntryForUI binding context into plain,
 * non-notifying properties whenever the context changes. It has no Distance, reads wind speed
 * through GetValue(), and rebuilds colors from hue, saturation, luminosity and alpha.
 */
using DalleNo.Meteogram.UI;
using Span = DalleNo.Meteogram.UI.Span;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
    public class NativePointCell : ViewCell
	{
		public String Date { get; set; }
		public IEnumerable<Span> Hour { get; set; }
		public String WeatherImage { get; set; }
		public String TemperatureText { get; set; }
		public Color TemperatureColor { get; set; }
		public String WindImage { get; set; }
		public String WindSpeed { get; set; }
		public String PressureText { get; set; }
		public String ExpectImage { get; set; }
		public Color Background { get; set; }

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			// A null context keeps the earlier values. A context of any other type makes the cast
			// throw.
			if (BindingContext != null) {
				var entry = (PointWeatherEntryForUI)BindingContext;
				Date = entry.Date.Date;
				Hour = entry.Date.Hour;
				WeatherImage = entry.WeatherImage;
				TemperatureText = entry.Temperature.TemperatureText;
				TemperatureColor = ConvertColor (entry.Temperature.TemperatureColor);
				WindImage = entry.WindImage;
				// Truncates to a whole number before formatting, so 7.8 becomes "7".
				WindSpeed = ((int)entry.Record.WindSpeed.GetValue()).ToString();
				PressureText = entry.PressureText;
				ExpectImage = entry.Expect;
				Background = ConvertColor (entry.Background);
			}
		}

		private static Xamarin.Forms.Color ConvertColor(DalleNo.SharedKernel.Color color)
		{
			// Builds the color from HSLA instead of the RGBA components that NativeCell uses.
			return Xamarin.Forms.Color.FromHsla (
                color.Hue,
                color.Saturation,
                color.Luminosity,
                color.A
            );
		}

	}
}
