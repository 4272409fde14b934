/*
 * Stores string settings for shared code through ISettings, using the app's default shared
 * preferences reached through the application context.
 */
using Android.Content;
using Android.Preferences;
using Android.App;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.Droid
{
    public class Settings : DalleNo.SharedKernel.Generic.ISettings
    {
        public string GetStringValue(string key)
        {
            // A missing key reads as an empty string.
            using (ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
                return preferences.GetString(key, string.Empty);
        }

        public void SaveStringValue(string key, string value)
        {
            using (ISharedPreferences preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
            using (ISharedPreferencesEditor editor = preferences.Edit())
            {
                editor.PutString(key, value);
                // Commit writes synchronously before the method returns.
                editor.Commit();
            }
        }
    }
}
