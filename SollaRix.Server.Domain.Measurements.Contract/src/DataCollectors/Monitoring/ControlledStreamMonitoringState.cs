/*
 * Record wrapping one settable stream state for monitoring snapshots.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

public record ControlledStreamMonitoringState
{
  public ControlledStreamStateMonitoringState State { get; set; }
}
