using System;
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers.Commands;

/// <summary>
/// Command used to reset the WDG channel.
/// </summary>
public class ResetChannelCommand : IControllerRequest
{
    /// <summary>
    /// Gets the identifier of the channels to reset. 
    /// </summary>
    public Guid[] ChannelIds { get; set; } = [];
}
