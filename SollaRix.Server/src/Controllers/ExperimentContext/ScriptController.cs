/*
 * Exposes HTTP endpoints for reading and changing scripts by model-binding each request into a
 * query or command object, passing it to the matching injected handler, and turning the handler's
 * output into a response with ToActionResult. Reads go through a paged filtered query and a
 * single-item query, and both receive the request's cancellation token. Each write operation sends
 * one command type to its own handler, and those handlers receive no token. The only state is the
 * handler references set in the constructor, so the controller itself imposes no order between
 * calls.
 */
using Microsoft.AspNetCore.Mvc;

using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddGraphColumnToScripts;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts;

namespace SollaRix.Server.Controllers.ExperimentContext
{
	/// <summary>
	/// The route resolves to api/Script, because ASP.NET Core drops the Controller suffix when
	/// filling [controller]; every action template below is relative to it.
	/// </summary>
	[Produces("application/json")]
	[Route("api/[controller]")]
	public class ScriptController : ControllerBase
	{
		/// <summary>
		/// Each handler comes from dependency injection and is stored once; a request reaches
		/// exactly one of them, chosen by HTTP verb and route template.
		/// </summary>
		public ScriptController(IHandleCommand<CreateScript> createScriptHandler,
			IHandleCommand<ChangeScriptBody> changeBodyHandler,
			IHandleCommand<ChangeScriptDescription> changeScriptHandler,
			IHandleCommand<DeleteScript> deleteScriptHandler,
			IHandleCommand<AddFieldList> addfileListHandler,
			IHandleCommand<RemoveFieldList> removeFileListHandler,
			IHandleCommand<RenameScript> renameHandler,
			IHandleCommand<EnableWriteProtection> enableWriteProtectionHandler,
			IHandleCommand<DisableWriteProtection> disableWriteProtectionHandler,
			IHandleCommand<AddGraphColumnToScript> addGraphColumnHandler,
			IHandleSingleQuery<GetSingleQuery, Script> singleQuery,
			IHandlePagedQuery<GetFilteredQuery, Script> filteredQuery,
			IHandleCommand<ChangeCustomScriptCommand> changeCustomScriptHandler)
		{
			_createScriptHandler = createScriptHandler;
			_changeBodyHandler = changeBodyHandler;
			_changeScriptHandler = changeScriptHandler;
			_deleteScriptHandler = deleteScriptHandler;
			_addfileListHandler = addfileListHandler;
			_removeFileListHandler = removeFileListHandler;
			_renameHandler = renameHandler;
			_enableWriteProtectionHandler = enableWriteProtectionHandler;
			_disableWriteProtectionHandler = disableWriteProtectionHandler;
			_addGraphColumnHandler = addGraphColumnHandler;
			_singleQuery = singleQuery;
			_filteredQuery = filteredQuery;
			_changeCustomScriptHandler = changeCustomScriptHandler;
		}

		/// <summary>
		/// The GetFilteredQuery parameter has no [FromBody], so its values come from value
		/// providers such as the query string; the response is declared as a PagedQueryResponse of
		/// Script.
		/// </summary>
		[HttpGet]
		[ProducesResponseType(200, Type = typeof(PagedQueryResponse<Script>))]
		public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
		{
			var model = await _filteredQuery.HandleAsync(query, token).ConfigureAwait(false);
			return ToActionResult(model);
		}

		/// <summary>
		/// The template names its segment ResponseId, so model binding can offer that value to a
		/// same-named property of GetSingleQuery.
		/// </summary>
		[HttpGet("{ResponseId}")]
		[ProducesResponseType(200, Type = typeof(Script))]
		public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
		{
			var model = await _singleQuery.HandleAsync(query, token).ConfigureAwait(false);
			return ToActionResult(model);
		}

		/// <summary>
		/// Creation uses PUT on the bare route with no id segment, so any identifier must come from
		/// the bound command itself.
		/// </summary>
		[HttpPut]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Put(CreateScript command)
		{
			var result = await _createScriptHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		/// <summary>
		/// AggregateId in this template and the ones below is a route value that model binding can
		/// match by name to a command property, which marks the script to change.
		/// </summary>
		[HttpPost("{AggregateId}/body/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(ChangeScriptBody command)
		{
			var result = await _changeBodyHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		/// <summary>
		/// Only this action reads its command from the JSON body through [FromBody]; the other
		/// commands bind from route, form or query values.
		/// </summary>
		[HttpPost("{AggregateId}/changecustomscript")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post([FromBody] ChangeCustomScriptCommand command)
		{
			var result = await _changeCustomScriptHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		/// <summary>
		/// These write-protection routes extend the body/ path but are separate templates, so they
		/// do not collide with the plain body/ action.
		/// </summary>
		[HttpPost("{AggregateId}/body/disablewriteprotection/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(DisableWriteProtection command)
		{
			var result = await _disableWriteProtectionHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		[HttpPost("{AggregateId}/body/enablewriteprotection/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(EnableWriteProtection command)
		{
			var result = await _enableWriteProtectionHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		[HttpPost("{AggregateId}/description/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(ChangeScriptDescription command)
		{
			var result = await _changeScriptHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		[HttpPost("{AggregateId}/name/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(RenameScript command)
		{
			var result = await _renameHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		[HttpPost("{AggregateId}/fieldlist/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(AddFieldList command)
		{
			var result = await _addfileListHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		[HttpPost("{AggregateId}/graphcolumn/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(AddGraphColumnToScript command)
		{
			var result = await _addGraphColumnHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		/// <summary>
		/// The method is named Post, but the HttpDelete attribute sets the verb; FileListId picks
		/// out the field list to remove alongside AggregateId.
		/// </summary>
		[HttpDelete("{AggregateId}/fieldlist/{FileListId}")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(RemoveFieldList command)
		{
			var result = await _removeFileListHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		/// <summary>
		/// This is also a DELETE despite the name; it differs from the field-list removal by having
		/// only the AggregateId segment.
		/// </summary>
		[HttpDelete("{AggregateId}/")]
		[ProducesResponseType(200, Type = typeof(CommandResult))]
		public async Task<IActionResult> Post(DeleteScript command)
		{
			var result = await _deleteScriptHandler.HandleAsync(command).ConfigureAwait(false);
			return ToActionResult(result);
		}

		/// <summary>
		/// Each field holds one constructor-injected handler; all are readonly, so a controller
		/// instance keeps the same handlers for its whole life.
		/// </summary>
		readonly IHandleCommand<AddFieldList> _addfileListHandler;
		readonly IHandleCommand<AddGraphColumnToScript> _addGraphColumnHandler;
		readonly IHandleCommand<ChangeScriptBody> _changeBodyHandler;
		readonly IHandleCommand<ChangeScriptDescription> _changeScriptHandler;
		readonly IHandleCommand<CreateScript> _createScriptHandler;
		readonly IHandleCommand<DeleteScript> _deleteScriptHandler;
		readonly IHandleCommand<DisableWriteProtection> _disableWriteProtectionHandler;
		readonly IHandleCommand<EnableWriteProtection> _enableWriteProtectionHandler;
		readonly IHandlePagedQuery<GetFilteredQuery, Script> _filteredQuery;
		readonly IHandleCommand<ChangeCustomScriptCommand> _changeCustomScriptHandler;
		readonly IHandleCommand<RemoveFieldList> _removeFileListHandler;
		readonly IHandleCommand<RenameScript> _renameHandler;
		readonly IHandleSingleQuery<GetSingleQuery, Script> _singleQuery;
	}
}
