/*
 * Reads chunked series points from MongoDB, where each series and measurement pair has its own
 * collection of chunk documents. All three methods look up the chunk with the highest Id to learn
 * how far the series has got. GetSeriesData then builds a query that pulls a bounded window of
 * points at or after a start time. It returns those points as an observable, together with the
 * highest-Id chunk's finished flag and last time span. In GetSeriesData, an empty collection or a
 * failure while building the query yields an empty result instead of an exception.
 */
using System.Reactive.Linq;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using Microsoft.Extensions.Logging;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace SollaRix.Server.Readmodel.Queries.StreamData.Chunk;

public class MongoStreamChunkReader : IStreamChunkReader
{
    private readonly ILogger<MongoStreamChunkReader> _logger;
    private readonly IMongoDatabase _dataBase;
    private readonly StreamChunkSetting _setting;
    
    public MongoStreamChunkReader(ILogger<MongoStreamChunkReader> logger, IMongoDatabase dataBase, StreamChunkSetting setting)
    {
        _logger = logger;
        _dataBase = dataBase;
        _setting = setting;
    }

    public async Task<Tuple<int, bool>> GetLastChunkNumberAndSeriesFinishedAsync(Guid seriesId, Guid measurementId)
    {
        // The collection name joins both Guids in N format (32 hex digits, no hyphens). Sorting by
        // Id descending and taking FirstOrDefault fetches only the highest-numbered chunk.
        var lastPointInTime = await _dataBase.GetCollection<MongoSeriesChunk>($"series-{seriesId:N}-{measurementId:N}")
            .AsQueryable()
            .OrderByDescending(item => item.Id)
            .Select(item => new { item.Id, item.IsLastChunk })
            .FirstOrDefaultAsync().ConfigureAwait(false);

        // An empty or absent collection gives (0, false). Otherwise the result is the highest Id
        // and that chunk's IsLastChunk flag.
        return lastPointInTime == null ? Tuple.Create(0, false) : Tuple.Create(lastPointInTime.Id, lastPointInTime.IsLastChunk);
    }

    public async Task<SeriesInformation> GetSeriesInformationAsync(Guid seriesId, Guid measurementId)
    {
        var lastPointInTime = await _dataBase.GetCollection<MongoSeriesChunk>($"series-{seriesId:N}-{measurementId:N}")
            .AsQueryable()
            .OrderByDescending(item => item.Id)
            .Select(item => new { item.LastTimeSpanInPoints, item.Id, item.IsSeriesFinished })
            .FirstOrDefaultAsync().ConfigureAwait(false);

        // With no chunk, the series is reported at TimeSpan.Zero. Otherwise it is reported at the
        // last point time of the highest-Id chunk.
        return lastPointInTime == null
            ? new SeriesInformation(seriesId, measurementId, TimeSpan.Zero)
            : new SeriesInformation(seriesId, measurementId, lastPointInTime.LastTimeSpanInPoints);
    }
    
    /// <summary>
    /// Returns (finished flag, last time span of the highest-Id chunk, points ascending by
    /// PointInTime). At most limitMaxPoints points are returned, all at or after fromPointInTime.
    /// </summary>
    public Tuple<bool, TimeSpan, IObservable<SeriesData>> GetSeriesData(Guid seriesId, Guid measurementId, TimeSpan fromPointInTime, int limitMaxPoints)
    {
        _logger.LogDebug("Query with FromPointInTime {FromPointInTime} on Series: {SeriesId}, Measurement {MeasurementId} ", fromPointInTime ,seriesId, measurementId);
        // Negative start times are clamped, so a start of -3s queries from 0s.
        if (fromPointInTime < TimeSpan.Zero)
            fromPointInTime = TimeSpan.Zero;

        IOrderedMongoQueryable<SeriesData>? points = null;
        var timespan = TimeSpan.FromMilliseconds(0);
        
        var isFinished = false;
        
        try
        {
            var collection = _dataBase.GetCollection<MongoSeriesChunk>($"series-{seriesId:N}-{measurementId:N}");

            // This FirstOrDefault runs immediately, so errors here land in the catch below.
            // AllowDiskUse lets the server use disk for the sort on large collections.
            var lastChunkInfo = collection
                .AsQueryable(new AggregateOptions { AllowDiskUse = true })
                .OrderByDescending(item => item.Id)
                .Select(item => new { item.LastTimeSpanInPoints, item.IsSeriesFinished})
                .FirstOrDefault();

            _logger.LogDebug("Query with FromPointInTime {FromPointInTime} on Series: {SeriesId}, Measurement {MeasurementId} Last Infos {@LastInfos} ", fromPointInTime ,seriesId, 
                measurementId, lastChunkInfo);
            
            // With no chunk, points stays null and the method falls through to the empty result.
            if (lastChunkInfo != null)
            {
                timespan = lastChunkInfo.LastTimeSpanInPoints;
                isFinished = lastChunkInfo.IsSeriesFinished;
                var timespanToQuery = fromPointInTime;
                _logger.LogTrace("Query with Timespan {TimespanToQuery} on Series: {SeriesId}, Measurement {MeasurementId} ", timespanToQuery ,seriesId, measurementId);

                // Keeps the newest chunks that end after the start time. With limitMaxPoints 1000
                // and ChunkSize 100 that is 12 chunks, which allows for a partial chunk and a
                // partly filled newest chunk. It then keeps the newest limitMaxPoints points and sorts them
                // ascending for the caller.
                var chunksToTake = limitMaxPoints / _setting.ChunkSize + 2;
                // The query is only composed here. It runs when the returned observable is
                // subscribed, which happens after this try block has ended. A ChunkSize of zero
                // throws before this point and leads to the empty result.
                points = collection
                    .AsQueryable(new AggregateOptions {AllowDiskUse = true})
                    .Where(item => item.LastTimeSpanInPoints > fromPointInTime)
                    .OrderByDescending(item => item.LastTimeSpanInPoints)
                    .Take(chunksToTake)
                    .SelectMany(item => item.Points, (_, data) => new SeriesData
                    {
                        X = data.X,
                        Y = data.Y,
                        PointInTime = data.PointInTime,
                        Attributes = data.Attributes
                    })
                    .Where(i => i.PointInTime >= timespanToQuery)
                    .OrderByDescending(item => item.PointInTime)
                    .Take(limitMaxPoints)
                    .OrderBy(item => item.PointInTime);

            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Query on Series: {SeriesId}, Measurement {MeasurementId}, Session Transaction aborted!", seriesId, measurementId);
        }

        // This is reached both when no chunk exists and after a caught exception. Either way the
        // caller gets (false, Zero, an empty sequence).
        if (points == null)
        {
            _logger.LogDebug("No information for series found in mongodb for {SeriesId} and {MeasurementId}", seriesId,
                measurementId);
            
            return Tuple.Create(false, TimeSpan.Zero, new List<SeriesData>().ToObservable());
        }

        // timespan comes from the highest-Id chunk and does not depend on fromPointInTime or
        // limitMaxPoints.
        return Tuple.Create(isFinished, timespan, points.ToObservable());
    }
}
