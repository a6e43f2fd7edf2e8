/*
 * Exposes a read-write GraphColumnId Guid on commands implementing this interface, readable
 * through one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

public interface IGraphColumnId : ICommand
{
    Guid GraphColumnId { get; set; }
}
