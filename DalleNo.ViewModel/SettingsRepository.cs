using System;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using XLabs.Ioc;
using Kernel = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The kernel's SettingsRepository applied to the app's settings store (Resolver's ISettings) and,
    /// where it needs one, its ILocalize.
    /// </summary>
    public static class SettingsRepository
    {
        public static ISettings settings => Resolver.Resolve<ISettings>();

        public static FSharpFunc<double, Unit> saveSpeed { get; } = FuncConvert.FromAction<double>(speed => Kernel.saveSpeed(settings, speed));
        public static FSharpFunc<TrackMode, Unit> saveTrackMode { get; } = FuncConvert.FromAction<TrackMode>(mode => Kernel.saveTrackMode(settings, mode));
        public static FSharpFunc<TemperatureUnit, Unit> saveTemperatureUnit { get; } = FuncConvert.FromAction<TemperatureUnit>(unit => Kernel.saveTemperatureUnit(settings, unit));
        public static FSharpFunc<SpeedUnit, Unit> saveSpeedUnit { get; } = FuncConvert.FromAction<SpeedUnit>(unit => Kernel.saveSpeedUnit(settings, unit));
        public static FSharpFunc<WindSpeedUnit, Unit> saveWindSpeedUnit { get; } = FuncConvert.FromAction<WindSpeedUnit>(unit => Kernel.saveWindSpeedUnit(settings, unit));
        public static FSharpFunc<Language, Unit> saveLanguage { get; } = FuncConvert.FromAction<Language>(language => Kernel.saveLanguage(settings, language));
        public static FSharpFunc<Language, DefaultSettings> defaultSettingsFor { get; } = FuncConvert.FromFunc<Language, DefaultSettings>(Kernel.defaultSettingsFor);
        public static FSharpFunc<Language, Unit> setAppLanguage { get; } = FuncConvert.FromAction<Language>(language => Kernel.setAppLanguage(Resolver.Resolve<ILocalize>(), language));
        public static FSharpFunc<DefaultSettings, SpeedUnit> getSpeedUnit { get; } = FuncConvert.FromFunc<DefaultSettings, SpeedUnit>(defaults => Kernel.getSpeedUnit(settings, defaults));
        public static FSharpFunc<DefaultSettings, TemperatureUnit> getTemperatureUnit { get; } = FuncConvert.FromFunc<DefaultSettings, TemperatureUnit>(defaults => Kernel.getTemperatureUnit(settings, defaults));

        /// <summary>Called both as getLanguage(defaultName) and getLanguage.Invoke(defaultName).</summary>
        public static Func<string, Language> getLanguage { get; } = defaultLanguage => Kernel.getLanguage(settings, defaultLanguage);

        /// <summary>Called both as savePremium(flag) and savePremium.Invoke(flag).</summary>
        public static Action<string> savePremium { get; } = premium => Kernel.savePremium(settings, premium);

        public static FSharpOption<bool> getPremium() => Kernel.getPremium(settings);

        public static string getName() => Kernel.getName(settings, Resolver.Resolve<ILocalize>());
    }
}
