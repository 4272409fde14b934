/*
 * Subclasses Label without adding members; the constructor only calls the base.
 */
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
	public class MyLabelLato : Label
	{
        public MyLabelLato() : base()
		{
		}
	}
}
