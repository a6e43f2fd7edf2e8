/*
 * Persists how far a read model of type TReadModel has processed, as one document per read model
 * type in the shared positions-readmodel collection. GetLastPosition returns the in-memory copy
 * once SetLastPositionAsync has stored one. Before that it reads the database, or falls back to
 * position -1 when no document exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using MongoDB.Driver;

namespace SollaRix.Server.Readmodel.Subscriptions.Position;

    public class MongoAggregatePositionRepository<TReadModel> : IAggregatePositionRepository<TReadModel>
    {
        /// <summary>
        /// Document id; for example, a read model class named Order gives Order-position.
        /// </summary>
        private readonly string _name;
        private readonly IMongoCollection<PositionSavePoint> _positionCollection;
        private PositionSavePoint _lastPositionSavePoint;

        public MongoAggregatePositionRepository(IMongoDatabase dataBase)
        {
            var dbName = typeof(TReadModel).Name;
            _name = $"{dbName}-position";
            _positionCollection = dataBase.GetCollection<PositionSavePoint>("positions-readmodel");
        }

        public PositionSavePoint GetLastPosition()
        {
            PositionSavePoint savePoint;
            // The cache is filled only by SetLastPositionAsync, so until the first write every
            // call queries the collection.
            if (_lastPositionSavePoint is null)

                if (_positionCollection.AsQueryable().Any(item => item.Id == _name))
                    savePoint = _positionCollection.AsQueryable().FirstOrDefault(item => item.Id == _name);
                else
                    savePoint = new PositionSavePoint
                    {
                        Position = -1, // always lower
                        Id = _name
                    };
            else
                savePoint = _lastPositionSavePoint;

            return savePoint;
        }

        public Task SetLastPositionAsync(long value, Guid processedId)
        {
            var lastPositionSavePoint = new PositionSavePoint {Id = _name, Position = value, LastProcessedId = processedId};
            // Cached before the write is awaited, so GetLastPosition reports the new value at
            // once.
            _lastPositionSavePoint = lastPositionSavePoint;

            return _positionCollection.ReplaceOneAsync(
                item => item.Id == _name,
                lastPositionSavePoint,
                new ReplaceOptions {IsUpsert = true});
        }
    }
