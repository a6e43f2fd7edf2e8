namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

/// <summary>
/// Nachrichtenverarbeitung für Abfragen mit Pagingfunktionen.
/// </summary>
/// <typeparam name="TQuery"></typeparam>
/// <typeparam name="TResponse"></typeparam>
public interface IHandlePagedQuery<in TQuery, TResponse> where TQuery: IQuery where TResponse: IResponse
{
	/// <summary>
	/// The token cancels the query; the result holds a single page.
	/// </summary>
	Task<PagedQueryResponse<TResponse>> HandleAsync(TQuery query, CancellationToken token);
}
