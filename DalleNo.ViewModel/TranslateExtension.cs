/*
 * Lets XAML markup show localized text: the Text given in markup is a key looked up in the
 * DalleNoResources table for the stored culture, and the found string replaces the markup value.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalleNo.Resources.Resources;
using Microsoft.FSharp.Core;

namespace DalleNo.ViewModel
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// When null, GetString falls back to the current UI culture, the same name the error
        /// message reports.
        /// </summary>
        internal CultureInfo culture;
        internal string resourceId;
        internal string text;

        public string Text { get { return text; } set { text = value; } }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }

			ResourceManager resmgr = new ResourceManager(typeof (DalleNoResources));
			string translation = resmgr.GetString(Text, culture);

			// A key that is missing throws, while only a null Text gives an empty string.
			if (translation == null)
			{
				string message =
					string.Format(
						"Key {0} was not found in resources {1} for culture {2}", Text,
						resourceId, (culture ?? CultureInfo.CurrentUICulture).Name);
				throw new ArgumentException(message, "Text");
			}
			return translation;
        }
	}
}
