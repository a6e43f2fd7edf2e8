/*
 * Exposes a read-write AxisUnit string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

public interface IAxisUnit : ICommand
{
    string AxisUnit { get; set; }
}
