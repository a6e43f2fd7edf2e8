/*
 * A material record built on BaseEntity, with a name and description that can be set only during
 * initialization.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.Materials.Models;

public record Material : BaseEntity
{
    /// <summary>
    /// Both strings default to empty, rather than null, when an initializer leaves them out.
    /// </summary>
    public string Name { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
}
