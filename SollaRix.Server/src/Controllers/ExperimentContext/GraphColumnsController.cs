/*
 * Exposes HTTP endpoints for graph columns and the graphs they hold, forwarding each request to
 * one injected handler and converting the result with ToActionResult. Reads bind a query object
 * from the route and query string. They go to a paged or a single-item GraphColumn query handler,
 * along with the request's cancellation token. Writes bind one command from the JSON body and go,
 * without a token, to the handler for that command type. Several of those command types come from
 * the ProcessManagers and Sagas namespaces rather than the GraphColumns aggregate namespace.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphtoGraphColumn;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DeleteGraphColumnWithGraphs;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.RemoveGraphFromGraphColumnSaga;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.ExperimentContext
{
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class GraphColumnsController : ControllerBase
    {
        private readonly IHandleCommand<CreateGraphColumn> _createGraphColumnHandler;
        private readonly IHandleCommand<DeleteGraphColumnWithGraph> _deleteGraphColumnHandler;
        private readonly IHandleCommand<AddGraphToGraphColumn> _addGraphToGraphColumnHandler;
        private readonly IHandleCommand<AddGraphToMeasurement> _addGraphToMeasurementHandler;
        /// <summary>
        /// Holds the handler for CreateAndLinkToGraphColumn, which only the createandlink action
        /// uses.
        /// </summary>
        private readonly IHandleCommand<CreateAndLinkToGraphColumn> _linkGraphToGraphColumnHandler;
        private readonly IHandleCommand<RemoveGraphFromGraphColumn> _removeGraphFromGraphColumnHandler;
        /// <summary>
        /// Increment and decrement are separate commands with separate handlers, each reached
        /// through its own POST route.
        /// </summary>
        private readonly IHandleCommand<IncrementGraphOrder> _incrementGraphHandler;
        private readonly IHandleCommand<DecrementGraphOrder> _decrementGraphHandler;
        private readonly IHandleSingleQuery<GetSingleQuery, GraphColumn> _singleQuery;
        private readonly IHandlePagedQuery<GetFilteredQuery, GraphColumn> _filteredQuery;

        public GraphColumnsController(IHandleCommand<CreateGraphColumn> createGraphColumnHandler,
                                      IHandleCommand<DeleteGraphColumnWithGraph> deleteGraphColumnHandler,
                                      IHandleCommand<AddGraphToGraphColumn> addGraphToGraphColumnHandler,
                                      IHandleCommand<AddGraphToMeasurement> addGraphToMeasurementHandler,
                                      IHandleCommand<CreateAndLinkToGraphColumn> linkGraphToGraphColumnHandler,
                                      IHandleCommand<RemoveGraphFromGraphColumn> removeGraphFromGraphColumnHandler,
                                      IHandleCommand<IncrementGraphOrder> incrementGraphHandler,
                                      IHandleCommand<DecrementGraphOrder> decrementGraphHandler,
                                      IHandleSingleQuery<GetSingleQuery, GraphColumn> singleQuery,
                                      IHandlePagedQuery<GetFilteredQuery, GraphColumn> filteredQuery)
        {
            _createGraphColumnHandler = createGraphColumnHandler;
            _deleteGraphColumnHandler = deleteGraphColumnHandler;
            _addGraphToGraphColumnHandler = addGraphToGraphColumnHandler;
            _addGraphToMeasurementHandler = addGraphToMeasurementHandler;
            _linkGraphToGraphColumnHandler = linkGraphToGraphColumnHandler;
            _removeGraphFromGraphColumnHandler = removeGraphFromGraphColumnHandler;
            _incrementGraphHandler = incrementGraphHandler;
            _decrementGraphHandler = decrementGraphHandler;
            _singleQuery = singleQuery;
            _filteredQuery = filteredQuery;
        }

        /// <summary>
        /// Serves GET on the bare route. The overload with {ResponseId} is picked when an id
        /// segment follows.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<GraphColumn>))]
        public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
        {
            // With no binding attribute, paging and filter values bind from the query string. The
            // token lets the handler stop early on disconnect.
            var response = await _filteredQuery.HandleAsync(query, token).ConfigureAwait(false);

            return this.ToActionResult(response);
        }

        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(GraphColumn))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _singleQuery.HandleAsync(query, token).ConfigureAwait(false);

            return this.ToActionResult(response);
        }

        /// <summary>
        /// PUT on the bare route creates a column from the JSON body alone.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateGraphColumn command)
        {
            // No cancellation token is passed to command handlers, so writes get no signal if the
            // client leaves.
            var response = await _createGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }
        /// <summary>
        /// Add an existing graph to a graph column.
        /// </summary>
        [HttpPut("{AggregateId}/graphs")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] AddGraphToGraphColumn command)
        {
            // The route's {AggregateId} only selects this action. Which column and which graph are
            // affected comes from the JSON body.
            var response = await _addGraphToGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        /// <summary>
        /// The literal createandlink segment keeps this route apart from the graphs route, so both
        /// PUT overloads can live under one aggregate id.
        /// </summary>
        [HttpPut("{AggregateId}/createandlink")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateAndLinkToGraphColumn command)
        {
            var response = await _linkGraphToGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        /// <summary>
        /// {AggregateId} and {GraphId} in the path choose this action. Only the ids inside the body
        /// reach the handler.
        /// </summary>
        [HttpPost("{AggregateId}/graphs/{GraphId}/increment")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] IncrementGraphOrder command)
        {
            var response = await _incrementGraphHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        [HttpPost("{AggregateId}/graphs/{GraphId}/decrement")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] DecrementGraphOrder command)
        {
            var response = await _decrementGraphHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }
        /// <summary>
        /// remove graph and delete graph
        /// </summary>
        [HttpDelete("{AggregateId}/graphs/{GraphId}/")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] RemoveGraphFromGraphColumn command)
        {
            // The command type comes from a Sagas namespace. The controller only awaits the
            // handler's task and returns its result.
            var response = await _removeGraphFromGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        /// <summary>
        /// remove graphcolumn and delete graphcolumn with graphs
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteGraphColumnWithGraph command)
        {
            // Uses the same verb as the graph removal above but is told apart by route. A lone
            // {AggregateId} reaches this action, while a further graphs/{GraphId} segment reaches
            // the other.
            var response = await _deleteGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }
        /// <summary>
        /// Add a new graph to a graph column
        /// </summary>
        [HttpPost("{AggregateId}/graphs/{GraphId}/add")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] AddGraphToMeasurement command)
        {
            // Although it sits under graph columns, this action dispatches AddGraphToMeasurement.
            // Its POST .../add route keeps it apart from the PUT .../graphs action that adds an
            // existing graph.
            var response = await _addGraphToMeasurementHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }
    }
}
