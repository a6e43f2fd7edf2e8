/*
 * Exposes a read-write ChannelId Guid on commands implementing this interface, readable through
 * one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

public interface IChannelId : ICommand
{
    Guid ChannelId { get; set; }
}
