/*
 * Exposes graphs over HTTP under api/Graphs. A GET passes a filtered query to a paged query
 * handler. The create, delete, apply-settings and layout-change commands all go through one
 * IDynamicHandler. Each command action gives that dispatcher both the controller instance and the
 * command read from the body, and names the command type explicitly as the generic argument. The
 * controller keeps no state beyond its two injected dependencies.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;

namespace SollaRix.Server.Controllers.ExperimentContext;

[Produces("application/json")]
[Route("api/[controller]")]
public class GraphsController : ControllerBase
{
    private readonly IHandlePagedQuery<GetFilteredQuery, Graph> _filteredQuery;
    /// <summary>
    /// One dispatcher serves every command action here, so a new command action needs no new field
    /// or constructor parameter.
    /// </summary>
    private readonly IDynamicHandler _dynamicHandler;

    public GraphsController(IHandlePagedQuery<GetFilteredQuery, Graph> filteredQuery, IDynamicHandler dynamicHandler)
    {
        _filteredQuery = filteredQuery;
        _dynamicHandler = dynamicHandler;
    }
        
    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<Graph>))]
    public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
    {
        var queryResult = await _filteredQuery.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
    
    [HttpPut]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] CreateGraph command)
    {
        var commandResult = await _dynamicHandler.HandleAsync<CreateGraph>(this, command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }

    /// <summary>
    /// DELETE carries its command in the request body. The {AggregateId} segment is matched but not
    /// bound into the command.
    /// </summary>
    [HttpDelete("{AggregateId}")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Delete([FromBody] DeleteGraph command)
    {
        var commandResult = await _dynamicHandler.HandleAsync<DeleteGraph>(this, command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }

    /// <summary>
    /// The two Post overloads share a verb and differ only by template. POST
    /// api/Graphs/7/applysettings reaches this one, and POST api/Graphs/7/changegraphlayout reaches
    /// the next.
    /// </summary>
    [HttpPost("{AggregateId}/applysettings")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] ApplyGraphSettings command)
    {
        var commandResult = await _dynamicHandler.HandleAsync<ApplyGraphSettings>(this, command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }

    [HttpPost("{AggregateId}/changegraphlayout")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Post([FromBody] ChangeGraphLayout command)
    {
        var commandResult = await _dynamicHandler.HandleAsync<ChangeGraphLayout>(this, command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }
}
