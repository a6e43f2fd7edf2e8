/*
 * Maps one chunk document in a per-series, per-measurement collection: a list of points, their
 * first and last point times, value types, attribute field ids and two completion flags.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Readmodel.Queries.StreamData.Chunk;

public class MongoSeriesChunk
{
    public int Id { get; set; }
    public bool IsLastChunk { get; set; }
    public bool IsSeriesFinished { get; set; }
    public MeasurementValueType XType { get; set; } 
    public MeasurementValueType YType { get; set; } 
    public TimeSpan LastTimeSpanInPoints { get; set; }
    public TimeSpan FirstTimeSpanInPoints { get; set; }
    public List<SeriesData> Points { get; set; } = new();
    public List<Guid> AttributeFieldIds { get; set; } = new();
}
