/*
 * Command that asks to abort execution on one channel, which DeviceId and ChannelId identify. The
 * attribute ties it to ExperimentExecutionChannelAggregate, and the class also implements
 * IAbortChannelCommand.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands
{
    [BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate), false)]
    public class AbortChannelExecutionCellRemoval : Server.Contract.Infrastructure.Commands.CommandBase, IAbortChannelCommand
    {
        /// <summary>
        /// Each id is a plain settable Guid, and nothing in this class rejects Guid.Empty.
        /// </summary>
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
    }
}
