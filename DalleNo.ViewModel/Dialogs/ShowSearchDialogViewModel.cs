/*
 * Backs the search dialog. A chosen location is recorded through the UX logger and turned into a
 * coordinate by the places API; after the keyboard is hidden, the coordinate goes to
 * UITransition.showLocationAndChangeZoom with zoom 13. The constructor is split across both parts
 * of this partial class and fills the self reference, the logger, the init stage and the close
 * command. Every property and the PropertyChanged accessors call FailInit while initStage is below
 * 1. Of these properties, only Watermark's setter raises PropertyChanged, with self.contents as
 * the sender.
 */
using System;
using DalleNo.ExternalAPIs;
using DalleNo.SharedKernel;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using DalleNo.SharedKernel.Generic;
using Xamarin.Forms;
using XLabs.Ioc;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;

namespace DalleNo.ViewModel.Dialogs
{
  public partial class ShowSearchDialogViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Reference cell holding this instance. raisePropertyChanged reads it as the event sender, so
    /// it must be filled before any notice is raised.
    /// </summary>
    internal FSharpRef<ShowSearchDialogViewModel> self;
    internal string searchText;
    internal string locationToDisplay;
    internal string watermark;
    /// <summary>
    /// Resolved in the constructor; LocationToDisplay's setter records every non-empty location
    /// through it.
    /// </summary>
    internal IUserExperienceLogger uxLogger;
    
    /// <summary>
    /// Backing event for INotifyPropertyChanged; handlers attach through the explicit interface
    /// event below.
    /// </summary>
    internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();

    /// <summary>
    /// Set to 1 by the constructor; each member calls FailInit while it is still below 1.
    /// </summary>
    internal int initStage;

    public string SearchText
    {
      get
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        return this.searchText;
      }
      set
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.searchText = value;
        if ((this.SearchText?.Length ?? 0) <= 3)
          return;

      }
    }

    public string Watermark
    {
      get
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        return this.watermark;
      }
      set
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.watermark = value;
        // The dialog sets Watermark after the binding context is assigned, so the view sees the
        // new placeholder only through this notice.
        raisePropertyChanged("Watermark");
      }
    }

    public string LocationToDisplay
    {
      get
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        return this.locationToDisplay;
      }
      set
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.locationToDisplay = value;
        if (!string.IsNullOrEmpty(this.LocationToDisplay))
          this.uxLogger.SearchedFor(this.locationToDisplay);
        // A null or empty value stops here, before the coordinate lookup.
        if (string.IsNullOrEmpty(this.LocationToDisplay))
          return;
        // coordinatesFor returns the Coordinate directly, so the setter does not finish until the
        // lookup has returned.
        Coordinate coordinate = GPlacesApi.coordinatesFor(this.LocationToDisplay);
        Resolver.Resolve<IHideKeyboardHelper>().HideKeyboard();
        UITransition.showLocationAndChangeZoom(coordinate, 13.0);
      }
    }

    public List<string> Places
    {
      get
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        return this.places;
      }
      set
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.places = value;
      }
    }

    public ICommand CloseDialogCommand
    {
      get
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        return this.closeDialogCommand;
      }
      set
      {
        if (this.initStage < 1)
          LanguagePrimitives.IntrinsicFunctions.FailInit();
        this.closeDialogCommand = value;
      }
    }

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

    /// <summary>
    /// CheckThis fails if self.contents is still null, so no notice can be raised before the
    /// constructor fills self.
    /// </summary>
    internal void raisePropertyChanged(string s)
    {
      this.propertyChanged.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<ShowSearchDialogViewModel>(this.self.contents), new PropertyChangedEventArgs(s));
    }

    /// <summary>
    /// Broadcasts the HideContent transition with UITransition.empty as its argument; the
    /// subscribers to that message act on it.
    /// </summary>
    internal void closeDialog()
    {
      MessagingCenter.Send<UITransition.ContentTransition>(UITransition.ContentTransition.HideContent, UITransition.empty);
    }

    internal List<string> places;
    
    internal ICommand closeDialogCommand;
   }
}

namespace DalleNo.ViewModel.Dialogs
{
    public partial class ShowSearchDialogViewModel : BaseViewModel
    {
        public ShowSearchDialogViewModel()
        {
            // closeDialog lives in another part of this partial class. The self reference and the
            // init stage are set before the command, because every property checks them.
            self = new FSharpRef<ShowSearchDialogViewModel>(this);
            // Resolved before LocationToDisplay can be set, since that setter logs through this
            // logger.
            uxLogger = Resolver.Resolve<IUserExperienceLogger>();
            initStage = 1;
            CloseDialogCommand = new Command(() => closeDialog());
        }

        /// <summary>
        /// Adds nothing to the base initialization.
        /// </summary>
        protected override void initialize()
        {
            base.initialize();
        }
    }
}
