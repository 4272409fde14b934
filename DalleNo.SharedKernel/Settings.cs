using System;
using System.Globalization;
using Microsoft.FSharp.Core;

namespace DalleNo.SharedKernel.Generic
{
  /// <summary>
  /// String key/value store of the platform. A key never saved reads as "".
  /// </summary>
  public interface ISettings
  {
    string GetStringValue(string key);
    void SaveStringValue(string key, string value);
  }

  /// <summary>
  /// Localised strings and the app culture of the platform.
  /// </summary>
  public interface ILocalize
  {
    string GetString(string key);
    CultureInfo GetCurrentCultureInfo();
    CultureInfo GetDeviceCultureInfo();
    string GetTwoLetterISORegionName();
    /// <summary>country is one of "en-us", "en-gb", "pl", "de", "es".</summary>
    void SetLocale(string country);
  }
}

namespace DalleNo.SharedKernel.Generic.Settings
{
  /// <summary>
  /// The user's settings, each kept as text under its own key: language by display name, units by
  /// their ToString, speed as an invariant number, track mode by case name, premium as "true"/"false".
  /// </summary>
  public static class SettingsRepository
  {
    /// <summary>
    /// The saved language; when none is saved, Language.From(defaultLanguage) (English (UK) if
    /// that name is unknown), which is then saved so that the widget finds it too.
    /// </summary>
    public static Language getLanguage(ISettings settings, string defaultLanguage)
    {
      string saved = settings.GetStringValue("Language");
      if (!string.IsNullOrEmpty(saved)) return Language.From(saved);
      Language language;
      try { language = Language.From(defaultLanguage ?? ""); }
      catch (MatchFailureException) { language = Language.EnglishUK; }
      saveLanguage(settings, language);
      return language;
    }

    public static void saveLanguage(ISettings settings, Language language) => settings.SaveStringValue("Language", language.ToString());

    public static void setAppLanguage(ILocalize localize, Language language)
    {
      localize.SetLocale(language.IsEnglishUSA ? "en-us" : language.IsPolish ? "pl" : language.IsSpanish ? "es" : language.IsDeutsch ? "de" : "en-gb");
    }

    /// <summary>
    /// Units customary for the language: mph in the UK and USA, Fahrenheit in the USA, km/h and
    /// Celsius elsewhere.
    /// </summary>
    public static DefaultSettings defaultSettingsFor(Language language)
    {
      if (language.IsEnglishUSA) return new DefaultSettings("MPH", "FAHRENHEIT (F)", "MPH");
      if (language.IsEnglishUK) return new DefaultSettings("MPH", "CELSIUS (C)", "MPH");
      if (language.IsPolish) return new DefaultSettings("KM/H", "CELSJUSZ (C)", "KM/H");
      if (language.IsDeutsch) return new DefaultSettings("KM/H", "GRAD CELSIUS (C)", "KM/H");
      return new DefaultSettings("KM/H", "CELSIUS (C)", "KM/H");
    }

    internal static string savedOr(ISettings settings, string key, string fallback)
    {
      string saved = settings.GetStringValue(key);
      return string.IsNullOrEmpty(saved) ? fallback : saved;
    }

    public static SpeedUnit getSpeedUnit(ISettings settings, DefaultSettings defaults) => SpeedUnit.From(savedOr(settings, "SpeedUnit", defaults.Speed));
    public static void saveSpeedUnit(ISettings settings, SpeedUnit unit) => settings.SaveStringValue("SpeedUnit", unit.ToString());

    public static TemperatureUnit getTemperatureUnit(ISettings settings, DefaultSettings defaults) => TemperatureUnit.From(savedOr(settings, "TemperatureUnit", defaults.Temperature));
    public static void saveTemperatureUnit(ISettings settings, TemperatureUnit unit) => settings.SaveStringValue("TemperatureUnit", unit.ToString());

    public static WindSpeedUnit getWindSpeedUnit(ISettings settings, DefaultSettings defaults) => WindSpeedUnit.From(savedOr(settings, "WindSpeedUnit", defaults.Wind));
    public static void saveWindSpeedUnit(ISettings settings, WindSpeedUnit unit) => settings.SaveStringValue("WindSpeedUnit", unit.ToString());

    /// <summary>The saved route speed, 5 when none is saved.</summary>
    public static double getSpeed(ISettings settings) => double.Parse(savedOr(settings, "Speed", "5"), CultureInfo.InvariantCulture);
    public static void saveSpeed(ISettings settings, double speed) => settings.SaveStringValue("Speed", speed.ToString(CultureInfo.InvariantCulture));

    /// <summary>The saved travel mode, Car when none is saved.</summary>
    public static TrackMode getTrackMode(ISettings settings)
    {
      switch (settings.GetStringValue("TrackMode"))
      {
        case "Step": return TrackMode.Step;
        case "Bike": return TrackMode.Bike;
        case "Plane": return TrackMode.Plane;
        default: return TrackMode.Car;
      }
    }
    public static void saveTrackMode(ISettings settings, TrackMode mode) => settings.SaveStringValue("TrackMode", mode.ToString());

    /// <summary>The saved user name (key "Name", written by AppState), else the localised word for "Name".</summary>
    public static string getName(ISettings settings, ILocalize localize)
    {
      string saved = settings.GetStringValue("Name");
      return string.IsNullOrEmpty(saved) ? localize.GetString("NameLabel") : saved;
    }

    /// <summary>None when never saved, else the saved flag ("true"/"True"/"false"/"False").</summary>
    public static FSharpOption<bool> getPremium(ISettings settings)
    {
      string saved = settings.GetStringValue("Premium");
      return string.IsNullOrEmpty(saved) ? FSharpOption<bool>.None : FSharpOption<bool>.Some(bool.Parse(saved));
    }
    public static void savePremium(ISettings settings, string premium) => settings.SaveStringValue("Premium", premium);
  }
}

namespace DalleNo.SharedKernel.Forecast
{
  /// <summary>
  /// Holds the namespace that the view model's ShowForecastDialog imports; nothing in it is used.
  /// </summary>
  internal static class ForecastNamespace { }
}
