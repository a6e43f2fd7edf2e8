/*
 * Exposes a read-write AutoAssigned flag on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

public interface IAutoAssigned : ICommand
{
    bool AutoAssigned { get; set; }
}
