/*
 * Queries Google's geocoding and Places autocomplete web services and turns their JSON answers
 * into a Coordinate or a list of place descriptions. Both public lookups build the request URL
 * with F# printf, pass it through ApiBase.redirect, and block until the answer arrives. placesFor
 * gets its text through a download function supplied by the caller. downloadPageByRequestWrapper
 * turns that function's task into an async that yields either the result or the exception as an F#
 * Choice, using DelayedDownload, DownloadAwaiter, SuccessWrapper and FailureWrapper. The remaining
 * nested classes are identity functions handed to printf and to the JSON array converter.
 */
#pragma warning disable 1591

namespace DalleNo.ExternalAPIs
{
    using System;
    using FSharp.Data;
    using DalleNo.SharedKernel;
    using FSharp.Data.Runtime;
    using FSharp.Data.Runtime.BaseTypes;
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Control;
    
    
    public static partial class GPlacesApi {
        
        /// <summary>
        /// Returns an async that, when run, awaits the given task and yields Choice1Of2 with its
        /// result or Choice2Of2 with the exception it raised. The caller has already created the
        /// task, so only the awaiting is deferred. An exception thrown while producing the task
        /// happens before this method is reached and is not captured.
        /// </summary>
        public static FSharpAsync<FSharpChoice<T, System.Exception>> downloadPageByRequestWrapper<T>(Task<T> downloader) {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpChoice<T, System.Exception>>(new DelayedDownload<T>(downloader));
        }
        
        /// <summary>
        /// Geocodes an address and returns the latitude and longitude of the first entry in the
        /// answer's results array; with an empty array the index throws. The page is fetched
        /// through FSharp.Data's runtime reader, and the call blocks until it has been read.
        /// </summary>
        public static Coordinate coordinatesFor(string address) {
            IJsonDocument[] results;
            // The address is URL-encoded into the query string, as placesFor encodes its input.
            string url = ApiBase.redirect(PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, string>>(new UrlStringIdentity(), new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("https://maps.googleapis.com/maps/api/geocode/json?address=%s")).Invoke(Uri.EscapeDataString(address)));
            results = JsonRuntime.ConvertArray<IJsonDocument>(JsonRuntime.GetPropertyPackedOrNull(JsonDocument.Create(FSharpAsync.RunSynchronously<TextReader>(FSharp.Data.Runtime.IO.asyncReadTextAtRuntime(false, @"C:\Repositories\dalleno\DalleNo.ExternalAPIs", "", "JSON", "", url), FSharpOption<int>.None, FSharpOption<System.Threading.CancellationToken>.None)), "results"), new Func<IJsonDocument, IJsonDocument>(new JsonDocumentIdentity().Invoke));
            IJsonDocument root = results[0];
            IJsonDocument latLocation = JsonRuntime.GetPropertyPacked(JsonRuntime.GetPropertyPacked(root, "geometry"), "location");
            JsonValueOptionAndPath lat = JsonRuntime.TryGetPropertyUnpackedWithPath(latLocation, "lat");
            // lat is read from geometry.location as a required decimal through the JSON runtime,
            // then widened to double; lng below is read the same way.
            double latitude = System.Convert.ToDouble(JsonRuntime.GetNonOptionalValue<decimal>(lat.Path, JsonRuntime.ConvertDecimal("", lat.JsonOpt), lat.JsonOpt));
            IJsonDocument lngLocation = JsonRuntime.GetPropertyPacked(JsonRuntime.GetPropertyPacked(root, "geometry"), "location");
            JsonValueOptionAndPath lng = JsonRuntime.TryGetPropertyUnpackedWithPath(lngLocation, "lng");
            return new Coordinate(latitude, System.Convert.ToDouble(JsonRuntime.GetNonOptionalValue<decimal>(lng.Path, JsonRuntime.ConvertDecimal("", lng.JsonOpt), lng.JsonOpt)));
        }

        /// <summary>
        /// Place-name suggestions for the typed text: the descriptions of the autocomplete answer's predictions.
        /// A failed download is thrown to the caller.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> placesFor(string input, Func<string, Task<string>> download) {
            // The input is escaped before insertion, so text such as "a b&c" becomes "a%20b%26c"
            // and cannot add query parameters of its own.
            string url = ApiBase.redirect(PrintfModule.PrintFormatToStringThen<string, FSharpFunc<string, string>>(new StringIdentity(), new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("https://maps.googleapis.com/maps/api/place/autocomplete/json?input=%s&key=YOUR_GOOGLE_PLACES_API_KEY")).Invoke(Uri.EscapeDataString(input)));
            // download(url) starts the request here. RunSynchronously then blocks until the
            // wrapped task finishes and yields a success or failure choice instead of throwing.
            FSharpChoice<string, System.Exception> answer = FSharpAsync.RunSynchronously<FSharpChoice<string, System.Exception>>(downloadPageByRequestWrapper<string>(download(url)), FSharpOption<int>.None, FSharpOption<System.Threading.CancellationToken>.None);
            if (answer is FSharpChoice<string, System.Exception>.Choice2Of2 failure) throw failure.Item;
            IJsonDocument[] predictions = JsonRuntime.ConvertArray<IJsonDocument>(JsonRuntime.GetPropertyPackedOrNull(JsonDocument.Create(new StringReader(((FSharpChoice<string, System.Exception>.Choice1Of2)answer).Item)), "predictions"), new Func<IJsonDocument, IJsonDocument>(new JsonDocumentPassthrough().Invoke));
            // Each prediction's description is read as a required string, so an answer like
            // {"predictions":[{"description":"Oslo, Norway"}]} gives the single item "Oslo,
            // Norway". ConvertAll builds the array eagerly, so every prediction is converted
            // before the method returns.
            return Array.ConvertAll(predictions, prediction => {
                JsonValueOptionAndPath description = JsonRuntime.TryGetPropertyUnpackedWithPath(prediction, "description");
                return JsonRuntime.GetNonOptionalValue<string>(description.Path, JsonRuntime.ConvertString("", description.JsonOpt), description.JsonOpt);
            });
        }
        
        /// <summary>
        /// Continuation that runs after the awaited task succeeds; it wraps the value as
        /// Choice1Of2.
        /// </summary>
        internal class SuccessWrapper<T> : FSharpFunc<T, FSharpAsync<FSharpChoice<T, System.Exception>>> {
            internal SuccessWrapper() {
            }
            
            public override FSharpAsync<FSharpChoice<T, System.Exception>> Invoke(T result) {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Return<FSharpChoice<T, System.Exception>>(FSharpChoice<T, System.Exception>.NewChoice1Of2(result));
            }
        }
        
        /// <summary>
        /// Awaits the stored task and hands its value to SuccessWrapper. An exception from the task
        /// propagates out of this async to the TryWith in DelayedDownload.
        /// </summary>
        internal class DownloadAwaiter<T> : FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<FSharpChoice<T, System.Exception>>> {
            
            public Task<T> downloader;
            
            internal DownloadAwaiter(Task<T> downloader) {
                this.downloader = downloader;
            }
            
            public override FSharpAsync<FSharpChoice<T, System.Exception>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<T, FSharpChoice<T, System.Exception>>(FSharpAsync.AwaitTask<T>(this.downloader), new SuccessWrapper<T>());
            }
        }
        
        /// <summary>
        /// Handler for that TryWith; it turns the caught exception into Choice2Of2, so the async
        /// completes normally.
        /// </summary>
        internal class FailureWrapper<T> : FSharpFunc<System.Exception, FSharpAsync<FSharpChoice<T, System.Exception>>> {
            internal FailureWrapper() {
            }
            
            public override FSharpAsync<FSharpChoice<T, System.Exception>> Invoke(System.Exception exn) {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Return<FSharpChoice<T, System.Exception>>(FSharpChoice<T, System.Exception>.NewChoice2Of2(exn));
            }
        }
        
        internal partial class DelayedDownload<T> : FSharpFunc<Microsoft.FSharp.Core.Unit, FSharpAsync<FSharpChoice<T, System.Exception>>> {
            
            public Task<T> downloader;
            
            internal DelayedDownload(Task<T> downloader) {
                this.downloader = downloader;
            }
            
            /// <summary>
            /// Delay makes DownloadAwaiter run only when the async is started. TryWith wraps it so
            /// that failures raised while awaiting are returned rather than thrown.
            /// </summary>
            public override FSharpAsync<FSharpChoice<T, System.Exception>> Invoke(Microsoft.FSharp.Core.Unit unitVar) {
                return ExtraTopLevelOperators.DefaultAsyncBuilder.TryWith<FSharpChoice<T, System.Exception>>(ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpChoice<T, System.Exception>>(new DownloadAwaiter<T>(this.downloader)), new FailureWrapper<T>());
            }
        }
        
        /// <summary>
        /// Continuation for PrintFormatToStringThen in placesFor; it returns the formatted URL
        /// unchanged, so the printf result is a plain string function of the input.
        /// </summary>
        internal class StringIdentity : FSharpFunc<string, string> {
            internal StringIdentity() {
            }
            
            public override string Invoke(string x) {
                return x;
            }
        }
        
        /// <summary>
        /// Element converter for the predictions array; it keeps each JSON element as it is.
        /// </summary>
        internal sealed class JsonDocumentPassthrough {
            public JsonDocumentPassthrough() {
            }
            
            internal IJsonDocument Invoke(IJsonDocument arg) {
                return arg;
            }
        }
        
        /// <summary>
        /// Same role as StringIdentity, for the URL built in coordinatesFor.
        /// </summary>
        internal class UrlStringIdentity : FSharpFunc<string, string> {
            internal UrlStringIdentity() {
            }
            
            public override string Invoke(string x) {
                return x;
            }
        }
        
        /// <summary>
        /// Element converter for the geocoding results array; it leaves each element unchanged.
        /// </summary>
        internal sealed class JsonDocumentIdentity {
            public JsonDocumentIdentity() {
            }
            
            internal IJsonDocument Invoke(IJsonDocument arg) {
                return arg;
            }
        }
    }
}
