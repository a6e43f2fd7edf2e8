/*
 * Exposes a read-write ComposerId Guid on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

public interface IComposerId : ICommand
{
    Guid ComposerId { get; set; }
}
