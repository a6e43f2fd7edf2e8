/*
 * Holds the lowest allowed controller version, as a Version from the device interface contract.
 */
using Version = SollaRix.Server.Contract.Connections.Query.DeviceInterface.Version;

namespace SollaRix.Server.Contract.Infrastructure.Settings;

public class MinimumRequiredControllerVersionSetting
{
    public Version Version { get; set; }
}
