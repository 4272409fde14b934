/*
 * Empty marker type that App sends through MessagingCenter under "SaveMapCenter".
 */
using Xamarin.Forms;

namespace DalleNo.Views
{
	public class SaveMapCenterMessage
	{
		public SaveMapCenterMessage ()
		{
		}
	}
}
