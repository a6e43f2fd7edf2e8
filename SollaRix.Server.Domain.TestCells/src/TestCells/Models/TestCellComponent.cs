/*
 * Base record for named test cell parts, compared by value; derived records add a quantity or a
 * linked part.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCellComponent(Guid ComponentId, string Name)
{
    public Guid ComponentId { get; init; } = ComponentId;
    
    public string Name { get; init; } = Name;

    public string? Description { get; init; }
}
