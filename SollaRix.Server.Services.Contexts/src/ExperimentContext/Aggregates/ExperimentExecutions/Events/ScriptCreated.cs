/*
 * Records one created script within a cell of the creation event, with the same fields as the
 * script in the create request.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class ScriptCreated
{
    public Guid ScriptId { get; set; }

    public Guid ComposerId { get; set; }

    public int PositionInList { get; set; }

    public bool IsComplete { get; set; }

    public string ComposerName { get; set; }

    public ScriptTypeEnum ScriptType { get; set; }
}
