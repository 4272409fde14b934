using System;
using System.Collections.Generic;
using System.Linq;
using FSharp.Data;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Runtime.CompilerServices;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.ViewModel
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class TrackRepository
    {
        internal  static FSharpOption<Coordinate> jsonToPoint(JsonValue value)
        {
            if(value.Tag == JsonValue.Tags.Record)
            {
                var record = (JsonValue.Record)value;
                Tuple<string, JsonValue>[] properties = record.properties;
                // Fields are taken by position: the first number becomes the first Coordinate
                // argument and the second number the second. The names are not checked, so a
                // record written with Longitude before Latitude would swap the two values.
                if(!(properties == null) && properties.Length == 2 && properties[0].Item2.Tag == JsonValue.Tags.Number && properties[1].Item2.Tag == JsonValue.Tags.Number)
                {
                    var number = (JsonValue.Number)properties[0].Item2;
                    var number2 = (JsonValue.Number)properties[1].Item2;
                    string item = properties[1].Item1;
                    decimal item2 = number2.Item;
                    string item3 = properties[0].Item1;
                    decimal item4 = number.Item;
                    // Converting decimal to double can lose precision. For example, 48.8566 may
                    // not round-trip exactly.
                    return FSharpOption<Coordinate>.Some(new Coordinate(Convert.ToDouble(item4), Convert.ToDouble(item2)));
                }
                return null;
            }
            return null;
        }

        internal  static FSharpOption<Track> ParsePointTrack(JsonValue[] fields, Unit unitVar)
        {
            bool flag = fields != null && fields.Length == 1 && fields[0].Tag == JsonValue.Tags.Record;
            if(flag)
            {
                var record = (JsonValue.Record)fields[0];
                Tuple<string, JsonValue>[] properties = record.properties;
                // The third field is not type-checked here. It is passed to jsonToPoint, which
                // returns null for anything that is not a two-number record, and in that case the
                // whole track is rejected.
                bool flag2 = !(properties == null) && properties.Length == 3 && record.properties[0].Item2.Tag == JsonValue.Tags.String && record.properties[1].Item2.Tag == JsonValue.Tags.String;
                if(flag2)
                {
                    var str = (JsonValue.String)record.properties[0].Item2;
                    var str2 = (JsonValue.String)record.properties[1].Item2;
                    var jsonValue = record.properties[2].Item2;
                    string item = record.properties[2].Item1;
                    var stringExtensions = str2.Item;
                    string item2 = record.properties[1].Item1;
                    var stringExtensions2 = str.Item;
                    string item3 = record.properties[0].Item1;
                    var jsonToPoint = TrackRepository.jsonToPoint(jsonValue);
                    if(jsonToPoint == null)
                    {
                        return null;
                    }
                    var fSharpOption = jsonToPoint;
                    var value = fSharpOption.Value;
                    // The second string is parsed as the creation date and the first is used as
                    // the name. This matches the order trackToJson writes: creationDate first,
                    // then name.
                    return FSharpOption<Track>.Some(Track.NewPointTrack(new PointTrack(StringExtensions.AsDateTime(stringExtensions2, null), stringExtensions, value)));
                }
            }
            return null;
        }

        internal  static FSharpOption<Track> ParseRoadTrack(JsonValue[] fields, Unit unitVar)
        {
            bool flag = fields != null && fields.Length == 1 && fields[0].Tag == JsonValue.Tags.Record;
            if(flag)
            {
                var record = (JsonValue.Record)fields[0];
                Tuple<string, JsonValue>[] properties = record.properties;
                bool flag2 = !(properties == null) && properties.Length == 4 && record.properties[0].Item2.Tag == JsonValue.Tags.String && record.properties[1].Item2.Tag == JsonValue.Tags.String;
                if(flag2)
                {
                    var str = (JsonValue.String)record.properties[0].Item2;
                    var str2 = (JsonValue.String)record.properties[1].Item2;
                    bool flag3 = record.properties[2].Item2.Tag == JsonValue.Tags.Number && record.properties[3].Item2.Tag == JsonValue.Tags.Array;
                    if(flag3)
                    {
                        var number = (JsonValue.Number)record.properties[2].Item2;
                        var array = (JsonValue.Array)record.properties[3].Item2;
                        decimal item = number.Item;
                        string item2 = record.properties[2].Item1;
                        JsonValue[] elements = array.elements;
                        string item3 = record.properties[3].Item1;
                        var stringExtensions = str2.Item;
                        string item4 = record.properties[1].Item1;
                        var stringExtensions2 = str.Item;
                        string item5 = record.properties[0].Item1;
                        // Points that fail jsonToPoint are dropped here, so a route keeps only its
                        // readable coordinates and may end up with fewer points than were saved,
                        // or none.
                        Coordinate[] source = ArrayModule.Choose<FSharpOption<Coordinate>, Coordinate>(new TrackRepository.IdentityCoordinateChooser(), elements.Select<JsonValue, FSharpOption<Coordinate>>(jsonToPoint).ToArray());
                        DateTime item6 = StringExtensions.AsDateTime(stringExtensions2, null);
                        // The speed is stored as a JSON number (decimal) and truncated toward zero
                        // by the cast, so 12.9 reads back as 12. A value outside the int range
                        // throws OverflowException, and jsonToTracks skips this track.
                        int item7 = (int)item;
                        return FSharpOption<Track>.Some(Track.NewRoadTrack(new RoadTrack(item6, stringExtensions, source, item7)));
                    }
                    else
                    {
                        // This is the same record with Speed and Points in the opposite order. The
                        // parser matches fields by position and type, not by name, so both orders
                        // are accepted.
                        bool flag4 = record.properties[2].Item2.Tag == JsonValue.Tags.Array && record.properties[3].Item2.Tag == JsonValue.Tags.Number;
                        if(flag4)
                        {
                            var array2 = (JsonValue.Array)record.properties[2].Item2;
                            var number2 = (JsonValue.Number)record.properties[3].Item2;
                            decimal item8 = number2.Item;
                            string item9 = record.properties[3].Item1;
                            JsonValue[] elements2 = array2.elements;
                            string item10 = record.properties[2].Item1;
                            var stringExtensions3 = str2.Item;
                            string item11 = record.properties[1].Item1;
                            var stringExtensions4 = str.Item;
                            string item12 = record.properties[0].Item1;
                            Coordinate[] source2 = ArrayModule.Choose<FSharpOption<Coordinate>, Coordinate>(new TrackRepository.IdentityCoordinateChooserAlt(), elements2.Select<JsonValue, FSharpOption<Coordinate>>(jsonToPoint).ToArray());
                            DateTime item13 = StringExtensions.AsDateTime(stringExtensions4, null);
                            int item14 = (int)item8;
                            return FSharpOption<Track>.Some(Track.NewRoadTrack(new RoadTrack(item13, stringExtensions3, source2, item14)));
                        }
                    }
                }
            }
            return null;
        }

        internal  static FSharpOption<Track> ParseTrack(JsonValue singleTrackJson)
        {
            if(singleTrackJson.Tag == JsonValue.Tags.Record)
            {
                var record = (JsonValue.Record)singleTrackJson;
                Tuple<string, JsonValue>[] properties = record.properties;
                if(!(properties == null) && properties.Length == 2 && record.properties[0].Item2.Tag == JsonValue.Tags.String && record.properties[1].Item2.Tag == JsonValue.Tags.Array)
                {
                    var str = (JsonValue.String)record.properties[0].Item2;
                    var array = (JsonValue.Array)record.properties[1].Item2;
                    string item = record.properties[1].Item1;
                    JsonValue[] elements = array.elements;
                    string item2 = str.Item;
                    string item3 = record.properties[0].Item1;
                    // The comparison is ordinal and case-sensitive. Any Case value other than
                    // these two exact strings makes the entry skipped rather than failing the
                    // whole read.
                    if(string.Equals(item2, "PointTrack"))
                    {
                        return ParsePointTrack(elements, null);
                    }
                    if(string.Equals(item2, "RoadTrack"))
                    {
                        return ParseRoadTrack(elements, null);
                    }
                    return null;
                }
            }
            return null;
        }

        internal  static FSharpOption<IEnumerable<Track>> jsonToTracks(string value)
        {
            // JsonValue.Parse throws on malformed text. The exception reaches the catch block in
            // getTracks, which then wipes the stored value.
            var value2 = JsonValue.Parse(value);
            if(value2.Tag == JsonValue.Tags.Array)
            {
                var array = (JsonValue.Array)value2;
                JsonValue[] elements = array.elements;
                // Entries that ParseTrack cannot read, or that it throws on, are skipped, so a
                // single bad track does not hide the others.
                return FSharpOption<IEnumerable<Track>>.Some(SeqModule.OfArray<Track>(ArrayModule.Choose<FSharpOption<Track>, Track>(new TrackRepository.IdentityTrackChooser(), elements.Select<JsonValue, FSharpOption<Track>>(e => { try { return ParseTrack(e); } catch (Exception) { return null; } }).ToArray())));
            }
            // Valid JSON that is not an array yields null. The caller treats this as "no tracks"
            // and leaves the stored text unchanged.
            return null;
        }

        /// <summary>
        /// Never returns null. It returns an empty sequence when settings is null, when nothing is
        /// stored, when the top-level JSON is not an array, or after any exception.
        /// </summary>
        public  static IEnumerable<Track> getTracks(ISettings settings)
        {
            if(!object.Equals(settings, null))
            {
                try
                {
                    string stringValue = settings.GetStringValue("TracksJson");
                    if(string.IsNullOrEmpty(stringValue))
                    {
                        return SeqModule.Empty<Track>();
                    }
                    var fSharpOption = jsonToTracks(stringValue);
                    if(fSharpOption == null)
                    {
                        return SeqModule.Empty<Track>();
                    }
                    return fSharpOption.Value;
                }
                catch(Exception)
                {
                    settings.SaveStringValue("TracksJson", string.Empty);
                    return SeqModule.Empty<Track>();
                }
            }
            return SeqModule.Empty<Track>();
        }

        /// <summary>
        /// Writes the union-case shape that ParseTrack expects: {"Case": name, "Fields": [record]}.
        /// The record fields are in the order the parsers index them. Any track that is not a
        /// RoadTrack is cast to PointTrack.
        /// </summary>
        internal  static JsonValue trackToJson(Track track)
        {
            var fSharpFunc = new TrackRepository.CoordinateToJson();
            if(track is Track.RoadTrack)
            {
                var roadTrack = (Track.RoadTrack)track;
                var item = roadTrack.Item;
                var tuple = new Tuple<string, JsonValue>("Case", JsonValue.NewString("RoadTrack"));
                var array = new Tuple<string, JsonValue>[2];
                array[0] = tuple;
                Tuple<string, JsonValue>[] parameters = array;
                int num = 1;
                string key = "Fields";
                var source = new JsonValue[1];
                // Speed is written before Points. ParseRoadTrack accepts both this order and the
                // reverse.
                source[0] = JsonValue.NewRecord(new Tuple<string, JsonValue>[]
                {
            new Tuple<string, JsonValue>("creationDate", JsonValue.NewString(item.creationDate.ToString("o"))),
            new Tuple<string, JsonValue>("name", JsonValue.NewString(item.name)),
            new Tuple<string, JsonValue>("Speed", JsonValue.NewNumber(Convert.ToDecimal(item.Speed))),
            new Tuple<string, JsonValue>("Points", JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Coordinate, JsonValue>(fSharpFunc, item.Points))))
                });
                parameters[num] = new Tuple<string, JsonValue>(key, JsonValue.NewArray(source));
                return JsonValue.NewRecord(parameters);
            }

            var pointTrack = (Track.PointTrack)track;
            var item2 = pointTrack.Item;
            var tuple2 = new Tuple<string, JsonValue>("Case", JsonValue.NewString("PointTrack"));
            var array2 = new Tuple<string, JsonValue>[2];
            array2[0] = tuple2;
            Tuple<string, JsonValue>[] parameters2 = array2;
            int num2 = 1;
            string key2 = "Fields";
            var source2 = new JsonValue[1];
            source2[0] = JsonValue.NewRecord(new Tuple<string, JsonValue>[]
            {
            new Tuple<string, JsonValue>("creationDate", JsonValue.NewString(item2.creationDate.ToString("o"))),
            new Tuple<string, JsonValue>("name", JsonValue.NewString(item2.name)),
            new Tuple<string, JsonValue>("Position", JsonValue.NewRecord(new Tuple<string, JsonValue>[]
            {
                new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(item2.Position.Latitude)),
                new Tuple<string, JsonValue>("Longitude", JsonValue.NewFloat(item2.Position.Longitude))
            }))
            });
            parameters2[num2] = new Tuple<string, JsonValue>(key2, JsonValue.NewArray(source2));
            return JsonValue.NewRecord(parameters2);
        }

        /// <summary>
        /// The track's name.
        /// </summary>
        internal static string pp(Track track)
        {
            return track is Track.RoadTrack ? ((Track.RoadTrack)track).Item.name : ((Track.PointTrack)track).Item.name;
        }

        /// <summary>
        /// What tells one saved track from another: its creation time and name.
        /// </summary>
        internal static string po(Track track)
        {
            DateTime creationDate = track is Track.RoadTrack ? ((Track.RoadTrack)track).Item.creationDate : ((Track.PointTrack)track).Item.creationDate;
            return creationDate.ToString("o") + " " + pp(track);
        }

        /// <summary>
        /// The same track under another name.
        /// </summary>
        internal static Track pq(string newName, Track track)
        {
            if (track is Track.RoadTrack)
            {
                RoadTrack road = ((Track.RoadTrack)track).Item;
                return Track.NewRoadTrack(new RoadTrack(road.creationDate, newName, road.Points, road.Speed));
            }
            PointTrack point = ((Track.PointTrack)track).Item;
            return Track.NewPointTrack(new PointTrack(point.creationDate, newName, point.Position));
        }

        /// <summary>
        /// Appends the track to the saved ones.
        /// </summary>
        public static void saveTrack(Track track, bool premium, ISettings settings)
        {
            IEnumerable<Track> tracks = SeqModule.Append<Track>(getTracks(settings), SeqModule.Singleton<Track>(track));
            settings.SaveStringValue("TracksJson", JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Track, JsonValue>(new TrackRepository.TrackToJsonAlternate(), tracks))).ToString(JsonSaveOptions.None, null));
        }

        /// <summary>
        /// Gives every saved track named oldName the name newName.
        /// </summary>
        public static void renameTrackByName(string oldName, string newName, ISettings settings)
        {
            IEnumerable<Track> tracks = SeqModule.Map<Track, Track>(new TrackRepository.TrackRenamer(oldName, newName), getTracks(settings));
            settings.SaveStringValue("TracksJson", JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Track, JsonValue>(new TrackRepository.TrackToJsonFallback(), tracks))).ToString(JsonSaveOptions.None, null));
        }

        /// <summary>
        /// Reads the tracks, removes every track whose po value equals the given track's value, and
        /// writes the rest back. Duplicate entries are therefore all removed together. Because
        /// getTracks skips malformed entries, those entries are not written back either and are
        /// dropped from storage.
        /// </summary>
        public  static void deleteTrack(Track track, ISettings settings)
        {
            var tracks = getTracks(settings);
            var source = SeqModule.Filter<Track>(new TrackRepository.TrackNotMatchingFilter(track), tracks);
            string str = JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Track, JsonValue>(new TrackRepository.TrackToJsonMapper(), source))).ToString(JsonSaveOptions.None, null);
            // When settings is null, getTracks has already returned an empty sequence, so nothing
            // is read or saved.
            if(!object.Equals(settings, null))
            {
                settings.SaveStringValue("TracksJson", str);
            }
        }
        /// <summary>
        /// Used as the chooser for ArrayModule.Choose. Returning the option unchanged keeps the
        /// Some values and drops the None values.
        /// </summary>
        internal class IdentityCoordinateChooser : FSharpFunc<FSharpOption<Coordinate>, FSharpOption<Coordinate>>
        {
            public override FSharpOption<Coordinate> Invoke(FSharpOption<Coordinate> x)
            {
                return x;
            }
        }
        internal class IdentityCoordinateChooserAlt : FSharpFunc<FSharpOption<Coordinate>, FSharpOption<Coordinate>>
        {
            public override FSharpOption<Coordinate> Invoke(FSharpOption<Coordinate> x)
            {
                return x;
            }
        }
        internal class IdentityTrackChooser : FSharpFunc<FSharpOption<Track>, FSharpOption<Track>>
        {
            public override FSharpOption<Track> Invoke(FSharpOption<Track> x)
            {
                return x;
            }
        }

        internal class CoordinateToJson : FSharpFunc<Coordinate, JsonValue>
        {
            
            public override JsonValue Invoke(Coordinate w)
            {
                return JsonValue.NewRecord(new Tuple<string, JsonValue>[]{
            new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(w.Latitude)),
            new Tuple<string, JsonValue>("Longitude",JsonValue.NewFloat(w.Longitude))});
            }
        }
        internal class TrackNotMatchingFilter : FSharpFunc<Track, bool>
        {
            public Track track;
            internal TrackNotMatchingFilter(Track track)
            {
                this.track = track;
            }
            public override bool Invoke(Track x)
            {
                // Keeps a track only when its po value differs from the target's value. The
                // comparison is ordinal and case-sensitive.
                return !string.Equals(TrackRepository.po(track), TrackRepository.po(x));
            }
        }
        internal class TrackToJsonMapper : FSharpFunc<Track, JsonValue>
        {
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
        internal partial class TrackToJsonAlternate : FSharpFunc<Track, JsonValue>
        {
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
        internal partial class TrackToJsonFallback : FSharpFunc<Track, JsonValue>
        {
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
        internal class TrackRenamer : FSharpFunc<Track, Track>
        {
            public string oldName;
            public string newName;
            internal TrackRenamer(string oldName, string newName)
            {
                this.oldName = oldName;
                this.newName = newName;
            }
            public override Track Invoke(Track old)
            {
                // Only tracks whose pp value equals oldName exactly are passed to pq. All other
                // tracks are returned as the same instance.
                if (string.Equals(TrackRepository.pp(old), oldName))
                {
                    return TrackRepository.pq(newName, old);
                }
                return old;
            }
        }
        internal class TrackJsonSerializer : FSharpFunc<Track, JsonValue>
        {
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
    }
}
