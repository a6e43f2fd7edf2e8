/*
 * Pairs a decimal Weight with the ElectrodeTypeEnum value that says which of the two electrodes it
 * belongs to.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface ICellElectrodeWeight : ICommand
{
    decimal Weight { get; set; }
    ElectrodeTypeEnum Electrode { get; set; }
}
