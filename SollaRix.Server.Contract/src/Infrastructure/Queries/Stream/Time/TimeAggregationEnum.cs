/*
 * How values in a time span are combined: none, max, min, average or count.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public enum TimeAggregationEnum
{
    None,
    Max,
    Min,
    Average,
    Count
}
