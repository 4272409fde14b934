/*
 * Copies touch state into the element's Pressed property: Down sets it to true, Move leaves it
 * unchanged, and any other action clears it.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using DalleNo.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PressedReleasedControl), typeof(DalleNo.Droid.Renderers.PressedReleasedControlRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class PressedReleasedControlRenderer : ViewRenderer
    {
        /// <summary>
        /// The base result is returned unchanged, so tracking presses does not change whether the
        /// touch is consumed.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var res = base.OnTouchEvent(e);

            // Every action except Down and Move counts as a release, including Cancel.
            if (e.Action == MotionEventActions.Down)
                SetPressed();
            else if (e.Action != MotionEventActions.Move)
                SetReleased();

            return res;
        }

        private void SetPressed()
        {
            ((PressedReleasedControl)Element).Pressed = true;
        }

        private void SetReleased()
        {
            ((PressedReleasedControl)Element).Pressed = false;
        }
    }
}
