/*
 * Stores a CircularBuffer<T> in MongoDB as one BSON string that holds its Json.NET JSON text, and
 * rebuilds the buffer from that string on read. Serialize and Deserialize must stay symmetric:
 * whatever shape Json.NET writes is what it parses back.
 */
using SollaRix.Server.Contract.Infrastructure.Tools;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using Newtonsoft.Json;

namespace SollaRix.Server.Readmodel.Queries.MongoDb;

public class CircularBufferSerializer<T> : SerializerBase<CircularBuffer<T>>
{
    public override void Serialize(BsonSerializationContext context,BsonSerializationArgs args,CircularBuffer<T>? value)
    {
        // A null buffer becomes the JSON text "null", which Deserialize turns back into null.
        var json = JsonConvert.SerializeObject(value);
        context.Writer.WriteString(json);
    }

    public override CircularBuffer<T>? Deserialize(BsonDeserializationContext context,
        BsonDeserializationArgs args)
    {
        var circularBuffer =
            JsonConvert.DeserializeObject<CircularBuffer<T>>(context.Reader.ReadString());
        return circularBuffer;
    }
}
