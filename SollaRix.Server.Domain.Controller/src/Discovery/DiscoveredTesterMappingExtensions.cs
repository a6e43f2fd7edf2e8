/*
 * Maps a discovered tester to its transfer object. It copies the identity, addresses, name, type,
 * version and connection fields, and adds the controller target version as text.
 */
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;

namespace SollaRix.Server.Domain.Controller.Discovery;

public static class DiscoveredTesterMappingExtensions
{
    public static DiscoveredTesterDto? ToDto(this DiscoveredTester device, Version targetControllerVersion)
    {
        // Because this is an extension method it can be called on a null reference, so a null
        // device returns null instead of throwing.
        if (device == null) return null;
        return new DiscoveredTesterDto()
        {
            Id = device.UdnId,
            NetworkAddresses = device.NetworkAddresses,
            Name = device.Name,
            TesterType = device.Type,
            Version = device.Version,
            TargetVersion = targetControllerVersion?.ToString() ?? string.Empty,
            SecureConnection = device.SecureConnection,
            ServerName = device.ServerName,
        };
    }
}
