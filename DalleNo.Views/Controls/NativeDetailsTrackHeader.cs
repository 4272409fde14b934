/*
 * A View that exposes its WeatherEntryForUI binding context as Details; a null context keeps the
 * previous value.
 */
using Xamarin.Forms;
using DalleNo.Meteogram.UI;

namespace DalleNo.Views.Controls
{
	public class NativeDetailsTrackHeader : View
	{
		public WeatherEntryForUI Details {get; private set;}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			if (BindingContext != null) {
				this.Details = (WeatherEntryForUI) BindingContext;
			}
		}
	}
}
