/*
 * One script attached to an experiment cell by ExperimentCellId: the composer it came from, its
 * position in the list, its type and execution status, whether its graphs are arranged, and its
 * measurements, which start as an empty list.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public class Script
{
    public Guid ScriptId { get; set; }
    public Guid ComposerId { get; set; }
    public int PositionInList { get; set; }
    public ScriptExecutionStatusEnum State { get; set; }
    public string ComposerName { get; set; }
    public Guid ExperimentCellId { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
    public IList<Measurement> Measurements { get; set; } = new List<Measurement>();
    public bool GraphsArranged { get; set; }
}
