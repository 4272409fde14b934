/*
 * Handles a click by completing the given TaskCompletionSource with true, which resumes code
 * awaiting its Task, and then dismissing the dialog. SetResult throws if the source was already
 * completed.
 */
using Android.App;
using Android.Views;
using System.Threading.Tasks;

namespace DalleNo.Droid.Helpers
{
    public class OkAlertAsyncClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;
        private readonly TaskCompletionSource<bool> tcs;

        public OkAlertAsyncClickListener(Dialog dialog, TaskCompletionSource<bool> tcs)
        {
            this.dialog = dialog;
            this.tcs = tcs;
        }

        public void OnClick(View v)
        {
            tcs.SetResult(true);
            dialog.Dismiss();
        }
    }
}
