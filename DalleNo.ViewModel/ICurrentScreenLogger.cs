namespace DalleNo.ViewModel
{
    /// <summary>
    /// Told which screen the user has just opened (analytics of screen views).
    /// </summary>
    public interface ICurrentScreenLogger
    {
        void MapViewScreen();
        void SettingsScreen();
        void SearchScreen();
        void TrackModeScreen();
        void TrackMeteogramScreen();
        void PointMeteogramScreen();
        void PointDetailsScreen();
        void TrackDetailsScreen();
    }
}
