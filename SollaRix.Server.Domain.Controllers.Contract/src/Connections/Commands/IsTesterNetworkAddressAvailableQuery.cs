using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;


/// <summary>
/// Query to check whether network address of the controller is available
/// </summary>
[EntityInformation(Name = "Controller")]
public record IsTesterNetworkAddressAvailableQuery : ISubscribableSingleQuery<IsTesterNetworkAddressAvailableResult>
{
    /// <summary>
    /// Network addresses
    /// </summary>
    public required string[] NetworkAddresses { get; set; } = null!;

    /// <inheritdoc />
    public bool IsInterestedIn(IQueryContext context)
    {
        // Every query context counts as relevant regardless of its content; the requested network
        // addresses are not compared against it here.
        return true;
    }
}
