using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Headers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Net.Http.Headers;

namespace SollaRix.Server.Tools.Caches
{
    /// <summary>
    /// Buffers each response and, for HTML, appends ?v=&lt;version&gt; to .css links and .js script
    /// sources and forbids caching the page, so browsers refetch assets after a new build.
    /// </summary>
    public class CacheBustingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly string _version;
        private readonly ILogger<CacheBustingMiddleware> _logger;

        public CacheBustingMiddleware(RequestDelegate next, ILogger<CacheBustingMiddleware> logger)
        {
            this._next = next;
            _logger = logger;
            var v = Assembly.GetEntryAssembly()?.GetName().Version;

            if (v == null || v == Version.Parse("0.0.0.0"))
            {
                _version = DateTime.UtcNow.Ticks.ToString();
                return;
            }

            _version = v.ToString();
        }

        public async Task InvokeAsync(HttpContext context, IWebHostEnvironment env)
        {
            // Capture the original response body stream
            var originalBodyStream = context.Response.Body;

            // Whole response is held in memory until the pipeline finishes, so nothing reaches the
            // client before this middleware writes it.
            using var responseBody = new MemoryStream();

            try
            {
                // Replace the response body stream with a memory stream to capture the response content
                context.Response.Body = responseBody;

                // Call the next middleware in the pipeline
                await _next(context).ConfigureAwait(false);

                // Check if the response contains HTML content
                var contentType = context.Response.ContentType;

                // Matches "text/html; charset=utf-8" too; null content type goes to the
                // pass-through branch.
                if (contentType?.StartsWith("text/html", StringComparison.OrdinalIgnoreCase) == true)
                {
                    try
                    {
                        // Read the response content
                        responseBody.Seek(0, SeekOrigin.Begin);
                        // Disposing this reader also disposes responseBody; the catch below can
                        // then fail on Seek if the error came after this point.
                        using var sr = new StreamReader(responseBody);
                        var content = await sr.ReadToEndAsync().ConfigureAwait(false);

                        // Inject version query parameter into references
                        content = Regex.Replace(content,
                            @"(<link[^>]+href=[""'])([^""']+\.css)([""'])",
                            $@"$1$2?v={_version}$3");
                        // Only quoted src values ending exactly in .js match; a URL that already
                        // has a query string ends in something else and is left untouched.
                        content = Regex.Replace(content,
                            @"(<script[^>]+src=[""'])([^""']+\.js)([""'])",
                            $@"$1$2?v={_version}$3");

                        // Write modified content back to the original response stream
                        var modifiedStream = new MemoryStream();
                        // StreamWriter defaults to UTF-8 without a BOM, so the byte count may
                        // differ from the original body; ContentLength is reset below for that
                        // reason.
                        await using var writer = new StreamWriter(modifiedStream);
                        await writer.WriteAsync(content).ConfigureAwait(false);
                        await writer.FlushAsync().ConfigureAwait(false);
                        modifiedStream.Seek(0, SeekOrigin.Begin);


                        // Disable caching
                        var typedHeaders = context.Response.GetTypedHeaders();
                        // Headers must be set before the first byte is copied to the real stream,
                        // since writing starts the response.
                        typedHeaders.CacheControl = new CacheControlHeaderValue
                        {
                            NoCache = true,
                            NoStore = true,
                            MustRevalidate = true
                        };

                        // For HTTP/1.0 compatibility
                        context.Response.Headers.Pragma = "no-cache";

                        // Ensuring proxies and CDNs don't cache
                        typedHeaders.Expires = DateTimeOffset.UtcNow;

                        // Must match the rewritten byte count, not the original, or the client
                        // would truncate or wait for more data.
                        context.Response.ContentLength = modifiedStream.Length;
                        await modifiedStream.CopyToAsync(originalBodyStream).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        // Falls back to the unmodified body, which is sent with whatever headers
                        // the inner pipeline set.
                        _logger.LogError(e, "Error in CacheBustingMiddleware.");

                        // If an error occurs, copy the original response content back to the original response stream
                        responseBody.Seek(0, SeekOrigin.Begin);
                        await responseBody.CopyToAsync(originalBodyStream).ConfigureAwait(false);
                    }
                }
                else
                {
                    // If the response is not HTML, copy the original response content back to the original response stream
                    responseBody.Seek(0, SeekOrigin.Begin);
                    await responseBody.CopyToAsync(originalBodyStream).ConfigureAwait(false);

                    context.Response.Body = originalBodyStream;
                }
            }
            finally
            {
                // Restore the original response body stream
                context.Response.Body = originalBodyStream;
            }
        }
    }
}
