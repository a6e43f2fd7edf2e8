/*
 * Same shape as the error-confirmation command: one controller id plus several channel ids, both
 * still settable after construction.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Commands;

[EntityInformation(Name = ControllerConstants.ControllerEntityType)]
public class ResetChannelCommand(Guid controllerId, Guid[] channelIds) : BaseCommand
{
    public Guid ControllerId { get; set; } = controllerId;
    public Guid[] ChannelIds { get; set; } = channelIds;
}
