/*
 * Closures and function objects that connect the track-mode and forecast dialogs to their view
 * models and keep a slider in step with range messages. A slider is driven by a mailbox agent.
 * SliderAgentStarter enters SliderLoop, and SliderMessageReceiver waits for a (maximum, minimum,
 * value) tuple. SliderUpdateHandler then queues a SliderRangeUpdater on the UI thread and
 * re-enters SliderLoop to wait again. Slider ValueChanged events reach the view model through a
 * subscribe/unsubscribe pair, a factory that wraps a curried callback as an EventHandler, and
 * NotifySpeedUpdater, which copies the new value into AppState.CurrentSpeed.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
namespace DialogCallbacks {
  internal static class SliderBindings {
    /// <summary>
    /// Delay defers building the receive step until the async actually runs, so each call describes
    /// just one more receive-and-update cycle. The unit argument is not used.
    /// </summary>
    internal static FSharpAsync<TResult> SliderLoop<TResult>(Xamarin.Forms.Slider slider, Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>> inbox, Microsoft.FSharp.Core.Unit unit) {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<TResult>(
                     new SliderBindings.SliderMessageReceiver<TResult>(slider,
                                                                       inbox));
    }
    internal sealed class CloseTrackModeHandler {
      public DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel @this;
      internal void Invoke() {
        @this.closeTrackModeDialog();
      }
    }
    /// <summary>
    /// Each mode handler follows one order: notification off, state switched, icons refreshed for
    /// the new mode, notification back on. Keep turnOnNotify last so every earlier step runs while
    /// notification is off.
    /// </summary>
    internal sealed class StepTrackModeHandler {
      public DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel @this;
      internal void Invoke() {
        @this.turnOffNotify();
        @this.state.ToStep();
        @this.handleStepIcons();
        @this.turnOnNotify();
      }
    }
    /// <summary>
    /// Same bracketed sequence as the step handler, switching to bike state and icons.
    /// </summary>
    internal sealed class BikeTrackModeHandler {
      public DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel @this;
      internal void Invoke() {
        @this.turnOffNotify();
        @this.state.ToBike();
        @this.handleBikeIcons();
        @this.turnOnNotify();
      }
    }
    /// <summary>
    /// Same bracketed sequence, switching to car state and icons.
    /// </summary>
    internal sealed class CarTrackModeHandler {
      public DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel @this;
      internal void Invoke() {
        @this.turnOffNotify();
        @this.state.ToCar();
        @this.handleCarIcons();
        @this.turnOnNotify();
      }
    }
    /// <summary>
    /// Same bracketed sequence, switching to plane state and icons.
    /// </summary>
    internal sealed class PlaneTrackModeHandler {
      public DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel @this;
      internal void Invoke() {
        @this.turnOffNotify();
        @this.state.ToPlane();
        @this.handlePlaneIcons();
        @this.turnOnNotify();
      }
    }
    /// <summary>
    /// The dialog is reached through an FSharpRef whose contents are read each time Invoke runs,
    /// not when the handler is built.
    /// </summary>
    internal sealed class LandscapeSliderHandler {
      public FSharpRef<DalleNo.ViewModel.Dialogs.ShowTrackModeDialog> self;
      public LandscapeSliderHandler(FSharpRef<DalleNo.ViewModel.Dialogs.ShowTrackModeDialog> self) {
        this.self = self;
      }
      internal void Invoke(DalleNo.ViewModel.LandscapeMessage obj) {
        // CheckThis throws InvalidOperationException if the reference still holds null, meaning
        // the dialog was not yet initialized. The message payload is ignored.
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<DalleNo.ViewModel.Dialogs.ShowTrackModeDialog>(self.contents).landscapeSlider();
      }
    }
    internal sealed class PortraitSliderHandler {
      public FSharpRef<DalleNo.ViewModel.Dialogs.ShowTrackModeDialog> self;
      public PortraitSliderHandler(FSharpRef<DalleNo.ViewModel.Dialogs.ShowTrackModeDialog> self) {
        this.self = self;
      }
      /// <summary>
      /// Mirrors the landscape handler: same null check on the self reference, payload ignored,
      /// portraitSlider called.
      /// </summary>
      internal void Invoke(DalleNo.ViewModel.PortraitMessage obj) {
        Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<DalleNo.ViewModel.Dialogs.ShowTrackModeDialog>(self.contents).portraitSlider();
      }
    }
    /// <summary>
    /// Add half of an add/remove pair for the slider's ValueChanged event. To detach,
    /// SliderValueChangedUnsubscriber must receive the same delegate instance.
    /// </summary>
    internal class SliderValueChangedSubscriber : FSharpFunc<EventHandler<Xamarin.Forms.ValueChangedEventArgs>, Unit> {
      public Xamarin.Forms.Slider slider;
      internal SliderValueChangedSubscriber(Xamarin.Forms.Slider slider) {
        this.slider = slider;
      }
      public override Unit Invoke(EventHandler<Xamarin.Forms.ValueChangedEventArgs> eventDelegate) {
        slider.ValueChanged += eventDelegate;
        // F# represents unit as null, so null is the unit result.
        return null;
      }
    }
    internal class SliderValueChangedUnsubscriber : FSharpFunc<EventHandler<Xamarin.Forms.ValueChangedEventArgs>, Unit> {
      public Xamarin.Forms.Slider slider;
      internal SliderValueChangedUnsubscriber(Xamarin.Forms.Slider slider) {
        this.slider = slider;
      }
      public override Unit Invoke(EventHandler<Xamarin.Forms.ValueChangedEventArgs> eventDelegate) {
        slider.ValueChanged -= eventDelegate;
        return null;
      }
    }
    internal sealed class ValueChangedForwarder {
      public FSharpFunc<object,FSharpFunc<Xamarin.Forms.ValueChangedEventArgs,Unit>> callback;
      public ValueChangedForwarder(FSharpFunc<object,FSharpFunc<Xamarin.Forms.ValueChangedEventArgs,Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// Adapts the .NET (sender, args) signature to the curried F# callback. InvokeFast applies
      /// both arguments in a single call.
      /// </summary>
      internal void Invoke(object sender, Xamarin.Forms.ValueChangedEventArgs e) {
        Microsoft.FSharp.Core.FSharpFunc<object,Xamarin.Forms.ValueChangedEventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(callback,
                                                                                                                           sender,
                                                                                                                           e);
      }
    }
    /// <summary>
    /// Each call builds a new forwarder. Two calls with the same callback therefore yield delegates
    /// that do not compare equal, so removal needs the exact delegate that was added.
    /// </summary>
    internal class ValueChangedHandlerFactory : FSharpFunc<FSharpFunc<object,FSharpFunc<Xamarin.Forms.ValueChangedEventArgs,Unit>>, EventHandler<Xamarin.Forms.ValueChangedEventArgs>> {
      internal ValueChangedHandlerFactory() {
      }
      public override EventHandler<Xamarin.Forms.ValueChangedEventArgs> Invoke(FSharpFunc<object,FSharpFunc<Xamarin.Forms.ValueChangedEventArgs,Unit>> callback) {
        return new EventHandler<Xamarin.Forms.ValueChangedEventArgs>(new SliderBindings.ValueChangedForwarder(callback).Invoke);
      }
    }
    internal class NotifySpeedUpdater : FSharpFunc<Xamarin.Forms.ValueChangedEventArgs, Unit> {
      public DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel ViewModel;
      internal NotifySpeedUpdater(DalleNo.ViewModel.Dialogs.ShowTrackModeDialogViewModel viewModel) {
        this.ViewModel = viewModel;
      }
      /// <summary>
      /// The new value is stored only when both ViewModel.Notify and AppState.Notify are true. If
      /// either is false, the event is dropped.
      /// </summary>
      public override Unit Invoke(Xamarin.Forms.ValueChangedEventArgs x) {
        bool shouldUpdate;
        if (ViewModel.Notify) {
          shouldUpdate = ViewModel.AppState.Notify;
        }
        else {
          shouldUpdate = false;
        }
        if (shouldUpdate) {
          ViewModel.AppState.CurrentSpeed = x.NewValue;
          return null;
        }
        else {
          return null;
        }
      }
    }
    internal sealed class SliderRangeUpdater {
      public Xamarin.Forms.Slider slider;
      public double value;
      public double minimum;
      public double maximum;
      public SliderRangeUpdater(Xamarin.Forms.Slider slider,
                double value,
                double minimum,
                double maximum) {
        this.slider = slider;
        this.value = value;
        this.minimum = minimum;
        this.maximum = maximum;
      }
      /// <summary>
      /// The order of the two bound assignments keeps Minimum below Maximum after every set, which
      /// Xamarin.Forms Slider checks. Moving from 0..10 to 20..30: 30 &gt; 0, so Maximum becomes 30
      /// first (0..30), then Minimum becomes 20. Moving from 20..30 to 0..10: 10 &gt; 20 is false,
      /// so Minimum becomes 0 first (0..30), then Maximum becomes 10.
      /// </summary>
      internal void Invoke() {
        if (maximum > slider.Minimum) {
            slider.Maximum = maximum;
            slider.Minimum = minimum;
        }
        else {
            slider.Minimum = minimum;
            slider.Maximum = maximum;
        }
        // Value is set after the range so it is checked against the new bounds, not the old ones.
        slider.Value = value;
      }
    }
    internal class SliderUpdateHandler<TResult> : FSharpFunc<System.Tuple<double,double,double>, FSharpAsync<TResult>> {
      public Xamarin.Forms.Slider slider;
      public Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>> inbox;
      internal SliderUpdateHandler(Xamarin.Forms.Slider slider,
                  Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>> inbox) {
        this.slider = slider;
        this.inbox = inbox;
      }
      /// <summary>
      /// The tuple order is (maximum, minimum, value), the reverse of the order SliderRangeUpdater
      /// takes them.
      /// </summary>
      public override FSharpAsync<TResult> Invoke(System.Tuple<double,
                                                         double,
                                                         double> range) {
        double value = range.Item3;
        double minimum = range.Item2;
        double maximum = range.Item1;
        // Slider properties are set on the UI thread. BeginInvokeOnMainThread queues the update
        // without waiting, so the agent may receive the next message before this one is applied.
        Xamarin.Forms.Device.BeginInvokeOnMainThread(new System.Action(new SliderBindings.SliderRangeUpdater(slider,
                                                                                 value,
                                                                                 minimum,
                                                                                 maximum).Invoke));
        // Re-entering SliderLoop continues the loop after each message. No path here produces a
        // TResult, so the loop has no exit of its own.
        return SliderBindings.SliderLoop<TResult>(slider, inbox, null);
      }
    }
    internal class SliderMessageReceiver<TResult> : FSharpFunc<Unit, FSharpAsync<TResult>> {
      public Xamarin.Forms.Slider slider;
      public Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>> inbox;
      internal SliderMessageReceiver(Xamarin.Forms.Slider slider,
                  Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>> inbox) {
        this.slider = slider;
        this.inbox = inbox;
      }
      public override FSharpAsync<TResult> Invoke(Unit unit) {
        // Receive with null (F# None) waits with no timeout. Bind then hands the received tuple to
        // SliderUpdateHandler.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<System.Tuple<double,double,double>, TResult>(inbox.Receive(null),
                                                                                                                            new SliderBindings.SliderUpdateHandler<TResult>(slider,
                                                                                                                                                                            inbox));
      }
    }
    /// <summary>
    /// Agent body: given the mailbox, it starts this slider's loop with TResult fixed to Unit.
    /// </summary>
    internal class SliderAgentStarter : FSharpFunc<Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>>, FSharpAsync<Unit>> {
      public Xamarin.Forms.Slider slider;
      internal SliderAgentStarter(Xamarin.Forms.Slider slider) {
        this.slider = slider;
      }
      public override FSharpAsync<Unit> Invoke(Microsoft.FSharp.Control.FSharpMailboxProcessor<System.Tuple<double,double,double>> inbox) {
        return SliderBindings.SliderLoop<Unit>(slider, inbox, null);
      }
    }
  }
  internal static class ForecastDialogBindings {
    /// <summary>
    /// Forecast dialog actions forward straight to the view model without the notification
    /// bracketing used by the track-mode handlers.
    /// </summary>
    internal sealed class ShowForecastHandler {
      public DalleNo.ViewModel.Dialogs.ShowForecastDialogViewModel @this;
      internal void Invoke() {
        @this.showForecast();
      }
    }
    internal sealed class CloseForecastHandler {
      public DalleNo.ViewModel.Dialogs.ShowForecastDialogViewModel @this;
      internal void Invoke() {
        @this.closeForecastDialog();
      }
    }
  }
}
