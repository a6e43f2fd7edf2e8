/*
 * Reads and writes one readmodel type in its own MongoDB collection. The collection is named from
 * the type and can be switched through CollectionName, which rebinds the handle that every later
 * call uses. Reads return IQueryable so callers can compose filters, and HasFlags adds a bitwise
 * enum filter. Writes insert, upsert or delete by ResponseId, drop the whole collection, or build
 * indexes from IndexOptions.
 */
using System.Linq.Expressions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using Microsoft.Extensions.Logging;
using MongoDB.Driver;

namespace SollaRix.Server.Readmodel.Queries.MongoDb;

public class MongoReadModelRepository<TReadmodel> : IReadModelReader<TReadmodel>,
    IReadmodelDatabase,
    IReadModelWriter<TReadmodel>
    where TReadmodel : IResponse
{
    private readonly ILogger<MongoReadModelRepository<TReadmodel>> _logger;
    private readonly IMongoDatabase _dataBase;
    /// <summary>
    /// holds Collection , if collection name is set directly
    /// </summary>
    private IMongoCollection<TReadmodel> _dataCollection = null!;
    private string _collectionName = null!;

    #region Properties

    /// <summary>
    /// sets also Collection name
    /// </summary>
    public string CollectionName
    {
        get => _collectionName;
        set
        {
            _collectionName = value;
            // Reassigning the name is the only way the handle changes; getting a handle does not
            // create the collection on the server, which appears on the first write.
            _dataCollection = _dataBase.GetCollection<TReadmodel>(_collectionName);
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Shared by every UpsertAsync call: with IsUpsert, a replace that matches nothing inserts the
    /// document instead.
    /// </summary>
    private readonly ReplaceOptions _options = new ReplaceOptions() { IsUpsert = true };

    #endregion

    #region constructor

    public MongoReadModelRepository(ILogger<MongoReadModelRepository<TReadmodel>> logger, IMongoDatabase dataBase)
    {
        _logger = logger;
        _dataBase = dataBase;
        // Goes through the property setter so _dataCollection is bound before any method runs; a
        // readmodel type named Foo is stored in "data-Foo".
        CollectionName = "data-" + typeof(TReadmodel).Name;
    }

    #endregion

    #region Public - IReadModelReader

    /// <summary>
    /// Get data as Lazy-Queryable type
    /// </summary>
    /// <returns>Data as IQueryable</returns>
    public IQueryable<TReadmodel> Get()
    {
        // An empty collection yields an in-memory empty queryable, so callers then run LINQ to
        // Objects rather than a MongoDB query; the check costs one server round trip per call.
        if (!_dataCollection.AsQueryable().Any())
        {
            return new List<TReadmodel>().AsQueryable();
        }
        return _dataCollection.AsQueryable();
    }
    
    /// <summary>
    /// Keeps the items whose enum property has any of the given flags set.
    /// </summary>
    public IQueryable<TItem> HasFlags<TItem, TProperty, TEnum>(IQueryable<TItem> items,
        Expression<Func<TItem, TProperty>> itemPropertyExpression, params TEnum[] enumValues) where TEnum : Enum
    {
        // ORs all given values into one mask, e.g. values 1 and 4 give mask 5; with no values the
        // mask is 0 and every item is filtered out.
        var mask = enumValues.Aggregate(0L, (flags, value) => flags | Convert.ToInt64(value));
        // The property is converted to long so it can be combined with the long mask.
        var property = Expression.Convert(itemPropertyExpression.Body, typeof(long));
        // Keeps an item when property AND mask is not 0; with mask 5, a value of 6 (6 & 5 = 4) is
        // kept and a value of 2 (2 & 5 = 0) is dropped.
        var anyFlagSet = Expression.NotEqual(Expression.And(property, Expression.Constant(mask)), Expression.Constant(0L));
        // Reuses the caller's lambda parameter so the new body binds to the same item variable.
        return items.Where(Expression.Lambda<Func<TItem, bool>>(anyFlagSet, itemPropertyExpression.Parameters));
    }

    #endregion

    #region Public - IReadModelWriter
    /// <summary>
    /// InsertMany in database
    /// </summary>
    /// <param name="dtos">List of type T</param>
    /// <returns>Task</returns>
    public Task InsertManyAsync(IEnumerable<TReadmodel> dtos)
    {

        return _dataCollection.InsertManyAsync(dtos);
    }
    #endregion

    #region IReadModelWriter
    
    /// <summary>
    /// Upsert model in database, matched by its ResponseId
    /// </summary>
    /// <param name="dto">Type model to insert</param>
    /// <returns>Task</returns>
    public Task UpsertAsync(TReadmodel dto)
    {
        // Matches on ResponseId, so the stored document with the same ResponseId is replaced, or
        // the readmodel is inserted when none exists.
        return _dataCollection.ReplaceOneAsync(item => item.ResponseId == dto.ResponseId, dto, _options);
    }

    /// <summary>
    /// Asynchronously delete a single T, matched by its ResponseId
    /// </summary>
    /// <param name="dto">Type to delete</param>
    /// <returns>Task</returns>
    public Task DeleteAsync(TReadmodel dto)
    {
        // Removes at most one document with the given ResponseId; no match leaves the collection
        // unchanged.
        return _dataCollection.DeleteOneAsync(item => item.ResponseId == dto.ResponseId );
    }
    #endregion

    public Task DeleteAllAsync()
    {
        // Drops the collection together with its indexes; the cached handle stays usable and the
        // next write creates the collection again.
        return _dataBase.DropCollectionAsync(CollectionName);
    }

    public void CreateIndex(IndexOptions<TReadmodel> options)
    {
        var index = new IndexKeysDefinitionBuilder<TReadmodel>();
        IndexKeysDefinition<TReadmodel>? field = null;
        var indexStr = new CreateIndexOptions()
        {
            Sparse = options.IsSparse,
            Unique = options.IsUnique,
            Name = options.Name
        };
        // Fields are chained in list order into one compound key, e.g. A ascending then B
        // descending gives {A: 1, B: -1}; the first field starts from the builder and later ones
        // extend the running definition.
        foreach (var idx in options.IndexFields)
        {
            field = idx.Direction switch
            {
                IndexDirection.Ascending => field == null ? index.Ascending(idx.Expression) : field.Ascending(idx.Expression),
                IndexDirection.Descending => field == null ? index.Descending(idx.Expression) : field.Descending(idx.Expression),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        // Blocking call; the index name the server returns is logged.
        var indexName = _dataCollection.Indexes.CreateOne(new CreateIndexModel<TReadmodel>(field, indexStr));
        _logger.LogInformation("Index Creation on Readmodel {Type} resulted in {Result}", CollectionName, indexName);
    }

    private static string GetPropertyName<TClass, TProperty>(Expression<Func<TClass, TProperty>> entityPropertyExpression)
    {
        var propertify = (MemberExpression) entityPropertyExpression.Body;
        return propertify.Member.Name;
    }
}
