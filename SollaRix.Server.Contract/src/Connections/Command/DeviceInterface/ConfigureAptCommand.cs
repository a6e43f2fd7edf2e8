/*
 * Device command carrying a single repository Uri, settable and not validated here.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Command.DeviceInterface
{
    public class ConfigureAptCommand : IDeviceCommand
    {
        public Uri RepositoryUrl { get; set; }
    }
}
