/*
 * Exposes material types over HTTP at api/masterdata/MaterialType with list, single read, create
 * and change actions, and no delete. Each action passes its bound input to one injected handler
 * and converts the awaited result with ToActionResult.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.MaterialContext;

[Produces("application/json")]
[Route("api/masterdata/[controller]")]
public class MaterialTypeController : ControllerBase
{
    /// <summary>
    /// Only four handlers are injected because this resource has no delete command.
    /// </summary>
    private readonly IHandleCommand<ChangeMaterialType> _changeHandler;

    private readonly IHandleCommand<CreateMaterialType> _createHandler;

    private readonly IHandlePagedQuery<GetFilteredQuery, MaterialType> _getAllQueryHandler;

    private readonly IHandleSingleQuery<GetSingleQuery, MaterialType> _getSingleQueryHandler;

    public MaterialTypeController(
        IHandleCommand<CreateMaterialType> createHandler,
        IHandleCommand<ChangeMaterialType> changeHandler,
        IHandlePagedQuery<GetFilteredQuery, MaterialType> getAllQueryHandler,
        IHandleSingleQuery<GetSingleQuery, MaterialType> getSingleQueryHandler
    )
    {
        _createHandler = createHandler;
        _changeHandler = changeHandler;
        _getAllQueryHandler = getAllQueryHandler;
        _getSingleQueryHandler = getSingleQueryHandler;
    }

    /// <summary>
    /// The paged query is filled by default model binding, and the token lets the handler stop if
    /// the client aborts.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<MaterialType>))]
    public async Task<IActionResult> Get(
        GetFilteredQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _getAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// The {ResponseId} segment is a route value that binding can use for GetSingleQuery.
    /// </summary>
    [HttpGet("{ResponseId}")]
    [ProducesResponseType(200, Type = typeof(MaterialType))]
    public async Task<IActionResult> Get(
        GetSingleQuery query,
        CancellationToken token
    )
    {
        var aggregate = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(aggregate);
    }

    /// <summary>
    /// PUT creates the type from the JSON body, and its handler is called without a cancellation
    /// token.
    /// </summary>
    [HttpPut]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] CreateMaterialType command)
    {
        var result = await _createHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }

    /// <summary>
    /// The {AggregateId} segment is not merged into the [FromBody] command; only the body's values
    /// reach the change handler.
    /// </summary>
    [HttpPost("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] ChangeMaterialType command)
    {
        var result = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
        return this.ToActionResult(result);
    }
}
