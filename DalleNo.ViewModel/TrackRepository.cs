/*
 * Stores a list of tracks as one JSON string under the settings key "TracksJson" and converts
 * between that string and Track values. Reading runs getTracks, then jsonToTracks, then
 * ParseTrack, which hands off to ParsePointTrack or ParseRoadTrack, with jsonToPoint for
 * coordinates. Writing goes through trackToJson and the small FSharpFunc adapter classes at the
 * bottom. Every change (saveTrack, renameTrackByName, deleteTrack) reads the full list, transforms
 * it and rewrites the whole string. The parsers identify fields by their position in each JSON
 * record, not by property name, so trackToJson must keep writing properties in the order the
 * parsers read them.
 */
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
        /// <summary>
        /// Returns Some coordinate only for a record with exactly two properties that both carry
        /// the Number tag; the first becomes latitude and the second longitude. Any other shape,
        /// including a third property or a value with another tag, gives null, which is None for
        /// FSharpOption.
        /// </summary>
        internal  static FSharpOption<Coordinate> jsonToPoint(JsonValue value)
        {
            if(value.Tag == JsonValue.Tags.Record)
            {
                var record = (JsonValue.Record)value;
                Tuple<string, JsonValue>[] properties = record.properties;
                // Property names are never checked, so {"a":1,"b":2} reads as latitude 1,
                // longitude 2.
                if(!(properties == null) && properties.Length == 2 && properties[0].Item2.Tag == JsonValue.Tags.Number && properties[1].Item2.Tag == JsonValue.Tags.Number)
                {
                    var latitude = (JsonValue.Number)properties[0].Item2;
                    var longitude = (JsonValue.Number)properties[1].Item2;
                    return FSharpOption<Coordinate>.Some(new Coordinate(Convert.ToDouble(latitude.Item), Convert.ToDouble(longitude.Item)));
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Reads the Fields array of a PointTrack entry: it must hold exactly one record with three
        /// properties, the first two strings. A position that fails to parse makes the whole track
        /// null rather than a track without a position.
        /// </summary>
        internal  static FSharpOption<Track> ParsePointTrack(JsonValue[] fields, Unit unitVar)
        {
            if(fields != null && fields.Length == 1 && fields[0].Tag == JsonValue.Tags.Record)
            {
                var record = (JsonValue.Record)fields[0];
                Tuple<string, JsonValue>[] properties = record.properties;
                // The third property's tag is not checked here; jsonToPoint does that check and
                // returns null for anything but a two-number record.
                if(!(properties == null) && properties.Length == 3 && record.properties[0].Item2.Tag == JsonValue.Tags.String && record.properties[1].Item2.Tag == JsonValue.Tags.String)
                {
                    var creationDate = (JsonValue.String)record.properties[0].Item2;
                    var name = (JsonValue.String)record.properties[1].Item2;
                    var position = jsonToPoint(record.properties[2].Item2);
                    if(position == null)
                    {
                        return null;
                    }
                    // The first string is parsed as the creation date and the second is used as
                    // the name. This matches the order trackToJson writes: creationDate first,
                    // then name.
                    return FSharpOption<Track>.Some(Track.NewPointTrack(new PointTrack(StringExtensions.AsDateTime(creationDate.Item, null), name.Item, position.Value)));
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the Fields array of a RoadTrack entry: one record with four properties, with
        /// creation date and name as the first two strings. The last two may come as
        /// number-then-array (the order trackToJson writes Speed and Points) or as
        /// array-then-number; any other pair returns null.
        /// </summary>
        internal  static FSharpOption<Track> ParseRoadTrack(JsonValue[] fields, Unit unitVar)
        {
            if(fields != null && fields.Length == 1 && fields[0].Tag == JsonValue.Tags.Record)
            {
                var record = (JsonValue.Record)fields[0];
                Tuple<string, JsonValue>[] properties = record.properties;
                if(!(properties == null) && properties.Length == 4 && record.properties[0].Item2.Tag == JsonValue.Tags.String && record.properties[1].Item2.Tag == JsonValue.Tags.String)
                {
                    var creationDate = (JsonValue.String)record.properties[0].Item2;
                    var name = (JsonValue.String)record.properties[1].Item2;
                    if(record.properties[2].Item2.Tag == JsonValue.Tags.Number && record.properties[3].Item2.Tag == JsonValue.Tags.Array)
                    {
                        var speed = (JsonValue.Number)record.properties[2].Item2;
                        var points = (JsonValue.Array)record.properties[3].Item2;
                        // Each point goes through jsonToPoint, and Choose with an identity
                        // function keeps only the Some results, so bad points are dropped instead
                        // of failing the track. Five elements with one malformed give a track of
                        // four coordinates; an empty array gives a track with no points.
                        Coordinate[] source = ArrayModule.Choose<FSharpOption<Coordinate>, Coordinate>(new TrackRepository.IdentityCoordinateChooser(), points.elements.Select<JsonValue, FSharpOption<Coordinate>>(jsonToPoint).ToArray());
                        // The speed is stored as a JSON number (decimal) and truncated toward zero
                        // by the cast, so 12.9 reads back as 12. A value outside the int range
                        // throws OverflowException, and jsonToTracks skips this track.
                        return FSharpOption<Track>.Some(Track.NewRoadTrack(new RoadTrack(StringExtensions.AsDateTime(creationDate.Item, null), name.Item, source, (int)speed.Item)));
                    }
                    else
                    {
                        // Points-first layout; it builds the same RoadTrack as the branch above,
                        // with the same speed cast.
                        if(record.properties[2].Item2.Tag == JsonValue.Tags.Array && record.properties[3].Item2.Tag == JsonValue.Tags.Number)
                        {
                            var points = (JsonValue.Array)record.properties[2].Item2;
                            var speed = (JsonValue.Number)record.properties[3].Item2;
                            Coordinate[] source = ArrayModule.Choose<FSharpOption<Coordinate>, Coordinate>(new TrackRepository.IdentityCoordinateChooserPointsFirst(), points.elements.Select<JsonValue, FSharpOption<Coordinate>>(jsonToPoint).ToArray());
                            return FSharpOption<Track>.Some(Track.NewRoadTrack(new RoadTrack(StringExtensions.AsDateTime(creationDate.Item, null), name.Item, source, (int)speed.Item)));
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Expects the envelope trackToJson writes: a record of exactly two properties, a string
        /// case name and then an array of fields. Property names are ignored here too; only
        /// position and tag count.
        /// </summary>
        internal  static FSharpOption<Track> ParseTrack(JsonValue singleTrackJson)
        {
            if(singleTrackJson.Tag == JsonValue.Tags.Record)
            {
                var record = (JsonValue.Record)singleTrackJson;
                Tuple<string, JsonValue>[] properties = record.properties;
                if(!(properties == null) && properties.Length == 2 && record.properties[0].Item2.Tag == JsonValue.Tags.String && record.properties[1].Item2.Tag == JsonValue.Tags.Array)
                {
                    var caseName = (JsonValue.String)record.properties[0].Item2;
                    var caseFields = (JsonValue.Array)record.properties[1].Item2;
                    // The case name is compared ordinally and case-sensitively, so "pointtrack" or
                    // any unknown case returns null, and jsonToTracks skips that entry.
                    if(string.Equals(caseName.Item, "PointTrack"))
                    {
                        return ParsePointTrack(caseFields.elements, null);
                    }
                    if(string.Equals(caseName.Item, "RoadTrack"))
                    {
                        return ParseRoadTrack(caseFields.elements, null);
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// JsonValue.Parse throws on text that is not valid JSON; that exception is not caught here
        /// and reaches getTracks. Valid JSON whose top level is not an array returns null, which
        /// getTracks turns into an empty sequence.
        /// </summary>
        internal  static FSharpOption<IEnumerable<Track>> jsonToTracks(string value)
        {
            var json = JsonValue.Parse(value);
            if(json.Tag == JsonValue.Tags.Array)
            {
                var array = (JsonValue.Array)json;
                // ToArray in the return statement runs all parsing before returning, so
                // enumerating the result later does not call ParseTrack again.
                JsonValue[] elements = array.elements;
                // Entries that ParseTrack cannot read, or that it throws on, are skipped, so a
                // single bad track does not hide the others.
                return FSharpOption<IEnumerable<Track>>.Some(SeqModule.OfArray<Track>(ArrayModule.Choose<FSharpOption<Track>, Track>(new TrackRepository.IdentityTrackChooser(), elements.Select<JsonValue, FSharpOption<Track>>(e => { try { return ParseTrack(e); } catch (Exception) { return null; } }).ToArray())));
            }
            return null;
        }

        /// <summary>
        /// Returns an empty sequence when settings is null, when nothing is stored, or when the
        /// stored JSON is not an array.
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
                    var tracks = jsonToTracks(stringValue);
                    if(tracks == null)
                    {
                        return SeqModule.Empty<Track>();
                    }
                    return tracks.Value;
                }
                catch(Exception)
                {
                    // An exception while reading or parsing, such as stored text that is not valid
                    // JSON, clears the stored value, so the unreadable data is discarded for good
                    // and the next read starts from an empty list.
                    settings.SaveStringValue("TracksJson", string.Empty);
                    return SeqModule.Empty<Track>();
                }
            }
            return SeqModule.Empty<Track>();
        }

        /// <summary>
        /// Builds {"Case": ..., "Fields": [record]} for either track kind. Creation dates are
        /// written in the "o" round-trip format, and property order matches what ParsePointTrack
        /// and ParseRoadTrack read by position.
        /// </summary>
        internal  static JsonValue trackToJson(Track track)
        {
            var coordinateToJson = new TrackRepository.CoordinateToJson();
            if(track is Track.RoadTrack)
            {
                var roadTrack = (Track.RoadTrack)track;
                var road = roadTrack.Item;
                var parameters = new Tuple<string, JsonValue>[2];
                parameters[0] = new Tuple<string, JsonValue>("Case", JsonValue.NewString("RoadTrack"));
                var source = new JsonValue[1];
                // Speed is written before Points, the number-then-array layout ParseRoadTrack
                // checks first; the int speed is stored as a decimal number.
                source[0] = JsonValue.NewRecord(new Tuple<string, JsonValue>[]
                {
            new Tuple<string, JsonValue>("creationDate", JsonValue.NewString(road.creationDate.ToString("o"))),
            new Tuple<string, JsonValue>("name", JsonValue.NewString(road.name)),
            new Tuple<string, JsonValue>("Speed", JsonValue.NewNumber(Convert.ToDecimal(road.Speed))),
            new Tuple<string, JsonValue>("Points", JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Coordinate, JsonValue>(coordinateToJson, road.Points))))
                });
                parameters[1] = new Tuple<string, JsonValue>("Fields", JsonValue.NewArray(source));
                return JsonValue.NewRecord(parameters);
            }

            // Any track that is not a RoadTrack is cast to PointTrack here.
            var pointTrack = (Track.PointTrack)track;
            var point = pointTrack.Item;
            var parameters2 = new Tuple<string, JsonValue>[2];
            parameters2[0] = new Tuple<string, JsonValue>("Case", JsonValue.NewString("PointTrack"));
            var source2 = new JsonValue[1];
            // Position is a nested record with Latitude before Longitude, the order jsonToPoint
            // reads.
            source2[0] = JsonValue.NewRecord(new Tuple<string, JsonValue>[]
            {
            new Tuple<string, JsonValue>("creationDate", JsonValue.NewString(point.creationDate.ToString("o"))),
            new Tuple<string, JsonValue>("name", JsonValue.NewString(point.name)),
            new Tuple<string, JsonValue>("Position", JsonValue.NewRecord(new Tuple<string, JsonValue>[]
            {
                new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(point.Position.Latitude)),
                new Tuple<string, JsonValue>("Longitude", JsonValue.NewFloat(point.Position.Longitude))
            }))
            });
            parameters2[1] = new Tuple<string, JsonValue>("Fields", JsonValue.NewArray(source2));
            return JsonValue.NewRecord(parameters2);
        }

        /// <summary>
        /// The track's name.
        /// </summary>
        internal static string trackName(Track track)
        {
            return track is Track.RoadTrack ? ((Track.RoadTrack)track).Item.name : ((Track.PointTrack)track).Item.name;
        }

        /// <summary>
        /// What tells one saved track from another: its creation time and name.
        /// </summary>
        internal static string trackKey(Track track)
        {
            // A track created at time T and named "Morning run" has the key T in "o" format, a
            // space, then "Morning run"; two tracks with the same name but different creation
            // times get different keys.
            DateTime creationDate = track is Track.RoadTrack ? ((Track.RoadTrack)track).Item.creationDate : ((Track.PointTrack)track).Item.creationDate;
            return creationDate.ToString("o") + " " + trackName(track);
        }

        /// <summary>
        /// The same track under another name.
        /// </summary>
        internal static Track withName(string newName, Track track)
        {
            // The creation date is kept, so only the name part of trackKey changes for the
            // returned track.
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
            // The whole list is read, the new track appended at the end and everything rewritten.
            // Nothing checks for an existing entry, so saving the same track twice stores two
            // entries with one trackKey, which deleteTrack later removes together. Entries
            // getTracks skipped as unreadable are not written back.
            IEnumerable<Track> tracks = SeqModule.Append<Track>(getTracks(settings), SeqModule.Singleton<Track>(track));
            settings.SaveStringValue("TracksJson", JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Track, JsonValue>(new TrackRepository.TrackToJsonForSave(), tracks))).ToString(JsonSaveOptions.None, null));
        }

        /// <summary>
        /// Gives every saved track named oldName the name newName.
        /// </summary>
        public static void renameTrackByName(string oldName, string newName, ISettings settings)
        {
            // Renaming changes trackKey, so a Track value held from before the rename no longer
            // matches its stored entry in deleteTrack. The lazy map is forced by ArrayModule.OfSeq
            // before SaveStringValue runs. If no track has oldName, the list is still rewritten,
            // minus any entries getTracks skipped.
            IEnumerable<Track> tracks = SeqModule.Map<Track, Track>(new TrackRepository.TrackRenamer(oldName, newName), getTracks(settings));
            settings.SaveStringValue("TracksJson", JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Track, JsonValue>(new TrackRepository.TrackToJsonForRename(), tracks))).ToString(JsonSaveOptions.None, null));
        }

        /// <summary>
        /// Reads the tracks, removes every track whose trackKey equals the given track's key, and
        /// writes the rest back. Duplicate entries are therefore all removed together. Because
        /// getTracks skips malformed entries, those entries are not written back either and are
        /// dropped from storage.
        /// </summary>
        public  static void deleteTrack(Track track, ISettings settings)
        {
            var tracks = getTracks(settings);
            var source = SeqModule.Filter<Track>(new TrackRepository.TrackNotMatchingFilter(track), tracks);
            string json = JsonValue.NewArray(ArrayModule.OfSeq<JsonValue>(SeqModule.Map<Track, JsonValue>(new TrackRepository.TrackToJsonMapper(), source))).ToString(JsonSaveOptions.None, null);
            // With null settings getTracks has already returned an empty list, the JSON built
            // above is an empty array, and nothing is saved.
            if(!object.Equals(settings, null))
            {
                settings.SaveStringValue("TracksJson", json);
            }
        }
        /// <summary>
        /// Identity function for ArrayModule.Choose: returning the option unchanged keeps Some
        /// coordinates and drops None ones.
        /// </summary>
        internal class IdentityCoordinateChooser : FSharpFunc<FSharpOption<Coordinate>, FSharpOption<Coordinate>>
        {
            public override FSharpOption<Coordinate> Invoke(FSharpOption<Coordinate> x)
            {
                return x;
            }
        }
        /// <summary>
        /// The same identity chooser, used for the points-first RoadTrack layout.
        /// </summary>
        internal class IdentityCoordinateChooserPointsFirst : FSharpFunc<FSharpOption<Coordinate>, FSharpOption<Coordinate>>
        {
            public override FSharpOption<Coordinate> Invoke(FSharpOption<Coordinate> x)
            {
                return x;
            }
        }
        /// <summary>
        /// Identity chooser that keeps parsed tracks and drops entries that ParseTrack returned
        /// null for, or that threw and were mapped to null.
        /// </summary>
        internal class IdentityTrackChooser : FSharpFunc<FSharpOption<Track>, FSharpOption<Track>>
        {
            public override FSharpOption<Track> Invoke(FSharpOption<Track> x)
            {
                return x;
            }
        }

        /// <summary>
        /// Writes each road point as a two-property record, Latitude first, in the order
        /// jsonToPoint reads positions.
        /// </summary>
        internal class CoordinateToJson : FSharpFunc<Coordinate, JsonValue>
        {
            
            public override JsonValue Invoke(Coordinate coordinate)
            {
                return JsonValue.NewRecord(new Tuple<string, JsonValue>[]{
            new Tuple<string, JsonValue>("Latitude", JsonValue.NewFloat(coordinate.Latitude)),
            new Tuple<string, JsonValue>("Longitude",JsonValue.NewFloat(coordinate.Longitude))});
            }
        }
        /// <summary>
        /// Predicate for deleteTrack that holds the track to remove.
        /// </summary>
        internal class TrackNotMatchingFilter : FSharpFunc<Track, bool>
        {
            public Track track;
            internal TrackNotMatchingFilter(Track track)
            {
                this.track = track;
            }
            /// <summary>
            /// Both keys are recomputed for every stored track, including the target's own key each
            /// time.
            /// </summary>
            public override bool Invoke(Track other)
            {
                // Keeps a track only when its trackKey differs from the target's key. The
                // comparison is ordinal and case-sensitive.
                return !string.Equals(TrackRepository.trackKey(track), TrackRepository.trackKey(other));
            }
        }
        /// <summary>
        /// Adapts trackToJson to an FSharpFunc so deleteTrack can pass it to SeqModule.Map.
        /// </summary>
        internal class TrackToJsonMapper : FSharpFunc<Track, JsonValue>
        {
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
        internal partial class TrackToJsonForSave : FSharpFunc<Track, JsonValue>
        {
            /// <summary>
            /// Adapter used by saveTrack; its output is exactly trackToJson's.
            /// </summary>
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
        internal partial class TrackToJsonForRename : FSharpFunc<Track, JsonValue>
        {
            /// <summary>
            /// Adapter used by renameTrackByName; its output is exactly trackToJson's.
            /// </summary>
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
        /// <summary>
        /// Carries the old and new names into SeqModule.Map for renameTrackByName.
        /// </summary>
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
                // Only tracks whose name equals oldName exactly are passed to withName. All other
                // tracks are returned as the same instance.
                if (string.Equals(TrackRepository.trackName(old), oldName))
                {
                    return TrackRepository.withName(newName, old);
                }
                return old;
            }
        }
        internal class TrackJsonSerializer : FSharpFunc<Track, JsonValue>
        {
            /// <summary>
            /// Another adapter over trackToJson with the same output.
            /// </summary>
            public override JsonValue Invoke(Track track)
            {
                return TrackRepository.trackToJson(track);
            }
        }
    }
}
