/*
 * Holds the track mode dialog's state: which of the four modes (step, bike, car, plane) is
 * selected, the commands that switch modes, the shared AppState and the slider. Each mode handler
 * writes the mode into AppState, sets its own flag, clears the other three, raises a notice for
 * every flag it touched and moves the slider to a preset speed. The Selected setters raise nothing
 * themselves, so the notices come from these handlers. The dialog must assign Slider before a mode
 * command runs.
 */
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Xamarin.Forms;
using DalleNo.ViewModel;
using DalleNo.SharedKernel;


namespace DalleNo.ViewModel.Dialogs
{
    public class ShowTrackModeDialogViewModel : INotifyPropertyChanged
    {
      /// <summary>
      /// sharedState, state and appState all point at the one AppState passed to the constructor;
      /// the mode handlers write through sharedState and setSpeed writes through state.
      /// </summary>
      internal AppState sharedState;
      /// <summary>
      /// Reference cell holding this instance. The clear and handle methods and
      /// raisePropertyChanged reach the object through it, and CheckThis fails if it is null.
      /// </summary>
      internal FSharpRef<ShowTrackModeDialogViewModel> self;
      internal AppState state;

      public ShowTrackModeDialogViewModel(AppState appState)
      {
        sharedState = state = this.appState = appState;
        self = new FSharpRef<ShowTrackModeDialogViewModel>(this);
        // Set before the commands are assigned, because every property setter used below calls
        // FailInit while initStage is below 1.
        initStage = 1;
        CloseTrackModeDialogCommand = new Command(new DialogCallbacks.SliderBindings.CloseTrackModeHandler { @this = this }.Invoke);
        HandleStepIconsCommand = new Command(new DialogCallbacks.SliderBindings.StepTrackModeHandler { @this = this }.Invoke);
        HandleBikeIconsCommand = new Command(new DialogCallbacks.SliderBindings.BikeTrackModeHandler { @this = this }.Invoke);
        HandleCarIconsCommand = new Command(new DialogCallbacks.SliderBindings.CarTrackModeHandler { @this = this }.Invoke);
        HandlePlaneIconsCommand = new Command(new DialogCallbacks.SliderBindings.PlaneTrackModeHandler { @this = this }.Invoke);
        var mode = appState.TrackMode;
        // Written to the fields directly, so no notice is raised; a Step mode, for example, leaves
        // only stepSelected true.
        stepSelected = mode.IsStep; bikeSelected = mode.IsBike; carSelected = mode.IsCar; planeSelected = mode.IsPlane;
        // Notify starts on; turnOffNotify and turnOnNotify flip it later.
        notify = true;
      }

    /// <summary>
    /// Backing event for INotifyPropertyChanged; handlers attach through the explicit interface
    /// event below.
    /// </summary>
    internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();

    /// <summary>
    /// Set to 1 in the constructor; every property and event accessor calls FailInit while it is
    /// below 1.
    /// </summary>
    internal int initStage;

    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
      add
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.propertyChanged.Publish.AddHandler(value);
      }
      remove
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.propertyChanged.Publish.RemoveHandler(value);
      }
    }

    internal void raisePropertyChanged(string s)
    {
      // The sender is self.contents, checked by CheckThis, so a notice cannot be raised before the
      // constructor fills self.
      this.propertyChanged.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents), new PropertyChangedEventArgs(s));
    }
      
      
      internal bool stepSelected;
      
      /// <summary>
      /// Setting this raises no notice, so callers that need bound views to update raise
      /// "StepSelected" afterwards, as the handlers do.
      /// </summary>
      public bool StepSelected
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return stepSelected;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          stepSelected = value;
        }
      }
      
      internal bool bikeSelected;
      
      /// <summary>
      /// Same pattern as StepSelected: the setter raises no notice.
      /// </summary>
      public bool BikeSelected
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return bikeSelected;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          bikeSelected = value;
        }
      }
      
      internal bool carSelected;
      
      /// <summary>
      /// Same pattern as StepSelected: the setter raises no notice.
      /// </summary>
      public bool CarSelected
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return carSelected;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          carSelected = value;
        }
      }
      
      internal bool planeSelected;
      
      /// <summary>
      /// Same pattern as StepSelected: the setter raises no notice.
      /// </summary>
      public bool PlaneSelected
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return planeSelected;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          planeSelected = value;
        }
      }
      
      internal ICommand closeTrackModeDialogCommand;
      
      public ICommand CloseTrackModeDialogCommand
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return closeTrackModeDialogCommand;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          closeTrackModeDialogCommand = value;
        }
      }
      
      internal ICommand handleStepIconsCommand;
      
      public ICommand HandleStepIconsCommand
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return handleStepIconsCommand;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          handleStepIconsCommand = value;
        }
      }
      
      internal ICommand handleBikeIconsCommand;
      
      public ICommand HandleBikeIconsCommand
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return handleBikeIconsCommand;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          handleBikeIconsCommand = value;
        }
      }
      
      internal ICommand handleCarIconsCommand;
      
      public ICommand HandleCarIconsCommand
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return handleCarIconsCommand;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          handleCarIconsCommand = value;
        }
      }
      
      internal ICommand handlePlaneIconsCommand;
      
      public ICommand HandlePlaneIconsCommand
      {
 get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return handlePlaneIconsCommand;
        }
 set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          handlePlaneIconsCommand = value;
        }
      }
      
      /// <summary>
      /// Sends the HideContent transition with UITransition.empty, the same message the search
      /// dialog sends to close.
      /// </summary>
      internal void closeTrackModeDialog()
      {
        MessagingCenter.Send<UITransition.ContentTransition>(UITransition.ContentTransition.HideContent, UITransition.empty);
      }

      /// <summary>
      /// Each clear method sets its flag to false through self and then raises a notice under that
      /// property's name, so bound views see the change.
      /// </summary>
      internal void clearCarSelection()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).CarSelected = false;
        showTrackModeDialogViewModel.raisePropertyChanged("CarSelected");
      }

      internal void clearStepSelection()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).StepSelected = false;
        showTrackModeDialogViewModel.raisePropertyChanged("StepSelected");
      }

      internal void clearBikeSelection()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).BikeSelected = false;
        showTrackModeDialogViewModel.raisePropertyChanged("BikeSelected");
      }

      internal void clearPlaneSelection()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).PlaneSelected = false;
        showTrackModeDialogViewModel.raisePropertyChanged("PlaneSelected");
      }

      /// <summary>
      /// Writes into the shared AppState, the same object that sharedState and appState refer to.
      /// </summary>
      internal void setSpeed(double speed)
      {
        state.CurrentSpeed = speed;
      }

      /// <summary>
      /// Step preset: TrackMode.Step, StepSelected on, the other three cleared and the slider set
      /// to 5. Four notices follow: StepSelected, then CarSelected, BikeSelected and PlaneSelected.
      /// </summary>
      internal void handleStepIcons()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        sharedState.TrackMode = TrackMode.Step;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).StepSelected = true;
        showTrackModeDialogViewModel.raisePropertyChanged("StepSelected");
        showTrackModeDialogViewModel.clearCarSelection();
        showTrackModeDialogViewModel.clearBikeSelection();
        showTrackModeDialogViewModel.clearPlaneSelection();
        // Slider is null until the dialog assigns it, so this line depends on the dialog
        // constructor having run.
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).Slider.Value = 5.0;
      }

      /// <summary>
      /// Bike preset: the same steps with slider value 15; notices come as BikeSelected,
      /// CarSelected, StepSelected, PlaneSelected.
      /// </summary>
      internal void handleBikeIcons()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        sharedState.TrackMode = TrackMode.Bike;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).BikeSelected = true;
        showTrackModeDialogViewModel.raisePropertyChanged("BikeSelected");
        showTrackModeDialogViewModel.clearCarSelection();
        showTrackModeDialogViewModel.clearStepSelection();
        showTrackModeDialogViewModel.clearPlaneSelection();
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).Slider.Value = 15.0;
      }

      /// <summary>
      /// Car preset with slider value 60. For example, from Bike this sets TrackMode.Car,
      /// CarSelected true and BikeSelected false, and raises CarSelected, BikeSelected,
      /// StepSelected and PlaneSelected in that order.
      /// </summary>
      internal void handleCarIcons()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        sharedState.TrackMode = TrackMode.Car;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).CarSelected = true;
        showTrackModeDialogViewModel.raisePropertyChanged("CarSelected");
        showTrackModeDialogViewModel.clearBikeSelection();
        showTrackModeDialogViewModel.clearStepSelection();
        showTrackModeDialogViewModel.clearPlaneSelection();
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).Slider.Value = 60.0;
      }

      /// <summary>
      /// Plane preset with slider value 300. Xamarin.Forms clamps Slider.Value to the slider's
      /// Minimum and Maximum, so a range that tops out below 300 leaves the slider at its maximum.
      /// </summary>
      internal void handlePlaneIcons()
      {
        ShowTrackModeDialogViewModel showTrackModeDialogViewModel = this;
        sharedState.TrackMode = TrackMode.Plane;
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).PlaneSelected = true;
        showTrackModeDialogViewModel.raisePropertyChanged("PlaneSelected");
        showTrackModeDialogViewModel.clearBikeSelection();
        showTrackModeDialogViewModel.clearStepSelection();
        showTrackModeDialogViewModel.clearCarSelection();
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).Slider.Value = 300.0;
      }

      /// <summary>
      /// Sets Notify to false through self; turnOnNotify sets it back to true.
      /// </summary>
      internal void turnOffNotify()
      {
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).Notify = false;
      }

      internal void turnOnNotify()
      {
        LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowTrackModeDialogViewModel>(this.self.contents).Notify = true;
      }

      internal AppState appState;
      /// <summary>
      /// Read-only access to the AppState given to the constructor.
      /// </summary>
      public AppState AppState
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return appState;
        }
      }

      internal Slider slider;
      
      /// <summary>
      /// Assigned by ShowTrackModeDialog right after construction; the mode handlers set its Value.
      /// </summary>
      public Slider Slider
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return slider;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          slider = value;
        }
      }
      
      internal bool notify;
      
      /// <summary>
      /// Public flag with no change notice of its own.
      /// </summary>
      public bool Notify
      {
        get
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          return notify;
        }
        set
        {
          if (this.initStage < 1)
            LanguagePrimitives.IntrinsicFunctions.FailInit();
          notify = value;
        }
      }
   }
}
