/*
 * Serves electrode master data under api/masterdata/Electrodes. The two GET actions read through
 * query handlers, and PUT, POST and DELETE each wrap a command handler for create, change and
 * delete. Every action passes the bound request object to one injected handler and returns
 * ToActionResult of its result, so the outcome is decided by those handlers. Only the query
 * actions pass the request's CancellationToken on.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers.MaterialContext
{
    [Produces("application/json")]
    [Route("api/masterdata/[controller]")]
    public class ElectrodesController : ControllerBase
    {
        private readonly IHandleCommand<CreateElectrode> _createHandler;
        private readonly IHandleCommand<ChangeElectrode> _changeHandler;
        private readonly IHandleCommand<DeleteElectrode> _deleteHandler;
        private readonly IHandlePagedQuery<GetFilteredQuery, Electrode> _gateAllQueryHandler;
        private readonly IHandleSingleQuery<GetSingleQuery, Electrode> _getSingleQueryHandler;

        public ElectrodesController(IHandleCommand<CreateElectrode> createHandler, IHandleCommand<ChangeElectrode> changeHandler, IHandleCommand<DeleteElectrode> deleteHandler, IHandleSingleQuery<GetSingleQuery, Electrode> getSingleQueryHandler, IHandlePagedQuery<GetFilteredQuery, Electrode> gateAllQueryHandler)
        {
            _createHandler = createHandler;
            _changeHandler = changeHandler;
            _deleteHandler = deleteHandler;
            _getSingleQueryHandler = getSingleQueryHandler;
            _gateAllQueryHandler = gateAllQueryHandler;
        }

        /// <summary>
        /// A plain GET on the collection route returns the PagedQueryResponse that
        /// _gateAllQueryHandler builds from the filter values bound into GetFilteredQuery.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<Electrode>))]
        public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
        {
            var response = await _gateAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// ResponseId is a route value that model binding matches by name to a GetSingleQuery
        /// property, as in GET api/masterdata/Electrodes/7.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(Electrode))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// Creation uses PUT on the collection route without an id, and the whole CreateElectrode
        /// command is read from the JSON body.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateElectrode command)
        {
            var result = await _createHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(result);
        }



        /// <summary>
        /// The AggregateId segment must be present for the route to match, but [FromBody] makes the
        /// body the only source for ChangeElectrode, so the target id has to be inside the JSON as
        /// well.
        /// </summary>
        [HttpPost("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeElectrode command)
        {
            var result = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// Clients must send DeleteElectrode as a JSON body on the DELETE request, because the URL
        /// segment is not bound into the command.
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteElectrode command)
        {
            var result = await _deleteHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(result);
        }
    }
}
