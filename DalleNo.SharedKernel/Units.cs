using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace DalleNo.SharedKernel
{
  /// <summary>
  /// Mixing step of the F# structural hash: -1640531527 + (x + ((h &lt;&lt; 6) + (h &gt;&gt; 2))), unchecked.
  /// </summary>
  internal static class Hash
  {
    internal static int Mix(int h, int x) => -1640531527 + (x + ((h << 6) + (h >> 2)));
  }

  /// <summary>
  /// Distance and travel-speed unit of a route: Kilometer (tag 0, "km/h") or Mile (tag 1, "mph").
  /// </summary>
  public sealed class SpeedUnit : IEquatable<SpeedUnit>, IStructuralEquatable, IComparable<SpeedUnit>, IComparable, IStructuralComparable
  {
    internal readonly int _tag;
    internal SpeedUnit(int tag) { _tag = tag; }
    public static SpeedUnit Kilometer { get; } = new SpeedUnit(0);
    public static SpeedUnit Mile { get; } = new SpeedUnit(1);
    public bool IsKilometer => _tag == 0;
    public bool IsMile => _tag == 1;
    public int Tag => _tag;
    /// <summary>Kilometres (or km/h) in one of this unit.</summary>
    internal double InKilometers => _tag == 1 ? 1.609344 : 1.0;
    public int CompareTo(SpeedUnit obj) => (object)obj == null ? 1 : _tag.CompareTo(obj._tag);
    public int CompareTo(object obj) => CompareTo((SpeedUnit)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((SpeedUnit)obj);
    public int GetHashCode(IEqualityComparer comp) => _tag;
    public override int GetHashCode() => _tag;
    public bool Equals(SpeedUnit obj) => (object)obj != null && _tag == obj._tag;
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as SpeedUnit);
    public override bool Equals(object obj) => Equals(obj as SpeedUnit);
    /// <summary>From(u.ToString()) gives u back; the widget stores the unit as this text.</summary>
    public override string ToString() => _tag == 1 ? "mph" : "km/h";
    /// <summary>Case-insensitive: "km/h" or "km", "mph" or "mi". Any other text throws MatchFailureException.</summary>
    public static SpeedUnit From(string str)
    {
      switch (str.ToUpperInvariant())
      {
        case "KM/H": case "KM": return Kilometer;
        case "MPH": case "MI": return Mile;
      }
      throw new MatchFailureException("SharedKernel.fs", 0, 0);
    }
  }

  /// <summary>
  /// Unit of wind speed: MeterPerSecond (tag 0, "m/s"), KilometerPerHour (1, "km/h"), MilePerHour (2, "mph").
  /// </summary>
  public sealed class WindSpeedUnit : IEquatable<WindSpeedUnit>, IStructuralEquatable, IComparable<WindSpeedUnit>, IComparable, IStructuralComparable
  {
    internal readonly int _tag;
    internal WindSpeedUnit(int tag) { _tag = tag; }
    public static WindSpeedUnit MeterPerSecond { get; } = new WindSpeedUnit(0);
    public static WindSpeedUnit KilometerPerHour { get; } = new WindSpeedUnit(1);
    public static WindSpeedUnit MilePerHour { get; } = new WindSpeedUnit(2);
    public bool IsMeterPerSecond => _tag == 0;
    public bool IsKilometerPerHour => _tag == 1;
    public bool IsMilePerHour => _tag == 2;
    public int Tag => _tag;
    /// <summary>Metres per second in one of this unit.</summary>
    internal double InMetersPerSecond => _tag == 1 ? 1.0 / 3.6 : _tag == 2 ? 0.44704 : 1.0;
    public int CompareTo(WindSpeedUnit obj) => (object)obj == null ? 1 : _tag.CompareTo(obj._tag);
    public int CompareTo(object obj) => CompareTo((WindSpeedUnit)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((WindSpeedUnit)obj);
    public int GetHashCode(IEqualityComparer comp) => _tag;
    public override int GetHashCode() => _tag;
    public bool Equals(WindSpeedUnit obj) => (object)obj != null && _tag == obj._tag;
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as WindSpeedUnit);
    public override bool Equals(object obj) => Equals(obj as WindSpeedUnit);
    public override string ToString() => _tag == 1 ? "km/h" : _tag == 2 ? "mph" : "m/s";
    /// <summary>Case-insensitive "m/s", "km/h" or "mph" (what ToString writes and the default settings hold).</summary>
    public static WindSpeedUnit From(string str)
    {
      switch (str.ToUpperInvariant())
      {
        case "M/S": return MeterPerSecond;
        case "KM/H": return KilometerPerHour;
        case "MPH": return MilePerHour;
      }
      throw new MatchFailureException("SharedKernel.fs", 0, 0);
    }
  }

  /// <summary>
  /// Single-case union Temperature of float * TemperatureUnit.
  /// </summary>
  public sealed class Temperature : IEquatable<Temperature>, IStructuralEquatable, IComparable<Temperature>, IComparable, IStructuralComparable
  {
    internal readonly double item1;
    internal readonly TemperatureUnit item2;
    internal Temperature(double item1, TemperatureUnit item2) { this.item1 = item1; this.item2 = item2; }
    public static Temperature NewTemperature(double item1, TemperatureUnit item2) => new Temperature(item1, item2);
    public double Item1 => item1;
    public TemperatureUnit Item2 => item2;
    public int Tag => 0;
    /// <summary>The value converted to unit: °F = °C × 9/5 + 32, K = °C + 273.15.</summary>
    public double GetValueIn(TemperatureUnit unit)
    {
      double celsius = item2.IsFahrenheit ? (item1 - 32.0) * 5.0 / 9.0 : item2.IsKelvin ? item1 - 273.15 : item1;
      return unit.IsFahrenheit ? celsius * 9.0 / 5.0 + 32.0 : unit.IsKelvin ? celsius + 273.15 : celsius;
    }
    public int CompareTo(Temperature obj)
    {
      if ((object)obj == null) return 1;
      int c = item1.CompareTo(obj.item1);
      return c != 0 ? c : item2.CompareTo(obj.item2);
    }
    public int CompareTo(object obj) => CompareTo((Temperature)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((Temperature)obj);
    public int GetHashCode(IEqualityComparer comp) => Hash.Mix(Hash.Mix(0, item2.GetHashCode(comp)), item1.GetHashCode());
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(Temperature obj) => (object)obj != null && item1.Equals(obj.item1) && item2.Equals(obj.item2);
    public bool Equals(object obj, IEqualityComparer comp) => obj is Temperature t && item1 == t.item1 && item2.Equals(t.item2);
    public override bool Equals(object obj) => Equals(obj as Temperature);
  }

  /// <summary>
  /// Single-case union Pressure of float: air pressure in hPa.
  /// </summary>
  public sealed class Pressure : IEquatable<Pressure>, IStructuralEquatable, IComparable<Pressure>, IComparable, IStructuralComparable
  {
    internal readonly double item;
    internal Pressure(double item) { this.item = item; }
    public static Pressure NewPressure(double item) => new Pressure(item);
    public double Item => item;
    public int Tag => 0;
    public int CompareTo(Pressure obj) => (object)obj == null ? 1 : item.CompareTo(obj.item);
    public int CompareTo(object obj) => CompareTo((Pressure)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((Pressure)obj);
    public int GetHashCode(IEqualityComparer comp) => item.GetHashCode();
    public override int GetHashCode() => item.GetHashCode();
    public bool Equals(Pressure obj) => (object)obj != null && item.Equals(obj.item);
    public bool Equals(object obj, IEqualityComparer comp) => obj is Pressure p && item == p.item;
    public override bool Equals(object obj) => Equals(obj as Pressure);
  }

  /// <summary>
  /// Single-case union WindSpeed of float * WindSpeedUnit.
  /// </summary>
  public sealed class WindSpeed : IEquatable<WindSpeed>, IStructuralEquatable, IComparable<WindSpeed>, IComparable, IStructuralComparable
  {
    internal readonly double item1;
    internal readonly WindSpeedUnit item2;
    internal WindSpeed(double item1, WindSpeedUnit item2) { this.item1 = item1; this.item2 = item2; }
    public static WindSpeed NewWindSpeed(double item1, WindSpeedUnit item2) => new WindSpeed(item1, item2);
    public double Item1 => item1;
    public WindSpeedUnit Item2 => item2;
    public int Tag => 0;
    /// <summary>The value in its own unit (bound in XAML).</summary>
    public double Value => item1;
    public double GetValue() => item1;
    public double GetValueIn(WindSpeedUnit unit) => item1 * (item2.InMetersPerSecond / unit.InMetersPerSecond);
    public int CompareTo(WindSpeed obj)
    {
      if ((object)obj == null) return 1;
      int c = item1.CompareTo(obj.item1);
      return c != 0 ? c : item2.CompareTo(obj.item2);
    }
    public int CompareTo(object obj) => CompareTo((WindSpeed)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((WindSpeed)obj);
    public int GetHashCode(IEqualityComparer comp) => Hash.Mix(Hash.Mix(0, item2.GetHashCode(comp)), item1.GetHashCode());
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(WindSpeed obj) => (object)obj != null && item1.Equals(obj.item1) && item2.Equals(obj.item2);
    public bool Equals(object obj, IEqualityComparer comp) => obj is WindSpeed w && item1 == w.item1 && item2.Equals(w.item2);
    public override bool Equals(object obj) => Equals(obj as WindSpeed);
  }

  /// <summary>
  /// Single-case union Distance of float * SpeedUnit: kilometres or miles travelled along a route.
  /// </summary>
  public sealed class Distance : IEquatable<Distance>, IStructuralEquatable, IComparable<Distance>, IComparable, IStructuralComparable
  {
    internal readonly double item1;
    internal readonly SpeedUnit item2;
    internal Distance(double item1, SpeedUnit item2) { this.item1 = item1; this.item2 = item2; }
    public static Distance NewDistance(double item1, SpeedUnit item2) => new Distance(item1, item2);
    public double Item1 => item1;
    public SpeedUnit Item2 => item2;
    public int Tag => 0;
    /// <summary>The value in its own unit (bound in XAML).</summary>
    public double Value => item1;
    public double GetValueIn(SpeedUnit unit) => item1 * (item2.InKilometers / unit.InKilometers);
    /// <summary>"km", or "m" for miles, as the meteogram's distance header shows them.</summary>
    public string GetDisplayUnit() => item2.IsMile ? "m" : "km";
    public int CompareTo(Distance obj)
    {
      if ((object)obj == null) return 1;
      int c = item1.CompareTo(obj.item1);
      return c != 0 ? c : item2.CompareTo(obj.item2);
    }
    public int CompareTo(object obj) => CompareTo((Distance)obj);
    public int CompareTo(object obj, IComparer comp) => CompareTo((Distance)obj);
    public int GetHashCode(IEqualityComparer comp) => Hash.Mix(Hash.Mix(0, item2.GetHashCode(comp)), item1.GetHashCode());
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(Distance obj) => (object)obj != null && item1.Equals(obj.item1) && item2.Equals(obj.item2);
    public bool Equals(object obj, IEqualityComparer comp) => obj is Distance d && item1 == d.item1 && item2.Equals(d.item2);
    public override bool Equals(object obj) => Equals(obj as Distance);
  }
}
