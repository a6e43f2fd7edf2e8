/*
 * Wraps a readmodel for MongoDB storage and uses the readmodel's ResponseId as the document id, so
 * each response maps to one document.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using MongoDB.Bson.Serialization.Attributes;

namespace SollaRix.Server.Readmodel.Queries.MongoDb;

public class MongoObjectDocument<TReadmodel>
    where TReadmodel : IResponse
{
    private TReadmodel _payload;

    public MongoObjectDocument(TReadmodel payload)
    {
        Payload = payload;
    }
    /// <summary>
    /// is derived from Readmodel.ResponseId
    /// </summary>
    [BsonId]
    public string Id { get; private set; }
    public TReadmodel Payload
    {
        get => _payload;
        private set
        {
            _payload = value;
            // Id is only assigned here, so it always follows the current payload's ResponseId as
            // text.
            Id = _payload.ResponseId.ToString();
        }
    }
}
