/*
 * Wraps a payload of any type together with a string document id.
 */
using MongoDB.Bson;

namespace SollaRix.Server.Readmodel.Queries.MongoDb;

public class MongoIdDocument<T>
{
    public T Payload { get; set; } = default!;
    public string Id { get; set; } = default!;
}
