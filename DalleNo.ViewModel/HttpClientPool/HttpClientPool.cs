using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DalleNo.ExternalAPIs;

namespace DalleNo.ViewModel.HttpClientPool
{
    /// <summary>
    /// Hands out one reused HttpClient for the weather API. Its requests go to the address of the
    /// API address setting (ApiBase, DALLENO_API_BASE) when that is set. Disposing the pool disposes
    /// the client.
    /// </summary>
    public class HttpClientPool : IHttpClientPool
    {
        readonly HttpClient client = new HttpClient(new ApiAddressHandler());

        public HttpClient Get() => client;

        public void Dispose() => client.Dispose();

        sealed class ApiAddressHandler : DelegatingHandler
        {
            internal ApiAddressHandler() : base(new HttpClientHandler()) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.RequestUri = new Uri(ApiBase.redirect(request.RequestUri.AbsoluteUri));
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    /// <summary>
    /// The same for the Google places API, a pool and client of its own.
    /// </summary>
    public class PlacesClientPool : HttpClientPool, IPlacesHttpClientPool
    {
    }
}
