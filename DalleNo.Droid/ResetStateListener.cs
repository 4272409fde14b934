/*
 * Click handler that hides the current content through UITransition and, when the main page's
 * navigation stack holds more than one page, pops the top page to go back one level.
 */
using Android.Support.V4.Widget;
using Android.Views;
using DalleNo.Droid.Helpers;
using Xamarin.Forms;

namespace DalleNo.Droid
{
    public class ResetStateListener : Java.Lang.Object, Android.Views.View.IOnClickListener
    {
        readonly DalleNo.ViewModel.IConnectivity connectivityHelper = new ConnectivityHelper();

        public void OnClick(Android.Views.View v)
        {
            DalleNo.ViewModel.UITransition.hideContent();

            var mainPage = Application.Current.MainPage;
            if (mainPage.Navigation.NavigationStack.Count > 1)
            {
                mainPage.Navigation.PopAsync();
            }
        }
    }
}
