/*
 * Xamarin.Forms page that shows a point meteogram bound to the given view model and logs each time
 * it appears. It keeps the app logo state in step through App.ChangeLogo: it turns it on whenever
 * the page appears or is resized, and turns it off only when the page disappears after the back
 * button. Tapping a row logs the action and opens that row's details as a popup.
 */
using System;
using DalleNo.Resources;
using DalleNo.ViewModel;
using DalleNo.ViewModel.PointMeteogram;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Microsoft.FSharp.Core;
using DalleNo.Meteogram.UI;
using DalleNo.Subscriptions;
using DalleNo.Views.Details;
using DalleNo.Views.Controls;
using Xamarin.Forms.Maps;
using DalleNo.Subscriptions.Domain;

/**
 * PointMeteogram Views
 */
namespace DalleNo.Views
{
    /**
 *  
 * PointMeteogram
 */
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointMeteogram : ContentPage
    {
        /// <summary>
        /// Set only in OnBackButtonPressed and never reset, so OnDisappearing can tell a
        /// back-navigation exit from the page merely being covered.
        /// </summary>
        private bool backButtonPressed = false;
        private readonly ICurrentScreenLogger currentScreenLogger;

        /**
         * PointMeteogram(viewModel)
         */
        public PointMeteogram(PointMeteogramViewModel viewModel)
        {
            // Assigned before InitializeComponent so bindings declared in the XAML find the view
            // model when they are built.
            BindingContext = viewModel;
            InitializeComponent ();
            currentScreenLogger = Resolver.Resolve<ICurrentScreenLogger>();
        }

        /**
         * OnAppearing
         */
        protected override void OnAppearing()
        {
            base.OnAppearing();

            currentScreenLogger.PointMeteogramScreen();

			var viewModel = (PointMeteogramViewModel)BindingContext;
			App.ChangeLogo.Invoke (true);
        }

        /**
         * OnDisappearing
         */
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (backButtonPressed)
            {
				App.ChangeLogo.Invoke (false);
			}
        }

        /**
         * OnBackButtonPressed
         */
        protected override bool OnBackButtonPressed()
        {
            backButtonPressed = true;

            return base.OnBackButtonPressed();
        }

        /**
         * OnSizeAllocated
         */
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Re-applies the logo on every size allocation, such as after a rotation.
            App.ChangeLogo.Invoke(true);
        }

        /**
         * OnMeteogramRowTapped
         */
        private async void OnMeteogramRowTapped(
            object sender, 
            ItemTappedEventArgs e)
        {
      		if (e.Item != null)
            {
                // The cast throws if the list holds items of any other type.
                var meteogramRow = (PointWeatherEntryForUI) e.Item;

                Resolver.Resolve<IUserExperienceLogger>().MeteogramDetailsDisplayed();

                await PopupNavigation.Instance.PushAsync(
                    new MeteogramRowDetailsView(new DetailsViewModel(meteogramRow)));
            }
        }
    }
}
