using System.Collections.Generic;
using System.Globalization;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using TinyIoC;
using XLabs.Ioc;
using XLabs.Ioc.TinyIOC;
using Xunit;
using Kernel = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;

namespace DalleNo.Tests
{
  // Resolver is process-wide: the classes that register services run one at a time.
  [Collection("Resolver")]
  public class ViewModelSettingsTests
  {
    class MemorySettings : ISettings
    {
      readonly Dictionary<string, string> values = new Dictionary<string, string>();
      public string GetStringValue(string key) => values.TryGetValue(key, out var v) ? v : "";
      public void SaveStringValue(string key, string value) => values[key] = value;
    }

    class RecordingLocalize : ILocalize
    {
      public string Locale;
      public string GetString(string key) => key;
      public CultureInfo GetCurrentCultureInfo() => CultureInfo.InvariantCulture;
      public CultureInfo GetDeviceCultureInfo() => CultureInfo.InvariantCulture;
      public string GetTwoLetterISORegionName() => "PL";
      public void SetLocale(string country) => Locale = country;
    }

    // As MainActivity.SetIoC does: register the services in TinyIoC and hand it to Resolver.
    static MemorySettings Register(ILocalize localize)
    {
      var settings = new MemorySettings();
      TinyIoCContainer.Current.Register<ISettings>(settings);
      TinyIoCContainer.Current.Register<ILocalize>(localize);
      Resolver.SetResolver(new TinyResolver(TinyIoCContainer.Current));
      return settings;
    }

    [Fact]
    public void ViewModelSettingsAreStoredInTheRegisteredSettings()
    {
      var localize = new RecordingLocalize();
      var store = Register(localize);
      SettingsRepository.saveLanguage.Invoke(Language.Spanish);
      SettingsRepository.saveSpeedUnit.Invoke(SpeedUnit.Mile);
      SettingsRepository.saveTemperatureUnit.Invoke(TemperatureUnit.Kelvin);
      SettingsRepository.saveWindSpeedUnit.Invoke(WindSpeedUnit.MeterPerSecond);
      SettingsRepository.saveSpeed.Invoke(42.5);
      SettingsRepository.saveTrackMode.Invoke(TrackMode.Bike);
      SettingsRepository.settings.SaveStringValue("Name", "Ann");
      Assert.Null(SettingsRepository.getPremium());
      SettingsRepository.savePremium(true.ToString());

      var defaults = SettingsRepository.defaultSettingsFor.Invoke(SettingsRepository.getLanguage(""));
      Assert.Equal(Language.Spanish, SettingsRepository.getLanguage.Invoke(""));
      Assert.True(SettingsRepository.getSpeedUnit.Invoke(defaults).IsMile);
      Assert.True(SettingsRepository.getTemperatureUnit.Invoke(defaults).IsKelvin);
      Assert.True(Kernel.getWindSpeedUnit(store, defaults).IsMeterPerSecond);
      Assert.Equal(42.5, Kernel.getSpeed(store));
      Assert.True(Kernel.getTrackMode(store).IsBike);
      Assert.Equal("Ann", SettingsRepository.getName());
      Assert.True(SettingsRepository.getPremium().Value);
      SettingsRepository.savePremium.Invoke("false");
      Assert.False(SettingsRepository.getPremium().Value);
      SettingsRepository.setAppLanguage.Invoke(Language.Deutsch);
      Assert.Equal("de", localize.Locale);
    }

    [Fact]
    public void MapCameraIsKeptBetweenRuns()
    {
      Register(new RecordingLocalize());
      var culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("de-DE");
      try
      {
        Assert.Null(MapSettingsRepository.getMapSettings(Resolver.Resolve<ISettings>()));
        MapSettingsRepository.saveMapSettings(new MapSettingsRepository.MapSettings(52.2297, 21.0122, 7.5f), Resolver.Resolve<ISettings>());
        var saved = MapSettingsRepository.getMapSettings(Resolver.Resolve<ISettings>()).Value;
        Assert.Equal((52.2297, 21.0122, 7.5), (saved.Latitude, saved.Longitude, saved.Zoom));
        Assert.False(MapSettingsRepository.areMapSettings_iOS(Resolver.Resolve<ISettings>()));
      }
      finally { CultureInfo.CurrentCulture = culture; }
    }
  }
}
