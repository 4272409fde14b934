/*
 * Shows and hides a full-screen or titled progress dialog and forwards user cancellation to an
 * optional listener. SpinnerService keeps the current dialog in one field, and every ShowSpinner
 * overload hides it before building a new one. The plain and titled overloads can only be closed
 * through HideSpinner. The listener overload allows back or an outside touch, which
 * DialogCancelListener relays to the caller.
 */
using System;
using Android.Content;
using DalleNo.ViewModel;
using Xamarin.Forms;
using System.Reactive.Subjects;
using DalleNo.Droid;
using Android.Views;
using Android.App;
using System.Reactive.Linq;

namespace DalleNo.Droid.Helpers
{
    /// <summary>
    /// Bridges Android's cancel callback to ICancelSpinerListener. A null listener is tolerated and
    /// simply ignored.
    /// </summary>
    public class DialogCancelListener : Java.Lang.Object, Android.Content.IDialogInterfaceOnCancelListener
    {
        private readonly ICancelSpinerListener listener;
        public DialogCancelListener(ICancelSpinerListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Android raises this only on cancellation (back, outside touch, Cancel()), not on
        /// Dismiss, so HideSpinner never triggers it.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            if (listener != null)
                listener.Cancel();
        }
    }

    /// <summary>
    /// Holds a single dialog reference. Showing again closes the previous dialog first, so
    /// HideSpinner leaves none on screen.
    /// </summary>
    public class SpinnerService : ISpinnerService
    {
        Android.App.Dialog dialog;
		
        public void ShowSpinner()
        {
			HideSpinner();
			dialog = new Android.App.Dialog(Forms.Context);
			// The no-title feature must be requested before SetContentView, because Android
			// rejects feature requests once content is added.
			dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
			dialog.SetCancelable(false);
			dialog.SetCanceledOnTouchOutside(false);

			var window = dialog.Window;
			window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
			// The full-screen window with a transparent background leaves only the inflated
			// progress layout visible over the screen.
			window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

			var root = LayoutInflater.From(Forms.Context).Inflate(Resource.Layout.popup_circular_progressbar, null);

			dialog.SetContentView(root);
			dialog.Show();
        }

        /// <summary>
        /// The blocking spinner in a dialog that shows the title, e.g. while purchases are restored.
        /// </summary>
        public void ShowSpinner(string title)
        {
			HideSpinner();
			dialog = new Android.App.Dialog(Forms.Context);
			// No no-title request and no window changes here, so the title bar shows and the
			// dialog keeps its default size and background.
			dialog.SetTitle(title);
			dialog.SetCancelable(false);
			dialog.SetCanceledOnTouchOutside(false);
			dialog.SetContentView(LayoutInflater.From(Forms.Context).Inflate(Resource.Layout.popup_circular_progressbar, null));
			dialog.Show();
        }

        public void ShowSpinner(ICancelSpinerListener cancelSpinerListener)
        {
			HideSpinner();
			dialog = new Android.App.Dialog(Forms.Context);
			dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
			// This overload alone allows cancelling, which makes the cancel listener reachable.
			dialog.SetCancelable(true);
			dialog.SetCanceledOnTouchOutside(true);
			dialog.SetOnCancelListener(new DialogCancelListener(cancelSpinerListener));

			var window = dialog.Window;
			window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.MatchParent);
			window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

			var root = LayoutInflater.From(Forms.Context).Inflate(Resource.Layout.popup_circular_progressbar, null);

			dialog.SetContentView(root);
			dialog.Show();
        }

        public void HideSpinner()
        {
			// Checking IsShowing makes repeated calls, or a call before any spinner exists, do
			// nothing.
			if (dialog != null && dialog.IsShowing)
				dialog.Dismiss();
        }
    }
}
