/*
 * Handles a click by dismissing its dialog and then passing the EditText's text, read at click
 * time, to the handler. The handler is invoked directly, so it must not be null.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;

namespace DalleNo.Droid.Helpers
{
    public class OkClickListener :Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;
        private readonly EditText editText;
        private readonly Action<string> handler;

        public OkClickListener(Dialog dialog, EditText editText, Action<string> handler)
        {
            this.dialog = dialog;
            this.editText = editText;
            this.handler = handler;
        }

        public void OnClick(View v)
        {
            dialog.Dismiss();
            handler(editText.Text);
        }
    }
}
