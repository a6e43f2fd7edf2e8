/*
 * Exposes a read-write ChannelName string on commands implementing this interface, readable
 * through one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

public interface IChannelName : ICommand
{
    string ChannelName { get; set; }
}
