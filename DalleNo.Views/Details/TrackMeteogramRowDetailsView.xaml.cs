/*
 * A popup page that shows track details bound to the given view model and logs a details-screen
 * view each time it appears. While it is visible, it listens for landscape and portrait messages
 * and resizes the cloud cover, precipitation and thunder elements and the feels-like spacing to
 * suit. It drops these subscriptions when it disappears, so a hidden page is not adjusted.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalleNo.ViewModel;
using XLabs.Ioc;

namespace DalleNo.Views.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackMeteogramRowDetailsView : PopupPage
    {
        private readonly ICurrentScreenLogger currentScreenLogger;

        internal TrackMeteogramRowDetailsView(TrackDetailsViewModel detailsVm)
        {
            InitializeComponent();

            // Resolved from the container once, then reused on every appearance.
            currentScreenLogger = Resolver.Resolve<ICurrentScreenLogger>();

            BindingContext = detailsVm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            currentScreenLogger.TrackDetailsScreen();

            // These subscriptions are paired with the unsubscribes in OnDisappearing, so
            // orientation messages only reach the page while it is shown.
            MessagingCenter.Subscribe<LandscapeMessage>(this, "Landscape", MakeLandscapeFriendly);
            MessagingCenter.Subscribe<PortraitMessage>(this, "Portrait", MakePortraitFriendly);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<LandscapeMessage>(this, "Landscape");
            MessagingCenter.Unsubscribe<PortraitMessage>(this, "Portrait");
        }

        private void MakeLandscapeFriendly(LandscapeMessage message)
        {
            // Landscape shrinks the rows to 50 from the portrait 60 and cuts the feels-like margin
            // above and below from 15 to 10.
            cloudCover.HeightRequest = 50;
            precip.HeightRequest = 50;
            thunder.HeightRequest = 50;
            feelsLike.Margin = new Thickness(0,10,0,10);
        }

        private void MakePortraitFriendly(PortraitMessage message)
        {
            cloudCover.HeightRequest = 60;
            precip.HeightRequest = 60;
            thunder.HeightRequest = 60;
            feelsLike.Margin = new Thickness(0, 15, 0, 15);
        }
    }
}
