/*
 * Content view with a bindable Pressed flag, default false, bound two-way so changes on either
 * side reach the other.
 */
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
	public class PressedReleasedControl : ContentView
	{
		public static BindableProperty PressedProperty = BindableProperty.Create("Pressed", typeof(bool), typeof(PressedReleasedControl), false, BindingMode.TwoWay);

		public bool Pressed
		{
			get { return (bool) GetValue(PressedProperty); }
			set { SetValue(PressedProperty, value); }
		}
	}
}
