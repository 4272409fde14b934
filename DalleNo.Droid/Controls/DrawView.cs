using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using DalleNo.ViewModel;
using static DalleNo.ViewModel.ViewModels;
using Point = Xamarin.Forms.Point;

namespace DalleNo.Droid.Controls
{
    /// <summary>
    /// The layer over the map that the user draws a route on. While drawing is allowed (a thumb is held) one finger
    /// stroke is recorded and drawn; when the finger lifts, its points (in the view's pixels) go to the listener.
    /// </summary>
    public class DrawView : View, IEraseDrawingListener
    {
        readonly List<Point> points = new List<Point>();

        public DrawView(Context context, IDrawingFinishedListener drawingFinishedListener) : base(context)
        {
            DrawingFinishedListener = drawingFinishedListener;
        }

        public Color CurrentLineColor { get; set; } = Color.Red;
        public bool AllowDrawing { get; set; }
        public bool LeftThumb { get; set; }
        public bool RightThumb { get; set; }
        public IDrawingFinishedListener DrawingFinishedListener { get; set; }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!AllowDrawing)
                return false;
            if (e.Action == MotionEventActions.Down)
                points.Clear();
            points.Add(new Point(e.GetX(), e.GetY()));
            if (e.Action == MotionEventActions.Up)
                DrawingFinishedListener?.DrawingFinished(points);
            Invalidate();
            return true;
        }

        public void Erase()
        {
            points.Clear();
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            var paint = new Paint(PaintFlags.AntiAlias) { Color = CurrentLineColor, StrokeWidth = 5 * Resources.DisplayMetrics.Density };
            for (int i = 1; i < points.Count; i++)
                canvas.DrawLine((float)points[i - 1].X, (float)points[i - 1].Y, (float)points[i].X, (float)points[i].Y, paint);
        }
    }
}
