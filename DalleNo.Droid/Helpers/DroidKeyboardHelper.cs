/*
 * Hides the soft keyboard for the activity behind Forms.Context, using the window token of the
 * focused view, and then clears focus on the window's decor view. It does nothing when the context
 * is not an Activity or no InputMethodManager is returned.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using DalleNo.ViewModel;
using Xamarin.Forms;

namespace DalleNo.Droid.Helpers
{
    public class DroidKeyboardHelper : IHideKeyboardHelper
    {
        public void HideKeyboard()
        {
            var context = Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;

            if (inputMethodManager != null && context is Activity)
            {
                var activity = context as Activity;
                var token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
