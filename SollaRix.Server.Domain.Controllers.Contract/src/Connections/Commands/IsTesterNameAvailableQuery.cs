using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

/// <summary>
/// Query to check whether name of the controller is available
/// </summary>
[EntityInformation(Name = "Controller")]
public record IsTesterNameAvailableQuery : ISubscribableSingleQuery<IsTesterNameAvailableResult>
{
    /// <summary>
    /// Name of the controller
    /// </summary>
    public required string Name { get; set; } = null!;

    /// <inheritdoc />
    public bool IsInterestedIn(IQueryContext context)
    {
        // Every query context counts as relevant, whatever it holds; the requested name plays no
        // part in this check.
        return true;
    }
}
