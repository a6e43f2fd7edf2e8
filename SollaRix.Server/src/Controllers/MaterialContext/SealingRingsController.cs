/*
 * Exposes sealing ring master data over HTTP at api/masterdata/SealingRings. The two reads return
 * a paged list or a single ring, and the three commands create, change or delete one. Each action
 * delegates to the injected handler for its message type and maps the awaited result through
 * ToActionResult. Queries honour request cancellation, while commands run without a token.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.MaterialContext;

[Produces("application/json")]
[Route("api/masterdata/[controller]")]
public class SealingRingsController : ControllerBase
{
    /// <summary>
    /// Handlers are supplied by dependency injection and are never reassigned after construction.
    /// </summary>
    private readonly IHandleCommand<ChangeSealingRing> _changeHandler;

    private readonly IHandleCommand<CreateSealingRing> _createHandler;

    private readonly IHandleCommand<DeleteSealingRing> _deleteHandler;

    private readonly IHandlePagedQuery<GetFilteredQuery, SealingRing> _gateAllQueryHandler;

    private readonly IHandleSingleQuery<GetSingleQuery, SealingRing> _getSingleQueryHandler;

    public SealingRingsController(
        IHandleCommand<CreateSealingRing> createHandler,
        IHandleCommand<ChangeSealingRing> changeHandler,
        IHandleCommand<DeleteSealingRing> deleteHandler,
        IHandleSingleQuery<GetSingleQuery, SealingRing> getSingleQueryHandler,
        IHandlePagedQuery<GetFilteredQuery, SealingRing> gateAllQueryHandler
    )
    {
        _createHandler = createHandler;
        _changeHandler = changeHandler;
        _deleteHandler = deleteHandler;
        _getSingleQueryHandler = getSingleQueryHandler;
        _gateAllQueryHandler = gateAllQueryHandler;
    }

    /// <summary>
    /// No binding attribute is given, so GetFilteredQuery is bound from route, query or form
    /// values, and the token follows request abortion.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<SealingRing>))]
    public async Task<IActionResult> Get(
        GetFilteredQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _gateAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// Model binding can take {ResponseId} from the route when it fills GetSingleQuery.
    /// </summary>
    [HttpGet("{ResponseId}")]
    [ProducesResponseType(200, Type = typeof(SealingRing))]
    public async Task<IActionResult> Get(
        GetSingleQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// Creation is a PUT on the collection URL, with the command read entirely from the JSON body.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] CreateSealingRing command)
    {
        var result = await _createHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// The {AggregateId} in the URL is not copied into the [FromBody] command, so the change
    /// applies to whatever id the body names.
    /// </summary>
    [HttpPost("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] ChangeSealingRing command)
    {
        var result = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// Deletion binds its command from the body, so a DELETE without a JSON payload gives the
    /// handler nothing from the route.
    /// </summary>
    [HttpDelete("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Delete([FromBody] DeleteSealingRing command)
    {
        var result = await _deleteHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
}
