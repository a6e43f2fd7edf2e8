/*
 * Streams a file produced by a query named in the route. The name is resolved to a query type for
 * an API version, with a missing version treated as "internal". The type is filled from the URL
 * query parameters and run through the command executor. Checks run in a fixed order, and each
 * failure returns 400 at once: known version, resolvable type, type offered for that version, then
 * parameter binding. A file result is returned inline or as a download, depending on
 * displayContent. A missing file gives 404, and a result with no file gives 204.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Configurations;
using SollaRix.Server.Controllers.Helpers;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers;

[ApiController]
[LogQueryFilter]
[Route("api/downloadFile")]
[Route("api/{version}/downloadFile")]
public class DownloadFileController : ControllerBase
{
    private readonly ICommandExecutor _commandExecutor;

    public DownloadFileController(ICommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
    }

    [HttpGet("{request}")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<IActionResult> DownloadFileStreamAsync(string request, string version, bool displayContent = false, CancellationToken token = default)
    {
        // Only an explicit version is validated here. For example, a request to
        // api/v2/downloadFile/x returns 400 before any type lookup.
        if (!string.IsNullOrWhiteSpace(version) && !IsKnownApiVersion(version))
        {
            return BadRequest(Result.CustomFail<object>($"Unsupported api version {version}").ToQueryResultDto<object>());
        }

        // The unversioned route leaves version empty, so it is looked up as "internal".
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

        // This availability check is skipped when no version was given, so the unversioned route
        // can reach any type the internal lookup resolves.
        if (!string.IsNullOrWhiteSpace(version) && !queryCommandType.IsTypeForApiVersion(version))
        {
            return BadRequest(Result.CustomFail<object>($"Query {request} is not available for api version {version}").ToQueryResultDto<object>());
        }

        object? queryCommand;
        try
        {
            // Parameter resolution is switched on only for the internal version, so integration
            // requests bind their parameters without it.
            var resolveQuery = effectiveVersion == "internal";
            queryCommand = QueryHelper.FillQueryPropertiesFromQueryParameters(queryCommandType, HttpContext, resolveQuery);
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed filling query parameters for {request}").ToQueryResultDto<object>());
        }

        try
        {
            // If the resolved type does not implement IQuery, the cast throws, and the general
            // catch below turns that into 400.
            var result = await _commandExecutor.ExecuteTypelessQueryAsync((IQuery)queryCommand!, token).ConfigureAwait(false);
            FileQueryResult? queryResult = null;

            // The result may come wrapped in a SingleResult or as a bare FileQueryResult. Any
            // other shape leaves queryResult null and falls through to 204.
            switch (result)
            {
                case SingleResult<FileQueryResult> singleResult:
                    queryResult = singleResult.Result;
                    break;
                case FileQueryResult fileResult:
                    queryResult = fileResult;
                    break;
            }

            if (queryResult != null)
            {
                // ReSharper disable once SimplifyConditionalTernaryExpression
                return displayContent ? File(queryResult.Stream, queryResult.MediaType) : File(queryResult.Stream, queryResult.MediaType, queryResult.FileName);
            }

            return NoContent();
        }
        catch (FileNotFoundException e)
        {
            // This catch must stay above the general one, so a missing file gives 404 instead of
            // 400.
            return NotFound(e.Message);
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, $"Failed handling {request}").ToQueryResultDto<object>());
        }
    }

    private static bool IsKnownApiVersion(string version)
    {
        // The comparison is exact and case-sensitive, so "Internal" is rejected.
        return version == "internal" || version == "integration-v1-alpha";
    }
}
