using System;
using System.Collections.Generic;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.SharedKernel.Generic.Settings;
using Microsoft.FSharp.Core;
using Xunit;

namespace DalleNo.Tests
{
  public class SharedKernelTests
  {
    static readonly Language[] Languages = { Language.EnglishUK, Language.EnglishUSA, Language.Polish, Language.Spanish, Language.Deutsch };

    [Fact]
    public void UnitsConvert()
    {
      Assert.Equal(212.0, Temperature.NewTemperature(100, TemperatureUnit.Celsius).GetValueIn(TemperatureUnit.Fahrenheit), 9);
      Assert.Equal(273.15, Temperature.NewTemperature(32, TemperatureUnit.Fahrenheit).GetValueIn(TemperatureUnit.Kelvin), 9);
      Assert.Equal(10.0, WindSpeed.NewWindSpeed(36, WindSpeedUnit.KilometerPerHour).GetValueIn(WindSpeedUnit.MeterPerSecond), 9);
      Assert.Equal(22.369, WindSpeed.NewWindSpeed(10, WindSpeedUnit.MeterPerSecond).GetValueIn(WindSpeedUnit.MilePerHour), 3);
      Assert.Equal(16.09344, Distance.NewDistance(10, SpeedUnit.Mile).GetValueIn(SpeedUnit.Kilometer), 9);
      // In its own unit a value stays whole, as the widget truncates it: 41 mi is 41, not 40.99999.
      Assert.Equal(41, (int)Distance.NewDistance(41, SpeedUnit.Mile).GetValueIn(SpeedUnit.Mile));
      // The colour gradient rebuilds colours from 0..255 components; HSL must match the constants of Formatting.getTemperatureColor.
      var c = Color.FromRgba(0.4117647111 * 255, 0.7058823705 * 255, 0.8235294223 * 255, 255);
      Assert.Equal(new[] { 1.0, 0.6176470518, 0.538461566, 0.5476190448 }, new[] { c.A, c.Luminosity, c.Saturation, c.Hue }, new Close());
    }

    class Close : IEqualityComparer<double>
    {
      public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-6;
      public int GetHashCode(double x) => 0;
    }

    [Fact]
    public void UnitsReadBackTheirTextAndEveryDefaultLabel()
    {
      foreach (var u in new[] { SpeedUnit.Kilometer, SpeedUnit.Mile }) Assert.Equal(u, SpeedUnit.From(u.ToString()));
      foreach (var u in new[] { WindSpeedUnit.MeterPerSecond, WindSpeedUnit.KilometerPerHour, WindSpeedUnit.MilePerHour }) Assert.Equal(u, WindSpeedUnit.From(u.ToString()));
      foreach (var u in new[] { TemperatureUnit.Celsius, TemperatureUnit.Fahrenheit, TemperatureUnit.Kelvin }) Assert.Equal(u, TemperatureUnit.From(u.ToString()));
      foreach (var l in Languages)
      {
        var d = SettingsRepository.defaultSettingsFor(l);
        SpeedUnit.From(d.Speed); TemperatureUnit.From(d.Temperature); WindSpeedUnit.From(d.Wind);
      }
      Assert.True(SpeedUnit.From("KM/H").IsKilometer);
      Assert.Throws<MatchFailureException>(() => WindSpeedUnit.From("knots"));
    }

    [Fact]
    public void RoadPathsAndTracksAreEqualByValue()
    {
      Func<Tuple<Coordinate, DateTime, double>[]> points = () => new[] { Tuple.Create(new Coordinate(52.2, 21.0), new DateTime(2024, 5, 1, 12, 0, 0), 0.0) };
      RoadPath a = RoadPath.NewPath(points(), SpeedUnit.Kilometer), b = RoadPath.NewPath(points(), SpeedUnit.Kilometer);
      Assert.True(a.Equals(b, LanguagePrimitives.GenericEqualityComparer));
      Assert.Equal(a.GetHashCode(), b.GetHashCode());
      Assert.False(a.Equals(RoadPath.NewPath(points(), SpeedUnit.Mile)));
      Assert.False(RoadPath.TooShort.Equals(RoadPath.TooLong));

      Func<Track> road = () => Track.NewRoadTrack(new RoadTrack(new DateTime(2024, 5, 1), "Home", new[] { new Coordinate(1, 2), new Coordinate(3, 4) }, 50));
      Assert.True(road().Equals(road()));
      Assert.True(((Track.RoadTrack)road()).Item.Equals(((Track.RoadTrack)road()).Item, LanguagePrimitives.GenericEqualityComparer));
      Assert.False(road().Equals(Track.NewPointTrack(new PointTrack(new DateTime(2024, 5, 1), "Home", new Coordinate(1, 2)))));
    }

    [Fact]
    public void DayInformationTellsDayFromNight()
    {
      var day = new DayInformation(new DateTime(2024, 5, 1, 5, 10, 0), new DateTime(2024, 5, 1, 20, 15, 0));
      Assert.True(day.TimeOfDayAt(new DateTime(2024, 5, 1, 12, 0, 0)).IsDay);
      Assert.True(day.TimeOfDayAt(new DateTime(2024, 5, 1, 21, 0, 0)).IsNight);
      Assert.True(day.TimeOfDayAt(new DateTime(2024, 5, 1, 3, 0, 0)).IsNight);
    }

    [Fact]
    public void SettingsFallBackToDefaultsAndKeepWhatIsSaved()
    {
      var s = new MemorySettings();
      var localize = Calls.Of<ILocalize>(out var calls, ("GetString", (Func<object[], object>)(a => "<" + a[0] + ">")));
      var uk = SettingsRepository.defaultSettingsFor(Language.EnglishUK);
      Assert.True(SettingsRepository.getSpeedUnit(s, uk).IsMile);
      Assert.True(SettingsRepository.getTemperatureUnit(s, SettingsRepository.defaultSettingsFor(Language.EnglishUSA)).IsFahrenheit);
      Assert.True(SettingsRepository.getTrackMode(s).IsCar);
      Assert.Null(SettingsRepository.getPremium(s));
      Assert.Equal("<NameLabel>", SettingsRepository.getName(s, localize));
      // The language resolved from the device default is saved, so the widget's "" default finds it.
      Assert.Equal(Language.Deutsch, SettingsRepository.getLanguage(s, "Deutsch"));
      Assert.Equal(Language.Deutsch, SettingsRepository.getLanguage(s, ""));
      Assert.Equal(Language.EnglishUK, SettingsRepository.getLanguage(new MemorySettings(), "French"));

      SettingsRepository.saveSpeedUnit(s, SpeedUnit.Kilometer);
      SettingsRepository.saveTemperatureUnit(s, TemperatureUnit.Kelvin);
      SettingsRepository.saveWindSpeedUnit(s, WindSpeedUnit.MeterPerSecond);
      SettingsRepository.saveSpeed(s, 12.5);
      SettingsRepository.saveTrackMode(s, TrackMode.Plane);
      SettingsRepository.saveLanguage(s, Language.Polish);
      SettingsRepository.savePremium(s, true.ToString());
      s.SaveStringValue("Name", "Ann");
      Assert.True(SettingsRepository.getSpeedUnit(s, uk).IsKilometer);
      Assert.True(SettingsRepository.getTemperatureUnit(s, uk).IsKelvin);
      Assert.True(SettingsRepository.getWindSpeedUnit(s, uk).IsMeterPerSecond);
      Assert.Equal(12.5, SettingsRepository.getSpeed(s));
      Assert.True(SettingsRepository.getTrackMode(s).IsPlane);
      Assert.Equal(Language.Polish, SettingsRepository.getLanguage(s, "English (USA)"));
      Assert.True(SettingsRepository.getPremium(s).Value);
      Assert.Equal("Ann", SettingsRepository.getName(s, localize));
      SettingsRepository.setAppLanguage(localize, Language.Polish);
      Assert.Equal("pl", calls.Last("SetLocale")[0]);
    }
  }
}
