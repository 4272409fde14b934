namespace DalleNo.Widget
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using DalleNo.Meteogram.UI;
    using DalleNo.SharedKernel;
    using global::Widget.Comparison;

    /// <summary>
    /// Temperature shown by the widget; ordered by Widget.Comparison.WidgetComparers.
    /// </summary>
    public sealed class WidgetTemperatureEntry : IComparable<WidgetTemperatureEntry>, IComparable, IStructuralComparable
    {
        internal readonly string temperatureText;
        internal readonly Color temperatureColor;
        internal readonly ArgbColor temperatureColorRef;
        internal readonly int temperatureValue;
        internal readonly int temperatureCelsius;

        public string TemperatureText => this.temperatureText;
        public Color TemperatureColor => this.temperatureColor;
        public ArgbColor TemperatureColorRef => this.temperatureColorRef;
        public int TemperatureValue => this.temperatureValue;
        public int TemperatureCelsius => this.temperatureCelsius;

        public WidgetTemperatureEntry(string temperatureText, Color temperatureColor, ArgbColor temperatureColorRef, int temperatureValue, int temperatureCelsius)
        {
            this.temperatureText = temperatureText;
            this.temperatureColor = temperatureColor;
            this.temperatureColorRef = temperatureColorRef;
            this.temperatureValue = temperatureValue;
            this.temperatureCelsius = temperatureCelsius;
        }

        public int CompareTo(WidgetTemperatureEntry obj) => obj == null ? 1 : WidgetComparers.CompareTemperatureEntries(this, obj, null);
        public int CompareTo(object obj) => this.CompareTo((WidgetTemperatureEntry)obj);
        public int CompareTo(object obj, IComparer comp) => obj == null ? 1 : WidgetComparers.CompareTemperatureEntriesWith(comp, this, (WidgetTemperatureEntry)obj, null);
    }

    /// <summary>
    /// One widget row, flattened to display-ready values; equality in Widget.Comparison.WidgetComparers.
    /// </summary>
    public sealed class WidgetWeatherEntry : IEquatable<WidgetWeatherEntry>, IStructuralEquatable
    {
        internal readonly DateEntry date;
        internal readonly string weather;
        internal readonly WidgetTemperatureEntry temperature;
        internal readonly string wind;
        internal readonly string windSpeed;
        internal readonly string windSpeedUnit;
        internal readonly int windSpeedMetersPerSec;
        internal readonly int pressure;
        internal readonly string pressureText;
        internal readonly string expect;
        internal readonly string distance;
        internal readonly string distanceUnit;
        internal readonly Color background;

        public DateEntry Date => this.date;
        public string Weather => this.weather;
        public WidgetTemperatureEntry Temperature => this.temperature;
        public string Wind => this.wind;
        public string WindSpeed => this.windSpeed;
        public string WindSpeedUnit => this.windSpeedUnit;
        public int WindSpeedMetersPerSec => this.windSpeedMetersPerSec;
        public int Pressure => this.pressure;
        public string PressureText => this.pressureText;
        public string Expect => this.expect;
        public string Distance => this.distance;
        public string DistanceUnit => this.distanceUnit;
        public Color Background => this.background;

        public WidgetWeatherEntry(DateEntry date, string weather, WidgetTemperatureEntry temperature, string wind, string windSpeed, string windSpeedUnit, int windSpeedMetersPerSec, int pressure, string pressureText, string expect, string distance, string distanceUnit, Color background)
        {
            this.date = date;
            this.weather = weather;
            this.temperature = temperature;
            this.wind = wind;
            this.windSpeed = windSpeed;
            this.windSpeedUnit = windSpeedUnit;
            this.windSpeedMetersPerSec = windSpeedMetersPerSec;
            this.pressure = pressure;
            this.pressureText = pressureText;
            this.expect = expect;
            this.distance = distance;
            this.distanceUnit = distanceUnit;
            this.background = background;
        }

        public bool Equals(WidgetWeatherEntry obj) => obj != null && WidgetComparers.WeatherEntriesEqual(this, obj, null);
        public override bool Equals(object obj) => this.Equals(obj as WidgetWeatherEntry);
        public bool Equals(object obj, IEqualityComparer comp) => obj is WidgetWeatherEntry that && WidgetComparers.WeatherEntriesEqualWith(this, that, comp, null);

        /// <summary>Mixes only windSpeed..background, the fields both equalities compare.</summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int x = 0;
            foreach (object field in new object[] { this.windSpeed, this.windSpeedUnit, this.windSpeedMetersPerSec, this.pressure, this.pressureText, this.expect, this.distance, this.distanceUnit, this.background })
                x = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, field) + ((x << 6) + (x >> 2)));
            return x;
        }

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// What the home-screen widget shows: a saved place or a saved route with its forecast rows.
    /// </summary>
    public abstract class WidgetData : IEquatable<WidgetData>, IStructuralEquatable
    {
        internal WidgetData()
        {
        }

        public static WidgetData NewPointWidget(PointTrack item1, IEnumerable<WidgetWeatherEntry> item2) => new PointWidget(item1, item2);
        public static WidgetData NewTrackWidget(RoadTrack item1, IEnumerable<WidgetWeatherEntry> item2, RoadPath item3) => new TrackWidget(item1, item2, item3);

        public int Tag => this is TrackWidget ? 1 : 0;
        public bool IsPointWidget => this is PointWidget;
        public bool IsTrackWidget => this is TrackWidget;

        internal IEnumerable<WidgetWeatherEntry> Entries => this is TrackWidget t ? t.item2 : ((PointWidget)this).item2;

        public string Name() => this is TrackWidget t ? t.item1.name : ((PointWidget)this).item1.name;

        /// <summary>
        /// The row to display at now: the first one timed strictly later than now, else the last row.
        /// </summary>
        public WidgetWeatherEntry FirstEntry(DateTime now)
        {
            FSharpOption<WidgetWeatherEntry> next = SeqModule.TryFind(new WidgetComparers.DateAfterPredicate(now), this.Entries);
            return next != null ? next.Value : SeqModule.Last(this.Entries);
        }

        public bool Equals(object obj, IEqualityComparer comp) => WidgetComparers.WidgetDataEquals(this, obj, comp, null);
        public bool Equals(WidgetData obj) => this.Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        public override bool Equals(object obj) => this.Equals(obj as WidgetData);

        public int GetHashCode(IEqualityComparer comp)
        {
            int x = this.Tag;
            object[] fields = this is TrackWidget t ? new object[] { t.item1, t.item2, t.item3 } : new object[] { ((PointWidget)this).item1, ((PointWidget)this).item2 };
            foreach (object field in fields)
                x = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, field) + ((x << 6) + (x >> 2)));
            return x;
        }

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public class PointWidget : WidgetData
        {
            internal readonly PointTrack item1;
            internal readonly IEnumerable<WidgetWeatherEntry> item2;

            internal PointWidget(PointTrack item1, IEnumerable<WidgetWeatherEntry> item2)
            {
                this.item1 = item1;
                this.item2 = item2;
            }

            public PointTrack Item1 => this.item1;
            public IEnumerable<WidgetWeatherEntry> Item2 => this.item2;
        }

        public class TrackWidget : WidgetData
        {
            internal readonly RoadTrack item1;
            internal readonly IEnumerable<WidgetWeatherEntry> item2;
            internal readonly RoadPath item3;

            internal TrackWidget(RoadTrack item1, IEnumerable<WidgetWeatherEntry> item2, RoadPath item3)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }

            public RoadTrack Item1 => this.item1;
            public IEnumerable<WidgetWeatherEntry> Item2 => this.item2;
            public RoadPath Item3 => this.item3;
        }
    }
}
