/*
 * Tags one channel with a cell tag, as a controller request typed for bool.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Commands;

public record ManuallyAssignCellInformation(System.Guid ChannelId, string CellTag) : IControllerRequestFor<bool>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
