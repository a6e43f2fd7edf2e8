/*
 * Serves HTTP endpoints for an experiment cell grid: a GET that passes a route-bound query to a
 * single-query handler, and a POST that passes a settings-change command to a command handler.
 * Both handlers arrive through the constructor and are held read-only, and each action turns its
 * handler's result into the response via ToActionResult.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;


namespace SollaRix.Server.Controllers.ExperimentContext
{
    /// <summary>
    /// The [controller] token resolves to ExperimentCellGrid, so both routes start with
    /// api/ExperimentCellGrid.
    /// </summary>
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class ExperimentCellGridController: ControllerBase
    {
        private readonly IHandleSingleQuery<GetSingleQuery, ExperimentCellGrid> _experimentCellGridSingleQuery;
        private readonly IHandleCommand<ChangeExperimentCellGridSettings> _changeCellGridHandler;
        public ExperimentCellGridController(IHandleSingleQuery<GetSingleQuery, ExperimentCellGrid> experimentCellGridSingleQuery,
            IHandleCommand<ChangeExperimentCellGridSettings> changeCellGridHandler)
        {
            _experimentCellGridSingleQuery = experimentCellGridSingleQuery;
            _changeCellGridHandler = changeCellGridHandler;
        }

        /// <summary>
        /// Model binding builds the query object and can fill its members from the ResponseId route
        /// segment.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(ExperimentCellGrid))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            // The request's cancellation token is forwarded, so an aborted request can end the
            // lookup.
            var result = await _experimentCellGridSingleQuery.HandleAsync(query, token).ConfigureAwait(false);
            return this.ToActionResult(result);
        }
        /// <summary>
        /// The action's own code never reads the ExperimentId route segment; the command is built
        /// only from the JSON body.
        /// </summary>
        [HttpPost("{ExperimentId}/changeexperimentcellgridsettings")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeExperimentCellGridSettings command)
        {
            var result = await _changeCellGridHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(result);
        }

    }
}
