using System.Collections.Generic;
using Xamarin.Forms;

namespace DalleNo.Views.Controls
{
    /// <summary>
    /// A text box with place suggestions, drawn by the platform's AutoCompleteTextViewRenderer: it writes
    /// the typed Text and the picked SelectedItem back, and shows Watermark as the hint.
    /// </summary>
    public class AutoCompleteView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(AutoCompleteView), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(string), typeof(AutoCompleteView), null, BindingMode.TwoWay);
        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create("Watermark", typeof(string), typeof(AutoCompleteView));
        public static readonly BindableProperty SuggestionsProperty = BindableProperty.Create("Suggestions", typeof(IEnumerable<string>), typeof(AutoCompleteView));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string SelectedItem { get { return (string)GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public string Watermark { get { return (string)GetValue(WatermarkProperty); } set { SetValue(WatermarkProperty, value); } }
        public IEnumerable<string> Suggestions { get { return (IEnumerable<string>)GetValue(SuggestionsProperty); } set { SetValue(SuggestionsProperty, value); } }
    }
}
