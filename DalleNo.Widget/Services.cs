/*
 * Turns forecast entries prepared for the UI into widget weather entries, and decides how a stored
 * point or track widget is refreshed. updateWidgetData is the entry point. It compares the
 * displayed day and hour with the next hour and asks the supplied dataProvider for a forecast at a
 * coordinate. It then maps that forecast through toWidgetWeatherEntry. For track widgets,
 * BuildTrackWidgetOption picks the coordinate on the road path and merges the new forecast into
 * the stored entries by matching FullDate. The nested FSharpFunc classes are the predicates and
 * mappers passed to the F# list and sequence functions, and each holds only the value it was built
 * with.
 */
namespace DalleNo.Widget
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    using DalleNo.Meteogram.UI;
    using DalleNo.SharedKernel;

    public static class Services
    {
        /// <summary>
        /// Copies date, images, texts and colours straight from the UI entry and derives the
        /// numeric fields from x.Record. Point entries carry no distance, so the distance text is
        /// fixed to "0" and the unit to the name of SpeedUnit.Kilometer.
        /// </summary>
        public static WidgetWeatherEntry toWidgetWeatherEntry(PointWeatherEntryForUI x)
        {
            DateEntry date = x.Date;
            string weatherImage = x.WeatherImage;
            string temperatureText = x.Temperature.TemperatureText;
            Color temperatureColor = x.Temperature.TemperatureColor;
            ArgbColor temperatureColorRef = x.Temperature.TemperatureColorRef;
            Temperature temperature = x.Record.Temperature;
            // The raw value is truncated in whatever unit the record holds, while the Celsius
            // value below is rounded with Math.Round. Math.Round rounds halves to even, so 21.7
            // gives 21 and 22, and 2.5 °C gives 2.
            int temperatureValue = (int)temperature.Item1;
            temperature = x.Record.Temperature;
            WidgetTemperatureEntry temperatureEntry = new WidgetTemperatureEntry(temperatureText, temperatureColor, temperatureColorRef, temperatureValue, (int)Math.Round(temperature.GetValueIn(TemperatureUnit.Celsius)));
            string windImage = x.WindImage;
            WindSpeed windSpeed = x.Record.WindSpeed;
            double windValue = windSpeed.Item1;
            // double.ToString uses the current culture, so 3.5 may come out as "3,5" on some
            // devices.
            string windText = windValue.ToString();
            windSpeed = x.Record.WindSpeed;
            string windUnitText = windSpeed.Item2.ToString();
            // The cast truncates toward zero, so 4.9 m/s becomes 4.
            int windMetersPerSecond = (int)x.Record.WindSpeed.GetValueIn(WindSpeedUnit.MeterPerSecond);
            Pressure pressure = x.Record.Pressure;
            // Pressure is also truncated by the int cast, so 1013.8 becomes 1013.
            return new WidgetWeatherEntry(date, weatherImage, temperatureEntry, windImage, windText, windUnitText, windMetersPerSecond, (int)pressure.Item, x.PressureText, x.Expect, "0", SpeedUnit.Kilometer.ToString(), x.Background);
        }

        /// <summary>
        /// Builds the same entry as toWidgetWeatherEntry, except that the distance and its unit
        /// come from x.Record.Distance instead of the fixed "0" and kilometer values.
        /// </summary>
        public static WidgetWeatherEntry ConvertUiEntry(WeatherEntryForUI x)
        {
            DateEntry date = x.Date;
            string weatherImage = x.WeatherImage;
            string temperatureText = x.Temperature.TemperatureText;
            Color temperatureColor = x.Temperature.TemperatureColor;
            ArgbColor temperatureColorRef = x.Temperature.TemperatureColorRef;
            Temperature temperature = x.Record.Temperature;
            int temperatureValue = (int)temperature.Item1;
            temperature = x.Record.Temperature;
            WidgetTemperatureEntry temperatureEntry = new WidgetTemperatureEntry(temperatureText, temperatureColor, temperatureColorRef, temperatureValue, (int)Math.Round(temperature.GetValueIn(TemperatureUnit.Celsius)));
            string windImage = x.WindImage;
            WindSpeed windSpeed = x.Record.WindSpeed;
            double windValue = windSpeed.Item1;
            string windText = windValue.ToString();
            windSpeed = x.Record.WindSpeed;
            string windUnitText = windSpeed.Item2.ToString();
            int windMetersPerSecond = (int)x.Record.WindSpeed.GetValueIn(WindSpeedUnit.MeterPerSecond);
            Pressure pressure = x.Record.Pressure;
            int pressureValue = (int)pressure.Item;
            string pressureText = x.PressureText;
            string expect = x.Expect;
            Distance distance = x.Record.Distance;
            // The distance is truncated to an int before formatting, so 12.9 gives "12". A boxed
            // int is never null and is always IFormattable, so the invariant-culture branch is the
            // one taken.
            int distanceValue = (int)distance.Item1;
            object boxedDistance = (object)distanceValue;
            string distanceText;
            if (boxedDistance != null)
            {
                if (!(boxedDistance is IFormattable))
                {
                    distanceText = boxedDistance.ToString();
                }
                else
                {
                    IFormattable formattable = boxedDistance as IFormattable;
                    distanceText = formattable.ToString(null, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                distanceText = "";
            }
            distance = x.Record.Distance;
            return new WidgetWeatherEntry(date, weatherImage, temperatureEntry, windImage, windText, windUnitText, windMetersPerSecond, pressureValue, pressureText, expect, distanceText, distance.Item2.ToString(), x.Background);
        }

        /// <summary>
        /// Returns true only when day and hour both equal those of current plus one hour. For
        /// example, current on the 5th at 10:30 gives (5, 11), so day 5 with hour 11 matches.
        /// AddHours rolls over midnight, so 23:30 on the 5th expects day 6 and hour 0.
        /// </summary>
        internal static bool shouldUpdate(int day, int hour, DateTime current)
        {
            DateTime dateTime = current.AddHours(1.0);
            int nextDay = dateTime.Day;
            int nextHour = dateTime.Hour;
            return day == nextDay && hour == nextHour;
        }

        /// <summary>
        /// Compares (day, hour) with the day and hour of current plus one hour as tuples, first by
        /// day and then by hour, and returns true when the displayed pair is later. For current on
        /// the 5th at 10:30, (5, 14) and (6, 0) give true, while (5, 11) gives false. Only the day
        /// of the month is compared, so month and year take no part.
        /// </summary>
        internal static bool shouldUpdateTrack(int day, int hour, DateTime current)
        {
            DateTime dateTime = current.AddHours(1.0);
            int nextDay = dateTime.Day;
            int nextHour = dateTime.Hour;
            return LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<Tuple<int, int>>(new Tuple<int, int>(day, hour), new Tuple<int, int>(nextDay, nextHour));
        }

        /// <summary>
        /// path must be the RoadPath.Path case, because the cast throws otherwise. entry must not
        /// be empty when every path point lies at or before current, because SeqModule.Last throws
        /// on an empty sequence.
        /// </summary>
        internal static WidgetRepository.WidgetOption BuildTrackWidgetOption<TEntries, TError>(Func<Coordinate, DateTime, Result<TEntries, TError>> dataProvider, DateTime current, RoadTrack tr, RoadPath path, IEnumerable<WidgetWeatherEntry> entry, Unit unitVar) where TEntries : IEnumerable<PointWeatherEntryForUI>
        {
            RoadPath.Path trackPath = (RoadPath.Path)path;
            IEnumerable<Tuple<Coordinate, DateTime, double>> points = trackPath.Item1;
            FSharpList<Tuple<Coordinate, DateTime, double>> pointList = SeqModule.ToList<Tuple<Coordinate, DateTime, double>>(points);
            // Keeps only the points whose time is strictly after current, in path order.
            FSharpList<Tuple<Coordinate, DateTime, double>> upcoming = ListModule.Filter<Tuple<Coordinate, DateTime, double>>(new AfterCurrentPredicate(current), pointList);
            Tuple<bool, DateTime> target;
            if (upcoming.Length > 0)
            {
                // The first remaining point's time becomes the target, and the flag false marks
                // that the track is still ahead.
                target = new Tuple<bool, DateTime>(false, ListModule.Head<Tuple<Coordinate, DateTime, double>>(upcoming).Item2);
            }
            else
            {
                bool pastEnd = true;
                // Once every point is at or before current, the target falls back to the date of
                // the last stored widget entry.
                target = new Tuple<bool, DateTime>(pastEnd, SeqModule.Last<WidgetWeatherEntry>(entry).date.FullDate);
            }
            bool pastTrackEnd = target.Item1;
            DateTime targetDate = target.Item2;
            // Past the end, the forecast is taken at the path's last point. Otherwise Find returns
            // the first point, in path order, whose time is at or after the target. At least one
            // exists, because the target came from a point in the list.
            Tuple<Coordinate, DateTime, double> point = pastTrackEnd
                ? ListModule.Last<Tuple<Coordinate, DateTime, double>>(pointList)
                : ListModule.Find<Tuple<Coordinate, DateTime, double>>(new FromTimePredicate(targetDate), pointList);
            Coordinate position = point.Item1;
            // The forecast is always requested for current, not for the target time. Any failure
            // makes the whole update return None.
            Result<TEntries, TError> result = dataProvider.Invoke(position, current);
            if (result is Result<TEntries, TError>.Failure)
            {
                return WidgetRepository.WidgetOption.None;
            }
            TEntries data = ((Result<TEntries, TError>.Success)result).Item;
            IEnumerable<WidgetWeatherEntry> entryTemp;
            if (pastTrackEnd)
            {
                // Only the head of the returned data is used, and SeqModule.Head throws if the
                // provider returned no entries.
                WidgetWeatherEntry entryExacte = toWidgetWeatherEntry(SeqModule.Head<PointWeatherEntryForUI>(data));
                // Choose with a chooser that never returns None works like a map, so every stored
                // entry is kept, in its original order.
                entryTemp = SeqModule.Choose<WidgetWeatherEntry, WidgetWeatherEntry>(new ReplaceMatchingEntry(targetDate, entryExacte), entry);
            }
            else
            {
                // Each stored entry is matched against the full forecast by FullDate.
                entryTemp = SeqModule.Choose<WidgetWeatherEntry, WidgetWeatherEntry>(new MergeDetailedEntry<TEntries>(data), entry);
            }
            return WidgetRepository.WidgetOption.NewSome(WidgetData.NewTrackWidget(tr, entryTemp, path));
        }

        /// <summary>
        /// Returns None without calling dataProvider when the date check says so, and also when a
        /// point widget's forecast fails with at most one entry still at or after current. A point
        /// widget must hold at least one entry, because its head is read.
        /// </summary>
        public static WidgetRepository.WidgetOption updateWidgetData<TEntries, TError>(WidgetData widgetData, Func<Coordinate, DateTime, Result<TEntries, TError>> dataProvider, int dayDisplayed, int hourDisplayed, DateTime current) where TEntries : IEnumerable<PointWeatherEntryForUI>
        {
            if (widgetData is WidgetData.TrackWidget)
            {
                WidgetData.TrackWidget trackWidget = (WidgetData.TrackWidget)widgetData;
                RoadTrack track = trackWidget.item1;
                RoadPath path = trackWidget.item3;
                IEnumerable<WidgetWeatherEntry> trackEntries = trackWidget.item2;
                // dayDisplayed and hourDisplayed come from the caller here. The point branch
                // instead reads them from its first stored entry.
                if (Services.shouldUpdateTrack(dayDisplayed, hourDisplayed, current))
                {
                    return WidgetRepository.WidgetOption.None;
                }
                if (path is RoadPath.Path)
                {
                    return Services.BuildTrackWidgetOption<TEntries, TError>(dataProvider, current, track, path, trackEntries, null);
                }
                // Only the RoadPath.Path case is handled. Any other case of path throws
                // MatchFailureException.
                throw new MatchFailureException("C:\\Repositories\\dalleno\\DalleNo.ViewModel.Widget\\Widget.fs", 79, 24);
            }

            // Any widgetData that is not a TrackWidget is cast as a PointWidget, and the cast
            // throws for any other case.
            WidgetData.PointWidget pointWidget = (WidgetData.PointWidget)widgetData;
            PointTrack pointTrack = pointWidget.item1;
            IEnumerable<WidgetWeatherEntry> entries = pointWidget.item2;
            WidgetWeatherEntry widgetWeatherEntry = SeqModule.Head<WidgetWeatherEntry>(entries);
            DateTime fullDate = widgetWeatherEntry.date.FullDate;
            int day = fullDate.Day;
            fullDate = widgetWeatherEntry.date.FullDate;
            int hour = fullDate.Hour;
            // The first stored entry decides. If its hour equals the one after current, nothing is
            // fetched.
            if (Services.shouldUpdate(day, hour, current))
            {
                return WidgetRepository.WidgetOption.None;
            }
            Result<TEntries, TError> result = dataProvider.Invoke(pointTrack.Position, current);
            if (result is Result<TEntries, TError>.Failure)
            {
                // When the fetch fails, the stored entries are split into those at or after
                // current and those before it. Only the first group is kept.
                Tuple<FSharpList<WidgetWeatherEntry>, FSharpList<WidgetWeatherEntry>> tuple = ListModule.Partition<WidgetWeatherEntry>(new NotBeforeCurrentPredicate(current), SeqModule.ToList<WidgetWeatherEntry>(entries));
                FSharpList<WidgetWeatherEntry> remaining = tuple.Item1;
                // A single remaining entry is not enough. For example, with entries at 10:00,
                // 11:00 and 12:00 and current at 11:00, two remain and are kept, but at 12:00 only
                // one remains and None is returned.
                if (SeqModule.Length<WidgetWeatherEntry>(remaining) > 1)
                {
                    return WidgetRepository.WidgetOption.NewSome(WidgetData.NewPointWidget(pointTrack, remaining));
                }
                return WidgetRepository.WidgetOption.None;
            }
            TEntries data = ((Result<TEntries, TError>.Success)result).Item;
            // On success the stored entries are discarded and replaced by the whole new forecast.
            IEnumerable<WidgetWeatherEntry> entriesRenew = SeqModule.Map<PointWeatherEntryForUI, WidgetWeatherEntry>(new PointEntryMapper(), data);
            return WidgetRepository.WidgetOption.NewSome(WidgetData.NewPointWidget(pointTrack, entriesRenew));
        }

        /// <summary>
        /// Filter predicate for track points. The comparison is strict, so a point at exactly
        /// current is already treated as passed.
        /// </summary>
        internal class AfterCurrentPredicate : FSharpFunc<Tuple<Coordinate, DateTime, double>, bool>
        {
            public DateTime current;

            internal AfterCurrentPredicate(DateTime current)
            {
                this.current = current;
            }

            public override bool Invoke(Tuple<Coordinate, DateTime, double> tupledArg)
            {
                return tupledArg.Item2 > current;
            }
        }

        /// <summary>
        /// Find predicate that selects the first track point at or after StartTime. This inclusive
        /// comparison is what lets the target point itself match.
        /// </summary>
        internal class FromTimePredicate : FSharpFunc<Tuple<Coordinate, DateTime, double>, bool>
        {
            public DateTime StartTime;

            internal FromTimePredicate(DateTime startTime)
            {
                this.StartTime = startTime;
            }

            public override bool Invoke(Tuple<Coordinate, DateTime, double> tupledArg)
            {
                return tupledArg.Item2 >= StartTime;
            }
        }

        /// <summary>
        /// Overwrites an entry whose FullDate equals the target with the given entry's values but
        /// keeps the distance (x.distance) and its unit (x.distanceUnit) from the stored entry. Other entries pass through unchanged.
        /// </summary>
        internal class ReplaceMatchingEntry : FSharpFunc<WidgetWeatherEntry, FSharpOption<WidgetWeatherEntry>>
        {
            public DateTime TargetDate;
            public WidgetWeatherEntry firstEntry;

            internal ReplaceMatchingEntry(DateTime targetDate, WidgetWeatherEntry firstEntry)
            {
                this.TargetDate = targetDate;
                this.firstEntry = firstEntry;
            }

            public override FSharpOption<WidgetWeatherEntry> Invoke(WidgetWeatherEntry x)
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<DateTime>(x.date.FullDate, TargetDate))
                {
                    return FSharpOption<WidgetWeatherEntry>.Some(new WidgetWeatherEntry(firstEntry.date, firstEntry.weather, firstEntry.temperature, firstEntry.wind, firstEntry.windSpeed, firstEntry.windSpeedUnit, firstEntry.windSpeedMetersPerSec, firstEntry.pressure, firstEntry.pressureText, firstEntry.expect, x.distance, x.distanceUnit, firstEntry.background));
                }
                return FSharpOption<WidgetWeatherEntry>.Some(x);
            }
        }

        /// <summary>
        /// TryFind predicate that matches a forecast entry whose FullDate is exactly equal, to the
        /// tick, to the captured widget entry's date.
        /// </summary>
        internal class SameDateAsEntryPredicate : FSharpFunc<PointWeatherEntryForUI, bool>
        {
            public WidgetWeatherEntry x;

            internal SameDateAsEntryPredicate(WidgetWeatherEntry x)
            {
                this.x = x;
            }

            public override bool Invoke(PointWeatherEntryForUI y)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<DateTime>(y.Date.FullDate, x.date.FullDate);
            }
        }

        /// <summary>
        /// Replaces each stored entry with the first forecast entry that has the same FullDate,
        /// keeping the stored distance (x.distance) and its unit (x.distanceUnit). Entries without a match stay as they are.
        /// </summary>
        internal class MergeDetailedEntry<TEntries> : FSharpFunc<WidgetWeatherEntry, FSharpOption<WidgetWeatherEntry>> where TEntries : IEnumerable<PointWeatherEntryForUI>
        {
            public TEntries Entries;

            internal MergeDetailedEntry(TEntries entries)
            {
                this.Entries = entries;
            }

            public override FSharpOption<WidgetWeatherEntry> Invoke(WidgetWeatherEntry x)
            {
                // Only the first forecast entry with an equal FullDate is used, and later
                // duplicates are ignored.
                FSharpOption<PointWeatherEntryForUI> found = SeqModule.TryFind<PointWeatherEntryForUI>(new SameDateAsEntryPredicate(x), Entries);
                if (found == null)
                {
                    return FSharpOption<WidgetWeatherEntry>.Some(x);
                }
                PointWeatherEntryForUI value = found.Value;
                WidgetWeatherEntry item = Services.toWidgetWeatherEntry(value);
                return FSharpOption<WidgetWeatherEntry>.Some(new WidgetWeatherEntry(item.date, item.weather, item.temperature, item.wind, item.windSpeed, item.windSpeedUnit, item.windSpeedMetersPerSec, item.pressure, item.pressureText, item.expect, x.distance, x.distanceUnit, item.background));
            }
        }

        /// <summary>
        /// Partition predicate for point entries. Entries dated exactly at current count as still
        /// current.
        /// </summary>
        internal class NotBeforeCurrentPredicate : FSharpFunc<WidgetWeatherEntry, bool>
        {
            public DateTime current;

            internal NotBeforeCurrentPredicate(DateTime current)
            {
                this.current = current;
            }

            public override bool Invoke(WidgetWeatherEntry el)
            {
                return el.date.FullDate >= current;
            }
        }

        /// <summary>
        /// Stateless wrapper that lets toWidgetWeatherEntry be passed to SeqModule.Map.
        /// </summary>
        internal class PointEntryMapper : FSharpFunc<PointWeatherEntryForUI, WidgetWeatherEntry>
        {
            internal PointEntryMapper()
            {
            }

            public override WidgetWeatherEntry Invoke(PointWeatherEntryForUI x)
            {
                return Services.toWidgetWeatherEntry(x);
            }
        }
    }
}
