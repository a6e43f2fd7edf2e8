/*
 * Holds shared string constants: entity names that label domain records, plus the log and variable
 * file names and the field keys read from each log entry.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;

public static class ScriptExecutionConstants
{
    /// <summary>
    /// These are compile-time constants copied into callers, so changing a value requires
    /// rebuilding every dependent assembly.
    /// </summary>
    public const string DataCollectorEntityName = "DataCollector";
    public const string ScriptExecutionEntityName = "ScriptExecution";
    public const string ScriptExecutionOutputEntityName = "ScriptExecutionOutput";
    public const string ChartsTemplatesEntityName = "ChartsTemplates";
    public const string DataViewsEntityName = "DataView";
    public const string ExperimentEntityName = "Experiment";

    public const string LogFileName = "log.txt";
    /// <summary>
    /// The time field uses the short key "t", unlike severity and message.
    /// </summary>
    public const string LogTimeFieldName = "t";
    public const string LogSeverityFieldName = "severity";
    public const string LogMessageFieldName = "message";
    public const string InputVariablesFileName = "Input-Variables.txt";
    public const string OutputVariablesFileName = "Output-Variables.txt";
}
