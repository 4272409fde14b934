using System;
using Android.App;
using Android.Views;
using Android.Widget;

namespace DalleNo.Droid.Helpers
{
    /// <summary>
    /// Dismisses first, then passes the entered text to the callback.
    /// </summary>
    public class OkClickListener :Java.Lang.Object, View.IOnClickListener
    {
        private readonly Dialog dialog;
        private readonly EditText editText;
        private readonly Action<string> value;

        public OkClickListener(Dialog dialog, EditText editText, Action<string> value)
        {
            this.dialog = dialog;
            this.editText = editText;
            this.value = value;
        }

        public void OnClick(View v)
        {
            dialog.Dismiss();
            // The text is read after Dismiss, so the EditText must still be readable at that
            // point.
            value(editText.Text);
        }
    }
}
