/*
 * Writes time-stamped values into hourly documents, using one MongoDB collection per stream.
 * WriteAsync walks the values in order and keeps a single in-memory hour document. It adds each
 * value through the aggregate functions, and saves the document by upsert whenever the hour key
 * changes and once at the end. SaveDocumentAsync may switch every stored hour from SekundeCache to
 * Minute resolution once the collection holds more than ten documents.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace SollaRix.Server.Readmodel.Queries.StreamData.Time;

public class MongoStreamTimeWriter<T> : IStreamTimeWriter<T>where T : IStreamTimeValue
{
    private readonly IMongoDatabase _dataBase;

    public MongoStreamTimeWriter(IMongoDatabase dataBase)
    {
        _dataBase = dataBase;
    }

    public async Task WriteAsync(Guid streamTimeId, IEnumerable<T> values, IList<IStreamTimeAggregate<T>> aggregateFunctions)
    {
        var collection = _dataBase.GetCollection<StreamTimeHour<T>>(GetCollectionName(streamTimeId));

        StreamTimeHour<T>? existingDocument = null;

        // Only one hour document is held at a time, so values are grouped into consecutive runs
        // that share the same hour key.
        foreach (var timeValue in values)
        {
            var reducedtoHour = StreamTimeHour<T>.GetHourKey(timeValue.Date);

            if (existingDocument == null)
            {
                // Only the first value triggers a lookup. SingleOrDefaultAsync throws if more than
                // one stored document has this hour.
                var existingDocumentDataBase = await collection.AsQueryable().SingleOrDefaultAsync(item => item.Hour == reducedtoHour).ConfigureAwait(false);
                // A new document already holds timeValue from CreateHourDocument, so Add is called
                // only for a loaded one. New documents start at Sekunde resolution.
                existingDocument = existingDocumentDataBase ?? CreateHourDocument(aggregateFunctions, timeValue, TimeResolutionEnum.Sekunde);
                if (existingDocumentDataBase != null)
                {
                    existingDocument.Add(timeValue, aggregateFunctions);
                }
            }
            else if(existingDocument.Hour != reducedtoHour)
            {
                // The finished hour is saved before moving on. The next hour then inherits its
                // DefaultResolution, which SaveDocumentAsync may just have switched to Minute.
                await SaveDocumentAsync(collection, existingDocument).ConfigureAwait(false);
                
                existingDocument = CreateHourDocument(aggregateFunctions, timeValue, existingDocument.DefaultResolution);
            }
            else
            {
                existingDocument.Add(timeValue, aggregateFunctions);
            }
        }

        // The last open hour is saved here. An empty values sequence saves nothing.
        if (existingDocument != null)
        {
            await SaveDocumentAsync(collection, existingDocument).ConfigureAwait(false);
        }
    }

    private string GetCollectionName(Guid streamTimeId)
    {
        return $"streamtime-{streamTimeId:N}";
    }

    private static async Task SaveDocumentAsync(IMongoCollection<StreamTimeHour<T>> collection, StreamTimeHour<T> existingDocument)
    {
        // Example: with 11 stored hours and a SekundeCache document, 11 > 10, so this document and
        // every stored hour not already at Minute are set to Minute before the upsert.
        if (existingDocument.DefaultResolution == TimeResolutionEnum.SekundeCache)
        {
            var countAsync = await collection.AsQueryable().CountAsync().ConfigureAwait(false);
            if (countAsync > 10)
            {
                existingDocument.DefaultResolution = TimeResolutionEnum.Minute;
                var update = Builders<StreamTimeHour<T>>.Update.Set(field => field.DefaultResolution, TimeResolutionEnum.Minute);
                await collection.UpdateManyAsync(hour => hour.DefaultResolution != TimeResolutionEnum.Minute, update).ConfigureAwait(false);
            }
        }

        // The upsert is keyed on Hour. It inserts a new hour or replaces the stored document for
        // that hour completely.
        await collection.ReplaceOneAsync(item => item.Hour == existingDocument.Hour, existingDocument, new ReplaceOptions { IsUpsert = true }).ConfigureAwait(false);
    }

    /// <summary>
    /// This runs synchronously; the resolution is set after Add, so Add sees the
    /// default value.
    /// </summary>
    private static StreamTimeHour<T> CreateHourDocument(IList<IStreamTimeAggregate<T>> aggregateFunctions, T point, TimeResolutionEnum defaultResolution)
    {
        var documentHour = new StreamTimeHour<T>();
        documentHour.Add(point, aggregateFunctions);
        documentHour.DefaultResolution = defaultResolution;
        
        return documentHour;
    }
}
