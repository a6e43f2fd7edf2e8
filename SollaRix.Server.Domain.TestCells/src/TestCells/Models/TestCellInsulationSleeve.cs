/*
 * Insulation sleeve part linked to one electrode; equality also compares that electrode's values.
 */
namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record TestCellInsulationSleeve(Guid ComponentId, string Name, TestCellElectrode ElectrodeR): 
    TestCellComponent(ComponentId, Name)
{
    public TestCellElectrode ElectrodeR { get; init; } = ElectrodeR;
}
