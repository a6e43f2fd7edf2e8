namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

/// <summary>
/// Bearbeitet eine Anforderung zu einer Datenreihe anhand einer <see cref="SeriesQuery"/>
/// </summary>
public interface IHandleSeriesQuery
{
    /// <summary>
    /// Returns one chunk of the series described by the query.
    /// </summary>
    Task<SeriesChunk> HandleAsync(SeriesQuery query);
}
