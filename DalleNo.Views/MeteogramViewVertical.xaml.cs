/*
 * Shows a track meteogram page bound to a view model that AssignVM supplies, logs the screen on
 * appearing, and switches the app logo through App.ChangeLogo. It keeps the last allocated size
 * and picks a landscape or portrait layout only when a dimension changes by more than 10 units. A
 * back-button press is recorded so that leaving the page that way turns the logo off. Tapping a
 * row opens a details popup for that row.
 */
using Rg.Plugins.Popup.Services;
using DalleNo.ViewModel;
using System;
using Xamarin.Forms;
using XLabs.Ioc;

namespace DalleNo.Views
{
    public partial class MeteogramViewVertical : ContentPage
    {
        private double width = 0;
        private double height = 0;
        /// <summary>
        /// Set in OnBackButtonPressed and read in OnDisappearing to decide whether the logo is
        /// turned off.
        /// </summary>
        private bool backButtonPressed = false;
        private readonly ICurrentScreenLogger currentScreenLogger;

        public MeteogramViewVertical()
        {
            InitializeComponent();
            this.currentScreenLogger = Resolver.Resolve<ICurrentScreenLogger>();
        }

        public void AssignVM(ViewModel.MeteogramViewModel.TrackMeteogramViewModel viewModel)
        {
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            currentScreenLogger.TrackMeteogramScreen();

            // The logo and spinner are updated only once AssignVM has set a
            // TrackMeteogramViewModel as the binding context.
            if (BindingContext is ViewModel.MeteogramViewModel.TrackMeteogramViewModel)
            {
                App.ChangeLogo.Invoke(true);
                Resolver.Resolve<ISpinnerService>().HideSpinner();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (backButtonPressed)
            {
                App.ChangeLogo.Invoke(false);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            App.ChangeLogo.Invoke(true);

            // Stored sizes start at 0, so the first positive allocation counts as a change; for
            // example, width 360 against 0 differs by 360, which is more than 10.
            if (ValueChanged(this.width, width) || ValueChanged(this.height, height))
            {
                this.width = width;
                this.height = height;

                // Equal width and height fall through to PortraitMode.
                if (this.width > this.height)
                {
                    LandscapeMode();
                }
                else
                {
                    PortraitMode();
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            backButtonPressed = true;
            return base.OnBackButtonPressed();
        }

        protected void LandscapeMode()
        {
        }

        protected void PortraitMode()
        {
        }

        /// <summary>
        /// Values below double.Epsilon never count as a change; otherwise the difference must
        /// exceed 10, so 360→368 gives false and 360→640 gives true.
        /// </summary>
        private static bool ValueChanged(double oldValue, double newValue)
        {
            if (newValue < double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(newValue - oldValue) > 10)
            {
                return true;
            }

            return false;
        }

        private async void OnTrackRowTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                // The cast requires each list item to be a WeatherEntryForUI.
                var row = (Meteogram.UI.WeatherEntryForUI)e.Item;
                Resolver.Resolve<IUserExperienceLogger>().MeteogramDetailsDisplayed();
                await PopupNavigation.Instance.PushAsync(new Details.TrackMeteogramRowDetailsView(new Details.TrackDetailsViewModel(row)), true);
            }
        }
    }
}
