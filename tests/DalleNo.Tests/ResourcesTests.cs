using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using DalleNo.Resources.Resources;
using DalleNo.ViewModel;
using Xunit;

public class ResourcesTests
{
    // Every key that 001, 007 and 009 look up (GetString, getResource, askForName, {i18n:Translate}).
    static readonly string[] Keys = ("AddTrackWidgetDialogHeaderText AddWidget Celsius ChooseSubscription ComputeForecast Date DeleteTrack Distance " +
        "EditSavedTrackNameCommandHeaderText EditTrackNameSuccessText EnterCityName EnterMeteogramNameHeader Expect Fahrenheit FeelsLikeText " +
        "FingerOnMap FingerOnMapTrack HereYouAreLabel Information Kelvin Language LocationBody LocationHeader MeteogramFailedBody " +
        "MeteogramFailedHeader MeteogramInformation MeteogramLoadErrorBodyText MeteogramLoadErrorHeaderText NameLabel NoInternetConnectionBody " +
        "NoInternetConnectionHeader NoMeteogramForWidgetSelectedText Pressure PrivacyPolicy RefreshMeteogram RestoreProducts RestoringTransactions " +
        "ReverseMeteogram SavedTracks SaveMeteogram SaveTrackMeteogramDialogHeaderText Search SearchLabel SelectTrackMode SelectTrackModeLabel " +
        "SelectVehicleType Settings ShareMeteogram ShowForecastLabel ShowInstruction SpeedUnit Subscribe SubscriptionErrorBodyText " +
        "SubscriptionErrorHeaderText SubscriptionLegalInfo SubscriptionSuccessBodyText SubscriptionSuccessHeaderText TemperatureUnit TooLongBody " +
        "TooLongHeader TooShortBody TooShortHeader TrackCreationDate TrackSavedBodyText UserLocation Weather WidgetAddedSuccessText Wind WindSpeedUnitText").Split(' ');

    // The language's own table must hold each key (no silent fall back to English), and the
    // TrackCreationDate binding StringFormat must format a date.
    [Theory]
    [InlineData("")]
    [InlineData("pl")]
    [InlineData("de")]
    [InlineData("es")]
    public void EveryKeyResolvesInEachLanguage(string name)
    {
        var culture = CultureInfo.GetCultureInfo(name);
        var set = new ResourceManager(typeof(DalleNoResources)).GetResourceSet(culture, true, false);
        Assert.All(Keys, k => Assert.False(string.IsNullOrEmpty(set.GetString(k)), k));
        Assert.Contains(DateTime.Today.ToString("d", culture), string.Format(culture, set.GetString("TrackCreationDate"), DateTime.Today));
    }

    [Fact]
    public void LocationOnCultureProviderFindsNamedCountryAndFallsBackToUS()
    {
        LocationOnCultureProvider.getResourceStreamFunc = resourceName => AppDomain.CurrentDomain.GetAssemblies()
            .First(asm => asm.GetName().Name.Contains("ViewModel")).GetManifestResourceStream(resourceName);
        var pl = LocationOnCultureProvider.getLocation("PL");
        Assert.InRange(pl.Latitude, 49.0, 55.0);
        Assert.InRange(pl.Longitude, 14.1, 24.2);
        var us = LocationOnCultureProvider.getLocation("US");
        var unknown = LocationOnCultureProvider.getLocation("XX");
        Assert.Equal((us.Latitude, us.Longitude), (unknown.Latitude, unknown.Longitude));
    }
}
