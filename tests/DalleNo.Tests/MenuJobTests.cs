using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidHost;
using DalleNo.Droid;
using DalleNo.ExternalAPIs;
using DalleNo.SharedKernel.Generic;
using DalleNo.ViewModel;
using DalleNo.ViewModel.Dialogs;
using DalleNo.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Facebook.AppEvents;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.InAppBilling;
using XLabs.Ioc;
using Xunit;
using Kernel = DalleNo.SharedKernel.Generic.Settings.SettingsRepository;
using MapViewModel = DalleNo.ViewModel.ViewModels.MapViewModel;
using SettingsPage = DalleNo.ViewModel.SettingsViewModel.SettingsPage;

namespace DalleNo.Tests
{
    /// <summary>The map menu's jobs, sharing and cancelling a forecast, on the app as Android starts it (stubs/AndroidHost).</summary>
    [Collection("WebApis")]
    public class MenuJobTests : IDisposable
    {
        readonly string data = Android.OS.Environment.DataDirectory;
        readonly StringWriter log = new StringWriter();
        Phone phone;
        MapView map;

        public MenuJobTests() => Android.OS.Environment.DataDirectory = Path.Combine(Path.GetTempPath(), "dalleno-menu-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            var main = phone?.Top;
            phone?.Dispose();
            foreach (var name in new[] { EventBus.LanguageChangedEvent, EventBus.TemperatureChangedEvent, EventBus.WindSpeedUnitChangedEvent, EventBus.SpeedUnitChangedEvent, EventBus.TrackAddedToWidgetEvent })
                if (main != null) MessagingCenter.Unsubscribe<object>(main, name);
            Map?.Unsubscribe();
            PlayStore.Reset();
            Android.OS.Environment.DataDirectory = data;
        }

        void Launch()
        {
            // The app's process lives on between these starts (MainActivity registers its services once); another's is ended.
            if (!Resolver.IsSet || !(Resolver.Resolve<ILocalize>() is DalleNo.Droid.Localize)) TestApp.NewProcess();
            AppEventsLogger.Logged.Clear();
            phone = new Phone(typeof(MainActivity).Assembly, log);
            phone.Start();
            phone.Launch();
            Assert.True(SpinWait.SpinUntil(() => Shown("MapView"), 20000));
            map = (MapView)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).RootPage;
        }

        MapViewModel Map => map?.BindingContext as MapViewModel;
        SettingsPage Menu => (SettingsPage)map.Master.BindingContext;
        bool Shown(string page) { lock (log) return log.ToString().Split(Environment.NewLine).Contains("page: " + page); }
        static bool Logged(string e) => AppEventsLogger.Logged.Any(l => l.Name == e);
        static string Text(string key) => Resolver.Resolve<ILocalize>().GetString(key);
        /// <summary>The header of the alert on top.</summary>
        static string Alert() => (Dialog.Showing.LastOrDefault()?.ContentView as ViewGroup)?.GetChildAt(0) is TextView t ? t.Text : null;

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SharedMeteogramGoesToTheChooserAsAPicture(bool point)
        {
            Launch();
            Intent chooser = null;
            Action<Context, Intent> started = (c, i) => { if (i.Action == Intent.ActionChooser) chooser = i; };
            Context.ActivityRequested += started;
            try
            {
                var navigation = Resolver.Resolve<INavigationService>();
                (point ? navigation.NavigateToPointMeteogramView(TestApp.Route[0], Menu.AppState, "", CancellationToken.None)
                    : navigation.NavigateToMeteogramView(TestApp.Route, Menu.AppState, "", CancellationToken.None)).Wait();
                Assert.True(SpinWait.SpinUntil(() => Shown(point ? "PointMeteogram" : "MeteogramViewVertical")
                    && ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.BindingContext != null, 20000));
                var vm = ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.BindingContext;
                TestApp.OnMain(() => ((ICommand)vm.GetType().GetProperty("ShareMeteogramCommand").GetValue(vm)).Execute(null));
                phone.Command("click buttonok"); // the proposed name
                Assert.True(SpinWait.SpinUntil(() => chooser != null, 20000));
            }
            finally { Context.ActivityRequested -= started; }

            var send = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal((Intent.ActionSend, "image/*", "Share DalleNo"), (send.Action, send.Type, chooser.GetStringExtra(Intent.ExtraTitle)));
            var picture = File.ReadAllBytes(ContentResolver.GetFilePath((Android.Net.Uri)send.GetParcelableExtra(Intent.ExtraStream)));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, picture.Take(4));
            Assert.True(Logged("meteogram_shared"));
        }

        [Fact]
        public void InstructionOpensFromTheMenuAndCloses()
        {
            Launch();
            TestApp.OnMain(() => Menu.OpenMenuCommand.Execute(null));
            TestApp.OnMain(() => Menu.ShowInstructionCommand.Execute(null));

            var instruction = Assert.IsType<ShowInstructionDialog>(Map.DalleNoContent);
            Assert.False(Menu.IsMenuOpen);
            Assert.True(Logged("instruction_displayed"));
            TestApp.OnMain(() => ((ShowInstuctionDialogViewModel)instruction.BindingContext).HideInstructionCommand.Execute(null));
            Assert.Null(Map.DalleNoContent);
        }

        // The store answers unpaid; only this test's own call lets the user pay.
        [Theory]
        [InlineData(false, "SubscriptionErrorHeaderText", "purchase_canceled")]
        [InlineData(true, "SubscriptionSuccessHeaderText", "purchased")]
        public void SubscriptionMakesTheAppAdFreeOnlyWhenPaid(bool pays, string alert, string logged)
        {
            PlayStore.UserPays = pays;
            Launch();
            TestApp.OnMain(() => Menu.SubscribeCommand.Execute(null));
            SubscribeDialog dialog = null;
            Assert.True(SpinWait.SpinUntil(() => (dialog = PopupNavigation.Instance.PopupStack.OfType<SubscribeDialog>().FirstOrDefault())?.AvailableProducts.Count == 2, 20000));
            Assert.Equal(new[] { "subskrypcja.miesiac", "subskrypcja.rok" }, dialog.AvailableProducts.Select(p => p.ProductIdentifier));
            var products = ((ListViewRenderer)Platform.GetRenderer(dialog.FindByName<Xamarin.Forms.ListView>("productsListView"))).Control;
            TestApp.OnMain(() => products.PerformItemClick(null, 2, 2)); // the year (row 0 is the list's header)

            Assert.True(SpinWait.SpinUntil(() => Alert() == Text(alert), 20000));
            Assert.True(SpinWait.SpinUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, 20000));
            Assert.True(Logged("subscription_view_opened") && Logged(logged));
            Assert.Equal((pays, !pays), (Menu.AppState.Premium, Menu.ShowTurnOffAddButton));
            Assert.Equal(pays, Kernel.getPremium(Resolver.Resolve<ISettings>())?.Value == true);
            Assert.Equal(pays ? new[] { "subskrypcja.rok" } : new string[0], PlayStore.Owned.Select(p => p.ProductId));
        }

        [Fact]
        public void SubscriptionBoughtBeforeIsRestoredAtStart()
        {
            PlayStore.Own(new Xamarin.InAppBilling.Purchase("order", "pkg", "subskrypcja.rok", "subs", 0, 0, "token", "")); // bought on another device
            Launch();

            Assert.True(SpinWait.SpinUntil(() => Menu.AppState.Premium, 20000));
            Assert.False(Menu.ShowTurnOffAddButton);
            Assert.True(Kernel.getPremium(Resolver.Resolve<ISettings>()).Value);
            Assert.True(Logged("premium_app_opened"));
        }

        [Fact]
        public void PrivacyPolicyOpensInTheBrowser()
        {
            Launch();
            TestApp.OnMain(() => Menu.OpenPrivacyPolicyCommand.Execute(null));
            Assert.Equal(new Uri("https://privacy.example/policy.html"), PlatformServices.OpenedUris.Last());
        }

        [Fact]
        public void ForecastDialogClosesAndAStartedForecastIsCancelledWithTheSpinner()
        {
            Launch();
            ShowForecastDialogViewModel Tap()
            {
                phone.TapMap(50.06, 19.94);
                Assert.True(SpinWait.SpinUntil(() => Map.DalleNoContent is ShowForecastDialog, 20000));
                return (ShowForecastDialogViewModel)Map.DalleNoContent.BindingContext;
            }
            var dialog = Tap();
            TestApp.OnMain(() => dialog.CloseForecastDialogCommand.Execute(null));
            Assert.Null(Map.DalleNoContent);
            Assert.True(Logged("point_meteogram_canceled"));

            // The weather server answers only once the user has cancelled.
            var api = Environment.GetEnvironmentVariable(ApiBase.Variable);
            var slow = new TcpListener(IPAddress.Loopback, 0);
            slow.Start();
            Environment.SetEnvironmentVariable(ApiBase.Variable, "http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port);
            try
            {
                dialog = Tap();
                TestApp.OnMain(() => dialog.ShowForecastCommand.Execute(null));
                using var request = slow.AcceptTcpClient();
                Assert.True(Dialog.Showing.Single().Cancelable);
                phone.Command("back");
                TestApp.OnMain(() => { });
                var stream = request.GetStream();
                var body = new HttpClient().GetStringAsync(api + new StreamReader(stream).ReadLine().Split(' ')[1]).Result;
                var answer = System.Text.Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nConnection: close\r\nContent-Length: " + System.Text.Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
                stream.Write(answer, 0, answer.Length);
                Assert.True(SpinWait.SpinUntil(() => Logged("point_meteogram_displayed"), 20000));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ApiBase.Variable, api);
                slow.Stop();
            }
            TestApp.OnMain(() => { });
            Assert.False(Shown("PointMeteogram"));
            Assert.Empty(Dialog.Showing);
        }
    }
}
