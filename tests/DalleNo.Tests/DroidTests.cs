using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using DalleNo.Droid;
using DalleNo.Droid.Billing;
using DalleNo.Droid.Controls;
using DalleNo.Droid.Renderers;
using DalleNo.Droid.Widget;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.Subscriptions;
using DalleNo.Views.Controls;
using DalleNo.Widget;
using Microsoft.FSharp.Control;
using Xamarin.InAppBilling;
using Xunit;
using static DalleNo.ViewModel.ViewModels;
using Color = DalleNo.SharedKernel.Color;
using Product = DalleNo.Subscriptions.Product;

namespace DalleNo.Tests
{
    public class DroidTests
    {
        static DroidTests()
        {
            Android.OS.Environment.DataDirectory = Path.Combine(Path.GetTempPath(), "dalleno-droid-tests-" + Guid.NewGuid().ToString("N"));
        }

        static readonly Color White = new Color(1.0, 1.0, 1.0, 1.0, 1.0, 0.0, 0.0);

        /// <summary>Hands the purchase screen's result to the billing service, as MainActivity.OnActivityResult does.</summary>
        class StoreActivity : Activity
        {
            public BillingService Billing;
            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) => Billing.HandleActivityResult(requestCode, resultCode, data);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task BillingBuysOnlyWhenTheUserPays(bool userPays)
        {
            PlayStore.Reset();
            PlayStore.UserPays = userPays;
            var activity = new StoreActivity();
            activity.Billing = new BillingService(activity, "");
            try
            {
                var products = await FSharpAsync.StartAsTask(Purchasing.getProducts(activity.Billing, new[] { "adfree" }), null, null);
                var bought = await FSharpAsync.StartAsTask(Purchasing.buy(activity.Billing, products.Single()), null, null);
                bool premium = false, normal = false;
                await Evaluation.checkPurchases(activity.Billing, null, () => premium = true, () => normal = true);

                Assert.Equal("adfree", products.Single().ProductIdentifier);
                Assert.Equal(userPays ? 0 : 1, bought is Result<Product, int>.Failure failure ? failure.Item : 0);
                Assert.Equal(userPays, premium);
                Assert.False(normal);
            }
            finally { PlayStore.Reset(); }
        }

        [Fact]
        public void WidgetShowsTheSavedPointsNextHour()
        {
            var service = new WidgetUpdateService();
            var now = DateTime.Now;
            var next = now.Date.AddHours(now.Hour + 1);
            var entry = new WidgetWeatherEntry(new DateEntry("Mon", new Span[0], next), "sun.png",
                new WidgetTemperatureEntry("21°", White, new ArgbColor(1.0, 1.0, 0.5, 0.0), 21, 21), "wind_1_NE.png", "5", "m/s", 5, 1013, "1013 hPa", "umbrella.png", "0", "Kilometer", White);
            WidgetRepository.saveWidgetData(WidgetData.NewPointWidget(new PointTrack(now, "Home", new Coordinate(52.1, 21.0)), new[] { entry }), new WidgetSettings(service));

            var views = service.buildUpdate(service);
            var widget = views.Apply(service, null);
            string Text(int id) => widget.FindViewById<TextView>(id).Text;

            Assert.Equal(Resource.Layout.widget_point, views.LayoutId);
            Assert.Equal("Home", Text(Resource.Id.widget_loc_name));
            Assert.Equal(" " + next.ToString("HH:mm"), Text(Resource.Id.widget_hours));
            Assert.Equal("21", Text(Resource.Id.widget_yearT));
            Assert.Equal(new Android.Graphics.Color(255, 127, 0, 255), views.TextColors[Resource.Id.widget_yearT]);
            Assert.Equal("11", Text(Resource.Id.widgetwindvalue));
            Assert.Equal("1013", Text(Resource.Id.widgetpressurevalue));
            Assert.Equal(Resource.Drawable.sun, views.ImageResources[Resource.Id.widgetweather]);
            Assert.Equal(Resource.Drawable.wind_1_NE, views.ImageResources[Resource.Id.widgetwind]);
        }

        [Fact]
        public void PointRowShowsTheForecastEntry()
        {
            var activity = new Activity();
            Xamarin.Forms.Forms.Init(activity, null);
            var forecast = new PointWeatherEntryForUI(new DateEntry("Mon", new[] { new Span("14", 12), new Span("00", 10) }, DateTime.Today.AddHours(14)),
                new TemperatureEntryForUI("21°", White, new ArgbColor(1.0, 1.0, 0.0, 0.0)), "rain.png", White, "1000 hPa", "cloud.png", "wind_1_N.png",
                new PointMeteogramBuilder.PointWeatherRecord(DateTime.Today.AddHours(14), Temperature.NewTemperature(21.0, TemperatureUnit.Celsius), Pressure.NewPressure(1000.0),
                    WindSpeed.NewWindSpeed(7.9, WindSpeedUnit.MeterPerSecond), "N", "sun", TimeOfDay.Day, null));

            var row = new NativePointCellRenderer().GetCell(new NativePointCell { BindingContext = forecast }, null, null, activity);
            string Text(int id) => row.FindViewById<TextView>(id).Text;

            Assert.Equal("Mon\r\n1400", Text(Resource.Id.date));
            Assert.Equal("21°", Text(Resource.Id.temperature));
            Assert.Equal("7", Text(Resource.Id.wind));
            Assert.Equal("1000 hPa", Text(Resource.Id.pressure));
        }

        class Finished : IDrawingFinishedListener
        {
            public List<Xamarin.Forms.Point> Points;
            public void DrawingFinished(List<Xamarin.Forms.Point> points) => Points = new List<Xamarin.Forms.Point>(points);
        }

        [Fact]
        public void DrawViewHandsTheFingerPathOnWhileDrawingIsAllowed()
        {
            var listener = new Finished();
            var view = new DrawView(new Activity(), listener);
            MotionEvent Touch(MotionEventActions action, float x, float y) => MotionEvent.Obtain(0, 0, action, x, y, 0);

            Assert.False(view.OnTouchEvent(Touch(MotionEventActions.Down, 1, 1)));
            view.AllowDrawing = true;
            view.OnTouchEvent(Touch(MotionEventActions.Down, 10, 20));
            view.OnTouchEvent(Touch(MotionEventActions.Move, 30, 40));
            view.OnTouchEvent(Touch(MotionEventActions.Up, 50, 60));

            Assert.Equal(new[] { new Xamarin.Forms.Point(10, 20), new Xamarin.Forms.Point(30, 40), new Xamarin.Forms.Point(50, 60) }, listener.Points);
        }
    }
}
