/*
 * Severity levels numbered 2 to 5, so a default LogSeverity is 0, which has no name.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;

public enum LogSeverity
{
    Debug = 2,
    Info = 3,
    Warning = 4,
    Error = 5,
}
