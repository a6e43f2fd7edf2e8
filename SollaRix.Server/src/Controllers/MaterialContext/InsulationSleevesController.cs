/*
 * Serves insulation sleeve master data over HTTP under api/masterdata/InsulationSleeves. Each
 * action forwards its bound request object to one injected handler, awaits it, and passes the
 * outcome to the ToActionResult extension, so validation, storage and status codes are decided
 * elsewhere. The two reads get the request's cancellation token. The three writes get none, so a
 * dropped connection does not stop them.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.MaterialContext;

[Produces("application/json")]
[Route("api/masterdata/[controller]")]
public class InsulationSleevesController : ControllerBase
{
    /// <summary>
    /// The controller keeps no state beyond these injected handler references.
    /// </summary>
    private readonly IHandleCommand<ChangeInsulationSleeve> _changeHandler;

    private readonly IHandleCommand<CreateInsulationSleeve> _createHandler;

    private readonly IHandleCommand<DeleteInsulationSleeve> _deleteHandler;

    private readonly IHandlePagedQuery<GetFilteredQuery, InsulationSleeve> _gateAllQueryHandler;

    private readonly IHandleSingleQuery<GetSingleQuery, InsulationSleeve> _getSingleQueryHandler;

    public InsulationSleevesController(
        IHandleCommand<CreateInsulationSleeve> createHandler,
        IHandleCommand<ChangeInsulationSleeve> changeHandler,
        IHandleCommand<DeleteInsulationSleeve> deleteHandler,
        IHandleSingleQuery<GetSingleQuery, InsulationSleeve> getSingleQueryHandler,
        IHandlePagedQuery<GetFilteredQuery, InsulationSleeve> gateAllQueryHandler
    )
    {
        _createHandler = createHandler;
        _changeHandler = changeHandler;
        _deleteHandler = deleteHandler;
        _getSingleQueryHandler = getSingleQueryHandler;
        _gateAllQueryHandler = gateAllQueryHandler;
    }

    /// <summary>
    /// GetFilteredQuery has no binding attribute, so default model binding fills it from route,
    /// query-string or form values; the response is paged rather than a full list.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<InsulationSleeve>))]
    public async Task<IActionResult> Get(
        GetFilteredQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _gateAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// The {ResponseId} route value is available to model binding when it fills GetSingleQuery.
    /// </summary>
    [HttpGet("{ResponseId}")]
    [ProducesResponseType(200, Type = typeof(InsulationSleeve))]
    public async Task<IActionResult> Get(
        GetSingleQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// PUT on the collection route creates the sleeve, and the whole command comes from the JSON
    /// body.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] CreateInsulationSleeve command)
    {
        var result = await _createHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// With [FromBody], the {AggregateId} segment only has to match the URL and is not copied into
    /// the command, so the handler sees the id sent in the body.
    /// </summary>
    [HttpPost("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] ChangeInsulationSleeve command)
    {
        var result = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// The command is read from the request body, which a DELETE has to send for binding to fill
    /// it.
    /// </summary>
    [HttpDelete("{AggregateId}/")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Delete([FromBody] DeleteInsulationSleeve command)
    {
        var result = await _deleteHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
}
