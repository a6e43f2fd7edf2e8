namespace NorraVio.Device.Messages.Controllers.Commands;

using NorraVio.Device.Messages.Other;

/// <summary>
/// Represents a request to remove the assignment to a channel of a temperature controller manually.
/// </summary>
/// <param name="ChannelId">The identifier of the channel.</param>
public record ManuallyUnassignTemperatureControllerToChannel(Guid ChannelId) : IControllerRequestFor<bool>;
