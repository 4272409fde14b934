using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalleNo.Views
{
    /// <summary>
    /// {i18n:Translate Key} in this assembly's pages: the text of Key in the app's language, read through Localize.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) => Text == null ? "" : Localize.GetString(Text);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
