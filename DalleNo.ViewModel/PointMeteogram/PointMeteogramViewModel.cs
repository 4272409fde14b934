using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.Widget;
using Xamarin.Forms;
using XLabs.Ioc;

namespace DalleNo.ViewModel.PointMeteogram
{
    /// <summary>
    /// The forecast of one place, the point twin of MeteogramViewModel.TrackMeteogramViewModel: its rows, the column
    /// headers and the toolbar commands (refresh, save as a point track, add to the widget, share).
    /// Settings is assigned by the caller after construction.
    /// </summary>
    public class PointMeteogramViewModel : INotifyPropertyChanged
    {
        internal List<PointWeatherEntryForUI> weatherList;
        internal Coordinate point;
        internal TemperatureUnit tempUnit;
        internal WindSpeedUnit windSpeedUnit;
        internal string userName;
        internal FSharpOption<string> savedName;
        internal bool premium;
        internal IUserExperienceLogger uxLogger;
        internal IHttpClientPool httpClientPool;

        public PointMeteogramViewModel(List<PointWeatherEntryForUI> weather, Coordinate point, TemperatureUnit tempUnit, WindSpeedUnit windSpeedUnit, string userName, FSharpOption<string> savedName, bool premium)
        {
            weatherList = weather;
            this.point = point;
            this.tempUnit = tempUnit;
            this.windSpeedUnit = windSpeedUnit;
            this.userName = userName;
            this.savedName = savedName;
            this.premium = premium;
            uxLogger = Resolver.Resolve<IUserExperienceLogger>();
            httpClientPool = Resolver.Resolve<IHttpClientPool>();
            RefreshMeteogramCommand = new Command(() => refreshMeteogram());
            SaveMeteogramCommand = new Command(saveMeteogram);
            ShareMeteogramCommand = new Command(shareMeteogram);
            AddWidgetCommand = new Command(addMeteogramToWidget);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ISettings Settings { get; set; }
        public List<PointWeatherEntryForUI> Weather => weatherList;
        public ICommand RefreshMeteogramCommand { get; }
        public ICommand SaveMeteogramCommand { get; }
        public ICommand ShareMeteogramCommand { get; }
        public ICommand AddWidgetCommand { get; }

        // The localized title and the unit joined by CRLF, read on every get like the route headers.
        public string WeatherHeader => header("Weather", tempUnit.ToString());
        public string WindHeader => header("Wind", windSpeedUnit.ToString());
        public string PressureHeader => header("Pressure", "hPa");

        static string header(string key, string unit) => Resolver.Resolve<ILocalize>().GetString(key) + "\r\n" + unit;

        /// <summary>"Name date", or "Name first - last" when the forecast spans days, in dd.MM.yyyy form.</summary>
        internal string defaultName()
        {
            DateTime first = weatherList.First().Date.FullDate, last = weatherList.Last().Date.FullDate;
            string dates = first.Date == last.Date ? first.ToString("dd.MM.yyyy") : first.ToString("dd.MM.yyyy") + " - " + last.ToString("dd.MM.yyyy");
            return userName + " " + dates;
        }

        internal void askForName(string header, string name, Action<string> cont, Action cancelCont) =>
            Resolver.Resolve<IEntryPopupLoader>().ShowPopupFilledWithCancelCont(Resolver.Resolve<ILocalize>().GetString(header), name, cont, cancelCont);

        internal void inform(string key)
        {
            ILocalize localize = Resolver.Resolve<ILocalize>();
            Resolver.Resolve<IEntryPopupLoader>().DisplayAlert(localize.GetString("MeteogramInformation"), localize.GetString(key));
        }

        /// <summary>
        /// Free users see the refresh advert first. The forecast is fetched off the main thread from now on;
        /// on failure the old rows stay and an alert says so. The spinner is hidden either way.
        /// </summary>
        internal async Task refreshMeteogram()
        {
            ISpinnerService spinner = Resolver.Resolve<ISpinnerService>();
            spinner.ShowSpinner();
            if (!premium)
                await Resolver.Resolve<IAdmobInterstitial>().DisplayRefreshPointMeteogramAd();
            uxLogger.MeteogramRefreshed();
            FSharpFunc<Coordinate, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> provider = WorldWeatherOnlineAPI.createProviderForOnePlace(SettingsRepository.getLanguage.Invoke(""), httpClientPool.Get().GetStringAsync);
            Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error> r = await Task.Run(() => PointMeteogramUIBuilder.buildFor(point, tempUnit, windSpeedUnit, provider, DateTime.Now));
            Device.BeginInvokeOnMainThread(() =>
            {
                if (r is Result<List<PointWeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success success)
                {
                    weatherList = success.Item;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Weather"));
                }
                else
                {
                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    Resolver.Resolve<IEntryPopupLoader>().DisplayAlertTimeout(localize.GetString("MeteogramLoadErrorHeaderText"), localize.GetString("MeteogramLoadErrorBodyText"));
                }
                spinner.HideSpinner();
            });
        }

        internal void saveMeteogram() => askForName("SaveTrackMeteogramDialogHeaderText", defaultName(), name =>
        {
            TrackRepository.saveTrack(Track.NewPointTrack(new PointTrack(DateTime.Now, name, point)), premium, Settings);
            MessagingCenter.Send<object>(new object(), "TrackSaved");
            inform("TrackSavedBodyText");
        }, uxLogger.SaveTrackCanceled);

        // The share service draws the rows itself; nothing waits for it to finish.
        internal void shareMeteogram() => askForName("EnterMeteogramNameHeader", defaultName(), name =>
            Resolver.Resolve<IShareService>().Share(userName, name, weatherList.First().Date.FullDate, weatherList.Last().Date.FullDate, () => { }),
            uxLogger.ShareCanceled);

        // A place opened from the saved tracks keeps its saved name as the default.
        internal void addMeteogramToWidget() => askForName("AddTrackWidgetDialogHeaderText", savedName == null ? defaultName() : savedName.Value, name =>
        {
            WidgetRepository.saveWidgetData(WidgetData.NewPointWidget(new PointTrack(DateTime.Now, name, point), weatherList.Select(Services.toWidgetWeatherEntry).ToList()), Settings);
            uxLogger.PointAddedToWidget();
            MessagingCenter.Send<object>(new object(), EventBus.TrackAddedToWidgetEvent);
            inform("WidgetAddedSuccessText");
        }, uxLogger.AddToWidgetCanceled);
    }
}
