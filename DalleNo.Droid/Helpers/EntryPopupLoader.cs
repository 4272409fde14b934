/*
 * Builds Android dialogs in code for the view model's popup interface: text prompts, OK/Cancel
 * confirmations and alerts. Each public method creates a new Dialog with the DialogStyle theme and
 * stacks a vertical LinearLayout from top to bottom: a red title label, an optional body (an edit
 * field, a message, or a message beside an image), a thin separator and a centered row of image
 * buttons. That layout becomes the dialog's content before it is shown. Button taps go to listener
 * objects that receive the dialog and the caller's callbacks. No fields are kept, so every call is
 * independent and nothing stops several dialogs from being open at once. Only DisplayAlertAsync
 * lets the caller wait for an answer; the other methods return as soon as the dialog is shown.
 */
using System;
using System.Reactive.Subjects;
using DalleNo.ViewModel;
using Xamarin.Forms;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Content;
using Android.Util;
using Java.Lang;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace DalleNo.Droid.Helpers
{

    public class EntryPopupLoader : IEntryPopupLoader
    {
        /// <summary>
        /// Prompts for text. The OK listener is handed the EditText itself rather than its text,
        /// which at this point is still only the prefilled value. Cancel gets only the dialog, and
        /// handler is never called from this method directly.
        /// </summary>
        public void ShowPopupFilled(string title, string prefilled, Action<string> handler)
        {
            // The dialog is created before any view so that its reference can be passed to the
            // button listeners built further down.
            var dialog = new Android.App.Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            // TextSize is in scaled pixels, but SetPadding takes raw pixels: 30 px of padding is
            // 10 dp on a 3x-density screen, so spacing shrinks relative to text on denser
            // displays.
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTextColor(Color.Red);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));
            ll.AddView(label);

            var edit = new EditText(Forms.Context);
            edit.Text = prefilled;
            // Keeps the field's own left and right padding and replaces only top and bottom with
            // 30 px.
            edit.SetPadding(edit.PaddingLeft, 30, edit.PaddingRight, 30);

            ll.AddView(edit);

            // A plain View used as a 3 px horizontal rule. MatchParent width minus the 15 px side
            // margins gives 970 px on a 1000 px wide dialog.
            var sep = new View(Forms.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 3)
                {
                    LeftMargin = 15,
                    RightMargin = 15,
                    TopMargin = 15
                }
            };

            sep.SetBackgroundColor(Color.ParseColor("#295069"));
            sep.SetPadding(sep.PaddingLeft, 30, sep.PaddingRight, sep.PaddingBottom);

            ll.AddView(sep);

            // The button row keeps the default horizontal orientation; centered gravity places the
            // buttons side by side in the middle.
            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            buttonOk.SetOnClickListener(new OkClickListener(dialog, edit, handler));
            // The 20 px right padding here and the 20 px left padding on Cancel add up to a 40 px
            // gap between the two images.
            buttonOk.SetPadding(buttonOk.PaddingLeft, buttonOk.PaddingTop, 20, buttonOk.PaddingBottom);

            var buttonCancel = new ImageView(Forms.Context);
            buttonCancel.SetImageResource(Resource.Drawable.buttoncancel);
            buttonCancel.SetOnClickListener(new CancelClickListener(dialog));
            buttonCancel.SetPadding(20, buttonCancel.PaddingTop, buttonCancel.PaddingRight, buttonCancel.PaddingBottom);

            // The order of the AddView calls puts OK to the left of Cancel.
            bl.AddView(buttonOk);
            bl.AddView(buttonCancel);

            ll.AddView(bl);

            // The whole view tree is attached before Show. Show does not block, so this method
            // returns before the user taps anything.
            dialog.SetContentView(ll);
            dialog.Show();
        }

        /// <summary>
        /// Confirmation without an input field or separator: the title sits directly above the
        /// buttons. OK's listener gets the dialog and okHandler, while Cancel's listener gets only
        /// the dialog.
        /// </summary>
        public void ShowOkCancel(string title, Action okHandler)
        {
            var dialog = new Android.App.Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetTextColor(Color.Red);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));
            ll.AddView(label);

            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            buttonOk.SetOnClickListener(new OkActionClickListener(dialog, okHandler));
            buttonOk.SetPadding(buttonOk.PaddingLeft, buttonOk.PaddingTop, 20, buttonOk.PaddingBottom);

            var buttonCancel = new ImageView(Forms.Context);
            buttonCancel.SetImageResource(Resource.Drawable.buttoncancel);
            buttonCancel.SetOnClickListener(new CancelClickListener(dialog));
            buttonCancel.SetPadding(20, buttonCancel.PaddingTop, buttonCancel.PaddingRight, buttonCancel.PaddingBottom);

            bl.AddView(buttonOk);
            bl.AddView(buttonCancel);

            ll.AddView(bl);

            dialog.SetContentView(ll);
            dialog.Show();
        }

        /// <summary>
        /// Same layout as ShowOkCancel. The only difference is that the Cancel listener is also
        /// handed cancelCont.
        /// </summary>
        public void ShowOkCancelWithCancelCont(string title, Action okHandler, Action cancelCont)
        {
            var dialog = new Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTextColor(Color.Red);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));
            ll.AddView(label);

            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            buttonOk.SetOnClickListener(new OkActionClickListener(dialog, okHandler));
            buttonOk.SetPadding(buttonOk.PaddingLeft, buttonOk.PaddingTop, 20, buttonOk.PaddingBottom);

            var buttonCancel = new ImageView(Forms.Context);
            buttonCancel.SetImageResource(Resource.Drawable.buttoncancel);
            // This is the only line that differs from ShowOkCancel: this listener takes a second
            // argument.
            buttonCancel.SetOnClickListener(new CancelClickListener(dialog, cancelCont));
            buttonCancel.SetPadding(20, buttonCancel.PaddingTop, buttonCancel.PaddingRight, buttonCancel.PaddingBottom);

            bl.AddView(buttonOk);
            bl.AddView(buttonCancel);

            ll.AddView(bl);

            dialog.SetContentView(ll);
            dialog.Show();
        }

        /// <summary>
        /// Alert with a single OK button whose listener gets only the dialog, so no caller code
        /// runs when it closes. DisplayAlertAsync is the variant that reports back.
        /// </summary>
        public void DisplayAlert(string title, string text)
        {
            var dialog = new Android.App.Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTextColor(Color.Red);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));

            ll.AddView(label);

            var message = new TextView(Forms.Context);
            message.Text = text;
            message.TextSize = 16;
            message.SetPadding(message.PaddingLeft, 30, message.PaddingRight, 30);
            // The 15 px side and top margins match the separator below, so the message and the
            // rule line up on the same left and right edges.
            message.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                LeftMargin = 15,
                RightMargin = 15,
                TopMargin = 15
            };

            ll.AddView(message);

            var sep = new View(Forms.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 3)
                {
                    LeftMargin = 15,
                    RightMargin = 15,
                    TopMargin = 15
                }
            };

            sep.SetBackgroundColor(Color.ParseColor("#295069"));
            sep.SetPadding(sep.PaddingLeft, 30, sep.PaddingRight, sep.PaddingBottom);

            ll.AddView(sep);

            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            // Unlike the prompt methods, this OK image gets no extra padding because it has no
            // neighbouring button.
            buttonOk.SetOnClickListener(new OkAlertClickListener(dialog));
            bl.AddView(buttonOk);

            ll.AddView(bl);

            dialog.SetContentView(ll);
            dialog.Show();
        }

        /// <summary>
        /// Same structure as DisplayAlert, except that the message shares a horizontal row with the
        /// timeout drawable instead of spanning the full width.
        /// </summary>
        public void DisplayAlertTimeout(string title, string text)
        {
            var dialog = new Android.App.Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTextColor(Color.Red);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));
            ll.AddView(label);

            var ll_text = new LinearLayout(Forms.Context);
            ll_text.SetGravity(GravityFlags.Center);
            ll_text.Orientation = Android.Widget.Orientation.Horizontal;
            ll_text.SetPadding(ll_text.PaddingLeft, 30, ll_text.PaddingRight, 30);
            // MatchParent width lets the row span the dialog so that the weights below split the
            // whole width.
            ll_text.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var message = new TextView(Forms.Context);
            message.Text = text;
            message.TextSize = 16;
            // A zero width with a weight makes LinearLayout divide the leftover space. In a 1000
            // px row, the 15 px and 10 px margins leave 975 px: the message gets 0.8 of it (780
            // px) and the image 0.2 (195 px).
            message.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 0.8f,
                LeftMargin = 15
            };

            var imageView = new ImageView(Forms.Context);
            imageView.SetImageResource(Resource.Drawable.timeout);
            imageView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 0.2f,
                RightMargin = 10
            };


            // The message is added first so that it sits on the left with the image on the right.
            ll_text.AddView(message);
            ll_text.AddView(imageView);
            ll.AddView(ll_text);

            var sep = new View(Forms.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 3)
                {
                    LeftMargin = 15,
                    RightMargin = 15,
                    TopMargin = 15
                }
            };

            sep.SetBackgroundColor(Color.ParseColor("#295069"));
            sep.SetPadding(sep.PaddingLeft, 30, sep.PaddingRight, sep.PaddingBottom);

            ll.AddView(sep);

            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            buttonOk.SetOnClickListener(new OkAlertClickListener(dialog));
            bl.AddView(buttonOk);

            ll.AddView(bl);

            dialog.SetContentView(ll);
            dialog.Show();
        }

        /// <summary>
        /// Alert that the caller can await. A TaskCompletionSource is created here and handed only
        /// to the OK listener, so the returned task stays pending until that listener completes it.
        /// </summary>
        public System.Threading.Tasks.Task<bool> DisplayAlertAsync(string title, string text)
        {
            // Created before the dialog so it can be captured by the OK listener and also returned
            // at the end.
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
            var dialog = new Android.App.Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetTextColor(Color.Red);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));

            ll.AddView(label);

            var message = new TextView(Forms.Context);
            message.Text = text;
            message.TextSize = 16;
            message.SetPadding(message.PaddingLeft, 30, message.PaddingRight, 30);
            message.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                LeftMargin = 15,
                RightMargin = 15,
                TopMargin = 15
            };

            ll.AddView(message);

            var sep = new View(Forms.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 3)
                {
                    LeftMargin = 15,
                    RightMargin = 15,
                    TopMargin = 15
                }
            };

            sep.SetBackgroundColor(Color.ParseColor("#295069"));
            sep.SetPadding(sep.PaddingLeft, 30, sep.PaddingRight, sep.PaddingBottom);

            ll.AddView(sep);

            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            // This is the only reference to tcs in the layout. No Cancel button exists, so OK is
            // the one control wired to complete the task.
            buttonOk.SetOnClickListener(new OkAlertAsyncClickListener(dialog, tcs));
            bl.AddView(buttonOk);

            ll.AddView(bl);

            // Back and outside touches are disabled because tcs is not wired to any cancel path.
            // If the dialog could close another way, the task returned below would not be
            // completed by anything in this method.
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.SetContentView(ll);
            dialog.Show();

            // Show has already returned, so the caller receives a still-pending task. An awaiting
            // caller resumes only after OK is tapped, with whatever bool the listener sets.
            return tcs.Task;
        }

        /// <summary>
        /// Prompt with a Cancel action: cancelAction runs only when Cancel is tapped. Back or a touch
        /// outside closes the dialog without calling either callback.
        /// </summary>
        public void ShowPopupFilledWithCancelCont(string title, string prefilled, Action<string> handler, Action cancelAction)
        {
            var dialog = new Android.App.Dialog(Forms.Context, Resource.Style.DialogStyle);

            var ll = new LinearLayout(Forms.Context);
            ll.Orientation = Android.Widget.Orientation.Vertical;

            var label = new TextView(Forms.Context);
            label.Text = title;
            label.TextSize = 24;
            label.Gravity = GravityFlags.Center;
            label.SetPadding(30, 30, 30, 30);
            label.SetTextColor(Color.Red);
            label.SetTypeface(Typeface.Create("sans-serif-thin", TypefaceStyle.Normal), TypefaceStyle.Normal);
            label.SetBackgroundColor(Color.ParseColor("#b2ebf2"));
            ll.AddView(label);

            var edit = new EditText(Forms.Context);
            edit.Text = prefilled;
            edit.SetPadding(edit.PaddingLeft, 30, edit.PaddingRight, 30);

            ll.AddView(edit);

            var sep = new View(Forms.Context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 3)
                {
                    LeftMargin = 15,
                    RightMargin = 15,
                    TopMargin = 15
                }
            };

            sep.SetBackgroundColor(Color.ParseColor("#295069"));
            sep.SetPadding(sep.PaddingLeft, 30, sep.PaddingRight, sep.PaddingBottom);

            ll.AddView(sep);

            var bl = new LinearLayout(Forms.Context);
            bl.SetGravity(GravityFlags.Center);
            bl.SetPadding(bl.PaddingLeft, 30, bl.PaddingRight, 30);

            var buttonOk = new ImageView(Forms.Context);
            buttonOk.SetImageResource(Resource.Drawable.buttonok);
            buttonOk.SetOnClickListener(new OkClickListener(dialog, edit, handler));
            buttonOk.SetPadding(buttonOk.PaddingLeft, buttonOk.PaddingTop, 20, buttonOk.PaddingBottom);

            var buttonCancel = new ImageView(Forms.Context);
            buttonCancel.SetImageResource(Resource.Drawable.buttoncancel);
            buttonCancel.SetOnClickListener(new CancelClickListener(dialog, cancelAction));
            buttonCancel.SetPadding(20, buttonCancel.PaddingTop, buttonCancel.PaddingRight, buttonCancel.PaddingBottom);

            bl.AddView(buttonOk);
            bl.AddView(buttonCancel);

            ll.AddView(bl);

            dialog.SetContentView(ll);
            dialog.Show();
        }
    }
}
