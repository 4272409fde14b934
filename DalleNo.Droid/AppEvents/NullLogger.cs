/*
 * Implements IUserExperienceLogger with empty methods, so code can log events unconditionally
 * where no analytics should be sent. Every call returns at once and ignores its arguments.
 */
namespace DalleNo.Droid.AppEvents
{
	/// <summary>
	/// Has no state, so one instance can be shared by any number of callers.
	/// </summary>
	class NullLogger : ViewModel.IUserExperienceLogger
	{
		public NullLogger()
		{
		}

		public void PremiumAppOpened()
		{
			
		}

		/// <summary>
		/// The coordinates are accepted and dropped without validation, so null strings cause no
		/// error here.
		/// </summary>
		public void PointMeteogramDisplayed(string latitude, string longitude)
		{

		}
	
		/// <summary>
		/// Unlike Logger, a null or empty array causes no error here because it is never read.
		/// </summary>
		public void TrackMeteogramDisplayed(string[] latlngs)
		{

		}

		public void LanguageChanged(string from, string to)
		{
	
		}

		public void SearchedFor(string text)
		{
		
		}

		public void TrackSaved()
		{

		}

		public void SavedTrackOpened()
		{

		}

		public void MeteogramShared()
		{

		}

		public void TrackAddedToWidget()
		{
	
		}

		public void MeteogramDetailsDisplayed()
		{
			
		}


		public void SubscriptionViewOpened()
		{

		}


		public void SubscriptionOptionSelected()
		{

		}

		public void PurchaseMade()
		{

		}

		public void PurchaseCanceled()
		{

		}

		/// <summary>
		/// From/To pairs are discarded unread, as in every other method of this class.
		/// </summary>
		public void TrackModeChanged(string from, string to)
		{

		}

		public void SpeedChanged(string from, string to)
		{

		}

		public void InstructionDisplayed()
		{

		}

		public void UserLocationUsed()
		{
	
		}

		public void MeteogramRefreshed()
		{
		}

		public void MeteogramReversed()
		{

		}

		public void PointMeteogramDisplayCanceled()
		{

		}

		public void TrackMeteogramDisplayCanceled()
		{

		}

		public void SaveTrackCanceled()
		{

		}

		public void AddToWidgetCanceled()
		{

		}

		public void ShareCanceled()
		{
			
		}

		public void WidgetAddedToScreen()
		{
		}

		public void AppOpenedFromWidget()
		{

		}

		public void TrackOpenedFromWidget()
		{

		}

		public void PointOpenedFromWidget()
		{

		}

		public void PointAddedToWidget()
		{
		}

		public void WidgetDeletedFromScreen()
		{

		}

		public void TrackDeleted()
		{
			
		}

		public void TrackDeletionCanceled()
		{
			
		}

	}
}
