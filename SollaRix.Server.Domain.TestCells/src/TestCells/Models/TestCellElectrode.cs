/*
 * Electrode part that adds a decimal Weight, set once at construction with no range check.
 */
namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCellElectrode(Guid ComponentId, string Name, decimal Weight): 
    TestCellComponent(ComponentId, Name)
{
    public decimal Weight { get; init; } = Weight;
}
