/*
 * Serves upper plunger master data under api/masterdata/upperplungers, with two GET actions
 * feeding query handlers. The PUT, POST and DELETE actions pass JSON-bodied commands to separate
 * command handlers. Each action awaits its handler and hands the outcome to the inherited
 * ToActionResult, so status codes and the response shape come from that shared method. No state is
 * kept besides the injected handlers.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using ChangeUpperPlunger = SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands.ChangeUpperPlunger;

namespace SollaRix.Server.Controllers.MaterialContext
{
    [ProducesAttribute("application/json")]
    [Route("api/masterdata/[controller]")]
    public class UpperPlungersController : ControllerBase
    {
        private readonly IHandleCommand<CreateUpperPlunger> _createHandler;
        private readonly IHandleCommand<ChangeUpperPlunger> _changeHandler;
        private readonly IHandleCommand<DeleteUpperPlunger> _deleteHandler;
        /// <summary>
        /// Although the field is named for fetching all, it takes a GetFilteredQuery, so the page
        /// it returns depends on whatever filter values were bound from the request.
        /// </summary>
        private readonly IHandlePagedQuery<GetFilteredQuery, UpperPlunger> _getAllQueryHandler;
        private readonly IHandleSingleQuery<GetSingleQuery, UpperPlunger> _getSingleQueryHandler;

        /// <summary>
        /// The parameter order differs from the field order. The container resolves parameters by
        /// type, so the order matters only to code that calls this constructor directly.
        /// </summary>
        public UpperPlungersController(
          IHandleCommand<CreateUpperPlunger> createHandler,
          IHandleCommand<ChangeUpperPlunger> changeHandler,
          IHandleCommand<DeleteUpperPlunger> deleteHandler,
          IHandleSingleQuery<GetSingleQuery, UpperPlunger> getSingleQueryHandler,
          IHandlePagedQuery<GetFilteredQuery, UpperPlunger> getAllQueryHandler
        )
        {
            _createHandler = createHandler;
            _changeHandler = changeHandler;
            _deleteHandler = deleteHandler;
            _getSingleQueryHandler = getSingleQueryHandler;
            _getAllQueryHandler = getAllQueryHandler;
        }

        /// <summary>
        /// A bare GET binds GetFilteredQuery from the query string and returns a PagedQueryResponse
        /// of UpperPlunger.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<UpperPlunger>))]
        public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
        {
            var response = await _getAllQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        /// <summary>
        /// A GET with one extra segment binds it to GetSingleQuery's ResponseId. This is the same
        /// query type the test cell controller uses; only the handler's result type differs.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(UpperPlunger))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _getSingleQueryHandler.HandleAsync(query, token).ConfigureAwait(false);
            return ToActionResult(response);
        }

        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateUpperPlunger command)
        {
            var commandResponse = await _createHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }

        /// <summary>
        /// Changes use POST to the aggregate's path while creation uses PUT on the base route. The
        /// ChangeUpperPlunger parameter is the alias declared above the namespace, and the command
        /// comes from the JSON body.
        /// </summary>
        [HttpPost("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Post([FromBody] ChangeUpperPlunger command)
        {
            var commandResponse = await _changeHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }

        /// <summary>
        /// This route template is the same as the change endpoint's, so only the HTTP verb
        /// separates updating from deleting; the DeleteUpperPlunger command is likewise read from
        /// the body.
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Delete([FromBody] DeleteUpperPlunger command)
        {
            var commandResponse = await _deleteHandler.HandleAsync(command).ConfigureAwait(false);
            return ToActionResult(commandResponse);
        }
    }
}
