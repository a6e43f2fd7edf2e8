namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;

public enum TimeResolutionEnum
{
    /// <summary>
    /// Ordered from finest to coarsest resolution.
    /// </summary>
    Seconds,
    Minutes,
    Hours
}
