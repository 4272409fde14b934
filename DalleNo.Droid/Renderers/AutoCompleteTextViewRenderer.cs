/*
 * Renders the Forms AutoCompleteView as a native AutoCompleteTextView that suggests place names.
 * Each edit copies the text into the Forms Text. Once more than two characters are typed, the
 * adapter's filter fetches places on a worker thread and hands them to the adapter's list. Picking
 * a suggestion, by click or by selection, writes its string into the Forms SelectedItem, and a
 * click also closes the soft keyboard. The Forms Watermark becomes the native hint at creation and
 * on every later change.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;

using DalleNo.Droid.Renderers;
using DalleNo.ExternalAPIs;
using DalleNo.ViewModel;
using DalleNo.Views.Controls;
using Java.Util;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(AutoCompleteView), typeof(AutoCompleteTextViewRenderer))]

namespace DalleNo.Droid.Renderers
{
    public class AutoCompleteTextViewRenderer : ViewRenderer<AutoCompleteView, AutoCompleteTextView>
    {
        private AutoCompleteTextView autoCompleteTextView;
        private AutoCompleteView formsView;

        public AutoCompleteTextViewRenderer()
        {
            // The renderer draws nothing itself; the hosted native control does all drawing.
            SetWillNotDraw(true);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AutoCompleteView> e)
        {
            base.OnElementChanged(e);

            formsView = e.NewElement;
            if (formsView == null)
                return;

            // Tag keeps a reference to this renderer on the native view, and the keyboard shows
            // Done with plain text input. The control must exist before CheckProperties below
            // writes its Hint.
            autoCompleteTextView = new AutoCompleteTextView(Context) {Tag = this,
                                                                        ImeOptions = ImeAction.Done,
                                                                        InputType = InputTypes.ClassText};
            autoCompleteTextView.ItemClick += AutoCompleteTextViewOnItemClick;

            CheckProperties(formsView, "Suggestions");
            // Copies the initial watermark into the hint, since OnElementPropertyChanged only
            // reports later changes.
            CheckProperties(formsView, "Watermark");

            autoCompleteTextView.TextChanged += AutoCompleteTextViewOnTextChanged;
            autoCompleteTextView.ItemSelected += AutoCompleteTextViewOnItemSelected;

            // Count and GetItem are served from the adapter's own result list, so the layout
            // resource only supplies the row view for each suggestion.
            autoCompleteTextView.Adapter = new PlacesAutoCompleteAdapter(Context, Android.Resource.Layout.SimpleDropDownItem1Line);

            SetNativeControl(autoCompleteTextView);
        }

        void AutoCompleteTextViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            if (formsView == null)
                return; // not sure why this would but be null but we'll check just in case
            
            // The position indexes the adapter's current result list, and that row's string
            // becomes the Forms SelectedItem.
            formsView.SelectedItem = autoCompleteTextView.Adapter.GetItem(itemClickEventArgs.Position).ToString();

            try
            {
                // The keyboard is closed using the window token of the view that raised the click.
                var inputMethodManager = InputMethodManager.FromContext(Context);
                inputMethodManager.HideSoftInputFromWindow(((AutoCompleteTextView)sender).WindowToken, HideSoftInputFlags.None);
            }
            catch (ObjectDisposedException) {} // sometimes the control will be disposed before we get a chance to close the virtual keyboard
        }

        void AutoCompleteTextViewOnItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            if (formsView == null)
                return; // not sure why this would but be null but we'll check just in case

            // Runs when a row is highlighted rather than tapped; it sets SelectedItem the same way
            // but leaves the keyboard open.
            formsView.SelectedItem = autoCompleteTextView.Adapter.GetItem(itemSelectedEventArgs.Position).ToString();
        }

        void AutoCompleteTextViewOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            if (formsView == null)
                return; // not sure why this would but be null but we'll check just in case

            // The native characters are copied into a new string, so the Forms Text follows every
            // edit.
            formsView.Text = new string(textChangedEventArgs.Text.ToArray());
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            CheckProperties((AutoCompleteView)sender, e.PropertyName);
        }

        private void CheckProperties(AutoCompleteView autoCompleteView, string propertyName)
        {
            // update the renderer if the watermark changes
            if (propertyName == "Watermark")
            {
                autoCompleteTextView.Hint = autoCompleteView.Watermark;
            }
        }
    }

    /// <summary>
    /// ArrayAdapter whose rows come from resultList instead of the base array; InnerFilter fills
    /// that list.
    /// </summary>
    public class PlacesAutoCompleteAdapter : ArrayAdapter, IFilterable
    {
        private Context mContext;
        private int mResource;
        /// <summary>
        /// Starts empty, so Count is 0 and no dropdown rows appear until a search returns places.
        /// </summary>
        private IEnumerable<string> resultList = Enumerable.Empty<string>();

        public PlacesAutoCompleteAdapter(Context context, int resource) : base(context,resource)
        {
            mContext = context;
            mResource = resource;
        }

        public override int Count
        {
            get { return resultList.Count(); }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // A position past the end makes ElementAt throw; the string converts implicitly to a
            // Java.Lang.Object.
            return resultList.ElementAt(position);
        }


        public override Filter Filter
        {
            get { return new InnerFilter(this);}
        }

        public class InnerFilter : Filter
        {
            private readonly PlacesAutoCompleteAdapter adapter;

            public InnerFilter(PlacesAutoCompleteAdapter adapter)
            {
                this.adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults filterResults = new FilterResults();
                // A search runs only for more than two characters: "ab" gives empty results and
                // "abc" searches. Empty results reach PublishResults with Count 0.
                if (constraint != null && constraint.Count() > 2)
                {
                    try
                    {
                        // Retrieve the autocomplete results.
                        var results = GPlacesApi.placesFor(constraint.ToString(),
                                                           XLabs.Ioc.Resolver.Resolve<IPlacesHttpClientPool>().Get().GetStringAsync);

                        // Assign the data to the FilterResults; PublishResults hands them to the
                        // adapter on the UI thread, so the list shown never changes under it.
                        var list = results.ToList();
                        // FilterResults.Values must hold a Java object, so the place names are
                        // wrapped in a Java ArrayList.
                        filterResults.Values = new Java.Util.ArrayList(list);
                        filterResults.Count = list.Count;
                    }
                    catch
                    {
                        // this catches places that do not exist because the geocoder
                        // throws an exception
                    }

                }

                return filterResults;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, Android.Widget.Filter.FilterResults results)
            {
                // Only non-empty results replace resultList; otherwise the old list stays and the
                // adapter reports its data as invalid.
                if (results != null && results.Count > 0)
                {
                    adapter.resultList = ((Java.Util.ArrayList)results.Values).Cast<object>().Select(o => o.ToString()).ToList();
                    adapter.NotifyDataSetChanged();
                }
                else
                {
                    adapter.NotifyDataSetInvalidated();
                }
            }
        }
    }
}
