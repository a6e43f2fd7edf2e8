/*
 * Positional record request naming a channel and a temperature controller by id and name, declared
 * as IControllerRequestFor<bool>.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers.Commands
{
    public record ManuallyAssignTemperatureControllerToChannel(Guid ChannelId, Guid TemperatureControllerId, string TemperatureControllerName) : IControllerRequestFor<bool>;
}
