/*
 * Serves read-only lookups of reusable test cells under api/ReusableTestCells, each through its
 * own paged query handler: a filtered list, the cells for one experiment's cell group, and the
 * cells compatible with a hash. Each action binds its query object from route values and the query
 * string, and forwards the request-abort token.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;

namespace SollaRix.Server.Controllers.ExperimentContext;

[Produces("application/json")]
[Route("api/[controller]")]
public class ReusableTestCellsController : ControllerBase
{
    /// <summary>
    /// Serves GetReusableTestCellsForCellGroup, whose route supplies ExperimentId and CellGroupId.
    /// </summary>
    private readonly IHandlePagedQuery<GetReusableTestCellsForCellGroupQuery, ReusableTestCell> _getReusableTestCellsByIds;
    private readonly IHandlePagedQuery<GetFilteredReusableTestCellsQuery, ReusableTestCell> _getFilteredReusableCells;
    private readonly IHandlePagedQuery<GetCompatibleTestCellsQuery, ReusableTestCell> _getCompatibleTestCells;

    public ReusableTestCellsController(
        IHandlePagedQuery<GetReusableTestCellsForCellGroupQuery, ReusableTestCell> getReusableTestCellsByIds,
        IHandlePagedQuery<GetFilteredReusableTestCellsQuery, ReusableTestCell> getFilteredReusableCells, 
        IHandlePagedQuery<GetCompatibleTestCellsQuery, ReusableTestCell> getCompatibleTestCells)
    {
        _getReusableTestCellsByIds = getReusableTestCellsByIds;
        _getFilteredReusableCells = getFilteredReusableCells;
        _getCompatibleTestCells = getCompatibleTestCells;
    }
    
    /// <summary>
    /// With no template this action matches the bare GET api/ReusableTestCells, so its filters can
    /// come only from the query string.
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ReusableTestCell>))]
    public async Task<IActionResult> GetAllReusableTestCells(GetFilteredReusableTestCellsQuery query, CancellationToken token)
    {
        var queryResult = await _getFilteredReusableCells.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
    
    [HttpGet("experiment/{ExperimentId}/cellgroup/{CellGroupId}/")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ReusableTestCell>))]
    public async Task<IActionResult> GetReusableTestCellsForCellGroup(GetReusableTestCellsForCellGroupQuery query, CancellationToken token)
    {
        var queryResult = await _getReusableTestCellsByIds.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
    
    /// <summary>
    /// The routes differ in segment count. GET api/ReusableTestCells/abc has one segment and
    /// reaches this action with Hash bound to abc. GET
    /// api/ReusableTestCells/experiment/1/cellgroup/2 has four segments and reaches the cell-group
    /// action.
    /// </summary>
    [HttpGet("{Hash}")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ReusableTestCell>))]
    public async Task<IActionResult> GetCompatibleTestCells(GetCompatibleTestCellsQuery query, CancellationToken token)
    {
        var queryResult = await _getCompatibleTestCells.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
}
