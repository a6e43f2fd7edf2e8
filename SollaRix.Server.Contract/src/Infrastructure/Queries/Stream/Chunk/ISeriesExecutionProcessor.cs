using System.Threading.Channels;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

/// <summary>
/// Stellt die Datenpunkte der Datenreihe zur Verfügung
/// </summary>
public interface ISeriesExecutionProcessor
{
    /// <summary>
    /// Live points are read here once import from the event store is done.
    /// </summary>
    ChannelReader<SeriesData> LiveReader { get; }
    bool HasImportedAllEventStoreEvents { get; }
    bool IsTransferring { get; }
    /// <summary>
    /// These flags tell whether import, transfer and measurement are complete.
    /// </summary>
    bool IsMeasurementFinished { get; }
}
