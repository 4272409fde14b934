/*
 * Handles a click by dismissing its dialog and then running the supplied action. The action is
 * invoked directly, so it must not be null.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;

namespace DalleNo.Droid.Helpers
{
    public class OkActionClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;
        private readonly Action handler;

        public OkActionClickListener(Dialog dialog, Action handler)
        {
            this.dialog = dialog;
            this.handler = handler;
        }

        public void OnClick(View v)
        {
            dialog.Dismiss();
            handler();
        }
    }
}
