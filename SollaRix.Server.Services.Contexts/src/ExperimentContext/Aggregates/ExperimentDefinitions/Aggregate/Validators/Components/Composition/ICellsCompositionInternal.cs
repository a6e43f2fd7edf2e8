/*
 * Groups a cell's composition parts on a command: two electrodes, electrolyte, insulation sleeve,
 * sealing ring and two plungers, each one a CellsCompositionItem.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;

public interface ICellsCompositionInternal : ICommand
{
    public CellsCompositionItem Electrode1 { get; set; }
    public CellsCompositionItem Electrode2 { get; set; }
    public CellsCompositionItem Electrolyte { get; set; }
    /// <summary>
    /// The only member that is not an item: a plain decimal volume set alongside the Electrolyte
    /// item.
    /// </summary>
    public decimal ElectrolyteVolume { get; set; }
    public CellsCompositionItem InsulationSleeve { get; set; }
    public CellsCompositionItem SealingRing { get; set; }
    public CellsCompositionItem LowerPlunger { get; set; }
    public CellsCompositionItem UpperPlunger { get; set; }
}
