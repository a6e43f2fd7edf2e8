namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

/// <summary>
/// Enthält Informationen, damit ein paged Query ausgeführt werden kann.
/// </summary>
public interface IPagedQueryRequest: IQuery
{
    /// <summary>
    /// Together these select which page is returned and its size.
    /// </summary>
    int PageNumber { get; set; }
    int PageSize { get; set; }
}
