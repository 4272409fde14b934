namespace DalleNo.ViewModel
{
    /// <summary>
    /// The message names that settings and meteogram changes are sent under (sender type object).
    /// </summary>
    public static class EventBus
    {
        public const string LanguageChangedEvent = "LanguageChanged";
        public const string TemperatureChangedEvent = "TemperatureChanged";
        public const string WindSpeedUnitChangedEvent = "WindSpeedUnitChanged";
        public const string SpeedUnitChangedEvent = "SpeedUnitChanged";
        public const string TrackAddedToWidgetEvent = "TrackAddedToWidget";
    }
}
