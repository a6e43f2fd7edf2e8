/*
 * Appends queued series data points to MongoDB, with one collection per series and measurement
 * pair, split into chunk documents numbered from 1 that each hold at most ChunkSize points. One
 * writer instance caches the newest chunk, its collection and the update filter for the last pair
 * it wrote. AppendAsync, CloseChunksAsync and DeleteAsync all take the same one-permit semaphore
 * before touching that cache. AppendAsync loads or creates the newest chunk, then fills it and
 * rolls over to a new chunk whenever it is full. CloseChunksAsync later flags the newest chunk as
 * last, and DeleteAsync drops the collection and clears the cache.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;
using Microsoft.Extensions.Logging;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace SollaRix.Server.Readmodel.Queries.StreamData.Chunk;

public class MongoStreamChunkWriter : IStreamChunkWriter
{
    private readonly IMongoDatabase _dataBase;
    private readonly ILogger<MongoStreamChunkWriter> _logger;
    private readonly StreamChunkSetting _setting;
    /// <summary>
    /// One permit serializes AppendAsync, CloseChunksAsync and DeleteAsync, because all read or change the
    /// shared cached chunk and filter.
    /// </summary>
    private readonly SemaphoreSlim _chunkWritingAccess = new SemaphoreSlim(1, 1);
    /// <summary>
    /// AppendAsync and CloseChunksAsync give up after 20 seconds waiting for the permit;
    /// DeleteAsync waits without a limit.
    /// </summary>
    private readonly TimeSpan _timeOut = TimeSpan.FromSeconds(20);

    /// <summary>
    /// cache for last values
    /// </summary>
    private MongoSeriesChunk? _lastChunk;

    /// <summary>
    /// Together with _lastSeriesId and _lastMeasurementId this identifies which pair _lastChunk
    /// belongs to.
    /// </summary>
    private IMongoCollection<MongoSeriesChunk>? _lastCollection;
    private Guid _lastSeriesId;
    private Guid _lastMeasurementId;

    /// <summary>
    /// used at chunk Update
    /// </summary>
    private FilterDefinition<MongoSeriesChunk>? _filter;

    private string? _lastCollectionName;

    public MongoStreamChunkWriter(ILogger<MongoStreamChunkWriter> logger, IMongoDatabase dataBase, StreamChunkSetting setting)
    {
        _logger = logger;
        _dataBase = dataBase;
        _setting = setting;
    }

    public async Task<int> AppendAsync(Guid seriesId, Guid measurementId, MeasurementValueType xValueType,
        MeasurementValueType yValueType, Queue<SeriesData> data)
    {
        // On timeout nothing is written and the queue is left untouched; -1 tells the caller no
        // chunk id is available.
        if (!await _chunkWritingAccess.WaitAsync(_timeOut).ConfigureAwait(false))
        {
            _logger.LogError("Error obtaining chunk writing access: WaitAsync(timeout:{TimeOut} sec) returned false!", _timeOut.Seconds);
            return -1;
        }
        try
        {

            // Afterwards _lastChunk, _lastCollection and _filter point at the newest non-full
            // chunk of this pair, which the non-null assertions below rely on.
            await InitValuesIfRequiredAsync(seriesId, measurementId, xValueType, yValueType)
                .ConfigureAwait(false);
            // Holds pending points for the current chunk; UpdateChunkAsync clears it after each
            // write so it can be refilled for the next chunk.
            List<SeriesData> itemsToAdd = new List<SeriesData>();
            while (data.Count != 0)
            {
                // Counts points already stored in the chunk plus pending items; pending items are flushed first
                // so a full chunk is written before the next one is created.
                if (_lastChunk!.Points.Count + itemsToAdd.Count >= _setting.ChunkSize)
                {
                    // Trace with ChunkSize 3, a stored chunk of 2 points and 4 queued items: the
                    // first item becomes pending. At the second, 2 + 1 >= 3, so that one point is
                    // written (the chunk is full at 3) and an empty chunk with the next id is
                    // created. The second, third and fourth items then stay pending and go out in
                    // the final update, leaving the new chunk full for the next call to roll over.
                    await UpdateChunkAsync(_lastCollection!, _lastChunk, itemsToAdd).ConfigureAwait(false);
                    await CreateNewChunkAsync(_lastChunk.Id + 1, _lastCollection!, xValueType, yValueType).ConfigureAwait(false);
                }
                // Items are taken out of the caller's queue, so it is empty after a successful
                // call.
                var item = data.Dequeue();
                itemsToAdd.Add(item);

            }

            //Update last Chunk
            await UpdateChunkAsync(_lastCollection!, _lastChunk!, itemsToAdd).ConfigureAwait(false);

            // Returns the id of the chunk now being filled, which CloseChunksAsync later expects
            // as chunkId; an empty queue writes nothing and still returns the current id.
            return _lastChunk!.Id;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in AppendAsync, SeriesId : {SeriesId}, MeasurementId: {MeasurementId}", seriesId,
                measurementId);
            // Any failure, including one from creating a chunk, is reported as -1 instead of being
            // thrown; the permit is still released below.
            return -1;
        }
        finally
        {
            _chunkWritingAccess.Release();
        }
    }
    /// <summary>
    /// Drops the whole per-series collection and resets the cached chunk.
    /// </summary>
    public async Task DeleteAsync(Guid seriesId , Guid measurementId)
    {
        await _chunkWritingAccess.WaitAsync().ConfigureAwait(false);
        try
        {
            // Clearing the cache makes the next AppendAsync reload, find no chunk and start again
            // at chunk 1, even for the same pair.
            _lastChunk = null;
            await _dataBase.DropCollectionAsync(GetCollectionName(seriesId, measurementId)).ConfigureAwait(false);
        }
        finally
        {
            _chunkWritingAccess.Release();
        }
    }

    /// <summary>
    /// Marks the newest chunk of the series as last and stores the attribute ids; returns false when
    /// no chunk is found.
    /// </summary>
    public async Task<bool> CloseChunksAsync(int chunkId, Guid seriesId, Guid measurementId, bool seriesFinished,
        IList<Guid> attributesFieldIds)
    {
        if (!await _chunkWritingAccess.WaitAsync(_timeOut).ConfigureAwait(false))
        {
            _logger.LogError("Error obtaining chunk writing access: CloseChunksAsync(timeout:{TimeOut} sec) returned false!", _timeOut.Seconds);
            return false;
        }
        try
        {

            _logger.LogInformation("CloseChunksAsync {SeriesId}-{MeasurementId}", seriesId, measurementId);
            var collection = _dataBase.GetCollection<MongoSeriesChunk>(GetCollectionName(seriesId, measurementId));
            // The newest chunk is the one with the highest Id; the result is null when the
            // collection is empty or missing.
            var chunk = await collection.AsQueryable().OrderByDescending(item => item.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            // When this instance is writing the same pair, the cached chunk is used instead, so
            // the cached copy carries the flags set below.
            if (_lastChunk != null && _lastSeriesId == seriesId && _lastMeasurementId == measurementId)
            {
                chunk = _lastChunk;
            }
            if (chunk != null)
            {
                // A mismatch is only logged, and the newest chunk is closed anyway.
                if (chunk.Id != chunkId)
                {
                    _logger.LogWarning("CloseChunksAsync {SeriesId}-{MeasurementId}: expected last Chunk id:{Expected}, actual chunk Id:{Found}.", seriesId, measurementId
                    ,chunkId, chunk.Id);
                }
                // The flags are set on the chunk object, which is then written by replacing the
                // whole stored document, points included.
                chunk.IsLastChunk = true;
                chunk.IsSeriesFinished = seriesFinished;
                chunk.AttributeFieldIds = attributesFieldIds.ToList();
                //Update last Chunk
                await collection.ReplaceOneAsync(item => item.Id == chunk.Id, chunk, new ReplaceOptions() { IsUpsert = true }).ConfigureAwait(false);
                return true;
            }
            _logger.LogError("CloseChunksAsync {SeriesId}-{MeasurementId}: Expected Chunk Id:{Expected}, No Chunk found!", seriesId, measurementId
                ,chunkId);
            return false;

        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unhandled Error in CloseChunksAsync");
            return false;
        }
        finally
        {
            _chunkWritingAccess.Release();
        }
    }


    #region PrivateMethods

    private async Task CreateNewChunkAsync(int chunkId, IMongoCollection<MongoSeriesChunk> collection, MeasurementValueType xValueType,
        MeasurementValueType yValueType)
    {
        try
        {
            // The logged point count takes earlier chunks as full, e.g. chunk id 3 with ChunkSize
            // 1000 reports 2000 points.
            _logger.LogTrace(
                "Creating new Document on Series {SeriesName}. Id : {ChunkId}. Series now contains {NumberOfPoints} Points",
                _lastCollectionName, chunkId, (chunkId - 1) * _setting.ChunkSize);
            // Finished, create new Document
            _lastChunk = new MongoSeriesChunk()
            {
                Id = chunkId,
                XType = xValueType,
                YType = yValueType,
                FirstTimeSpanInPoints = TimeSpan.Zero,
                LastTimeSpanInPoints = TimeSpan.Zero,
                Points = new List<SeriesData>(),
            };
            // The chunk is inserted empty right away so later UpdateChunkAsync calls have a
            // document for the filter to match.
            await collection.InsertOneAsync(_lastChunk).ConfigureAwait(false);

            // Chunk 1 is only created when a collection has no chunks, so the two reader indexes
            // are built as the collection starts.
            if (_lastChunk.Id == 1)
            {
                var indexPointInTime = new CreateIndexModel<MongoSeriesChunk>(Builders<MongoSeriesChunk>.IndexKeys.Ascending("Points.PointInTime"),
                    new CreateIndexOptions()
                    {
                        Name = "Chunk Reader PointInTime Index"
                    });
                await collection.Indexes.CreateOneAsync(indexPointInTime).ConfigureAwait(false);
                var indexTimeSpanInPoints = new CreateIndexModel<MongoSeriesChunk>(
                    Builders<MongoSeriesChunk>.IndexKeys.Descending(x => x.LastTimeSpanInPoints),
                    new CreateIndexOptions()
                    {
                        Name = "Chunk Reader Last TimeSpanInPoints Index"
                    });
                await collection.Indexes.CreateOneAsync(indexTimeSpanInPoints).ConfigureAwait(false);
            }

            // Create Filter
            _filter = Builders<MongoSeriesChunk>.Filter.Eq(x => x.Id, chunkId);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Creating new chunk failed for {SeriesName}", _lastCollectionName);
            // Clearing the cache on failure makes the next AppendAsync reload the pair from the
            // database rather than use this chunk.
            _lastChunk = null;
            throw;
        }
    }
    private async Task InitValuesIfRequiredAsync(Guid seriesId, Guid measurementId, MeasurementValueType xValueType,
        MeasurementValueType yValueType)
    {
        // On a fresh instance or after a failed load the cached chunk is null, so loading runs.
        if (_lastChunk != null && _lastSeriesId == seriesId && _lastMeasurementId == measurementId)
        {
            return;
        }
        // If collection changes, the last values will be loaded again
        _lastChunk = null;
        // The pair is recorded before loading; the reuse check above also needs _lastChunk, which
        // stays null if loading fails.
        _lastSeriesId = seriesId;
        _lastMeasurementId = measurementId;
        _lastCollectionName = GetCollectionName(seriesId, measurementId);
        _logger.LogInformation("Loading Collection {CollectionName}", _lastCollectionName);
        _lastCollection = _dataBase.GetCollection<MongoSeriesChunk>(_lastCollectionName);
        // The chunk with the highest Id is the one writing continues in.
        var chunk = await _lastCollection.AsQueryable().OrderByDescending(item => item.Id).FirstOrDefaultAsync().ConfigureAwait(false);
        if (chunk == null)
        {
            _logger.LogInformation("Collection {CollectionName} does not exists. Creating Collection 1", _lastCollectionName);
            await CreateNewChunkAsync(1, _lastCollection, xValueType, yValueType).ConfigureAwait(false);
        }
        else if (chunk.Points.Count >= _setting.ChunkSize)
        {
            // A chunk left exactly full by an earlier call is not reopened; the next id is started
            // instead.
            _logger.LogInformation("Collection {CollectionName} Chunk {ChunkId} is full. Creating new Chunk", _lastCollectionName, chunk.Id);
            await CreateNewChunkAsync(chunk.Id + 1, _lastCollection, xValueType, yValueType).ConfigureAwait(false);
        }
        else
        {
            _logger.LogInformation("Collection {CollectionName} Chunk {ChunkId} is not full. Using existing Chunk", _lastCollectionName, chunk.Id);
            // The reused chunk's points are already stored, so only new points are pushed through
            // this filter.
            _filter = Builders<MongoSeriesChunk>.Filter.Eq(x => x.Id, chunk.Id);
            _lastChunk = chunk;
        }
    }
    private async Task UpdateChunkAsync(IMongoCollection<MongoSeriesChunk> collection, MongoSeriesChunk chunk, IList<SeriesData> dataToAdd)
    {
        // An empty batch makes no database call and leaves the chunk's time bounds unchanged.
        if (dataToAdd.Count == 0)
        {
            return;
        }
        chunk.Points.AddRange(dataToAdd);
        // The first time bound is set once, from the first batch added to the chunk, while the
        // last bound moves to each batch's final point.
        if (chunk.FirstTimeSpanInPoints == TimeSpan.Zero) chunk.FirstTimeSpanInPoints = dataToAdd.First().PointInTime;
        chunk.LastTimeSpanInPoints = dataToAdd.Last().PointInTime;
        // Pushes only the new batch, so the in-memory copy and the stored document grow by the
        // same points.
        await collection.FindOneAndUpdateAsync(_filter!,
                Builders<MongoSeriesChunk>.Update.PushEach(item => item.Points, dataToAdd)
                    .Set(item => item.FirstTimeSpanInPoints, chunk.FirstTimeSpanInPoints)
                    .Set(item => item.LastTimeSpanInPoints, chunk.LastTimeSpanInPoints))
            .ConfigureAwait(false);
        // Clearing the caller's list lets AppendAsync reuse it for the next chunk.
        dataToAdd.Clear();
    }

    private string GetCollectionName(Guid seriesId, Guid measurementId)
    {
        // Format N writes each Guid as 32 hex digits without hyphens, giving names like series-<32
        // hex>-<32 hex>.
        return $"series-{seriesId:N}-{measurementId:N}";
    }


  
    #endregion
}
