/*
 * Anything that carries a point in time as a DateTimeOffset.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public interface IStreamTimePoint
{
    DateTimeOffset TimePoint { get; set; }
}
