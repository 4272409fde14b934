/*
 * A popup page bound to the given details view model logs its screen when shown and, while
 * visible, resizes the cloud cover, precipitation and thunder rows and the feels-like margin on
 * "Landscape" and "Portrait" messages. Subscribing on appearing and unsubscribing on disappearing
 * keeps these handlers from running while the page is hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using XLabs.Ioc;
using DalleNo.ViewModel;

namespace DalleNo.Views.Details
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MeteogramRowDetailsView : PopupPage
    {
        readonly ICurrentScreenLogger currentScreenLogger;

        internal MeteogramRowDetailsView (DetailsViewModel detailsVm)
        {
            InitializeComponent();
            this.currentScreenLogger = Resolver.Resolve<ICurrentScreenLogger>();
            BindingContext = detailsVm;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            this.currentScreenLogger.PointDetailsScreen();

			MessagingCenter.Subscribe<LandscapeMessage>(
				this,
				"Landscape", 
                this.MakeLandscapeFriendly
			);

			MessagingCenter.Subscribe<PortraitMessage>(
				this,
				"Portrait",
                this.MakePortraitFriendly
			);
        }

		protected override void OnDisappearing() {
			base.OnDisappearing();
			// Both topics are unsubscribed, matching the two subscriptions, so repeated openings
			// don't stack handlers.
			MessagingCenter.Unsubscribe<LandscapeMessage>(
				this,
				"Landscape"
			);
			MessagingCenter.Unsubscribe<PortraitMessage>(
				this,
				"Portrait"
			);
		}

		private void MakeLandscapeFriendly(LandscapeMessage message) {
			// Landscape compacts the page: rows at 50 instead of 60, margins of 10 instead of 15.
			this.cloudCover.HeightRequest = 50;
			this.precip.HeightRequest = 50;
			this.thunder.HeightRequest = 50;
			this.feelsLike.Margin = new Thickness(0, 10, 0, 10);
		}

		private void MakePortraitFriendly(PortraitMessage message) {
			this.cloudCover.HeightRequest = 60;
			this.precip.HeightRequest = 60;
			this.thunder.HeightRequest = 60;
			this.feelsLike.Margin = new Thickness(0, 15, 0, 15);
		}
    }
}
