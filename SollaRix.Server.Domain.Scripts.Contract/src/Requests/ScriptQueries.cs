/*
 * Query records for the scripts domain: a single script by id, a subscribable list item by id, and
 * a free duplicate name, each tagged with the script entity name.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests;

[EntityInformation(Name = ScriptConstants.ScriptEntityName)]
public record GetScriptQuery : ISingleQuery<ScriptDto>
{
    public Guid ScriptId { get; init; }
}

[EntityInformation(Name = ScriptConstants.ScriptEntityName)]
public record GetSingleScriptListItemQuery : ISubscribableSingleQuery<ScriptListItemDto>
{
    public Guid ScriptId { get; init; }
}

/// <summary>
/// Asks for a free name for a copy of the script named OldScriptName within Target.
/// </summary>
[EntityInformation(Name = ScriptConstants.ScriptEntityName)]
public record GetScriptDuplicateNameQuery : ISingleQuery<GetScriptDuplicateNameResultDto>
{
    /// <summary>
    /// The defaults are an empty name and a new MasterDataScriptTarget, so a query sent without a
    /// target uses the master data target.
    /// </summary>
    public string OldScriptName { get; init; } = string.Empty;
    public IScriptTarget Target { get; init; } = new MasterDataScriptTarget();
}

/// <summary>
/// Carries only the proposed name, which is empty by default.
/// </summary>
public record GetScriptDuplicateNameResultDto : IServerDto
{
    public string Name { get; init; } = string.Empty;
}
