using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
    /// <summary>
    /// A row whose tap and long press the platform renderer reports: a tap raises CustomTapped with the
    /// row's data as sender, a long press runs LongPressedCommand with that data.
    /// </summary>
    public class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty LongPressedCommandProperty = BindableProperty.Create("LongPressedCommand", typeof(ICommand), typeof(CustomViewCell));

        public ICommand LongPressedCommand
        {
            get { return (ICommand)GetValue(LongPressedCommandProperty); }
            set { SetValue(LongPressedCommandProperty, value); }
        }

        public event EventHandler CustomTapped;

        public void SendCustomTapped() => CustomTapped?.Invoke(BindingContext, EventArgs.Empty);
    }
}
