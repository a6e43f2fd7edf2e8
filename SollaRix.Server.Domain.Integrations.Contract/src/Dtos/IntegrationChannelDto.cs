namespace SollaRix.Server.Domain.Integrations.Contract.Dtos;


/// <summary>DTO for a pair of controller and channel identifiers.</summary>
public record IntegrationChannelDto
{
    /// <summary>Identifier of the controller.</summary>
    public required Guid ControllerId { get; set; }
    /// <summary>Identifier of the channel under specific controller.</summary>
    public required Guid ChannelId { get; set; }
}
