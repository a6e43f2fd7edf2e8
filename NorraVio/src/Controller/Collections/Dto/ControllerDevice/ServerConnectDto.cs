/*
 * Holds server connection settings as a mutable record.
 */
namespace NorraVio.Controller.Collections.Dto.ControllerDevice;

using NorraVio.Core.Observers;

public sealed record ServerConnectDto : IDto
{
    public string ServerUri { get; set; } = string.Empty;

    /// <summary>
    /// Each new instance gets a fresh random id unless another one is assigned.
    /// </summary>
    public Guid UniqueConnectionId { get; set; } = Guid.NewGuid();

    public string? DeviceAlias { get; set; } = string.Empty;
}
