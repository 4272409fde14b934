/*
 * Handles a click by dismissing the dialog it was built with and does nothing else.
 */
using Android.App;
using Android.Views;

namespace DalleNo.Droid.Helpers
{
    public class OkAlertClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;

        public OkAlertClickListener(Dialog dialog)
        {
            this.dialog = dialog;
        }

        public void OnClick(View v)
        {
            dialog.Dismiss();
        }
    }
}
