using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;


/// <summary>
/// DTO for the <see cref="IsTesterNetworkAddressAvailableQuery"/>
/// </summary>
public record IsTesterNetworkAddressAvailableResult : IServerDto
{
    /// <summary>
    /// All network addresses with a flag IsAvailable, defining whether network address
    /// is already used for another controller
    /// </summary>
    public required IsTesterNetworkAddressAvailableResultForNetworkAddress[] NetworkAddresses { get; set; } = null!;

}
