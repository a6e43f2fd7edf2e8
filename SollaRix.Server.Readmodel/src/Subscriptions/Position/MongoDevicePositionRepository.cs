/*
 * Stores device positions in the positions-device collection, one document per name chosen by the
 * caller. A missing document reads as a save point with a null Position and an empty
 * LastProcessedId. ResetAsync deletes the document and returns that same default. Both setters
 * first read the current document or the default, then upsert it with the new values.
 * SetLastPosition and SetLastPositionAsync differ only in whether they block.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using Microsoft.Extensions.Logging;
using MongoDB.Driver;

namespace SollaRix.Server.Readmodel.Subscriptions.Position
{
    public class MongoDevicePositionRepository : IDevicePositionRepository
    {
        private readonly ILogger<MongoDevicePositionRepository> _logger;
        private readonly IMongoCollection<DevicePositionSavePoint> _positionCollection;

        public MongoDevicePositionRepository(ILogger<MongoDevicePositionRepository> logger, IMongoDatabase dataBase)
        {
            _logger = logger;

            _positionCollection = dataBase.GetCollection<DevicePositionSavePoint>("positions-device");
        }

        public async Task<DevicePositionSavePoint> ResetAsync(string name)
        {
            _logger.LogDebug("Resetting Position {PositionName}", name);
            
            // Only the stored document is removed; the returned default is not written, so the
            // name stays absent until a setter runs.
            await _positionCollection.DeleteOneAsync(item => item.Id == name).ConfigureAwait(false);

            return new DevicePositionSavePoint {Id = name, Position = null, LastProcessedId = Guid.Empty};
        }

        public Task DeleteAsync(string startWith)
        {
            // Removes every document whose id begins with the given prefix, so a group of names
            // sharing a common prefix is cleared in one call.
            return _positionCollection.DeleteManyAsync(item => item.Id.StartsWith(startWith));
        }

        public DevicePositionSavePoint GetLastPosition(string name)
        {
            // The existence check comes before the fetch, so a name with no document yields a
            // fresh default rather than null.
            if (!_positionCollection.AsQueryable().Any(item => item.Id == name))
                return new DevicePositionSavePoint {Id = name, Position = null, LastProcessedId = Guid.Empty};
            
            return _positionCollection.AsQueryable().FirstOrDefault(item => item.Id == name);
        }

        public Task SetLastPositionAsync(string name, ulong versionNumber, Guid processedId)
        {
            var savePoint = GetLastPosition(name);
            savePoint.Position = versionNumber;
            savePoint.LastProcessedId = processedId;

            return _positionCollection.ReplaceOneAsync(
                item => item.Id == name,
                savePoint,
                new ReplaceOptions {IsUpsert = true});
        }

        public void SetLastPosition(string name, ulong versionNumber, Guid processedId)
        {
            var savePoint = GetLastPosition(name);
            savePoint.Position = versionNumber;
            savePoint.LastProcessedId = processedId;

            _positionCollection.ReplaceOne(
                item => item.Id == name,
                savePoint,
                new ReplaceOptions {IsUpsert = true});
        }
    }
}
