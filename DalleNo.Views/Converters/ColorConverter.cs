/*
 * A binding converter that turns a shared-kernel color into a Xamarin.Forms color from its RGBA
 * components; converting back always throws NotSupportedException.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using DalleNo.SharedKernel;

namespace DalleNo.Views.Converters
{
	public class ColorConverter : IValueConverter
	{        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            // A null value or one of another type makes this cast or the next line throw.
            var color = (SharedKernel.Color)value;
            return new Xamarin.Forms.Color(color.R, color.G, color.B, color.A);            
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
