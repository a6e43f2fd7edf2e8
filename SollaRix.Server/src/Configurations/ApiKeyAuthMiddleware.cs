/*
 * Gates requests whose path starts with the integration API prefix by the key in the X-Api-Key
 * header. Other paths go straight to the next middleware. A prefixed path reaches the next
 * middleware only if the key validates and its tier fits the endpoint kind. Otherwise the pipeline
 * ends here with 401 or 403 and no body is written.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Configurations;

public class ApiKeyAuthMiddleware
{
    internal const string XApiKeyHeader = "X-Api-Key";

    private const string IntegrationApiPrefix = "/api/integration-v1-alpha/";
    private const string CommandSegment = "/command/";
    private readonly RequestDelegate _next;

    public ApiKeyAuthMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        var path = context.Request.Path.Value ?? string.Empty;

        // The prefix match ignores case, so "/API/Integration-V1-Alpha/..." is gated too, while
        // any path outside the prefix gets no key check.
        if (!path.StartsWith(IntegrationApiPrefix, StringComparison.OrdinalIgnoreCase))
        {
            await _next(context).ConfigureAwait(false);

            return;
        }

        // A missing header and a key that fails validation both end the request with 401, and the
        // next middleware is never called.
        if (!context.Request.Headers.TryGetValue(XApiKeyHeader, out var apiKeyValue))
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;

            return;
        }

        if (!IntegrationApiKey.TryValidateKey(apiKeyValue.ToString(), out var isWriteKey, out var isReadKey))
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;

            return;
        }

        // The segment may appear anywhere in the path. For example,
        // ".../integration-v1-alpha/command/foo" needs a write key, and a read key there gets 403.
        var isCommandEndpoint = path.Contains(CommandSegment, StringComparison.OrdinalIgnoreCase);

        if (isCommandEndpoint)
        {
            if (isWriteKey)
            {
                await _next(context).ConfigureAwait(false);
            }
            else if (isReadKey)
            {
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
            }
            else
            {
                // A key that validates but carries neither tier flag is treated as unauthenticated
                // rather than forbidden.
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            }
        }
        else
        {
            // Non-command endpoints accept either tier.
            if (isReadKey || isWriteKey)
            {
                await _next(context).ConfigureAwait(false);
            }
            else
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            }
        }
    }
}
