/*
 * Response describing a device found during discovery: picture string, name, address Uri,
 * controller type and version, and whether it is bound to a server and compatible. The response id
 * and version number pass straight to ResponseBase.
 */
using System;

using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Connections.Discovery
{
    public class DiscoveredDevice : ResponseBase
    {
        public DiscoveredDevice(Guid responseId, long versionNumber) : base(responseId, versionNumber) { }

        public string Base64Picture { get; set; }

        public string ConnectedServerName { get; set; }

        public Uri DeviceUrl { get; set; }

        public bool IsConnectedToServer { get; set; }

        public string Name { get; set; }

        public ControllerType TypeEnum { get; set; }

        public string ControllerVersion { get; set; }

        public bool IsCompatible { get; set; }
    }
}
