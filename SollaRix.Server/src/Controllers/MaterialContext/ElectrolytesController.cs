/*
 * Provides electrolyte master data at api/masterdata/Electrolytes with the same layout as the
 * electrode endpoints. Paged and single reads go to query handlers, while PUT, POST and DELETE
 * hand create, change and delete commands to their own command handlers. Each action is a thin
 * pass-through: the injected handler decides the outcome and ToActionResult shapes the response.
 * The command actions pass no CancellationToken to their handlers.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers.MaterialContext
{
    [Produces("application/json")]
    [Route("api/masterdata/[controller]")]
    public class ElectrolytesController : ControllerBase
    {
        private readonly IHandleCommand<CreateElectrolyte> _createHandler;
        private readonly IHandleCommand<ChangeElectrolyte> _changeHandler;
        private readonly IHandleCommand<DeleteElectrolyte> _deleteHandler;
        private readonly IHandlePagedQuery<GetFilteredQuery, Electrolyte> _gateAllQueryHandler;
        private readonly IHandleSingleQuery<GetSingleQuery, Electrolyte> _getSingleQueryHandler;

        public ElectrolytesController(IHandleCommand<CreateElectrolyte> createHandler, IHandleCommand<ChangeElectrolyte> changeHandler, IHandleCommand<DeleteElectrolyte> deleteHandler, IHandleSingleQuery<GetSingleQuery, Electrolyte> getSingleQueryHandler, IHandlePagedQuery<GetFilteredQuery, Electrolyte> gateAllQueryHandler)
        {
            _createHandler = createHandler;
            _changeHandler = changeHandler;
            _deleteHandler = deleteHandler;
            _getSingleQueryHandler = getSingleQueryHandler;
            _gateAllQueryHandler = gateAllQueryHandler;
        }

        /// <summary>
        /// This is the collection GET. Filter and page settings arrive through model binding of
        /// GetFilteredQuery, and the handler returns a PagedQueryResponse&lt;Electrolyte&gt;.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<Electrolyte>))]
        public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
        {
            var response = await _gateAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// Handles a single-item GET such as api/masterdata/Electrolytes/3, where the ResponseId
        /// route value feeds the GetSingleQuery property of that name.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(Electrolyte))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// PUT without an id creates an electrolyte from the CreateElectrolyte body, and the
        /// CommandResult comes straight from the create handler.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateElectrolyte command)
        {
            var result = await _createHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(result);
        }



        /// <summary>
        /// The route needs an AggregateId segment to match, yet ChangeElectrolyte is read from the
        /// body only, so any id the handler uses must come from the JSON.
        /// </summary>
        [HttpPost("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeElectrolyte command)
        {
            var result = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(result);
        }

        /// <summary>
        /// DELETE carries its DeleteElectrolyte command in the request body rather than in the URL
        /// segment.
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteElectrolyte command)
        {
            var result = await _deleteHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(result);
        }
    }
}
