/*
 * Holds collection state for one script execution output: its controller, the output and its
 * fields, a query context keyed by execution id and output name, and status flags.
 */
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.DataCollectors.State;

public class ScriptExecutionDataCollectorOutputState
{
    public ScriptExecutionDataCollectorOutputState(Guid controllerId, ScriptExecutionOutput scriptExecutionOutput)
    {
        ControllerId = controllerId;
        Output = scriptExecutionOutput;
        // Built once from the constructor argument, so assigning Output later leaves it unchanged.
        QueryContext = new OutputQueryContext(scriptExecutionOutput.ScriptExecutionId, scriptExecutionOutput.Name);
    }

    public IQueryContext QueryContext { get; init; }

    public ScriptExecutionOutput Output { get; set; }
    
    /// <summary>
    /// Read through Output on each access, so it follows any reassignment.
    /// </summary>
    public OutputField[] Fields => Output.Fields;
    
    public long NextExpectedLineNumber { get; set; }

    public Guid ControllerId { get; init; }
    
    public bool BrokenImport { get; set; }
    
    public bool DataStreamRequested { get; set; }
    
    public bool BrokenExport { get; set; }
}
