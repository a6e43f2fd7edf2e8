/*
 * Holds two small helpers. One builds an HTTP request for a URI with fixed JSON-accept and
 * user-agent headers. The other maps device log severities to logging levels.
 */
using System;
using System.Net.Http;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Contract.Infrastructure.Tools.Results;

namespace SollaRix.Server.PatTester.Tools;

public static class Extensions
{
    /// <summary>
    /// Only the method, URI and two headers are set. There is no body, so callers that need one
    /// must assign Content before sending.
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

    /// <summary>
    /// The logger level of a device log severity; None logs nothing, Fatal is Critical.
    /// </summary>
    public static Microsoft.Extensions.Logging.LogLevel ToLogLevel(this SollaRix.Server.Contract.Logging.LogSeverity severity) => severity switch
    {
        SollaRix.Server.Contract.Logging.LogSeverity.Trace => Microsoft.Extensions.Logging.LogLevel.Trace,
        SollaRix.Server.Contract.Logging.LogSeverity.Debug => Microsoft.Extensions.Logging.LogLevel.Debug,
        SollaRix.Server.Contract.Logging.LogSeverity.Info => Microsoft.Extensions.Logging.LogLevel.Information,
        SollaRix.Server.Contract.Logging.LogSeverity.Warning => Microsoft.Extensions.Logging.LogLevel.Warning,
        SollaRix.Server.Contract.Logging.LogSeverity.Error => Microsoft.Extensions.Logging.LogLevel.Error,
        SollaRix.Server.Contract.Logging.LogSeverity.Fatal => Microsoft.Extensions.Logging.LogLevel.Critical,
        _ => Microsoft.Extensions.Logging.LogLevel.None
    };
}
