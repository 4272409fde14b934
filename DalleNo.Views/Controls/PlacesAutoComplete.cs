/*
 * Provides an address search box with a drop-down list of place suggestions under it. The
 * constructor picks either a SearchBar or an Entry as the input, and both send text changes to
 * SearchPlaces. Once the text has at least three characters, SearchPlaces fetches suggestions
 * through GPlacesApi and fills the list. Picking a row, or pressing the search button to take the
 * first suggestion, goes through HandleItemSelected. That method runs PlaceSelectedCommand, writes
 * the choice into the box, hides the list and moves the map to the place. The
 * _textChangeItemSelected flag makes the text change caused by writing the choice skip one search.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;
using DalleNo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using XLabs.Ioc;

#endregion

namespace DalleNo.Views.Controls
{
    public class PlacesAutoComplete : RelativeLayout
    {
	    public enum PlacesApi
	    {
			Google = 0,
			Osm = 1,
			Native = 2
	    }

		public PlacesApi ApiToUse { get; set; }

        /// <summary>
        /// One-way bindable, so a view model supplies the command that is executed with the chosen
        /// suggestion string.
        /// </summary>
        public static readonly BindableProperty PlaceSelectedCommandProperty =
            BindableProperty.Create("PlaceSelectedCommand", typeof(Command<string>), typeof(PlacesAutoComplete), null, BindingMode.OneWay);

        public Command<string> PlaceSelectedCommand
        {
            get { return (Command<string>)GetValue(PlaceSelectedCommandProperty); }
            set { SetValue(PlaceSelectedCommandProperty, value); }
        }


        /// <summary>
        /// Returns the height of whichever input was created; it reads the laid-out Height, not a
        /// requested size.
        /// </summary>
        public double HeightOfSearchBar
        {
            get
            {
                if (!_useSearchBar)
                {
                    return _entry.Height;
                }
                return _searchBar.Height;
            }
        }

        /// <summary>
        /// Reads and writes the text of whichever input exists, so the search and selection logic
        /// work the same with either.
        /// </summary>
        string SearchText
        {
            get
            {
                if (!_useSearchBar)
                    return _entry.Text;
                return _searchBar.Text;
            }
            set
            {
                if (_useSearchBar)
                {
                    _searchBar.Text = value;
                }
                else
                {
                    _entry.Text = value;
                }
            }
        }

        public static readonly BindableProperty BoundsProperty =
            BindableProperty.Create("Bounds", typeof(MapSpan), typeof(PlacesAutoComplete), defaultBindingMode: BindingMode.OneWay);

        public MapSpan Bounds
        {
            get { return (MapSpan)GetValue(BoundsProperty); }
            set { SetValue(BoundsProperty, value); }
        }


        /// <summary>
        /// Fixed at construction and decides which one of _searchBar or _entry is created; the
        /// other stays null.
        /// </summary>
        readonly bool _useSearchBar;

        /// <summary>
        /// Init branches on _useSearchBar, so the field must be assigned before Init is called.
        /// </summary>
        public PlacesAutoComplete(bool useSearchBar)
        {
            _useSearchBar = useSearchBar;
            Init();
        }

        public string Placeholder
        {
            get { return _useSearchBar ? _searchBar.Placeholder : _entry.Placeholder; }
            set
            {
                if (_useSearchBar)
                {
                    _searchBar.Placeholder = value;
                }
                else
	            {
					_entry.Placeholder = value; 
	            }
            }
        }

        /// <summary>
        /// Without an argument the control uses a SearchBar.
        /// </summary>
        public PlacesAutoComplete()
        {
            _useSearchBar = true;
            Init();
        }

	    void Init()
        {
            // Starts hidden with zero height; SearchPlaces sets HeightRequest to 40 per suggestion
            // to match RowHeight, so 5 suggestions give 200.
            _autoCompleteListView = new ListView
            {
                IsVisible = false,
                RowHeight = 40,
                HeightRequest = 0,
                BackgroundColor = Color.White
            };

            View relativeView;
            if (_useSearchBar)
            {
                _searchBar = new SearchBar
                {
                    Placeholder = "Search for address...",
                };
                _searchBar.TextChanged += SearchTextChanged;
                _searchBar.SearchButtonPressed += SearchButtonPressed;

                relativeView = _searchBar;
            }
            else
            {
                _entry = new Entry()
                {
                    Placeholder = "Sarch for address",
                };
                _entry.TextChanged += SearchTextChanged;

                relativeView = _entry;
            }

            // Pins the input to the top-left corner and stretches it to the parent's width.
            Children.Add(
                relativeView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(l => l.Width));


            // Places the list directly below the input: its y is the input's Y plus its Height, so
            // it follows the input if that resizes.
            Children.Add(_autoCompleteListView,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.RelativeToView(
                    relativeView,
                    (r, v) => v.Y + v.Height));

            _autoCompleteListView.ItemSelected += ItemSelected;

            _textChangeItemSelected = false;
        }

        /// <summary>
        /// Wired only for the SearchBar: takes the first suggestion when there is one, otherwise
        /// just hides the list and drops focus.
        /// </summary>
        private void SearchButtonPressed(object sender, EventArgs e)
        {
            if (_predictions != null && _predictions.Any())
            {
                HandleItemSelected(_predictions.First());
            }
            else
            {
                Reset();
            }
        }

        /// <summary>
        /// When a selection has just written the text, that single change is swallowed and the flag
        /// cleared, so the chosen text does not start a new search.
        /// </summary>
        void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textChangeItemSelected)
            {
                _textChangeItemSelected = false;
                return;
            }
            SearchPlaces();
        }

        /// <summary>
        /// Set by HandleItemSelected just before it writes SearchText, cleared by the next
        /// SearchTextChanged.
        /// </summary>
        bool _textChangeItemSelected;


        SearchBar _searchBar;
        Entry _entry;
        ListView _autoCompleteListView;

        /// <summary>
        /// Any exception from the lookup is caught and ignored, leaving the list as it was.
        /// </summary>
        async void SearchPlaces()
        {
            try
            {
                // Text under three characters, such as "Pa", clears and hides the list instead of
                // querying.
                if (string.IsNullOrEmpty(SearchText) || (SearchText.Length < 3))
                {
                    _predictions = null;
                    _autoCompleteListView.ItemsSource = null;
                    _autoCompleteListView.IsVisible = false;
                    _autoCompleteListView.HeightRequest = 0;
                    return;
                }
				// Runs the lookup on a worker thread, giving GPlacesApi.placesFor the text and the
				// GetStringAsync of a client taken from the resolved IPlacesHttpClientPool.
				IEnumerable<string> result = await Task.Run(()=>GPlacesApi.placesFor(
                    SearchText, 
                    Resolver.Resolve<IPlacesHttpClientPool>().Get().GetStringAsync));

                if (result != null && result.Any())
                {
                    _predictions = result;
                    _autoCompleteListView.HeightRequest = result.Count() * 40;
                    _autoCompleteListView.IsVisible = true;
                    _autoCompleteListView.ItemsSource = _predictions;
                }
                else
                {
                    // No result.
                    _predictions = null;
                    // Here ItemsSource is not cleared; the list is only collapsed and hidden.
                    _autoCompleteListView.HeightRequest = 0;
                    _autoCompleteListView.IsVisible = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Holds the result set of the present text, or null when it has none. The search button
        /// picks its first entry.
        /// </summary>
        IEnumerable<string> _predictions;

        /// <summary>
        /// A null selection arrives when HandleItemSelected clears SelectedItem; returning keeps
        /// that reset from being handled as a pick.
        /// </summary>
        void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var selectedItem = (string)e.SelectedItem;

            HandleItemSelected(selectedItem);
        }

        /// <summary>
        /// Order matters: the command gets the suggestion first, then the flag is set right before
        /// SearchText is written so SearchTextChanged skips that change.
        /// </summary>
        void HandleItemSelected(string prediction)
        {
            // CanExecute is asked with the control itself as parameter, while Execute receives the
            // suggestion string.
            if (PlaceSelectedCommand != null && PlaceSelectedCommand.CanExecute(this))
            {
                PlaceSelectedCommand.Execute(prediction);
            }

            _textChangeItemSelected = true;

            SearchText = prediction;

            // Clearing the selection lets the same row be chosen again later.
            _autoCompleteListView.SelectedItem = null;

            Reset();

			// For a non-empty suggestion, looks up its coordinates and moves the map there,
			// passing 13 as the zoom.
			if (!string.IsNullOrEmpty(prediction))
			{
                var location = GPlacesApi.coordinatesFor(prediction);
			    UITransition.showLocationAndChangeZoom(location, 13);
			}
        }

        /// <summary>
        /// Hides and empties the list and removes focus from the input; _predictions is kept, so
        /// the search button can still take its first entry.
        /// </summary>
        void Reset()
        {
            _autoCompleteListView.ItemsSource = null;

            _autoCompleteListView.IsVisible = false;
            _autoCompleteListView.HeightRequest = 0;

            if (_useSearchBar)
            {
                _searchBar.Unfocus();
            }
            else
            {
                _entry.Unfocus();
            }
        }
    }
}
