/*
 * Implements ICurrentScreenLogger with empty methods, so reporting which screen is shown has no
 * effect; nothing is recorded or sent.
 */
namespace DalleNo.Droid.AppEvents
{
	class ScreenLogger: ViewModel.ICurrentScreenLogger
	{
		public void InHouseAdScreen()
		{

		}

		public void MapViewScreen()
		{
	
		}

		public void PointDetailsScreen()
		{
		
		}

		public void PointMeteogramScreen()
		{
	
		}

		public void SearchScreen()
		{
	
		}

		public void SettingsScreen()
		{
	
		}

		public void TrackDetailsScreen()
		{

		}

		public void TrackMeteogramScreen()
		{
	
		}

		public void TrackModeScreen()
		{
	
		}
	}
}
