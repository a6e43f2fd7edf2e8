/*
 * Stores and reads per-stream position save points in a MongoDB collection, keyed by the string
 * form of the stream key. A read returns the caller's position when it isn't -1, otherwise the
 * stored document, otherwise a new save point holding -1. Writes upsert by that key, and a reset
 * deletes the document so the next read falls back to -1.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;
using MongoDB.Driver;

namespace SollaRix.Server.Readmodel.Subscriptions.Position;

public class MongoStreamPositionRepository : IStreamPositionRepository
{
    private readonly ILogger<MongoStreamPositionRepository> _logger;
    private readonly IMongoCollection<PositionSavePoint> _positionCollection;

    public MongoStreamPositionRepository(IMongoDatabase dataBase, ILogger<MongoStreamPositionRepository> logger)
    {
        _logger = logger;
        _positionCollection = dataBase.GetCollection<PositionSavePoint>("positions-exports");
    }

    public PositionSavePoint GetLastPosition(StreamPositionPrimaryKey key, long position = -1)
    {
        //if it's not the position from the event handling then read it from db or return default
        PositionSavePoint? lastSavePoint = null;
        // A position of -1 means "none given", so for example passing 42 returns a save point with
        // Position 42 without querying the database.
        if (position != -1)
        {
            lastSavePoint = new PositionSavePoint { Id = key.ToString(), Position = position };
        }
        else if (_positionCollection.AsQueryable().Any(item => item.Id == key.ToString()))
        {
            lastSavePoint = _positionCollection.AsQueryable().Single(item => item.Id == key.ToString());
        }
        else
        {
            // Position is -1 in this branch, so a key with no stored document reads back as -1.
            lastSavePoint = new PositionSavePoint { Id = key.ToString(), Position = position };
        }

        _logger.LogDebug("GetPosition returned {@Position} ", lastSavePoint);
        return lastSavePoint;
    }

    public Task SetLastPositionAsync(StreamPositionPrimaryKey key, PositionSavePoint savePoint)
    {
        // With upsert, the first save for a key inserts the document and later saves replace it.
        var replaceOptions = new ReplaceOptions() { IsUpsert = true };
        return _positionCollection.ReplaceOneAsync(item =>
                item.Id == key.ToString(),
            savePoint,
            replaceOptions);
    }

    public async Task ResetPositionAsync(StreamPositionPrimaryKey key)
    {
        // After this delete, GetLastPosition called without a position returns the -1 default for
        // the key.
        if (_positionCollection.AsQueryable().Any(item => item.Id == key.ToString()))
        {
            await _positionCollection.DeleteOneAsync(item => item.Id == key.ToString()).ConfigureAwait(false);
            return;
        }

        return;
    }
}
