/*
 * Electrolyte part that adds a decimal Volume; it is init-only and unchecked.
 */
namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCellElectrolyteComponent(Guid ComponentId, string Name, decimal Volume): 
    TestCellComponent(ComponentId, Name)
{
    public decimal Volume { get; init; } = Volume;
}
