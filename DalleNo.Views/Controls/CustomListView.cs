/*
 * Subclasses ListView without adding members; its constructor is empty.
 */
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
	public class CustomListView : ListView
	{   

		public CustomListView ()
		{			
		}
	}
}
