/*
 * Severity of an operation detail; Trace and Information alias Debug and Info.
 */
namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

public enum OperationLogSeverity
{
    Debug = 2,
    Info = 3,
    Warning = 4,
    Error = 5,
    Trace = Debug,
    Information = Info,
}
