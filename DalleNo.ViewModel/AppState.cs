/*
 * Holds the app's view-model state: the speed, the speed, temperature and wind units, the track
 * mode and its slider limits, the premium flag and the name. It raises PropertyChanged through an
 * F# event, using the self reference as the sender. The constructor loads saved settings straight
 * into the fields. After that, the CurrentSpeed, TrackMode and Name setters persist their values.
 * Setting TrackMode can recompute the slider limits and the starting speed and post them to the
 * slider. Changing SpeedUnit converts the current speed into the new unit.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using DalleNo.SharedKernel;
using SK=DalleNo.SharedKernel;
using Validation=DalleNo.Subscriptions.Validation;
using XForms=Xamarin.Forms;
using XLabs.Ioc;
using DalleNo.Meteogram;
using Kernel = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;


namespace DalleNo.ViewModel {
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class AppState : INotifyPropertyChanged {
    /// <summary>
    /// Assigned first in the constructor, because raisePropertyChanged and the helper methods reach
    /// the instance through self.Value.
    /// </summary>
    internal FSharpRef<AppState> self;

    public AppState(DalleNo.SharedKernel.Generic.ISettings settings)
    {
      self = new FSharpRef<AppState>(this);
      // The saved values go straight into the fields, so loading saves, logs and recomputes nothing.
      var defaults = Kernel.defaultSettingsFor(Kernel.getLanguage(settings, ""));
      speedUnit = Kernel.getSpeedUnit(settings, defaults);
      tempUnit = Kernel.getTemperatureUnit(settings, defaults);
      windSpeedUnit = Kernel.getWindSpeedUnit(settings, defaults);
      currentSpeed = Kernel.getSpeed(settings);
      trackMode = Kernel.getTrackMode(settings);
      name = Kernel.getName(settings, Resolver.Resolve<DalleNo.SharedKernel.Generic.ILocalize>());
      var saved = Kernel.getPremium(settings);
      // A saved premium value that is absent (null) counts as false.
      premium = saved != null && saved.Value;
      // On, as convertSpeedUnit leaves it, so that moving the slider sets the speed.
      notifyEnabled = true;
    }

    internal bool premium;
    /// <summary>
    /// Unlike most setters here, this one neither saves the value nor raises PropertyChanged.
    /// </summary>
    public bool Premium
    {
        get { return premium; }
        set { premium = value; }
    }

    internal SK.WindSpeedUnit windSpeedUnit;
    public SK.WindSpeedUnit WindSpeedUnit
    {
      get { return windSpeedUnit; }
      set
      {
        windSpeedUnit = value;
        raisePropertyChanged("WindSpeedUnit");
      }
    }

    /// <summary>
    /// These public helpers only change the icon and leave TrackMode as it is. The flag argument is
    /// ignored.
    /// </summary>
    public void ToCar()
    {
      toCar(false);
    }

    public void ToBike()
    {
      toBike(false);
    }

    public void ToStep()
    {
      toStep(false);
    }

    public void ToPlane()
    {
      toPlane(false);
    }

    internal TemperatureUnit tempUnit;
    public TemperatureUnit TempUnit
    {
      get { return tempUnit; }
      set
      {
          tempUnit = value;
          raisePropertyChanged("TempUnit");
      }
    }

    internal double currentSpeed;
    public double CurrentSpeed
    {
      get { return currentSpeed; }
      set {
          // Floors the speed at 1.0, so 0.4 is stored, saved and announced as 1.0. The value is
          // saved on every set, even when it has not changed.
          var v = (value < 1.0) ? 1.0: value;
          currentSpeed = v;
          SettingsRepository.saveSpeed.Invoke(v);
          raisePropertyChanged("CurrentSpeed");
      }
    }

    internal SK.SpeedUnit speedUnit;
    public SK.SpeedUnit SpeedUnit
    {
      get { return speedUnit; }
      set {
        var oldSpeed = speedUnit;
        speedUnit = value;
        // Converts only on a real change of unit. convertSpeedUnit runs after the field is
        // updated, so it reads the new unit. PropertyChanged is raised either way.
        if (!oldSpeed.Equals(value, LanguagePrimitives.GenericEqualityComparer))
          convertSpeedUnit();
        raisePropertyChanged("SpeedUnit");
      }
    }

    internal double speedMaximum;
    public double SpeedMaximum
    {
      get { return speedMaximum; }
      set
      {
          speedMaximum = value;
          raisePropertyChanged("SpeedMaximum");
      }
    }

    internal double speedMinimum;
    public double SpeedMinimum
    {
      get { return speedMinimum; }
      set
      {
          speedMinimum = value;
          raisePropertyChanged("SpeedMinimum");
      }
    }

    internal string trackModeIcon;
    public string TrackModeIcon
    {
      get { return trackModeIcon; }
      set
      {
        trackModeIcon = value;
        raisePropertyChanged("TrackModeIcon");
      }
    }

    internal TrackMode trackMode;
    /// <summary>
    /// Makes the first set through the property recompute the limits even when the value equals the
    /// loaded mode, because the constructor writes the field directly.
    /// </summary>
    internal bool trackModeInit = false;
    public TrackMode TrackMode
    {
      get { return trackMode; }
      set
      {
        var oldTrackMode = trackMode;
        if (!oldTrackMode.Equals(value, LanguagePrimitives.GenericEqualityComparer))
        {
          var logger = Resolver.Resolve<IUserExperienceLogger>();
          logger.TrackModeChanged(oldTrackMode.ToString(), value.ToString());
        }
        trackMode = value;

        // Recomputing before the save and the notification means CurrentSpeed is already reset to
        // the mode's starting speed when listeners hear of the change.
        if (!oldTrackMode.Equals(value, LanguagePrimitives.GenericEqualityComparer) || !trackModeInit) {
          updateBoundaries();
          trackModeInit = true;
        }

        // Saved on every set, including an unchanged value.
        SettingsRepository.saveTrackMode.Invoke(value);
        raisePropertyChanged("TrackMode");
      }
    }

    internal string name;
    public string Name
    {
      get { return name; }
      set
      {
          name = value;
          // Persisted under the key "Name". No PropertyChanged is raised.
          SettingsRepository.settings.SaveStringValue("Name", value);
      }
    }

    /// <summary>
    /// Handlers attach through the explicit INotifyPropertyChanged implementation below, so
    /// subscribers must use the interface.
    /// </summary>
    internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged =
     new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();

    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
      add {
        propertyChanged.Publish.AddHandler(value);
      }
      remove {
        propertyChanged.Publish.RemoveHandler(value);
      }
    }

    internal bool notifyEnabled = false;
    /// <summary>
    /// convertSpeedUnit sets this false around its speed update and then back to true.
    /// </summary>
    public bool Notify
    {
      get { return notifyEnabled; }
      set { notifyEnabled = value; }
    }

    internal SliderCommunication sliderCommunication;
    public SliderCommunication SliderLink
    {
      get { return sliderCommunication; }
      set { sliderCommunication = value; }
    }

    // conversion routines
    internal double convertToKmh(double mph) {
      // For example, 10 mph × 1.60934 ≈ 16.09 km/h.
      return mph * 1.60934;
    }

    internal double convertToMph(double kmh) {
      return kmh * 0.621371;
    }

    /// <summary>
    /// Treats the speed as km/h and returns mph for the mile unit, or the speed unchanged
    /// otherwise.
    /// </summary>
    internal double convert(SpeedUnit unit, double speed)
    {
      if (unit.IsMile)
        return convertToMph(speed);
      else
        return speed;
    }

    internal void raisePropertyChanged(string s)
    {
      propertyChanged.Trigger(self.Value, new PropertyChangedEventArgs(s));

    }

    internal void postToSlider(double maximum, double minimum, double value)
    {
      // Posts only when the link is the Available case. When it is any other case or null, nothing
      // is sent.
      if (SliderLink is SliderCommunication.Available) {
        var v = (SliderCommunication.Available)SliderLink;
        // The tuple order is (maximum, minimum, value), which differs from the (minimum, maximum,
        // start) order used in updateBoundaries.
        v.item.Post(new Tuple<double, double, double>(maximum, minimum, value));
      };
    }

    internal void toCar<a>(a flag)
    {
      self.Value.TrackModeIcon = "ic_menu_car.png";
    }

    internal void toBike<a>(a flag)
    {
      self.Value.TrackModeIcon = "ic_menu_bike.png";
    }

    internal void toStep<a>(a flag)
    {
      self.Value.TrackModeIcon = "ic_menu_step.png";
    }

    internal void toPlane<a>(a flag)
    {
      self.Value.TrackModeIcon = "plane.png";
    }

    /// <summary>
    /// Any track mode that is not step, bike or car takes the last branch.
    /// </summary>
    internal void updateBoundaries()
    {
      var x = self.Value;

      // Each tuple is (minimum, maximum, starting speed) in the current speed unit. The mile
      // figures are rounded km/h figures, for example a walking maximum of 30 km/h × 0.621 ≈ 18.
      var values = (x.TrackMode.IsStep) ? ( (x.SpeedUnit.IsMile) ? Tuple.Create(0.3, 18.0, 3.0) : Tuple.Create(0.5, 30.0, 5.0) )
          : (x.TrackMode.IsBike) ?      ( (x.SpeedUnit.IsMile) ? Tuple.Create(0.3, 60.0, 9.0) : Tuple.Create(0.5, 100.0, 15.0) )
          : (x.TrackMode.IsCar) ?       ( (x.SpeedUnit.IsMile) ? Tuple.Create(12.0, 125.0, 30.0) : Tuple.Create(20.0, 200.0, 50.0) )
          :                             ( (x.SpeedUnit.IsMile) ? Tuple.Create(95.0, 560.0, 185.0) : Tuple.Create(150.0, 900.0, 300.0) );

      var minimum = values.Item1;
      var maximum = values.Item2;
      var startingSpeed = values.Item3;

      x.SpeedMaximum = maximum;
      x.SpeedMinimum = minimum;
      // The starting speeds are all at least 3, so the CurrentSpeed floor of 1.0 leaves them
      // unchanged. Setting it also saves the starting speed.
      x.CurrentSpeed = startingSpeed;

      // The slider receives the same limits and starting speed that were just stored in the
      // properties.
      postToSlider(maximum, minimum, startingSpeed);
    }

    internal void convertSpeedUnit()
    {
      var x = self.Value;
      var speed = x.CurrentSpeed;
      // speedUnit already holds the new unit here while speed is still in the old one. For example, 50
      // km/h becomes 50 × 0.621371 ≈ 31.07 mph.
      if (x.SpeedUnit.IsMile) {
        x.Notify = false;
        // Goes through the CurrentSpeed setter, so the converted value is floored at 1.0, saved
        // and announced. A round trip returns about the starting value: 50 km/h → 31.07 mph →
        // 49.9999 km/h.
        x.CurrentSpeed = convertToMph(speed);
        x.Notify = true;
      } else {
        x.Notify = false;
        x.CurrentSpeed = convertToKmh(speed);
        x.Notify = true;
      }
    }
  }
}
