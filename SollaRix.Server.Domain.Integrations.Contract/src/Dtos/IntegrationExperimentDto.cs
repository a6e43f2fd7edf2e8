/*
 * Mutable experiment record holding its reference, name, optional description and its groups.
 */
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;

public record IntegrationExperimentDto : IServerDto
{
    public Guid Id { get; set; }
    public required Ref Ref { get; set; }
    public required string Name { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance has non-null Groups until reassigned.
    /// </summary>
    public List<IntegrationGroupDto> Groups { get; set; } = new();
}
