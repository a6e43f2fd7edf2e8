namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public enum TimeResolutionEnum
{
    /// <summary>
    /// Ordered from finest to coarsest resolution.
    /// </summary>
    Seconds = 0,
    Minutes = 1,
    Hours = 2,

    /// <summary>
    /// No default resolution chosen yet (an hour document picks one once it has enough values).
    /// </summary>
    None = 3,

    /// <summary>
    /// Seconds, kept while a stream is short; the time writer coarsens it to minutes once the
    /// stream has more than ten hours.
    /// </summary>
    SekundeCache = 4,

    /// <summary>Same as Seconds (name used by the time stream writer).</summary>
    Sekunde = Seconds,

    /// <summary>Same as Minutes (name used by the time stream writer).</summary>
    Minute = Minutes
}
