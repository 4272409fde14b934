/*
 * Saves one weather widget as JSON text under the settings key "WidgetData" and loads it back.
 * saveWidgetData builds a {"Case", "Fields"} record with FSharp.Data's JsonValue, using
 * weatherEntryToJson, DateEntryToJson, TemperatureEntryToJson and tupleToJson for the nested
 * parts. getWidgetData reads the text back. ParseWidgetData checks the outer shape and the case
 * name, then hands off to ParsePointWidget or ParseTrackWidget, which rebuild the widget through
 * the jsonTo* readers; these mirror the writers property for property. The result is a
 * WidgetOption: either Some with the widget or the shared None. A wrong outer shape gives None,
 * while a missing property or a wrong inner shape throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Core;
using FSharp.Data;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.Meteogram.UI;

namespace DalleNo.Widget
{
    public static partial class WidgetRepository
    {
        /// <summary>
        /// Reads one hour span in the {Text, FontSize} layout that DateEntryToJson writes. A
        /// missing property throws from GetProperty.
        /// </summary>
        internal static Span jsonToSpan(JsonValue x)
        {
            return new Span(x.GetProperty("Text").AsString(null), x.GetProperty("FontSize").AsFloat(null, null));
        }

        /// <summary>
        /// Reads a {Latitude, Longitude} record. The same layout is used for track points, point
        /// positions and the Item1 of each path point.
        /// </summary>
        internal static Coordinate jsonToCoordinate(JsonValue x)
        {
            return new Coordinate(x.GetProperty("Latitude").AsFloat(null, null), x.GetProperty("Longitude").AsFloat(null, null));
        }

        /// <summary>
        /// Reads back a path point written by tupleToJson.
        /// </summary>
        internal static Tuple<Coordinate, DateTime, double> jsonToTuple(JsonValue x)
        {
            // The properties are read in the tuple's own order. Item1 goes through
            // jsonToCoordinate, so a point with no Latitude or Longitude throws.
            return new Tuple<Coordinate, DateTime, double>(jsonToCoordinate(x.GetProperty("Item1")), x.GetProperty("Item2").AsDateTime(null), x.GetProperty("Item3").AsFloat(null, null));
        }

        /// <summary>
        /// The inverse of jsonToWeatherEntry; the background colour is not stored.
        /// </summary>
        public static JsonValue weatherEntryToJson(WidgetWeatherEntry x)
        {
            // Writes twelve properties. WindSpeedMetersPerSec and Pressure are written as JSON
            // numbers and read back with AsInteger. Date and Temperature become nested records
            // from DateEntryToJson and TemperatureEntryToJson.
            return JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Date", DateEntryToJson(x.date)), new Tuple<string, JsonValue>("Weather", JsonValue.NewString(x.weather)), new Tuple<string, JsonValue>("Temperature", TemperatureEntryToJson(x.temperature)), new Tuple<string, JsonValue>("Wind", JsonValue.NewString(x.wind)), new Tuple<string, JsonValue>("WindSpeed", JsonValue.NewString(x.windSpeed)), new Tuple<string, JsonValue>("WindSpeedUnit", JsonValue.NewString(x.windSpeedUnit)), new Tuple<string, JsonValue>("WindSpeedMetersPerSec", JsonValue.NewNumber(x.windSpeedMetersPerSec)), new Tuple<string, JsonValue>("Pressure", JsonValue.NewNumber(x.pressure)), new Tuple<string, JsonValue>("PressureText", JsonValue.NewString(x.pressureText)), new Tuple<string, JsonValue>("Expect", JsonValue.NewString(x.expect)), new Tuple<string, JsonValue>("Distance", JsonValue.NewString(x.distance)), new Tuple<string, JsonValue>("DistanceUnit", JsonValue.NewString(x.distanceUnit)) });
        }

        /// <summary>
        /// Reads back the record written by weatherEntryToJson. The Temperature record and its
        /// colour ref, and the Date record with its Hour array, are fetched first. Each Hour
        /// element then becomes a Span, in the same order.
        /// </summary>
        public static WidgetWeatherEntry jsonToWeatherEntry(JsonValue x)
        {
            JsonValue propertyValue = x.GetProperty("Temperature");
            JsonValue colorRef = propertyValue.GetProperty("TemperatureColorRef");
            JsonValue date = x.GetProperty("Date");
            JsonValue property = date.GetProperty("Hour");
            Color background = new Color(1.0, 1.0, 1.0, 1.0, 1.0, 0.0, 0.0);
            string dayName = date.GetProperty("Date").AsString(null);
            // An empty Hour array gives a zero-length span array, and the loop below then runs
            // zero times.
            JsonValue[] jsonValueArray = property.AsArray();
            if (jsonValueArray == null)
            {
                throw new ArgumentNullException("array");
            }
            int length = jsonValueArray.Length;
            Span[] spanArray = new Span[length];
            for (int i = 0; i <= length - 1; i++)
            {
                spanArray[i] = jsonToSpan(jsonValueArray[i]);
            }

            // Background and text colour are always rebuilt from fixed constants, not read from
            // the JSON. Only the temperature colour ref comes from the stored A, R, G and B
            // values.
            return new WidgetWeatherEntry(new DateEntry(dayName, spanArray, date.GetProperty("FullDate").AsDateTime(null)), x.GetProperty("Weather").AsString(null), new WidgetTemperatureEntry(propertyValue.GetProperty("TemperatureText").AsString(null), new Color(1.0, 1.0, 1.0, 1.0, 1.0, 0.0, 0.0), new ArgbColor(colorRef.GetProperty("A").AsFloat(null, null), colorRef.GetProperty("R").AsFloat(null, null), colorRef.GetProperty("G").AsFloat(null, null), colorRef.GetProperty("B").AsFloat(null, null)), propertyValue.GetProperty("TemperatureValue").AsInteger(null), propertyValue.GetProperty("TemperatureCelsius").AsInteger(null)), x.GetProperty("Wind").AsString(null), x.GetProperty("WindSpeed").AsString(null), x.GetProperty("WindSpeedUnit").AsString(null), x.GetProperty("WindSpeedMetersPerSec").AsInteger(null), x.GetProperty("Pressure").AsInteger(null), x.GetProperty("PressureText").AsString(null), x.GetProperty("Expect").AsString(null), x.GetProperty("Distance").AsString(null), x.GetProperty("DistanceUnit").AsString(null), background);
        }

        /// <summary>
        /// Hour spans keep only Text and FontSize. FullDate uses "o" so that AsDateTime can read it
        /// back unchanged.
        /// </summary>
        internal static JsonValue DateEntryToJson(DateEntry d)
        {
            // The reader fetches Date, Hour and FullDate by name, so the order fixed here only
            // shapes the stored text.
            Tuple<string, JsonValue>[] tupleArray = new Tuple<string, JsonValue>[3];
            tupleArray[0] = new Tuple<string, JsonValue>("Date", JsonValue.NewString(d.Date));
            // Each span becomes a {Text, FontSize} record in the order of d.Hour.
            // jsonToWeatherEntry reads them back into a Span array of the same length.
            tupleArray[1] = new Tuple<string, JsonValue>("Hour", JsonValue.NewArray(Enumerable.Select(d.Hour, s => JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Text", JsonValue.NewString(s.Text)), new Tuple<string, JsonValue>("FontSize", JsonValue.NewFloat(s.FontSize)) })).ToArray<JsonValue>()));
            tupleArray[2] = new Tuple<string, JsonValue>("FullDate", JsonValue.NewString(d.FullDate.ToString("o")));
            return JsonValue.NewRecord(tupleArray);
        }

        internal static JsonValue TemperatureEntryToJson(WidgetTemperatureEntry t)
        {
            // The two temperature numbers go through Convert.ToDecimal because NewNumber takes a
            // decimal, and they come back with AsInteger. The A, R, G and B channels are written
            // as floats and rebuilt into an ArgbColor on load. The text colour is not written.
            return JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("TemperatureText", JsonValue.NewString(t.temperatureText)), new Tuple<string, JsonValue>("TemperatureColorRef", JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("A", JsonValue.NewFloat(t.temperatureColorRef.A)), new Tuple<string, JsonValue>("R", JsonValue.NewFloat(t.temperatureColorRef.R)), new Tuple<string, JsonValue>("G", JsonValue.NewFloat(t.temperatureColorRef.G)), new Tuple<string, JsonValue>("B", JsonValue.NewFloat(t.temperatureColorRef.B)) })), new Tuple<string, JsonValue>("TemperatureValue", JsonValue.NewNumber(Convert.ToDecimal(t.temperatureValue))), new Tuple<string, JsonValue>("TemperatureCelsius", JsonValue.NewNumber(Convert.ToDecimal(t.temperatureCelsius))) });
        }
        
        /// <summary>
        /// Rebuilds a route widget from the three elements of its "Fields" array. item1 is the
        /// track record, item2 is the forecast entry array, and item3 is the nested "Path" union
        /// record. Any missing property or wrong value type throws from FSharp.Data instead of
        /// returning None.
        /// </summary>
        internal static WidgetOption ParseTrackWidget(JsonValue item3, JsonValue item2, JsonValue item1, Unit unitVar)
        {
            // item1 is the track record that saveWidgetData writes: creationDate, name, Speed and
            // Points. Speed is stored as a decimal number and read back here as an integer.
            DateTime creationDate = item1.GetProperty("creationDate").AsDateTime(null);
            string name = item1.GetProperty("name").AsString(null);
            int speed = item1.GetProperty("Speed").AsInteger(null);
            DateTime creationDateTime1 = creationDate;
            string name1 = name;
            // Each Points element is a {Latitude, Longitude} record. The coordinate array built
            // below keeps their order and count.
            JsonValue[] jsonValueArray = item1.GetProperty("Points").AsArray();
            if (jsonValueArray == null)
            {
                throw new ArgumentNullException("array");
            }
            int num1 = jsonValueArray.Length;
            Coordinate[] coordinateArray = new Coordinate[num1];
            string Name2 = name1;
            DateTime creationDateTime2 = creationDateTime1;
            for (int index = 0; index <= num1 - 1; ++index)
                coordinateArray[index] = jsonToCoordinate(jsonValueArray[index]);
            RoadTrack roadTrack = new RoadTrack(creationDateTime2, Name2, coordinateArray, speed);
            // item2 holds the forecast entries. Each one goes through jsonToWeatherEntry in order.
            JsonValue[] jsonValueArray1 = item2.AsArray();
            if (jsonValueArray1 == null)
            {
                throw new ArgumentNullException("array");
            }
            int num2 = jsonValueArray1.Length;
            WidgetWeatherEntry[] source1 = new WidgetWeatherEntry[num2];
            for (int index = 0; index <= num2 - 1; ++index)
                source1[index] = jsonToWeatherEntry(jsonValueArray1[index]);
            WidgetWeatherEntry[] array1 = source1;
            // item3 is the nested {Case, Fields} record of the path. Only its Fields property is
            // read, so the stored Case value is not checked here.
            JsonValue[] array2 = item3.GetProperty("Fields").AsArray();
            Tuple<Coordinate, DateTime, double>[] tupleArray;
            // A "Fields" array holding exactly one element that is itself an array is unwrapped
            // one level, so both a nested [[p1, p2]] and a flat [p1, p2] layout load the same way.
            // saveWidgetData writes the flat form.
            if (array2 != null && array2.Length == 1 && array2[0].Tag == 4)
            {
                // For example, Fields = [[p1, p2]] takes this branch and yields two points. A flat
                // one-point Fields = [p1] has a record, not an array, as its single element, so it
                // goes to the else branch and yields one point.
                JsonValue.Array array = (JsonValue.Array)array2[0];
                JsonValue[] jsonValueArray2 = array.elements;
                if (jsonValueArray2 == null)
                {
                    throw new ArgumentNullException("array");
                }
                int num3 = jsonValueArray2.Length;
                Tuple<Coordinate, DateTime, double>[] source2 = new Tuple<Coordinate, DateTime, double>[num3];
                for (int index = 0; index <= num3 - 1; ++index)
                    source2[index] = jsonToTuple(jsonValueArray2[index]);
                tupleArray = source2;
            }
            else
            {
                JsonValue[] jsonValueArray2 = array2;
                if (jsonValueArray2 == null)
                {
                    throw new ArgumentNullException("array");
                }
                int num3 = jsonValueArray2.Length;
                Tuple<Coordinate, DateTime, double>[] source2 = new Tuple<Coordinate, DateTime, double>[num3];
                for (int index = 0; index <= num3 - 1; ++index)
                    source2[index] = jsonToTuple(jsonValueArray2[index]);
                // tupleArray now holds the path points. The return below reads the distance unit
                // from the first forecast entry, so an entries array with no elements throws
                // IndexOutOfRangeException there.
                tupleArray = source2;
            }
            // The path's distances are in the unit its rows were saved in.
            return WidgetOption.NewSome(WidgetData.NewTrackWidget(roadTrack, array1, RoadPath.NewPath(tupleArray, SpeedUnit.From(array1[0].DistanceUnit))));
        }

        /// <summary>
        /// Receives the whole "Fields" property pair from ParseWidgetData and uses only its value.
        /// Element 0 is the track record with creationDate, name and a nested Position, and element
        /// 1 is the forecast entry array. unitVar is not read, and callers pass null.
        /// </summary>
        internal static WidgetOption ParsePointWidget(Tuple<string, JsonValue> fields, Unit unitVar)
        {
            JsonValue item = fields.Item2;
            // Only a two-element array of [track record, forecast entries] matches. Any other
            // shape ends in MatchFailureException instead of None.
            if (item.Tag == 4)
            {
                JsonValue.Array array = (JsonValue.Array) item;
                JsonValue[] jsonValueArray1 = array.elements;
                if (jsonValueArray1 != null && jsonValueArray1.Length == 2)
                {
                    JsonValue jsonValue1 = array.elements[1];
                    JsonValue jsonValue2 = array.elements[0];
                    Coordinate position;
                    JsonValue jsonValue3 =  jsonValue2.GetProperty("Position");
                    // Position is read inline, with the same Latitude and Longitude names that
                    // jsonToCoordinate uses.
                    position = new Coordinate(jsonValue3.GetProperty("Latitude").AsFloat(null, null), jsonValue3.GetProperty("Longitude").AsFloat(null, null));
                    PointTrack pointTrack = new PointTrack(jsonValue2.GetProperty("creationDate").AsDateTime(null), jsonValue2.GetProperty("name").AsString(null), position);
                    JsonValue[] jsonValueArray2 = jsonValue1.AsArray();
                    if (jsonValueArray2 == null)
                    {
                        throw new ArgumentNullException("array");
                    }
                    int length = jsonValueArray2.Length;
                    WidgetWeatherEntry[] source = new WidgetWeatherEntry[length];
                    for (int i = 0; i <= length - 1; ++i)
                        source[i] = jsonToWeatherEntry(jsonValueArray2[i]);
                    WidgetWeatherEntry[] array2 = source;
                    // No single entry is looked up here, unlike in ParseTrackWidget, so an empty
                    // entries array still gives Some.
                    return WidgetOption.NewSome(WidgetData.NewPointWidget(pointTrack, array2));
                }
            }
            // Reached for any Fields value other than a two-element array, such as a record or an
            // array of three.
            throw new MatchFailureException("C:\\Repositories\\dalleno\\DalleNo.ViewModel.Widget\\WidgetRepository.fs", 104, 30);
        }

        /// <summary>
        /// The stored text must be a record of exactly two properties with "Case" first and
        /// "Fields" second, matching the order saveWidgetData writes. An unknown case name or wrong
        /// shape gives None. Malformed JSON text throws from JsonValue.Parse.
        /// </summary>
        internal static WidgetOption ParseWidgetData(string data, Unit unitVar)
        {
            JsonValue source = JsonValue.Parse(data);
            // Tag 3 is a JSON record. Tag 4 is an array, and tag 0 is a string.
            if (source.Tag == 3)
            {
                JsonValue.Record record = (JsonValue.Record)source;
                // Only positions are checked. properties[0] must hold the case name as a string
                // and properties[1] the fields, and the property names themselves are never
                // compared. A record with one or three properties gives None.
                if (record.properties != null && record.properties.Length == 2)
                {
                    Tuple<string, JsonValue> Value = record.properties[1];
                    JsonValue jsonValue = record.properties[0].Item2;
                    if (jsonValue.Tag == 0)
                    {
                        JsonValue.String String = (JsonValue.String)jsonValue;
                        // The static string.Equals is ordinal and case-sensitive. A value such as
                        // "trackwidget" fails this test, fails the PointWidget test below, and
                        // ends in None.
                        if (string.Equals(String.Item, "TrackWidget"))
                        {
                            JsonValue array = Value.Item2;
                            if (array.Tag == 4)
                            {
                                JsonValue.Array array1 = (JsonValue.Array)array;
                                // A TrackWidget needs exactly three fields: track, entries and
                                // path. Any other count gives None.
                                if (array1.elements != null && array1.elements.Length == 3)
                                {
                                    JsonValue item3 = array1.elements[2];
                                    JsonValue item2 = array1.elements[1];
                                    JsonValue item1 = array1.elements[0];
                                    return ParseTrackWidget(item3, item2, item1, null);
                                }
                            }
                            // A TrackWidget whose Fields is not an array, or has a count other
                            // than three, stops here and never reaches the PointWidget test.
                            return WidgetOption.None;
                        }
                    }
                    // The tag is tested again because a string that is not "TrackWidget" falls
                    // through from the branch above.
                    if (jsonValue.Tag == 0)
                    {
                        JsonValue.String String = (JsonValue.String)jsonValue;
                        if (string.Equals(String.Item, "PointWidget"))
                        {
                            Tuple<string, JsonValue> tuple = Value;
                            // The fields pair is passed on unchecked. ParsePointWidget validates
                            // its shape and throws, rather than returning None, when the shape is
                            // wrong.
                            return WidgetRepository.ParsePointWidget(tuple, null);
                        }}
                    // Reached when the first property is not a string, or is a string other than
                    // the two case names.
                    return WidgetOption.None;
                }
            }
            return WidgetOption.None;
        }

        /// <summary>
        /// Entry point for loading. A null settings object, or a missing or empty "WidgetData"
        /// value, gives None without parsing.
        /// </summary>
        public static WidgetOption getWidgetData(ISettings settings)
        {
            // object.Equals(settings, null) is true only for a null reference, so any non-null
            // settings object is queried.
            if (!object.Equals(settings, null))
            {
                string widgetData = settings.GetStringValue("WidgetData");
                // No exception is caught here. Malformed text, a missing property or a wrong inner
                // shape reaches the caller as an exception instead of None.
                return string.IsNullOrEmpty(widgetData) ? WidgetOption.None : WidgetRepository.ParseWidgetData(widgetData, null);
            }
            return WidgetOption.None;
        }

        /// <summary>
        /// The names Item1, Item2 and Item3 mirror the tuple's members, and jsonToTuple reads these points
        /// back. The timestamp is written with the round-trip "o" format.
        /// </summary>
        public static JsonValue tupleToJson(Coordinate WgsCoordinate, DateTime timestamp, double Speed)
        {
            // Speed is written as a float, matching the double Item3 that jsonToTuple reads with
            // AsFloat.
            return JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Item1", JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(WgsCoordinate.Latitude)), new Tuple<string, JsonValue>("Longitude", JsonValue.NewFloat(WgsCoordinate.Longitude)) })), new Tuple<string, JsonValue>("Item2", JsonValue.NewString(timestamp.ToString("o"))), new Tuple<string, JsonValue>("Item3", JsonValue.NewFloat(Speed)) });
        }

        /// <summary>
        /// Writes the widget as {"Case": ..., "Fields": [...]} under the settings key "WidgetData",
        /// replacing any earlier value. Property order matters, because ParseWidgetData matches
        /// Case and Fields by position.
        /// </summary>
        public static void saveWidgetData(WidgetData widgetData, ISettings settings)
        {
            // For a PointWidget, Fields gets exactly two elements, the track record and the
            // entries array. This is the shape that ParsePointWidget accepts.
            if (widgetData is WidgetData.PointWidget)
            {
                WidgetData.PointWidget pointWidget = (WidgetData.PointWidget)widgetData;

                IEnumerable<WidgetWeatherEntry> entries = pointWidget.item2;
                PointTrack track = pointWidget.item1;
                // creationDate is written in the round-trip "o" format, which the loaders read
                // back with AsDateTime. The entries are written in the order the sequence yields
                // them.
                JsonValue json = JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Case", JsonValue.NewString("PointWidget")), new Tuple<string, JsonValue>("Fields", JsonValue.NewArray(new JsonValue[]
				{
					JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("creationDate", JsonValue.NewString(track.creationDate.ToString("o"))), new Tuple<string, JsonValue>("name", JsonValue.NewString(track.name)), new Tuple<string, JsonValue>("Position", JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(track.Position.Latitude)), new Tuple<string, JsonValue>("Longitude", JsonValue.NewFloat(track.Position.Longitude)) })) }),
					JsonValue.NewArray(Enumerable.Select(entries, (WidgetWeatherEntry x) => weatherEntryToJson(x)).ToArray<JsonValue>())
				})) });
                settings.SaveStringValue("WidgetData", json.ToString(JsonSaveOptions.None, null));
            }
            else
            {
                // Every value that is not a PointWidget is cast here. A value of any other
                // WidgetData type throws InvalidCastException.
                WidgetData.TrackWidget trackWidget = (WidgetData.TrackWidget)widgetData;
                // Any RoadPath case other than Path throws, so nothing is saved for it.
                if (trackWidget.item3 is RoadPath.Path)
                {
                    RoadPath.Path path = (RoadPath.Path)trackWidget.item3;

                    IEnumerable<Tuple<Coordinate, DateTime, double>> points = path.Item1;
                    IEnumerable<WidgetWeatherEntry> entries = trackWidget.item2;
                    RoadTrack track = trackWidget.item1;
                    // Fields gets three elements in the order ParseWidgetData unpacks them: the
                    // track record, the entries, and the path. The path is a nested {Case: "Path",
                    // Fields: [...]} record whose points tupleToJson writes flat. Speed goes
                    // through Convert.ToDecimal, and ParseTrackWidget reads it back as an integer.
                    JsonValue json = JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Case", JsonValue.NewString("TrackWidget")), new Tuple<string, JsonValue>("Fields", JsonValue.NewArray(new JsonValue[]
					{
						JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("creationDate", JsonValue.NewString(track.creationDate.ToString("o"))), new Tuple<string, JsonValue>("name", JsonValue.NewString(track.name)), new Tuple<string, JsonValue>("Speed", JsonValue.NewNumber(Convert.ToDecimal(track.Speed))), new Tuple<string, JsonValue>("Points", JsonValue.NewArray(Enumerable.Select(track.Points, (Coordinate w) => JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(w.Latitude)), new Tuple<string, JsonValue>("Longitude", JsonValue.NewFloat(w.Longitude)) })).ToArray<JsonValue>())) }),
						JsonValue.NewArray(Enumerable.Select(entries, (WidgetWeatherEntry x) => weatherEntryToJson(x)).ToArray<JsonValue>()),
						JsonValue.NewRecord(new Tuple<string, JsonValue>[] { new Tuple<string, JsonValue>("Case", JsonValue.NewString("Path")), new Tuple<string, JsonValue>("Fields", JsonValue.NewArray(Enumerable.Select(points, ((Tuple<Coordinate, DateTime, double> tupledArg) => tupleToJson(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3))).ToArray<JsonValue>())) })
					})) });
                    settings.SaveStringValue("WidgetData", json.ToString(JsonSaveOptions.None, null));
                    return;
                }
                throw new MatchFailureException("C:\\Repositories\\dalleno\\DalleNo.ViewModel.Widget\\WidgetRepository.fs", 129, 18);
            }
        }
        /// <summary>
        /// Result of loading: Some wraps the parsed widget, and None means nothing stored or
        /// unusable data. Every None is the single shared instance.
        /// </summary>
        public abstract class WidgetOption : IEquatable<WidgetOption>, IStructuralEquatable
        {
            /// <summary>
            /// The one _None instance. The None property always returns it, so every None returned
            /// by the loaders is this same reference.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly WidgetRepository.WidgetOption _unique_None = new WidgetRepository.WidgetOption._None();

            /// <summary>
            /// The internal constructor keeps code outside this assembly from adding further cases.
            /// </summary>
            [DebuggerNonUserCode]
            internal WidgetOption()
            {
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static WidgetRepository.WidgetOption NewSome(WidgetData item)
            {
                return new WidgetRepository.WidgetOption.Some(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsSome
            {
                [DebuggerNonUserCode]
                get
                {
                    // IsSome is a plain type test, so the _None instance gives false.
                    return this is WidgetRepository.WidgetOption.Some;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static WidgetRepository.WidgetOption None
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                get
                {
                    return WidgetRepository.WidgetOption._unique_None;
                }
            }

            /// <summary>
            /// The comparer is passed on to the widget data's own hash, so structural hashing
            /// reaches its nested values.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    if (this is WidgetRepository.WidgetOption.Some)
                    {
                        WidgetRepository.WidgetOption.Some some = (WidgetRepository.WidgetOption.Some)this;
                        // With num at 0, both shift terms are 0. An item hash of 10 therefore
                        // gives -1640531527 + 10 = -1640531517, and in an unchecked context the
                        // sum wraps on overflow.
                        num = 0;
                        // Hash mixing with the golden-ratio constant. None always hashes to 1, and
                        // a null receiver to 0.
                        num = -1640531527 + (some.item.GetHashCode(comp) + (num << 6) + (num >> 2));
                        return num;
                    }
                    num = 1;
                    return num;
                }
                return 0;
            }

            public override sealed int GetHashCode()
            {
                // Delegates to the comparer overload with F#'s
                // LanguagePrimitives.GenericEqualityComparer.
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality with an explicit comparer. For two Somes, the comparer is passed
            /// into WidgetData.Equals.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    WidgetRepository.WidgetOption option = obj as WidgetRepository.WidgetOption;
                    if (option != null)
                    {
                        // Equality compares the case first. Two Nones are always equal, and two
                        // Somes compare their widget data.
                        int num = this is WidgetRepository.WidgetOption._None ? 1 : 0;
                        int tag2 = option is WidgetRepository.WidgetOption._None ? 1 : 0;
                        if (num == tag2)
                        {
                            if (this is WidgetRepository.WidgetOption.Some)
                            {
                                WidgetRepository.WidgetOption.Some some = (WidgetRepository.WidgetOption.Some)this;
                                WidgetRepository.WidgetOption.Some option1 = (WidgetRepository.WidgetOption.Some)option;
                                WidgetData widgetData = some.item;
                                WidgetData widget2 = option1.item;
                                return widgetData.Equals((object)widget2, comp);
                            }
                            return true;
                        }
                        return false;
                    }
                    // An obj that is null or is not a WidgetOption gives false.
                    return false;
                }
                return obj == null ? true : false;
            }

            /// <summary>
            /// Uses the same case test as the comparer overload. Two Somes, however, are compared
            /// with WidgetData's own Equals and no comparer.
            /// </summary>
            public bool Equals(WidgetRepository.WidgetOption obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num1 = this is WidgetRepository.WidgetOption._None ? 1 : 0;
                        int num2 = obj is WidgetRepository.WidgetOption._None ? 1 : 0;
                        if (num1 == num2)
                        {
                            if (this is WidgetRepository.WidgetOption.Some)
                            {
                                WidgetRepository.WidgetOption.Some some = (WidgetRepository.WidgetOption.Some)this;
                                WidgetRepository.WidgetOption.Some option = (WidgetRepository.WidgetOption.Some)obj;
                                return some.item.Equals(option.item);
                            }
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null ? true : false;
            }

            /// <summary>
            /// Routes to the typed Equals. An object that is not a WidgetOption, including null,
            /// gives false.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                WidgetRepository.WidgetOption obj1 = obj as WidgetRepository.WidgetOption;
                if (obj1 != null)
                    return this.Equals(obj1);
                else
                    return false;
            }

            /// <summary>
            /// The Some case. item is set once in the constructor and exposed read-only through
            /// Item.
            /// </summary>
            public class Some : WidgetRepository.WidgetOption
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly WidgetData item;

                [DebuggerNonUserCode]
                internal Some(WidgetData item)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public WidgetData Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }

            /// <summary>
            /// The None case carries no data. Within this code, the only instance ever created is
            /// _unique_None.
            /// </summary>
            internal class _None : WidgetRepository.WidgetOption
            {
                [DebuggerNonUserCode]
                internal _None()
                {
                }
            }
        }
    }
}
