/*
 * Response record carrying a named byte payload, a response id and a success flag.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;

public record LuaScriptResponse : IResponse
{
    public string Name { get; init; } = null!;
    public byte[] Data { get; init; } = null!;
    public Guid ResponseId { get; init; }
    /// <summary>
    /// Unlike the init-only members, this can be changed after construction.
    /// </summary>
    public bool IsSuccessful { get; set; }
}
