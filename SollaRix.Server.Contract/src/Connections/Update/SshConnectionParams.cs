namespace SollaRix.Server.Contract.Connections.Update;

/// <summary>
/// What an SSH updater needs to reach one controller: its device id, host, and the device's own
/// password (empty means the administrator password of the settings is used).
/// </summary>
public record SshConnectionParams(Guid DeviceId, string Host, string? Password = null);
