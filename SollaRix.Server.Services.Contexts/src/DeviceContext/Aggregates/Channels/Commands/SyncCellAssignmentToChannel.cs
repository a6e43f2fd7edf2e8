/*
 * Command for an existing ChannelAggregate that carries an experiment id, a cell group id and an
 * experiment cell id, plus two flags. Its properties are init-only, so they are fixed once the
 * object initializer finishes.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class SyncCellAssignmentToChannel : CommandBase
    {
        public Guid ExperimentId { get; init; }
        public Guid CellGroupId { get; init; }
        public Guid ExperimentCellId { get; init; }
        public bool AutoAssigned { get; init; }
        public bool IsAssignable { get; init; }
    }
}
