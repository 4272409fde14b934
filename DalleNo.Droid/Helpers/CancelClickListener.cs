/*
 * Handles a click by cancelling the dialog it holds and then running the optional callback; the
 * one-argument constructor leaves the callback null, so only the cancel happens.
 */
using System;
using Android.App;
using Android.Views;


namespace DalleNo.Droid.Helpers
{
    public class CancelClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;
        private readonly Action cancelHandler;

        public CancelClickListener(Dialog dialog)
        {
            this.dialog = dialog;
        }

        public CancelClickListener(Dialog dialog, Action cancelHandler)
        {
            this.dialog = dialog;
            this.cancelHandler = cancelHandler;
        }

        public void OnClick(View v)
        {
            // Cancel, unlike Dismiss, also fires the dialog's own cancel listener before it
            // closes.
            dialog.Cancel();

            cancelHandler?.Invoke();
        }
    }
}
