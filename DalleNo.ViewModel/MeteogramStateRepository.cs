/*
 * Persists the meteogram screen's state as strings in a settings store: a speed number, the list
 * of weather entries as one JSON array, a type flag, route points and a timed path, each under its
 * own key. Writers build FSharp.Data JsonValue records property by property, and readers take them
 * apart by matching record shape, in several cases by property position alone, so each writer's
 * property order is a contract with its reader. Nested values go through paired writer and reader
 * helpers (date entry, span, temperature, color, track record, details, value-and-unit) that
 * compose from the weather entry down. Readers mostly return None for a record of the wrong shape,
 * and the entry list drops such entries, while some inner lookups throw instead. Keys other than
 * the entry list go through the shared settings property; the entry list uses an ISettings passed
 * in by the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FSharp.Data;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using Color = DalleNo.SharedKernel.Color;
using Convert = System.Convert;
using DateTime = System.DateTime;
using Pressure = DalleNo.SharedKernel.Pressure;
using Unit = Microsoft.FSharp.Core.Unit;

namespace DalleNo.ViewModel
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class MeteogramStateRepository
    {
        /// <summary>
        /// Looked up on every access rather than cached, so each helper below that saves or loads
        /// through it uses whatever PathFlags.ResolvedSettings holds at the time of the call.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static DalleNo.SharedKernel.Generic.ISettings settings
        {
            get
            {
                return global::DialogCallbacks.PathFlags.ResolvedSettings;
            }
        }

        /// <summary>
        /// Accepts a value of any type and turns it into text with the invariant culture, so a
        /// speed of 1.5 is stored as "1.5" even where the current culture writes "1,5"; the
        /// invariant parse in getMeteogramSpeedFromPersistence depends on that.
        /// </summary>
        public static void saveMeteogramSpeedToPersistence<a>(a speed)
        {
            MeteogramStateRepository.settings.SaveStringValue("MeteogramSpeed", string.Format(global::System.Globalization.CultureInfo.InvariantCulture, "{0}", speed));
        }

        /// <summary>
        /// Parses with NumberStyles.Float and the invariant culture to match the writer, so "1.5"
        /// reads back as 1.5 in every culture; stored text that is not a number makes double.Parse
        /// throw instead of giving a default.
        /// </summary>
        public static double getMeteogramSpeedFromPersistence()
        {
            return double.Parse(MeteogramStateRepository.settings.GetStringValue("MeteogramSpeed"), global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes Date, Hour and FullDate in that order, the exact order and count jsonToDateEntry
        /// checks; FullDate uses the "o" round-trip format so the full date and time, including its
        /// kind, survive the trip through text.
        /// </summary>
        internal static global::FSharp.Data.JsonValue dateEntryToJson(DateEntry d)
        {
            Tuple<string, global::FSharp.Data.JsonValue>[] tuples = new Tuple<string, global::FSharp.Data.JsonValue>[3];
            tuples[0] = new Tuple<string, global::FSharp.Data.JsonValue>("Date", global::FSharp.Data.JsonValue.NewString(d.Date));
            // Each hour span becomes a {Text, FontSize} record through SpanToJson, and the results
            // are collected into one JSON array.
            tuples[1] = new Tuple<string, global::FSharp.Data.JsonValue>("Hour", global::FSharp.Data.JsonValue.NewArray(ArrayModule.OfSeq<global::FSharp.Data.JsonValue>(SeqModule.Map<Span, global::FSharp.Data.JsonValue>(new SpanToJson(), d.Hour))));
            tuples[2] = new Tuple<string, global::FSharp.Data.JsonValue>("FullDate", global::FSharp.Data.JsonValue.NewString(d.FullDate.ToString("o")));
            return global::FSharp.Data.JsonValue.NewRecord(tuples);
        }

        /// <summary>
        /// F# function object used as the mapper for the Hour spans; it writes Text before
        /// FontSize, the order SpanFromJson requires.
        /// </summary>
        internal class SpanToJson : FSharpFunc<Span, global::FSharp.Data.JsonValue>
        {
            internal SpanToJson()
            {
            }

            public override global::FSharp.Data.JsonValue Invoke(Span s)
            {
                return global::FSharp.Data.JsonValue.NewRecord(new Tuple<string, global::FSharp.Data.JsonValue>[] { new Tuple<string, global::FSharp.Data.JsonValue>("Text", global::FSharp.Data.JsonValue.NewString(s.Text)), new Tuple<string, global::FSharp.Data.JsonValue>("FontSize", global::FSharp.Data.JsonValue.NewFloat(s.FontSize)) });
            }
        }

        /// <summary>
        /// Unlike the other readers this one returns no option: any value that is not a record of
        /// exactly Text (string) then FontSize (number) ends in MatchFailureException, and no
        /// caller here catches it, so one malformed span aborts reading the whole stored meteogram.
        /// </summary>
        internal static Span SpanFromJson(global::FSharp.Data.JsonValue json)
        {
            if (json.Tag == JsonValue.Tags.Record)
            {
                global::FSharp.Data.JsonValue.Record record = (global::FSharp.Data.JsonValue.Record)json;
                Tuple<string, global::FSharp.Data.JsonValue>[] properties = record.properties;
                if ((properties != null) && (properties.Length == 2) && String.Equals(record.properties[0].Item1, "Text") && JsonValue.Tags.String == record.properties[0].Item2.Tag && String.Equals(record.properties[1].Item1, "FontSize") && JsonValue.Tags.Number == record.properties[1].Item2.Tag)
                {
                    // The font size is held as a decimal in the JSON value and converted to double
                    // for the Span constructor.
                    return new Span(((global::FSharp.Data.JsonValue.String)record.properties[0].Item2).Item, Convert.ToDouble(((global::FSharp.Data.JsonValue.Number)record.properties[1].Item2).Item));
                }
            }
            throw new MatchFailureException("C:\\Repositories\\dalleno\\DalleNo\\DalleNo.ViewModel\\MeteogramStateRepository.fs", 73, 53);
        }

        /// <summary>
        /// Returns None unless the value is a record of exactly three properties named Date, Hour
        /// and FullDate, in that order, holding a string, an array and a string; a reordered or
        /// extra property is enough to reject it.
        /// </summary>
        internal static FSharpOption<DateEntry> jsonToDateEntry(global::FSharp.Data.JsonValue json)
        {
            if (json.Tag == JsonValue.Tags.Record)
            {
                global::FSharp.Data.JsonValue.Record record = (global::FSharp.Data.JsonValue.Record)json;
                Tuple<string, global::FSharp.Data.JsonValue>[] properties = record.properties;
                if ((properties != null) && (properties.Length == 3) && String.Equals(record.properties[0].Item1, "Date") && JsonValue.Tags.String == record.properties[0].Item2.Tag && String.Equals(record.properties[1].Item1, "Hour") && JsonValue.Tags.Array == record.properties[1].Item2.Tag && String.Equals(record.properties[2].Item1, "FullDate") && JsonValue.Tags.String == record.properties[2].Item2.Tag)
                {
                    global::FSharp.Data.JsonValue[] elements = ((global::FSharp.Data.JsonValue.Array)record.properties[1].Item2).elements;
                    if (elements == null)
                    {
                        throw new ArgumentNullException("array");
                    }
                    // Spans are read one by one in stored order; a bad one throws out of this
                    // method through SpanFromJson rather than turning the result into None.
                    Span[] hours = new Span[elements.Length];
                    for (int i = 0; i < elements.Length; i++)
                    {
                        hours[i] = MeteogramStateRepository.SpanFromJson(elements[i]);
                    }
                    // FullDate is parsed back with FSharp.Data's AsDateTime string extension; the
                    // null argument supplies no culture.
                    return FSharpOption<DateEntry>.Some(new DateEntry(((global::FSharp.Data.JsonValue.String)record.properties[0].Item2).Item, hours, StringExtensions.AsDateTime(((global::FSharp.Data.JsonValue.String)record.properties[2].Item2).Item, null)));
                }
            }
            return null;
        }

        /// <summary>
        /// Writes all seven Color fields, including luminosity, hue and saturation, so a reader can
        /// rebuild the Color without recomputing them; both readers of this record fetch the fields
        /// by name, so the order here is not relied upon.
        /// </summary>
        internal static global::FSharp.Data.JsonValue colorToJson(Color c)
        {
            Tuple<string, global::FSharp.Data.JsonValue>[] tuples = new Tuple<string, global::FSharp.Data.JsonValue>[7];
            tuples[0] = new Tuple<string, global::FSharp.Data.JsonValue>("A", global::FSharp.Data.JsonValue.NewFloat(c.a));
            tuples[1] = new Tuple<string, global::FSharp.Data.JsonValue>("R", global::FSharp.Data.JsonValue.NewFloat(c.r));
            tuples[2] = new Tuple<string, global::FSharp.Data.JsonValue>("G", global::FSharp.Data.JsonValue.NewFloat(c.g));
            tuples[3] = new Tuple<string, global::FSharp.Data.JsonValue>("B", global::FSharp.Data.JsonValue.NewFloat(c.b));
            tuples[4] = new Tuple<string, global::FSharp.Data.JsonValue>("Luminosity", global::FSharp.Data.JsonValue.NewFloat(c.luminosity));
            tuples[5] = new Tuple<string, global::FSharp.Data.JsonValue>("Hue", global::FSharp.Data.JsonValue.NewFloat(c.hue));
            tuples[6] = new Tuple<string, global::FSharp.Data.JsonValue>("Saturation", global::FSharp.Data.JsonValue.NewFloat(c.saturation));
            return global::FSharp.Data.JsonValue.NewRecord(tuples);
        }

        /// <summary>
        /// Three properties: the text, a plain A/R/G/B record built from TemperatureColorRef, and
        /// the full Color from colorToJson; jsonToTemperature requires this order and requires the
        /// inner record to hold exactly A, R, G, B in that order.
        /// </summary>
        internal static global::FSharp.Data.JsonValue tempToJson(TemperatureEntryForUI t)
        {
            return global::FSharp.Data.JsonValue.NewRecord(new Tuple<string, global::FSharp.Data.JsonValue>[] { new Tuple<string, global::FSharp.Data.JsonValue>("TemperatureText", global::FSharp.Data.JsonValue.NewString(t.TemperatureText)), new Tuple<string, global::FSharp.Data.JsonValue>("TemperatureColorRef", global::FSharp.Data.JsonValue.NewRecord(new Tuple<string, global::FSharp.Data.JsonValue>[] { new Tuple<string, global::FSharp.Data.JsonValue>("A", global::FSharp.Data.JsonValue.NewFloat(t.TemperatureColorRef.A)), new Tuple<string, global::FSharp.Data.JsonValue>("R", global::FSharp.Data.JsonValue.NewFloat(t.TemperatureColorRef.R)), new Tuple<string, global::FSharp.Data.JsonValue>("G", global::FSharp.Data.JsonValue.NewFloat(t.TemperatureColorRef.G)), new Tuple<string, global::FSharp.Data.JsonValue>("B", global::FSharp.Data.JsonValue.NewFloat(t.TemperatureColorRef.B)) })), new Tuple<string, global::FSharp.Data.JsonValue>("TemperatureColor", MeteogramStateRepository.colorToJson(t.TemperatureColor)) });
        }

        /// <summary>
        /// Checks names and tags of the first two properties and of all four TemperatureColorRef
        /// entries, but only the name of TemperatureColor; that record's seven fields are then
        /// fetched by name, so a missing or non-numeric field throws from FSharp.Data instead of
        /// giving None.
        /// </summary>
        internal static FSharpOption<TemperatureEntryForUI> jsonToTemperature(global::FSharp.Data.JsonValue json)
        {
            if (json.Tag == JsonValue.Tags.Record)
            {
                global::FSharp.Data.JsonValue.Record record = (global::FSharp.Data.JsonValue.Record)json;
                Tuple<string, global::FSharp.Data.JsonValue>[] properties = record.properties;
                if ((properties != null) && (properties.Length == 3) && String.Equals(record.properties[0].Item1, "TemperatureText") && JsonValue.Tags.String == record.properties[0].Item2.Tag && String.Equals(record.properties[1].Item1, "TemperatureColorRef") && JsonValue.Tags.Record == record.properties[1].Item2.Tag)
                {
                    global::FSharp.Data.JsonValue.Record colorRef = (global::FSharp.Data.JsonValue.Record)record.properties[1].Item2;
                    properties = colorRef.properties;
                    if ((properties != null) && (properties.Length == 4) && String.Equals(colorRef.properties[0].Item1, "A") && JsonValue.Tags.Number == colorRef.properties[0].Item2.Tag && String.Equals(colorRef.properties[1].Item1, "R") && JsonValue.Tags.Number == colorRef.properties[1].Item2.Tag && String.Equals(colorRef.properties[2].Item1, "G") && JsonValue.Tags.Number == colorRef.properties[2].Item2.Tag && String.Equals(colorRef.properties[3].Item1, "B") && JsonValue.Tags.Number == colorRef.properties[3].Item2.Tag && String.Equals(record.properties[2].Item1, "TemperatureColor"))
                    {
                        string temperatureText = ((global::FSharp.Data.JsonValue.String)record.properties[0].Item2).Item;
                        global::FSharp.Data.JsonValue temperatureColor = record.properties[2].Item2;
                        decimal r = ((global::FSharp.Data.JsonValue.Number)colorRef.properties[1].Item2).Item;
                        decimal g = ((global::FSharp.Data.JsonValue.Number)colorRef.properties[2].Item2).Item;
                        decimal b = ((global::FSharp.Data.JsonValue.Number)colorRef.properties[3].Item2).Item;
                        decimal a = ((global::FSharp.Data.JsonValue.Number)colorRef.properties[0].Item2).Item;
                        // ArgbColor takes alpha first. a is A even though it is extracted last.
                        ArgbColor color = new ArgbColor(Convert.ToDouble(a), Convert.ToDouble(r), Convert.ToDouble(g), Convert.ToDouble(b));
                        // The Color is rebuilt from named fields passed as A, R, G, B, Luminosity,
                        // Saturation, Hue, which differs from the order colorToJson writes them;
                        // lookup by name is what makes the written order irrelevant.
                        return FSharpOption<TemperatureEntryForUI>.Some(new TemperatureEntryForUI(temperatureText, new Color(global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "A"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "R"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "G"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "B"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "Luminosity"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "Saturation"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temperatureColor, "Hue"), null, null)), color));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes nine properties whose positions jsonToTrackWeatherRecord reads by index: 0 Date,
        /// 1 Temperature, 2 Pressure, 3 WindSpeed, 4 WindDirection, 5 Distance, 6 Condition, 7
        /// TimeOfTheDay, 8 Details; inserting or reordering a property here shifts every index the
        /// reader uses.
        /// </summary>
        internal static global::FSharp.Data.JsonValue trackWeatherRecordToJson(TrackMeteogramBuilder.TrackWeatherRecord value)
        {
            Tuple<string, global::FSharp.Data.JsonValue>[] tuples = new Tuple<string, global::FSharp.Data.JsonValue>[9];
            tuples[0] = new Tuple<string, global::FSharp.Data.JsonValue>("Date", global::FSharp.Data.JsonValue.NewString(value.Date.ToString("o")));
            tuples[1] = new Tuple<string, global::FSharp.Data.JsonValue>("Temperature", MeteogramStateRepository.temperatureDUToJson(value.Temperature));
            // Pressure is stored as a bare number with no unit, unlike temperature, wind speed and
            // distance.
            tuples[2] = new Tuple<string, global::FSharp.Data.JsonValue>("Pressure", global::FSharp.Data.JsonValue.NewFloat(value.Pressure.Item));
            tuples[3] = new Tuple<string, global::FSharp.Data.JsonValue>("WindSpeed", MeteogramStateRepository.windSpeedDUToJson(value.WindSpeed));
            tuples[4] = new Tuple<string, global::FSharp.Data.JsonValue>("WindDirection", global::FSharp.Data.JsonValue.NewString(value.WindDirection));
            tuples[5] = new Tuple<string, global::FSharp.Data.JsonValue>("Distance", MeteogramStateRepository.distanceDUToJson(value.Distance));
            tuples[6] = new Tuple<string, global::FSharp.Data.JsonValue>("Condition", global::FSharp.Data.JsonValue.NewString(value.Condition));
            // TimeOfTheDay is written with F#'s %A formatting, which prints the union case name,
            // such as "Day"; StringIdentity hands the formatted text back unchanged, and
            // BuildTrackWeatherRecord maps it back by comparing against "Day".
            tuples[7] = new Tuple<string, global::FSharp.Data.JsonValue>("TimeOfTheDay", global::FSharp.Data.JsonValue.NewString(PrintfModule.PrintFormatToStringThen<string, FSharpFunc<DalleNo.SharedKernel.TimeOfDay, string>>(new StringIdentity(), new PrintfFormat<FSharpFunc<DalleNo.SharedKernel.TimeOfDay, string>, Unit, string, string, DalleNo.SharedKernel.TimeOfDay>("%A")).Invoke(value.TimeOfTheDay)));
            tuples[8] = new Tuple<string, global::FSharp.Data.JsonValue>("Details", MeteogramStateRepository.detailsToJson(value.Details));
            return global::FSharp.Data.JsonValue.NewRecord(tuples);
        }

        /// <summary>
        /// Shared shape for measured values: {"Value": number, "Unit": unit.ToString()}; readers
        /// rebuild the unit from that text with the matching From function, so a unit's ToString
        /// text must stay accepted by it.
        /// </summary>
        internal static global::FSharp.Data.JsonValue valueAndUnitToJson(double value, object unit)
        {
            return global::FSharp.Data.JsonValue.NewRecord(new Tuple<string, global::FSharp.Data.JsonValue>[] { new Tuple<string, global::FSharp.Data.JsonValue>("Value", global::FSharp.Data.JsonValue.NewFloat(value)), new Tuple<string, global::FSharp.Data.JsonValue>("Unit", global::FSharp.Data.JsonValue.NewString(unit.ToString())) });
        }

        /// <summary>
        /// Item1 supplies the numeric value and Item2 the unit object for the shared Value/Unit
        /// record.
        /// </summary>
        internal static global::FSharp.Data.JsonValue temperatureDUToJson(Temperature t)
        {
            return MeteogramStateRepository.valueAndUnitToJson(t.Item1, t.Item2);
        }

        internal static global::FSharp.Data.JsonValue windSpeedDUToJson(WindSpeed w)
        {
            return MeteogramStateRepository.valueAndUnitToJson(w.Item1, w.Item2);
        }

        /// <summary>
        /// Distance uses the same Value/Unit record as temperature and wind speed.
        /// </summary>
        internal static global::FSharp.Data.JsonValue distanceDUToJson(Distance d)
        {
            return MeteogramStateRepository.valueAndUnitToJson(d.Item1, d.Item2);
        }

        /// <summary>
        /// The six properties in the order jsonToWeatherRecordDetails reads them by index.
        /// </summary>
        internal static global::FSharp.Data.JsonValue detailsToJson(WeatherRecordDetails d)
        {
            // ChanceOfRain, ChanceOfThunder and CloudCover go in as JSON numbers and are cast back
            // to int on reading, and FeelsLike reuses the Value/Unit record;
            // jsonToWeatherRecordDetails compares no names, so only positions tie writer and
            // reader together.
            return global::FSharp.Data.JsonValue.NewRecord(new Tuple<string, global::FSharp.Data.JsonValue>[] { new Tuple<string, global::FSharp.Data.JsonValue>("ChanceOfRain", global::FSharp.Data.JsonValue.NewNumber(d.ChanceOfRain)), new Tuple<string, global::FSharp.Data.JsonValue>("ChanceOfThunder", global::FSharp.Data.JsonValue.NewNumber(d.ChanceOfThunder)), new Tuple<string, global::FSharp.Data.JsonValue>("FeelsLike", MeteogramStateRepository.temperatureDUToJson(d.FeelsLike)), new Tuple<string, global::FSharp.Data.JsonValue>("PrecipInMillimeters", global::FSharp.Data.JsonValue.NewFloat(d.PrecipInMillimeters)), new Tuple<string, global::FSharp.Data.JsonValue>("CloudCover", global::FSharp.Data.JsonValue.NewNumber(d.CloudCover)), new Tuple<string, global::FSharp.Data.JsonValue>("WeatherDescription", global::FSharp.Data.JsonValue.NewString(d.WeatherDescription)) });
        }

        /// <summary>
        /// Matches on a count of six and on value tags at positions 0, 1, 3, 4 and 5; names are
        /// never compared, and FeelsLike at position 2 is read through its Value and Unit names,
        /// throwing if either is missing.
        /// </summary>
        internal static FSharpOption<WeatherRecordDetails> jsonToWeatherRecordDetails(global::FSharp.Data.JsonValue value)
        {
            if (value.Tag == JsonValue.Tags.Record)
            {
                global::FSharp.Data.JsonValue.Record record = (global::FSharp.Data.JsonValue.Record)value;
                Tuple<string, global::FSharp.Data.JsonValue>[] properties = record.properties;
                if ((properties != null) && (properties.Length == 6) && JsonValue.Tags.Number == record.properties[0].Item2.Tag && JsonValue.Tags.Number == record.properties[1].Item2.Tag && JsonValue.Tags.Number == record.properties[3].Item2.Tag && JsonValue.Tags.Number == record.properties[4].Item2.Tag && JsonValue.Tags.String == record.properties[5].Item2.Tag)
                {
                    // Constructor arguments come from positions 2, 5, 0, 3, 4, 1 in that order.
                    // The (int) cast on a decimal drops the fraction, so 42.7 stored for
                    // ChanceOfRain reads back as 42, while PrecipInMillimeters is converted to
                    // double instead.
                    return FSharpOption<WeatherRecordDetails>.Some(new WeatherRecordDetails(Temperature.NewTemperature(global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(record.properties[2].Item2, "Value"), null, null), TemperatureUnit.From(global::FSharp.Data.JsonExtensions.AsString(global::FSharp.Data.JsonExtensions.GetProperty(record.properties[2].Item2, "Unit"), null))), ((global::FSharp.Data.JsonValue.String)record.properties[5].Item2).Item, (int)((global::FSharp.Data.JsonValue.Number)record.properties[0].Item2).Item, Convert.ToDouble(((global::FSharp.Data.JsonValue.Number)record.properties[3].Item2).Item), (int)((global::FSharp.Data.JsonValue.Number)record.properties[4].Item2).Item, (int)((global::FSharp.Data.JsonValue.Number)record.properties[1].Item2).Item));
                }
            }
            return null;
        }

        /// <summary>
        /// Receives the nine parts already split out by jsonToTrackWeatherRecord, in its own
        /// parameter order rather than the stored order; the trailing Unit parameter carries
        /// nothing. Details are parsed first so malformed details give None, while a missing Value
        /// or Unit in the other nested records, or an unparseable date, throws from FSharp.Data.
        /// </summary>
        internal static FSharpOption<TrackMeteogramBuilder.TrackWeatherRecord> BuildTrackWeatherRecord(global::FSharp.Data.JsonValue windSpeed, string windDirection, string timeOfTheDay, global::FSharp.Data.JsonValue temp, decimal pressure, global::FSharp.Data.JsonValue distance, global::FSharp.Data.JsonValue detailsValue, global::FSharp.Data.JsonValue date, string condition, Unit unitVar)
        {
            FSharpOption<WeatherRecordDetails> weatherRecordDetail = MeteogramStateRepository.jsonToWeatherRecordDetails(detailsValue);
            if (weatherRecordDetail == null)
            {
                return null;
            }
            WeatherRecordDetails details = weatherRecordDetail.Value;
            // TimeOfTheDay is compared against "Day" exactly; any other text, including "Night" or
            // a differently cased "day", becomes Night. Pressure arrives as a decimal and is
            // converted to double.
            return FSharpOption<TrackMeteogramBuilder.TrackWeatherRecord>.Some(new TrackMeteogramBuilder.TrackWeatherRecord(global::FSharp.Data.JsonExtensions.AsDateTime(date, null), Temperature.NewTemperature(global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(temp, "Value"), null, null), TemperatureUnit.From(global::FSharp.Data.JsonExtensions.AsString(global::FSharp.Data.JsonExtensions.GetProperty(temp, "Unit"), null))), DalleNo.SharedKernel.Pressure.NewPressure(Convert.ToDouble(pressure)), WindSpeed.NewWindSpeed(global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(windSpeed, "Value"), null, null), WindSpeedUnit.From(global::FSharp.Data.JsonExtensions.AsString(global::FSharp.Data.JsonExtensions.GetProperty(windSpeed, "Unit"), null))), windDirection, Distance.NewDistance(global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(distance, "Value"), null, null), SpeedUnit.From(global::FSharp.Data.JsonExtensions.AsString(global::FSharp.Data.JsonExtensions.GetProperty(distance, "Unit"), null))), condition, string.Equals(timeOfTheDay, "Day") ? TimeOfDay.Day : TimeOfDay.Night, details));
        }

        /// <summary>
        /// Requires exactly nine properties and checks tags only where a scalar is pulled out: a
        /// number for Pressure and strings for WindDirection, Condition and TimeOfTheDay; the
        /// nested values are passed on unchecked and handled in BuildTrackWeatherRecord.
        /// </summary>
        internal static FSharpOption<TrackMeteogramBuilder.TrackWeatherRecord> jsonToTrackWeatherRecord(global::FSharp.Data.JsonValue json)
        {
            if (json.Tag == JsonValue.Tags.Record)
            {
                global::FSharp.Data.JsonValue.Record record = (global::FSharp.Data.JsonValue.Record)json;
                Tuple<string, global::FSharp.Data.JsonValue>[] properties = record.properties;
                if ((properties != null) && (properties.Length == 9) && JsonValue.Tags.Number == record.properties[2].Item2.Tag && JsonValue.Tags.String == record.properties[4].Item2.Tag && JsonValue.Tags.String == record.properties[6].Item2.Tag && JsonValue.Tags.String == record.properties[7].Item2.Tag)
                {
                    // Arguments are taken from positions 3, 4, 7, 1, 2, 5, 8, 0, 6 to fit
                    // BuildTrackWeatherRecord's parameter order, and null fills the Unit
                    // parameter.
                    return MeteogramStateRepository.BuildTrackWeatherRecord(record.properties[3].Item2, ((global::FSharp.Data.JsonValue.String)record.properties[4].Item2).Item, ((global::FSharp.Data.JsonValue.String)record.properties[7].Item2).Item, record.properties[1].Item2, ((global::FSharp.Data.JsonValue.Number)record.properties[2].Item2).Item, record.properties[5].Item2, record.properties[8].Item2, record.properties[0].Item2, ((global::FSharp.Data.JsonValue.String)record.properties[6].Item2).Item, null);
                }
            }
            return null;
        }

        /// <summary>
        /// All three nested readers and the background color run before the check below, so a
        /// background missing any of its seven named fields throws even when another part would
        /// have produced None.
        /// </summary>
        internal static FSharpOption<WeatherEntryForUI> BuildWeatherEntry(string windImageValue, string weatherImageValue, global::FSharp.Data.JsonValue temperatureValue, global::FSharp.Data.JsonValue backgroundValue, global::FSharp.Data.JsonValue recordValue, string pressureTextValue, string expectValue, global::FSharp.Data.JsonValue dateValue, Unit unitVar)
        {
            FSharpOption<DateEntry> dateEntry = MeteogramStateRepository.jsonToDateEntry(dateValue);
            FSharpOption<TemperatureEntryForUI> temperature = MeteogramStateRepository.jsonToTemperature(temperatureValue);
            Color color = new Color(global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "A"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "R"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "G"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "B"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "Luminosity"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "Saturation"), null, null), global::FSharp.Data.JsonExtensions.AsFloat(global::FSharp.Data.JsonExtensions.GetProperty(backgroundValue, "Hue"), null, null));
            FSharpOption<TrackMeteogramBuilder.TrackWeatherRecord> trackWeatherRecord = MeteogramStateRepository.jsonToTrackWeatherRecord(recordValue);
            // An entry is produced only when the date, temperature and track record all parse; any
            // None among them makes the whole entry None, which getMeteogramFromPersistence then
            // drops.
            if ((dateEntry != null) && (temperature != null) && (trackWeatherRecord != null))
            {
                return FSharpOption<WeatherEntryForUI>.Some(new WeatherEntryForUI(dateEntry.Value, temperature.Value, expectValue, color, pressureTextValue, weatherImageValue, windImageValue, trackWeatherRecord.Value));
            }
            return null;
        }

        /// <summary>
        /// Expects the eight properties WeatherEntryToJson writes: 0 Date, 1 Temperature, 2 Expect,
        /// 3 Background, 4 PressureText, 5 WeatherImage, 6 WindImage, 7 Record; only the count and
        /// the four string tags are checked here, not names.
        /// </summary>
        internal static FSharpOption<WeatherEntryForUI> jsonToWeatherEntryForUI(global::FSharp.Data.JsonValue json)
        {
            if (json.Tag == JsonValue.Tags.Record)
            {
                global::FSharp.Data.JsonValue.Record record = (global::FSharp.Data.JsonValue.Record)json;
                Tuple<string, global::FSharp.Data.JsonValue>[] properties = record.properties;
                if ((properties != null) && (properties.Length == 8) && JsonValue.Tags.String == record.properties[2].Item2.Tag && JsonValue.Tags.String == record.properties[4].Item2.Tag && JsonValue.Tags.String == record.properties[5].Item2.Tag && JsonValue.Tags.String == record.properties[6].Item2.Tag)
                {
                    // Positions are passed in BuildWeatherEntry's parameter order: WindImage,
                    // WeatherImage, Temperature, Background, Record, PressureText, Expect, Date,
                    // with null for the Unit parameter.
                    return MeteogramStateRepository.BuildWeatherEntry(((global::FSharp.Data.JsonValue.String)record.properties[6].Item2).Item, ((global::FSharp.Data.JsonValue.String)record.properties[5].Item2).Item, record.properties[1].Item2, record.properties[3].Item2, record.properties[7].Item2, ((global::FSharp.Data.JsonValue.String)record.properties[4].Item2).Item, ((global::FSharp.Data.JsonValue.String)record.properties[2].Item2).Item, record.properties[0].Item2, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the whole entry list from the "MeteogramJson" key of the given settings rather
        /// than the shared settings property. Stored JSON that is not an array gives None, and text
        /// that is not JSON makes Parse throw.
        /// </summary>
        public static FSharpOption<List<WeatherEntryForUI>> getMeteogramFromPersistence(ISettings settings)
        {
            global::FSharp.Data.JsonValue jsonValue = global::FSharp.Data.JsonValue.Parse(settings.GetStringValue("MeteogramJson"));
            if (jsonValue.Tag == JsonValue.Tags.Array)
            {
                global::FSharp.Data.JsonValue.Array array = (global::FSharp.Data.JsonValue.Array)jsonValue;
                global::FSharp.Data.JsonValue[] elements = array.elements;
                if (elements == null)
                {
                    throw new ArgumentNullException("array");
                }
                // Each element is converted on its own; a malformed one becomes None in this array
                // without stopping the loop, though exceptions from nested readers still escape.
                FSharpOption<WeatherEntryForUI>[] weatherEntryForUIArray = new FSharpOption<WeatherEntryForUI>[elements.Length];
                for (int i = 0; i < elements.Length; i++)
                {
                    weatherEntryForUIArray[i] = MeteogramStateRepository.jsonToWeatherEntryForUI(elements[i]);
                }
                // Choose with the identity function keeps the Some values in order and drops the
                // None ones, so three stored entries with the second malformed give a list of two;
                // an empty array gives Some of an empty list, not None.
                return FSharpOption<List<WeatherEntryForUI>>.Some(new List<WeatherEntryForUI>(ArrayModule.Choose<FSharpOption<WeatherEntryForUI>, WeatherEntryForUI>(new OptionIdentity(), weatherEntryForUIArray)));
            }
            return null;
        }

        /// <summary>
        /// Overwrites "MeteogramJson" with the full list on each call, one record per entry through
        /// WeatherEntryToJson; an empty list stores an empty JSON array, which
        /// getMeteogramFromPersistence reads back as Some of an empty list.
        /// </summary>
        public static void saveMeteogramToPersistence(ISettings settings, List<WeatherEntryForUI> entries)
        {
            settings.SaveStringValue("MeteogramJson", MeteogramStateRepository.arrayText(SeqModule.Map(new WeatherEntryToJson(), entries)));
        }

        /// <summary>
        /// Collects the values into one JSON array and prints it with JsonSaveOptions.None; the
        /// entry list, the points and the path are all stored through it.
        /// </summary>
        internal static string arrayText(IEnumerable<global::FSharp.Data.JsonValue> elements)
        {
            return global::FSharp.Data.JsonValue.NewArray(ArrayModule.OfSeq(elements)).ToString(global::FSharp.Data.JsonSaveOptions.None, null);
        }

        /// <summary>
        /// What a forecast finished in the background left for the return: "Meteogram", "TooShort",
        /// "TooLong", or "" once shown.
        /// </summary>
        public static void saveType(string type)
        {
            // Goes through the shared settings property, so the flag lives in the same store as
            // the speed, points and path.
            MeteogramStateRepository.settings.SaveStringValue("MeteogramType", type);
        }

        public static FSharpOption<string> getType()
        {
            string type = MeteogramStateRepository.settings.GetStringValue("MeteogramType");
            // Null and empty text both count as nothing pending, so saving "" clears the flag and
            // getType then returns None.
            return string.IsNullOrEmpty(type) ? null : FSharpOption<string>.Some(type);
        }

        public static void saveMeteogramPointsToPersistence(List<Coordinate> points)
        {
            // Points are written with TrackRepository's CoordinateToJson but read back with
            // WidgetRepository's jsonToCoordinate, so the two must keep producing and accepting
            // the same JSON shape for a round trip.
            MeteogramStateRepository.settings.SaveStringValue("MeteogramPoints", MeteogramStateRepository.arrayText(SeqModule.Map(new TrackRepository.CoordinateToJson(), points)));
        }

        /// <summary>
        /// None when nothing is stored.
        /// </summary>
        public static FSharpOption<List<Coordinate>> getMeteogramPointsFromPersistence()
        {
            string text = MeteogramStateRepository.settings.GetStringValue("MeteogramPoints");
            // Non-empty text is parsed as a JSON array and every element converted with
            // jsonToCoordinate; text that is not valid JSON makes Parse throw.
            return string.IsNullOrEmpty(text) ? null : FSharpOption<List<Coordinate>>.Some(new List<Coordinate>(ArrayModule.Map(FSharpFunc<global::FSharp.Data.JsonValue, Coordinate>.FromConverter(DalleNo.Widget.WidgetRepository.jsonToCoordinate), global::FSharp.Data.JsonValue.Parse(text).AsArray())));
        }

        /// <summary>
        /// The timed points in the widget's form: {"Item1": coordinate, "Item2": "o" date, "Item3": distance}.
        /// </summary>
        public static void saveMeteogramPathToPersistence(IEnumerable<Tuple<Coordinate, DateTime, double>> path)
        {
            // Each tuple is unpacked into tupleToJson's three arguments, and
            // getMeteogramPathFromPersistence reads the result back with jsonToTuple from the same
            // WidgetRepository module.
            MeteogramStateRepository.settings.SaveStringValue("MeteogramPath", MeteogramStateRepository.arrayText(SeqModule.Map(FSharpFunc<Tuple<Coordinate, DateTime, double>, global::FSharp.Data.JsonValue>.FromConverter(p => DalleNo.Widget.WidgetRepository.tupleToJson(p.Item1, p.Item2, p.Item3)), path)));
        }

        public static FSharpOption<IEnumerable<Tuple<Coordinate, DateTime, double>>> getMeteogramPathFromPersistence()
        {
            string text = MeteogramStateRepository.settings.GetStringValue("MeteogramPath");
            // Null or empty text means no path was saved and gives None.
            if (string.IsNullOrEmpty(text))
                return null;
            // The mapped array is fully built here and returned as the IEnumerable, so callers can
            // enumerate it more than once without re-reading settings.
            Tuple<Coordinate, DateTime, double>[] path = ArrayModule.Map(FSharpFunc<global::FSharp.Data.JsonValue, Tuple<Coordinate, DateTime, double>>.FromConverter(DalleNo.Widget.WidgetRepository.jsonToTuple), global::FSharp.Data.JsonValue.Parse(text).AsArray());
            return FSharpOption<IEnumerable<Tuple<Coordinate, DateTime, double>>>.Some(path);
        }

        /// <summary>
        /// Unit-valued property that forwards to PathFlags.PathTooLongSaved on every read, so
        /// whatever that getter does happens each time saveTooLong is accessed, not once.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static Unit saveTooLong
        {
            get
            {
                return global::DialogCallbacks.PathFlags.PathTooLongSaved;
            }
        }

        /// <summary>
        /// Forwards to PathFlags.PathTooShortSaved on every read, in the same way as saveTooLong.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static Unit saveTooShort
        {
            get
            {
                return global::DialogCallbacks.PathFlags.PathTooShortSaved;
            }
        }

        /// <summary>
        /// Forwards to PathFlags.PathTooLongValue on each read, so the option reflects that member
        /// at the time of access.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpOption<string> getTooLong
        {
            get
            {
                return global::DialogCallbacks.PathFlags.PathTooLongValue;
            }
        }

        /// <summary>
        /// Forwards to PathFlags.PathTooShortValue on each read, in the same way as getTooLong.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpOption<string> getTooShort
        {
            get
            {
                return global::DialogCallbacks.PathFlags.PathTooShortValue;
            }
        }

        /// <summary>
        /// Continuation for PrintFormatToStringThen in trackWeatherRecordToJson: it returns the
        /// formatted text unchanged, so the printf call yields a plain string.
        /// </summary>
        internal class StringIdentity : FSharpFunc<string, string>
        {
            internal StringIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal partial class WeatherEntryToJson : FSharpFunc<WeatherEntryForUI, global::FSharp.Data.JsonValue>
        {
            internal WeatherEntryToJson()
            {
            }

            /// <summary>
            /// The eight properties in the order jsonToWeatherEntryForUI reads them by index.
            /// </summary>
            public override global::FSharp.Data.JsonValue Invoke(WeatherEntryForUI e)
            {
                // Each nested part is delegated to its own writer: dateEntryToJson, tempToJson,
                // colorToJson for Background and trackWeatherRecordToJson for Record, so changing
                // any nested shape means updating the matching reader too.
                return global::FSharp.Data.JsonValue.NewRecord(new Tuple<string, global::FSharp.Data.JsonValue>[] { new Tuple<string, global::FSharp.Data.JsonValue>("Date", MeteogramStateRepository.dateEntryToJson(e.Date)), new Tuple<string, global::FSharp.Data.JsonValue>("Temperature", MeteogramStateRepository.tempToJson(e.Temperature)), new Tuple<string, global::FSharp.Data.JsonValue>("Expect", global::FSharp.Data.JsonValue.NewString(e.Expect)), new Tuple<string, global::FSharp.Data.JsonValue>("Background", MeteogramStateRepository.colorToJson(e.Background)), new Tuple<string, global::FSharp.Data.JsonValue>("PressureText", global::FSharp.Data.JsonValue.NewString(e.PressureText)), new Tuple<string, global::FSharp.Data.JsonValue>("WeatherImage", global::FSharp.Data.JsonValue.NewString(e.WeatherImage)), new Tuple<string, global::FSharp.Data.JsonValue>("WindImage", global::FSharp.Data.JsonValue.NewString(e.WindImage)), new Tuple<string, global::FSharp.Data.JsonValue>("Record", MeteogramStateRepository.trackWeatherRecordToJson(e.Record)) });
            }
        }

        /// <summary>
        /// Identity passed to ArrayModule.Choose in getMeteogramFromPersistence: returning each
        /// option as it is makes Choose keep exactly the Some entries.
        /// </summary>
        internal class OptionIdentity : FSharpFunc<FSharpOption<WeatherEntryForUI>, FSharpOption<WeatherEntryForUI>>
        {
            internal OptionIdentity()
            {
            }

            public override FSharpOption<WeatherEntryForUI> Invoke(FSharpOption<WeatherEntryForUI> x)
            {
                return x;
            }
        }
    }
}
