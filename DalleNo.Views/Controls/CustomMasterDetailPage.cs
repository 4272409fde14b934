using System;
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
	public class CustomMasterDetailPage : MasterDetailPage
	{  
		public CustomMasterDetailPage() : base()
		{
			// The master pane sits beside the detail in landscape and is hidden in portrait.
			MasterBehavior = MasterBehavior.SplitOnLandscape;
		}

		/// <summary>
		/// Nothing in the app reads this. It is left for renderers to use.
		/// </summary>
		public Boolean CancelsTouchesInView
		{
			get;set;
		}
	}
}
