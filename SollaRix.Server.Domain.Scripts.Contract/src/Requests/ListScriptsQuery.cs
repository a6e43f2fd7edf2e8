/*
 * Defines a paged, searchable query that lists scripts as ScriptListItemDto items and accepts
 * every patch and every query context.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests;

[EntityInformation(Name = "Script")]
public record ListScriptsQuery : IListQuery<ScriptListItemDto>
{
    public string SearchString { get; set; }
    /// <summary>
    /// If the caller sets nothing, the query asks for page 0 with 20 items per page.
    /// </summary>
    public int CurrentPage { get; set; } = 0;
    public int PageSize { get; set; } = 20;

    /// <summary>
    /// This always returns true, so no patch is ever filtered out by this query.
    /// </summary>
    public bool IsInterestedIn(IPatch patch) => true;
    /// <summary>
    /// Builds a single-item query keyed by the given id, the same Id that GetIdForModel reads from
    /// each list item.
    /// </summary>
    public IQuery CreateSingleQuery(Guid id) => new GetSingleScriptListItemQuery(){ScriptId = id};
    public bool IsInterestedIn(IQueryContext context) => true;
    public Guid GetIdForModel(ScriptListItemDto model) => model.Id;
}
