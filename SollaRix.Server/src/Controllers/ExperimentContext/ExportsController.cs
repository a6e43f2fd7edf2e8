/*
 * Exposes HTTP endpoints under api/Exports for stream export definitions and for export
 * executions. Definitions can be created, renamed, deleted, listed, given a new destination
 * template and have auto export switched on or off; executions can be started, stopped and listed.
 * Every action passes its bound command or query to its own injected handler and returns
 * ToActionResult of the outcome, with no checks or state of its own. Commands are handled without
 * a cancellation token, while the two list queries receive the request's token. Both list handlers
 * take GetFilteredQuery and differ only in result type: the Definition route lists definitions,
 * and the root route lists executions.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.ExperimentContext;

[Produces("application/json")]
[Route("api/[controller]")]
public class ExportsController : ControllerBase
{
    /// <summary>
    /// There is one handler per endpoint, ten in all, each supplied by dependency injection, and no
    /// handler is shared between actions.
    /// </summary>
    private readonly IHandleCommand<ActivateAutoExportStream> _activateAutoExportHandler;
    private readonly IHandleCommand<ChangeExportDestinationTemplate> _changeTemplateExportHandler;
    private readonly IHandleCommand<CreateStreamExportDefinition> _createExportHandler;
    private readonly IHandleCommand<DeactivateAutoExportStream> _deactivateAutoExportHandler;
    /// <summary>
    /// Handles RequestStopExport, the command behind the stopExport
    /// route.
    /// </summary>
    private readonly IHandleCommand<RequestStopExport> _requestStopExportHandler;
    private readonly IHandleCommand<DeleteStreamExportDefinition> _deleteExportHandler;
    /// <summary>
    /// Shares GetFilteredQuery with the definitions handler below; only the result type
    /// ExportExecution tells them apart. This one backs the root GET.
    /// </summary>
    private readonly IHandlePagedQuery<GetFilteredQuery, ExportExecution> _getFilteredHandler;
    /// <summary>
    /// Returns export definitions, not measurements.
    /// </summary>
    private readonly IHandlePagedQuery<GetFilteredQuery, StreamExportDefinition> _getFilteredDefinitionsHandler;
    private readonly IHandleCommand<RenameStreamExportDefinition> _renameExportHandler;
    private readonly IHandleCommand<RequestStartExport> _requestStartExportHandler;

    /// <summary>
    /// Only stores the injected handlers. The parameter order differs from the field order, which
    /// has no effect since each field is assigned by name.
    /// </summary>
    public ExportsController(
        IHandleCommand<CreateStreamExportDefinition> createExportHandler,
        IHandleCommand<ChangeExportDestinationTemplate> changeTemplateExportHandler,
        IHandleCommand<ActivateAutoExportStream> activateAutoExportHandler,
        IHandleCommand<DeactivateAutoExportStream> deactivateAutoExportHandler,
        IHandleCommand<DeleteStreamExportDefinition> deleteExportHandler,
        IHandleCommand<RenameStreamExportDefinition> renameExportHandler,
        IHandlePagedQuery<GetFilteredQuery, StreamExportDefinition> getFilteredDefinitionsHandler,
        IHandleCommand<RequestStartExport> requestStartExportHandler,
        IHandleCommand<RequestStopExport> requestStopExportHandler,
        IHandlePagedQuery<GetFilteredQuery, ExportExecution> getFilteredHandler)
    {
        _createExportHandler = createExportHandler;
        _changeTemplateExportHandler = changeTemplateExportHandler;
        _activateAutoExportHandler = activateAutoExportHandler;
        _deactivateAutoExportHandler = deactivateAutoExportHandler;
        _deleteExportHandler = deleteExportHandler;
        _renameExportHandler = renameExportHandler;
        _getFilteredDefinitionsHandler = getFilteredDefinitionsHandler;
        _requestStartExportHandler = requestStartExportHandler;
        _requestStopExportHandler = requestStopExportHandler;
        _getFilteredHandler = getFilteredHandler;
    }

    /// <summary>
    /// Without [FromBody], and with no [ApiController] on the class, this command binds from form
    /// fields, route values and the query string, not from a JSON body. The Definition actions down
    /// to deactivateAutoExport bind the same way.
    /// </summary>
    [HttpPut("Definition/")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put(CreateStreamExportDefinition command)
    {
        var commandResult = await _createExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    /// <summary>
    /// The AggregateId route value binds to a command property of that name, if there is one, since
    /// route values take part in binding for these non-body parameters.
    /// </summary>
    [HttpPost("Definition/{AggregateId}/template")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post(ChangeExportDestinationTemplate command)
    {
        var commandResult = await _changeTemplateExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    /// <summary>
    /// Activation and deactivation are separate commands and routes rather than one flag, each with
    /// its own handler.
    /// </summary>
    [HttpPost("Definition/{AggregateId}/activateAutoExport")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post(ActivateAutoExportStream command)
    {
        var commandResult = await _activateAutoExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    [HttpPost("Definition/{AggregateId}/deactivateAutoExport")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post(DeactivateAutoExportStream command)
    {
        var commandResult = await _deactivateAutoExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    /// <summary>
    /// [FromBody] on a DELETE means the client must send the command as a JSON body, and the
    /// AggregateId route segment is not bound into it.
    /// </summary>
    [HttpDelete("Definition/{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Delete([FromBody] DeleteStreamExportDefinition command)
    {
        var commandResult = await _deleteExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    /// <summary>
    /// Unlike the other Definition POSTs, rename reads its command from the JSON body.
    /// </summary>
    [HttpPost("Definition/{AggregateId}/rename")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] RenameStreamExportDefinition command)
    {
        var commandResult = await _renameExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }


    /// <summary>
    /// Named GetExports because Get at the end of the class already takes (GetFilteredQuery,
    /// CancellationToken), and C# cannot overload two methods with the same parameter types.
    /// </summary>
    [HttpGet("Definition")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<StreamExportDefinition>))]
    public async Task<IActionResult> GetExports(GetFilteredQuery query, CancellationToken token)
    {
        var response = await _getFilteredDefinitionsHandler.HandleAsync(query, token).ConfigureAwait(false);

        return this.ToActionResult(response);
    }

    [HttpPost("{AggregateId}/startExport")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] RequestStartExport command)
    {
        var commandResult = await _requestStartExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    [HttpPost("{AggregateId}/stopExport")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] RequestStopExport command)
    {
        var commandResult = await _requestStopExportHandler.HandleAsync(command).ConfigureAwait(false);

        return ToActionResult(commandResult);
    }

    /// <summary>
    /// The empty route makes this GET api/Exports itself. The query binds from the query string,
    /// and the paged shape comes from the handler's PagedQueryResponse.
    /// </summary>
    [HttpGet("")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ExportExecution>))]
    public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
    {
        var response = await _getFilteredHandler.HandleAsync(query, token).ConfigureAwait(false);

        return this.ToActionResult(response);
    }
}
