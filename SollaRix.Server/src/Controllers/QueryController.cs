/*
 * Runs a query named in the route and returns its result. GET fills the query from URL parameters,
 * and POST deserializes it from the JSON body. Both first check an explicit API version, resolve
 * the type for the effective version (empty means "internal"), and confirm the type is offered for
 * that version. Input problems return 400, while failures during execution return 500. A null
 * result or an empty single result gives 204, and a single result is unwrapped before
 * serialization.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Configurations;
using SollaRix.Server.Controllers.Helpers;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Controllers;

[ApiController]
[LogQueryFilter]
[Route("api/query")]
[Route("api/{version}/query")]
public class QueryController : ControllerBase /* ControllerBase but not Controller -> Json ... */
{
    private readonly ICommandExecutor _commandExecutor;

    public QueryController(ICommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
    }

    /// <summary>
    /// The checks mirror the download endpoint. An explicit version must be known, the name must
    /// resolve, and the type must be offered for that version before any parameters are bound.
    /// </summary>
    [HttpGet("{request}")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult> Get(string request, string version, CancellationToken token)
    {
        // Validate API version
        if (!string.IsNullOrWhiteSpace(version) && !IsKnownApiVersion(version))
        {
            return BadRequest(Result.CustomFail<object>($"Unsupported api version {version}").ToQueryResultDto<object>());
        }

        var effectiveVersion = string.IsNullOrWhiteSpace(version) ? "internal" : version;

        Type queryCommandType;
        try
        {
            queryCommandType = QueryCommandTypeCache.GetQueryTypeByName(request, effectiveVersion);
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed resolving type for {request}").ToQueryResultDto<object>());
        }

        // Check if query is available for requested version
        if (!string.IsNullOrWhiteSpace(version) && !queryCommandType.IsTypeForApiVersion(version))
        {
            return BadRequest(Result.CustomFail<object>($"Query {request} is not available for api version {version}").ToQueryResultDto<object>());
        }

        object? queryCommand;
        try
        {
            var resolveQuery = effectiveVersion == "internal";
            queryCommand = QueryHelper.FillQueryPropertiesFromQueryParameters(queryCommandType, HttpContext, resolveQuery);
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed filling query parameters for {request}").ToQueryResultDto<object>());
        }

        // Queries that opt in receive the full encoded request URL before they run. Only this GET
        // path does this.
        if (queryCommand is IHttpRequestAware aware)
        {
            aware.ApplyContextInformation(Request.GetEncodedUrl());
        }

        try
        {
            var result = await _commandExecutor.ExecuteTypelessQueryAsync((IQuery)queryCommand!, token).ConfigureAwait(false);
            // A null result gives 204 instead of a JSON null body.
            if (result == null)
            {
                return NoContent();
            }
            // Single results are unwrapped, so the client receives the inner object, not the
            // wrapper. Every other result is serialized as it is.
            switch (result)
            {
                case ISingleResult singleResult:
                    if (singleResult.ObjectResult == null)
                    {
                        return NoContent();
                    }
                    return Ok(singleResult.ObjectResult);
                default:
                    return Ok(result);
            }
        }
        catch (Exception e)
        {
            // Once binding has succeeded, any failure inside execution is reported as 500, unlike
            // the 400s used for bad input above.
            return StatusCode(500, Result.Fail<object>(e, $"Failed handling {request}").ToQueryResultDto<object>());
        }
    }
    
    /// <summary>
    /// This endpoint takes the query as a JSON body instead of URL parameters. The body is read in
    /// full before the type is resolved.
    /// </summary>
    [HttpPost("{request}")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult> Post(string request, string version, CancellationToken token)
    {
        // Validate API version
        if (!string.IsNullOrWhiteSpace(version) && !IsKnownApiVersion(version))
        {
            return BadRequest(Result.CustomFail<object>($"Unsupported api version {version}").ToQueryResultDto<object>());
        }

        string jsonBody;
        try
        {
            // Disposing the reader also disposes the request body stream. The body is therefore
            // read exactly once, here.
            using var bodyReader = new StreamReader(HttpContext.Request.Body);
            jsonBody = await bodyReader.ReadToEndAsync(token).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed reading http body for {request}").ToQueryResultDto<object>());
        }

        var effectiveVersion = string.IsNullOrWhiteSpace(version) ? "internal" : version;

        Type queryCommandType;
        try
        {
            queryCommandType = QueryCommandTypeCache.GetQueryTypeByName(request, effectiveVersion);
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed resolving type for {request}").ToQueryResultDto<object>());
        }

        // Check if query is available for requested version
        if (!string.IsNullOrWhiteSpace(version) && !queryCommandType.IsTypeForApiVersion(version))
        {
            return BadRequest(Result.CustomFail<object>($"Query {request} is not available for api version {version}").ToQueryResultDto<object>());
        }

        object? queryCommand;
        try
        {
            // Internal calls use the normal serializer options. Versioned integration calls use
            // the Strict set.
            var options = effectiveVersion == "internal" ? JsonOptionsProvider.Options : JsonOptionsProvider.Strict;
            
            queryCommand = JsonSerializer.Deserialize(jsonBody, queryCommandType, options);
            // A body of the JSON literal null deserializes to null, and that is rejected here with
            // its own message.
            if (queryCommand == null)
            {
                return BadRequest(Result.CustomFail<object>($"Query was null for {request}").ToQueryResultDto<object>());
            }
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed filling query parameters for {request}").ToQueryResultDto<object>());
        }

        try
        {
            // No null-forgiving operator is needed here, because null was already rejected above.
            var result = await _commandExecutor.ExecuteTypelessQueryAsync((IQuery)queryCommand, token).ConfigureAwait(false);
            if (result == null)
            {
                return NoContent();
            }
            switch (result)
            {
                // File results are tested before the general ISingleResult case, so they are
                // streamed as an attachment instead of being serialized as JSON. A null inner file
                // gives 204.
                case SingleResult<FileQueryResult> singleResult:
                    return singleResult.Result != null
                        ? File(singleResult.Result.Stream, singleResult.Result.MediaType, singleResult.Result.FileName)
                        : NoContent();
                case ISingleResult singleResult:
                    if (singleResult.ObjectResult == null)
                    {
                        return NoContent();
                    }
                    return Ok(singleResult.ObjectResult);
                default:
                    return Ok(result);
            }
        }
        catch (Exception e)
        {
            return StatusCode(500, Result.Fail<object>(e, $"Failed handling {request}").ToQueryResultDto<object>());
        }
    }

    /// <summary>
    /// This matches the download endpoint exactly. The two lists must stay in step, or the routes
    /// will accept different versions.
    /// </summary>
    private static bool IsKnownApiVersion(string version)
    {
        return version == "internal" || version == "integration-v1-alpha";
    }
}
