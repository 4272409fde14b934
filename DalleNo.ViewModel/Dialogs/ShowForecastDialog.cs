/*
 * Dialog view that shows a localized label and stores the ad transition that its view model posts
 * later. There is one transition for track meteograms and one for point meteograms.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.FSharp.Reflection;
using XLabs;
using XLabs.Ioc;
using DalleNo.ViewModel;

using DalleNo.Meteogram;
using DalleNo.Meteogram.Graph;
using DalleNo.Meteogram.View;
using DalleNo.SharedKernel.Forecast;
using DalleNo.SharedKernel.Generic;
using System.Threading;

namespace DalleNo.ViewModel.Dialogs
{
    public partial class ShowForecastDialog : ContentView
    {
        public ShowForecastDialog()
        {
            InitializeComponent();
            InvalidateTextResources();
        }

        public void InvalidateTextResources()
        {
            // The label is found by its XAML name, and each call re-reads the string from the
            // resolved ILocalize service.
            var title = this.FindByName<Label>("computeForecastLabel");
            title.Text = XLabs.Ioc.Resolver.Resolve<ILocalize>().GetString("ComputeForecast");
        }

        public void PointToTrackMeteogram()
        {
            // BindingContext must already be a ShowForecastDialogViewModel, or the cast throws.
            // The "Ad" tag is what showForecast checks to choose the track forecast for premium
            // users.
            var vm = (ShowForecastDialogViewModel)BindingContext;
            var cTokenSource = new CancellationTokenSource();
            vm.Transition = UITransition.ContentTransition.NewShowAd("Ad", cTokenSource);
        }

        public void PointToPointMeteogram()
        {
            var vm = (ShowForecastDialogViewModel)BindingContext;
            var cTokenSource = new CancellationTokenSource();
            vm.Transition = UITransition.ContentTransition.NewShowPointAd("Ad", cTokenSource);
        }
    }
}
