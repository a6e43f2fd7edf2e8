/*
 * Exposes read-only GET endpoints for cell builds under api/masterdata/CellBuild, each passing the
 * model-bound query object and the request's CancellationToken to one injected handler and
 * returning ToActionResult of its response. It serves a paged filtered list, a single item and
 * that item's history, and it holds no state beyond the three handler references set in the
 * constructor.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellBuilds;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers.MaterialContext
{
    [Produces("application/json")]
    [Route("api/masterdata/[controller]")]
    public class CellBuildController : ControllerBase
    {
        private readonly IHandleSingleQuery<GetSingleQuery, CellBuild> _singleQuery;
        private readonly IHandlePagedQuery<GetFilteredCellBuildQuery, CellBuild> _pagedQuery;
        private readonly IHandleSingleQuery<GetSingleQuery, CellBuildHistory> _historySingleQuery;

        public CellBuildController(IHandleSingleQuery<GetSingleQuery, CellBuild> singleQuery, IHandlePagedQuery<GetFilteredCellBuildQuery, CellBuild> pagedQuery, IHandleSingleQuery<GetSingleQuery, CellBuildHistory> historySingleQuery)
        {
            _singleQuery = singleQuery;
            _pagedQuery = pagedQuery;
            _historySingleQuery = historySingleQuery;
        }

        

        /// <summary>
        /// Matches GET api/masterdata/CellBuild with no id segment, so it cannot collide with the
        /// single-item overload below; model binding fills GetFilteredCellBuildQuery with the
        /// filter and paging values from the request.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<CellBuild>))]
        public async Task<IActionResult> Get(GetFilteredCellBuildQuery query, CancellationToken token)
        {
            var response = await _pagedQuery.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }


        /// <summary>
        /// The segment becomes the route value ResponseId, which model binding matches by name
        /// against GetSingleQuery's properties, as in GET api/masterdata/CellBuild/42.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(CellBuild))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _singleQuery.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// Uses the same GetSingleQuery shape as the single-item route but goes to the history
        /// handler, so GET api/masterdata/CellBuild/42/history yields a CellBuildHistory rather
        /// than a CellBuild.
        /// </summary>
        [HttpGet("{ResponseId}/history")]
        [ProducesResponseType(200, Type = typeof(CellBuildHistory))]
        public async Task<IActionResult> GetHistory(GetSingleQuery query, CancellationToken token)
        {
            var response = await _historySingleQuery
                .HandleAsync(query, token)
                .ConfigureAwait(false);
            return ToActionResult(response);
        }
    }
}
