/*
 * Exposes HTTP endpoints for field lists and the fields in them by handing each request to one
 * injected handler and turning the handler's result into a response with ToActionResult. The two
 * GET actions bind a query object from the route and query string. They pass it, with the
 * request's cancellation token, to either a paged or a single-item query handler. Every PUT, POST
 * and DELETE action binds one command from the JSON body and passes it, without a token, to the
 * handler for that command type.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.ExperimentContext
{
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class FieldListsController : ControllerBase
    {
        private readonly IHandleCommand<CreateFieldList> _fieldListCreateHandler;
        private readonly IHandleCommand<RenameFieldList> _fieldListRenameHandler;
        private readonly IHandleCommand<DeleteFieldList> _fieldListDeleteHandler;
        private readonly IHandleCommand<CreateField> _fieldCreateHandler;
        private readonly IHandleCommand<ChangeFieldUnit> _fieldUnitHandler;
        private readonly IHandleCommand<RenameField> _fieldRenameHandler;
        private readonly IHandleCommand<DeleteField> _fieldDeleteHandler;
        private readonly IHandleSingleQuery<GetSingleQuery, FieldList> _singleQuery;
        private readonly IHandlePagedQuery<GetFilteredQuery, FieldList> _filteredQuery;

        public FieldListsController(IHandleCommand<CreateFieldList> fieldListCreateHandler,
                                    IHandleCommand<RenameFieldList> fieldListRenameHandler,
                                    IHandleCommand<DeleteFieldList> fieldListDeleteHandler,
                                    IHandleCommand<CreateField> fieldCreateHandler,
                                    IHandleCommand<ChangeFieldUnit> fieldUnitHandler,
                                    IHandleCommand<RenameField> fieldRenameHandler,
                                    IHandleCommand<DeleteField> fieldDeleteHandler,
                                    IHandleSingleQuery<GetSingleQuery, FieldList> singleQuery,
                                    IHandlePagedQuery<GetFilteredQuery, FieldList> filteredQuery)
        {
            _fieldListCreateHandler = fieldListCreateHandler;
            _fieldListRenameHandler = fieldListRenameHandler;
            _fieldListDeleteHandler = fieldListDeleteHandler;
            _fieldCreateHandler = fieldCreateHandler;
            _fieldUnitHandler = fieldUnitHandler;
            _fieldRenameHandler = fieldRenameHandler;
            _fieldDeleteHandler = fieldDeleteHandler;
            _singleQuery = singleQuery;
            _filteredQuery = filteredQuery;
        }

        /// <summary>
        /// Serves GET on the bare controller route. The other Get overload is chosen only when an
        /// id segment follows, since the two are told apart by route template.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(PagedQueryResponse<FieldList>))]
        public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
        {
            // With no binding attribute, the filter and paging values bind from the query string.
            // The token lets the handler stop early if the client disconnects.
            var response = await _filteredQuery.HandleAsync(query, token).ConfigureAwait(false);

            return this.ToActionResult(response);
        }

        /// <summary>
        /// The segment after api/FieldLists/ fills the ResponseId property of GetSingleQuery by
        /// name.
        /// </summary>
        [HttpGet("{ResponseId}")]
        [ProducesResponseType(200, Type = typeof(FieldList))]
        public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
        {
            var response = await _singleQuery.HandleAsync(query, token).ConfigureAwait(false);

            return this.ToActionResult(response);
        }

        [HttpPut]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateFieldList command)
        {
            // Command handlers get no cancellation token, so a write gets no signal if the client
            // goes away.
            var response = await _fieldListCreateHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        /// <summary>
        /// The {AggregateId} segment only selects this action. The command is bound from the body
        /// alone, so the list that gets renamed is the one whose id the JSON carries.
        /// </summary>
        [HttpPost("{AggregateId}/name")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]

        public async Task<IActionResult> Post([FromBody] RenameFieldList command)
        {

            var response = await _fieldListRenameHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        /// <summary>
        /// Clients must send the command as a JSON body even on DELETE, because the route value is
        /// not copied into it.
        /// </summary>
        [HttpDelete("{AggregateId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]

        public async Task<IActionResult> Delete([FromBody] DeleteFieldList command)
        {

            var response = await _fieldListDeleteHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        [HttpPut("{AggregateId}/fields")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]
        public async Task<IActionResult> Put([FromBody] CreateField command)
        {
            var response = await _fieldCreateHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        /// <summary>
        /// As with the other nested routes, {AggregateId} and {FieldId} only pick the action. The
        /// handler reads both ids from the body.
        /// </summary>
        [HttpPost("{AggregateId}/fields/{FieldId}/unit")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]

        public async Task<IActionResult> Post([FromBody] ChangeFieldUnit command)
        {
            var response = await _fieldUnitHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }


        [HttpPost("{AggregateId}/fields/{FieldId}/name")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]

        public async Task<IActionResult> Post([FromBody] RenameField command)
        {
            var response = await _fieldRenameHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }

        [HttpDelete("{AggregateId}/fields/{FieldId}")]
        [ProducesResponseType(200, Type = typeof(CommandResult))]

        public async Task<IActionResult> Delete([FromBody] DeleteField command)
        {
            var response = await _fieldDeleteHandler.HandleAsync(command).ConfigureAwait(false);
            return this.ToActionResult(response);
        }
    }
}
