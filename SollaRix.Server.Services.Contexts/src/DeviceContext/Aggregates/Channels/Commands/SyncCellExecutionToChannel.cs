/*
 * Command for an existing ChannelAggregate with the same three ids as SyncCellAssignmentToChannel
 * but no flags. Its init-only properties cannot change after construction.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class SyncCellExecutionToChannel : CommandBase
    {
        public Guid ExperimentId { get; init; }
        public Guid CellGroupId { get; init; }
        public Guid ExperimentCellId { get; init; }
    }
}
