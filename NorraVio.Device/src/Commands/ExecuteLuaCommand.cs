/*
 * Pairs a Lua script with the target channel ids as a controller request.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record ExecuteLuaCommand(System.Guid[] ChannelIds, string Script) : IControllerRequest
{
    /// <summary>
    /// Kept out of JSON, but still part of record equality, so two commands that differ only here
    /// compare unequal.
    /// </summary>
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
