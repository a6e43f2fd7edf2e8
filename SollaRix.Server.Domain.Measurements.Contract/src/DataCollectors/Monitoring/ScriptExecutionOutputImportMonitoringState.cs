/*
 * Names three import states; InProgress is 0 and so the default.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring;

public enum ScriptExecutionOutputImportMonitoringState
{
    InProgress,
    Done,
    Canceled,
}
