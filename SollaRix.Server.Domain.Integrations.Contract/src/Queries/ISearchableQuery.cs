/*
 * Marks a query that carries an optional, settable search term.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Queries
{
    public interface ISearchableQuery
    {
        string? SearchTerm { get; set; }
    }
}
