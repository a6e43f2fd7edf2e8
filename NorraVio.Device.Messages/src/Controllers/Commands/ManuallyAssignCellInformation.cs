/*
 * Positional record request pairing a channel id with an optional, nullable cell tag.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers.Commands
{
    public record ManuallyAssignCellInformation(Guid ChannelId, string? CellTag) : IControllerRequest;
}
