using SollaRix.Server.Domain.Common.Contract.Controllers;

namespace SollaRix.Server.Domain.Controller.Discovery;

/// <summary>
/// Represents a discovered NorraVio tester in the network.
/// </summary>
/// <param name="UdnId">UDN of the NorraVio web server.</param>
/// <param name="Id">Unique identifier of the discovered tester.</param>
/// <param name="NetworkAddresses">Network address of the discovered tester.</param>
/// <param name="Name">The name of the discovered tester.</param>
/// <param name="Type">Type of the discovered tester.</param>
/// <param name="Version">Version of the discovered tester.</param>
/// <param name="SecureConnection">True if secure connection is enabled; otherwise false.</param>
/// <param name="ServerName">Name of the connection server.</param>
public record DiscoveredTester(Guid UdnId, Guid Id, string[] NetworkAddresses, string Name, TesterTypeDto Type, string Version, bool SecureConnection, string ServerName);
