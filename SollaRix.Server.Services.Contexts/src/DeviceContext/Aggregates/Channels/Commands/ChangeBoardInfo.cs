/*
 * Command that asks a ChannelAggregate to record new board and firmware details; its attribute
 * sets isCreationCommand to false.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class ChangeBoardInfo : CommandBase,
        IBoardVersion,
        IBoardId,
        IDeviceId
    {
        /// <summary>
        /// BoardId, BoardVersion and DeviceId are exposed through the Validators.Components
        /// interfaces. FirmwareVersion and FirmwareDate match none of them.
        /// </summary>
        public string BoardId { get; set; }
        public string BoardVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareDate { get; set; }
        public Guid DeviceId { get; set; }
    }
}
