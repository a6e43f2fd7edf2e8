/*
 * Exposes graph column templates over HTTP under api/GraphColumnTemplates. Three actions read a
 * command from the JSON body and pass it to that command's own injected handler. One action binds
 * a filtered query from the request and passes it to a paged query handler. Handlers arrive
 * through the constructor and are held read-only, the actions share no state and need no call
 * order, and every result goes back through ToActionResult.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.SelectGraphColumnTemplate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumnTemplates;

namespace SollaRix.Server.Controllers.ExperimentContext;

[Produces("application/json")]
[Route("api/[controller]")]
public class GraphColumnTemplatesController : ControllerBase
{
    /// <summary>
    /// Each command type gets its own handler field, so select, create and delete never share a
    /// dispatcher.
    /// </summary>
    private readonly IHandleCommand<SelectGraphColumnTemplate> _selectGraphColumnTemplateHandler;
    private readonly IHandleCommand<CreateGraphColumnTemplate> _createGraphColumnTemplateHandler;
    private readonly IHandleCommand<DeleteGraphColumnTemplate> _deleteGraphColumnTemplateHandler;
    private readonly IHandlePagedQuery<GetFilteredQuery, GraphColumnTemplateInfo> _infoQuery;
        
    public GraphColumnTemplatesController(IHandleCommand<SelectGraphColumnTemplate> selectGraphColumnTemplateHandler,
        IHandleCommand<CreateGraphColumnTemplate> createGraphColumnTemplateHandler,
        IHandleCommand<DeleteGraphColumnTemplate> deleteGraphColumnTemplateHandler,
        IHandlePagedQuery<GetFilteredQuery, GraphColumnTemplateInfo> infoQuery)
    {
        _selectGraphColumnTemplateHandler = selectGraphColumnTemplateHandler;
        _createGraphColumnTemplateHandler = createGraphColumnTemplateHandler;
        _deleteGraphColumnTemplateHandler = deleteGraphColumnTemplateHandler;
        _infoQuery = infoQuery;
    }
        
    #region Commands
    
    /// <summary>
    /// The two Put overloads differ by parameter type, and routing picks between them by template.
    /// PUT api/GraphColumnTemplates/5/selecttemplate reaches this one, and PUT
    /// api/GraphColumnTemplates/createtemplate reaches the next. The command is read wholly from
    /// the body, so the {AggregateId} segment only takes part in URL matching.
    /// </summary>
    [HttpPut("{AggregateId}/selecttemplate")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] SelectGraphColumnTemplate command)
    {
        var commandResult = await _selectGraphColumnTemplateHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }
    
    [HttpPut("createtemplate")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Put([FromBody] CreateGraphColumnTemplate command)
    {
        var commandResult = await _createGraphColumnTemplateHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }
    
    [HttpDelete("deletetemplate")]
    [ProducesResponseType(200, Type = typeof(CommandResult))]
    public async Task<IActionResult> Delete([FromBody] DeleteGraphColumnTemplate command)
    {
        var commandResult = await _deleteGraphColumnTemplateHandler.HandleAsync(command).ConfigureAwait(false);
        return ToActionResult(commandResult);
    }
    #endregion
    
    #region Queries
    
    /// <summary>
    /// GetFilteredQuery has no binding attribute, so its properties are filled from route values
    /// and the query string. The token is cancelled if the client aborts the request.
    /// </summary>
    [HttpGet("gettemplateinfo")]
    [ProducesResponseType(200, Type = typeof(PagedQueryResponse<GraphColumnTemplateInfo>))]
    public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
    {
        var queryResult = await _infoQuery.HandleAsync(query, token).ConfigureAwait(false);
        return this.ToActionResult(queryResult);
    }
    #endregion
}
