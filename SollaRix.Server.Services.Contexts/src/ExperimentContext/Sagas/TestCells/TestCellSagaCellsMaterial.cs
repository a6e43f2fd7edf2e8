/*
 * Simple ICellsMaterial holding a material id and a name; Name stays null until it is assigned,
 * despite its non-nullable type.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.TestCells;

public class TestCellSagaCellsMaterial : ICellsMaterial
{
    public Guid MaterialId { get; set; }

    public string Name { get; set; } = default!;
}
