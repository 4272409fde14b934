using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace DalleNo.SharedKernel
{
  /// <summary>
  /// WGS-84 point in degrees.
  /// </summary>
  public sealed class Coordinate : IEquatable<Coordinate>, IStructuralEquatable
  {
    internal readonly double latitude;
    internal readonly double longitude;
    public Coordinate(double latitude, double longitude) { this.latitude = latitude; this.longitude = longitude; }
    public double Latitude => latitude;
    public double Longitude => longitude;
    public int GetHashCode(IEqualityComparer comp) => Hash.Mix(Hash.Mix(0, longitude.GetHashCode()), latitude.GetHashCode());
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(Coordinate obj) => (object)obj != null && latitude.Equals(obj.latitude) && longitude.Equals(obj.longitude);
    public bool Equals(object obj, IEqualityComparer comp) => obj is Coordinate c && latitude == c.latitude && longitude == c.longitude;
    public override bool Equals(object obj) => Equals(obj as Coordinate);
  }

  /// <summary>
  /// Astronomy of one forecast day: the local sunrise and sunset.
  /// </summary>
  public sealed class DayInformation : IEquatable<DayInformation>, IStructuralEquatable, IComparable<DayInformation>, IComparable, IStructuralComparable
  {
    internal readonly DateTime sunrise;
    internal readonly DateTime sunset;
    public DayInformation(DateTime sunrise, DateTime sunset) { this.sunrise = sunrise; this.sunset = sunset; }
    public DateTime Sunrise => sunrise;
    public DateTime Sunset => sunset;
    /// <summary>
    /// Day when the clock time of time lies from sunrise (inclusive) to sunset (exclusive), else
    /// Night. Only the times of day are compared, so the dates need not match.
    /// </summary>
    public TimeOfDay TimeOfDayAt(DateTime time) =>
      time.TimeOfDay >= sunrise.TimeOfDay && time.TimeOfDay < sunset.TimeOfDay ? TimeOfDay.Day : TimeOfDay.Night;
    public int CompareTo(DayInformation obj)
    {
      if ((object)obj == null) return 1;
      int c = sunrise.CompareTo(obj.sunrise);
      return c != 0 ? c : sunset.CompareTo(obj.sunset);
    }
    public int CompareTo(object obj) => CompareTo((DayInformation)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((DayInformation)obj);
    public int GetHashCode(IEqualityComparer comp) => Hash.Mix(Hash.Mix(0, sunset.GetHashCode()), sunrise.GetHashCode());
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(DayInformation obj) => (object)obj != null && sunrise == obj.sunrise && sunset == obj.sunset;
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as DayInformation);
    public override bool Equals(object obj) => Equals(obj as DayInformation);
  }

  /// <summary>
  /// Extra hourly detail shown in the details popups.
  /// </summary>
  public sealed class WeatherRecordDetails : IEquatable<WeatherRecordDetails>, IStructuralEquatable, IComparable<WeatherRecordDetails>, IComparable, IStructuralComparable
  {
    internal readonly Temperature feelsLike;
    internal readonly string weatherDescription;
    internal readonly int chanceOfRain;
    internal readonly double precipInMillimeters;
    internal readonly int cloudCover;
    internal readonly int chanceOfThunder;
    public WeatherRecordDetails(Temperature feelsLike, string weatherDescription, int chanceOfRain, double precipInMillimeters, int cloudCover, int chanceOfThunder)
    {
      this.feelsLike = feelsLike;
      this.weatherDescription = weatherDescription;
      this.chanceOfRain = chanceOfRain;
      this.precipInMillimeters = precipInMillimeters;
      this.cloudCover = cloudCover;
      this.chanceOfThunder = chanceOfThunder;
    }
    public Temperature FeelsLike => feelsLike;
    public string WeatherDescription => weatherDescription;
    /// <summary>Percent.</summary>
    public int ChanceOfRain => chanceOfRain;
    public double PrecipInMillimeters => precipInMillimeters;
    /// <summary>Percent.</summary>
    public int CloudCover => cloudCover;
    /// <summary>Percent.</summary>
    public int ChanceOfThunder => chanceOfThunder;
    public int CompareTo(WeatherRecordDetails obj)
    {
      if ((object)obj == null) return 1;
      int c = feelsLike.CompareTo(obj.feelsLike);
      if (c == 0) c = string.CompareOrdinal(weatherDescription, obj.weatherDescription);
      if (c == 0) c = chanceOfRain.CompareTo(obj.chanceOfRain);
      if (c == 0) c = precipInMillimeters.CompareTo(obj.precipInMillimeters);
      if (c == 0) c = cloudCover.CompareTo(obj.cloudCover);
      return c != 0 ? c : chanceOfThunder.CompareTo(obj.chanceOfThunder);
    }
    public int CompareTo(object obj) => CompareTo((WeatherRecordDetails)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((WeatherRecordDetails)obj);
    public int GetHashCode(IEqualityComparer comp)
    {
      int h = Hash.Mix(0, chanceOfThunder);
      h = Hash.Mix(h, cloudCover);
      h = Hash.Mix(h, precipInMillimeters.GetHashCode());
      h = Hash.Mix(h, chanceOfRain);
      h = Hash.Mix(h, weatherDescription == null ? 0 : weatherDescription.GetHashCode());
      return Hash.Mix(h, feelsLike == null ? 0 : feelsLike.GetHashCode(comp));
    }
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(WeatherRecordDetails obj) =>
      (object)obj != null && Equals(feelsLike, obj.feelsLike) && string.Equals(weatherDescription, obj.weatherDescription) && chanceOfRain == obj.chanceOfRain
      && precipInMillimeters.Equals(obj.precipInMillimeters) && cloudCover == obj.cloudCover && chanceOfThunder == obj.chanceOfThunder;
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as WeatherRecordDetails);
    public override bool Equals(object obj) => Equals(obj as WeatherRecordDetails);
  }

  /// <summary>
  /// Platform-neutral colour (struct record): alpha, red, green, blue and the matching HSL
  /// components, each from 0 to 1.
  /// </summary>
  public struct Color : IEquatable<Color>, IStructuralEquatable, IComparable<Color>, IComparable, IStructuralComparable
  {
    public Color(double a, double r, double g, double b, double luminosity, double saturation, double hue)
    {
      this.a = a; this.r = r; this.g = g; this.b = b;
      this.luminosity = luminosity; this.saturation = saturation; this.hue = hue;
    }
    public double a { get; }
    public double r { get; }
    public double g { get; }
    public double b { get; }
    public double luminosity { get; }
    public double saturation { get; }
    public double hue { get; }
    public double A => a;
    public double R => r;
    public double G => g;
    public double B => b;
    public double Luminosity => luminosity;
    public double Saturation => saturation;
    public double Hue => hue;

    /// <summary>
    /// Builds a colour from components on a 0 to 255 scale (each clamped to it) and works out hue,
    /// saturation and luminosity.
    /// </summary>
    public static Color FromRgba(double r, double g, double b, double a)
    {
      r = Math.Clamp(r / 255.0, 0.0, 1.0); g = Math.Clamp(g / 255.0, 0.0, 1.0);
      b = Math.Clamp(b / 255.0, 0.0, 1.0); a = Math.Clamp(a / 255.0, 0.0, 1.0);
      double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), delta = max - min;
      double l = (max + min) / 2.0, s = 0.0, h = 0.0;
      if (delta > 0.0)
      {
        s = l <= 0.5 ? delta / (max + min) : delta / (2.0 - max - min);
        h = max == r ? (g - b) / delta : max == g ? 2.0 + (b - r) / delta : 4.0 + (r - g) / delta;
        h /= 6.0;
        if (h < 0.0) h += 1.0;
      }
      return new Color(a, r, g, b, l, s, h);
    }

    public int CompareTo(Color obj)
    {
      int c = a.CompareTo(obj.a);
      if (c == 0) c = r.CompareTo(obj.r);
      if (c == 0) c = g.CompareTo(obj.g);
      if (c == 0) c = b.CompareTo(obj.b);
      if (c == 0) c = luminosity.CompareTo(obj.luminosity);
      if (c == 0) c = saturation.CompareTo(obj.saturation);
      return c != 0 ? c : hue.CompareTo(obj.hue);
    }
    public int CompareTo(object obj) => CompareTo((Color)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((Color)obj);
    public int GetHashCode(IEqualityComparer comp)
    {
      int h = Hash.Mix(0, hue.GetHashCode());
      h = Hash.Mix(h, saturation.GetHashCode());
      h = Hash.Mix(h, luminosity.GetHashCode());
      h = Hash.Mix(h, b.GetHashCode());
      h = Hash.Mix(h, g.GetHashCode());
      h = Hash.Mix(h, r.GetHashCode());
      return Hash.Mix(h, a.GetHashCode());
    }
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(Color obj) =>
      a.Equals(obj.a) && r.Equals(obj.r) && g.Equals(obj.g) && b.Equals(obj.b)
      && luminosity.Equals(obj.luminosity) && saturation.Equals(obj.saturation) && hue.Equals(obj.hue);
    public bool Equals(object obj, IEqualityComparer comp) => obj is Color c && Equals(c);
    public override bool Equals(object obj) => obj is Color c && Equals(c);
  }

  /// <summary>
  /// A saved route: its points and the travel speed chosen for it.
  /// </summary>
  public sealed class RoadTrack : IEquatable<RoadTrack>, IStructuralEquatable
  {
    internal readonly DateTime _creationDate;
    internal readonly string _name;
    internal readonly IEnumerable<Coordinate> points;
    internal readonly int speed;
    public RoadTrack(DateTime creationDate, string name, IEnumerable<Coordinate> points, int speed)
    {
      _creationDate = creationDate; _name = name; this.points = points; this.speed = speed;
    }
    public DateTime creationDate => _creationDate;
    public string name => _name;
    public IEnumerable<Coordinate> Points => points;
    public int Speed => speed;
    public int GetHashCode(IEqualityComparer comp)
    {
      int h = Hash.Mix(0, speed);
      h = Hash.Mix(h, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, points));
      h = Hash.Mix(h, _name == null ? 0 : _name.GetHashCode());
      return Hash.Mix(h, _creationDate.GetHashCode());
    }
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>Points compare as F# does: element by element for arrays, by reference for other sequences.</summary>
    public bool Equals(object obj, IEqualityComparer comp) =>
      obj is RoadTrack t && _creationDate == t._creationDate && string.Equals(_name, t._name)
      && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, points, t.points) && speed == t.speed;
    public bool Equals(RoadTrack obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    public override bool Equals(object obj) => Equals(obj as RoadTrack);
  }

  /// <summary>
  /// A saved single-place forecast.
  /// </summary>
  public sealed class PointTrack : IEquatable<PointTrack>, IStructuralEquatable
  {
    internal readonly DateTime _creationDate;
    internal readonly string _name;
    internal readonly Coordinate position;
    public PointTrack(DateTime creationDate, string name, Coordinate position)
    {
      _creationDate = creationDate; _name = name; this.position = position;
    }
    public DateTime creationDate => _creationDate;
    public string name => _name;
    public Coordinate Position => position;
    public int GetHashCode(IEqualityComparer comp)
    {
      int h = Hash.Mix(0, position == null ? 0 : position.GetHashCode(comp));
      h = Hash.Mix(h, _name == null ? 0 : _name.GetHashCode());
      return Hash.Mix(h, _creationDate.GetHashCode());
    }
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(object obj, IEqualityComparer comp) =>
      obj is PointTrack t && _creationDate == t._creationDate && string.Equals(_name, t._name) && Equals(position, t.position);
    public bool Equals(PointTrack obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    public override bool Equals(object obj) => Equals(obj as PointTrack);
  }

  /// <summary>
  /// Element of the saved-tracks list: RoadTrack of RoadTrack (tag 0) | PointTrack of PointTrack (tag 1).
  /// </summary>
  public abstract class Track : IEquatable<Track>, IStructuralEquatable
  {
    internal Track() { }
    public static Track NewRoadTrack(global::DalleNo.SharedKernel.RoadTrack item) => new RoadTrack(item);
    public static Track NewPointTrack(global::DalleNo.SharedKernel.PointTrack item) => new PointTrack(item);
    public bool IsRoadTrack => this is RoadTrack;
    public bool IsPointTrack => this is PointTrack;
    public int Tag => this is PointTrack ? 1 : 0;
    internal object CaseItem => this is RoadTrack r ? (object)r.Item : ((PointTrack)this).Item;
    public int GetHashCode(IEqualityComparer comp) => Hash.Mix(Tag, ((IStructuralEquatable)CaseItem).GetHashCode(comp));
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(object obj, IEqualityComparer comp) => obj is Track t && t.Tag == Tag && ((IStructuralEquatable)CaseItem).Equals(t.CaseItem, comp);
    public bool Equals(Track obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
    public override bool Equals(object obj) => Equals(obj as Track);

    public class RoadTrack : Track
    {
      internal readonly global::DalleNo.SharedKernel.RoadTrack item;
      internal RoadTrack(global::DalleNo.SharedKernel.RoadTrack item) { this.item = item; }
      public global::DalleNo.SharedKernel.RoadTrack Item => item;
    }

    public class PointTrack : Track
    {
      internal readonly global::DalleNo.SharedKernel.PointTrack item;
      internal PointTrack(global::DalleNo.SharedKernel.PointTrack item) { this.item = item; }
      public global::DalleNo.SharedKernel.PointTrack Item => item;
    }
  }

  /// <summary>
  /// Travel mode of the route slider: Step 0, Bike 1, Car 2, Plane 3.
  /// </summary>
  public sealed class TrackMode : IEquatable<TrackMode>, IStructuralEquatable
  {
    internal readonly int _tag;
    internal TrackMode(int tag) { _tag = tag; }
    public static TrackMode Step { get; } = new TrackMode(0);
    public static TrackMode Bike { get; } = new TrackMode(1);
    public static TrackMode Car { get; } = new TrackMode(2);
    public static TrackMode Plane { get; } = new TrackMode(3);
    public bool IsStep => _tag == 0;
    public bool IsBike => _tag == 1;
    public bool IsCar => _tag == 2;
    public bool IsPlane => _tag == 3;
    public int Tag => _tag;
    public int GetHashCode(IEqualityComparer comp) => _tag;
    public override int GetHashCode() => _tag;
    public bool Equals(TrackMode obj) => (object)obj != null && _tag == obj._tag;
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as TrackMode);
    public override bool Equals(object obj) => Equals(obj as TrackMode);
    /// <summary>The case name, as F# prints it: "Step", "Bike", "Car" or "Plane".</summary>
    public override string ToString() => _tag == 0 ? "Step" : _tag == 1 ? "Bike" : _tag == 3 ? "Plane" : "Car";
  }

  /// <summary>
  /// Default unit labels of a language, read with SpeedUnit.From, TemperatureUnit.From and WindSpeedUnit.From.
  /// </summary>
  public sealed class DefaultSettings
  {
    internal readonly string speed;
    internal readonly string temperature;
    internal readonly string wind;
    public DefaultSettings(string speed, string temperature, string wind) { this.speed = speed; this.temperature = temperature; this.wind = wind; }
    public string Speed => speed;
    public string Temperature => temperature;
    public string Wind => wind;
  }

  /// <summary>
  /// Success of 'T | Failure of 'E.
  /// </summary>
  public abstract class Result<T, E>
  {
    internal Result() { }
    public static Result<T, E> NewSuccess(T item) => new Success(item);
    public static Result<T, E> NewFailure(E item) => new Failure(item);
    public bool IsSuccess => this is Success;
    public bool IsFailure => this is Failure;
    public int Tag => this is Failure ? 1 : 0;

    public class Success : Result<T, E>
    {
      internal readonly T item;
      internal Success(T item) { this.item = item; }
      public T Item => item;
    }

    public class Failure : Result<T, E>
    {
      internal readonly E item;
      internal Failure(E item) { this.item = item; }
      public E Item => item;
    }
  }
}
