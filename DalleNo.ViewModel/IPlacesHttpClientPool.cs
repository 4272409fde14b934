/*
 * Separate HttpClient pool for place lookups, disposed by its owner like IHttpClientPool.
 */
using System;
using System.Net.Http;

namespace DalleNo.ViewModel
{
    public interface IPlacesHttpClientPool : IDisposable
    {
        HttpClient Get();
    }
}
