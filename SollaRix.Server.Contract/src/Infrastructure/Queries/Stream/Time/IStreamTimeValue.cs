/*
 * A value in a time stream, placed by its DateTimeOffset date.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public interface IStreamTimeValue
{
    DateTimeOffset Date { get; set; }
}
