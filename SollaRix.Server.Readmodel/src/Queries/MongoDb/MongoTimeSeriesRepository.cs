/*
 * Keeps each time series of T in its own MongoDB collection, named from the type name and the
 * series id in 32-digit hex form. Reading, appending and deleting all build this same name, so
 * changing the pattern in one method orphans data for the others.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using MongoDB.Driver;

namespace SollaRix.Server.Readmodel.Queries.MongoDb;

public class MongoTimeSeriesRepository<T> : ITimeSeriesReader<T>, ITimeSeriesWriter<T> where T : ITimeSeriesResponse
{
    private readonly IMongoDatabase _dataBase;

    public MongoTimeSeriesRepository(IMongoDatabase dataBase)
    {
        this._dataBase = dataBase;
    }

    public IQueryable<T> Get(Guid id)
    {
        var collection = _dataBase.GetCollection<T>($"timeseries-{typeof(T).Name}-{id:N}");
        // An empty or not yet created collection gives back an in-memory empty query instead of a
        // database-backed one.
        if (collection.AsQueryable().Any() == false)
        {
            return new List<T>().AsQueryable();
        }

        return collection.AsQueryable();
    }

    public Task AppendAsync(T dto)
    {
        // The id is read from the record, so it must equal the id callers later pass to Get or
        // DeleteAsync.
        var collection = _dataBase.GetCollection<T>($"timeseries-{typeof(T).Name}-{dto.TimeSeriesId:N}");
        return collection.InsertOneAsync(dto);
    }

    public Task DeleteAsync(Guid id)
    {
        return _dataBase.DropCollectionAsync($"timeseries-{typeof(T).Name}-{id:N}");
    }
}
