/*
 * Record for a tester found by discovery: identity, name, network addresses, type, server name,
 * versions and whether its connection is secure.
 */
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;

public record DiscoveredTesterDto : IServerDto
{
    public required Guid Id { get; init; }
    public required string Name { get; init; }
    public required string[] NetworkAddresses { get; init; }
    public required TesterTypeDto TesterType { get; init; }
    /// <summary>
    /// Members up to TesterType are init-only; these remaining members can be reassigned after
    /// creation.
    /// </summary>
    public required string ServerName { get; set; }
    public required string Version { get; set; }
    public required string TargetVersion { get; set; }
    public required bool SecureConnection { get; set; }
}
