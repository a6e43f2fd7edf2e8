/*
 * Turns the in-memory state of a script data collector into monitoring contract objects for
 * operators. The public `ToMonitoring` on the collector state is the entry point. It hands the
 * running export, each output and each output's stream to the smaller mappers below, and adds a
 * dump of the supplied `MetricsCollector`. The two enum mappers translate domain enum values to
 * contract values one to one, and fall back to a fixed contract value for anything they do not
 * list.
 */
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Metrics;
using SollaRix.Server.Utils.Server.StreamControl;
using System.Collections.Generic;
using System.Linq;
using MonitoringState = SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring.ScriptDataCollectorForScriptExecutionMonitoringState;
using OutputState = SollaRix.Server.Domain.Measurements.Contract.DataCollectors.Monitoring.ScriptDataCollectorForScriptExecutionOutputMonitoringState;


namespace SollaRix.Server.Domain.Measurements.DataCollectors.Monitoring;

public static class ScriptDataCollectorStateMonitoringExtensions
{
    /// <summary>
    /// Builds a read-only snapshot of one collector for operators; the collector state itself is
    /// never changed.
    /// </summary>
    public static MonitoringState ToMonitoring(this ScriptDataCollectorForScriptExecutionState state, MetricsCollector metrics)
    {
        var src = state.ScriptExecution.TestCell;
        // The snapshot carries a copy of the test cell with -1 in the second position and an empty
        // composition, so the composition of the execution never goes into the monitoring output.
        var sec = new ScriptExecutionTestCell(
            src.TestCellId,
            -1,
            src.CellTag,
            src.PatCellType,
            new ScriptExecutionComposition([])
        );

        // The execution is converted with the stripped test cell and two empty collection
        // arguments. The metrics are dumped at the moment of the call, so the snapshot shows the
        // counters as they were then.
        return new MonitoringState
        {
            RunningExport = state.RunningExport.ToMonitoring(),
            DeletionRequested = state.DeletionRequested,
            DeletionCompleted = state.DeletionCompleted,
            ScriptExecution = state.ScriptExecution.ToDto(sec, [], []),
            StateDescription = state.StateDescription,
            Metrics = metrics.DumpToObject(),

            Outputs = MapOutputs(state)
        };
    }

    /// <summary>
    /// Keys are copied unchanged and each value goes through `MapOutput`. An empty `Outputs` gives
    /// an empty dictionary, and a repeated key in the source would make `ToDictionary` throw.
    /// </summary>
    private static IDictionary<string, OutputState> MapOutputs(ScriptDataCollectorForScriptExecutionState state)
        => state.Outputs.ToDictionary(kvp => kvp.Key, kvp => MapOutput(kvp.Value));

    private static OutputState MapOutput(ScriptDataCollectorForScriptExecutionOutputState src)
    {
        // Flags and line counters are copied as they are. The output itself goes through the
        // `ScriptExecutionOutput` mapper, and the stream goes through `MapStream`.
        return new OutputState
        {
            DeletionOnControllerRequested = src.DeletionOnControllerRequested,
            Output = src.Output.ToMonitoring(),
            NextExpectedLineNumber = src.NextExpectedLineNumber,
            BrokenImport = src.BrokenImport,
            Stream = MapStream(src.Stream),
            IgnoreMissingLineNumbers = src.IgnoreMissingLineNumbers,
        };
    }

    private static Contract.DataCollectors.Monitoring.ControlledStreamMonitoringState? MapStream(IControlledStream? stream)
    {
        // Outputs without an open stream are reported with a null Stream rather than a placeholder
        // state.
        if (stream == null)
        {
            return null;
        }

        // Only the stream's state is exposed, translated through the `ControlledStreamState`
        // mapper below.
        return new Contract.DataCollectors.Monitoring.ControlledStreamMonitoringState
        {
            State = stream.State.ToMonitoring()
        };
    }

    public static Contract.DataCollectors.Monitoring.ScriptDataCollectorReExportMonitoringState? ToMonitoring(this ScriptDataCollectorReExportState src)
    {
        // This is an extension method, so it can be called on a null reference; an execution with
        // no running export yields a null RunningExport in the snapshot.
        if (src == null)
        {
            return null;
        }

        // The values are passed by position, so their order must match the parameters of the
        // contract constructor: file name, first line, last line, percent.
        return new Contract.DataCollectors.Monitoring.ScriptDataCollectorReExportMonitoringState(
            src.FileName,
            src.FromLineNumber,
            src.ToLineNumber,
            src.Percent
        );
    }

    public static Contract.DataCollectors.Monitoring.ScriptExecutionOutputMonitoringState ToMonitoring(this ScriptExecutionOutput src)
    {
        // The import state is translated through the enum mapper below.
        return new Contract.DataCollectors.Monitoring.ScriptExecutionOutputMonitoringState
        {
            ImportState = src.ImportState.ToMonitoring(),
            ExportComplete = src.ExportComplete,
            Fields = src.Fields.Select(f => f.ToDto()).ToArray(),
            Name = src.Name,
            ScriptExecutionId = src.ScriptExecutionId
        };
    }

    /// <summary>
    /// Each listed member maps to the contract member of the same name. Any other value, such as an
    /// integer cast to the enum, is reported as Written instead of throwing.
    /// </summary>
    public static Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState ToMonitoring(this ControlledStreamState state)
        => state switch
        {
            ControlledStreamState.Null => Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState.Null,
            ControlledStreamState.New => Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState.New,
            ControlledStreamState.Written => Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState.Written,
            ControlledStreamState.NoRead => Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState.NoRead,
            ControlledStreamState.Deleted => Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState.Deleted,

            _ => Contract.DataCollectors.Monitoring.ControlledStreamStateMonitoringState.Written
        };

    /// <summary>
    /// Listed members map by name. Any value not listed here is reported as InProgress, so the
    /// mapper never throws on an unexpected import state.
    /// </summary>
    public static Contract.DataCollectors.Monitoring.ScriptExecutionOutputImportMonitoringState ToMonitoring(this ScriptExecutionOutputImportState state)
        => state switch
        {
            ScriptExecutionOutputImportState.InProgress => Contract.DataCollectors.Monitoring.ScriptExecutionOutputImportMonitoringState.InProgress,
            ScriptExecutionOutputImportState.Done => Contract.DataCollectors.Monitoring.ScriptExecutionOutputImportMonitoringState.Done,
            ScriptExecutionOutputImportState.Canceled => Contract.DataCollectors.Monitoring.ScriptExecutionOutputImportMonitoringState.Canceled,

            _ => Contract.DataCollectors.Monitoring.ScriptExecutionOutputImportMonitoringState.InProgress
        };
}
