/*
 * Bridges Android's Java locale settings and .NET cultures so the app can report the device and
 * current culture, switch language and read resource strings. SetLocale turns a short code into a
 * language locale and a region locale, keeps the region one in a field, then sets the Java default
 * locale and the thread cultures. updateConfig later pushes that stored locale into an activity's
 * resources, so it has effect only after SetLocale got a known code. Every culture is built from a
 * Java locale string passed through AndroidToDotnetLanguage, which renames a few Android tags.
 */
using DalleNo.SharedKernel.Generic;
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using Java.Util;
using Android.App;
using Android.Content;
using Android.Content.Res;
using DalleNo.Resources.Resources;

namespace DalleNo.Droid
{
	public class Localize : ILocalize
	{
		/// <summary>
		/// Set once by the constructor and read only by GetTwoLetterISORegionName, so the region
		/// reflects the locale given at construction, not later SetLocale calls.
		/// </summary>
		private readonly Locale startingLocale;
		/// <summary>
		/// Null until SetLocale receives one of its five codes; while null, GetCurrentCultureInfo
		/// falls back to Locale.Default and updateConfig does nothing.
		/// </summary>
		private Locale locale;

		private readonly ResourceManager resourceManager = new ResourceManager(typeof(DalleNoResources));

		public Localize(Locale startingLocale)
		{
			this.startingLocale = startingLocale;
		}

		public CultureInfo GetDeviceCultureInfo()
		{
			// Java prints locales as "en_US"; replacing the underscore gives the "en-US" form used
			// for CultureInfo names.
			var androidLocale = Locale.Default.ToString().Replace("_", "-");
			return new CultureInfo(AndroidToDotnetLanguage(androidLocale));
		}

		public CultureInfo GetCurrentCultureInfo()
		{
			var androidLocale = (locale ?? Locale.Default).ToString().Replace("_", "-");
			return new CultureInfo(AndroidToDotnetLanguage(androidLocale));
		}

		public void SetLocale(string country)
		{
			// An unmatched code keeps the current default as the language and leaves the locale
			// field as it was, so an earlier choice stays in force.
			Locale languageLocale = Locale.Default;
			switch (country) {
				case "en-us":
					languageLocale = Locale.English;
					locale = new Locale("en", "US");
					break;
				case "en-gb":
					languageLocale = Locale.English;
					locale = new Locale("en", "GB");
					break;
				case "pl":
					languageLocale = new Locale("pl");
					locale = new Locale("pl", "PL");
					break;
				case "de":
					languageLocale = new Locale("de");
					locale = new Locale("de", "DE");
					break;
				case "es":
					languageLocale = new Locale("es");
					locale = new Locale("es", "ES");
					break;
			}

			// The .NET culture comes from the language-only locale, so "de" yields the neutral
			// culture "de" and "en-gb" yields "en", while Java gets the regional "de_DE" or
			// "en_GB".
			var androidLocale = languageLocale.ToString().Replace("_", "-");
			var ci = new CultureInfo(AndroidToDotnetLanguage(androidLocale));

			// This runs before the thread cultures are set, so Java formatting follows the new
			// choice too. With no language picked yet the default stays.
			Locale.Default = locale ?? languageLocale;
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
			// The default thread cultures make threads started later use the new culture as well.
			CultureInfo.DefaultThreadCurrentCulture = ci;
			CultureInfo.DefaultThreadCurrentUICulture = ci;
		}

		public string GetString(string key)
		{
			return resourceManager.GetString(key);
		}

		public void updateConfig(Activity app, Configuration configuration)
		{
			if (locale != null) {
				// A copy is changed so the configuration object passed in keeps its values.
				var configurationCopy = new Configuration(configuration);
				configurationCopy.Locale = locale;

				var resources = app.BaseContext.Resources;
				resources.UpdateConfiguration(configurationCopy, resources.DisplayMetrics);
			}
		}

		/// <summary>
		/// For a starting locale of pl_PL the culture "pl-PL" is specific, so RegionInfo gives
		/// "PL"; a neutral culture such as "pl" returns its own name; any exception while building
		/// either object yields "US".
		/// </summary>
		public string GetTwoLetterISORegionName()
		{
			string androidLocale = startingLocale.ToString().Replace("_", "-");

			try {
				var ci = new CultureInfo(AndroidToDotnetLanguage(androidLocale));

				if (!ci.IsNeutralCulture) {
					RegionInfo ri = new RegionInfo(ci.LCID);
					return ri.TwoLetterISORegionName;
				}

				return ci.Name;
			} catch (Exception) {
				return "US";
			}
		}

		/// <summary>
		/// Only these exact tags are rewritten, for example "in-ID" becomes "id-ID"; any other
		/// string passes through unchanged.
		/// </summary>
		private string AndroidToDotnetLanguage(string androidLanguage)
		{
			var lang = androidLanguage;
			switch (androidLanguage) {
				case "ms-BN":
				case "ms-MY":
				case "ms-SG":
					lang = "ms";
					break;
				case "in-ID":
					lang = "id-ID";
					break;
				case "gsw-CH":
					lang = "de-CH";
					break;
			}

			return lang;
		}
	}
}
