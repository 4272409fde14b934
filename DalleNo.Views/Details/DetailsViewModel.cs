/*
 * Backs a popup showing one point's weather entry: precipitation text, the feels-like temperature
 * in the user's unit with a trend suffix taken from the entry's temperature text, and a command
 * that closes the popup. The unit is read once at construction, while every other property is
 * recomputed from the entry on each read.
 */
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.ViewModel;
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DalleNo.Views.Details
{
    class DetailsViewModel
    {
        private readonly PointWeatherEntryForUI details;
        private readonly TemperatureUnit tempUnit;
        
        public DetailsViewModel(PointWeatherEntryForUI details)
        {
            this.details = details;
            // The unit comes from chaining language, then default settings for that language, then
            // the unit; the field is readonly, so later setting changes don't reach this instance.
            tempUnit = SettingsRepository.getTemperatureUnit.Invoke(
                SettingsRepository.defaultSettingsFor.Invoke(SettingsRepository.getLanguage.Invoke("")));
        }

        public PointWeatherEntryForUI Details => details;

        public string PrecipText
        {
            get
            {
                if (!PrecipVisible)
                {
                    return $"{Details.Record.Details.ChanceOfRain}%";
                }
                // Millimeters are truncated: chance 40 with 2.7 mm gives "40% / 2mm".
                return $"{Details.Record.Details.ChanceOfRain}% / {(int) Details.Record.Details.PrecipInMillimeters}mm";
            }
        }

        public string FeelsLikeValue => $"{((int) Details.Record.Details.FeelsLike.GetValueIn(tempUnit)).ToString()}{GetTrend()}";
        public string FeelsLikeUnit => tempUnit.ToString();
        /// <summary>
        /// 0.9 mm truncates to 0, so the amount is hidden.
        /// </summary>
        public bool PrecipVisible => (int)Details.Record.Details.PrecipInMillimeters > 0;
        public bool PrecipNotVisible => !PrecipVisible;

        public System.Windows.Input.ICommand OkCommand => new Command(async () =>
        {
            await PopupNavigation.Instance.PopAsync();
            return;
        });

        private string GetTrend()
        {
            var last = Details.Temperature.TemperatureText.ToCharArray().LastOrDefault();
            // LastOrDefault yields '\0' for empty text, so empty text or a final digit gives no
            // suffix.
            return (last == char.MinValue || char.IsNumber(last))
                ? string.Empty : last.ToString();
        }
    }
}
