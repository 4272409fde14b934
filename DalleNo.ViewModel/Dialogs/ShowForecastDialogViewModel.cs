/*
 * View model behind the forecast dialog. Its two commands are backed by handler objects that hold
 * this instance. Both internal methods broadcast a ContentTransition through MessagingCenter, and
 * both read Transition, which the view's PointTo* methods set.
 */
using System;
using System.Windows.Input;
using Rg.Plugins.Popup.Navigation;
using Xamarin.Forms;
using XLabs;
using XLabs.Ioc;

namespace DalleNo.ViewModel.Dialogs
{
    public class ShowForecastDialogViewModel
    {
        internal AppState appState;

        public ShowForecastDialogViewModel(AppState appState)
        {
            this.appState = appState;
            // Each handler object receives this view model through its @this field before its
            // Invoke is wrapped in a Command.
            ShowForecastCommand = new Command(new DialogCallbacks.ForecastDialogBindings.ShowForecastHandler { @this = this }.Invoke);
            CloseForecastDialogCommand = new Command(new DialogCallbacks.ForecastDialogBindings.CloseForecastHandler { @this = this }.Invoke);
        }

        public UITransition.ContentTransition Transition { get; set; }
        public ICommand ShowForecastCommand { get; set; }
        public ICommand CloseForecastDialogCommand { get; set; }

        internal void showForecast()
        {
            var premium = appState.Premium;
            var transition = this.Transition;
            // Premium users get a forecast transition directly. A ShowAd tagged "Ad" maps to
            // ShowForecast, and anything else, including ShowPointAd or null, maps to
            // ShowPointForecast. Other users get the stored transition itself.
            if (premium)
            {
                var showAd = transition as UITransition.ContentTransition.ShowAd;
                if (showAd != null && string.Equals(showAd.Item1, "Ad"))
                    MessagingCenter.Send<UITransition.ContentTransition>(UITransition.ContentTransition.ShowForecast, UITransition.empty); //post for content
                else
                    MessagingCenter.Send<UITransition.ContentTransition>(UITransition.ContentTransition.ShowPointForecast, UITransition.empty); //point meteo
            }
            else
            {
                MessagingCenter.Send<UITransition.ContentTransition>(this.Transition, String.Empty); //post for content
            }
        }

        internal void closeForecastDialog()
        {
            var transition = this.Transition;
            // Only the two ad transitions log a cancellation, and HideContent is sent in every
            // case. A null Transition throws here.
            if (transition.IsShowAd)
                XLabs.Ioc.Resolver.Resolve<IUserExperienceLogger>().TrackMeteogramDisplayCanceled();
            else if (transition.IsShowPointAd)
                XLabs.Ioc.Resolver.Resolve<IUserExperienceLogger>().PointMeteogramDisplayCanceled();
            MessagingCenter.Send<UITransition.ContentTransition>(UITransition.ContentTransition.HideContent, UITransition.empty); //post for close
        }
    }
}
