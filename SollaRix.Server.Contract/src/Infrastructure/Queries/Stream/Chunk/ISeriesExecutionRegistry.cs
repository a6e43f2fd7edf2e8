/*
 * Looks up the processor for a series within a measurement.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public interface ISeriesExecutionRegistry
{
    ISeriesExecutionProcessor GetProcessor(Guid seriesId, Guid measurementId);
}
