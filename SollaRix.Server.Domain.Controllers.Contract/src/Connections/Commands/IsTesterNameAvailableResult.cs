using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

/// <summary>
/// DTO with result of the is controller name available command
/// </summary>
public record IsTesterNameAvailableResult : IServerDto
{
    /// <summary>
    /// The requested name of the controller is available to used
    /// </summary>
    public required bool NameIsAvailable { get; set; }
}
