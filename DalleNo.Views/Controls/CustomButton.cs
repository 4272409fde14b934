/*
 * Subclasses Button without adding members; its constructor is empty.
 */
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
	public class CustomButton : Button
	{
		public CustomButton ()
		{
      
		}
	}
}
