/*
 * Looks up resource strings for the culture reported by the resolved ILocalize service. That
 * culture is fetched once in the static constructor, and each lookup creates a new
 * ResourceManager.
 */
using System.Globalization;
using System.Resources;
using System.Text;
using Xamarin.Forms;
using XLabs.Ioc;
using DalleNo.SharedKernel.Generic;
using DalleNo.Resources.Resources;

namespace DalleNo.Views
{
	public class Localize
	{
		static readonly CultureInfo ci;

		static Localize()
		{
			ci = Resolver.Resolve<ILocalize>().GetCurrentCultureInfo();
		}

		public static string GetString(string key)
		{
			var locManager = new ResourceManager(typeof(DalleNoResources));
			return locManager.GetString(key, ci);
		}
	}
}
