/*
 * Implements ISettings over the default shared preferences opened through a caller-supplied
 * context. The widget service therefore reads and writes the same store as the app's Settings
 * class.
 */
using Android.Content;
using DalleNo.SharedKernel.Generic;
using Android.Preferences;
using Android.Runtime;

namespace DalleNo.Droid.Widget
{
    [Preserve]
    public class WidgetSettings : DalleNo.SharedKernel.Generic.ISettings
    {
        readonly Context context;

        public WidgetSettings(Context context)
        {
            this.context = context;	
        }

    public string GetStringValue(string key)
    {
        // A missing key reads as an empty string.
        using (var preferences = PreferenceManager.GetDefaultSharedPreferences(context))
            return preferences.GetString(key, string.Empty);

    }

    public void SaveStringValue(string key, string value)
    {
        using (var preferences = PreferenceManager.GetDefaultSharedPreferences(context))
        using (var editor = preferences.Edit())
        {
            editor.PutString(key, value);
            // Commit writes synchronously before the method returns.
            editor.Commit();
        }
    }
    }    
}
