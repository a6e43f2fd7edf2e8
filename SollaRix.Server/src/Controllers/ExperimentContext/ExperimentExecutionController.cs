/*
 * Exposes HTTP endpoints under api/ExperimentExecution for stopping a whole execution or one cell,
 * triggering a rebuild of all series, reading cell headers, running scripts and series
 * information, and listing or downloading experiment exports. Each action hands its bound request
 * object to one injected handler and turns the result into a response through ToActionResult. The
 * two export actions go through the dynamic handler and answer 400 with the error text on failure.
 * The download also copies the shared zip stream into its own temporary file for each request. The
 * controller keeps no state beyond its handlers.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCells;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.SeriesInformations;


namespace SollaRix.Server.Controllers.ExperimentContext;

[Produces("application/json")]
[Route("api/[controller]")]
public class ExperimentExecutionController : ControllerBase
{
    /// <summary>
    /// Used only by the two experimentexports actions, which name the query and response types as
    /// type arguments on each call instead of using a typed handler field.
    /// </summary>
    private readonly IDynamicHandler _dynamicHandler;
    private readonly IHandleCommand<TriggerRebuildAllSeries> _rebuildSeriesHandler;
    private readonly IHandleCommand<AbortAllExecution> _abortExecutionHandler;
    private readonly IHandleCommand<AbortCellExecution> _abortCellExecutionHandler;
    private readonly IHandleSingleQuery<GetSingleQuery, ExperimentCellsHeader> _getSingleExperimentCells;
    private readonly IHandleSingleQuery<ExperimentCellRunningScriptsQuery, ExperimentCellRunningScripts> _getExperimentCellRunningScripts;
    private readonly IHandleSingleQuery<SeriesInformationQuery, Contract.Infrastructure.Queries.Stream.Chunk.SeriesInformation> _getSeriesInformation;

    /// <summary>
    /// Only stores the seven handlers supplied by dependency injection.
    /// </summary>
    public ExperimentExecutionController(
        IHandleCommand<TriggerRebuildAllSeries> rebuildSeriesHandler,
        IHandleCommand<AbortCellExecution> abortCellExecutionHandler,
        IHandleCommand<AbortAllExecution> abortExecutionHandler,
        IHandleSingleQuery<GetSingleQuery, ExperimentCellsHeader> getSingleExperimentCells,
        IHandleSingleQuery<ExperimentCellRunningScriptsQuery, ExperimentCellRunningScripts> getExperimentCellRunningScripts,
        IHandleSingleQuery<SeriesInformationQuery, Contract.Infrastructure.Queries.Stream.Chunk.SeriesInformation> getSeriesInformation,
        IDynamicHandler dynamicHandler)
    {
        _rebuildSeriesHandler = rebuildSeriesHandler;
        _abortCellExecutionHandler = abortCellExecutionHandler;
        _abortExecutionHandler = abortExecutionHandler;
        _getSingleExperimentCells = getSingleExperimentCells;
        _getExperimentCellRunningScripts = getExperimentCellRunningScripts;
        _getSeriesInformation = getSeriesInformation;
        _dynamicHandler = dynamicHandler;
    }


    /// <summary>
    /// The Get overloads differ only in the type of their query parameter, which C# allows, and the
    /// route decides which one runs. The class has no [ApiController], so these query objects bind
    /// from route values and the query string by property name.
    /// </summary>
    [HttpGet("experimentexports")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ExperimentExport>))]
    public async Task<IActionResult> Get(GetFilteredExperimentExportQuery query, CancellationToken token)
    {
        var response = await _dynamicHandler.QueryAsync<GetFilteredExperimentExportQuery, ExperimentExport>(query, token).ConfigureAwait(false);
        var firstResponse = response.Responses.FirstOrDefault();
        // FirstOrDefault yields null when Responses is empty, and the property pattern does not
        // match null, so an empty result falls through to ToActionResult. Only the first entry's
        // success flag is checked.
        if (firstResponse is { IsSuccessful: false })
        {
            return BadRequest($"Error occurred while getting experiment list: {firstResponse.ErrorMessage}");
        }
        return this.ToActionResult(response);
    }
    
    [HttpPost("{AggregateId}/stop")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] AbortAllExecution command)
    {
        // [FromBody] binds the whole command from the JSON body, and the AggregateId route segment
        // is not copied into it. Commands get no cancellation token here, unlike the queries.
        var commandResult = await _abortExecutionHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    [HttpGet("{ResponseId}/cells/")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ExperimentCellsHeader>))]
    public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
    {
        var response = await _getSingleExperimentCells.HandleAsync(query, token).ConfigureAwait(false);

        return this.ToActionResult(response);
    }

    [HttpGet("experimentexports/{ExperimentName}")]
    public async Task<IActionResult> Get(GetSingleExperimentExportQuery query, CancellationToken token)
    {
        var response = await _dynamicHandler.GetAsync<GetSingleExperimentExportQuery, ExperimentExportResponse>(query, token).ConfigureAwait(false);
        // On failure the 400 text carries the folder and archive names from the response together
        // with its error message.
        if (!response.IsSuccessful)
        {
            return BadRequest($"Error while zipping folder: {response.FolderToZip} to zip archive: {response.FileName}, error: {response.ErrorMessage}");
        }
        // The successful response stays cached a minute (SingleQueryHandlerCacheDecorator) and is
        // answered to every download in that minute: each download gets its own copy of the zip,
        // which the FileStreamResult disposes (and so deletes) after writing.
        var copy = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
        // The cached response and its Stream are shared by concurrent downloads, so resetting
        // Position and copying must run under one lock. Without it, one request could move the
        // position while another is copying and send a truncated or shifted file.
        lock (response.Stream)
        {
            // Rewinds because a previous CopyTo leaves the shared stream at its end, which would
            // otherwise copy nothing.
            response.Stream.Position = 0;
            response.Stream.CopyTo(copy);
        }
        // CopyTo leaves the copy positioned at its end, so File would otherwise send an empty
        // body.
        copy.Position = 0;
        return File(copy, "application/octet-stream", response.FileName);
    }
    
    [HttpGet("{ExperimentId}/runningscripts/")]
    [ProducesResponseType(200, Type = typeof(ExperimentCellRunningScripts))]
    public async Task<IActionResult> Get(ExperimentCellRunningScriptsQuery query, CancellationToken token)
    {
        var response = await _getExperimentCellRunningScripts.HandleAsync(query, token).ConfigureAwait(false);

        return this.ToActionResult(response);
    }

    [HttpGet("measurement/{MeasurementId}/series/{SeriesId}")]
    [ProducesResponseType(200, Type = typeof(Contract.Infrastructure.Queries.Stream.Chunk.SeriesInformation))]
    public async Task<IActionResult> Get(SeriesInformationQuery query, CancellationToken token)
    {
        var response = await _getSeriesInformation.HandleAsync(query, token).ConfigureAwait(false);

        return this.ToActionResult(response);
    }

    /// <summary>
    /// Stops one cell, while the stop route above aborts all execution. Route values are not bound
    /// into the [FromBody] command here either.
    /// </summary>
    [HttpPost("{ResponseId}/cells/{ExperimentCellId}/stop")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] AbortCellExecution command)
    {
        var commandResult = await _abortCellExecutionHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }
    [HttpPost("{ResponseId}/rebuildseries")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] TriggerRebuildAllSeries command)
    {
        var commandResult = await _rebuildSeriesHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }
}
