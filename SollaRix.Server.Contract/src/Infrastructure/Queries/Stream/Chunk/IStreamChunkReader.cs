/*
 * Reads stored chunks of a series per measurement. GetSeriesData returns a flag, a time span and
 * an observable of points starting at a given time, capped by a point limit.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public interface IStreamChunkReader
{
    Task<Tuple<int, bool>> GetLastChunkNumberAndSeriesFinishedAsync(Guid seriesId, Guid measurementId);
    Task<SeriesInformation> GetSeriesInformationAsync(Guid seriesId, Guid measurementId);
    Tuple<bool, TimeSpan, IObservable<SeriesData>> GetSeriesData(Guid seriesId, Guid measurementId, TimeSpan fromPointInTime, int limitMaxPoints);
}
