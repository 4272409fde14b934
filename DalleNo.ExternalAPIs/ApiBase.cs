namespace DalleNo.ExternalAPIs
{
    using System;

    /// <summary>
    /// The one setting that points every web API call of the app at another address: when the environment variable
    /// DALLENO_API_BASE is set (for example http://127.0.0.1:5005, the stand-in server of stubs/WebApis), the
    /// scheme and host of each API URL are replaced by it; unset, the public hosts stay.
    /// </summary>
    public static class ApiBase
    {
        public const string Variable = "DALLENO_API_BASE";

        /// <summary>The URL with its scheme and host replaced by the DALLENO_API_BASE address when that is set.</summary>
        public static string redirect(string url)
        {
            string address = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(address)) return url;
            int hostEnd = url.IndexOf('/', url.IndexOf("://", StringComparison.Ordinal) + 3);
            return address.TrimEnd('/') + (hostEnd < 0 ? "/" : url.Substring(hostEnd));
        }
    }
}
