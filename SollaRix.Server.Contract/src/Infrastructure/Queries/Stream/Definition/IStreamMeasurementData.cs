namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Definition;

/// <summary>
/// Typed client of the measurement data hub. The hub only streams to clients on request
/// (GetTimestampStreamReader), so it calls no client method.
/// </summary>
public interface IStreamMeasurementData
{
}
