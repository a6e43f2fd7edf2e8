namespace SollaRix.Server.Contract.Infrastructure;

/// <summary>
/// Last position read from a device's log, stored per name (see IDevicePositionRepository);
/// a null Position means nothing was read yet.
/// </summary>
public class DevicePositionSavePoint
{
    public string Id { get; set; } = string.Empty;

    public ulong? Position { get; set; }

    public Guid LastProcessedId { get; set; }
}
