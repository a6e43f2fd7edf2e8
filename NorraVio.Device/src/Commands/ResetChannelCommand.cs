/*
 * Mutable class request that lists the channels to reset; ChannelIds starts as an empty array, not
 * null.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public class ResetChannelCommand : IControllerRequestFor<bool>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }

    public System.Guid[] ChannelIds { get; set; } = [];
}
