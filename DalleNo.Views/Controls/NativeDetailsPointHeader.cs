/*
 * A View that stores its binding context, cast to PointWeatherEntryForUI, in Details; a null
 * context leaves Details unchanged.
 */
using Xamarin.Forms;
using DalleNo.Meteogram.UI;

namespace DalleNo.Views.Controls
{
	public class NativeDetailsPointHeader : View
	{
		public PointWeatherEntryForUI Details {get; private set;}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			if (BindingContext != null) {
				this.Details = (PointWeatherEntryForUI) BindingContext;
			}
		}

		public NativeDetailsPointHeader ()
		{
		}
	}
}
