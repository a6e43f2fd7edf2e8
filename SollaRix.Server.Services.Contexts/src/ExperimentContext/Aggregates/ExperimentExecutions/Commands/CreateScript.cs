/*
 * Describes one script attached to a cell in a create request: its id, composer, list position,
 * completion flag and type.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

public class CreateScript
{
    public Guid ScriptId { get; set; }

    public Guid ComposerId { get; set; }

    public int PositionInList { get; set; }

    public bool IsComplete { get; set; }

    public string ComposerName { get; set; }

    public ScriptTypeEnum ScriptType { get; set; }
}
