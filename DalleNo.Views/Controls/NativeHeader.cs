/*
 * An empty View subclass that declares no members of its own.
 */
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
	public class NativeHeader : View
	{
        	}
}
