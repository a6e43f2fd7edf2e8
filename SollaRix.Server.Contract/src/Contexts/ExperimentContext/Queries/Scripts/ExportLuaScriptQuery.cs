/*
 * Init-only query data: a composer id, a file name and a correlation id.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;

public record ExportLuaScriptQuery : IQuery
{
    public Guid ComposerId { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings, so callers must set it.
    /// </summary>
    public string FileName { get; init; } = null!;
    public Guid CorrelationId { get; init; }
}
