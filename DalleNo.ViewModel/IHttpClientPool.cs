/*
 * Hands out HttpClient instances through Get; owners must dispose the pool.
 */
using System;
using System.Net.Http;

namespace DalleNo.ViewModel
{
    public interface IHttpClientPool : IDisposable
    {
        HttpClient Get();
    }
}
