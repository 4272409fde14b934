using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalleNo.Views.Converters
{
    /// <summary>
    /// true becomes false and false becomes true, in both directions.
    /// </summary>
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }
}
