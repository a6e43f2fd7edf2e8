using System.Text.Json.Serialization;
using NorraVio.Core.Actors;
using NorraVio.Device.Messages.Messages;

namespace NorraVio.Device.Messages.Requests;

/// <summary>
/// Asks the controller actor for its complete state.
/// </summary>
public record GetDeviceState : IControllerRequestFor<CompleteControllerDto>
{
    [JsonIgnore]
    public string? NetworkConnectionId { get; set; }
}
