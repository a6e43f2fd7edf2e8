/*
 * Exposes a read-write AxisName string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

public interface IAxisName : ICommand
{
    string AxisName { get; set; }
}
