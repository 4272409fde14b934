/*
 * Forwards user-experience events to the Facebook AppEventsLogger, with one method per event. Most
 * methods log a fixed event name from the constants below. A few attach string parameters in an
 * Android Bundle, and searches and purchases use the SDK's standard event and parameter names. The
 * logger comes from a Lazy, so it is built on the first logged event rather than when Logger is
 * constructed.
 */
using Xamarin.Facebook.AppEvents;
using Xamarin.Forms;

namespace DalleNo.Droid.AppEvents
{
	class Logger : ViewModel.IUserExperienceLogger
	{
		/// <summary>
		/// Custom event names are passed to the SDK as they are; changing one changes the name
		/// under which that event is recorded.
		/// </summary>
		const string PremiumAppOpenedEventName = "premium_app_opened";
		const string PointMeteogramDisplayedEventName = "point_meteogram_displayed";
		const string TrackMeteogramDisplayedEventName = "track_meteogram_displayed";
		const string LanguageChangedEventName = "language_changed";
		const string TrackSavedEventName = "track_saved";
		const string SavedTrackOpenedEventName = "saved_track_opened";
		const string MeteogramSharedEventName = "meteogram_shared";
		const string TrackAddedToWidgetEventName = "track_added_to_widget";
		const string PointAddedToWidgetEventName = "point_added_to_widget";
		const string MeteogramDetailsDisplayedEventName = "meteogram_details_displayed";
		const string SubscriptionViewOpenedEventName = "subscription_view_opened";
		const string SubscriptionOptionSelectedEventName = "subscription_option_selected";
		const string PurchaseCanceledEventName = "purchase_canceled";
		const string TrackModeChangedEventName = "track_mode_changed";
		const string SpeedChangedEventName = "speed_changed";
		const string InstructionDisplayedEventName = "instruction_displayed";
		const string UserLocationUsedEventName = "user_location_used";
		const string MeteogramRefreshedEventName = "meteogram_refreshed";
		const string MeteogramReversedEventName = "meteogram_reversed";
		const string PointMeteogramDisplayCanceledEventName = "point_meteogram_canceled";
		const string TrackMeteogramDisplayCanceledEventName = "track_meteogram_canceled";
		const string SaveTrackCanceledEventName = "save_track_canceled";
		const string ShareCanceledEventName = "share_canceled";
		const string AddToWidgetCanceledEventName = "add_to_widget_canceled";
		const string WidgetAddedToScreenEventName = "widget_added_to_screen";
		const string AppOpenedFromWidgetEventName = "app_opened_from_widget";
		const string PointMeteogramOpenedFromWidgetEventName = "point_mgram_from_widget";
		const string TrackMeteogramOpenedFromWidgetEventName = "track_mgram_from_widget";
		const string WidgetDeletedFromScreenEventName = "widget_deleted_from_screen";
		const string TrackDeletedEventName = "track_deleted";
		const string TrackDeletionCanceledEventName = "track_deleted_canceled";

		/// <summary>
		/// Holds the factory passed to the constructor; its Value is evaluated once, on first
		/// access through logger.
		/// </summary>
		System.Lazy<AppEventsLogger> initializer;
		/// <summary>
		/// Every logging method goes through this property, so the first event triggers creation of
		/// the AppEventsLogger.
		/// </summary>
		AppEventsLogger logger
		{
			get { return initializer.Value; }
		}

		public Logger(System.Lazy<AppEventsLogger> lazyLogger)
		{
			initializer = lazyLogger;
		}
		public void PremiumAppOpened()
		{
			logger.LogEvent(PremiumAppOpenedEventName);
		}

		/// <summary>
		/// The coordinates arrive already formatted as strings and are stored under "Latitude" and
		/// "Longitude" unchanged.
		/// </summary>
		public void PointMeteogramDisplayed(string latitude, string longitude)
		{
			var parameters = new Android.OS.Bundle();
			parameters.PutString("Latitude", latitude);
			parameters.PutString("Longitude", longitude);
			logger.LogEvent(PointMeteogramDisplayedEventName, parameters);
		}

	

		/// <summary>
		/// Joins the points with "|" and keeps at most the first 98 characters. For example, a
		/// 150-character joined string is logged as its first 98 characters, and a 40-character one
		/// is logged whole. An empty array gives an empty string, which Substring(0, 0) accepts; a
		/// null array makes string.Join throw.
		/// </summary>
		public void TrackMeteogramDisplayed(string[] latlngs)
		{
			var parameters = new Android.OS.Bundle();
			var track = string.Join("|", latlngs);
			parameters.PutString("Track", track.Substring(0, System.Math.Min(98, track.Length)));
			logger.LogEvent(TrackMeteogramDisplayedEventName, parameters);
		}

		/// <summary>
		/// From and To record the old and new language values exactly as the caller gives them.
		/// </summary>
		public void LanguageChanged(string from, string to)
		{
			var parameters = new Android.OS.Bundle();
			parameters.PutString("From", from);
			parameters.PutString("To", to);
			logger.LogEvent(LanguageChangedEventName, parameters);

		}

		/// <summary>
		/// Uses the SDK's predefined search event and search-string parameter rather than a custom
		/// name.
		/// </summary>
		public void SearchedFor(string text)
		{
			var parameters = new Android.OS.Bundle();
			parameters.PutString(AppEventsConstants.EventParamSearchString, text);
			logger.LogEvent(AppEventsConstants.EventNameSearched, parameters);
		}

		public void TrackSaved()
		{
			logger.LogEvent(TrackSavedEventName);
		}

		public void SavedTrackOpened()
		{
			logger.LogEvent(SavedTrackOpenedEventName);
		}

		public void MeteogramShared()
		{
			logger.LogEvent(MeteogramSharedEventName);
		}

		public void TrackAddedToWidget()
		{
			logger.LogEvent(TrackAddedToWidgetEventName);
		}

		public void MeteogramDetailsDisplayed()
		{
			logger.LogEvent(MeteogramDetailsDisplayedEventName);
		}


		public void SubscriptionViewOpened()
		{
			logger.LogEvent(SubscriptionViewOpenedEventName);
		}


		public void SubscriptionOptionSelected()
		{
			logger.LogEvent(SubscriptionOptionSelectedEventName);
		}

		/// <summary>
		/// Logged under the SDK's standard purchase event name, with no amount or currency
		/// attached.
		/// </summary>
		public void PurchaseMade()
		{
			logger.LogEvent(AppEventsConstants.EventNamePurchased);
		}

		public void PurchaseCanceled()
		{
			logger.LogEvent(PurchaseCanceledEventName);
		}

		/// <summary>
		/// Uses the same From/To bundle shape as LanguageChanged, under the track-mode event name.
		/// </summary>
		public void TrackModeChanged(string from, string to)
		{
			var parameters = new Android.OS.Bundle();
			parameters.PutString("From", from);
			parameters.PutString("To", to);
			logger.LogEvent(TrackModeChangedEventName, parameters);
		}

		/// <summary>
		/// Follows the same From/To pattern for speed changes.
		/// </summary>
		public void SpeedChanged(string from, string to)
		{
			var parameters = new Android.OS.Bundle();
			parameters.PutString("From", from);
			parameters.PutString("To", to);
			logger.LogEvent(SpeedChangedEventName, parameters);
		}

		public void InstructionDisplayed()
		{
			logger.LogEvent(InstructionDisplayedEventName);
		}

		public void UserLocationUsed()
		{
			logger.LogEvent(UserLocationUsedEventName);
		}

		public void MeteogramRefreshed()
		{
			logger.LogEvent(MeteogramRefreshedEventName);
		}

		public void MeteogramReversed()
		{
			logger.LogEvent(MeteogramReversedEventName);
		}

		public void PointMeteogramDisplayCanceled()
		{
			logger.LogEvent(PointMeteogramDisplayCanceledEventName);
		}

		public void TrackMeteogramDisplayCanceled()
		{
			logger.LogEvent(TrackMeteogramDisplayCanceledEventName);
		}

		public void SaveTrackCanceled()
		{
			logger.LogEvent(SaveTrackCanceledEventName);
		}

		public void AddToWidgetCanceled()
		{
			logger.LogEvent(AddToWidgetCanceledEventName);
		}

		public void ShareCanceled()
		{
			logger.LogEvent(ShareCanceledEventName);
		}

		/// <summary>
		/// Widget events are logged by name only, with no widget, track or point details.
		/// </summary>
		public void WidgetAddedToScreen()
		{
			logger.LogEvent(WidgetAddedToScreenEventName);	
		}

		public void AppOpenedFromWidget()
		{
			logger.LogEvent(AppOpenedFromWidgetEventName);
		}

		/// <summary>
		/// Logs the shortened "track_mgram_from_widget" event name.
		/// </summary>
		public void TrackOpenedFromWidget()
		{
			logger.LogEvent(TrackMeteogramOpenedFromWidgetEventName);
		}

		public void PointOpenedFromWidget()
		{
			logger.LogEvent(PointMeteogramOpenedFromWidgetEventName);
		}

		public void PointAddedToWidget()
		{
			logger.LogEvent(PointAddedToWidgetEventName);
		}

		public void WidgetDeletedFromScreen()
		{
			logger.LogEvent(WidgetDeletedFromScreenEventName);
		}

		public void TrackDeleted()
		{
			logger.LogEvent(TrackDeletedEventName);
		}

		/// <summary>
		/// Deleting a track and cancelling the deletion are logged under two separate event names.
		/// </summary>
		public void TrackDeletionCanceled()
		{
			logger.LogEvent(TrackDeletionCanceledEventName);
		}
	
	}
}
