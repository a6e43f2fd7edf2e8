/*
 * Severities rank upward from None at 0 to Fatal at 6.
 */
namespace SollaRix.Server.Contract.Logging;

public enum LogSeverity
{
    None,
    Trace,
    Debug,
    Info,
    Warning,
    Error,
    Fatal
}
