/*
 * Exposes one read-only GET endpoint that lists the available test cells for a cell group within
 * an experiment. ASP.NET Core binds the experiment and cell group ids from the path into a
 * GetAvailableTestCellsByIdsQuery. The injected paged query handler runs that query, and the
 * inherited ToActionResult turns the paged response into the HTTP result.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AvailableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.ExperimentContext
{
    [ProducesAttribute("application/json")]
    [Route("api/[controller]")]
    public class AvailableTestCellsController : ControllerBase
    {
        private readonly IHandlePagedQuery<GetAvailableTestCellsByIdsQuery, AvailableTestCell> _getAvailableTestCellsByIds;

        public AvailableTestCellsController(
        IHandlePagedQuery<GetAvailableTestCellsByIdsQuery, AvailableTestCell> getAvailableTestCellsByIds)
        {
            _getAvailableTestCellsByIds = getAvailableTestCellsByIds;
        }

        /// <summary>
        /// The ExperimentId and CellGroupId route tokens bind by name to the query object's
        /// matching properties, and the cancellation token is handed on to the handler.
        /// </summary>
        [HttpGet("experiment/{ExperimentId}/cellgroup/{CellGroupId}/")]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<AvailableTestCell>))]
        public async Task<IActionResult> GetAvailableTestCellsById(GetAvailableTestCellsByIdsQuery query,
          CancellationToken token)
        {
            var response = await _getAvailableTestCellsByIds.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }
    }
}
