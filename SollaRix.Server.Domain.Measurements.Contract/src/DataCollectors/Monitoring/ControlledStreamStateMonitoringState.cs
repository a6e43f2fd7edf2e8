/*
 * Names monitoring states for a controlled stream; members are numbered 0 to 9, so the default is
 * Initializing.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

public enum ControlledStreamStateMonitoringState
{
    Initializing,
    Connected,
    Disconnected,
    Backpressure,
    StorageFull,
    Null,
    New,
    Written,
    NoRead,
    Deleted,
}
