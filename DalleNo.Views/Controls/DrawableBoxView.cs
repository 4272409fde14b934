/*
 * Extends BoxView with bindable properties only: two listener objects and three flags that default
 * to false. No code in this class draws or reads these values; it just stores them so bindings can
 * pass them between the view and its source.
 */
using Xamarin.Forms;
using static DalleNo.ViewModel.ViewModels;
using DalleNo.ViewModel;

namespace DalleNo.Views.Controls
{
	public class DrawableBoxView : BoxView
	{
    	/// <summary>
    	/// OneWay: the bound source supplies the listener to the view, and setting it on the view
    	/// does not update the source.
    	/// </summary>
    	public static BindableProperty DrawingFinishedListenerProperty = BindableProperty.Create ("DrawingFinishedListener", typeof(IDrawingFinishedListener), typeof(DrawableBoxView), default(IDrawingFinishedListener), BindingMode.OneWay);

		public IDrawingFinishedListener DrawingFinishedListener  
		{
			get { return (IDrawingFinishedListener)GetValue (DrawingFinishedListenerProperty); }
			set { SetValue (DrawingFinishedListenerProperty, value); }
		}
		/// <summary>
		/// OneWayToSource: a listener assigned on the view is pushed into the bound source property
		/// rather than read from it.
		/// </summary>
		public static BindableProperty EraseDrawingListenerProperty = BindableProperty.Create ("EraseDrawingListener", typeof(IEraseDrawingListener), typeof(DrawableBoxView), default(IEraseDrawingListener), BindingMode.OneWayToSource);

		public IEraseDrawingListener EraseDrawingListener
		{
			get { return (IEraseDrawingListener)GetValue (EraseDrawingListenerProperty); }
			set { SetValue (EraseDrawingListenerProperty, value); }
		}
		/// <summary>
		/// Defaults to false and binds TwoWay, so a change made on the view also updates the bound
		/// source.
		/// </summary>
		public static BindableProperty AllowDrawingProperty = BindableProperty.Create ("AllowDrawing", typeof(bool), typeof(DrawableBoxView), false, BindingMode.TwoWay);

		public bool AllowDrawing
		{
			get { return (bool)GetValue (AllowDrawingProperty); }
			set { SetValue (AllowDrawingProperty, value); }
		}
		/// <summary>
		/// LeftThumb and RightThumb default to false and bind TwoWay like AllowDrawing.
		/// </summary>
		public static BindableProperty LeftThumbProperty = BindableProperty.Create ("LeftThumb", typeof(bool), typeof(DrawableBoxView), default(bool), BindingMode.TwoWay);

		public bool LeftThumb
		{
			get { return (bool)GetValue (LeftThumbProperty); }
			set { SetValue (LeftThumbProperty, value); }
		}

		public static BindableProperty RightThumbProperty = BindableProperty.Create ("RightThumb", typeof(bool), typeof(DrawableBoxView), default(bool), BindingMode.TwoWay);

		public bool RightThumb
		{
			get { return (bool)GetValue (RightThumbProperty); }
			set { SetValue (RightThumbProperty, value); }
		}

	}
}
