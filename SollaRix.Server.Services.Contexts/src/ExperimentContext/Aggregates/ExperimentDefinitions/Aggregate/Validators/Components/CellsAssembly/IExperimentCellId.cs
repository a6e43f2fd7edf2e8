/*
 * Exposes a read-write ExperimentCellId Guid on commands implementing this interface, readable
 * through one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface IExperimentCellId : ICommand
{
    Guid ExperimentCellId { get; set; }
}
