using System;
using Android.App;
using Android.Views;
using Android.Widget;

namespace DalleNo.Droid.Helpers
{
    /// <summary>
    /// Dismisses the dialog, then runs the action. A null action throws.
    /// </summary>
    public class OkClickListener2 : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;
        private readonly Action value;

        public OkClickListener2(Dialog dialog, Action value)
        {
            this.dialog = dialog;
            this.value = value;
        }

        public void OnClick(View v)
        {
            dialog.Dismiss();
            value();
        }
    }
}
