using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

/// <summary>
/// Writes the given content to the EEPROM of the cell in the channel.
/// </summary>
public record WriteCellEeprom(Guid ChannelId, string Content) : IControllerRequest
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
