/*
 * Usage analytics sink with one method per user action: meteogram displays, refreshes, reversals
 * and shares; saving, opening and deleting tracks; widget events; search, language, mode and speed
 * changes; purchases; and the matching cancellations. Most methods take no arguments and record
 * only that the event happened.
 */
namespace DalleNo.ViewModel
{
    public interface IUserExperienceLogger
    {
        void PremiumAppOpened();
        /// <summary>
        /// Coordinates arrive already formatted as strings.
        /// </summary>
        void PointMeteogramDisplayed(string latitude, string longitude);
        void TrackMeteogramDisplayed(string[] locations);
        /// <summary>
        /// The op string accompanies the new language value; TrackModeChanged and SpeedChanged pair
        /// an op string with their value the same way.
        /// </summary>
        void LanguageChanged(string language, string op);
        void SearchedFor(string location);
        void TrackSaved();
        void SavedTrackOpened();
        void MeteogramShared();
        void TrackAddedToWidget();
        void MeteogramDetailsDisplayed();
        void SubscriptionViewOpened();
        void SubscriptionOptionSelected();
        void PurchaseMade();
        void PurchaseCanceled();
        void TrackModeChanged(string op, string mode);
        void SpeedChanged(string op, string speed);
        void InstructionDisplayed();
        void UserLocationUsed();
        void MeteogramRefreshed();
        void MeteogramReversed();
        void PointMeteogramDisplayCanceled();
        void TrackMeteogramDisplayCanceled();
        void SaveTrackCanceled();
        void AddToWidgetCanceled();
        void ShareCanceled();
        void WidgetAddedToScreen();
        void AppOpenedFromWidget();
        void TrackOpenedFromWidget();
        void PointOpenedFromWidget();
        void PointAddedToWidget();
        void WidgetDeletedFromScreen();
        void TrackDeleted();
        void TrackDeletionCanceled();
    }
}
