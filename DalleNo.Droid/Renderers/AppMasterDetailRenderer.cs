/*
 * When a master-detail page is attached on Lollipop or later, this zeroes the TopPadding property
 * of the first two children of the native layout. The property is found by name through reflection
 * on the first child's runtime type.
 */
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DalleNo.Droid.Renderers;
using System.Reflection;

[assembly: ExportRenderer(typeof(DalleNo.Views.Controls.CustomMasterDetailPage), typeof(AppMasterDetailRenderer))]

namespace DalleNo.Droid.Renderers
{
	public class AppMasterDetailRenderer : MasterDetailPageRenderer
	{
		protected override void OnElementChanged(VisualElement oldElement, VisualElement newElement)
		{
			base.OnElementChanged(oldElement, newElement);
			// Detaching, where newElement is null, changes nothing.
			if(newElement == null)
				return;

			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
			{
				var child = GetChildAt(0);
				var secondChild = GetChildAt(1);
				var topPaddingProperty = child.GetType().GetRuntimeProperty("TopPadding");
				int topPadding = (int)topPaddingProperty.GetValue(child);
				topPaddingProperty.SetValue(secondChild, 0);
				topPaddingProperty.SetValue(child, 0);
			}
		}
	}

}
