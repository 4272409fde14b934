/*
 * Builds the view model behind a track meteogram and runs its commands. From turns a route into a
 * timed road path, fetches a forecast for each timed point and returns either a view model with
 * the timed points or a MeteogramCreationError: TooShort, TooLong or an API error. The constructor
 * wires five commands to small closure classes. Reverse and refresh pass through handleAppType,
 * which shows a spinner and, for non-premium users, an interstitial ad before running them. Both
 * rebuild the path from currentPoints in a background async, replace Weather, then raise
 * PropertyChanged and hide the spinner on the main thread. The HTTP helpers at the top post either
 * form fields or a ready-made URL through the view model's client pool and hand the response body
 * back as a task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using DalleNo.ExternalAPIs;
using DalleNo.Meteogram;
using DalleNo.Meteogram.UI;
using DalleNo.SharedKernel;
using DalleNo.SharedKernel.Generic;
using DalleNo.Widget;
using Xamarin.Forms;
using XLabs.Ioc;
using System.Runtime.CompilerServices;

namespace DalleNo.ViewModel
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class MeteogramViewModel
    {
        /// <summary>
        /// Wraps the form-posting F# async in a Task&lt;string&gt; so the forecast API module can
        /// take it as a plain Func downloader. Only FormDownloaderAdapter reaches it, on the
        /// reverse path. The result is the response body text whatever the HTTP status, because
        /// ReadFormResponseBody reads the content without looking at the status code.
        /// </summary>
        internal static Task<string> FetchFormForecastAsync(TrackMeteogramViewModel @this, FSharpList<Tuple<string, string>> x)
        {
            // Delay defers the HTTP call until StartAsTask runs it. The nulls mean the default
            // task options and no cancellation.
            FSharpAsync<string> request = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<string>(new PostWeatherFormAsync(x, @this));
            // StartAsTask starts the delayed request right away. The returned task ends with the
            // body text, or faults with whatever the post or the read threw.
            return FSharpAsync.StartAsTask<string>(request, null, null);
        }

        /// <summary>
        /// Does the same as FetchFormForecastAsync for requests whose parameters are already in a
        /// full URL string. UrlDownloaderAdapter uses it on the reverse path, and the body is
        /// passed back as text with no status check.
        /// </summary>
        internal static Task<string> FetchUrlForecastAsync(TrackMeteogramViewModel @this, string x)
        {
            FSharpAsync<string> request = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<string>(new PostWeatherUrlAsync(x, @this));
            return FSharpAsync.StartAsTask<string>(request, null, null);
        }

        /// <summary>
        /// SaveTrackContinuation calls this with the name the user confirmed in the save popup. It
        /// builds a road track stamped with the current local time and passes it to the repository
        /// with the live premium flag from appState and the view model's Settings store. Nothing
        /// here checks the name, so an empty or repeated name goes to the repository unchanged.
        /// </summary>
        internal static void SaveMeteogramTrack(TrackMeteogramViewModel @this, ILocalize localize, string name)
        {
            // The speed is cut down to an int, so a fractional speed loses its fraction in the
            // saved track.
            int speed = (int)@this.appState.CurrentSpeed;
            // The current, possibly reversed, points are saved, so a reversed trip is stored
            // reversed. The widget, by contrast, saves the points that were given at construction.
            IEnumerable<Coordinate> trackPoints = @this.currentPoints;
            // DateTime.Now is local time, so the stored timestamp follows the device clock and
            // time zone. A speed of 72.9 in appState would be stored as 72 because of the int cast
            // above.
            Track track = Track.NewRoadTrack(new RoadTrack(DateTime.Now, name, trackPoints, speed));
            // Saving is synchronous. Only after it returns are other screens told through
            // "TrackSaved" and the user shown a confirmation.
            TrackRepository.saveTrack(track, @this.appState.Premium, LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(@this.self.contents).Settings);
            // The sender is a new, empty object, so subscribers can go only by the message name
            // "TrackSaved" and must not rely on the sender.
            MessagingCenter.Send<object>(new object(), "TrackSaved");
            // The popup loader is resolved from the container when the save completes, not held by
            // the view model. Localize is the instance saveMeteogram resolved when it opened the
            // popup.
            Resolver.Resolve<IEntryPopupLoader>().DisplayAlert(localize.GetString("MeteogramInformation"), localize.GetString("TrackSavedBodyText"));
        }

        /// <summary>
        /// Used on the refresh path through FormDownloaderAdapterForRefresh. It posts the same form
        /// to the same endpoint as FetchFormForecastAsync, and only the closure classes that build
        /// the request differ.
        /// </summary>
        internal static Task<string> FetchFormForecastForRefreshAsync(TrackMeteogramViewModel @this, FSharpList<Tuple<string, string>> x)
        {
            FSharpAsync<string> request = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<string>(new PostWeatherFormForRefreshAsync(x, @this));
            return FSharpAsync.StartAsTask<string>(request, null, null);
        }

        /// <summary>
        /// Used on the refresh path through UrlDownloaderAdapterForRefresh. It posts to the given
        /// URL with no body and returns the response text, like FetchUrlForecastAsync.
        /// </summary>
        internal static Task<string> FetchUrlForecastForRefreshAsync(TrackMeteogramViewModel @this, string x)
        {
            FSharpAsync<string> request = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<string>(new PostWeatherUrlForRefreshAsync(x, @this));
            return FSharpAsync.StartAsTask<string>(request, null, null);
        }

        /// <summary>
        /// The closed set of reasons From can fail. TooLong and TooShort carry no data, and
        /// ApiError wraps the forecast API's own error value. Each case is a nested subclass. Tag,
        /// the Is properties, both Equals overloads and GetHashCode all find the case by runtime
        /// type test, so a new case has to be added to every one of those ladders at once or tags
        /// and equality will disagree.
        /// </summary>
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class MeteogramCreationError : IEquatable<MeteogramCreationError>, System.Collections.IStructuralEquatable
        {
            /// <summary>
            /// The payload-free cases are singletons, but Equals still compares tags rather than
            /// references.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly MeteogramCreationError _unique_TooLong = new _TooLong();
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly MeteogramCreationError _unique_TooShort = new _TooShort();

            /// <summary>
            /// The constructor is internal, so code outside this assembly can get values only
            /// through TooLong, TooShort and NewApiError, never a new subclass.
            /// </summary>
            [DebuggerNonUserCode]
            internal MeteogramCreationError()
            {
            }

            /// <summary>
            /// Returns the one shared TooLong instance made in the static field, not a new object
            /// on each read.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static MeteogramCreationError TooLong
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                get
                {
                    return _unique_TooLong;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsTooLong
            {
                [DebuggerNonUserCode]
                get
                {
                    // This is a type test, so any _TooLong instance counts, not only the shared
                    // singleton.
                    return this is _TooLong;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public static MeteogramCreationError TooShort
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                get
                {
                    // Like TooLong, this returns the one shared instance made in the static field.
                    return _unique_TooShort;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsTooShort
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is _TooShort;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            public static MeteogramCreationError NewApiError(WorldWeatherOnlineAPI.Error item)
            {
                return new MeteogramCreationError.ApiError(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsApiError
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is ApiError;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    int tag;
                    // Tags follow the union case order: TooLong 0, TooShort 1, ApiError 2.
                    if ((this is ApiError)) tag = 2;
                    else if ((this is _TooShort)) tag = 1;
                    else tag = 0;
                    return tag;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                // Formats the value with F# structured printing for the DebuggerDisplay attribute
                // on this class and its case classes. It plays no part in equality or hashing.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MeteogramCreationError, string>>(new PrintfFormat<FSharpFunc<MeteogramCreationError, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Hashes by case. TooShort returns 1 at once, ApiError mixes its item's hash with tag
            /// 2, and TooLong falls through both tests and returns the initial 0. The comparer is
            /// passed to the item, so its hash follows the caller's equality rules.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp)
            {
                int hash = 0;
                if ((this is _TooShort))
                {
                    hash = 1;
                    return hash;
                }

                if ((this is ApiError))
                {
                    ApiError apiError = ((ApiError)this);
                    // With hash 2, (2 << 6) + (2 >> 2) is 128 + 0 = 128, so the result is the item
                    // hash + 128 - 1640531527. The addition wraps around in int arithmetic unless
                    // overflow checking is turned on for the build.
                    hash = 2;
                    // The golden-ratio constant mixes the payload hash with the case tag. The
                    // payload-free cases hash to their own tag, 0 or 1.
                    hash = -1640531527 + (apiError.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                    return hash;
                }

                return hash;
            }

            /// <summary>
            /// Uses the F# generic equality comparer so that the item is hashed structurally, which
            /// keeps this in step with Equals(object).
            /// </summary>
            public override sealed int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality for F# collections and comparers. Null or an object of another
            /// type gives false. Otherwise the case tags are compared, and only two ApiErrors go on
            /// to compare their payloads, with the comparer passed down.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp)
            {
                MeteogramCreationError other = (obj as MeteogramCreationError);
                if ((other != null))
                {
                    int thisTag;
                    if ((this is ApiError)) thisTag = 2;
                    else if ((this is _TooShort)) thisTag = 1;
                    else thisTag = 0;
                    // The other value gets the same tag ladder as this one, so a TooLong compared
                    // with a TooShort gives 0 against 1 and comes out unequal.
                    int otherTag;
                    if ((other is ApiError)) otherTag = 2;
                    else if ((other is _TooShort)) otherTag = 1;
                    else otherTag = 0;
                    // Cases with no payload are equal whenever their tags match. ApiError values
                    // compare by their error item.
                    if ((thisTag == otherTag))
                    {
                        if ((this is ApiError))
                        {
                            ApiError thisError = ((ApiError)this);
                            ApiError otherError = ((ApiError)other);
                            WorldWeatherOnlineAPI.Error item = thisError.item;
                            WorldWeatherOnlineAPI.Error otherItem = otherError.item;
                            return item.Equals(otherItem, comp);
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Typed equality with the same tag ladder as the comparer overload. For two ApiErrors
            /// the payloads are compared with the item's own Equals, without a comparer.
            /// </summary>
            public bool Equals(MeteogramCreationError obj)
            {
                if ((obj) != null)
                {
                    int thisTag, otherTag;
                    if ((this is ApiError)) thisTag = 2;
                    else if ((this is _TooShort)) thisTag = 1;
                    else thisTag = 0;
                    if ((obj is ApiError)) otherTag = 2;
                    else if ((obj is _TooShort)) otherTag = 1;
                    else otherTag = 0;
                    if ((thisTag == otherTag))
                    {
                        if ((this is ApiError))
                        {
                            ApiError thisError = ((ApiError)this);
                            ApiError otherError = ((ApiError)obj);
                            return thisError.item.Equals(otherError.item);
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Sends any object through the typed Equals, so null or a value of another type is
            /// never equal, even one whose text looks the same.
            /// </summary>
            public override sealed bool Equals(object obj)
            {
                MeteogramCreationError other = (obj as MeteogramCreationError);
                if ((other != null))
                {
                    return this.Equals(other);
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// The payload-free case for a path that is too long. Only one instance is ever made,
            /// in _unique_TooLong.
            /// </summary>
            [SpecialName]
            [DebuggerTypeProxy(typeof(TooLongDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class _TooLong : MeteogramCreationError
            {
                [DebuggerNonUserCode]
                internal _TooLong()
                {
                }
            }

            /// <summary>
            /// The payload-free case for a path that is too short. Its single instance lives in
            /// _unique_TooShort.
            /// </summary>
            [SpecialName]
            [DebuggerTypeProxy(typeof(TooShortDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class _TooShort : MeteogramCreationError
            {
                [DebuggerNonUserCode]
                internal _TooShort()
                {
                }
            }

            /// <summary>
            /// The only public case class, so callers can cast to it and read Item to tell which
            /// forecast error happened.
            /// </summary>
            [SpecialName]
            [DebuggerTypeProxy(typeof(ApiErrorDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class ApiError : MeteogramCreationError
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly WorldWeatherOnlineAPI.Error item;
                [DebuggerNonUserCode]
                internal ApiError(WorldWeatherOnlineAPI.Error item)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public WorldWeatherOnlineAPI.Error Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }

            /// <summary>
            /// Debugger proxy for TooLong. It holds the value but shows no members, since the case
            /// has no data.
            /// </summary>
            [SpecialName]
            internal class TooLongDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal MeteogramCreationError._TooLong _obj;

                [DebuggerNonUserCode]
                public TooLongDebugView(MeteogramCreationError._TooLong obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Debugger proxy for TooShort. Like TooLongDebugView, it shows no members.
            /// </summary>
            [SpecialName]
            internal class TooShortDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal MeteogramCreationError._TooShort _obj;

                [DebuggerNonUserCode]
                public TooShortDebugView(MeteogramCreationError._TooShort obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Debugger proxy for ApiError that shows only the wrapped error through Item, hiding
            /// the other members of the class.
            /// </summary>
            [SpecialName]
            internal class ApiErrorDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal MeteogramCreationError.ApiError _obj;

                [DebuggerNonUserCode]
                public ApiErrorDebugView(MeteogramCreationError.ApiError obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public WorldWeatherOnlineAPI.Error Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }
        }

        [CompilationMapping(SourceConstructFlags.ObjectType)]
        public partial class TrackMeteogramViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Backs IsRefreshing. Reverse, refresh and share set it to true. It is cleared in the
            /// premium branch of handleAppType, in RefreshCompletionAction and in
            /// ClearRefreshingAction. Setting it raises no PropertyChanged, so a bound control sees
            /// the change only when it reads the property again.
            /// </summary>
            internal bool refreshing;
            /// <summary>
            /// A copy of appState.Premium taken at construction. handleAppType reads
            /// appState.Premium directly, so writing IsPremium does not change whether the ad is
            /// shown.
            /// </summary>
            internal bool premium;
            /// <summary>
            /// SaveMeteogramTrack reads this store through Settings. The constructor does not set
            /// it, so it is null until something assigns Settings.
            /// </summary>
            internal ISettings settingsStore;
            /// <summary>
            /// Backs Weather, the forecast list the chart binds to. Reverse and refresh replace it
            /// with a new list instead of editing it in place.
            /// </summary>
            internal List<WeatherEntryForUI> weatherList;
            /// <summary>
            /// Each command field is filled once in the constructor. Its setter can replace the
            /// command, but the replacement raises no PropertyChanged, so existing bindings keep
            /// the old one.
            /// </summary>
            internal ICommand reverseCommand;
            internal ICommand saveCommand;
            internal ICommand shareCommand;
            internal ICommand refreshCommand;
            internal ICommand addToWidgetCommand;
            /// <summary>
            /// Set to 1 only as the last step of the constructor. Any property or event accessor
            /// reached before that throws through FailInit.
            /// </summary>
            internal int initState;

            public bool IsRefreshing
            {
                get
                {
                    // Every member checks initState first, so it fails via FailInit if it is used
                    // before the constructor has finished setting initState to at least 1.
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // Reading the flag has no side effects, and it may be read from any thread.
                    // The async work clears it off the UI thread.
                    return refreshing;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    refreshing = value;
                }
            }

            public bool IsPremium
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // Returns the value copied at construction, or a later write to IsPremium.
                    // appState itself is never updated from here.
                    return premium;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    premium = value;
                }
            }

            public ISettings Settings
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // This is what SaveMeteogramTrack passes to the repository.
                    // AddTrackWidgetContinuation resolves ISettings from the container instead and
                    // does not use it.
                    return settingsStore;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    settingsStore = value;
                }
            }

            public List<WeatherEntryForUI> Weather
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // Returns the current list. After a reverse or refresh this is the newly built
                    // list, but bindings learn of it only from the later "Weather" notification.
                    return weatherList;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // Assigning Weather does not notify bindings. Reverse and refresh raise
                    // PropertyChanged for "Weather" themselves, on the main thread, after
                    // assigning it.
                    weatherList = value;
                }
            }

            public ICommand ReverseMeteogramCommand
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // The command invokes ReverseMeteogramAction, which passes the reverse through
                    // handleAppType.
                    return reverseCommand;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    reverseCommand = value;
                }
            }

            public ICommand SaveMeteogramCommand
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // The command invokes SaveMeteogramAction, which opens the save popup
                    // directly, with no spinner and no ad.
                    return saveCommand;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    saveCommand = value;
                }
            }

            public ICommand ShareMeteogramCommand
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // The command invokes ShareMeteogramAction, which sets IsRefreshing and asks
                    // for a name before sharing.
                    return shareCommand;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    shareCommand = value;
                }
            }

            public ICommand RefreshMeteogramCommand
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // The command invokes RefreshMeteogramAction, which passes the refresh through
                    // handleAppType like a reverse.
                    return refreshCommand;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    refreshCommand = value;
                }
            }

            public ICommand AddWidgetCommand
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // The command invokes AddMeteogramToWidgetAction, which opens a name popup and
                    // then saves the widget data.
                    return addToWidgetCommand;
                }
                set
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    addToWidgetCommand = value;
                }
            }

            public string WeatherHeader
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // ILocalize is resolved on every read, so the header follows whichever
                    // localizer the container returns at that moment.
                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    // The header is formatted on every get, as the localized title and the unit
                    // joined by CRLF, for example "Weather\r\nC". It is not cached, so a change of
                    // language or unit shows up on the next binding read.
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new WeatherHeaderIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s\r\n%s"));
                    // The unit text comes from ToString on the app-state unit, so renaming those
                    // cases changes what the header shows.
                    return FSharpFunc<string, string>.InvokeFast<string>(new WeatherHeaderFormatter(format), localize.GetString("Weather"), appState.TempUnit.ToString());
                }
            }

            public string WindHeader
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new WindHeaderIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s\r\n%s"));
                    // Same pattern as WeatherHeader, with the wind speed unit's ToString text as
                    // the second line under the localized "Wind" title.
                    return FSharpFunc<string, string>.InvokeFast<string>(new WindHeaderFormatter(format), localize.GetString("Wind"), appState.WindSpeedUnit.ToString());
                }
            }

            public string PressureHeader
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    // Resolved on each read like the other headers. Only the localized title can
                    // change here, because the unit text is fixed.
                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new PressureHeaderIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s\r\n%s"));
                    // Pressure always uses hPa; no unit setting is consulted.
                    return FSharpFunc<string, string>.InvokeFast<string>(new PressureHeaderFormatter(format), localize.GetString("Pressure"), "hPa");
                }
            }

            public string DistanceHeader
            {
                get
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new DistanceHeaderIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s\r\n%s"));
                    // The formatter is curried. It first takes the localized title, then the unit,
                    // and gives "title\r\nunit".
                    DistanceHeaderFormatter formatter = new DistanceHeaderFormatter(format);
                    string title = localize.GetString("Distance");
                    string unit;
                    // This must stay in step with buildMeteogram: tag 1 shows "m", and every other
                    // tag shows "km".
                    if (appState.SpeedUnit.Tag == 1)
                    {
                        unit = "m";
                    }
                    else
                    {
                        unit = "km";
                    }

                    return FSharpFunc<string, string>.InvokeFast<string>(formatter, title, unit);
                }
            }

            /// <summary>
            /// The name of a track that was already saved, or None for a new one.
            /// addMeteogramToWidget uses it to prefill the popup as is instead of building a name
            /// from the trip dates.
            /// </summary>
            internal FSharpOption<string> savedName;
            /// <summary>
            /// The points the view model was built with. Nothing changes them afterwards, and the
            /// widget is saved from them.
            /// </summary>
            internal IEnumerable<Coordinate> points;
            /// <summary>
            /// The road path From built from the original points. Reverse and refresh build new
            /// paths but do not store them here, so the widget always gets this one.
            /// </summary>
            internal RoadPath path;
            /// <summary>
            /// Shared app state, read live for units, speed, premium flag and user name. A unit
            /// changed there affects the next header read or path rebuild.
            /// </summary>
            internal AppState appState;
            /// <summary>
            /// Reference cell that points back at this instance and is filled first in the
            /// constructor. Methods and closures reach the instance through self.contents, checked
            /// by CheckThis.
            /// </summary>
            internal FSharpRef<MeteogramViewModel.TrackMeteogramViewModel> self;
            /// <summary>
            /// The F# event behind INotifyPropertyChanged. Handlers are added through the explicit
            /// interface event, and raisePropertyChanged triggers it.
            /// </summary>
            internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged;
            /// <summary>
            /// Receives usage events: reverse, refresh and widget add, and the save, share and
            /// widget cancellations.
            /// </summary>
            internal IUserExperienceLogger uxLogger;
            /// <summary>
            /// Keeps the list given at construction. Reverse and refresh update weatherList through
            /// Weather, not this field, so it still holds the first forecast.
            /// </summary>
            internal List<WeatherEntryForUI> weatherEntries;
            /// <summary>
            /// Resolved once for each view model. Every forecast request made for reverse or
            /// refresh calls Get on it for a client.
            /// </summary>
            internal IHttpClientPool httpClientPool;
            /// <summary>
            /// The points in the direction now shown. reverseMeteogram replaces it with a reversed
            /// list, and refresh and save read it.
            /// </summary>
            internal IEnumerable<Coordinate> currentPoints;

            /// <summary>
            /// From calls this with None for currentPoints. F# None is null at run time, which is
            /// why the null test picks the given points. Services are resolved from the container
            /// here, commands are wired to closures that call back into this instance, and
            /// initState is set last to open up every member.
            /// </summary>
            public TrackMeteogramViewModel(RoadPath path, List<WeatherEntryForUI> weather, IEnumerable<Coordinate> points, AppState appState, FSharpOption<string> savedName, FSharpOption<IEnumerable<Coordinate>> currentPoints)
            {
                // Filled before anything else, because the commands and async closures made below
                // reach the instance through self.contents.
                self = new FSharpRef<MeteogramViewModel.TrackMeteogramViewModel>(this);
                propertyChanged = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
                this.path = path;
                // Weather and weatherEntries start out as the same list object. Only weatherList
                // is later replaced.
                weatherList = weather;
                weatherEntries = weather;
                this.points = points;
                // Reverse, refresh and save work on currentPoints; without them, on the given points.
                this.currentPoints = currentPoints == null ? points : currentPoints.Value;
                this.appState = appState;
                this.savedName = savedName;
                // This is a snapshot: a later change to appState.Premium is not copied into this
                // field.
                premium = appState.Premium;
                uxLogger = Resolver.Resolve<IUserExperienceLogger>();
                httpClientPool = Resolver.Resolve<IHttpClientPool>();
                // Reverse and refresh go through handleAppType. Save, share and add-to-widget call
                // their methods directly, with no spinner and no ad.
                reverseCommand = new Command(new ReverseMeteogramAction(this).Invoke);
                saveCommand = new Command(new SaveMeteogramAction(this).Invoke);
                shareCommand = new Command(new ShareMeteogramAction(this).Invoke);
                refreshCommand = new Command(new RefreshMeteogramAction(this).Invoke);
                addToWidgetCommand = new Command(new AddMeteogramToWidgetAction(this).Invoke);
                initState = 1;
            }

            /// <summary>
            /// Handlers attach to the published form of the F# event. The initState check also
            /// guards subscribing and unsubscribing during construction.
            /// </summary>
            event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
            {
                add
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    propertyChanged.Publish.AddHandler(value);
                }

                remove
                {
                    if ((initState < 1))
                    {
                        LanguagePrimitives.IntrinsicFunctions.FailInit();
                    }

                    propertyChanged.Publish.RemoveHandler(value);
                }
            }

            /// <summary>
            /// Triggers on the calling thread. Reverse and refresh reach it only through
            /// BeginInvokeOnMainThread, so bindings update on the UI thread.
            /// </summary>
            internal void raisePropertyChanged(string s)
            {
                // Events are raised with self.contents as the sender. Reading it goes through
                // CheckThis, so it fails if called while self is not yet filled.
                propertyChanged.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents), new PropertyChangedEventArgs(s));
            }

            /// <summary>
            /// Wraps a reverse or refresh continuation with a spinner and, for non-premium users,
            /// an interstitial ad that plays before the continuation runs. The spinner shown here
            /// is hidden at the end of the reverse or refresh work, through the ISpinnerService
            /// that work resolves for itself.
            /// </summary>
            [CompilationArgumentCounts(new int[] {1, 1})]
            internal void handleAppType(FSharpFunc<Unit, Unit> f, Unit unitVar1)
            {
                ISpinnerService spinner;
                // Premium users get no ad, and the continuation runs at once on the calling
                // thread.
                if (appState.Premium)
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).IsRefreshing = true;
                    spinner = Resolver.Resolve<ISpinnerService>();
                    spinner.ShowSpinner();
                    // The premium branch calls f synchronously. The reverse and refresh methods
                    // that f may start launch their own async work, so IsRefreshing is already
                    // false again before that work finishes.
                    f.Invoke(null);
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).IsRefreshing = false;
                }
                else
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).IsRefreshing = true;
                    // The UI SynchronizationContext is captured here, on the calling thread, so
                    // the async ad flow can switch back to it. Once the computation starts on the
                    // thread pool, Current would no longer be the UI context.
                    SynchronizationContext ctx = SynchronizationContext.Current;
                    // From here the non-premium chain is: switch to ctx, show the ad and await it,
                    // run the continuation, then clear IsRefreshing.
                    spinner = Resolver.Resolve<ISpinnerService>();
                    spinner.ShowSpinner();
                    FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new HandleAppTypeAsync(this, f, ctx));

                    // This call is fire and forget, so handleAppType returns before the ad is
                    // shown. IsRefreshing is cleared later by RefreshCompletionAction.
                    FSharpAsync.Start(computation, null);
                }
            }

            /// <summary>
            /// Rebuilds the road path for the given points, timed from the current local time at
            /// appState.CurrentSpeed. A reverse or refresh therefore gives times that start from
            /// now, not from when the meteogram was first made.
            /// </summary>
            internal RoadPath buildMeteogram(IEnumerable<Coordinate> points)
            {
                // SpeedUnit tag 1 selects the miles builder; every other tag uses kilometres.
                // DistanceHeader and From use the same tag test.
                if (appState.SpeedUnit.Tag == 1)
                {
                    return TrackMeteogramTemplateBuilder.buildInMiles(points, DateTime.Now, appState.CurrentSpeed);
                }
                else
                {
                    return TrackMeteogramTemplateBuilder.buildInKilometers(points, DateTime.Now, appState.CurrentSpeed);
                }
            }

            /// <summary>
            /// Runs the reverse in a background async and returns at once. The spinner resolved
            /// here is the one ReverseMeteogramAsync hides at the end. Any exception, including the
            /// "Invalid" throw, stays inside the started async and does not come back to this
            /// caller.
            /// </summary>
            internal void reverseMeteogram()
            {
                ISpinnerService spinner = Resolver.Resolve<ISpinnerService>();
                FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new ReverseMeteogramAsync(this, spinner));

                FSharpAsync.Start(computation, null);
            }

            [CompilationArgumentCounts(new int[] {1, 1, 1})]
            internal void askForName(string header, FSharpFunc<string, Unit> cont, FSharpFunc<Unit, Unit> cancelCont)
            {
                ILocalize localize = Resolver.Resolve<ILocalize>();
                IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                // header is a resource key, looked up here, not display text.
                string title = localize.GetString(header);
                // Head and Last throw on an empty Weather list, so this popup needs at least one
                // forecast entry.
                DateTime first = SeqModule.Head<WeatherEntryForUI>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).Weather).Date.FullDate;
                DateTime last = SeqModule.Last<WeatherEntryForUI>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).Weather).Date.FullDate;
                // Dates are compared by calendar day only. A trip from 23:00 to 01:00 the next day
                // therefore shows a range, while a trip from 06:00 to 22:00 on one day shows a
                // single date.
                string dates;
                // A single day shows one date, for example "05.03.2024". A trip across days shows
                // a range such as "05.03.2024 - 06.03.2024". The date is always in dd.MM.yyyy
                // form, whatever the culture.
                if ((first.Date == last.Date))
                {
                    dates = first.ToString("dd.MM.yyyy");
                }
                else
                {
                    FSharpFunc<string, FSharpFunc<string, string>> rangeFormat = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new DateRangeIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s - %s"));
                    dates = FSharpFunc<string, string>.InvokeFast<string>(new DateRangeFormatter(rangeFormat), first.ToString("dd.MM.yyyy"), last.ToString("dd.MM.yyyy"));
                }

                // With Name "Home" and a one-day trip on 05.03.2024 the default text is "Home
                // 05.03.2024". With a trip across two days it is "Home 05.03.2024 - 06.03.2024".
                FSharpFunc<string, FSharpFunc<string, string>> nameFormat = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new NameHeaderIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s %s"));
                // The default name is the app-state Name, a space, and the date text. The
                // callbacks only forward to the F# continuations.
                loader.ShowPopupFilledWithCancelCont(title, FSharpFunc<string, string>.InvokeFast<string>(new NameFormatter(nameFormat), appState.Name, dates), (new Action<string>(new AskNameContinuation(cont).Invoke)), (new Action(new AskNameCancelContinuation(cancelCont).Invoke)));
            }

            [CompilationArgumentCounts(new int[] {1, 1, 1, 1})]
            internal void ShowNamedPopup(string header, FSharpFunc<string, Unit> cont, FSharpFunc<Unit, Unit> cancelCont, string name)
            {
                ILocalize localize = Resolver.Resolve<ILocalize>();
                IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                string title = localize.GetString(header);
                loader.ShowPopupFilledWithCancelCont(title, name, (new Action<string>(new PopupContinuation(cont).Invoke)), (new Action(new PopupCancelContinuation(cancelCont).Invoke)));
            }

            /// <summary>
            /// Opens the save popup. The chosen name reaches SaveMeteogramTrack through
            /// SaveTrackContinuation. Unlike share, it never touches IsRefreshing or the spinner.
            /// </summary>
            internal void saveMeteogram()
            {
                ILocalize localize = Resolver.Resolve<ILocalize>();
                IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                string header = localize.GetString("SaveTrackMeteogramDialogHeaderText");
                // This repeats the date logic from askForName. Weather must be non-empty here too,
                // or Head and Last throw.
                DateTime first = SeqModule.Head<WeatherEntryForUI>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).Weather).Date.FullDate;
                DateTime last = SeqModule.Last<WeatherEntryForUI>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).Weather).Date.FullDate;
                string dates;
                if ((first.Date == last.Date))
                {
                    dates = first.ToString("dd.MM.yyyy");
                }
                else
                {
                    FSharpFunc<string, FSharpFunc<string, string>> rangeFormat = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new SaveDateRangeIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s - %s"));
                    dates = FSharpFunc<string, string>.InvokeFast<string>(new SaveDateRangeFormatter(rangeFormat), first.ToString("dd.MM.yyyy"), last.ToString("dd.MM.yyyy"));
                }

                FSharpFunc<string, FSharpFunc<string, string>> nameFormat = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, FSharpFunc<string, string>>>(new SaveNameIdentity(), new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s %s"));
                // For a trip from 05.03.2024 to 06.03.2024 and Name "Home", defName is "Home
                // 05.03.2024 - 06.03.2024", the same text askForName would build.
                string defName = FSharpFunc<string, string>.InvokeFast<string>(new SaveNameFormatter(nameFormat), appState.Name, dates);
                // Confirming the popup saves the track under the name the user typed. Cancelling
                // only logs the event.
                loader.ShowPopupFilledWithCancelCont(header, defName, (new Action<string>(new SaveTrackContinuation(this, localize).Invoke)), (new Action(new SaveTrackCanceledAction(this).Invoke)));
            }

            /// <summary>
            /// Sets IsRefreshing, then asks for a name. The flag is cleared later by the share
            /// service's completion callback or by ShareCanceledAction, not in this method.
            /// </summary>
            internal void shareMeteogram()
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).IsRefreshing = true;
                // The share service is resolved now and held by ShareTrackContinuation until the
                // user confirms a name.
                IShareService shareService = Resolver.Resolve<IShareService>();
                IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                // The resolved loader is not used; askForName resolves its own.
                askForName("EnterMeteogramNameHeader", (new ShareTrackContinuation(this, shareService)), (new ShareCanceledAction(this)));
            }

            /// <summary>
            /// Both branches use one continuation. Both cancel actions only log the cancellation
            /// and touch neither IsRefreshing nor the spinner.
            /// </summary>
            internal void addMeteogramToWidget()
            {
                FSharpFunc<string, Unit> cont = (new AddTrackWidgetContinuation(this));
                // savedName is None, which is null, for a track that was not saved before.
                FSharpOption<string> name = this.savedName;
                // A track already saved has its name prefilled as is. Otherwise the default name
                // is built from the trip's dates.
                if ((name == null))
                {
                    askForName("AddTrackWidgetDialogHeaderText", (cont), (new AddWidgetCanceledAskAction(this)));
                }
                else
                {
                    ShowNamedPopup("AddTrackWidgetDialogHeaderText", (cont), (new AddWidgetCanceledPopupAction(this)), name.Value);
                }
            }

            /// <summary>
            /// Same shape as reverseMeteogram but keeps the current direction. IsRefreshing is set
            /// here as well as in handleAppType, so the flag is true even when this is called
            /// directly.
            /// </summary>
            internal void refreshMeteogram()
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(self.contents).IsRefreshing = true;
                ISpinnerService spinner = Resolver.Resolve<ISpinnerService>();
                // The spinner resolved here is hidden by RaiseWeatherAndHideAsync once the refresh
                // has a result.
                FSharpAsync<Unit> computation = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new RefreshMeteogramAsync(this, spinner));

                FSharpAsync.Start(computation, null);
            }

            [CompilationArgumentCounts(new int[] {1, 1, 1, 1, 1})]
            public static Result<Tuple<TrackMeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError> From(Func<FSharpList<Tuple<string, string>>, Task<string>> downloader, Func<string, Task<string>> downloader2, AppState appState, IEnumerable<Coordinate> points, FSharpOption<string> savedName)
            {
                RoadPath path;
                // This is the same unit test as buildMeteogram, repeated here because no instance
                // exists yet to call it on.
                if ((appState.SpeedUnit.Tag == 1))
                {
                    path = TrackMeteogramTemplateBuilder.buildInMiles(points, DateTime.Now, appState.CurrentSpeed);
                }
                else
                {
                    path = TrackMeteogramTemplateBuilder.buildInKilometers(points, DateTime.Now, appState.CurrentSpeed);
                }

                // TooShort is checked first, so a path that is too short is always reported as
                // TooShort and never as TooLong.
                if (path.IsTooShort)
                {
                    return Result<Tuple<TrackMeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError>.NewFailure(MeteogramCreationError.TooShort);
                }

                // Any RoadPath case other than Path and TooShort is mapped to TooLong here.
                if (!(path is RoadPath.Path))
                {
                    return Result<Tuple<TrackMeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError>.NewFailure(MeteogramCreationError.TooLong);
                }

                IEnumerable<Tuple<Coordinate, DateTime, double>> timedPoints = ((RoadPath.Path)path).Item1;
                // The fetcher closes over the caller's downloaders. From's forecast calls
                // therefore never use any view model's client pool or the adapters defined below.
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> fetcher = (new WeatherRecordFetcher(downloader, downloader2));
                // buildFor is given the fetcher synchronously and returns a Result, so forecast
                // errors come back as a Failure value here rather than as exceptions.
                Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error> r = TrackMeteogramUIBuilder.buildFor(appState.TempUnit, appState.WindSpeedUnit, appState.SpeedUnit, timedPoints, fetcher);
                if ((r is Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure))
                {
                    Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure failure = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Failure)r);
                    // The API error is wrapped unchanged, so callers can cast to ApiError and read
                    // the original error through Item.
                    return Result<Tuple<TrackMeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError>.NewFailure(MeteogramCreationError.NewApiError(failure.Item));
                }
                else
                {
                    Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success success = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)r);
                    // The original points are passed in, not the timed path items. The returned
                    // tuple also carries the timed points so the caller can use their times and
                    // distances.
                    TrackMeteogramViewModel viewModel = new TrackMeteogramViewModel(path, success.Item, points, appState, savedName, null);
                    return Result<Tuple<TrackMeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>, MeteogramCreationError>.NewSuccess(new Tuple<TrackMeteogramViewModel, IEnumerable<Tuple<Coordinate, DateTime, double>>>(viewModel, timedPoints));
                }
            }
        }

        internal partial class ReverseMeteogramContinuation : FSharpFunc<Unit, Unit>
        {
            /// <summary>
            /// The view model to reverse, captured when handleAppType is given this continuation.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal ReverseMeteogramContinuation(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(Unit a)
            {
                // Runs after any ad has finished, or at once for premium users, and only starts
                // the reverse async before returning.
                this.@this.reverseMeteogram();
                return null;
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class ReverseMeteogramAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal ReverseMeteogramAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Bound to the Xamarin Command, so it runs on the UI thread. The null is F# unit,
                // the second argument handleAppType takes.
                this.@this.handleAppType((new ReverseMeteogramContinuation(this.@this)), null);
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class SaveMeteogramAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal SaveMeteogramAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Save goes straight to the popup, with no spinner, no ad and no IsRefreshing
                // change.
                this.@this.saveMeteogram();
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class ShareMeteogramAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal ShareMeteogramAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Share sets IsRefreshing itself inside shareMeteogram. No ad and no spinner are
                // involved.
                this.@this.shareMeteogram();
            }
        }

        internal partial class RefreshMeteogramContinuation : FSharpFunc<Unit, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal RefreshMeteogramContinuation(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(Unit a)
            {
                // Runs after any ad, or at once for premium users. It sets IsRefreshing again and
                // starts the refresh async.
                this.@this.refreshMeteogram();
                return null;
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class RefreshMeteogramAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal RefreshMeteogramAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Same as ReverseMeteogramAction but hands handleAppType the refresh continuation.
                this.@this.handleAppType((new RefreshMeteogramContinuation(this.@this)), null);
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class AddMeteogramToWidgetAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal AddMeteogramToWidgetAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Goes straight to the widget name popup, with no spinner and no ad.
                this.@this.addMeteogramToWidget();
            }
        }

        /// <summary>
        /// The final step given to PrintFormatToStringThen. It returns the formatted string
        /// unchanged, so the header is exactly "title\r\nunit".
        /// </summary>
        internal class WeatherHeaderIdentity : FSharpFunc<string, string>
        {
            internal WeatherHeaderIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        /// <summary>
        /// Holds the formatter after it has taken the title and applies the unit as the second
        /// argument.
        /// </summary>
        internal class WeatherHeaderPartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal WeatherHeaderPartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried two-string formatter for the weather header. Invoke takes the localized
        /// title and returns a function that waits for the unit. FSharpFunc.InvokeFast calls it
        /// with both arguments in turn.
        /// </summary>
        internal class WeatherHeaderFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal WeatherHeaderFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new WeatherHeaderPartial(partial));
            }
        }

        /// <summary>
        /// Identity step for the wind header, the same as WeatherHeaderIdentity.
        /// </summary>
        internal class WindHeaderIdentity : FSharpFunc<string, string>
        {
            internal WindHeaderIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class WindHeaderPartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal WindHeaderPartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried formatter for the wind header. Its first argument is the title and its
        /// second the wind unit text.
        /// </summary>
        internal class WindHeaderFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal WindHeaderFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new WindHeaderPartial(partial));
            }
        }

        /// <summary>
        /// Identity step for the pressure header, whose unit is always the fixed "hPa".
        /// </summary>
        internal class PressureHeaderIdentity : FSharpFunc<string, string>
        {
            internal PressureHeaderIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class PressureHeaderPartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal PressureHeaderPartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried formatter for the pressure header, applied to the localized "Pressure" title
        /// and then to "hPa".
        /// </summary>
        internal class PressureHeaderFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal PressureHeaderFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new PressureHeaderPartial(partial));
            }
        }

        /// <summary>
        /// Identity step for the distance header.
        /// </summary>
        internal class DistanceHeaderIdentity : FSharpFunc<string, string>
        {
            internal DistanceHeaderIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class DistanceHeaderPartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal DistanceHeaderPartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried formatter for the distance header, applied to the title and then to "m" or
        /// "km".
        /// </summary>
        internal class DistanceHeaderFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal DistanceHeaderFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new DistanceHeaderPartial(partial));
            }
        }

        /// <summary>
        /// The fetcher that only From uses. It passes the caller's form and URL downloaders to the
        /// forecast API unchanged and returns the API's Result as is.
        /// </summary>
        internal class WeatherRecordFetcher : FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>
        {
            /// <summary>
            /// downloader posts a list of form pairs and downloader2 takes a full URL. Both give
            /// the response body text as a task.
            /// </summary>
            public Func<FSharpList<Tuple<string, string>>, Task<string>> downloader;
            public Func<string, Task<string>> downloader2;

            internal WeatherRecordFetcher(Func<FSharpList<Tuple<string, string>>, Task<string>> downloader, Func<string, Task<string>> downloader2)
            {
                this.downloader = downloader;
                this.downloader2 = downloader2;
            }

            public override Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> Invoke(IEnumerable<Tuple<Coordinate, DateTime>> points)
            {
                // The language is read from settings on every fetch, so a change in language
                // applies to the next refresh.
                return WorldWeatherOnlineAPI.getWeatherForecastForMultipleLocation(points, SettingsRepository.getLanguage.Invoke(""), downloader, downloader2);
            }
        }

        internal partial class RefreshCompletionAction : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            /// <summary>
            /// The continuation handleAppType received, run once the ad task completes.
            /// </summary>
            public FSharpFunc<Unit, Unit> f;

            internal RefreshCompletionAction(TrackMeteogramViewModel @this, FSharpFunc<Unit, Unit> f)
            {
                this.@this = @this;
                this.f = f;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // f runs only after the ad task completes. If the ad task faults, f is skipped and
                // IsRefreshing stays true.
                f.Invoke(null);
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).IsRefreshing = false;
                // Zero gives a completed unit async, which ends the chain.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal partial class ShowRefreshAdAction : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public FSharpFunc<Unit, Unit> f;

            internal ShowRefreshAdAction(TrackMeteogramViewModel @this, FSharpFunc<Unit, Unit> f)
            {
                this.@this = @this;
                this.f = f;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The ad is started here, on the context HandleAppTypeAsync switched to. Its task
                // is awaited before the continuation runs.
                Task adTask = Resolver.Resolve<IAdmobInterstitial>().DisplayRefreshTrackMeteogramAd();
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<Unit, Unit>(FSharpAsync.AwaitTask(adTask), (new RefreshCompletionAction(this.@this, f)));
            }
        }

        internal partial class HandleAppTypeAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public FSharpFunc<Unit, Unit> f;
            /// <summary>
            /// The SynchronizationContext captured on the calling thread in handleAppType, or null
            /// if that thread had none.
            /// </summary>
            public SynchronizationContext ctx;

            internal HandleAppTypeAsync(TrackMeteogramViewModel @this, FSharpFunc<Unit, Unit> f, SynchronizationContext ctx)
            {
                this.@this = @this;
                this.f = f;
                this.ctx = ctx;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // Switching to the captured context means the ad is displayed on the UI thread. If
                // ctx is null, FSharp.Core's SwitchToContext continues on the thread pool instead.
                FSharpAsync<Unit> switchToContext = FSharpAsync.SwitchToContext(ctx);
                // Binding makes the ad start only after the switch, so the ad call itself runs on
                // ctx.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<Unit, Unit>(switchToContext, (new ShowRefreshAdAction(this.@this, f)));
            }
        }

        /// <summary>
        /// Turns each (key, value) tuple into the KeyValuePair that FormUrlEncodedContent expects.
        /// For example ("q", "60,10") ends up in the body as q=60%2C10.
        /// </summary>
        internal class FormParamMapper : FSharpFunc<Tuple<string, string>, KeyValuePair<string, string>>
        {
            internal FormParamMapper()
            {
            }

            public override KeyValuePair<string, string> Invoke(Tuple<string, string> tupledArg)
            {
                string k = tupledArg.Item1;
                string v = tupledArg.Item2;
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>(k, v);
                return pair;
            }
        }

        /// <summary>
        /// Reads the whole body as a string. The status code is not looked at, so an error response
        /// body is passed on as forecast text for the API module to parse.
        /// </summary>
        internal class ReadFormResponseBody : FSharpFunc<HttpResponseMessage, FSharpAsync<string>>
        {
            internal ReadFormResponseBody()
            {
            }

            public override FSharpAsync<string> Invoke(HttpResponseMessage response)
            {
                return FSharpAsync.AwaitTask<string>(response.Content.ReadAsStringAsync());
            }
        }

        internal partial class PostWeatherFormAsync : FSharpFunc<Unit, FSharpAsync<string>>
        {
            /// <summary>
            /// The form pairs for this request, captured when FetchFormForecastAsync builds the
            /// delayed computation.
            /// </summary>
            public FSharpList<Tuple<string, string>> x;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal PostWeatherFormAsync(FSharpList<Tuple<string, string>> x, TrackMeteogramViewModel @this)
            {
                this.x = x;
                this.@this = @this;
            }

            public override FSharpAsync<string> Invoke(Unit unitVar)
            {
                // Each key and value pair becomes one form field, in list order. Duplicate keys
                // are posted as repeated fields.
                FormUrlEncodedContent item = new FormUrlEncodedContent(SeqModule.Map<Tuple<string, string>, KeyValuePair<string, string>>(new FormParamMapper(), x));

                // Form requests always post to the fixed WorldWeatherOnline endpoint. The client
                // comes from the pool on each call.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<HttpResponseMessage, string>(FSharpAsync.AwaitTask<HttpResponseMessage>(this.@this.httpClientPool.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx", (item))), (new ReadFormResponseBody()));
            }
        }

        internal class ReadUrlResponseBody : FSharpFunc<HttpResponseMessage, FSharpAsync<string>>
        {
            internal ReadUrlResponseBody()
            {
            }

            /// <summary>
            /// Reads the body as a string for URL requests, with no check of the status code.
            /// </summary>
            public override FSharpAsync<string> Invoke(HttpResponseMessage response)
            {
                return FSharpAsync.AwaitTask<string>(response.Content.ReadAsStringAsync());
            }
        }

        internal partial class PostWeatherUrlAsync : FSharpFunc<Unit, FSharpAsync<string>>
        {
            /// <summary>
            /// The full request URL, built by the forecast API module and captured here unchanged.
            /// </summary>
            public string x;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal PostWeatherUrlAsync(string x, TrackMeteogramViewModel @this)
            {
                this.x = x;
                this.@this = @this;
            }

            public override FSharpAsync<string> Invoke(Unit unitVar)
            {
                // URL requests post with no body to whatever full URL the API module built, so all
                // the parameters travel in the query string.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<HttpResponseMessage, string>(FSharpAsync.AwaitTask<HttpResponseMessage>(this.@this.httpClientPool.Get().PostAsync(x, (null))), (new ReadUrlResponseBody()));
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class UrlDownloaderAdapter
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal UrlDownloaderAdapter(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// Wrapped in a Func so the forecast module can call it like any other URL downloader.
            /// It captures the view model so that its client pool is used.
            /// </summary>
            internal Task<string> Invoke(string arg)
            {
                return MeteogramViewModel.FetchUrlForecastAsync(this.@this, arg);
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class FormDownloaderAdapter
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal FormDownloaderAdapter(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// Form-posting counterpart of UrlDownloaderAdapter, also used only on the reverse
            /// path.
            /// </summary>
            internal Task<string> Invoke(FSharpList<Tuple<string, string>> arg)
            {
                return MeteogramViewModel.FetchFormForecastAsync(this.@this, arg);
            }
        }

        /// <summary>
        /// The fetcher used by reverse. It makes the same call as WeatherRecordFetcher but is built
        /// from this view model's adapters, so its requests go through the view model's client
        /// pool.
        /// </summary>
        internal class WeatherRecordFetcherForReverse : FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>
        {
            public Func<string, Task<string>> urlDownloader;
            public Func<FSharpList<Tuple<string, string>>, Task<string>> formDownloader;

            internal WeatherRecordFetcherForReverse(Func<string, Task<string>> urlDownloader, Func<FSharpList<Tuple<string, string>>, Task<string>> formDownloader)
            {
                this.urlDownloader = urlDownloader;
                this.formDownloader = formDownloader;
            }

            public override Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> Invoke(IEnumerable<Tuple<Coordinate, DateTime>> points)
            {
                // The argument order differs from the constructor: the form downloader comes first,
                // then the URL downloader, which matches the order of the API call.
                return WorldWeatherOnlineAPI.getWeatherForecastForMultipleLocation(points, SettingsRepository.getLanguage.Invoke(""), (formDownloader), (urlDownloader));
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class RaiseWeatherChangedAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal RaiseWeatherChangedAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// Queued on the main thread by RaiseWeatherSleepHideAsync, so the PropertyChanged
            /// handlers run on the UI thread.
            /// </summary>
            internal void Invoke()
            {
                this.@this.raisePropertyChanged("Weather");
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class HideSpinnerAction
        {
            /// <summary>
            /// The spinner service ReverseMeteogramAsync resolved, handed on so that the same
            /// instance is hidden.
            /// </summary>
            public ISpinnerService spinner;

            public HideSpinnerAction(ISpinnerService spinner)
            {
                this.spinner = spinner;
            }

            internal void Invoke()
            {
                // Runs on the main thread, queued by HideSpinnerAsync after the 100 ms sleep.
                this.spinner.HideSpinner();
            }
        }

        internal class HideSpinnerAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public ISpinnerService spinner;

            internal HideSpinnerAsync(ISpinnerService spinner)
            {
                this.spinner = spinner;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The spinner belongs to the UI, so hiding it is marshalled onto the main thread.
                Device.BeginInvokeOnMainThread((new HideSpinnerAction(this.spinner).Invoke));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal partial class RaiseWeatherSleepHideAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public ISpinnerService spinner;

            internal RaiseWeatherSleepHideAsync(TrackMeteogramViewModel @this, ISpinnerService spinner)
            {
                this.@this = @this;
                this.spinner = spinner;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // PropertyChanged for "Weather" must be raised on the UI thread because bindings
                // update the view. It is raised even when the download failed, in which case the
                // old list is shown again.
                Device.BeginInvokeOnMainThread((new RaiseWeatherChangedAction(this.@this).Invoke));
                // Weather is raised on the main thread first, and the spinner is hidden only after
                // a 100 ms sleep. This gives the chart a moment to start redrawing before the
                // spinner disappears.
                FSharpAsync<Unit> sleepThenHide = ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<Unit, Unit>(FSharpAsync.Sleep(100), (new HideSpinnerAsync(spinner)));
                // This is returned, not started. Combine in ReverseMeteogramAsync runs it as the
                // second step.
                return sleepThenHide;
            }
        }

        internal partial class ReverseMeteogramAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public ISpinnerService spinner;

            internal ReverseMeteogramAsync(TrackMeteogramViewModel @this, ISpinnerService spinner)
            {
                this.@this = @this;
                this.spinner = spinner;
            }

            /// <summary>
            /// The work up to the result is synchronous inside this delayed function. Logging,
            /// reversing, rebuilding the path and downloading through buildFor all run on the
            /// thread that started the async. Only the final notify-and-hide step is put together
            /// as async.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The reverse is logged before any work, so it is logged even when the rebuild
                // throws or the download fails.
                this.@this.uxLogger.MeteogramReversed();
                // The points are copied into an F# list because ListModule.Reverse needs a list,
                // and currentPoints may be any sequence.
                FSharpList<Coordinate> pointList = SeqModule.ToList<Coordinate>(this.@this.currentPoints);

                // The reversed order is stored before the path is rebuilt, so later refresh, save
                // and reverse calls all work from the new direction. A second reverse gives back
                // the original order.
                this.@this.currentPoints = ListModule.Reverse<Coordinate>(pointList);
                // r receives the forecast result for the reversed path. With points A, B, C now
                // stored as C, B, A, the timed path starts at C.
                Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error> r;
                // buildMeteogram times the reversed path from now at the current speed, so the
                // arrival times differ from the first meteogram's even for the same points.
                RoadPath roadPath = this.@this.buildMeteogram(this.@this.currentPoints);
                // Reversing only rebuilds a path from points that already passed the checks in
                // From, so a too-long or too-short path here is treated as impossible and thrown
                // rather than shown as an error. Neither the throw nor a failed download resets
                // IsRefreshing.
                if (roadPath.IsTooLong || !(roadPath is RoadPath.Path))
                {
                    throw (new Exception("Invalid"));
                }

                RoadPath.Path path = ((RoadPath.Path)roadPath);
                IEnumerable<Tuple<Coordinate, DateTime, double>> points = path.Item1;
                // These adapters route through this view model's client pool, not the downloaders
                // From was given.
                Func<string, Task<string>> urlDownloader = new Func<string, Task<string>>(new UrlDownloaderAdapter(this.@this).Invoke);
                Func<FSharpList<Tuple<string, string>>, Task<string>> formDownloader = new Func<FSharpList<Tuple<string, string>>, Task<string>>(new FormDownloaderAdapter(this.@this).Invoke);
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> fetcher = (new WeatherRecordFetcherForReverse(urlDownloader, formDownloader));
                r = TrackMeteogramUIBuilder.buildFor(this.@this.appState.TempUnit, this.@this.appState.WindSpeedUnit, this.@this.appState.SpeedUnit, points, fetcher);
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

                FSharpAsync<Unit> updateStep;
                // On success Weather is replaced off the UI thread. Bindings learn of it only from
                // the "Weather" notification queued later.
                if ((r is Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success))
                {
                    Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success success = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)r);
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).Weather = success.Item;
                    updateStep = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                else
                {
                    // On failure the old Weather list is kept and a timed alert is shown. The
                    // alert call runs on the async's thread and is not marshalled to the main
                    // thread here.
                    IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    loader.DisplayAlertTimeout(localize.GetString("MeteogramLoadErrorHeaderText"), localize.GetString("MeteogramLoadErrorBodyText"));
                    updateStep = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                // Combine runs the update step first and then the notification and spinner step,
                // so the spinner is hidden on both success and failure.
                return builder.Combine<Unit>((updateStep), ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new RaiseWeatherSleepHideAsync(this.@this, spinner)));
            }
        }

        /// <summary>
        /// Identity step for the "%s - %s" date range in askForName. The output is, for example,
        /// "05.03.2024 - 06.03.2024".
        /// </summary>
        internal class DateRangeIdentity : FSharpFunc<string, string>
        {
            internal DateRangeIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class DateRangePartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal DateRangePartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried formatter that takes the first date and then the last date.
        /// </summary>
        internal class DateRangeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal DateRangeFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new DateRangePartial(partial));
            }
        }

        /// <summary>
        /// Identity step for the "%s %s" default name in askForName.
        /// </summary>
        internal class NameHeaderIdentity : FSharpFunc<string, string>
        {
            internal NameHeaderIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class NamePartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal NamePartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried formatter that takes appState.Name and then the date text and joins them
        /// with one space.
        /// </summary>
        internal class NameFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal NameFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new NamePartial(partial));
            }
        }

        /// <summary>
        /// Bridges the popup's Action&lt;string&gt; callback to the F# continuation. The entered
        /// text is passed on as is, with no trimming and no empty check.
        /// </summary>
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class AskNameContinuation
        {
            public FSharpFunc<string, Unit> cont;

            public AskNameContinuation(FSharpFunc<string, Unit> cont)
            {
                this.cont = cont;
            }

            internal void Invoke(string obj)
            {
                this.cont.Invoke(obj);
            }
        }

        /// <summary>
        /// Cancel bridge for askForName. The null passed on is F# unit.
        /// </summary>
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class AskNameCancelContinuation
        {
            public FSharpFunc<Unit, Unit> cancelCont;

            public AskNameCancelContinuation(FSharpFunc<Unit, Unit> cancelCont)
            {
                this.cancelCont = cancelCont;
            }

            internal void Invoke()
            {
                this.cancelCont.Invoke(null);
            }
        }

        /// <summary>
        /// Confirm bridge for ShowNamedPopup. It works the same way as AskNameContinuation.
        /// </summary>
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PopupContinuation
        {
            public FSharpFunc<string, Unit> cont;

            public PopupContinuation(FSharpFunc<string, Unit> cont)
            {
                this.cont = cont;
            }

            internal void Invoke(string obj)
            {
                this.cont.Invoke(obj);
            }
        }

        /// <summary>
        /// Cancel bridge for ShowNamedPopup, passing F# unit as null.
        /// </summary>
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PopupCancelContinuation
        {
            public FSharpFunc<Unit, Unit> cancelCont;

            public PopupCancelContinuation(FSharpFunc<Unit, Unit> cancelCont)
            {
                this.cancelCont = cancelCont;
            }

            internal void Invoke()
            {
                this.cancelCont.Invoke(null);
            }
        }

        /// <summary>
        /// A separate copy of the date-range identity step used by saveMeteogram. Its output
        /// matches askForName's.
        /// </summary>
        internal class SaveDateRangeIdentity : FSharpFunc<string, string>
        {
            internal SaveDateRangeIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class SaveDateRangePartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal SaveDateRangePartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried date-range formatter for the save popup, taking the first date and then the
        /// last date.
        /// </summary>
        internal class SaveDateRangeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal SaveDateRangeFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new SaveDateRangePartial(partial));
            }
        }

        /// <summary>
        /// Identity step for the save popup's default name.
        /// </summary>
        internal class SaveNameIdentity : FSharpFunc<string, string>
        {
            internal SaveNameIdentity()
            {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }

        internal class SaveNamePartial : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            internal SaveNamePartial(FSharpFunc<string, string> clo2)
            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// The curried name formatter for the save popup, joining Name and the date text with one
        /// space.
        /// </summary>
        internal class SaveNameFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            internal SaveNameFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> partial = this.clo1.Invoke(arg10);

                return (new SaveNamePartial(partial));
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class SaveTrackContinuation
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public ILocalize localize;

            internal SaveTrackContinuation(TrackMeteogramViewModel @this, ILocalize localize)
            {
                this.@this = @this;
                this.localize = localize;
            }

            /// <summary>
            /// obj is the text the user confirmed. It goes to SaveMeteogramTrack without any checks
            /// here.
            /// </summary>
            internal void Invoke(string obj)
            {
                MeteogramViewModel.SaveMeteogramTrack(this.@this, this.localize, obj);
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class SaveTrackCanceledAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal SaveTrackCanceledAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Cancelling only logs the event. Nothing was changed before the popup opened, so
                // there is nothing to undo.
                this.@this.uxLogger.SaveTrackCanceled();
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class ClearRefreshingAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal ClearRefreshingAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            internal void Invoke()
            {
                // Shared by the share service's completion callback and the share cancel path. It
                // sets the flag on whichever thread calls it.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).IsRefreshing = false;
            }
        }

        internal partial class ShareTrackContinuation : FSharpFunc<string, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public IShareService shareService;

            internal ShareTrackContinuation(TrackMeteogramViewModel @this, IShareService shareService)
            {
                this.@this = @this;
                this.shareService = shareService;
            }

            /// <summary>
            /// Runs after the user confirms a name. It shares the user name from appState, the
            /// chosen name and the trip's first and last forecast dates.
            /// </summary>
            public override Unit Invoke(string name)
            {
                string userName = this.@this.appState.Name;
                // Head and Last need a non-empty Weather list. The start and end dates shared come
                // from the first and last forecast entries.
                DateTime start = SeqModule.Head<WeatherEntryForUI>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).Weather).Date.FullDate;
                DateTime end = SeqModule.Last<WeatherEntryForUI>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).Weather).Date.FullDate;
                // ClearRefreshingAction is passed as the completion callback; a cancelled name
                // popup clears IsRefreshing in ShareCanceledAction.
                this.shareService.Share(userName, name, start, end, (new Action(new ClearRefreshingAction(this.@this).Invoke)));
                return null;
            }
        }

        internal partial class ShareCanceledAction : FSharpFunc<Unit, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal ShareCanceledAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // The cancellation is logged and IsRefreshing is cleared on the calling thread.
                // shareMeteogram set it before the popup opened.
                this.@this.uxLogger.ShareCanceled();
                new ClearRefreshingAction(this.@this).Invoke();
                return null;
            }
        }

        /// <summary>
        /// Used only by AddTrackWidgetContinuation to map Weather into widget entries.
        /// </summary>
        internal class WeatherEntryToWidgetMapper : FSharpFunc<WeatherEntryForUI, WidgetWeatherEntry>
        {
            internal WeatherEntryToWidgetMapper()
            {
            }

            public override WidgetWeatherEntry Invoke(WeatherEntryForUI x)
            {
                // Each forecast entry is converted to its widget form by a shared services helper.
                return Services.ConvertUiEntry(x);
            }
        }

        internal partial class AddTrackWidgetContinuation : FSharpFunc<string, Unit>
        {
            /// <summary>
            /// The view model whose original points, path and current Weather are saved to the
            /// widget.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal AddTrackWidgetContinuation(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(string name)
            {
                // The widget stores the original points and the path made at construction, not
                // currentPoints, so a reverse is not carried over to the widget.
                RoadTrack track = new RoadTrack(DateTime.Now, name, this.@this.points, (int)this.@this.appState.CurrentSpeed);
                // Weather is mapped lazily, so the sequence is evaluated when saveWidgetData
                // enumerates it.
                WidgetData widgetData = WidgetData.NewTrackWidget(track, SeqModule.Map<WeatherEntryForUI, WidgetWeatherEntry>(new WeatherEntryToWidgetMapper(), LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).Weather), this.@this.path);
                // The widget data is saved with the container's ISettings, not the view model's
                // Settings property.
                WidgetRepository.saveWidgetData(widgetData, (Resolver.Resolve<ISettings>()));
                this.@this.uxLogger.TrackAddedToWidget();
                // The message is sent only after the data is saved, so listeners that read the
                // widget repository see the new entry.
                MessagingCenter.Send<object>((new object()), "TrackAddedToWidget");
                ILocalize localize = Resolver.Resolve<ILocalize>();
                IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                // The confirmation is shown only after the save, the log entry and the message
                // have all gone through.
                loader.DisplayAlert(localize.GetString("MeteogramInformation"), localize.GetString("WidgetAddedSuccessText"));
                return null;
            }
        }

        internal partial class AddWidgetCanceledAskAction : FSharpFunc<Unit, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal AddWidgetCanceledAskAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // This cancel path and AddWidgetCanceledPopupAction log the same event, so logs do
                // not tell the date-based popup from the prefilled one.
                this.@this.uxLogger.AddToWidgetCanceled();
                return null;
            }
        }

        internal partial class AddWidgetCanceledPopupAction : FSharpFunc<Unit, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal AddWidgetCanceledPopupAction(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(Unit unitVar0)
            {
                // Logs the cancel of the prefilled-name popup opened for an already saved track.
                this.@this.uxLogger.AddToWidgetCanceled();
                return null;
            }
        }

        /// <summary>
        /// Refresh copy of FormParamMapper. Each tuple becomes one form field, in list order.
        /// </summary>
        internal class FormParamMapperForRefresh : FSharpFunc<Tuple<string, string>, KeyValuePair<string, string>>
        {
            internal FormParamMapperForRefresh()
            {
            }

            public override KeyValuePair<string, string> Invoke(Tuple<string, string> tupledArg)
            {
                string k = tupledArg.Item1;
                string v = tupledArg.Item2;
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>(k, v);
                return pair;
            }
        }

        internal class ReadFormResponseBodyForRefresh : FSharpFunc<HttpResponseMessage, FSharpAsync<string>>
        {
            internal ReadFormResponseBodyForRefresh()
            {
            }

            /// <summary>
            /// Refresh copy of the body reader. It reads the text without checking the status code.
            /// </summary>
            public override FSharpAsync<string> Invoke(HttpResponseMessage response)
            {
                return FSharpAsync.AwaitTask<string>(response.Content.ReadAsStringAsync());
            }
        }

        internal partial class PostWeatherFormForRefreshAsync : FSharpFunc<Unit, FSharpAsync<string>>
        {
            public FSharpList<Tuple<string, string>> x;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal PostWeatherFormForRefreshAsync(FSharpList<Tuple<string, string>> x, TrackMeteogramViewModel @this)
            {
                this.x = x;
                this.@this = @this;
            }

            public override FSharpAsync<string> Invoke(Unit unitVar)
            {
                // Each pair becomes one form field, in list order, as in PostWeatherFormAsync.
                FormUrlEncodedContent item = new FormUrlEncodedContent(SeqModule.Map<Tuple<string, string>, KeyValuePair<string, string>>(new FormParamMapperForRefresh(), x));

                // Posts to the same fixed forecast endpoint as the reverse path, with a client
                // taken from the pool on each call.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<HttpResponseMessage, string>(FSharpAsync.AwaitTask<HttpResponseMessage>(this.@this.httpClientPool.Get().PostAsync("https://api.worldweatheronline.com/premium/v1/weather.ashx", (item))), (new ReadFormResponseBodyForRefresh()));
            }
        }

        internal class ReadUrlResponseBodyForRefresh : FSharpFunc<HttpResponseMessage, FSharpAsync<string>>
        {
            internal ReadUrlResponseBodyForRefresh()
            {
            }

            public override FSharpAsync<string> Invoke(HttpResponseMessage response)
            {
                return FSharpAsync.AwaitTask<string>(response.Content.ReadAsStringAsync());
            }
        }

        internal partial class PostWeatherUrlForRefreshAsync : FSharpFunc<Unit, FSharpAsync<string>>
        {
            public string x;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal PostWeatherUrlForRefreshAsync(string x, TrackMeteogramViewModel @this)
            {
                this.x = x;
                this.@this = @this;
            }

            public override FSharpAsync<string> Invoke(Unit unitVar)
            {
                // Posts with no body to the URL the API module built, as PostWeatherUrlAsync does.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<HttpResponseMessage, string>(FSharpAsync.AwaitTask<HttpResponseMessage>(this.@this.httpClientPool.Get().PostAsync(x, (null))), (new ReadUrlResponseBodyForRefresh()));
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class FormDownloaderAdapterForRefresh
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal FormDownloaderAdapterForRefresh(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// Wrapped in a Func for the refresh fetcher. It captures the view model so that its
            /// client pool is used.
            /// </summary>
            internal Task<string> Invoke(FSharpList<Tuple<string, string>> arg)
            {
                return MeteogramViewModel.FetchFormForecastForRefreshAsync(this.@this, arg);
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class UrlDownloaderAdapterForRefresh
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;

            internal UrlDownloaderAdapterForRefresh(TrackMeteogramViewModel @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// URL counterpart of FormDownloaderAdapterForRefresh, also used only on the refresh
            /// path.
            /// </summary>
            internal Task<string> Invoke(string arg)
            {
                return MeteogramViewModel.FetchUrlForecastForRefreshAsync(this.@this, arg);
            }
        }

        /// <summary>
        /// The fetcher used by refresh. Its constructor takes the form downloader first, then the
        /// URL one, which is the same order as the API call.
        /// </summary>
        internal class WeatherRecordFetcherForRefresh : FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>>
        {
            public Func<FSharpList<Tuple<string, string>>, Task<string>> formDownloader;
            public Func<string, Task<string>> urlDownloader;

            internal WeatherRecordFetcherForRefresh(Func<FSharpList<Tuple<string, string>>, Task<string>> formDownloader, Func<string, Task<string>> urlDownloader)
            {
                this.formDownloader = formDownloader;
                this.urlDownloader = urlDownloader;
            }

            public override Result<WeatherRecord[], WorldWeatherOnlineAPI.Error> Invoke(IEnumerable<Tuple<Coordinate, DateTime>> points)
            {
                // The language is read from settings on every fetch, so a language change applies
                // to the next refresh.
                return WorldWeatherOnlineAPI.getWeatherForecastForMultipleLocation(points, SettingsRepository.getLanguage.Invoke(""), (formDownloader), (urlDownloader));
            }
        }

        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class RaiseWeatherAndHideAction
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public ISpinnerService spinner;

            internal RaiseWeatherAndHideAction(TrackMeteogramViewModel @this, ISpinnerService spinner)
            {
                this.@this = @this;
                this.spinner = spinner;
            }

            /// <summary>
            /// Queued as one main-thread callback, so Weather is rebound and the spinner is hidden
            /// in the same UI pass.
            /// </summary>
            internal void Invoke()
            {
                this.@this.raisePropertyChanged("Weather");
                this.spinner.HideSpinner();
            }
        }

        internal partial class RaiseWeatherAndHideAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public ISpinnerService spinner;

            internal RaiseWeatherAndHideAsync(TrackMeteogramViewModel @this, ISpinnerService spinner)
            {
                this.@this = @this;
                this.spinner = spinner;
            }

            /// <summary>
            /// Returns at once after queuing the callback. The view has not yet updated when this
            /// async step completes.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // Both actions are queued as a single main-thread callback, so the spinner is
                // hidden in the same UI pass that rebinds Weather.
                Device.BeginInvokeOnMainThread((new RaiseWeatherAndHideAction(this.@this, spinner).Invoke));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }

        internal partial class RefreshMeteogramAsync : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TrackMeteogramViewModel @this;
            public ISpinnerService spinner;

            internal RefreshMeteogramAsync(TrackMeteogramViewModel @this, ISpinnerService spinner)
            {
                this.@this = @this;
                this.spinner = spinner;
            }

            /// <summary>
            /// Rebuilds the path from currentPoints in their current direction, timed from now, and
            /// fetches a new forecast. Weather is replaced on success, or a timed alert is shown on
            /// failure. The notify-and-hide step always follows, as long as the path is valid.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                this.@this.uxLogger.MeteogramRefreshed();
                // currentPoints is read once into a local, so a reverse that finishes during this
                // refresh does not change the points used here.
                IEnumerable<Coordinate> currentPoints = this.@this.currentPoints;

                Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error> r;
                RoadPath roadPath = this.@this.buildMeteogram(currentPoints);
                // A refresh reuses the current points, which From has already accepted, so
                // anything other than a Path aborts the whole async block. The exception surfaces
                // only through FSharpAsync.Start, and IsRefreshing stays true.
                if (roadPath.IsTooLong || !(roadPath is RoadPath.Path))
                {
                    throw (new Exception("Invalid"));
                }

                RoadPath.Path path = ((RoadPath.Path)roadPath);
                IEnumerable<Tuple<Coordinate, DateTime, double>> points = path.Item1;
                Func<FSharpList<Tuple<string, string>>, Task<string>> formDownloader = new Func<FSharpList<Tuple<string, string>>, Task<string>>(new FormDownloaderAdapterForRefresh(this.@this).Invoke);
                Func<string, Task<string>> urlDownloader = new Func<string, Task<string>>(new UrlDownloaderAdapterForRefresh(this.@this).Invoke);
                FSharpFunc<IEnumerable<Tuple<Coordinate, DateTime>>, Result<WeatherRecord[], WorldWeatherOnlineAPI.Error>> fetcher = (new WeatherRecordFetcherForRefresh(formDownloader, urlDownloader));
                r = TrackMeteogramUIBuilder.buildFor(this.@this.appState.TempUnit, this.@this.appState.WindSpeedUnit, this.@this.appState.SpeedUnit, points, fetcher);
                FSharpAsyncBuilder builder = ExtraTopLevelOperators.DefaultAsyncBuilder;

                FSharpAsync<Unit> updateStep;
                if ((r is Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success))
                {
                    Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success success = ((Result<List<WeatherEntryForUI>, WorldWeatherOnlineAPI.Error>.Success)r);
                    // The new list replaces Weather off the UI thread. Bindings pick it up when
                    // RaiseWeatherAndHideAction raises "Weather".
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MeteogramViewModel.TrackMeteogramViewModel>(this.@this.self.contents).Weather = success.Item;
                    updateStep = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                else
                {
                    // On failure the previous forecast stays in Weather. After the alert, the
                    // notify step re-raises "Weather", so the old list is shown again.
                    IEntryPopupLoader loader = Resolver.Resolve<IEntryPopupLoader>();
                    ILocalize localize = Resolver.Resolve<ILocalize>();
                    loader.DisplayAlertTimeout(localize.GetString("MeteogramLoadErrorHeaderText"), localize.GetString("MeteogramLoadErrorBodyText"));
                    updateStep = ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }

                // After a refresh, the notification and HideSpinner run together in one
                // main-thread callback, with no delay, unlike the reverse path.
                return builder.Combine<Unit>((updateStep), ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new RaiseWeatherAndHideAsync(this.@this, spinner)));
            }
        }
    }
}
