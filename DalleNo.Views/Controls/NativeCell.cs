/*
 * A ViewCell that copies fields from a WeatherEntryForUI binding context into plain properties
 * each time the context changes. Colors are rebuilt from their RGBA components, and wind speed and
 * distance become whole-number text.
 */
using DalleNo.Meteogram.UI;
using Span = DalleNo.Meteogram.UI.Span;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
    public class NativeCell : ViewCell
	{
		/// <summary>
		/// These are auto-properties, so assigning them raises no change notification.
		/// </summary>
		public String Date { get; set; }
		public IEnumerable<Span> Hour { get; set; }
		public String WeatherImage { get; set; }
		public String TemperatureText { get; set; }
		public Color TemperatureColor { get; set; }
		public String WindImage { get; set; }
		public String WindSpeed { get; set; }
		public String PressureText { get; set; }
		public String ExpectImage { get; set; }
		public String Distance { get; set; }
		public Color Background { get; set; }

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			// A null context keeps the previously copied values. A non-null context of another
			// type makes the cast throw.
			if (BindingContext != null) {
				var entry = (WeatherEntryForUI)BindingContext;
				Date = entry.Date.Date;
				Hour = entry.Date.Hour;
				WeatherImage = entry.WeatherImage;
				TemperatureText = entry.Temperature.TemperatureText;
				TemperatureColor = ConvertColor (entry.Temperature.TemperatureColor);
				WindImage = entry.WindImage;
				// The int cast truncates, so a speed of 12.9 becomes "12"; distance is handled the
				// same way.
				WindSpeed = ((int)entry.Record.WindSpeed.Item1).ToString();
				PressureText = entry.PressureText;
				ExpectImage = entry.Expect;
				Distance = ((int)entry.Record.Distance.Item1).ToString ();
				Background = ConvertColor (entry.Background);
			}
		}

		private static Xamarin.Forms.Color ConvertColor(DalleNo.SharedKernel.Color color)
		{
			return new Xamarin.Forms.Color (color.R, color.G, color.B, color.A);
		}
		
	}
}
