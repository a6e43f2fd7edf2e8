using System;
using System.Net.Http;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Contract.Infrastructure.Tools.Results;

namespace SollaRix.Server.PatTester.Tools;

public static class Extensions
{
    /// <summary>
    /// Returns a request that asks for JSON and identifies the server by its User-Agent header; the
    /// caller still sets any content.
    /// </summary>
    public static HttpRequestMessage CreateHttpRequestMessage(this Uri uri, HttpMethod httpMethod)
    {
        return new HttpRequestMessage
        {
            Method = httpMethod,
            RequestUri = uri,
            Headers =
            {
                { "Accept", "application/json" },
                { "User-Agent", "SollaRix-Server" }
            }
        };
    }
}
