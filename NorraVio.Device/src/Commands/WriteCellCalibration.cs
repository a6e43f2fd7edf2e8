using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

/// <summary>
/// Writes calibration values to the EEPROM of the cell in the channel.
/// </summary>
public record WriteCellCalibration(Guid ChannelId, string Configuration) : IControllerRequest
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
