/*
 * Exposes lower plunger master data over HTTP at api/masterdata/LowerPlungers, with a paged list,
 * a single read, and create, change and delete. Every action is a thin pass-through: it hands the
 * bound query or command to its handler, awaits it and turns the result into the response with
 * ToActionResult. Only the reads forward the cancellation token, which MVC binds to the request
 * being aborted.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.MaterialContext;

[Produces("application/json")]
[Route("api/masterdata/[controller]")]
public class LowerPlungersController : ControllerBase
{
    /// <summary>
    /// All five handlers come from dependency injection, one per command or query type, and they
    /// are only read after construction.
    /// </summary>
    private readonly IHandleCommand<ChangeLowerPlunger> _changeHandler;

    private readonly IHandleCommand<CreateLowerPlunger> _createHandler;

    private readonly IHandleCommand<DeleteLowerPlunger> _deleteHandler;

    private readonly IHandlePagedQuery<GetFilteredQuery, LowerPlunger> _gateAllQueryHandler;

    private readonly IHandleSingleQuery<GetSingleQuery, LowerPlunger> _getSingleQueryHandler;

    public LowerPlungersController(
        IHandleCommand<CreateLowerPlunger> createHandler,
        IHandleCommand<ChangeLowerPlunger> changeHandler,
        IHandleCommand<DeleteLowerPlunger> deleteHandler,
        IHandleSingleQuery<GetSingleQuery, LowerPlunger> getSingleQueryHandler,
        IHandlePagedQuery<GetFilteredQuery, LowerPlunger> gateAllQueryHandler
    )
    {
        _createHandler = createHandler;
        _changeHandler = changeHandler;
        _deleteHandler = deleteHandler;
        _getSingleQueryHandler = getSingleQueryHandler;
        _gateAllQueryHandler = gateAllQueryHandler;
    }

    /// <summary>
    /// The filter object is bound from request values by default model binding because no source
    /// attribute is given.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<LowerPlunger>))]
    public async Task<IActionResult> Get(
        GetFilteredQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _gateAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// GetSingleQuery can pick up the {ResponseId} route value during model binding.
    /// </summary>
    [HttpGet("{ResponseId}")]
    [ProducesResponseType(200, Type = typeof(LowerPlunger))]
    public async Task<IActionResult> Get(
        GetSingleQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// Creation uses PUT without an id in the route, so anything identifying the new plunger
    /// travels in the body.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] CreateLowerPlunger command)
    {
        var result = await _createHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// The route's {AggregateId} is not bound into a [FromBody] command; the id the handler
    /// receives is the one in the JSON.
    /// </summary>
    [HttpPost("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] ChangeLowerPlunger command)
    {
        var result = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// The delete command also comes from the body, so callers must send a JSON payload with the
    /// DELETE.
    /// </summary>
    [HttpDelete("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Delete([FromBody] DeleteLowerPlunger command)
    {
        var result = await _deleteHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
}
