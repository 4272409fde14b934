/*
 * Builds the track mode dialog around a slider. It binds a ShowTrackModeDialogViewModel, starts a
 * mailbox agent for the slider and stores it in appState.SliderLink, and wires slider value
 * changes and the Landscape and Portrait messages to handlers. It then loads the localized label
 * text and posts the app state's speed bounds and current speed through postToSlider.
 * landscapeSlider turns the slider flat and portraitSlider turns it upright, and each resizes the
 * layout around it.
 */
using System;
using XLabs.Ioc;
using DalleNo.SharedKernel;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Xamarin.Forms;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.ViewModel.Dialogs
{
  public partial class ShowTrackModeDialog : ContentView
  {
    public ShowTrackModeDialog(AppState appState)
    {
      InitializeComponent();
      var self = new FSharpRef<ShowTrackModeDialog>(this);
      var vm = new ShowTrackModeDialogViewModel(appState);
      BindingContext = vm;
      // The view model's mode handlers set Slider.Value, so the slider is handed over before any
      // of its commands can run.
      vm.Slider = slider;
      // The agent is stored in the app state ahead of the postToSlider call at the end of this
      // constructor.
      appState.SliderLink = SliderCommunication.NewAvailable(mailboxProcessor(slider));
      // The sender argument is discarded, and each value change is handled by a NotifySpeedUpdater
      // bound to vm.
      new DialogCallbacks.SliderBindings.SliderValueChangedSubscriber(slider).Invoke(new DialogCallbacks.SliderBindings.ValueChangedHandlerFactory().Invoke(
        FSharpFunc<object, FSharpFunc<ValueChangedEventArgs, Unit>>.FromConverter(_ => new DialogCallbacks.SliderBindings.NotifySpeedUpdater(vm))));
      MessagingCenter.Subscribe<LandscapeMessage>(this, "Landscape", new DialogCallbacks.SliderBindings.LandscapeSliderHandler(self).Invoke);
      MessagingCenter.Subscribe<PortraitMessage>(this, "Portrait", new DialogCallbacks.SliderBindings.PortraitSliderHandler(self).Invoke);
      // Set before InvalidateTextResources, which calls FailInit while initStage is below 1.
      initStage = 1;
      InvalidateTextResources();
      // The slider starts on the range and speed the app state already holds.
      appState.postToSlider(appState.SpeedMaximum, appState.SpeedMinimum, appState.CurrentSpeed);
    }

    public void InvalidateTextResources()
    {
      if (this.initStage < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      ILocalize localize = Resolver.Resolve<ILocalize>();
      (this.FindByName<Label>("selectTrackModeLabel")).Text = localize.GetString("SelectTrackMode");
    }

    public void landscapeSlider()
    {
      if (this.initStage < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      // If a named element is missing, the assignment throws; the exception is swallowed and the
      // settings after it are skipped.
      try
      {
        Slider sliderView = this.FindByName<Slider>("slider");
        sliderView.Rotation = 0.0;
        sliderView.HeightRequest = 40.0;
        (this.FindByName<StackLayout>("okStackLayout")).Spacing = 0.0;
        this.FindByName<StackLayout>("okStackLayout").Padding = new Thickness(20.0, 0.0, 20.0, 0.0);
        (this.FindByName<Label>("selectTrackModeLabel")).FontSize = 20.0;
        this.FindByName<StackLayout>("header").Padding = new Thickness(5.0);
      }
      catch (Exception)
      {
      }
    }

    public void portraitSlider()
    {
      if (this.initStage < 1)
        LanguagePrimitives.IntrinsicFunctions.FailInit();
      try
      {
        Slider sliderView = this.FindByName<Slider>("slider");
        // Portrait turns the slider by -90 degrees and asks for a height of 130, where landscape
        // uses 0 degrees and 40. Spacing, bottom padding, label size and header padding also grow.
        sliderView.Rotation = -90.0;
        sliderView.HeightRequest = 130.0;
        (this.FindByName<StackLayout>("okStackLayout")).Spacing = 6.0;
        this.FindByName<StackLayout>("okStackLayout").Padding = new Thickness(20.0, 0.0, 20.0, 10.0);
        (this.FindByName<Label>("selectTrackModeLabel")).FontSize = 22.0;
        this.FindByName<StackLayout>("header").Padding = new Thickness(15.0);
      }
      catch (Exception)
      {
      }
    }

    internal FSharpMailboxProcessor<Tuple<double, double, double>> mailboxProcessor(Slider slider)
    {
      // Messages are triples of doubles, and passing null starts the agent without a cancellation
      // token.
      return FSharpMailboxProcessor<Tuple<double, double, double>>.Start(new DialogCallbacks.SliderBindings.SliderAgentStarter(slider), null);
    }

    internal int initStage;
  }
}
