/*
 * Serves measurement data under api/Measurement: paged log entries for a measurement, the last
 * logged error, a cell grid by response id, and one command that sets whether the last error is
 * visible. Reads go to injected query handlers together with the request-abort token, while the
 * single command goes to its own handler without one. Both kinds of result go back through
 * ToActionResult, and the actions share no state.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentLastLogError;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

namespace SollaRix.Server.Controllers.ExperimentContext;

[Produces("application/json")]
[Route("api/[controller]")]
public class MeasurementController : ControllerBase
{
    private readonly IHandlePagedQuery<GetFilteredStreamLogQuery, MeasurementLogDataEntry> _getLogs;
    private readonly IHandleSingleQuery<GetSingleQuery, ExperimentCellGrid> _cellGridSingleQueryHandler;
    private readonly IHandleSingleQuery<GetSingleQuery, LastErrorResponse> _getLastError;
    private readonly IHandleCommand<SetLastErrorVisible> _setLastLogErrorVisibleHandler;

    public MeasurementController(
        IHandlePagedQuery<GetFilteredStreamLogQuery, MeasurementLogDataEntry> getLogs,
        IHandleSingleQuery<GetSingleQuery, ExperimentCellGrid> cellGridSingleQueryHandler,
        IHandleSingleQuery<GetSingleQuery, LastErrorResponse> getLastError,
        IHandleCommand<SetLastErrorVisible> setLastLogErrorVisibleHandler)
    {
        _getLogs = getLogs;
        _cellGridSingleQueryHandler = cellGridSingleQueryHandler;
        _getLastError = getLastError;
        _setLastLogErrorVisibleHandler = setLastLogErrorVisibleHandler;
    }

    /// <summary>
    /// Attribute routing ranks a literal segment above a parameter. GET
    /// api/Measurement/log/lasterror therefore reaches GetLastError, while GET
    /// api/Measurement/log/42 reaches this action, and 42 binds into the query's MeasurementId
    /// property if it has one.
    /// </summary>
    [HttpGet("log/{MeasurementId}")]
    [ProducesResponseType(200, Type = typeof(GetFilteredStreamLog))]
    public async Task<IActionResult> Get(GetFilteredStreamLogQuery query, CancellationToken token)
    {
        var queryResult = await _getLogs.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
    
    /// <summary>
    /// GetSingleQuery carries no binding attribute and this template has no parameter segment, so
    /// the query is filled from the query string alone.
    /// </summary>
    [HttpGet("log/lasterror")]
    [ProducesResponseType(200, Type = typeof(MeasurementLogDataEntry))]
    public async Task<IActionResult> GetLastError(GetSingleQuery query, CancellationToken token)
    {
        var queryResult = await _getLastError.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
    
    [HttpPut("log/lasterrorvisible")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] SetLastErrorVisible command)
    {
        var commandResult = await _setLastLogErrorVisibleHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }

    /// <summary>
    /// This action and GetLastError both take a GetSingleQuery but use different handlers. The
    /// {ResponseId} route value binds into a property of that name when the query type has one.
    /// </summary>
    [HttpGet("cell/{ResponseId}/")]
    [ProducesResponseType(200, Type = typeof(CellGrid))]
    public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
    {
        var queryResult = await _cellGridSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
}
