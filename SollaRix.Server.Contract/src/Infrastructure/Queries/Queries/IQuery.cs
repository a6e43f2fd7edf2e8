namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

/// <summary>
/// Gehört zum CQRS Pattern. Lesezugriff auf ein ReadModel.
/// </summary>
public interface IQuery
{
    /// <summary>
    /// Init-only, so a query keeps its correlation once created.
    /// </summary>
    Guid CorrelationId { get; init; }
}
