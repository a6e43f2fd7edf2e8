/*
 * Carries a request to replace one composer's custom script body and hash inside an experiment's
 * cell group, together with the script aggregate's id and expected version. The implemented
 * interfaces let the shared validators check it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts;

public class UpdateCustomScriptCommand : CommandBase, 
    ICellGroupId,
    IComposerId,
    IUpdateCustomScript,
    IScriptId
{
    public ushort[] CustomScriptBody { get; init; }
    public string CustomScriptHash { get; init; }

    /// <summary>
    /// ExperimentId is read from AggregateId, so this command's aggregate is the experiment, while
    /// ScriptId names a separate script aggregate.
    /// </summary>
    public Guid ExperimentId 
    
    {
        get => AggregateId;
    }

    public Guid CellGroupId { get; init; }
    public Guid ComposerId { get; init; }
    public Guid ScriptId { get; init; }
    public long ScriptVersionNumber { get; init; }
}
