/*
 * Exposes a read-write Name string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

public interface IName : ICommand
{
    string Name { get; set; }
}
